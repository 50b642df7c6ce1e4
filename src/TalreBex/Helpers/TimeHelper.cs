using System;

namespace TalreBex.Helpers
{
    /// <summary>
    /// Unix time stamps: seconds or milliseconds since 1970-01-01 UTC. A local DateTime is turned
    /// into UTC first, so DateTime.Now and DateTime.UtcNow give the same stamp.
    /// </summary>
    public static class TimeHelper
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int ToSecondsTimeStamp(DateTime dateTime)
        {
            return (int)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }

        public static int NowToSecondsTimeStamp()
        {
            return ToSecondsTimeStamp(DateTime.UtcNow);
        }

        public static long NowToMillisecondsTimeStamp()
        {
            return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
        }

        public static DateTime SecondsTimeStampToDateTimeUtc(int secondsTimeStamp)
        {
            return Epoch.AddSeconds(secondsTimeStamp);
        }

        public static DateTime MillisecondsTimeStampToDateTimeUtc(long millisecondsTimeStamp)
        {
            return Epoch.AddMilliseconds(millisecondsTimeStamp);
        }

        /// <summary>
        /// Seconds as hours:minutes:seconds, two digits each; hours are not cut at a day, so
        /// 90061 gives "25:01:01".
        /// </summary>
        public static string TimeLeftToString(this int seconds)
        {
            var timeSpan = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }
}
