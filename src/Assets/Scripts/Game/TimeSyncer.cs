/*
 * Keeps a server-corrected clock. A response with a positive server timestamp stores that
 * timestamp beside the client clock reading, and later queries add the client time elapsed since
 * then. Save writes this pair to GameStorage as strings and Init reads it back, then restores or
 * recalculates an offset from corrected UTC to the device's local time. Local timestamps are
 * corrected UTC plus that offset. Before any sync or restore both stored values are zero, so
 * corrected time equals TimeHelper.NowToMillisecondsTimeStamp().
 */
using System;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.Models;
using TalreBex;
using TalreBex.Helpers;

namespace Assets.Scripts.Game
{
    public class TimeSyncer: ITimer
    {
        private long serverTimeUtcMilliseconds;
        private long clientTimeUtcMilliseconds;
        private long clientOffsetUtcMilliseconds;

        public TimeSyncer()
        {
        }
        #region ITimer
        private Task<TimeSyncData> GetTimeSyncData()
        {
            return GameStorage.GetData<TimeSyncData>("TimeSyncData");
        }

        private Task SaveTimeSyncData(TimeSyncData timeSyncData)
        {
            return GameStorage.SaveData(timeSyncData, "TimeSyncData");
        }

        private Task<TimeOffsetData> GetTimeOffsetData()
        {
            return GameStorage.GetData<TimeOffsetData>("TimeOffsetData");
        }

        private Task SaveTimeOffsetData(TimeOffsetData timeOffsetData)
        {
            return GameStorage.SaveData(timeOffsetData, "TimeOffsetData");
        }

        public void CalculateOffsetUtcMilliseconds()
        {
            // The offset is local wall-clock time minus corrected UTC. On a device at UTC+2 whose
            // clock agrees with the server it is about 7,200,000. The field is set before saving
            // begins.
            var calculatedOffsetTimeSpan = DateTime.Now - DateTimeUtc();
            clientOffsetUtcMilliseconds = (long)calculatedOffsetTimeSpan.TotalMilliseconds;

            SaveTimeOffsetData(new TimeOffsetData
            {
                ClientOffsetMilliseconds = clientOffsetUtcMilliseconds.ToString()
            });
        }

        public long LocalMillisecondsTimeStamp()
        {
            return MillisecondsTimeStamp() + clientOffsetUtcMilliseconds;
        }

        public int LocalSecondsTimeStamp()
        {
            // The offset is first truncated toward zero to whole seconds, so -5,500 ms adds -5 s.
            return SecondsTimeStamp() + (int)(clientOffsetUtcMilliseconds / 1000);
        }

        public DateTime LocalDateTime()
        {
            return TimeHelper.MillisecondsTimeStampToDateTimeUtc(LocalMillisecondsTimeStamp());
        }

        public DateTime DateTimeUtc()
        {
            var clientTimeUtcNow = TimeHelper.NowToMillisecondsTimeStamp();
            // Projects the server time forward by the client time elapsed since the sync. Synced
            // at server 1,000,000 while the client read 400,000, a later client reading of 405,000
            // gives 1,005,000. SecondsTimeStamp and MillisecondsTimeStamp use the same formula.
            var milliseconds = clientTimeUtcNow - clientTimeUtcMilliseconds + serverTimeUtcMilliseconds;

            return TimeHelper.MillisecondsTimeStampToDateTimeUtc(milliseconds);
        }

        public int SecondsTimeStamp()
        {
            var clientTimeUtcNow = TimeHelper.NowToMillisecondsTimeStamp();
            var milliseconds = clientTimeUtcNow - clientTimeUtcMilliseconds + serverTimeUtcMilliseconds;

            return (int)(milliseconds / 1000);
        }

        public long MillisecondsTimeStamp()
        {
            var clientTimeUtcNow = TimeHelper.NowToMillisecondsTimeStamp();
            var milliseconds = clientTimeUtcNow - clientTimeUtcMilliseconds + serverTimeUtcMilliseconds;

            return milliseconds;
        }

        public Task<T> HandleResponseTimeSync<T>(Task<T> task) where T : class
        {
            // Only an already completed task can update the pair. A pending task is returned
            // untouched, and so is any result that is not a BaseResponseModel with ServerTimeUtc
            // above zero.
            if (task.IsCompleted)
            {
                if (task.Result is BaseResponseModel r && r.ServerTimeUtc > 0)
                {
                    serverTimeUtcMilliseconds = r.ServerTimeUtc;
                    clientTimeUtcMilliseconds = TimeHelper.NowToMillisecondsTimeStamp();
                }
            }
            return task;
        }

        public Task Init()
        {
            // The offset step comes after the sync step because CalculateOffsetUtcMilliseconds
            // reads DateTimeUtc, which needs the restored pair. Stored strings go back through
            // long.Parse, which throws on text that is not a number.
            return (Task.FromResult<object>(null)).OkTaskVoid(() =>
            {
                return GetTimeSyncData().OkVoid(task =>
                {
                    if (task.Result != null)
                    {
                        serverTimeUtcMilliseconds = long.Parse(task.Result.ServerTimeUtcMilliseconds);
                        clientTimeUtcMilliseconds = long.Parse(task.Result.ClientTimeUtcMilliseconds);
                    }
                });
            }).OkTaskVoid(() =>
            {
                return GetTimeOffsetData().OkVoid(task =>
                {
                    if (task.Result != null)
                    {
                        clientOffsetUtcMilliseconds = long.Parse(task.Result.ClientOffsetMilliseconds);
                    }
                    else
                    {
                        CalculateOffsetUtcMilliseconds();
                    }
                });
            });
        }

        public Task Save()
        {
            return SaveTimeSyncData(new TimeSyncData
            {
                ClientTimeUtcMilliseconds = clientTimeUtcMilliseconds.ToString(),
                ServerTimeUtcMilliseconds = serverTimeUtcMilliseconds.ToString()
            });
        }

        #endregion
    }
}
