/*
 * Runs the game's startup sequence. It initializes the global app services and sets logging
 * levels, migrates storage, and puts JSON and CSV converters on the fetcher. It also sets frame
 * rate and input, discards any earlier game logic, and loads bucket storage metadata if it is not
 * loaded yet. An async chain then initializes the services and waits for audio and the UI
 * containers before calling OnGlobalReady. OnGlobalReady applies the saved sound levels, shows the
 * downloading screen and fetches the game status. Depending on that status it shows an update
 * popup, enters the game through a new GameLogic, or shows the maintenance popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.UI.Popups;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Errors;
using TalreBex.Storage;
using TalreBex.UI.Canvas;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI
{
    public class LoadingCanvas : MonoBehaviour
    {
        private void Start()
        {
            // GameApp is initialized first because the logger setup below reads its LogProvider,
            // Serializer, build flag and environment name.
            global::Assets.Scripts.Game.GameApp.Init(null, null);

            TeldaRen.LLogger.CurrentProvider = GameApp.LogProvider;
            TeldaRen.LLogger.Serializer = GameApp.Serializer;
            // Debug builds or the "development" environment log from Trace upward, and every other
            // case logs Warning and above. For example, a release build in any other environment
            // gets Warning.
            TeldaRen.LLogger.MinimalLogLevel = GameApp.IsUnityDebugBuild || GameApp.EnvironmentName == "development" ? TeldaRen.LogLevel.Trace : TeldaRen.LogLevel.Warning;

            // The override replaces the level only when it carries a value; a null override or a
            // null level keeps the level chosen above.
            if (GameApp.OverrideSettings != null)
            {
                if (GameApp.OverrideSettings.MinimalLogLevel.HasValue)
                {
                    TeldaRen.LLogger.MinimalLogLevel = GameApp.OverrideSettings.MinimalLogLevel.Value;
                }
            }
            // Init is called only after the provider, serializer and minimal level are all
            // assigned.
            TeldaRen.LLogger.Init();

            // Storage migration runs before the fetcher, game logic and services below are set up.
            GameStorage.Migarate();

            // Converter setup applies only when the fetcher is a WWWFetcher; any other fetcher
            // type is left as it is.
            var wwwFetcher = GameApp.Fetcher as TalreBex.Fetcher.WWWFetcher;
            if (wwwFetcher != null)
            {
                // A single Json.NET converter instance is shared by the fetcher and its default
                // response parser, so the CSV converter added to its settings at the end of this
                // block reaches both.
                var newtonConverter = new TalreBex.Convertors.JsonNetConvertor();
                wwwFetcher.JsonConvertor = newtonConverter;
                wwwFetcher.DefaultResponseParser.JsonConvertor = newtonConverter;


                // Each List type registered here is one the CSV converter is told it may handle.
                // The converter is then added to the shared Json.NET serializer settings.
                var csvConverter = new TalreBex.Convertors.CsvConverter();
                csvConverter.AddAviableType(typeof(List<Context.BuyCardOptions.BuyCardOptionData>));
                csvConverter.AddAviableType(typeof(List<Context.CardResult.CardResultLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.CardWinPosition.CardWinPositionLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.ImproveWinPositionWithBooster.ImproveWinPositionWthBoosterLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.TreasureChestTypeByPosition.ChestTypeLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.CardPayout.ChestPayoutConfigData>));
                csvConverter.AddAviableType(typeof(List<Context.BonusSpotSpawnAmount.BonusSpotAmountsLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.BoostersSpawnHit.BoostersSpawnConfigLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.BonusSpots.SpotsSpawnProbabilityData>));
                csvConverter.AddAviableType(typeof(List<Context.BonusSpots.SpotRewardOptionData>));
                csvConverter.AddAviableType(typeof(List<Context.BingFullControl.BingoCardResultItem>));
                csvConverter.AddAviableType(typeof(List<Context.BingFullControl.BingoTreasureChestResultItem>));
                csvConverter.AddAviableType(typeof(List<Context.Collections.CollectionsSpawnProbabilityData>));
                csvConverter.AddAviableType(typeof(List<Context.RewardByLevel.RewardByLevelData>));
                csvConverter.AddAviableType(typeof(List<Context.AdditionalValueByLevel.AdditionalValueByLevelData>));
                csvConverter.AddAviableType(typeof(List<Context.AdditionalValueByRounds.AdditionalValueByRoundsData>));
                csvConverter.AddAviableType(typeof(List<Context.TreasureChest.ChestTypeConfigData>));
                csvConverter.AddAviableType(typeof(List<Context.CardPayout.ChestPayoutConfigData>));
                csvConverter.AddAviableType(typeof(List<Context.TreasureChest.TreasureChestRewardStepData>));
                csvConverter.AddAviableType(typeof(List<Context.Boosters.BoostersConfigData>));
                csvConverter.AddAviableType(typeof(List<Context.BoostersByTreasureChest.BoostersByTreasureChestLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.BoostersByGoldenBag.BoostersByGoldenBagLotteryData>));
                csvConverter.AddAviableType(typeof(List<Context.BoostersByPackageLottery.BoostersByPackageLotteryData>));
                newtonConverter.JsonSerializerSettings.Converters.Add(csvConverter);
            }
            // The game renders at most 30 frames per second, does not keep running when the app
            // loses focus, and accepts a single touch at a time.
            Application.targetFrameRate = 30;
            Application.runInBackground = false;
            Input.multiTouchEnabled = false;

            EventTrackingManager.InitAppsflyer();

            //Init Game

            if (GameLogic.Instance != null)
            {
                // GameLogic left over from an earlier run of this loader is destroyed and cleared;
                // a new instance is created only in OnGameStatusReady.
                GameLogic.Instance.Destroy();
                GameLogic.Instance = null;
            }


            // Bucket storage is a static field and is built only while it is null, so a repeated
            // run of this loader keeps the storage and metadata it already loaded.
            if (GameLogic.BucketsStorage == null)
            {
                // The descriptions reader loads its metadata before BucketsStorage receives it.
                // BucketsStorage then loads its own metadata, and only after that is the manager
                // initialized with it.
                StreamingFolderStorageReader descriptionsStorage = new StreamingFolderStorageReader("resources_descriptions.txt");
                descriptionsStorage.LoadMetaState();

                GameLogic.BucketsStorage = new BucketsStorage("bi2", descriptionsStorage);
                GameLogic.BucketsStorage.LoadMetaState();

                BucketStorageManager.Instance.Init(GameLogic.BucketsStorage);
            }

            // The chain starts from an already completed task. It links, in this order, the
            // service inits, the waits for audio, screens, popups and the screen blocker, and
            // finally OnGlobalReady, all wrapped under the label "MainLoading".
            ErrorHandlerHelpers.UCatchError(
                (Task.FromResult<object>(null)
                .OkTaskVoid(() => GameApp.TimeSyncer.Init())
                .OkTaskVoid(() => GameApp.Maintainer.Init())
                .OkTaskVoid(() => GameApp.Sounder.Init())
                .OkTaskVoid(() => GameApp.NotificationSettings.Init())
                .OkTaskVoid(() => GameApp.Auther.Init())
                .OkTaskVoid(() => LSingleton<AudioGlobalManager>.Instance.WaitReady)
                .OkTaskVoid(() => ScreensContainer.OnReady)
                .OkTaskVoid(() => PopupsContainer.OnReady)
                .OkTaskVoid(() => ScreenBlockerWidget.OnReady)
                .OkTaskVoid(OnGlobalReady))
                , "MainLoading");
        }

        private static void LocalNotificationInitHack()
        {

        }


        /// <summary>
        /// Sound levels are copied from the saved settings into the audio manager before any screen
        /// is pushed.
        /// </summary>
        private static Task OnGlobalReady()
        {
            LSingleton<AudioGlobalManager>.Instance.LevelBackgroundMusic = global::Assets.Scripts.Game.GameApp.Sounder.SoundSetting.BackgroundMusic;
            LSingleton<AudioGlobalManager>.Instance.LevelSoundEffect = global::Assets.Scripts.Game.GameApp.Sounder.SoundSetting.SoundEffect;
            LSingleton<AudioGlobalManager>.Instance.LevelVoice = global::Assets.Scripts.Game.GameApp.Sounder.SoundSetting.Voice;

            ScreensContainer.Instance.PushScreen("Screen.Downloading");

            // The status result is asserted non-null before the branch reads its GameUpdate.
            return ErrorHandlerHelpers.UCatchError(Task.FromResult<object>(null)
                .OkTaskResult(GameApp.GetGameStatus).AssertNotNull()
                .OkVoid(result =>
                {
                    // A pending update takes priority over an available config. Maintenance is
                    // checked only when there is neither.
                    if (result.GameUpdate != null)
                    {
                        OnGameNeedUpdate(result.GameUpdate);
                    }
                    else if (GameApp.HasGameConfig)
                    {
                        OnGameStatusReady();
                    }
                    else
                    {
                        // Maintenance time is judged against the TimeSyncer timestamp rather than
                        // the device clock.
                        if (GameApp.Maintainer.IsMaintenanceTime(GameApp.TimeSyncer.SecondsTimeStamp()))
                        {
                            OnMaintenance();
                        }
                        else
                        {
                            // With no update, no config and no maintenance, the exception goes to
                            // the enclosing UCatchError labelled "[LoadingCanvas] GetGameStatus".
                            throw new Exception("Unexpected result");
                        }
                    }
                }), "[LoadingCanvas] GetGameStatus");
        }

        private static void OnMaintenance()
        {
            var popup = PopupsContainer.Get<MaintenancePopup>();
            popup.SetMaintenanceData(GameApp.Maintainer.MaintenanceData);
        }

        private static void OnGameNeedUpdate(Game.ApiModels.Data.GameUpdateData gameUpdate)
        {
            var popup = PopupsContainer.Get<ForceUpdatePopup>();
            // The close action defaults to doing nothing, so a forced update or a missing config
            // leaves the player at the popup. Only an optional update with a config present
            // continues into the game on close.
            Action onCloseAction = () => { };
            if (!gameUpdate.IsForce && GameApp.HasGameConfig)
            {
                onCloseAction = OnGameStatusReady;
            }
            popup.Init(gameUpdate, onCloseAction);
            popup.Show();
        }

        private static void OnGameStatusReady()
        {
            // A fresh GameLogic is created here, and GoToGame is called only after its Initialize
            // task completes.
            GameLogic.Instance = new GameLogic();

            ErrorHandlerHelpers.UCatchError(GameLogic.Instance.Initialize().OkVoid(() =>
            {
                GameLogic.Instance.GoToGame();
            }), "GameLogicInit");
        }
    }
}
