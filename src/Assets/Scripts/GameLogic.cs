/*
 * Central controller for the game session, held as a single shared Instance. The constructor
 * builds player storage, the data fetcher, payment and the feature controllers, and sets
 * ContextLogic statics. It also starts a loop that saves the player every 5 seconds and a one-shot
 * maintenance check. Navigation methods chain task continuations to fetch configuration, download
 * asset buckets and then push screens. Shop, rating, Facebook and popup-sequence methods resolve
 * to a BoolClass result, and a static session timer in CheckStartNewSession can reload the Loading
 * scene once a session runs too long.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using GameConfigurationData = Assets.Scripts.Game.ApiModels.Data.GameConfigurationData;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.EventModels;
using Assets.Scripts.Game.Popups;
using Assets.Scripts.Game.Slot;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Screens;
using Assets.Scripts.UI.Sound;
using Bingo;
using Context;
using DeltaDNA;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.AssetsManagment.Bundle;
using TalreBex.BucketStorageUI;
using TalreBex.Event;
using TalreBex.Helpers;
using TalreBex.Storage;
using TalreBex.UI.Canvas;
using Slotmachine;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts
{
    public class GameLogic
    {
        /// <summary>
        /// Scene names passed to BundleManager.LoadLevelSync and compared with the active scene's
        /// name in CheckMaintenance; the two must match the built scene names exactly.
        /// </summary>
        public class SceneNames
        {
            public static string Loading = "LoadingScene";
            public static string Game = "GameScene";
        }

        public AppFetcher AppFetcher;
        public Payment Payment;
        public FacebookLogin FacebookLogin;
        public PlayerStorage PlayerStorage;
        /// <summary>
        /// Static, so the constructor reads whatever value is assigned at construction time and
        /// hands that same object to AppFetcher and SlotmachineController.
        /// </summary>
        public static BucketsStorage BucketsStorage;

        /// <summary>
        /// SyncPlayerRoutine and CheckMaintenanceRoutine compare this against the running object
        /// and stop when another GameLogic has replaced it.
        /// </summary>
        public static GameLogic Instance;

        public BingoContext BingoContext;

        public CollectionsController CollectionsController;
        public AchievementsController AchievementsController;
        public PromotionsController PromotionsController;
        public FreebiesController FreebiesController;

        public PopupsManager PopupsManager;

        public BingoRoomsManager BingoRoomsManager { get; private set; }
        public IBingoIsland BingoIsland { get; set; }

        /// <summary>
        /// Timestamps from this clock are passed whenever a bingo island or the rooms manager is
        /// quit, so island timing follows this pausable clock rather than wall time.
        /// </summary>
        public PausableTime BingoPausableTime = new PausableTime();

        public SlotmachineController SlotmachineController { get; set; }

        /// <summary>
        /// Construction order matters: PlayerStorage and AppFetcher must exist before the
        /// controllers' lambdas and the ContextLogic assignments read them, and the event
        /// subscriptions at the end are undone in Destroy.
        /// </summary>
        public GameLogic()
        {
            AppFetcher = new AppFetcher(GameApp.Fetcher, BucketsStorage);

            PlayerStorage = new PlayerStorage();
            Payment = new Payment();

            FacebookLogin = new FacebookLogin();
            // The controllers receive lambdas instead of values, so each call reads the current
            // PlayerStorage and GameConfiguration; GoToLobby later replaces the configuration in
            // AppFetcher and the controllers see it without being rebuilt.
            CollectionsController = new CollectionsController(() => { return PlayerStorage.Collections; }, () => { return PlayerStorage.NewCollections; });
            AchievementsController = new AchievementsController(() => { return PlayerStorage.Achievements; }, () => { return AppFetcher.GameConfiguration.AchievementData; });
            PromotionsController = new PromotionsController(() => { return AppFetcher.GameConfiguration.PromotionsData; });
            FreebiesController = new FreebiesController(() => { return AppFetcher.GameConfiguration.FreebiesData; });

            // The fourth argument is a filter that accepts every item because it always returns
            // true; downloads, time sync and jackpot-winner lookups are delegated to AppFetcher
            // and GameApp.
            SlotmachineController = new SlotmachineController(GameStorage.PlayerPrefsStorager, BucketsStorage, AppFetcher.DownloadSlotmachineConfiguration, (item) => { return true; }, GameApp.TimeSyncer, AppFetcher.GetJackpotWinners);
            SlotmachineController.SpaceBetweenSymbols = 80f;

            ContextLogic.Player = PlayerStorage;
            ContextLogic.GameConfiguration = AppFetcher.GameConfiguration;
            // The configuration may not be fetched yet at construction, hence the null guards;
            // GoToLobby assigns these same ContextLogic fields again after GetGameConfiguration
            // completes.
            ContextLogic.InRoundBoosterOffer = AppFetcher.GameConfiguration == null ? null : AppFetcher.GameConfiguration.InRoundBoosterOffer;
            ContextLogic.ChatMassagesConfig = AppFetcher.GameConfiguration == null ? null : AppFetcher.GameConfiguration.ChatMassagesConfig;

            BingoContext = new BingoContext();
            // One BingoRoomsManager object is shared by this class and ContextLogic through the
            // chained assignment.
            ContextLogic.BingoIslandManager = BingoRoomsManager = new BingoRoomsManager(BingoContext);

            MaintenanceInit();

            // Logging out triggers AppFetcher_IsAuthentificationChanged, which reloads the Game
            // scene.
            GameApp.Auther.IsAuthentificationChanged += AppFetcher_IsAuthentificationChanged;
            global::TalreBex.UnityThread.Factory.StartNew(SyncPlayerRoutine());

            PlayerStorage.StatsChanged += PlayerStorage_StatsChanged;

        }
        public static bool IsLogged
        {
            get
            {
                return GameApp.Auther.IsLogged;
            }
        }

        private static int _isFirstSession = -1;
        /// <summary>
        /// The answer is cached in a static tri-state: -1 means not yet read, 1 or 0 hold the first
        /// value read from the auth data. After the first read the result stays fixed for the
        /// process, even if PlayerAuthData changes later.
        /// </summary>
        public static bool IsFirstSession
        {
            get
            {
                if(_isFirstSession == -1)
                {
                    _isFirstSession = GameApp.Auther.PlayerAuthData.IsFirstSession ? 1 : 0;
                }
                return _isFirstSession == 1 ? true : false;
            }
        }

        void PlayerStorage_StatsChanged(object e)
        {
        }


        /// <summary>
        /// Reacts only to the logged-out state; a change that leaves the player logged in does
        /// nothing here.
        /// </summary>
        void AppFetcher_IsAuthentificationChanged(object e)
        {
            if (!IsLogged)
            {
                GoToGame();
            }
        }

        /// <summary>
        /// Saves the player every 5 seconds. The first save happens only after the first wait, and
        /// the instance check runs after each wait, so once Instance points to another object this
        /// loop ends without one more save.
        /// </summary>
        IEnumerator SyncPlayerRoutine()
        {
            while (true)
            {
                yield return new YieldForSeconds(5);
                if (Instance != this)
                {
                    yield break;
                }
                PlayerStorage.Save();
            }
        }

        #region Game Initialization

        /// <summary>
        /// Wraps AppFetcher.Init in a task chain so callers can sequence it with AutoLogin and
        /// GoToLobby.
        /// </summary>
        public Task Initialize()
        {
            return Task.FromResult<object>(null).OkTaskVoid(() =>
            {
                return AppFetcher.Init();
            });
        }

        /// <summary>
        /// Logs in by token only when an access token is stored; with no token the returned task is
        /// already completed and nothing is requested.
        /// </summary>
        public Task AutoLogin()
        {
            return Task.FromResult<object>(null).OkTaskVoid(() =>
            {
                if (GameApp.Auther.IsHasAccessToken())
                {
                    return AppFetcher.LoginByToken();
                }
                else
                {
                    return Task.FromResult<object>(null);
                }
            });
        }


        #endregion

        #region Maintenance

        /// <summary>
        /// Subscribes to maintenance changes and schedules one delayed check; MaintenanceDestroy
        /// removes only the subscription.
        /// </summary>
        void MaintenanceInit()
        {
            GameApp.Maintainer.MaintenanceChanged += gameProvider_MaintenanceChanged;
            global::TalreBex.UnityThread.Factory.StartNew(CheckMaintenanceRoutine());
        }


        void MaintenanceDestroy()
        {
            GameApp.Maintainer.MaintenanceChanged -= gameProvider_MaintenanceChanged;
        }

        void gameProvider_MaintenanceChanged(MaintenanceChangedEvent e)
        {
            CheckMaintenance();
        }


        /// <summary>
        /// The instance check runs once, before the 10-second wait, and the routine performs a
        /// single CheckMaintenance call rather than looping.
        /// </summary>
        IEnumerator CheckMaintenanceRoutine()
        {
            if (Instance != this)
            {
                yield break;
            }

            yield return new YieldForSeconds(10);

            CheckMaintenance();
        }

        /// <summary>
        /// On the Loading scene it only refreshes the maintenance popup's data. On any other scene
        /// it leaves for the Loading scene when the synced server timestamp falls inside the
        /// maintenance window, so a player in the lobby or a room is moved out.
        /// </summary>
        void CheckMaintenance()
        {
            Scene currentScene = SceneManager.GetActiveScene();

            if (currentScene.name == SceneNames.Loading)
            {
                PopupsContainer.Get<MaintenancePopup>("Maintenance").SetMaintenanceData(GameApp.Maintainer.MaintenanceData);
            }
            else if (GameApp.Maintainer.IsMaintenanceTime(GameApp.TimeSyncer.SecondsTimeStamp()))
            {
                BundleManager.LoadLevelSync(SceneNames.Loading);
            }
        }
        #endregion

        /// <summary>
        /// Undoes the constructor's subscriptions and quits all bingo rooms with the pausable-clock
        /// time; the save loop ends by itself once Instance stops referring to this object.
        /// </summary>
        public void Destroy()
        {
            MaintenanceDestroy();
            GameApp.Auther.IsAuthentificationChanged -= AppFetcher_IsAuthentificationChanged;
            if (PlayerStorage != null)
            {
                PlayerStorage.StatsChanged -= PlayerStorage_StatsChanged;
            }
            long currrentCalculatedTime = BingoPausableTime.MillisecondsTimeStamp();
            BingoRoomsManager.Destroy(currrentCalculatedTime);
        }

        #region navigation


        /// <summary>
        /// Brings the player to the lobby. It shows the transitional screen, returns at once if the
        /// session has expired and a restart was started, and otherwise runs, in order,
        /// configuration fetch, bingo and popups bucket downloads, slot asset and settings
        /// downloads, a collection-reward check, the transitional screen's completion, and finally
        /// the lobby screen and its setup. The last step is wrapped by UCatchError with the tag
        /// "GoToLobby".
        /// </summary>
        public Task GoToLobby(IProgress progress = null, bool first = false)
        {
            var transitionalScreen = ScreensContainer.Get<TransitionalScreen>("Screen.Transitional");
            IProgress getGameConfigProgress = new DownloadBucketProgress(1); //alvays 1

            IProgress downloadBingoBucketProgress = new DownloadBucketProgress(); //DownloadBucket inside
            IProgress downloadPopupsBucketProgress = new DownloadBucketProgress();
            IProgress downloadAssetsForLobbyProgress = new DownloadBucketProgress(); //DownloadBucket inside
            IProgress donwloadSettingForEachSlotmachineProgress = new DownloadBucketProgress(); //DownloadBucket inside
            IProgress refreshCompletedLobbyProgress = new DownloadBucketProgress(); //DownloadBucket inside

            // Six sub-progresses are combined with weights 0.16 × 5 + 0.2 = 1.0, so the
            // slot-settings and lobby-refresh shares together make up 36% of the bar and the final
            // refresh share alone is the largest at 20%.
            var meta = new MetaDownloadBucketProgress(new List<IProgress>
                                                        {   
                                                            getGameConfigProgress,
                                                            downloadBingoBucketProgress,  
                                                            downloadPopupsBucketProgress,
                                                            downloadAssetsForLobbyProgress,
                                                            donwloadSettingForEachSlotmachineProgress,
                                                            refreshCompletedLobbyProgress
                                                           },
                                                            new List<float> {
                                                                0.16f,
                                                                0.16f,
                                                                0.16f,
                                                                0.16f,
                                                                0.16f,
                                                                0.2f
                                                            });

            // With no caller progress the transitional screen displays the combined progress
            // directly; otherwise the combined progress is chained into the caller's progress.
            if (progress == null)
            {
                transitionalScreen.SetDownloadProgress(meta);
            }
            else
            {
                ProgressHelper.Chain(meta, progress);
            }

            // Captured by the chain and passed to CompleteAndWaitEnd, so the screen knows whether
            // the configuration fetch happened in this run.
            var isProgressWasWithGetGameConfig = false;
            
            ScreensContainer.Instance.PushScreen(transitionalScreen);

            // if app should be realoaded
            if (CheckStartNewSession())
            {
                // it is done
                return TaskBuilder.Ready;
            }

            return Task.FromResult<object>(null).OkTaskVoid(() =>
            {
                //tracking
                EventTrackingManager.UploadStarted();

                //get Game Config
                if (!AppFetcher.GotGameConfig)
                {
                    isProgressWasWithGetGameConfig = true;
                    // The configuration sub-progress gets the same final values in both branches,
                    // so its 0.16 share of the meta progress is filled whether or not a fetch was
                    // needed.
                    getGameConfigProgress.Set(1, 0, 1);
                    return AppFetcher.GetGameConfiguration()
                       .OkTaskVoid(() => { return Assets.Scripts.Game.Slot.Slot.SetUp(); })
                       .OkVoid(() => { BucketsStorage.CleanFileSystem(); })
                       .OkTaskVoid(() =>  
                       {
                           //Apply GameConfig
                           PopupsManager = new PopupsManager(AppFetcher.GameConfiguration.Popups, AppFetcher.GameConfiguration.Triggers);
                           ContextLogic.GameConfiguration = AppFetcher.GameConfiguration;
                           ContextLogic.InRoundBoosterOffer = AppFetcher.GameConfiguration == null ? null : AppFetcher.GameConfiguration.InRoundBoosterOffer;
                           ContextLogic.ChatMassagesConfig = AppFetcher.GameConfiguration == null ? null : AppFetcher.GameConfiguration.ChatMassagesConfig;
                           PlayerStorage.ApplyGameConfiguration(AppFetcher.GameConfiguration);
                           PlayerStorage.ApplyPlayer(AppFetcher.PlayerData);

                           // Restore runs after ApplyGameConfiguration and ApplyPlayer, so
                           // restored local state is layered on top of the server data just
                           // applied.
                           return PlayerStorage.Restore();
                       })
                       .OkTaskVoid(() =>
                       {
                           //AD
                           Singleton<AdvertisementManager>.Instance.Init();
                           //billing
                           return Payment.InitPayment();
                       })
                       .OkVoid(() => { getGameConfigProgress.Set(1, 1, 0); });
                }

                getGameConfigProgress.Set(1, 1, 0);
                return Task.FromResult<object>(null);

            })
            .OkTaskVoid(() => {return BucketsStorage.DownloadBucket(AppFetcher.BingoStorage.LinksBucketListName, downloadBingoBucketProgress);})
            .OkTaskVoid(() => {return BucketsStorage.DownloadBucket("popups", downloadPopupsBucketProgress);})
            .OkTaskVoid(() => {return SlotmachineController.DownloadAssetsForLobby(downloadAssetsForLobbyProgress);})
            .OkTaskVoid(() => {return GameLogic.Instance.SlotmachineController.UpdateSlotmachinesConfigurations(donwloadSettingForEachSlotmachineProgress, item=>{return false;}); })
            .OkTaskVoid(() => {return GameLogic.Instance.SlotmachineController.DownloadAssetsForLobby(downloadAssetsForLobbyProgress);})
            .OkVoid(() =>
            {
                // Runs before the transitional screen finishes, so reward state is updated before
                // the lobby appears.
                GameLogic.Instance.PlayerStorage.CheckPlayerCollectionRewards();
            })
            .OkTaskVoid(() =>
            {
                return transitionalScreen.CompleteAndWaitEnd(isProgressWasWithGetGameConfig);
            }).OkTaskVoid(() =>
            {

                //tracking
                EventTrackingManager.UploadEnded();
                // The bucket meta state is saved and BucketStorageManager refreshed only after
                // every download in the chain has finished.
                BucketsStorage.SaveMetaState();

                BucketStorageManager.Instance.Refresh();

                var lobyScreen = ScreensContainer.Get<LobbyScreen>("Screen.Lobby");
                // On the first lobby entry the lobby screen's visit counter is reset to 0 before
                // the screen is pushed.
                if (first)
                {
                    lobyScreen.VisitedCount = 0;
                }

                ScreensContainer.Instance.PushScreen("Screen.Lobby");

                //tracking
                EventTrackingManager.LobbyEntered("bingo");
                // After the lobby is shown: achievements are re-evaluated, the settings popup is
                // set to its lobby state, and any active bingo island is quit.
                CheckAchievements();

                SetSettingsOnLobby();

                BingoIslandExit();

                return Task.FromResult<object>(null);
            }).UCatchError("GoToLobby");
        }

        /// <summary>
        /// Quits the current island with the pausable-clock time and clears the reference, so a
        /// second call skips the quit but still runs the collections check.
        /// </summary>
        public void BingoIslandExit()
        {
            if (BingoIsland != null)
            {
                long currrentCalculatedTime = BingoPausableTime.MillisecondsTimeStamp();
                BingoIsland.Quit(currrentCalculatedTime);
                BingoIsland = null;
            }

            // When Exit from bingo we need to check is compete collection popup should be shown. It is come back from GameConfiguration
            CollectionsController.CheckIfOpenCollectionsMapPopup();
        }
        /// <summary>
        /// Puts the shared settings popup into its lobby state: no callback, top position, anchored
        /// and hidden with the wooden panel at x = -185.
        /// </summary>
        public void SetSettingsOnLobby()
        {
            SettingsPopup settings =
                    ScreensContainer.Get<SettingsPopup>("Settings");

            settings.SetCallback(null);

            settings.SetTop();
            settings.IsFullyHidedAndAnchor = false;
            settings.GoToState(HidableState.Hided);
            settings.hidedWoodPanelX = -185f;
            settings.SetHidedState();
        }

        /// <summary>
        /// Enters a bingo room: pushes the transitional screen, builds the island while its bucket
        /// downloads into slotProgress, waits for the transition, then opens the buy-card screen
        /// and runs the popups for the BingoCreditLessPreviousPurchase trigger.
        /// </summary>
        public Task GoToRoom(string alias)
        {
            var transitionalScreen = ScreensContainer.Get<TransitionalScreen>("Screen.Transitional");
            var slotProgress = new DownloadBucketProgress();
            transitionalScreen.SetDownloadProgress(slotProgress);

            return Task.FromResult<object>(null).OkTaskVoid(GoToTransitionScene)
            .OkTaskVoid(() =>
            {
                return CreateBingo(alias, slotProgress).OkVoid(island =>
                {
                    // An island left from an earlier room is quit with the pausable-clock time
                    // before the new one takes its place, so at most one island is held.
                    if (BingoIsland != null)
                    {
                        long currrentCalculatedTime = BingoPausableTime.MillisecondsTimeStamp();
                        BingoIsland.Quit(currrentCalculatedTime);
                        BingoIsland = null;
                    }
                    BingoIsland = island;
                });
            })
            .OkTaskVoid(() =>
            {
                return transitionalScreen.CompleteAndWaitEnd();

            })
            .OkVoid(() =>
            {
                //bin storage
                BucketStorageManager.Instance.SetContext("currentBingo", alias);

                ScreensContainer.Instance.PushScreen("Screen.BuyCard");

                //tracking
                EventTrackingManager.RoomEntered(); //User enters room

                PopupsManager.OpenPopups(PopupsManagerTriggers.BingoCreditLessPreviousPurchase);
            });

        }


        /// <summary>
        /// Same configuration and bucket steps as CreateBingo but creates no island. It uses its
        /// own progress object, which nothing else watches, and it also sets the "currentBingo"
        /// context.
        /// </summary>
        public Task LoadBingoIslandData(string alias)
        {
            return AppFetcher.GetBingoConfiguration(alias)
                .OkTaskVoid((config) =>
                {
                    ContextLogic.IslandConfiguration = config;

                    var innerBucketListName = AppFetcher.BingoStorage.GetInnerBucketListName(alias);

                    return BucketsStorage.DownloadBucket(innerBucketListName, new DownloadBucketProgress()).OkVoid(() =>
                    {
                        BucketsStorage.SaveMetaState();
                        BucketStorageManager.Instance.Refresh();
                        BucketStorageManager.Instance.SetContext("currentBingo", alias);
                    });
                });
        }


        /// <summary>
        /// Sets ContextLogic.IslandConfiguration before asking BingoRoomsManager for an island, so
        /// the island is created with this room's configuration. The island is returned only after
        /// the room's inner bucket is downloaded and the meta state saved.
        /// </summary>
        public Task<IBingoIsland> CreateBingo(string alias, IProgress downloadBucketProgress = null)
        {
            return AppFetcher.GetBingoConfiguration(alias)
                .OkTaskResult((config) =>
                {
                    ContextLogic.IslandConfiguration = config;

                    long currrentCalculatedTime = BingoPausableTime.MillisecondsTimeStamp();

                    var island = BingoRoomsManager.GetBingoIsland(currrentCalculatedTime);

                    var innerBucketListName = AppFetcher.BingoStorage.GetInnerBucketListName(alias);
                    return BucketsStorage.DownloadBucket(innerBucketListName, downloadBucketProgress).OkResult(() =>
                    {
                        BucketsStorage.SaveMetaState();
                        BucketStorageManager.Instance.Refresh();
                        return island;
                    });
                });
        }

        public void GoToLoginPage()
        {
            ScreensContainer.Instance.PushScreen("Screen.Login");
        }


        /// <summary>
        /// Pushes the transitional screen and returns a completed task so it can be used as a step
        /// in a task chain.
        /// </summary>
        public Task GoToTransitionScene()
        {
            ScreensContainer.Instance.PushScreen("Screen.Transitional");
            return Task.FromResult<object>(null);
        }

        #endregion navigation

        #region GameFunctions

        /// <summary>
        /// Rating flow. With no PlayerStorage it does nothing. If this version is already rated it
        /// goes straight to the store page. Otherwise the star popup decides the path: Ok with 4 or
        /// 5 stars offers the store-rating popup, Ok with fewer stars offers the contact popup and
        /// then Contact Us, and any other button ends the flow.
        /// </summary>
        public Task RateUsFlow()
        {
            if (PlayerStorage == null)
            {
                return Task.FromResult<object>(null);
            }

            if (PlayerStorage.IsVersionRated())
            {
                NativeRateApp();
                return Task.FromResult<object>(null);
            }

            var rateUsPopup = PopupsContainer.Get<RateUsPopup>();

            return ((Task)rateUsPopup.ShowAndWaitHidePopup()).OkTaskVoid(() =>
            {
                if (rateUsPopup.ButtonPressed == PopupResult.Ok)
                {
                    int selectedCount = rateUsPopup.SelectedStarsCount;

                    // The star count is saved before branching, so it is stored whether or not the
                    // player continues to the store or contact popups.
                    PlayerStorage.SaveRate(selectedCount);

                    const int minRatedStarCount = 4;
                    // For example, 4 stars leads to Popup.RateUsRate and the store page on Ok,
                    // while 3 stars falls through to Popup.RateUsContact.
                    if (selectedCount >= minRatedStarCount)
                    {
                        var rateUsPopupRate = PopupsContainer.Get("Popup.RateUsRate");

                        return ((Task)rateUsPopupRate.ShowAndWaitHidePopup()).OkVoid(() =>
                        {
                            if (rateUsPopupRate.ButtonPressed == PopupResult.Ok)
                            {
                                NativeRateApp();
                            }
                        });
                    }

                    var rateUsPopupContact = PopupsContainer.Get("Popup.RateUsContact");

                    return ((Task)rateUsPopupContact.ShowAndWaitHidePopup()).OkTaskVoid(() =>
                    {
                        if (rateUsPopupContact.ButtonPressed == PopupResult.Ok)
                        {
                            return PopupsContainer.Get("Popup.ContactUs").ShowAndWaitHidePopup();
                        }
                        return Task.FromResult<object>(null);
                    });
                }
                return Task.FromResult<object>(null);
            });
        }

        void NativeRateApp()
        {
            MNAndroidNative.RedirectStoreRatingPage(GameApp.AndroidAppUrl);
        }

        /// <summary>
        /// Static, so it reads PlayerStorage through Instance. CheckFbJoinBonus runs first and may
        /// add the bonus, then the popup is shown only if a collect item of exactly type
        /// FbJoinBonusCollectItem exists; subclasses would not match the type comparison.
        /// </summary>
        public static Task FacebookConnectBonuses()
        {
            var playerStorage = Instance.PlayerStorage;
            if (playerStorage == null)
            {
                return Task.FromResult<object>(null);
            }

            // add bonus after sign in for social
            playerStorage.CheckFbJoinBonus();

            // get items if exist
            var item = playerStorage.CollectItems.Find(x => x.GetType() == typeof(FbJoinBonusCollectItem));
            if (item == null)
            {
                return Task.FromResult<object>(null);
            }
            var fbBonus = item as FbJoinBonusCollectItem;

            // use popup to collect bonus
            var popup = PopupsContainer.Get<FacebookBonusPopup>("Popup.FacebookBonus");
            popup.Init(item);
            popup.Show(true);
            
            return popup.ShowAndWaitHidePopup();
        }



        /// <summary>
        /// Loads the Game scene through BundleManager; called when the player is no longer logged
        /// in.
        /// </summary>
        public void GoToGame()
        {
            BundleManager.LoadLevelSync(SceneNames.Game);
        }

        /// <summary>
        /// Writes Screen.sleepTimeout only when the requested state differs from the current one.
        /// Turning never-sleep off restores the system setting rather than an earlier custom value.
        /// </summary>
        public static void SetScreenNeverSleep(bool neverSleep)
        {
            // exist screen switches
            bool alreadyNeverSleep = Screen.sleepTimeout == SleepTimeout.NeverSleep;
            if (neverSleep == alreadyNeverSleep)
            {
                return;
            }

            Screen.sleepTimeout = neverSleep ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
        }


        #endregion GameFunctions

        #region Shop Functions

        /// <summary>
        /// Maps the four shop panel types that have ad triggers; any other panel, including None,
        /// gives AdvertisementTrigger.None, which BuyShopOffer treats as an error for ad offers.
        /// </summary>
        public static AdvertisementTrigger PanelTypeToAdvertisementTrigger(ShopPanelType panelType)
        {
            if (panelType == ShopPanelType.BingoCredits)
            {
                return AdvertisementTrigger.BingoCreditShop;
            }
            if (panelType == ShopPanelType.Boosters)
            {
                return AdvertisementTrigger.BoosterShop;
            }
            if (panelType == ShopPanelType.Coins)
            {
                return AdvertisementTrigger.CoinShop;
            }
            if (panelType == ShopPanelType.DaubAlert)
            {
                return AdvertisementTrigger.DaubAlertShop;
            }

            return AdvertisementTrigger.None;
        }


        /// <summary>
        /// The payment path is picked by the first match in this order: advertising offer, Coins
        /// &gt; 0, BingoCredits &gt; 0, non-empty BundleId, and otherwise a free grant. An offer
        /// that has both Coins and BingoCredits therefore charges only coins. Every path resolves
        /// to true on success and false on failure. A true dontShowPurchaseSuccessPopup returns
        /// true without the success popup or the PurchaseSucceed trigger.
        /// </summary>
        public Task<BoolClass> BuyShopOffer(OfferItemConfiguration shopOffer, UnityEngine.Events.UnityAction<RewardItem> callback = null, bool dontShowPurchaseSuccessPopup = false, ShopPanelType panelType = ShopPanelType.None)
        {
            EventTrackingManager.StartPurchase(shopOffer);

            // offer from video
            if (shopOffer.AdvertisingOffer)
            {
                var advertisementTrigger = PanelTypeToAdvertisementTrigger(panelType);
                // An ad offer needs a panel type that maps to a trigger; otherwise the error is
                // logged and false is returned without showing an ad.
                if (advertisementTrigger == AdvertisementTrigger.None)
                {
                    TeldaRen.LLogger.Current.ErrorTag("BuyShopOffer", "Wrong AdvertisementTrigger");
                    return Task.FromResult((BoolClass)false);
                }

                return Singleton<AdvertisementManager>.Instance.AdTask(advertisementTrigger).OkTaskResult((result)=>
                {
                    // The offer is granted only when the ad task reports true. This path is
                    // tracked through EventTrackingManager.Reward instead of Transaction.
                    if (result)
                    {
                        var reward = PlayerStorage.ApplyShopOffer(shopOffer);

                        // tracking
                        EventTrackingManager.Reward(reward, "Shop RV");

                        if (callback != null)
                        {
                            callback(reward);
                        }

                        // emergency bundle hack
                        if (dontShowPurchaseSuccessPopup)
                        {
                            return Task.FromResult((BoolClass)true);
                        }

                        return ShowPurchaseSuccessPopup(shopOffer);
                    }

                    return Task.FromResult((BoolClass)false);
                });
            }

            if (shopOffer.Coins > 0)
            {
                // For example, with a balance of 500 and an offer costing 300 coins, a reward of
                // -300 coins is applied first and the offer is granted after; with a balance of
                // 200 the failed popup is shown and nothing changes.
                if (PlayerStorage.CoinsBalance >= shopOffer.Coins)
                {
                    if (shopOffer.Reward !=null)
                    {
                        // Coin purchases that include boosters, through either a restriction list
                        // or a specific-boosters list, add one step to the
                        // coins-for-booster-packages achievement.
                        if ((shopOffer.Reward.BoostersRestriction != null && shopOffer.Reward.BoostersRestriction.Count > 0)
                            || (shopOffer.Reward.SpecificBoosters != null && shopOffer.Reward.SpecificBoosters.Count > 0))
                        {
                            Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.BingoBuyXboosterPackagesWithCoins,null, 0, true);
                        }
                    }

                    PlayerStorage.ApplyReward(new RewardItem { Coins = -shopOffer.Coins });

                    var reward = PlayerStorage.ApplyShopOffer(shopOffer);

                    if (callback != null)
                    {
                        callback(reward);
                    }

                    // tracking
                    EventTrackingManager.Transaction(null, shopOffer, null, reward);

                    // emergency bundle hack
                    if (dontShowPurchaseSuccessPopup)
                    {
                        return Task.FromResult((BoolClass)true);
                    }
                    return ShowPurchaseSuccessPopup(shopOffer);
                }

                return ShowPurchaseFailedPopup(shopOffer);
            }

            if (shopOffer.BingoCredits > 0)
            {
                // Same flow as the coin branch but debits bingo credits, and there is no
                // achievement step.
                if (PlayerStorage.BingoCreditsBalance >= shopOffer.BingoCredits)
                {
                    PlayerStorage.ApplyReward(new RewardItem { BingoCredits = -shopOffer.BingoCredits });

                    var reward = PlayerStorage.ApplyShopOffer(shopOffer);

                    if (callback != null)
                    {
                        callback(reward);
                    }

                    // tracking
                    EventTrackingManager.Transaction(null, shopOffer, null, reward);

                    // emergency bundle hack
                    if (dontShowPurchaseSuccessPopup)
                    {
                        return Task.FromResult((BoolClass)true);
                    }
                    return ShowPurchaseSuccessPopup(shopOffer);
                }

                return ShowPurchaseFailedPopup(shopOffer);
            }

            if (!String.IsNullOrEmpty(shopOffer.BundleId))
            {
                //AquireIAP
                return PlayerStorage.Save(true).OkTaskResult(() =>
                {
                    EventHub.Instance.RaiseEvent("2004");

                    return Payment.BuyShopOffer(shopOffer).SThen((result) =>
                    {
                        EventHub.Instance.RaiseEvent("2005");

                        // emergency bundle hack
                        if (!result.IsFaulted && result.Result.Value)
                        {
                            var reward = PlayerStorage.ApplyRewardBoosterRestriction(shopOffer.Reward);

                            if (callback != null)
                            {
                                callback(reward);
                            }

                            if (dontShowPurchaseSuccessPopup)
                            {
                                return Task.FromResult((BoolClass)true);
                            }

                            return ShowPurchaseSuccessPopup(shopOffer);
                        }

                        return ShowPurchaseFailedPopup(shopOffer);
                    });
                });
            }

            // only for BingoPacks
            var returnReward = PlayerStorage.ApplyShopOffer(shopOffer);

            // tracking
            EventTrackingManager.Transaction(null, shopOffer, null, returnReward);

            // emergency bundle hack
            if (dontShowPurchaseSuccessPopup)
            {
                return Task.FromResult((BoolClass)true);
            }

            return ShowPurchaseSuccessPopup(shopOffer);

        }

        /// <summary>
        /// Plays the purchase sound, tracks the popup, then waits until it is hidden. Bundle offers
        /// also run the PurchaseSucceed trigger popups. The task always resolves true once those
        /// finish.
        /// </summary>
        private Task<BoolClass> ShowPurchaseSuccessPopup(OfferItemConfiguration shopOffer)
        {
            PlaySoundPurchaseSuccees();

            var purchaseComletePopup = PopupsContainer.Get("PurchaseComplete");

            EventTrackingManager.UiInteraction("transaction", "success", String.Empty,
                purchaseComletePopup.gameObject,
                null, null, null); // show purchase success popup

            return ((Task)purchaseComletePopup.ShowAndWaitHidePopup())
                .OkTaskVoid(() =>
                {
                    // emergency bundle hack
                    if (!String.IsNullOrEmpty(shopOffer.BundleId))
                    {
                        return PopupsManager.OpenPopups(PopupsManagerTriggers.PurchaseSucceed);
                    }
                    return Task.FromResult((BoolClass)true);
                }).OkResult(() =>
                {
                    return (BoolClass)true;
                });
        }

        /// <summary>
        /// Tracks the failure, shows the popup with the offer set on it, and resolves false once it
        /// is hidden.
        /// </summary>
        private Task<BoolClass> ShowPurchaseFailedPopup(OfferItemConfiguration shopOffer)
        {
            var purchaseComletePopup = PopupsContainer.Get<PurchaseFailedPopup>("PurchaseFailed");

            // tracking
            EventTrackingManager.UiInteraction("transaction", "failed", String.Empty,
                purchaseComletePopup.gameObject,
                null, null, null); // show purchase failed popup

            purchaseComletePopup.SetItem(shopOffer);

            return ((Task)purchaseComletePopup.ShowAndWaitHidePopup())
                .OkResult(() =>
                {
                    return (BoolClass)false;
                });
        }

        #endregion
        #region MissionsAndPopups

        /// <summary>
        /// Reuses an existing popup for the key or instantiates one, then passes it the
        /// configuration found under that key in GameConfiguration.Popups when it implements
        /// IConfigurablePopup. The result is null when neither lookup gives a popup.
        /// </summary>
        public BasePopup InitPopup(string key)
        {
            var popup = PopupsContainer.Instance.GetUIElement<BasePopup>(key) ?? PopupsContainer.Instance.InstatiateUIElement<BasePopup>(key);
            if (popup != null)
            {
                PopupConfiguration configuration = ConfigurableUIElementHelper.FindConfiguration(AppFetcher.GameConfiguration.Popups, key);

                IConfigurablePopup configurable = popup.GetComponent<IConfigurablePopup>();
                if (configurable != null)
                {
                    configurable.InititializeConfiguration(configuration);
                }
                return popup;
            }
            return null;
        }

        /// <summary>
        /// Resolves true only when the player chooses Ok, which also enters the room through
        /// Instance.GoToRoom. Cancel and Close are tracked with different labels and, like any
        /// other button, resolve false.
        /// </summary>
        static Task<BoolClass> GoToNewUnlockedRoom(BingoLobbyConfigItem room)
        {
            var unlockPopup = PopupsContainer.Get<UnlockedPopup>("Popup.UnlockedRoom");
            unlockPopup.SetData(room);
            return ((Task)unlockPopup.ShowAndWaitHidePopup()).OkTaskResult(() =>
            {
                if (unlockPopup.ButtonPressed == PopupResult.Ok) // Try
                {
                    EventTrackingManager.ContentUnlocked("TRY", false);
                    return Instance.GoToRoom(room.Alias).OkResult(() => { return (BoolClass)true; });
                }

                if (unlockPopup.ButtonPressed == PopupResult.Cancel) // Stay
                {
                    EventTrackingManager.ContentUnlocked("STAY", true);
                }
                else if (unlockPopup.ButtonPressed == PopupResult.Close) // X
                {
                    EventTrackingManager.ContentUnlocked("CLOSE", true);
                }
                return Task.FromResult((BoolClass)false);
            });
        }

        /// <summary>
        /// Shows unlock popups one at a time, recursing on the rest of the list, and changes the
        /// caller's list. Entering a room clears the list and resolves true; each declined popup
        /// removes its room first. For example, with three rooms, declining the first and entering
        /// the second leaves the third unshown and the list empty. An empty or null list resolves
        /// false.
        /// </summary>
        public Task<BoolClass> GoToNewUnlockedRooms(List<BingoLobbyConfigItem> newUnlockedItems)
        {
            if (newUnlockedItems == null || newUnlockedItems.Count == 0)
            {
                return Task.FromResult((BoolClass)false);
            }

            return GoToNewUnlockedRoom(newUnlockedItems[0])
                .OkTaskResult((task) =>
                {
                    if (task.Result)
                    {
                        newUnlockedItems.Clear();
                        return task;
                    }
                    newUnlockedItems.RemoveAt(0);
                    return GoToNewUnlockedRooms(newUnlockedItems);
                });
        }

        /// <summary>
        /// An explicit data argument takes priority over ContextLogic.IslandConfiguration, and the
        /// method throws when neither is set. The completed-collection popup appears only when
        /// needPopup is true and the island's collection is complete. ContextLogic is overwritten
        /// with data only in that case, before the popup reads it.
        /// </summary>
        public Task GoToCompletedCollection(bool needPopup, BingoConfigurationData data = null)
        {
            BingoConfigurationData island = null;
            if (data == null)
            {
                island = ContextLogic.IslandConfiguration;
            }
            else
            {
                island = data;
            }

            if (island == null)
            {
                throw new Exception("no active island");
            }
            if (CollectionsController.IsCollectionComplete(island.CollectionsSpawnProbability) && needPopup)
            {
                if (data != null)
                {
                    ContextLogic.IslandConfiguration = data;
                }
                var popup = PopupsContainer.Get<CollectionCompletedPopup>("Popup.CollectionCompleted");
                return popup.ShowAndWaitHidePopup();
            }
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Looks up the treasure-chest reward for the level, tracks the level-up, and resolves true
        /// only when the popup is closed with Ok.
        /// </summary>
        static Task<BoolClass> GoToLevelUp(int level)
        {
            TreasureReward chestResult = ContextLogic.GetTreasureChestResultByLevel(level);

            LevelUpPopup popup = null;
            popup = PopupsContainer.Get<LevelUpPopup>("Popup.LevelUp");
            EventTrackingManager.LevelUp(level);
            popup.SetData(level, chestResult);
            
            return popup.ShowAndWaitHide().OkTaskResult(() =>
            {
                return Task.FromResult((BoolClass)(popup.ButtonPressed == PopupResult.Ok));
            });
        }
        /// <summary>
        /// Shows one level-up popup per item in order and removes each item from the caller's list,
        /// whatever button is pressed. The recursion ends at the empty-list case, so the final
        /// result is false and the list is empty.
        /// </summary>
        public Task<BoolClass> GoToLevelUps(List<LevelUpItem> levelUpItems)
        {
            if (levelUpItems == null || levelUpItems.Count == 0)
            {
                return Task.FromResult((BoolClass)false);
            }

            return GoToLevelUp(levelUpItems[0].Level)
                .OkTaskResult((Task<BoolClass> task) =>
                {
                    levelUpItems.RemoveAt(0);
                    return GoToLevelUps(levelUpItems);
                });
        }

        #endregion MissionsAndPopups

        #region Sound

        /// <summary>
        /// Resolves the clip path through SoundManger, loads the clip and plays it as an effect on
        /// the "general.popupappear" audio instance.
        /// </summary>
        void PlaySoundPurchaseSuccees()
        {
            var name = SoundManger.Instance.GetPath("General.PurchaseSuccees");
            var purchaseSuccees = AudioGlobalManager.Instance.Audio.GetAudioClip(name, true);
            AudioGlobalManager.GetAudioInstance("general.popupappear").Play(purchaseSuccees, TalreBex.AssetsManagment.AudioType.Effect, 0);
        }

        void PlaySoundSplashScreen()
        {
            string audioKey = "General.SplashScreen";
            string sound = SoundManger.Instance.GetPath(audioKey);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(sound, false, true, 0, false);
        }

        #endregion Sound


        #region Overrriding

        /// <summary>
        /// Replaces the fetched triggers and popups with local JSON text assets when present,
        /// trying the name with the ".json" suffix first and then without it. A missing asset or a
        /// parse that yields null keeps the fetched list, and exceptions are logged without
        /// stopping the method.
        /// </summary>
        private void OverrideGameConfiguration()
        {
            GameConfigurationData gameConfig = AppFetcher.GameConfiguration;
            try
            {
                UnityEngine.Object obj1 = UnityEngine.Resources.Load("local.game_configuration.triggers.json");
                UnityEngine.Object obj2 = UnityEngine.Resources.Load("local.game_configuration.triggers");
                UnityEngine.TextAsset asset = (UnityEngine.TextAsset)obj1 ?? (UnityEngine.TextAsset)obj2;
                string json = (asset != null) ? asset.text : null;
                List<TriggerItem> popups = GameApp.JsonConvertor.ParseJson<List<TriggerItem>>(json);
                if (popups != null)
                    gameConfig.Triggers = popups;
            }
            catch (Exception ex)
            {
                TeldaRen.LLogger.Current.Error(ex);
            }
            try
            {
                UnityEngine.Object obj1 = UnityEngine.Resources.Load("local.game_configuration.popups.json");
                UnityEngine.Object obj2 = UnityEngine.Resources.Load("local.game_configuration.popups");
                UnityEngine.TextAsset asset = (UnityEngine.TextAsset)obj1 ?? (UnityEngine.TextAsset)obj2;
                string json = (asset != null) ? asset.text : null;
                List<PopupConfiguration> popups = GameApp.JsonConvertor.ParseJson<List<PopupConfiguration>>(json);
                if (popups != null)
                    gameConfig.Popups = popups;
            }
            catch (Exception ex)
            {
                TeldaRen.LLogger.Current.Error(ex);
            }

            // Builds a bucket list named "popups" with the configuration's version from the
            // resources of every popup, copying four fields of each entry and skipping popups with
            // none. It is then registered with BucketsStorage, so the "popups" bucket downloaded
            // in GoToLobby can include these resources.
            BucketList bucketList = new BucketList()
            {
                Version = gameConfig.Version,
                Name = "popups",
                Items = new List<ResourceItemData>()
            };

            foreach (var popup in gameConfig.Popups)
            {
                if (popup.Resources == null || popup.Resources.Count == 0)
                {
                    continue;
                }

                foreach (ResourceItemData resourceItem in popup.Resources)
                {
                    var item = new ResourceItemData
                    {
                        ContentType = resourceItem.ContentType,
                        Hash = resourceItem.Hash,
                        Name = resourceItem.Name,
                        RemotePath = resourceItem.RemotePath
                    };
                    bucketList.Items.Add(item);
                }
            }
            BucketsStorage.AddBucketList(bucketList);
        }
        #endregion

        #region Facebook

        /// <summary>
        /// A logged-in non-guest already has a Facebook link and gets true at once. Otherwise the
        /// Facebook login runs; a cancelled login resolves false, and a token continues to
        /// registration.
        /// </summary>
        public Task<BoolClass> FacebookJoin()
        {
            if (!IsLogged || GameApp.Auther.UserData.IsGuest)
            {
                return FacebookLogin.LoginTask().OkTaskResult((loginTask) =>
                {
                    if (loginTask.IsCanceled)
                    {
                        //unconnected
                        return Task.FromResult((BoolClass)false);
                    }
                    string facebookToken = loginTask.Result;
                    return ContinueFacebookRegistration(facebookToken);
                });
            }
            return Task.FromResult(BoolClass.True);
        }


        /// <summary>
        /// Asks the server whether the token is already bound. If bound, the player must confirm a
        /// merge: Ok registers with merge and no social connect, and any other button resolves
        /// false. If not bound, it registers with social connect and no merge.
        /// </summary>
        public Task<BoolClass> ContinueFacebookRegistration(string facebookToken)
        {
            EventHub.Instance.RaiseEvent("2004");
            
            return AppFetcher.IsFacebookTokenBound(facebookToken)
                .UThenRaiseEvent("2005")
                .OkTaskResult((tokenTask) =>
                {
                    bool excist = tokenTask.Result.Value;

                    if (excist)
                    {
                        // if token exist - ask to merge
                        var popup = PopupsContainer.Get("Popup.ConfirmAccountMerge");

                        return popup.ShowAndWaitHide().OkTaskResult(() =>
                        {
                            // merge
                            if (popup.ButtonPressed == PopupResult.Ok)
                            {
                                return RegisterWithFacebook(facebookToken, false, true);
                            }

							// cancel
							return Task.FromResult((BoolClass)false);
                        });
                    }

                    // if not exist - create
                    return RegisterWithFacebook(facebookToken, true, false);
                });
        }

        /// <summary>
        /// The same before and after events bracket the registration call as in the purchase flow.
        /// A merge by a logged-in player restarts the app so the merged account is loaded; in every
        /// case the chain resolves true afterwards.
        /// </summary>
        Task<BoolClass> RegisterWithFacebook(string facebookToken, bool socialConnect, bool merge)
        {
            EventHub.Instance.RaiseEvent("2004");
            return AppFetcher.RegisterFacebook(facebookToken, socialConnect, merge)
            .UThenRaiseEvent("2005")
            .OkVoid((result) =>
            {
                if (IsLogged && merge)
                {
                    Restart();
                }
            }).OkResult(()=>
            {
                return BoolClass.True;
            });
        }

  #endregion

        #region Application Start

        /// <summary>
        /// Session start in Unix seconds; 0 means no session has started, and the next
        /// CheckStartNewSession call starts one.
        /// </summary>
        static int _sesstionStartedUnixSeconds = 0;

        /// <summary>
        /// Resets the session start so the next check opens a new session, stops background music
        /// and any audio players in use, clears cached tweens, then loads the Loading scene.
        /// </summary>
        public static void Restart()
        {
            // Reset actual session timer
            _sesstionStartedUnixSeconds = 0;

            // stop sounds audio playing
            LSingleton<SoundManger>.Instance.StopSoundBackgroundMusic();
            if (LSingleton<AudioGlobalManager>.Instance != null && LSingleton<AudioGlobalManager>.Instance.Audio != null)
            {
                LSingleton<AudioGlobalManager>.Instance.Audio.StopAllPlayersInUse();
            }

            // stop animations
            DOTween.ClearCachedTweens();

            BundleManager.LoadLevelSync(SceneNames.Loading);
        }

        /// <summary>
        /// Returns true and restarts the app once a session lasts longer than
        /// ApplicationReloadTime. A missing configuration or a value of 0 falls back to 3 × 60 =
        /// 180 seconds. For example, the first call sets the start and gets 0 ≤ 180, so false; a
        /// call 200 seconds later gets 200 &gt; 180, so it restarts and returns true.
        /// </summary>
        public static bool CheckStartNewSession()
        {
            int nowSeconds = TimeHelper.NowToSecondsTimeStamp();

            // first call for New Session
            if(_sesstionStartedUnixSeconds == 0)
            {
                _sesstionStartedUnixSeconds = nowSeconds;
            }

            // remian time for Session
            int actualSessionTime = nowSeconds - _sesstionStartedUnixSeconds;


            int maxSessionTimesSeconds = 0;
            if (Instance != null && Instance.AppFetcher != null && Instance.AppFetcher.GameConfiguration != null)
            {
                maxSessionTimesSeconds = Instance.AppFetcher.GameConfiguration.ApplicationReloadTime;
            }

            // default
            if (maxSessionTimesSeconds == 0)
            {
                maxSessionTimesSeconds = 3 * 60;
            }

            // Session is not expired
            if (actualSessionTime <= maxSessionTimesSeconds)
            {
                return false;
            }

            // stop the Game
            GameLogic.Restart();

            return true;

        }

        #endregion Application Start

        /// <summary>
        /// Re-checks exploration achievements for every bingo island and every lobby slot machine.
        /// Each unlock needs the player level to reach both RequiredLevels and
        /// OriginalRequiredLevels; for example, level 12 against values of 10 and 15 does not
        /// unlock.
        /// </summary>
        public void CheckAchievements(bool showTooltip = false, bool checkOldCollections = true)
        {
            var playerStorage = PlayerStorage;

            var islands = AppFetcher.GameConfiguration.BingoLobby;
            var slotmachines = SlotmachineController.Lobby;

            foreach (var island in islands)
            {
                if (playerStorage.Level >= island.RequiredLevels && playerStorage.Level >= island.OriginalRequiredLevels)
                {
                    AchievementsController.ApplyAchievementProgress(1, AchievementKeys.ExplorationUnlockBingoIslandByAlias, island.Alias, 0, showTooltip); // unlock all bingo islands
                }

                if (checkOldCollections)
                {
                    int currentCount = CollectionsController.GetCollectionsAmountOfTypes(island.CollectionsList);
                    int totalCount = GameLogic.Instance.CollectionsController.GetCollectionsTotalCountForRoom(island);
                    // A collection counts as complete only when the owned amount equals the room
                    // total and is not zero, so rooms without collections never grant it.
                    if (currentCount == totalCount && currentCount != 0)
                    {
                        AchievementsController.ApplyAchievementProgress(1, AchievementKeys.ExplorationCompleteCollectionOfIslandByAlias, island.Alias, 0, showTooltip); // complete all bingo Island collections
                    }
                }
            }

            foreach (var slotmachine in slotmachines)
            {
                if (playerStorage.Level >= slotmachine.RequiredLevels && playerStorage.Level >= slotmachine.OriginalRequiredLevels)
                {
                    AchievementsController.ApplyAchievementProgress(1, AchievementKeys.ExplorationUnlockSlotByAlias, slotmachine.Alias, 0, showTooltip); // unlock all slots
                }
            }
        }

    }
}
