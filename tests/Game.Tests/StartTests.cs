/*
 * Drives the game's start through the host's frame loop and the server-status request through a
 * local loopback server, then checks the static state left in GameApp, PlayerPrefs and the
 * containers. Every test first calls GameHarness.NewDevice, so saved data from earlier tests is
 * not seen. The start tests also clear GameApp's private _initialized flag and call
 * FrameLoop.Reset before posting the loading scene, because Init otherwise runs once per process.
 * StatusServer points GameApp.UrlList at a failing url and then an answering one, so the status
 * tests exercise the fallback order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Models;
using TalreBex.AssetsManagment;
using TalreBex.Fetcher;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J01: the start as the host runs it (the loading scene's LoadingCanvas and sound host). J02
    /// and J15: the server status over UrlList, asked with the game's own WWWFetcher of a server
    /// on 127.0.0.1.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void J01_TheStartInitialisesTheServices_AndWaitsForTheScreens()
        {
            GameHarness.NewDevice();
            // GameApp.Init runs once per process; here it is this device's first start.
            typeof(GameApp).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // The frame loop starts over on the device folder; nothing runs until frames are
            // stepped, so the settings and saves below are already in place when the posted start
            // reads them.
            FrameLoop.Reset(GameHarness.DeviceFolder);
            // UseLeftCount 1 makes this start the override's only use; LogProviderType selects the
            // provider asserted further down.
            OverrideSettings.Set(new OverrideSettings { UseLeftCount = 1, UrlList = new List<string> { "http://127.0.0.1:9/api" }, LogProviderType = "UnityLogProvider" });
            // The assertions below expect this key to be removed and the token still returned by
            // Auther, so the start carries the auth data over rather than dropping it.
            PlayerPrefs.SetString("PlayerAuthData", "{\"AccessToken\":\"kept\"}");
            GameStorage.PlayerPrefsStorager.SaveDataSync(new SoundSettingData { BackgroundMusic = 0.25f }, "SoundSettingData");
            // The offset is stored as a string of milliseconds; a 7000 offset puts the synced time
            // 7000 ms behind the local one.
            GameStorage.PlayerPrefsStorager.SaveDataSync(new TimeOffsetData { ClientOffsetMilliseconds = "7000" }, "TimeOffsetData");
            GameStorage.PlayerPrefsStorager.SaveDataSync(new MaintenanceData { Description = "kept" }, "MaintenanceData");

            FrameLoop.Post(Host.Program.OpenLoadingScene);
            // Two frames finish the service setup; the start then waits on the screens, which
            // never appear in this test.
            FrameLoop.RunFor(2);

            Assert.Equal(SystemInfo.deviceUniqueIdentifier, GameApp.DeviceUDID);
            Assert.Equal("http://127.0.0.1:9/api", Assert.Single(GameApp.UrlList));
            Assert.IsType<WWWFetcher>(GameApp.Fetcher);
            Assert.IsType<UnityLogProvider>(LLogger.CurrentProvider);
            Assert.False(PlayerPrefs.HasKey("PlayerAuthData"));
            Assert.Equal("kept", GameApp.Auther.GetAccessToken());
            // The local time is read first, so time passing before the second read can only shrink
            // the gap below 7000; 6900 allows for 100 ms of that.
            Assert.InRange(GameApp.TimeSyncer.LocalMillisecondsTimeStamp() - GameApp.TimeSyncer.MillisecondsTimeStamp(), 6900, 7000);
            Assert.Equal("kept", GameApp.Maintainer.MaintenanceData.Description);
            Assert.Equal(0.25f, GameApp.Sounder.SoundSetting.BackgroundMusic);
            Assert.NotNull(GameApp.NotificationSettings.NotificationData);
            Assert.NotNull(GameLogic.BucketsStorage);
            // No GameLogic is created yet, because the start is still waiting for the screens
            // container.
            Assert.Null(GameLogic.Instance);
            Assert.NotNull(AudioGlobalManager.Instance.Audio);
            Assert.False(ScreensContainer.OnReady.IsCompleted);
        }

        [Fact]
        public void J01_OverridesWithTwoUsesLeft_ApplyToTwoStarts_AndNotToTheThird()
        {
            GameHarness.NewDevice();
            OverrideSettings.Set(new OverrideSettings { UseLeftCount = 2, UrlList = new List<string> { "http://127.0.0.1:9/api" } });
            var firstUrls = new List<string>();
            // With two uses left, the first two starts take the override urls and the third falls
            // back to the game's built-in list.
            for (var start = 0; start < 3; start++)
            {
                // Each start is a new process on the same device, so GameApp.Init runs again.
                typeof(GameApp).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                FrameLoop.Reset(GameHarness.DeviceFolder);
                FrameLoop.Post(Host.Program.OpenLoadingScene);
                // One frame per start is enough for UrlList to be set.
                FrameLoop.RunFor(1);
                firstUrls.Add(GameApp.UrlList[0]);
            }

            Assert.Equal(new[] { "http://127.0.0.1:9/api", "http://127.0.0.1:9/api", "https://game-live.example/api" }, firstUrls);
            // The default log url is built from the fallback api url plus the logs path.
            Assert.Equal("https://game-live.example/api/logs_api/set", GameApp.DefaultLogUrl);
        }

        [Fact]
        public void J01_TheScreensAndPopupsAwaitedBeforeTheyExist_AreReadyOnceTheirContainersStart()
        {
            GameHarness.NewDevice();
            // These tasks are taken before any container exists; they should complete once a
            // container's start runs.
            var screens = ScreensContainer.OnReady;
            var popups = PopupsContainer.OnReady;
            FrameLoop.RunFor(1);
            Assert.False(screens.IsCompleted || popups.IsCompleted);

            new GameObject("ScreensContainer", typeof(RectTransform)).AddComponent<ScreensContainer>();
            new GameObject("PopupsContainer", typeof(RectTransform)).AddComponent<PopupsContainer>();
            // The containers' start runs on this frame and completes the waiting tasks.
            FrameLoop.RunFor(1);

            Assert.True(screens.IsCompleted && popups.IsCompleted);
            // Once those containers are gone, a later start waits for new ones again.
            FrameLoop.Reset(GameHarness.DeviceFolder);
            Assert.False(ScreensContainer.OnReady.IsCompleted || PopupsContainer.OnReady.IsCompleted);
        }

        [Fact]
        public void J02_TheStatusComesFromTheFirstUrlThatAnswers_WithTimeMaintenanceAndApiUrl()
        {
            GameHarness.NewDevice();
            // A time a day ahead shows that the synced clock follows the server and not the local
            // clock.
            var serverTime = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeMilliseconds();
            using (var server = StatusServer("{\"ServerTimeUtc\":" + serverTime + ",\"Maintenance\":{\"Description\":\"soon\"},\"GameConfig\":{\"ApiUrl\":\"http://127.0.0.1:9/api/\"}}"))
            {
                GameHarness.Run(GameApp.GetGameStatus());

                // The "/down" url fails, so the same request is repeated on the next url in the
                // list.
                Assert.Equal(new[] { "/down/common_api/game_status", "/up/common_api/game_status" }, server.Requests.Select(r => r.Key));
                // The upper bound allows for the time between the server's answer and this read.
                Assert.InRange(GameApp.TimeSyncer.MillisecondsTimeStamp() - serverTime, 0, 5000);
                Assert.Equal("soon", GameApp.Maintainer.MaintenanceData.Description);
                // The trailing slash of ApiUrl is trimmed before it is kept.
                Assert.Equal("http://127.0.0.1:9/api", GameApp.BaseUrl);
                Assert.Equal(GameApp.BaseUrl, ((WWWFetcher)GameApp.Fetcher).BaseUrl);
                Assert.True(GameApp.HasGameConfig);
            }
        }

        [Fact]
        public void J02_WhenNoUrlAnswers_TheStatusFails_AndNoApiUrlIsKept()
        {
            GameHarness.NewDevice();
            using (var server = StatusServer(null))
            {
                var status = GameApp.GetGameStatus();
                // Waits up to 30 frames for both urls to fail; RunUntil returns false if the task
                // is still running.
                Assert.True(FrameLoop.RunUntil(() => status.IsCompleted, 30));

                Assert.True(status.IsFaulted);
                // Each url is asked once, with no retries.
                Assert.Equal(2, server.Requests.Count);
                Assert.Null(GameApp.BaseUrl);
                Assert.False(GameApp.HasGameConfig);
            }
        }

        [Fact]
        public void J15_AMaintenanceWindowAndAnUpdateInTheStatus_ArePassedOn()
        {
            GameHarness.NewDevice();
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var logged = new List<string>();
            // The return to the loading scene is only visible as a log line naming that scene, so
            // messages are collected here.
            Application.LogCallback log = (text, trace, type) => logged.Add(text);
            Application.logMessageReceived += log;
            // ServerTimeUtc is in milliseconds while the window's bounds are in seconds; the
            // window opened a minute ago and closes in an hour.
            using (StatusServer("{\"ServerTimeUtc\":" + now * 1000 + ",\"Maintenance\":{\"StartDateTimeUtc\":" + (now - 60) + ",\"EndDateTimeUtc\":" + (now + 3600) + "},\"GameUpdate\":{\"UpdateUrl\":\"store\",\"IsForce\":true}}"))
            {
                var status = GameHarness.Run(GameApp.GetGameStatus());
                // Unhooked as soon as the status is in, so later logs are not collected.
                Application.logMessageReceived -= log;

                Assert.True(status.GameUpdate.IsForce);
                Assert.Equal("store", status.GameUpdate.UpdateUrl);
                // This status carries no GameConfig, so no api url is taken from it.
                Assert.False(GameApp.HasGameConfig);
                Assert.True(GameApp.Maintainer.IsMaintenanceTime(GameApp.TimeSyncer.SecondsTimeStamp()));
                // One second past the window's end counts as outside it.
                Assert.False(GameApp.Maintainer.IsMaintenanceTime((int)now + 3601));
                // GameLogic.CheckMaintenance sends the player back to the loading scene.
                Assert.Contains(logged, l => l.Contains("'" + GameLogic.SceneNames.Loading + "'"));
            }
            // After a restart the window still holds, so the maintenance data from the status was
            // saved.
            GameHarness.Restart();
            Assert.True(GameApp.Maintainer.IsMaintenanceTime(GameApp.TimeSyncer.SecondsTimeStamp()));
        }

        /// <summary>
        /// A server whose "/down" url fails and whose "/up" url answers the status (when given),
        /// with GameApp's fetcher built as GameApp.Init builds it.
        /// </summary>
        private static LoopbackServer StatusServer(string status)
        {
            var files = new Dictionary<string, byte[]>();
            // With no status the "/up" url has no file, so every url fails as in the failure test.
            if (status != null)
            {
                // The status is wrapped under "Data", the shape the response parser reads.
                files["/up/common_api/game_status"] = Encoding.UTF8.GetBytes("{\"Data\":" + status + "}");
            }
            var server = new LoopbackServer(files);
            // The failing url comes first, so any answer has to come from the fallback.
            GameApp.UrlList = new List<string> { server.Url + "down", server.Url + "up" };
            GameApp.Fetcher = new WWWFetcher(GameApp.JsonConvertor, null, new Dictionary<string, string>(), new ResponseParser1(GameApp.JsonConvertor));
            return server;
        }
    }
}
