/*
 * Posts each log entry as JSON to LogUrl, or forwards it to an optional secondary provider when no
 * URL is set. Log builds a LogIoRequestModel. SendMessage stamps the device id, serializes the
 * model and encodes it as UTF-8. PostMessage then sends the request as a coroutine started through
 * UnityThread.Factory. Entries at Error level also raise LLogger.OnErrorLog before they are sent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TalreBex;
using SpicyPixel.Threading.Tasks;
using UnityEngine;


namespace TeldaRen
{
    public class HttpLogProvider : ILogProvider
    {
        private readonly string deviceId;
        private readonly ISerializer serializer;
        private readonly ILogProvider secondatyLogProvider;

        public HttpLogProvider(string deviceId, string logUrl, ISerializer serializer, ILogProvider secondatyLogProvider = null)
        {
            this.deviceId = deviceId;
            LogUrl = logUrl;
            this.serializer = serializer;
            this.secondatyLogProvider = secondatyLogProvider;
        }

        public string LogUrl { get; set; }

        void SendMessage(LogIoRequestModel inputObject)
        {
            var preString = inputObject;
            if (preString == null) return;
            preString.DeviceId = deviceId;
            // The injected serializer decides the field names. With JsonNetSerializer they go out
            // in camelCase, such as deviceId and logMessage.
            var postString = serializer.Serialize(preString);
            var encodeding = new UTF8Encoding();
            var postBytes = encodeding.GetBytes(postString);
            var postHeader = new Dictionary<string, string>
            {
                {"Content-Type", "application/json"},
                {"Content-Length", postBytes.Length.ToString()}
            };
            UnityThread.Factory.StartNew(PostMessage(postBytes, postHeader)).ContinueWith(t =>
                {
                },
              UnityThread.Scheduler);
        }

        IEnumerator PostMessage(byte[] bytes, Dictionary<string, string> postHeader)
        {
            // Passing a body makes WWW send a POST. Yielding waits for it to finish, after which
            // using disposes it. The response is not read.
            using (var www = new WWW(LogUrl, bytes, postHeader))
            {
                yield return www;
            }
        }

        public void Log(LogLevel logLevel, string tag, string text, Dictionary<string, string> meta)
        {
            // With an empty URL, nothing reaches OnErrorLog, and without a secondary provider the
            // entry is dropped.
            if (string.IsNullOrEmpty(LogUrl))
            {
                if (secondatyLogProvider != null)
                {
                    secondatyLogProvider.Log(logLevel, tag, text, meta);
                }
                return;
            }
            if (logLevel == LogLevel.Error)
            {
                LLogger.OnErrorLog?.Invoke(text);
            }
            // Any level other than Debug is sent as "Error". The user id comes only from a
            // "UserId" key in the metadata, and no other metadata keys are sent.
            var result = new LogIoRequestModel
            {
                LogLevel = logLevel == LogLevel.Debug ? "Debug" : "Error",
                LogMessage = text,
                Tag = tag,
                UserId = meta != null && meta.ContainsKey("UserId") ? meta["UserId"] : null
            };
            SendMessage(result);
        }

        public class LogIoRequestModel
        {
            public string DeviceId { get; set; }
            public string LogLevel { get; set; }
            public string LogMessage { get; set; }
            public string Tag { get; set; }
            public string UserId { get; set; }
        }
    }
}
