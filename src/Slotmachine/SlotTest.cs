/*
 * Starts a test run of the slot game. Start sets up debug logging and a fetcher with fixed
 * version, locale and platform headers, then chains readiness steps for the time syncer, sound
 * systems and the screen, popup and blocker containers before OnGlobalReady. OnGlobalReady creates
 * the bucket storage and the SlotmachineController once each, giving the controller this class's
 * configuration download and jackpot-winner methods. It then loads and applies the game
 * configuration, refreshes machine configurations, cleans the file system and opens the lobby
 * screen. OnDestroy destroys the controller and clears it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Convertors;
using TalreBex.Errors;
using TalreBex.Fetcher;
using TalreBex.Storage;
using TalreBex.UI.Canvas;
using TeldaRen;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;
using UnityEngine;

namespace Slotmachine
{
    public class SlotTest : MonoBehaviour
    {
        private IFetcher fetcher;

        public SlotmachineController SlotmachineController { get; private set; }

        public BucketsStorage BucketsStorage { get; private set; }

        [UsedImplicitly]
        private void Start()
        {
            LLogger.CurrentProvider = new UnityLogProvider();
            LLogger.Serializer = new JsonNetSerializer();
            LLogger.MinimalLogLevel = LogLevel.Debug;
            LLogger.Init();
            LLogger.Current.Debug("--------------------------------");
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "GameVersion", "1.18" },
                { "Localization", "en" },
                { "AppType", "android" }
            };
            fetcher = new WWWFetcher(new JsonNetConvertor(), "http://game-staging.example/api", headers, new ResponseParser1(new JsonNetConvertor()));
            ((Task)Task.FromResult<object>(null))
                .OkTaskVoid(() => GameApp.TimeSyncer.Init())
                .OkTaskVoid(() => GameApp.Sounder.Init())
                .OkTaskVoid(() => LSingleton<AudioGlobalManager>.Instance.WaitReady)
                .OkTaskVoid(() => ScreensContainer.OnReady)
                .OkTaskVoid(() => PopupsContainer.OnReady)
                .OkTaskVoid(() => ScreenBlockerWidget.OnReady)
                .OkVoid(OnGlobalReady)
                .UCatchError("MainLogin");
        }

        private Task<GameConfigurationData> GetGameConfiguration()
        {
            // Requests configuration with TestGroupId and Version both 0; the fetch result passes
            // through AssertNotNull before OkResult maps the response to its GameConfiguration.
            var response = HelpersResponse.AssertNotNull(fetcher.Fetch<GetConfigurationRequestModel, GetConfigurationResponseModelTest>("/common_api/configuration", new GetConfigurationRequestModel
            {
                TestGroupId = 0,
                Version = 0
            }));
            return TaskHelpersThen.OkResult(response, (GetConfigurationResponseModelTest respServer) => respServer.GameConfiguration);
        }

        private Task<SlotmachineConfigurationData> DownloadSlotmachineConfiguration(string slotmachineAlias, int version)
        {
            // Unlike the game configuration request, TestGroupId is sent here as the string "0"
            // and the version comes from the caller; this method is handed to
            // SlotmachineController as its configuration downloader.
            var response = HelpersResponse.AssertNotNull(fetcher.Fetch<GetSlotmachineConfigurationRequestModel, GetSlotmachineConfigurationResponseModel>("/common_api/slot_configuration", new GetSlotmachineConfigurationRequestModel
            {
                SlotmachineAlias = slotmachineAlias,
                TestGroupId = "0",
                Version = version
            }));
            return TaskHelpersThen.OkResult(response, (GetSlotmachineConfigurationResponseModel respServer) => respServer.Slotmachine);
        }

        private Task<List<JackpotWinner>> GetJackpotWinners()
        {
            // Always yields a list with one winner whose name and avatar are unset, wrapped in an
            // already completed task.
            return Task.FromResult(new List<JackpotWinner>()
            {
                new JackpotWinner()
            });
        }

        private void OnGlobalReady()
        {
            // Both null checks make setup happen at most once, so a repeated call while the
            // controller exists does nothing.
            if (this.BucketsStorage == null)
            {
                StreamingFolderStorageReader storageReader = new StreamingFolderStorageReader("resources_descriptions.txt");
                // The reader's meta state is loaded before it is wrapped in BucketsStorage, and
                // the storage loads its own meta state before BucketStorageManager is initialised
                // with it.
                storageReader.LoadMetaState();
                this.BucketsStorage = new BucketsStorage("dws", storageReader);
                BucketsStorage.LoadMetaState();
                BucketStorageManager.Instance.Init(BucketsStorage);
            }
            if (this.SlotmachineController == null)
            {
                // The lobby filter accepts every entry; configuration downloads and jackpot
                // winners come from the private methods of this class.
                this.SlotmachineController = new SlotmachineController(new PlayerPrefsStorager(GameApp.JsonConvertor), BucketsStorage, DownloadSlotmachineConfiguration, (LobbyConfigItem item) => true, GameApp.TimeSyncer, GetJackpotWinners);
                GetGameConfiguration()
                .OkTaskVoid(delegate (GameConfigurationData gameConfiguration)
                {
                    // The player stat is fixed: rigged marked complete with a count of 100.
                    return SlotmachineController.SetConfig(new SlotConfig
                    {
                        Lobby = gameConfiguration.Lobby,
                        Bets = gameConfiguration.Bets,
                        Version = gameConfiguration.Version,
                        RiggedSettings = gameConfiguration.RiggedSettings
                    }, new PlayerStat
                    {
                        IsRiggedComplete = true,
                        RiggedCount = 100
                    });
                })
                .OkTaskVoid(delegate ()
                {
                    var progress = new DownloadBucketProgress();
                    // This filter returns false for every lobby entry.
                    return SlotmachineController.UpdateSlotmachinesConfigurations(progress, delegate (LobbyConfigItem item)
                    {
                        return false;
                    });
                }).OkVoid(delegate ()
                {
                    BucketsStorage.CleanFileSystem();
                })
                .OkTaskVoid(delegate ()
                {
                    return TaskBuilder.Ready;
                }).OkVoid(delegate ()
                {
                    SlotmachineController.GoLobby();
                    var screen = ScreensContainer.Get<LobbyScreenTest>("LobbyScreen");
                    screen.SetUp(SlotmachineController);
                    ScreensContainer.Instance.PushScreen(screen);
                })
                .UCatchError("OnGlobalReady");
            }
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // The controller is destroyed only if one was created, and the property is cleared
            // either way.
            if (this.SlotmachineController != null)
            {
                this.SlotmachineController.Destroy();
            }
            this.SlotmachineController = null;
        }
    }


}
