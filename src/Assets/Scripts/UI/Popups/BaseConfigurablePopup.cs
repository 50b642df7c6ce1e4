/*
 * Popup whose buttons, offer widgets, background, ribbon and countdown come from a popup
 * configuration. InititializeConfiguration removes earlier button listeners, looks up the popup
 * instance that drives the per-frame timer, binds each non-"buy" action to the ActionRef at the
 * same index and each "buy" action to the next free offer widget. A click runs ButtonHandler,
 * which branches on the action name, stores the outcome in ActionTask and in most branches closes
 * the popup. The show and hide hooks play sounds, can report UI interaction events, and move
 * active freebie popups on top of this one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Popups;
using Assets.Scripts.Game.Slot;
using Facebook.Unity;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using Slotmachine.Loby.Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class BaseConfigurablePopup : BasePopup, IConfigurablePopup
    {
        /// <summary>
        /// Buy actions fill these in order. InititializeConfiguration gives every widget left over
        /// a null offer and an empty callback.
        /// </summary>
        [SerializeField] private BaseOfferWidget[] offerWidgets;
        [SerializeField] private Text timerText;
        [SerializeField] private TalreBex.BucketStorageUI.BucketImage bgBucketImage;
        [SerializeField] private TalreBex.BucketStorageUI.BucketImage ribbonBucketImage;
        [SerializeField] private string type;
        /// <summary>
        /// Indexed by an action's position among all configured actions, so a buy action leaves its
        /// slot unused. The array must reach the highest index of any non-buy action.
        /// </summary>
        [SerializeField] private ActionRef[] actionRefs;
        [SerializeField] private bool useUiInteractionEvents;

        /// <summary>
        /// Set by InititializeConfiguration from the popups manager. While it is null the timer
        /// text is left alone.
        /// </summary>
        private PopupInstance popupInstance;

        /// <summary>
        /// Picks "appear" instead of "open" for the shown event, and is reset to false on hide.
        /// </summary>
        public bool IsAppear { get; set; }

        /// <summary>
        /// Holds every listener InitButton added, so ReleaseAll can remove them before the next
        /// configuration.
        /// </summary>
        private readonly List<UnityAction> actions = new List<UnityAction>();

        [UsedImplicitly]
        private void Update()
        {
            UpdateTimer();
        }

        /// <summary>
        /// Runs every frame. The countdown stays hidden until a configuration yields a popup
        /// instance that has a timer. Days are folded into the hours, so 90000 seconds shows as
        /// 25:00:00.
        /// </summary>
        private void UpdateTimer()
        {
            if (timerText == null)
                return;
            // Skips the frame until game logic and its popups manager exist.
            if (popupInstance == null || GameLogic.Instance == null || GameLogic.Instance.PopupsManager == null)
                return;
            if (popupInstance == null)
                return;
            if (popupInstance.HasTimer())
            {
                timerText.gameObject.SetActive(true);
                var timer = popupInstance.SecondsLeft();
                var timeSpan = TimeSpan.FromSeconds(timer);
                var timerString = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes,
                    timeSpan.Seconds);
                timerText.text = timerString;
            }
            else
            {
                // Toggles only when the text is active, so hiding it is not repeated on every
                // frame.
                if (timerText.gameObject.activeSelf)
                    timerText.gameObject.SetActive(false);
            }
        }

        protected override void OnShown()
        {
            base.OnShown();
            // The event reports "appear" or "open" depending on IsAppear.
            if (useUiInteractionEvents)
            {
                EventTrackingManager.UiInteraction(Type, IsAppear ? "appear" : "open", string.Empty, gameObject);
            }

            CheckFreebiePopups();
        }

        /// <summary>
        /// Moves each freebie popup that is active to the last sibling so it draws above this
        /// popup. Because they are moved in this order, Cha-ching ends topmost when all three are
        /// active.
        /// </summary>
        private void CheckFreebiePopups()
        {
            var dejavuPopup = PopupsContainer.Get<DejavuPopup>("Popup.Dejavu");
            var whoopsiePopup = PopupsContainer.Get<WhoopsiePopup>("Popup.Whoopsie");
            var chachingPopup = PopupsContainer.Get<ChaChingPopup>("Popup.Chaching");
            if (dejavuPopup.gameObject.activeSelf)
            {
                dejavuPopup.transform.SetAsLastSibling();
            }

            if (whoopsiePopup.gameObject.activeSelf)
            {
                whoopsiePopup.transform.SetAsLastSibling();
            }

            if (chachingPopup.gameObject.activeSelf)
            {
                chachingPopup.transform.SetAsLastSibling();
            }
        }


        protected override void OnHided()
        {
            base.OnHided();
            IsAppear = false;
            if (useUiInteractionEvents)
            {
                EventTrackingManager.UiInteraction(Type, "close", string.Empty, gameObject);
            }
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            // Clears any countdown left from an earlier showing. The timer only writes new text
            // when the instance has a timer.
            if (timerText != null)
                timerText.text = null;
            PlaySoundBingoPopupOpen();
        }

        protected override void OnHiding()
        {
            base.OnHiding();
            PlaySoundBingoPopupClose();
        }

        private static void PlaySoundBingoPopupOpen()
        {
            var key = "BingoPopup.PopupOpen";
            var path = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        private static void PlaySoundBingoPopupClose()
        {
            var key = "BingoPopup.PopupClosed";
            var path = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }

        /// <summary>
        /// The serialized type string. It tags log lines and tracking events and becomes the place
        /// of purchase.
        /// </summary>
        public string Type
        {
            get { return type; }
        }

        public string Template
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Completed with false on initialisation and on Reset, and replaced by ButtonHandler. Only
        /// the openBingo, openSlot and openMainCollections branches can give true.
        /// </summary>
        public Task<BoolClass> ActionTask { get; private set; }

        public string Title { get; set; }
        public string PopupID { get; set; }

        public void InititializeConfiguration(IUIElementConfiguration configuration)
        {
            // Set first, so every early return below still leaves a finished false result.
            ActionTask = Task.FromResult((BoolClass) false);

            // Runs before any binding, so calling this again does not stack listeners on the same
            // buttons.
            ReleaseAll();

            if (configuration == null)
            {
                TeldaRen.LLogger.Current.ErrorFormat("[popup:{0}] configuration is null", Type);
                return;
            }

            popupInstance = GameLogic.Instance.PopupsManager.Get(configuration);
            if (popupInstance == null)
            {
                TeldaRen.LLogger.Current.ErrorFormat("[popup:{0}] popupInstance is null, configuration = {1}", Type,
                    configuration);
                return;
            }

            // A configuration that is not a PopupConfiguration stops here. The popup instance is
            // already set, so the timer still runs, but no button or widget is bound.
            var popupConfig = configuration as PopupConfiguration;
            if (popupConfig == null)
            {
                TeldaRen.LLogger.Current.ErrorFormat("[popup:{0}] popupConfig is null", Type);
                return;
            }
            Title = popupConfig.Name;
            PopupID = popupConfig.Id;

            var offersCount = popupConfig.OfferList == null ? 0 : popupConfig.OfferList.Count;
            var actionsCount = popupConfig.Actions == null ? 0 : popupConfig.Actions.Count;
            var offerWidgetsCount = offerWidgets == null ? 0 : offerWidgets.Length;
            // A count mismatch is only logged and binding goes on. Offers with no free widget are
            // dropped.
            if (offersCount != offerWidgetsCount)
            {
                TeldaRen.LLogger.Current.ErrorFormat("[popup:{0}] popupConfig.OfferList.Count=={1} (!= {2})", Type,
                    offersCount, offerWidgetsCount);
            }

            if (bgBucketImage != null)
            {
                // Image names come from the configuration id: an id of 42 gives
                // "popup_42_background".
                bgBucketImage.ImageName = string.Format("popup_{0}_background", configuration.Id);
                bgBucketImage.UpdateImage();
            }

            if (ribbonBucketImage != null)
            {
                var ribbonImageName = string.Format("popup_{0}_ribbon", configuration.Id);
                var ribbonImagePath =
                    TalreBex.BucketStorageUI.BucketStorageManager.Instance.GetPath(ribbonImageName, "popups");
                // The ribbon is hidden when bucket storage has no path for that name under
                // "popups".
                if (string.IsNullOrEmpty(ribbonImagePath))
                {
                    ribbonBucketImage.gameObject.SetActive(false);
                }
                else
                {
                    ribbonBucketImage.gameObject.SetActive(true);
                    ribbonBucketImage.ImageName = ribbonImageName;
                    ribbonBucketImage.UpdateImage();
                }
            }

            // Index of the next offer widget to try, shared by all buy actions so each widget
            // takes at most one offer.
            int i = 0;
            for (var i1 = 0; i1 < actionsCount; i1++)
            {
                var action = popupConfig.Actions[i1];
                if (action == null)
                    continue;

                // Every action other than "buy" becomes a plain button at the same index.
                if (action.ActionName != "buy")
                {
                    InitButton(action, actionRefs[i1], null);
                    continue;
                }

                // Matches the offer whose OfferId, as a string, equals the action parameter. A buy
                // action with no match binds nothing.
                var offerConfig = popupConfig.OfferList.FindElement(el => el.OfferId.ToString() == action.ActionParameter);
                if (offerConfig == null)
                    continue;
                if (offerWidgets == null)
                    continue;
                // Takes the first non-null widget at or after i and moves i past it. With widgets
                // [A, null, B] and two buy actions, the first gets A (i becomes 1) and the second
                // skips the null and gets B (i becomes 3).
                for (int j = i; j < offerWidgets.Length; j++)
                {
                    if (offerWidgets[j] == null)
                        continue;
                    i = j + 1;
                    // action and offerConfig are declared inside the loop, so each widget's
                    // callback holds its own pair.
                    offerWidgets[j].Init(offerConfig, () => { ButtonHandler(action, offerConfig); });
                    break;
                }
            }

            // Clears the widgets no buy action took, starting at i.
            if (offerWidgets != null)
            {
                for (int j = i; j < offerWidgets.Length; j++)
                {
                    if (offerWidgets[j] == null)
                        continue;
                    offerWidgets[j].Init(null, () => { });
                }
            }
        }

        public void Reset()
        {
            ActionTask = Task.FromResult((BoolClass) false);
        }

        /// <summary>
        /// Listeners are not tracked per button, so every stored listener is removed from every
        /// button.
        /// </summary>
        private void ReleaseAll()
        {
            if (actionRefs != null)
                for (int i = 0; i < actionRefs.Length; i++)
                {
                    var actionRef = actionRefs[i];
                    if (actionRef == null || actionRef.Button == null)
                        continue;
                    for (int k = 0; k < actions.Count; k++)
                    {
                        actionRef.Button.onClick.RemoveListener(actions[k]);
                    }
                }

            actions.Clear();
        }

        /// <summary>
        /// The button shows only when its label is non-empty, so a null ButtonText hides it. The
        /// listener is recorded so ReleaseAll can remove it later.
        /// </summary>
        private void InitButton(ActionItem actionItem, ActionRef actionRef, OfferItemConfiguration offer)
        {
            UnityAction action = () => { ButtonHandler(actionItem, offer); };
            actionRef.Button.onClick.AddListener(action);
            actionRef.ButtonText.text = actionItem.ButtonText == null ? string.Empty : actionItem.ButtonText;
            actionRef.Button.gameObject.SetActive(!string.IsNullOrEmpty(actionRef.ButtonText.text));
            actions.Add(action);
        }

        private void ButtonHandler(ActionItem actionItem, OfferItemConfiguration offer)
        {
            if (useUiInteractionEvents)
            {
                EventTrackingManager.UiInteraction(Type, actionItem.ActionName, string.Empty, gameObject);
            }

            // The continuation handed to OkTaskResult yields true once the room task is done. The
            // popup closes without waiting for it.
            if (actionItem.ActionName == "openBingo")
            {
                ActionTask = TalreBex.TaskHelpersThen.OkTaskResult(GameLogic.Instance.GoToRoom(actionItem.ActionParameter),
                    () => Task.FromResult((BoolClass) true));
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "openSlot")
            {
                // The slot is looked up by matching its Alias to the action parameter.
                var slot =
                    GameLogic.Instance.SlotmachineController.Lobby.FindElement(
                        el => el.Alias == actionItem.ActionParameter);
                ActionTask = TalreBex.TaskHelpersThen.OkTaskResult(Assets.Scripts.Game.Slot.Slot.GoToSlot(slot),
                    () => Task.FromResult((BoolClass) true));
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "openShop")
            {
                // Opens the shop and scrolls to an anchor chosen by the parameter. Any other
                // parameter leaves the shop unscrolled. The task waits for the shop to hide and
                // yields false.
                var popup = GameLogic.Instance.InitPopup("BuyPanel");
                ActionTask = TalreBex.TaskHelpersThen.OkTaskResult(TalreBex.TaskHelpersThen.OkTaskVoid(popup.Show(), () =>
                {
                    switch (actionItem.ActionParameter)
                    {
                            case "coins":
                                (popup as Shop.BuyPanelPopup).MoveToAnchor("shop_coins");
                                break;
                            case "boosters":
                                (popup as Shop.BuyPanelPopup).MoveToAnchor("shop_boosters");
                                break;
                            case "bingoCredits":
                                (popup as Shop.BuyPanelPopup).MoveToAnchor("shop_bingo_credits");
                                break;
                            case "daubAlert":
                                (popup as Shop.BuyPanelPopup).MoveToAnchor("shop_daubalert");
                                break;
                    }
                    return popup.WaitHide();
                }), () => Task.FromResult((BoolClass) false));
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "none")
            {
                ActionTask = Task.FromResult((BoolClass) false);
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "fbConnect")
            {
                ActionTask = GameLogic.Instance.FacebookJoin();
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "openExternalLink")
            {
                // The action parameter is passed as the URL.
                Application.OpenURL(actionItem.ActionParameter);
                ActionTask = Task.FromResult((BoolClass) false);
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "openMainCollections")
            {
                var popup = PopupsContainer.Get<CollectionOnMapPopup>("Popup.CollectionOnMap");
                popup.Init();
                // Yields true only when the collections popup was closed with Ok.
                ActionTask = TalreBex.TaskHelpersThen.OkTaskResult(popup.ShowAndWaitHidePopup(), () =>
                {
                    if (popup.ButtonPressed == PopupResult.Ok)
                    {
                        return Task.FromResult(BoolClass.True);
                    }
                    return Task.FromResult(BoolClass.False);
                });
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "openRateUs")
            {
                ActionTask = TaskHelpersThen.OkTaskResult(GameLogic.Instance.RateUsFlow(), () =>
                {
                    return Task.FromResult((BoolClass)false);
                });
                OnCloseButtonPress();
            }
            else if (actionItem.ActionName == "buy")
            {
                // Checks coins before bingo credits. If the balance is short, the shop opens at
                // the matching anchor, this popup stays open and ActionTask is left as it was. For
                // example, an offer of 500 coins with a balance of 300 opens the coins section.
                if (offer.Coins > 0 && GameLogic.Instance.PlayerStorage.CoinsBalance < offer.Coins)
                {
                    var popup = GameLogic.Instance.InitPopup("BuyPanel");
                    TalreBex.TaskHelpersThen.OkTaskVoid(popup.Show(), () =>
                    {
                        return ((Shop.BuyPanelPopup)popup).MoveToAnchor("shop_coins");
                    });
                }
                else if (offer.BingoCredits > 0 &&
                         GameLogic.Instance.PlayerStorage.BingoCreditsBalance < offer.BingoCredits)
                {
                    var popup = GameLogic.Instance.InitPopup("BuyPanel");
                    TalreBex.TaskHelpersThen.OkTaskVoid(popup.Show(), () =>
                    {
                        return ((Shop.BuyPanelPopup)popup).MoveToAnchor("shop_bingo_credits");
                    });
                }
                else
                {
                    // Records which popup, title and offer the purchase came from before buying.
                    // One hub event is raised now, and another once ActionTask is done.
                    EventHub.Instance.RaiseEvent("2004");
                    EventTrackingManager.PlaceOfPurchase = Type;
                    EventTrackingManager.PopupId = PopupID;
                    EventTrackingManager.PopupTitle = Title;
                    EventTrackingManager.Offer = offer;
                    ActionTask = TalreBex.TaskHelpersThen.OkTaskResult(
                        GameLogic.Instance.BuyShopOffer(offer)
                        , () =>
                        {
                            return Task.FromResult((BoolClass) false);
                        });
                    TalreBex.TaskHelpersThen.OkVoid(ActionTask,
                        () => { EventHub.Instance.RaiseEvent("2005"); });
                    OnCloseButtonPress();
                }
            }
        }
    }
}
