using System.IO;
using System.Threading.Tasks;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Popups;
using Assets.Scripts.Game.Slot;
using Context;
using DeltaDNA;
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
    /// Starts the game's services as LoadingCanvas joins them, with the game's own FakeFetcher as
    /// the server, on one device folder that each start empties: GameApp and GameStorage are
    /// static and keep the folder they first saw, as on a device.
    /// </summary>
    public static class GameHarness
    {
        public static readonly string DeviceFolder = LoopbackServer.NewTempFolder();

        /// <summary>
        /// A fresh device: empty data folder, engine reset, services initialised, a new GameLogic.
        /// </summary>
        public static GameLogic NewDevice(IFetcher server = null)
        {
            foreach (var entry in Directory.GetFileSystemEntries(DeviceFolder))
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }
            return Restart(server);
        }

        /// <summary>
        /// The app started again on the same device: the data folder is kept. The server is the
        /// game's FakeFetcher unless another is given.
        /// </summary>
        public static GameLogic Restart(IFetcher server = null)
        {
            FrameLoop.Reset(DeviceFolder);
            GameApp.Init(null, null);
            GameApp.Fetcher = server ?? new FakeFetcher();
            LLogger.CurrentProvider = new ConsoleLogProvider();
            LLogger.MinimalLogLevel = LogLevel.Warning;
            LLogger.Init();
            Run(GameApp.TimeSyncer.Init());
            Run(GameApp.Maintainer.Init());
            Run(GameApp.Sounder.Init());
            Run(GameApp.NotificationSettings.Init());
            Run(GameApp.Auther.Init());
            GameLogic.BucketsStorage = new TalreBex.Storage.BucketsStorage("bi2", null);
            TalreBex.BucketStorageUI.BucketStorageManager.Instance.Init(GameLogic.BucketsStorage);
            GameLogic.Instance = new GameLogic();
            Run(GameLogic.Instance.Initialize());
            return GameLogic.Instance;
        }

        /// <summary>
        /// A fresh device with a guest signed in and in the lobby, with what the scenes hold that
        /// the services reach: the sound host, and a screens container showing the lobby.
        /// </summary>
        public static GameLogic InLobby()
        {
            var game = NewDevice();
            SoundHost();
            new GameObject("ScreensContainer", typeof(RectTransform)).AddComponent<ScreensContainer>();
            ScreensContainer.Instance.PushScreen(new GameObject("Screen.Lobby", typeof(RectTransform)).AddComponent<BaseScreen>());
            Run(game.AppFetcher.RegisterGuest());
            Run(game.AppFetcher.GetGameConfiguration());
            return EnterLobby(game);
        }

        /// <summary>
        /// GameLogic.GoToLobby's steps once the configuration is got, in its order (its screens and
        /// bucket downloads aside): slots, popups, context and player applied, ads and billing.
        /// </summary>
        public static GameLogic EnterLobby(GameLogic game)
        {
            Run(Slot.SetUp());
            var config = game.AppFetcher.GameConfiguration;
            game.PopupsManager = new PopupsManager(config.Popups, config.Triggers);
            ContextLogic.GameConfiguration = config;
            ContextLogic.InRoundBoosterOffer = config.InRoundBoosterOffer;
            ContextLogic.ChatMassagesConfig = config.ChatMassagesConfig;
            game.PlayerStorage.ApplyGameConfiguration(config);
            game.PlayerStorage.ApplyPlayer(game.AppFetcher.PlayerData);
            Run(game.PlayerStorage.Restore());
            Singleton<AdvertisementManager>.Instance.Init();
            Run(game.Payment.InitPayment());
            return game;
        }

        /// <summary>
        /// The scene's sound host: AudioGlobalManager with its mixer's groups.
        /// </summary>
        public static GameObject SoundHost()
        {
            var sound = new GameObject("AudioGlobalManager");
            sound.SetActive(false);
            sound.AddComponent<AudioGlobalManager>().AudioMixer = new AudioMixer("Background", "Voice", "Effect");
            sound.SetActive(true);
            return sound;
        }

        /// <summary>
        /// Pumps the frame loop until the task ends; its fault is thrown.
        /// </summary>
        public static void Run(Task task, float maxSeconds = 30)
        {
            Assert.True(FrameLoop.RunUntil(() => task.IsCompleted, maxSeconds), "the task did not end");
            task.GetAwaiter().GetResult();
        }

        public static T Run<T>(Task<T> task, float maxSeconds = 30)
        {
            Run((Task)task, maxSeconds);
            return task.Result;
        }
    }
}
