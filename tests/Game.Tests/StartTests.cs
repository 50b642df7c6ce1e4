using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Models;
using Assets.Scripts.UI;
using TalreBex.AssetsManagment;
using TalreBex.Fetcher;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J01: the start as the host runs it (the loading scene's LoadingCanvas and sound host).
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void J01_TheStartInitialisesTheServices_AndWaitsForTheScreens()
        {
            GameHarness.NewDevice();
            // GameApp.Init runs once per process; here it is this device's first start.
            typeof(GameApp).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            FrameLoop.Reset(GameHarness.DeviceFolder);
            OverrideSettings.Set(new OverrideSettings { UseLeftCount = 1, UrlList = new List<string> { "http://127.0.0.1:9/api" }, LogProviderType = "UnityLogProvider" });
            PlayerPrefs.SetString("PlayerAuthData", "{\"AccessToken\":\"kept\"}");
            GameStorage.PlayerPrefsStorager.SaveDataSync(new SoundSettingData { BackgroundMusic = 0.25f }, "SoundSettingData");
            GameStorage.PlayerPrefsStorager.SaveDataSync(new TimeOffsetData { ClientOffsetMilliseconds = "7000" }, "TimeOffsetData");
            GameStorage.PlayerPrefsStorager.SaveDataSync(new MaintenanceData { Description = "kept" }, "MaintenanceData");

            FrameLoop.Post(() =>
            {
                var sound = new GameObject("AudioGlobalManager");
                sound.SetActive(false);
                sound.AddComponent<AudioGlobalManager>().AudioMixer = new AudioMixer("Background", "Voice", "Effect");
                sound.SetActive(true);
                new GameObject("LoadingCanvas").AddComponent<LoadingCanvas>();
            });
            FrameLoop.RunFor(2);

            Assert.Equal(SystemInfo.deviceUniqueIdentifier, GameApp.DeviceUDID);
            Assert.Equal("http://127.0.0.1:9/api", Assert.Single(GameApp.UrlList));
            Assert.IsType<WWWFetcher>(GameApp.Fetcher);
            Assert.IsType<UnityLogProvider>(LLogger.CurrentProvider);
            Assert.False(PlayerPrefs.HasKey("PlayerAuthData"));
            Assert.Equal("kept", GameApp.Auther.GetAccessToken());
            Assert.Equal(7, GameApp.TimeSyncer.LocalSecondsTimeStamp() - GameApp.TimeSyncer.SecondsTimeStamp());
            Assert.Equal("kept", GameApp.Maintainer.MaintenanceData.Description);
            Assert.Equal(0.25f, GameApp.Sounder.SoundSetting.BackgroundMusic);
            Assert.NotNull(GameApp.NotificationSettings.NotificationData);
            Assert.NotNull(GameLogic.BucketsStorage);
            Assert.Null(GameLogic.Instance);
            Assert.NotNull(AudioGlobalManager.Instance.Audio);
            Assert.False(ScreensContainer.OnReady.IsCompleted);
        }
    }
}
