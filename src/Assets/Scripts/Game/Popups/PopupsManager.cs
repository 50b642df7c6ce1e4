/*
 * Owns every configured popup and runs popup chains for named triggers. The constructor loads
 * saved per-popup data from a multi-file key-value store and drops entries whose Id matches no
 * configuration. It then creates one PopupInstance per configuration and sorts them by ascending
 * Priority. OpenPopups selects the TriggerItems with the given name and walks the sorted
 * instances, showing each one that TryOpen accepts and waiting for it before moving on. GetState
 * captures the values that IsAbleToOpen later compares against, so callers take it before a change
 * and pass it as prevState afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Game.Popups {
    public class PopupsManager {
        private readonly IStorager storager;
        /// <summary>
        /// Holds all trigger definitions. OpenPopups filters them by name, and GetState reads them
        /// for its snapshot.
        /// </summary>
        private readonly List<TriggerItem> triggers; 

        private readonly List<PopupInstance> popupInstances = new List<PopupInstance>();
        private readonly List<IUIElementConfiguration> popupConfigurations;

        public PopupsManager(List<PopupConfiguration> popupConfigurations, List<TriggerItem> triggers) {
            this.popupConfigurations = popupConfigurations.CastList<IUIElementConfiguration>();
            this.triggers = triggers;

            this.storager = new MultyFileKeyValueStorager(GameApp.JsonConvertor, "BIS_popups_manager");
            // Keys are popup Ids as text, and a saved entry survives only while a configuration
            // with that Id exists.
            var keys = storager.GetAllKeys();
            if (keys !=  null) {
                for (int i = 0; i < keys.Count; i++) {
                    var key = keys[i];
                    var foundedConf = popupConfigurations.FindElement(el => $"{el.Id}" == key);
                    if (foundedConf == null) {
                        storager.Delete(key);
                        continue;
                    }
                }
            }

            if (popupConfigurations != null) {
                for (int i = 0; i < popupConfigurations.Count; i++) {
                    var popupConfig = popupConfigurations[i];
                    string popupId = $"{popupConfig.Id}";
                    // Saved data is reused when present; otherwise a fresh record starts with
                    // IsWasOpened false and LastOpenTime 0.
                    if (keys != null && keys.Contains(popupId)) {
                        var data = storager.GetDataSync<PopupInstanceLocalData>(popupId);
                        popupInstances.Add(new PopupInstance(popupConfig, data, storager));
                        continue;
                    }

                    popupInstances.Add(new PopupInstance(popupConfig, new PopupInstanceLocalData(), storager));
                }
            }
            // Lower Priority values come first, so those popups are offered first in every chain.
            popupInstances.Sort((a, b) => a.Config.Priority.CompareTo(b.Config.Priority));
        }

        /// <summary>
        /// Matches by reference to the configuration object held by the instance.
        /// </summary>
        public PopupInstance Get(IUIElementConfiguration configuration) {
            return popupInstances.FindElement(el => el.Config == configuration);
        }

        /// <summary>
        /// The returned task completes with True only when a shown popup's action interrupts the
        /// chain. It completes with False when the chain runs out or no trigger has this name. The
        /// opened counts start empty on every call.
        /// </summary>
        public Task<BoolClass> OpenPopups(string trigger, Dictionary<string, object> prevState = null) {
            var triggerItems = triggers.FindElements(el => el.TriggerName == trigger);
            if (triggerItems == null || triggerItems.Count == 0) {
                LLogger.Current.Error("Not found triggers for TriggerName = ", trigger);
                return Task.FromResult(BoolClass.False);
            }
            return OpenPopupsInner(triggerItems, new Dictionary<string, int>(), 0, prevState);
        }

        /// <summary>
        /// Handles one instance per call and recurses with the next index, so the loop body never
        /// advances on its own. Each continuation either waits for a shown popup or moves straight
        /// on.
        /// </summary>
        private Task<BoolClass> OpenPopupsInner(List<TriggerItem> triggerItems, Dictionary<string, int> opened, int startIndex, Dictionary<string, object> prevState) {
            for (int i = startIndex; i < popupInstances.Count; i++) {
                PopupInstance popupInstance = popupInstances[i];
                if (!popupInstance.TryOpen(triggerItems, opened, prevState)) {
                    return OpenPopupsInner(triggerItems, opened, ++i, prevState);
                }

                var popup = GetPopup(popupInstance);
                if (popup != null) {
                    // The first popup in a chain with a given action records 0, and each later one
                    // adds 1. With MaxPopupsCount 2, the counts 0, 1 and 2 follow three openings,
                    // and a fourth popup with that action is refused.
                    foreach (ActionItem actionItem in popupInstance.Config.Actions) {
                        if (opened.ContainsKey(actionItem.ActionName)) {
                            opened[actionItem.ActionName]++;
                        }
                        else {
                            opened.Add(actionItem.ActionName, 0);
                        }
                    }

                    IConfigurablePopup configurablePopup = popup.GetComponent<IConfigurablePopup>();
                    configurablePopup.IsAppear = true;
                    // Waits until the popup is hidden, then for its ActionTask. A true result ends
                    // the chain with True, and false continues with the next instance.
                    return popup.ShowAndWaitHide(-1).OkTaskResult(() =>
                        // ReSharper disable once ImplicitlyCapturedClosure
                        configurablePopup.ActionTask.OkTaskResult(interrupt => interrupt ? 
                                Task.FromResult(BoolClass.True) : OpenPopupsInner(triggerItems, opened, ++i, prevState)));
                }
                // TryOpen has already recorded the opening for this instance, and the chain simply
                // continues.
                LLogger.Current.Error("Not found popup for popupId = ", popupInstance.Config.Id);
                return OpenPopupsInner(triggerItems, opened, ++i, prevState);
            }

            return Task.FromResult(BoolClass.False);
        }
         
        /// <summary>
        /// Prefers an existing popup in the container whose component matches the Type, with
        /// Template compared by StringHelpers.AreEqualWithNullEmpty. Otherwise it instantiates one
        /// by Type using the same match. The popup found is then given this configuration. Returns
        /// null when neither step yields a popup.
        /// </summary>
        public static BaseUI InitPopup(IUIElementConfiguration config) {
            var result = PopupsContainer.Instance.GetUIElement<BasePopup>(
                             go => {
                                 var comps = go.GetComponent<IConfigurablePopup>();
                                 return comps != null && comps.Type == config.Type && StringHelpers.AreEqualWithNullEmpty(comps.Template, config.Template);
                             })
                         ??
                         PopupsContainer.Instance.InstatiateUIElement<BasePopup>(config.Type,
                             go => {
                                 var comps = go.GetComponent<IConfigurablePopup>();
                                 return comps != null && comps.Type == config.Type && StringHelpers.AreEqualWithNullEmpty(comps.Template, config.Template);
                             });
            if (result != null) {
                var configurable = result.GetComponent<IConfigurablePopup>();
                configurable?.InititializeConfiguration(config);
                return result;
            }

            return null;
        }

        public BaseUI GetPopup(PopupInstance popupInstance) {
            return InitPopup(popupInstance.Config);
        }

        public IEnumerable<PopupInstance> PopupInstances {
            get { return popupInstances; }
        }

        /// <summary>
        /// Each key is written once, even if several triggers share a name, and only the listed
        /// trigger names contribute. slotCoinsBelowX and bingoCreditLessPreviousPurchase add
        /// nothing. The level, notCollectedlLevel and collectionCompleted keys are exactly what
        /// IsAbleToOpen reads from prevState for reachLevelX and collectionCompleted.
        /// </summary>
        public Dictionary<string, object> GetState(List<string> triggerAliases) {
            var state = new Dictionary<string, object>();
            var playerStorage = GameLogic.Instance.PlayerStorage;
            for (int i = 0; i < triggers.Count; i++) {
                var trigger = triggers[i];
                if (!triggerAliases.Contains(trigger.TriggerName))
                    continue;
                if (trigger.TriggerName == "bingoCreditsBelowX") {
                    if (!state.ContainsKey("bingoCredits")) {
                        state.Add("bingoCredits", playerStorage.BingoCreditsBalance);
                    }
                }
                else if (trigger.TriggerName == PopupsManagerTriggers.BoostersBelowX) {
                    if (!state.ContainsKey("totalBoosters")) {
                        state.Add("totalBoosters", playerStorage.TotalBoostersCount);
                    }
                }
                else if (trigger.TriggerName == "coinsBelowX") {
                    if (!state.ContainsKey("coins")) {
                        state.Add("coins", playerStorage.CoinsBalance);
                    }
                } 
                else if (trigger.TriggerName == PopupsManagerTriggers.ReachLevelX) {
                    if (!state.ContainsKey("level")) {
                        state.Add("level", playerStorage.Level);
                    }
                    var levelUpItems = playerStorage.LevelController.LelelUpItems;
                    if (!state.ContainsKey("notCollectedlLevel")) {
                        // Uses the same -1-or-first-item rule as IsAbleToOpen, so the two values
                        // can be compared.
                        state.Add("notCollectedlLevel", levelUpItems == null || levelUpItems.Count == 0 ? -1 : levelUpItems[0].Level);
                    }
                }
                else if (trigger.TriggerName == PopupsManagerTriggers.CollectionCompleted) {
                    if (!state.ContainsKey("collectionCompleted")) {
                        state.Add("collectionCompleted",
                            Context.ContextLogic.IslandConfiguration != null && GameLogic.Instance.CollectionsController.IsCollectionComplete(Context.ContextLogic.IslandConfiguration.CollectionsSpawnProbability));
                    }
                }
            }

            return state;
        }
    }
}
