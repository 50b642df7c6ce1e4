/*
 * Checks the HTTP log provider. A log entry at or above the minimal level is posted as JSON to the
 * provider's URL on a loopback server, and a Debug entry below that level is never sent. The
 * logger's static provider and level are saved when the test class is constructed and put back in
 * Dispose.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TeldaRen;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J18: the logger with the HTTP provider, and the level filter it applies.
    /// </summary>
    public class LoggingTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so these fields
        /// hold the settings from before the test ran.
        /// </summary>
        private readonly ILogProvider previousProvider = LLogger.CurrentProvider;
        private readonly LogLevel previousLevel = LLogger.MinimalLogLevel;

        public void Dispose()
        {
            LLogger.CurrentProvider = previousProvider;
            LLogger.MinimalLogLevel = previousLevel;
        }

        [Fact]
        public void J18_AnErrorLogIsPostedAsCamelCaseJsonToTheLogUrl_ADebugLogIsFilteredOut()
        {
            // A fresh frame loop on an empty folder runs the provider's requests.
            FrameLoop.Reset(LoopbackServer.NewTempFolder());
            using (var server = new LoopbackServer())
            {
                LLogger.CurrentProvider = new HttpLogProvider("device-1", server.Url + "logs_api/set", new JsonNetSerializer());
                LLogger.MinimalLogLevel = LogLevel.Warning;

                LLogger.Current.Debug("filtered out");
                LLogger.Current.ErrorTag("Fetch", "request failed");

                Assert.True(FrameLoop.RunUntil(() => server.Requests.Any(r => r.Value.Contains("request failed")), 10));
                // Single requires exactly one request, which proves that the Debug entry was never
                // posted.
                var request = server.Requests.Single();
                Assert.Equal("/logs_api/set", request.Key);
                var body = JObject.Parse(request.Value);
                Assert.Equal("device-1", (string)body["deviceId"]);
                Assert.Equal("Error", (string)body["logLevel"]);
                Assert.Equal("request failed", (string)body["logMessage"]);
                Assert.Equal("Fetch", (string)body["tag"]);
            }
        }
    }
}
