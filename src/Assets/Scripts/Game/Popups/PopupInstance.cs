/*
 * Decides whether one configured popup may be shown for a trigger, and records each showing.
 * PopupsManager calls TryOpen with the triggers that fired, the per-action open counts of the
 * current chain and a snapshot of prior state. TryOpen asks IsAbleToOpen about each trigger in
 * turn. On the first pass it marks the popup as shown for this session and saves its local data
 * through the storager under the configuration Id. IsAbleToOpen combines trigger-specific checks
 * against the live PlayerStorage with frequency, time-window, level, deposit and action checks.
 * SecondsLeft and IsHasFastLinkButton depend on the in-memory session flag, so both report nothing
 * until the popup has opened in this run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;

namespace Assets.Scripts.Game.Popups {
    /// <summary>
    /// Persisted per popup: whether it has ever opened, and the timestamp in seconds from the time
    /// syncer of its last opening.
    /// </summary>
    public class PopupInstanceLocalData {
        public bool IsWasOpened;
        public int LastOpenTime;
    }

    public class PopupInstance {
        /// <summary>
        /// Held only in memory, so it resets each run, while the persisted data keeps IsWasOpened
        /// and LastOpenTime.
        /// </summary>
        private bool shownInCurrentSession;

        public PopupConfiguration Config;
        private readonly PopupInstanceLocalData data;

        private readonly IStorager storager;

        public PopupInstance(PopupConfiguration config, PopupInstanceLocalData data, IStorager storager) {
            this.storager = storager;
            this.Config = config;
            this.data = data;
        }

        /// <summary>
        /// True only if this popup opened in the current session and its resources include one
        /// named popup_{Id}_link_icon, and it either has no timer or has time left. For example, Id
        /// 7 looks for popup_7_link_icon.
        /// </summary>
        public bool IsHasFastLinkButton() {
            string lobbyIconName = "popup_" + Config.Id + "_link_icon";
            return shownInCurrentSession && Config.Resources.Exists(x => x.Name == lobbyIconName)
                && (SecondsLeft() > 0 || !Config.HasTimer);
        }

        /// <summary>
        /// Any single failing check returns false, so the popup may open only if every applicable
        /// check passes for this one trigger.
        /// </summary>
        private bool IsAbleToOpen(TriggerItem trigger, Dictionary<string, int> opened, Dictionary<string, object> prevState) {
            if (Config == null)
                return false;
            
            // Caps popups per action name within one chain. If an action of this popup has already
            // reached the trigger's MaxPopupsCount in the opened map, the popup is skipped.
            foreach (ActionItem actionItem in Config.Actions ?? new List<ActionItem>()) {
                if (opened.ContainsKey(actionItem.ActionName) && opened[actionItem.ActionName] >= trigger.MaxPopupsCount) {
                    return false;
                }
            }

            // A popup whose TriggerIds are null or empty never opens.
            if (Config.TriggerIds != null && Config.TriggerIds.Count > 0) {
                if (!Config.TriggerIds.Contains(trigger.TriggerId)) {
                    return false;
                }
            }
            else {
                return false;
            }
            
            // Each branch below applies only to its own trigger name, and other names fall through
            // to the general checks.
            var playerStorage = GameLogic.Instance.PlayerStorage;
            if (trigger.TriggerName == "bingoCreditsBelowX") {
                // Opens only while the balance is strictly below the parameter; for example,
                // parameter 100 passes at 99 credits but not at 100.
                if (trigger.TriggerParameter <= playerStorage.BingoCreditsBalance) {
                    return false;
                }
            }
            else if (trigger.TriggerName == PopupsManagerTriggers.BoostersBelowX) {
                if (trigger.TriggerParameter <= playerStorage.TotalBoostersCount) {
                    return false;
                }
            } else if (trigger.TriggerName == PopupsManagerTriggers.BingoCreditLessPreviousPurchase) {
                // Needs a recorded last purchase, where 0 means none, and a balance below it.
                var lastPurchase = GameLogic.Instance.PlayerStorage.LastBingoCardPurchase;
                if (lastPurchase == 0 || playerStorage.BingoCreditsBalance >= lastPurchase) {
                    return false;
                }
            } else if(trigger.TriggerName == PopupsManagerTriggers.SlotCoinsBelowX) {
                // Without an active slot machine this trigger can't pass.
                if (GameLogic.Instance.SlotmachineController == null) {
                    return false;
                }

                var currentBet = GameLogic.Instance.SlotmachineController.BetsController.ActiveBet;
                // Passes only when the active bet is at least the given percent of the coin
                // balance. For example, 1000 coins and parameter 10 give a threshold of 100, so a
                // bet of 50 is rejected and a bet of 150 passes.
                if (currentBet < playerStorage.CoinsBalance * trigger.TriggerParameter / 100f) {
                    return false;
                }
            } else if (trigger.TriggerName == "coinsBelowX") {
                if (trigger.TriggerParameter <= playerStorage.CoinsBalance) {
                    return false;
                }
            }
            else if (trigger.TriggerName == PopupsManagerTriggers.ReachLevelX) {
                // The current level must have reached the parameter.
                if (trigger.TriggerParameter > playerStorage.Level) {
                    return false;
                }
                var levelUpItems = playerStorage.LevelController.LelelUpItems;
                // -1 stands for no uncollected level-up item. Otherwise the first item's level is
                // used, and a parameter below it fails the check.
                int notCollectedlLevel = levelUpItems == null || levelUpItems.Count == 0 ? -1 : levelUpItems[0].Level;
                if (notCollectedlLevel > -1 && trigger.TriggerParameter < notCollectedlLevel) {
                    return false;
                }

                // This trigger requires the snapshot that GetState writes before the change.
                // Without it the error is logged and the popup stays closed.
                if (prevState == null || !prevState.ContainsKey("level") || !prevState.ContainsKey("notCollectedlLevel")) {
                    LLogger.Current.Error("prevState hasn't 'level' or 'notCollectedlLevel'", trigger);
                    return false;
                }

                int notCollectedlLevelPrev = (int) prevState["notCollectedlLevel"];
                int levelPrev = (int)prevState["level"];
                // When level-ups were pending before, the previous effective level is one below
                // the first uncollected one; for example, pending level 5 gives 4. The popup opens
                // only if that previous level was below the parameter, so it fires on crossing the
                // parameter.
                if (notCollectedlLevelPrev > -1) {
                    levelPrev = notCollectedlLevelPrev - 1;
                }
                if (levelPrev >= trigger.TriggerParameter) {
                    return false;
                }
            }
            else if (trigger.TriggerName == PopupsManagerTriggers.CollectionCompleted) {
                // Needs the island configuration; without it the collection counts as not
                // complete.
                bool isCollectionCompleted = Context.ContextLogic.IslandConfiguration != null && GameLogic.Instance.CollectionsController.IsCollectionComplete(Context.ContextLogic.IslandConfiguration.CollectionsSpawnProbability);
                if (!isCollectionCompleted) {
                    return false;
                }
                if (prevState == null || !prevState.ContainsKey("collectionCompleted")) {
                    LLogger.Current.Error("prevState hasn't 'collectionCompleted'", trigger);
                    return false;
                }

                // Opens only on the transition from not complete to complete.
                if ((bool)prevState["collectionCompleted"]) {
                    return false;
                }
            }

            if (Config.PresentToUser == "onceEver" && data.IsWasOpened) {
                return false;
            }
            // Blocked for 24 hours after the last opening; for example, an opening at 1000 blocks
            // the popup until the clock passes 87400.
            if (Config.PresentToUser == "onceOfDay" && data.IsWasOpened && data.LastOpenTime + 24 * 3600 > GetTime()) {
                return false;
            }
            if (Config.PresentToUser == "onceSession" && shownInCurrentSession) {
                return false;
            }
            
            // The window applies only when both bounds are positive, and it includes both ends.
            if (Config.ActiveTimeFrom > 0 && Config.ActiveTimeTill > 0) {
                if (Config.ActiveTimeFrom > GetTime() || Config.ActiveTimeTill < GetTime()) {
                    return false;
                }
            }

            if (Config.Conditions != null) {
                var level = playerStorage.Level;
                if (level < Config.Conditions.MinLevel) {
                    return false;
                }
            }

            // Starter packs are only for players without a first deposit, and special offers only
            // for players with one. SecondsLeft repeats this rule.
            if (Config.Type == "starter_pack") {
                if (playerStorage.IsFirstTimeDepositDone) {
                    return false;
                }
            }

            if (Config.Type == "special_offer") {
                if (!playerStorage.IsFirstTimeDepositDone) {
                    return false;
                }
            }

            // Every action must be valid, so a single unrecognized or unusable action keeps the
            // whole popup closed.
            if (Config.Actions != null) {
                for (int i = 0; i < Config.Actions.Count; i++) {
                    var action = Config.Actions[i];
                    if (!IsValidAction(action)) {
                        return false;
                    }
                }                
            }

            return true;
        }

        /// <summary>
        /// Null items and unknown action names are invalid. openBingo and openSlot need the action
        /// parameter to match an alias in the matching lobby configuration. fbConnect needs a
        /// logged-in guest user, and openRateUs needs the current version not yet rated. openShop,
        /// none, openExternalLink, openMainCollections and buy are always accepted.
        /// </summary>
        private bool IsValidAction(ActionItem actionItem) {
            if (actionItem == null) {
                return false;
            }

            if (actionItem.ActionName == "openBingo") {
                if (GameLogic.Instance == null) {
                    return false;
                }
                if (GameLogic.Instance.AppFetcher == null) {
                    return false;
                }
                if (GameLogic.Instance.AppFetcher.GameConfiguration == null) {
                    return false;
                }
                var items = GameLogic.Instance.AppFetcher.GameConfiguration.BingoLobby;
                var item = items.FindElement(el => el.Alias == actionItem.ActionParameter);
                if (item == null) {
                    return false;
                }
                return true;
            }
            else if (actionItem.ActionName == "openSlot") {
                if (GameLogic.Instance == null) {
                    return false;
                }
                if (GameLogic.Instance.AppFetcher == null) {
                    return false;
                }
                if (GameLogic.Instance.AppFetcher.GameConfiguration == null) {
                    return false;
                }
                var items = GameLogic.Instance.AppFetcher.GameConfiguration.SlotmachineLobby;
                var item = items.FindElement(el => el.Alias == actionItem.ActionParameter);
                if (item == null) {
                    return false;
                }
                return true;
            }
            else if (actionItem.ActionName == "openShop") {
                return true;
            }
            else if(actionItem.ActionName == "none") {
                return true;
            }
            else if (actionItem.ActionName == "fbConnect") {
                if (GameLogic.Instance == null) {
                    return false;
                }
                if (!GameLogic.IsLogged || !GameApp.Auther.UserData.IsGuest) {
                    return false;
                }
                return true;
            }
            else if (actionItem.ActionName == "openExternalLink") {
                return true;
                
            }
            else if (actionItem.ActionName == "openMainCollections") {
                return true;
            }
            else if (actionItem.ActionName == "openRateUs") {
                if (GameLogic.Instance == null) {
                    return false;
                }
                if (GameLogic.Instance.PlayerStorage == null) {
                    return false;
                }
                if (GameLogic.Instance.PlayerStorage.IsVersionRated()) {
                    return false;
                }
                return true;
            }
            else if(actionItem.ActionName == "buy") {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Triggers are tried in list order, and the first one that passes is enough. The opening
        /// is recorded here before the manager looks up and shows the popup.
        /// </summary>
        public bool TryOpen(List<TriggerItem> triggers, Dictionary<string, int> opened, Dictionary<string, object> prevState) {
            bool isAble = false;
            for(int i = 0; i < triggers.Count; i++) {
                var trigger = triggers[i];
                if (IsAbleToOpen(trigger, opened, prevState)) {
                    isAble = true;
                    break;
                }
            }
            if(!isAble) {
                return false;
            }

            // Saved synchronously under the configuration Id, which is the same key PopupsManager
            // uses to reload and prune this data.
            shownInCurrentSession = true;
            data.IsWasOpened = true;
            data.LastOpenTime = GetTime();
            var id = $"{Config.Id}";
            storager.SaveDataSync(data, id);

            return true;
        }

        private int GetTime() {
            return GameApp.TimeSyncer.SecondsTimeStamp();
        }

        /// <summary>
        /// Requires both a positive Conditions.Time and the HasTimer flag.
        /// </summary>
        public bool HasTimer() {
            if(Config.Conditions !=  null && Config.Conditions.Time > 0 && Config.HasTimer) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts down from the last opening: LastOpenTime 1000, Time 3600 and a clock of 2000 give
        /// 2600, and past the end the result clamps to 0. Returns 0 before the popup has opened in
        /// this session, even if a saved LastOpenTime exists.
        /// </summary>
        public int SecondsLeft() {
            if(Config ==  null) {
                return 0;
            }

            if (!shownInCurrentSession) {
                return 0;
            }

            var playerStorage = GameLogic.Instance.PlayerStorage;
            if (Config.Type == "starter_pack") {
                if (playerStorage.IsFirstTimeDepositDone) {
                    return 0;
                }
            }

            if (Config.Type == "special_offer") {
                if (!playerStorage.IsFirstTimeDepositDone) {
                    return 0;
                }
            }

            if (Config.Conditions != null && Config.Conditions.Time > 0 && data.LastOpenTime > 0) {
                int secondsLeft = data.LastOpenTime + Config.Conditions.Time - GetTime();
                return secondsLeft < 0 ? 0 : secondsLeft;
            }            

            return 0;
        }
    }
}
