/*
 * Coordinates the slot lobby and the single active machine. The constructor builds the helper
 * controllers and a storage that links lobby items to per-machine bucket lists, then starts a
 * jackpot sync loop. SetConfig must succeed before the controller is ready: it loads local machine
 * stats, then applies a newer lobby config to storage, bets, rigged spins and jackpots.
 * LoadSlotmachine fetches a machine's configuration and assets and swaps it in as
 * ActiveSlotmachine, publishing its alias as a bucket context; MakeSpin then spins that machine
 * and updates rigged, jackpot and achievement state.
 */
namespace Slotmachine.Loby {
    using TalreBex;
    using TalreBex.BucketStorageUI;
    using TalreBex.Helpers;
    using TalreBex.Storage;
    using Models;
    using Slotmachine;
    using Slotmachine.LocalMachines;
    using Slotmachine.Logic.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using SpicyPixel.Threading;
    using SpicyPixel.Threading.Tasks;


    public class SlotmachineController {

        public readonly string ActiveSlotmachineAliasParameter;
        /// <summary>
        /// Inner bucket list name built from the placeholder {{activeSlotmachineAlias}} instead of
        /// a real alias.
        /// </summary>
        public readonly string ActiveSlotmachineBucketMask;

        /// <summary>
        /// Links lobby items to per-machine configurations. It is built in the constructor with the
        /// lobby_slot list name and name templates for inner lists and link items.
        /// </summary>
        private readonly CommonLinsInnerDataStorager<SlotmachineConfigurationData, LobbyConfigItem> slotsStorage;

        private readonly Func<string, int, Task<SlotmachineConfigurationData>> downloadSlotmachineConfigurationFunc;

        /// <summary>
        /// Decides whether a lobby item may be opened. It is used by the last-available search and
        /// as the gate in LoadSlotmachine.
        /// </summary>
        private readonly Func<LobbyConfigItem, bool> availableMatchFunc;

        private readonly TalreBex.AssetsManagment.IStorager storager;

        public LocalMachinesController LocalMachinesController { get; private set; }

        /// <summary>
        /// The last applied config; its Version decides whether SetConfig does any work.
        /// </summary>
        private SlotConfig slotConfig;

        public BetsControllercs BetsController { get; private set; }

        public List<LobbyConfigItem> Lobby { get; private set; }

        public Logic.Slotmachine ActiveSlotmachine { get; private set; }

        public RiggedSpinsController RiggedSpinsController { get; private set; }

        public JackpotController<JackpotWinner> JackpotController { get; private set; }

        readonly BucketsStorage bucketsStorage;
        public readonly string LobbyBucketListName;
       
        /// <summary>
        /// Static and mutable, so a change applies to every instance.
        /// </summary>
        public static float SpaceBetweenSymbols = 110f;

        /// <summary>
        /// True only after SetConfig has applied a new config and jackpot init has finished; the
        /// periodic jackpot update waits for it.
        /// </summary>
        public bool IsReady { get; private set; }
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Order matters here: slotsStorage must exist before ActiveSlotmachineBucketMask is
        /// derived from it. UpdateAllJackpots runs once here, before any config is set.
        /// </summary>
        public SlotmachineController(TalreBex.AssetsManagment.IStorager storager, BucketsStorage bucketsStorage, Func<string, int, Task<SlotmachineConfigurationData>> downloadSlotmachineConfigurationFunc, Func<LobbyConfigItem, bool> availableMatchFunc, ITimer timer, Func<Task<List<JackpotWinner>>> getJackpotWinnersFunc) {
            this.storager = storager;
            this.bucketsStorage = bucketsStorage;
            this.availableMatchFunc = availableMatchFunc;
            this.LocalMachinesController = new LocalMachinesController(storager, this);
            this.BetsController = new BetsControllercs(this);
            this.RiggedSpinsController = new RiggedSpinsController();
            this.downloadSlotmachineConfigurationFunc = downloadSlotmachineConfigurationFunc;

            this.JackpotController = new JackpotController<JackpotWinner>(storager, timer, getJackpotWinnersFunc);

            LobbyBucketListName = "lobby_slot";

            // Example: alias fruits gives the inner list name slotmachine_fruits, and resource
            // icon with alias fruits gives the link item icon_fruits.
            this.slotsStorage =
                 new CommonLinsInnerDataStorager<SlotmachineConfigurationData, LobbyConfigItem>(
                     "SlotStorage",
                     bucketsStorage,
                     storager,
                     LobbyBucketListName,
                     (alias) => string.Format("slotmachine_{0}", alias),
                     (resourceName, alias) => string.Format("{0}_{1}", resourceName, alias));

            JackpotController.UpdateAllJackpots();

            // The routine runs until a tick after Destroy sets IsDestroyed.
            UnityThread.Factory.StartNew(SyncJackpotRoutine());

            ActiveSlotmachineAliasParameter = "activeSlotmachineAlias";

            this.ActiveSlotmachineBucketMask = slotsStorage.GetInnerBucketListNameFunc("{{" + this.ActiveSlotmachineAliasParameter + "}}");
        }

        /// <summary>
        /// Sorts a copy of Lobby by RequiredLevels, ascending, then scans from the highest level
        /// down and returns the first entry with IsComingSoon 0 that passes availableMatchFunc. If
        /// none passes, the lowest-level entry is returned anyway. Array.Sort does not keep a fixed
        /// order for equal levels. Lobby is null before SetConfig, and an empty Lobby makes the
        /// fallback index throw.
        /// </summary>
        public LobbyConfigItem GetLinkToLastAvailableSlotmachine() {
            var l = this.Lobby;

            var arr = l.ToArray();

            Array.Sort(arr, (a, b) => a.RequiredLevels.CompareTo(b.RequiredLevels));

            for(int i = arr.Length - 1; i >= 0; i--) {
                if(arr[i].IsComingSoon == 0 && availableMatchFunc(arr[i])) {
                    return arr[i];
                }
            }

            return arr[0];
        }

        /// <summary>
        /// Wraps around, so the first entry's previous entry is the last one: with three entries,
        /// index 0 gives index 2. An unknown alias throws.
        /// </summary>
        public LobbyConfigItem GetLinkToPrevSlotmachine(string slotmachineAlias) {
            var l = this.Lobby;
            var item = l.FindElement(t => t.Alias == slotmachineAlias);

            if (item != null) {
                var i = l.IndexOf(item) - 1;
                if (i < 0) {
                    i = l.Count - 1;
                }

                return l[i];
            } else {
                throw new Exception("not valid alias");
            }
        }

        /// <summary>
        /// Wraps forward: with three entries, index 2 gives index 0. An unknown alias throws.
        /// </summary>
        public LobbyConfigItem GetLinkToNextSlotmachine(string slotmachineAlias) {
            var l = this.Lobby;
            var item = l.FindElement(t => t.Alias == slotmachineAlias);

            if (item != null) {
                var i = l.IndexOf(item) + 1;
                if (i == l.Count) {
                    i = 0;
                }

                return l[i];
            } else {
                throw new Exception("not valid alias");
            }
        }

        public string GetBucketItemNameForLobbyItem(string resourceName, string alias) {
            return this.slotsStorage.GetLinkBucketItemNameFunc(resourceName, alias);
        }

        public string GetLobbyBucketPath(string resourceName, string alias) {
            return BucketStorageManager.Instance.GetPath(this.GetBucketItemNameForLobbyItem(resourceName, alias), this.slotsStorage.LinksBucketListName, true);
        }

        public string GetBucketNameOfSlotMahine(string slotmachineAlias) {
            return this.slotsStorage.GetInnerBucketListName(slotmachineAlias);
        }

        /// <summary>
        /// Polls every 5 seconds. Ticks before SetConfig completes skip the update, and the loop
        /// ends on the first tick after Destroy.
        /// </summary>
        System.Collections.IEnumerator SyncJackpotRoutine() {
            while (true) {
                yield return new YieldForSeconds(5);
                if (IsDestroyed) {
                    yield break;
                }

                if (IsReady) {
                    JackpotController.UpdateAllJackpots();
                }
            }
        }

        /// <summary>
        /// Null arguments throw synchronously. Local machine data loads first; the rest runs only
        /// when the new Version differs from the applied one. Example: with version 3 applied, a
        /// new 3 returns at once and playerStat is ignored, while a new 4 re-applies everything.
        /// With no prior config the old version counts as 0, so a first config with Version 0 is
        /// never applied and IsReady stays false.
        /// </summary>
        public Task SetConfig(SlotConfig slotConfig, PlayerStat playerStat) {
            if(slotConfig == null) {
                throw new Exception("slotConfig not defined");
            }

            if(playerStat == null) {
                throw new Exception("playerStat not defined");
            }

            return TaskHelpersThen.OkTaskVoid(this.LocalMachinesController.InitLocalMachinesData(), () =>
            {
                var oldVersion = (this.slotConfig != null) ? this.slotConfig.Version : 0;
                var newVersion = slotConfig.Version;

                if (newVersion == oldVersion) {
                    return Task.FromResult<object>(null);
                }

                this.slotConfig = slotConfig;

                this.slotsStorage.ApplyLinkItems(this.slotConfig.Lobby, newVersion);

                // Lobby holds the same list object, so later edits to slotConfig.Lobby show
                // through.
                Lobby = slotConfig.Lobby;

                BetsController.SetBetsConfiguration(slotConfig);

                RiggedSpinsController.SetConfig(slotConfig, playerStat);

                // IsReady becomes true only after jackpot init succeeds, which also enables the
                // periodic jackpot sync.
                return TaskHelpersThen.OkVoid(JackpotController.Init(Lobby),
                    delegate () {
                        IsReady = true;
                    });
            });
        }

        /// <summary>
        /// machFunc is passed through unchanged and defaults to null.
        /// </summary>
        public Task UpdateSlotmachinesConfigurations(IProgress progress, Func<LobbyConfigItem, bool> machFunc = null) {
            return this.slotsStorage.UpdateInners(progress, this.downloadSlotmachineConfigurationFunc, machFunc);
        }

        /// <summary>
        /// Setting IsDestroyed first stops the sync loop at its next tick. The local-stats and
        /// jackpot saves are started but not waited on. The active machine is then torn down and
        /// the alias context is cleared.
        /// </summary>
        public void Destroy() {
            IsDestroyed = true;
            this.LocalMachinesController.SaveLocalMachineData();
            this.JackpotController.Save();

            if (this.ActiveSlotmachine != null) {
                this.ActiveSlotmachine.Destroy();
                this.ActiveSlotmachine = null;
                BucketStorageManager.Instance.SetContext(this.ActiveSlotmachineAliasParameter, string.Empty);
            }
        }

        /// <summary>
        /// Performs the same machine teardown as Destroy, without saving anything or stopping the
        /// jackpot loop.
        /// </summary>
        public void GoLobby() {
            if (this.ActiveSlotmachine != null) {
                this.ActiveSlotmachine.Destroy();
                this.ActiveSlotmachine = null;
                BucketStorageManager.Instance.SetContext(this.ActiveSlotmachineAliasParameter, string.Empty);
            }
        }

        /// <summary>
        /// Progress is weighted 20% for getting the up-to-date config and 80% for the bucket
        /// download, chained to the caller's progress. The steps run in order: fetch the config for
        /// the alias, download that machine's inner bucket list, then build the machine with the
        /// bucket's loaded version.
        /// </summary>
        Task<Logic.Slotmachine> CreateSlotmachine(LobbyConfigItem lobbyConfigItem, IProgress progress = null) {
            IProgress getUpToDateInnerProgress = new DownloadBucketProgress(1);

            IProgress downloadBucketProgress = new DownloadBucketProgress();

            var realTaskProgress = new MetaDownloadBucketProgress(new List<IProgress>() { getUpToDateInnerProgress, downloadBucketProgress }, new List<float>() { 0.2f, 0.8f });
            ProgressHelper.Chain(realTaskProgress, progress);

            return TaskHelpersThen.OkTaskResult(Task.FromResult<object>(null), () =>
            {
                var alias = lobbyConfigItem.Alias;
                var name = slotsStorage.GetInnerBucketListName(alias);

                getUpToDateInnerProgress.Set(1, 0, 1);
                return TaskHelpersThen.OkTaskResult(slotsStorage.GetUpToDateInner(alias, downloadSlotmachineConfigurationFunc), (config) =>
                {
                    getUpToDateInnerProgress.Set(1, 1, 0);
                    return TaskHelpersThen.OkResult(bucketsStorage.DownloadBucket(name, downloadBucketProgress), () => {
                        // Read after the download completes, so it is the version of the bucket
                        // just loaded.
                        var currentVersion = bucketsStorage.ReferenceBuckets[name].LoadedVersion;
                        return new Logic.Slotmachine(config, currentVersion, lobbyConfigItem);
                    });
                });

            });
        }

        /// <summary>
        /// Returns at once if the requested machine is already active. The old machine is destroyed
        /// only after the new one is built, and only if progress was not canceled; a canceled load
        /// drops the new machine and keeps the old one active. An item that fails
        /// availableMatchFunc yields a faulted task instead of a throw.
        /// </summary>
        public Task LoadSlotmachine(LobbyConfigItem lobbyConfigItem, IProgress progress) {
            var current = this.ActiveSlotmachine;
            if (current != null && current.Alias == lobbyConfigItem.Alias) {
                return Task.FromResult<object>(null);
            }

            if (this.availableMatchFunc(lobbyConfigItem)) {
                return TaskHelpersThen.OkVoid(this.CreateSlotmachine(lobbyConfigItem, progress), (slotmachine) =>
                {
                    if (!progress.IsCanceled) {
                        if(ActiveSlotmachine != null) {
                            ActiveSlotmachine.Destroy();
                            ActiveSlotmachine = null;
                        }

                        this.ActiveSlotmachine = slotmachine;
                        BucketStorageManager.Instance.SetContext(this.ActiveSlotmachineAliasParameter, this.ActiveSlotmachine.Alias);
                    }
                });
            }

            return TaskExceptionHelper.ToTask(new Exception(string.Format("slotmahine not available by match function")));
        }

        public Task DownloadAssetsForLobby(IProgress progress) {
            return this.bucketsStorage.DownloadBucket(this.slotsStorage.LinksBucketListName, progress);
        }

        /// <summary>
        /// Requires an active machine. Rigged spins are requested while the rigged phase is
        /// incomplete, passing the count so far. The machine reports how many it used, and
        /// AddRiggedSpins adds and caps that number. After that, the jackpot receives the current
        /// bet.
        /// </summary>
        public SpinResult MakeSpin(int playerLevel) {
            Assets.Scripts.GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, Assets.Scripts.Game.AchievementKeys.SlotsSpinXSpinsInAllSlots);

            Assets.Scripts.GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1,Assets.Scripts.Game.AchievementKeys.SlotsSpinXSpinsInSlotByAlias, ActiveSlotmachine.RawConfigData.Alias);

            var spinResult = this.ActiveSlotmachine.Mechanic.GetNextSpinResult(!this.RiggedSpinsController.IsRiggedComplete, this.RiggedSpinsController.RiggedCount, JackpotController.CanWinOnCurrentMachine(ActiveSlotmachine.Alias));
            this.RiggedSpinsController.AddRiggedSpins(spinResult.RiggedSpinsDone, playerLevel);
            this.JackpotController.AddWinFromBet(this.BetsController.ActiveBet, this.ActiveSlotmachine.Alias);
            return spinResult;
        }
    }
}
