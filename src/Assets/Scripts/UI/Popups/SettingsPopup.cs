using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Slot;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Sound;
using Context;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using TalreBex.Helpers;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using Slotmachine.Loby.Models;
using SpicyPixel.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class SettingsPopup : BaseUI
    {
        private readonly static ImageLoaderCacher ImageLoaderCacher = new ImageLoaderCacher();
        private Func<Task<BoolClass>> callbackThenGoToLobby = null;

        [Header("Toggles")]
        [SerializeField]
        private Toggle soundToggle;
        [SerializeField]
        private Toggle voiceToggle;
        [SerializeField]
        private Toggle notificationToggle;

        [Header("Buttons")]
        [SerializeField]
        private Button goToLobbyButton;
        [SerializeField]
        private Button shopButton;
        [SerializeField]
        private Text goToLobbyText;
        [SerializeField]
        private Button giftsButton;
        [SerializeField]
        private Button inviteFriendsButton;
        [SerializeField]
        private Button leaveFeedbackButton;
        [SerializeField]
        private Button collectionButton;
        [SerializeField]
        private Button slotsButton;
        [SerializeField]
        private Sprite slotImage;
        [SerializeField]
        private Sprite bingoImage;
        [SerializeField]
        private Text collectionText;
        [SerializeField]
        private Text slotsText;
        [SerializeField]
        private Button achievemtnsButton;
        [SerializeField]
        private Button facebookButton;
        [SerializeField]
        private Text facebookText;

        private bool goToSlotLobby;

        [Header("Avatar")]
        [SerializeField]
        private Image photo;
        [SerializeField]
        private RectTransform defaultAvatar;
        [SerializeField]
        private RectTransform frame;

        [Header("UserInfo")]
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Text userName;
        [SerializeField]
        private LevelView levelView;
        [SerializeField]
        private CurrencyView coinsView;
        [SerializeField]
        private CurrencyView bingoCreditsView;
        [SerializeField]
        private CurrencyView boostersView;
        [SerializeField]
        private Image achievementIndicatorOnUserInfo;
        [SerializeField]
        private Image achievementIndicatorInOpenPopup;
        [SerializeField]
        private Text achievementIndicatorOnUserInfoText;
        [SerializeField]
        private Text achievementIndicatorInOpenPopupText;

        [Header("InfoText")]
        [SerializeField]
        private Text infoText;
        private ScrollTextComponent debugInfoScrollTextComponent;

        private Color activeColor = new Color(0.27058825f, 0.09803922f, 0.019607844f, 1f);
        private Color inactiveColor = new Color(0.63529414f, 0.56078434f, 0.44705883f, 1f);

        [SerializeField]
        private RectTransform sroll;
        [SerializeField]
        private RectTransform woodPanel;
        [SerializeField]
        private Image blockPanel;
        [SerializeField]
        private AnimationCurve curveShow;
        [SerializeField]
        private AnimationCurve curveHide;
        [SerializeField]
        private Sprite shownButtonSprite;
        [SerializeField]
        private Sprite hiddedButtonSprite;


        [Header("Animations")]
        public float hidedWoodPanelX = -185;
        private bool fullyHided = true;
        public bool IsFullyHidedAndAnchor = true;


        /// <summary>
        /// The popup manages its own active state, because it stays visible as a peek strip while
        /// "hidden". Input is blocked during tweens so clicks cannot start a second transition
        /// mid-animation.
        /// </summary>
        public SettingsPopup()
            : base()
        {
            this.IsGameObjectSetActiveState = false;
            this.IsBlockWhileAnimated = true;
        }
        /// <summary>
        /// Null before GameLogic exists; OnDestroy checks for this.
        /// </summary>
        private PlayerStorage player{
            get{
                return GameLogic.Instance==null ? null : GameLogic.Instance.PlayerStorage;
            }
        }
        protected override void Awake()
        {
            base.Awake();
            this.backButton.onClick.AddListener(this.OnBackButtonClicked);
            this.SetButtonsListeners();
            this.SetTogglelisteners();
        }

        private void Init()
        {
            this.transform.SetAsLastSibling();
            this.SetPhoto();
            this.SetName();
            this.coinsView.Init();
            this.bingoCreditsView.Init();
            this.boostersView.Init();
            this.levelView.Init();
            this.levelView.SetManualy();
            this.ManageTogglesByValues();
            this.ManageFacebookButton();
            this.InfoTextInit();
            this.UpdateAchievementIndicators();
            // Init runs on every showing, so the handler is removed before being added to keep
            // exactly one subscription. This assumes player is non-null here.
            player.StatsChanged -= this.OnStatsChanged;
            player.StatsChanged += this.OnStatsChanged;
            // Pushes the current balances right away instead of waiting for the next stats change.
            this.OnStatsChanged(null);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (player!=null)
            {
                player.StatsChanged -= this.OnStatsChanged;
            }
        }

        #region BackButton
        private void OnBackButtonClicked()
        {
            // Settings are saved on every back press, whether the panel is opening or closing.
            // Saving is not done on each toggle change.
            GameApp.NotificationSettings.Save();
            GameApp.Sounder.Save();
            PlaySoundSettingMenuClose();

            // These two checks are sequential, not else-if. ShowState is read again after Show(),
            // so a transition that completes synchronously could trigger the second branch too.
            // The button stays disabled until the transition resolves.
            if (this.ShowState == TalreBex.UI.Canvas.ShowStateType.Hide)
            {
                this.backButton.interactable = false;
                this.Show().OkVoid(() => { this.backButton.interactable = true; });
            }
            if (this.ShowState == TalreBex.UI.Canvas.ShowStateType.Visible)
            {
                this.backButton.interactable = false;
               this.Hide().OkVoid(() => { this.backButton.interactable = true; });
            }
        }
        #endregion

        /// <summary>
        /// Gates lobby and slots navigation: the callback must resolve true before leaving. Null
        /// skips the check.
        /// </summary>
        public void SetCallback(Func<Task<BoolClass>> callback)
        {
            this.callbackThenGoToLobby = callback;
        }

        #region Toggles

        private void SetTogglelisteners()
        {
            this.soundToggle.onValueChanged.AddListener(this.OnSoundValueChanged);
            this.voiceToggle.onValueChanged.AddListener(this.OnVoiceValueChanged);
            this.notificationToggle.onValueChanged.AddListener(this.OnNotificationValueChanged);
        }
        private void ManageTogglesByValues()
        {
            // A volume counts as enabled only at full level (>= 1). Any lower value shows as
            // muted.
            this.SetToggleText(GameApp.Sounder.SoundSetting.Voice >= 1.0f, this.voiceToggle);
            this.SetToggleText(GameApp.Sounder.SoundSetting.SoundEffect >= 1.0f, this.soundToggle);
            this.SetToggleText(GameApp.NotificationSettings.NotificationData.IsHourlyBonus, this.notificationToggle);
        }
        private void OnMusicValueChanged(bool value)
        {
            PlaySettingMenuToggle();
            this.SetToggleText(value, null);
        }
        private void OnSoundValueChanged(bool value)
        {
            PlaySettingMenuToggle();
            this.SetToggleText(value, null);
            // A checked toggle means mute, so value true stores 0 and false stores 1. One toggle
            // drives both music and sound effects, and both are written to the saved settings and
            // the live audio manager.
            float val = value == false ? 1 : 0;
            GameApp.Sounder.SoundSetting.BackgroundMusic = val;
            LSingleton<AudioGlobalManager>.Instance.LevelBackgroundMusic = val;

            val = value == false ? 1 : 0;
            GameApp.Sounder.SoundSetting.SoundEffect = val;
            LSingleton<AudioGlobalManager>.Instance.LevelSoundEffect = val;
        }
        private void OnVoiceValueChanged(bool value)
        {
            PlaySettingMenuToggle();
            this.SetToggleText(value, null);
            float val = value == false ? 1 : 0;
            GameApp.Sounder.SoundSetting.Voice = val;
            LSingleton<AudioGlobalManager>.Instance.LevelVoice = val;
        }
        private void OnNotificationValueChanged(bool value)
        {
            PlaySettingMenuToggle();
            this.SetToggleText(value, null);
            // Inverted like the other toggles: checked disables the hourly bonus notification.
            GameApp.NotificationSettings.NotificationData.IsHourlyBonus = !value;
        }
        /// <summary>
        /// The toggles use inverted semantics: isOn means "off/muted". Callers pass true when the
        /// setting is enabled, and the toggle is set to the opposite. Calls with a null toggle do
        /// nothing.
        /// </summary>
        private void SetToggleText(bool value, Toggle toggle = null)
        {
            if (toggle != null)
            {
                toggle.isOn = !value;
            }
        }
        #endregion

        #region facebook
        private bool IsFacebookLoggedIn
        {
            get
            {
                return GameLogic.IsLogged && !GameApp.Auther.UserData.IsGuest;
            }
        }
        private void ManageFacebookButton()
        {
            if (!this.IsFacebookLoggedIn)
            {
                this.facebookButton.gameObject.SetActive(true);
            }
            else
            {
                this.facebookButton.gameObject.SetActive(false);
            }
        }
        #endregion

        #region Buttons
        #region ActionButtons
        private void SetButtonsListeners()
        {
            this.goToLobbyButton.onClick.AddListener(this.OnGoToLobbyClicked);
            this.shopButton.onClick.AddListener(this.OnShopButtonClick);
            this.giftsButton.onClick.AddListener(this.OnGiftsClicked);
            this.inviteFriendsButton.onClick.AddListener(this.OnInviteFriendsClicked);
            this.leaveFeedbackButton.onClick.AddListener(this.OnFeedbackClicked);
            this.facebookButton.onClick.AddListener(this.OnFacebookButtonClicked);
            this.collectionButton.onClick.AddListener(this.OnCollectionsButtonClicked);
            this.achievemtnsButton.onClick.AddListener(this.OnAchievementsButtonClicked);
            this.slotsButton.onClick.AddListener(this.OnSlotsButtonClicked);
        }

        /// <summary>
        /// Navigation starts only after the hide finishes. When a callback is set, it must resolve
        /// true before leaving; false keeps the player where they are.
        /// </summary>
        private void OnGoToLobbyClicked()
        {
            this.Hide().OkVoid(() =>
            {
                if (this.callbackThenGoToLobby != null)
                {
                    this.callbackThenGoToLobby().OkVoid(result =>
                    {
                        if (result.Value)
                        {
                            if (goToSlotLobby)
                            {
                                Slot.GoToSlotLobby().UCatchError("GoToSlotLobby click");
                            }
                            else
                            {
                                GameLogic.Instance.GoToLobby();
                            }
                        }
                    });
                }
                else if (goToSlotLobby)
                {
                    Slot.GoToSlotLobby().UCatchError("GoToSlotLobby click");
                }
                else
                {
                    GameLogic.Instance.GoToLobby();
                }
            });
        }
        private void OnShopButtonClick()
        {
            this.Hide().OkVoid(() =>
                 {
                    var iap = GameLogic.Instance.InitPopup("BuyPanel");
                    iap.Show(true);
				});
        }
        private void OnGiftsClicked()
        {
          PopupsContainer.Get<CommingSoonPopup>("CommingSoon").Show(true);
        }
        private void OnInviteFriendsClicked()
        {
           PopupsContainer.Get<CommingSoonPopup>("CommingSoon").Show(true);
        }
        private void OnFeedbackClicked()
        {
            var popup = PopupsContainer.Get<ContactUsPopup>("Popup.ContactUs");
            popup.Show(true);
        }
        /// <summary>
        /// Already-linked players get no action. A cancelled login resolves with null and does not
        /// continue registration.
        /// </summary>
        private void OnFacebookButtonClicked()
        {
            if (this.IsFacebookLoggedIn)
            {
                return;
            }

            GameLogic.Instance.FacebookLogin.LoginTask()
                .OkTaskVoid(loginTask => {
                    if (loginTask.IsCanceled)
                    {
                        return Task.FromResult((object)null);
                    }

                    var facebookToken = loginTask.Result;

                    return ContinueFacebookRegistration(facebookToken);
                }).UCatchError("FacebookLogin");

        }

        /// <summary>
        /// If the token is already bound to another account, the player is asked to merge. Yes
        /// registers with merge, and any other answer ends the flow. An unbound token registers as
        /// a new social connection without merge.
        /// </summary>
        private Task ContinueFacebookRegistration(string facebookToken)
        {
            // Events 2004 and 2005 bracket the server call; RegisterWithFacebook raises the same
            // pair.
            EventHub.Instance.RaiseEvent("2004");
            return
                GameLogic.Instance.AppFetcher.IsFacebookTokenBound(facebookToken)
                .UThenRaiseEvent("2005")
                .OkTaskVoid(tokenTask => {
                    var isBound = tokenTask.Result.Value;

                    if (isBound)
                    {
                        //ask merge
                        var popup = PopupsContainer.Get("Popup.ConfirmAccountMerge");

                        return popup.ShowAndWaitHide().OkTaskVoid(() =>
                        {
                            if (popup.ButtonPressed == PopupResult.Ok)
                            {
                                return RegisterWithFacebook(facebookToken, false, true);
                            }
                            return Task.FromResult((object) null);
                        });
                    }

                    //a brand new user
                    return RegisterWithFacebook(facebookToken, true, false);
                });
        }

        private Task RegisterWithFacebook(
            string facebookToken,
            bool socialConnect,
            bool merge)
        {
            EventHub.Instance.RaiseEvent("2004");
            return GameLogic.Instance.AppFetcher.RegisterFacebook(facebookToken, socialConnect, merge)
                .UThenRaiseEvent("2005")
                .OkVoid(() =>
                {
                    // Nothing happens unless still logged in afterwards. A merge swaps the
                    // account, so the game restarts instead of returning to the lobby.
                    if (GameLogic.IsLogged)
                    {
                        if (merge)
                        {
                            GameLogic.Restart();
                        }
                        else
                        {
                            Hide();
                            GameLogic.Instance.GoToLobby();
                        }
                    }
                });
        }

        /// <summary>
        /// The achievements popup is refreshed and shown before this panel starts hiding, so it
        /// opens without waiting for the hide.
        /// </summary>
        private void OnAchievementsButtonClicked()
        {
            var achievementsPopup = PopupsContainer.Get<AchievementsPopup>("Popup.Achievements");
            achievementsPopup.RefreshView();
            achievementsPopup.Show(true);
            this.Hide().OkVoid(() =>
                 {
				});
            EventTrackingManager.UiInteraction("Achievements", "open", string.Empty, this.gameObject, null, null, null);
        }

        private void OnCollectionsButtonClicked()
        {
            this.Hide().OkVoid(() =>
                {
                    var popup = PopupsContainer.Get<CollectionOnMapPopup>("Popup.CollectionOnMap");
                    popup.Init();
                    popup.Show(true);
                });
        }
        /// <summary>
        /// From a slot screen (goToSlotLobby) the switch to bingo skips the callback entirely. Only
        /// the switch to slots goes through it. Inside the callback branch goToSlotLobby is already
        /// false.
        /// </summary>
        private void OnSlotsButtonClicked()
        {
            this.Hide().OkVoid(() =>
            {
                if (goToSlotLobby)
                {
                    LobbyChangeAnimation.Instance.GoToBingoLobbyAnimate();
                }
                else if (this.callbackThenGoToLobby != null)
                {
                    this.callbackThenGoToLobby().OkVoid(result =>
                    {
                        if (result.Value)
                        {
                            if (!goToSlotLobby)
                            {
                                LobbyChangeAnimation.Instance.GoToSlotLobbyAnimate();
                            }
                            else
                            {
                                LobbyChangeAnimation.Instance.GoToBingoLobbyAnimate();
                            }
                        }
                    });
                }
                else if (!goToSlotLobby)
                {
                    LobbyChangeAnimation.Instance.GoToSlotLobbyAnimate();
                }
                else
                {
                    LobbyChangeAnimation.Instance.GoToBingoLobbyAnimate();
                }
            });
        }
        #endregion
        #endregion

        #region UserInfo

        #region Avatar
        /// <summary>
        /// Without a Facebook id, the default avatar shows and the frame is hidden. A failed or
        /// null image load falls back the same way, but keeps whatever sprite was set before.
        /// </summary>
        private void SetPhoto()
        {
            string profilePictureUrlFormat =
                    "http://graph.facebook.com/{0}/picture?type=square";
            var facebookId = GameApp.Auther != null && GameApp.Auther.PlayerAuthData != null ? GameApp.Auther.PlayerAuthData.FacebookId : string.Empty;

            if (string.IsNullOrEmpty(facebookId))
            {
                photo.sprite = null;
                this.defaultAvatar.gameObject.SetActive(true);
                this.frame.gameObject.SetActive(false);
                return;
            }
            var profilePictureUrl =
                string.Format(profilePictureUrlFormat, facebookId);

            ImageLoaderCacher.Load(profilePictureUrl).OkVoid(sprite =>
                {
                    if (sprite != null)
                    {
                        this.photo.sprite = sprite;
                        this.defaultAvatar.gameObject.SetActive(false);
                        this.frame.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.defaultAvatar.gameObject.SetActive(true);
                        this.frame.gameObject.SetActive(false);
                    }

                });
        }
        private void SetName()
        {
            // Guests and players with an empty name are shown as "Guest" plus their user id on a
            // second line. With no auth data the text is left unchanged.
            if (GameApp.Auther != null && GameApp.Auther.UserData != null)
            {
                if (GameApp.Auther.UserData.IsGuest || string.IsNullOrEmpty(GameApp.Auther.UserData.UserName))
                {
                    this.userName.text = string.Format("Guest\n#{0}", GameApp.Auther.UserData.UserId);
                }
                else
                {
                    this.userName.text = string.Format("{0}", GameApp.Auther.UserData.UserName);
                }
            }
        }
        #endregion
        private void OnStatsChanged(object obj)
        {
            this.coinsView.SetCurrency(this.player.CoinsBalance);
            bingoCreditsView.SetCurrency(this.player.BingoCreditsBalance);
            // Boosters show as a single total of all types. No boosters gives 0.
            int boosterCount = 0;
            foreach (var boosterKey in this.player.BoosterBalance)
            {
                boosterCount += boosterKey.Value;
            }
            this.boostersView.SetCurrency(boosterCount);
        }
        /// <summary>
        /// The same count feeds two badges: one on the open panel and one on the user info strip.
        /// Both are hidden at zero.
        /// </summary>
        public void UpdateAchievementIndicators()
        {
            var count = GameLogic.Instance.AchievementsController.GetNewAchievementsCount();
            if (count > 0)
            {
                this.achievementIndicatorInOpenPopup.gameObject.SetActive(true);
                this.achievementIndicatorOnUserInfo.gameObject.SetActive(true);
                this.achievementIndicatorInOpenPopupText.text = count.ToString();
                this.achievementIndicatorOnUserInfoText.text = count.ToString();
            }
            else
            {
                this.achievementIndicatorInOpenPopup.gameObject.SetActive(false);
                this.achievementIndicatorOnUserInfo.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Debug Info
        private void InfoTextInit()
        {
            var userId = GameApp.Auther != null && GameApp.Auther.PlayerAuthData != null ? GameApp.Auther.PlayerAuthData.UserId : string.Empty;

            // The version shows as Version(build)E, where build is the bundle version code on
            // Android and the build number on other platforms, and E is the first character of the
            // environment name. For example, version 1.2, build 45 and environment "live" give
            // "1.2(45)l".
            this.infoText.text = string.Format(
                    "UserID: {0}\nClient Version: {1}({2}){3}",
                    userId,
                    GameApp.GameVersion,
                    GameApp.DeviceType == "android" ? CurrentBundleVersion.AndoridBundleVersionCode.ToString() : CurrentBundleVersion.IosBuildNumber,
                    GameApp.EnvironmentName[0]);

            // The short info line appears only on the live environment with no debug build,
            // development build, runtime debug or IS_DEBUG define. Otherwise a scrolling full game
            // info dump replaces it.
            var isLiveMobile = !(
                                  GameApp.EnvironmentName != "live"
                                  || GameApp.IsUnityDebugBuild
                                  || GameApp.IsUnityDevelopment
                                  || GameApp.IsRuntimeDebug
                                  || GameApp.DefinesList.Contains("IS_DEBUG")
                              );

            if (!isLiveMobile)
            {
                if (this.debugInfoScrollTextComponent == null)
                {
                    // The scroll component is created once and reused on later showings.
                    this.debugInfoScrollTextComponent = ScrollTextComponent.InstatiateScrollTextComponent(10, this.infoText.transform);
                }
                this.debugInfoScrollTextComponent.gameObject.SetActive(true);
                this.debugInfoScrollTextComponent.SetText(GameInfoHelper.BuildGameInfoDump(), this.infoText.font, 18, 170f / 100);
                this.infoText.enabled = false;
            }
            else
            {
                if (this.debugInfoScrollTextComponent != null)
                {
                    this.debugInfoScrollTextComponent.gameObject.SetActive(false);
                }
                this.infoText.enabled = true;
                // Enable infr buttons gestures combos
                if (GameApp.Auther != null && GameApp.Auther.PlayerAuthData != null && GameApp.Auther.PlayerAuthData.Settings != null && GameApp.Auther.PlayerAuthData.Settings.is_test_user != 0)
                {
                    GameInfoHelper.PassgGestureCombo.Init(this.infoText.gameObject);
                    if (GameInfoHelper.PassgGestureCombo.IsMatch)
                    {
                        GameApp.IsRuntimeDebug = true;
                        DevPanel.Instance.Show();
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Moves the panel to one of three positions: 0 is closed, 1 is the peek where only the
        /// wood panel strip shows, 2 is fully open. Only one step at a time is allowed (0↔1, 1↔2).
        /// Any other request, such as 0 to 2, gives a faulted task rather than a silent no-op.
        /// Asking for the current state waits for the running transition to end.
        /// </summary>
        public Task GoToState(int state)
        {
            if (state == this.StateIndex)
                return this.WaitTransitionEnd();
            // Going to 0 only works from the peek (fullyHided while Visible).
            if (state == 0)
            {
                if (this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.Visible)
                    return this.Hide();
            }
            else if (state == 1)
            {
                // From 2 (not fullyHided), going to 1 means hiding the full panel, which OnHided
                // turns back into the peek.
                if (this.fullyHided)
                {
                    if (this.showState == TalreBex.UI.Canvas.ShowStateType.Hide)
                        return this.Show();
                }
                else
                {
                    if (this.showState == TalreBex.UI.Canvas.ShowStateType.Visible)
                        return this.Hide();
                }
            }
            else if (state == 2)
            {
                if (!this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.Hide)
                    return this.Show();
            }
            return new Exception("Bad behavoir for GoToState").ToTask();
        }
        /// <summary>
        /// Combines fullyHided with the base show state. While fullyHided, Visible or OnShowing
        /// means the peek (1). While not fullyHided, Hide or OnHidding also means the peek, because
        /// OnShown and OnHided rewrite showState so the peek counts as the "hidden" state of the
        /// full panel. Any other combination reads as 0.
        /// </summary>
        public int StateIndex
        {
            get
            {
                if (this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.Hide)
                    return 0;
                if (this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.OnHidding)
                    return 0;
                if (this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.OnShowing)
                    return 1;
                if (this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.Visible)
                    return 1;
                if (!this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.Hide)
                    return 1;
                if (!this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.OnHidding)
                    return 1;
                if (!this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.OnShowing)
                    return 2;
                if (!this.fullyHided && this.showState == TalreBex.UI.Canvas.ShowStateType.Visible)
                    return 2;
                return 0;
            }
        }

        protected override void OnShowing()
        {
            base.OnShowing();
            // Screen checks use name prefixes and are tested in this order. "SlotLobbyScreen" does
            // not start with "LobbyScreen", so the branches do not overlap. goToSlotLobby decides
            // where the lobby and slots buttons lead later.
            if (ScreensContainer.Instance.GetCurrentScreen().ToString().StartsWith("LobbyScreen"))
            {
                goToSlotLobby = false;
                goToLobbyButton.enabled = false;
                goToLobbyText.color = inactiveColor;
                collectionButton.enabled = true;
                collectionText.color = activeColor;
                slotsButton.enabled = true;
                slotsText.text = "Slots";
                slotsButton.image.sprite = slotImage;
                slotsText.color = activeColor;
            } else if (ScreensContainer.Instance.GetCurrentScreen().ToString().StartsWith("SlotLobbyScreen"))
            {
                goToSlotLobby = true;
                goToLobbyButton.enabled = false;
                goToLobbyText.color = inactiveColor;
                collectionButton.enabled = false;
                collectionText.color = inactiveColor;
                slotsButton.enabled = true;
                slotsText.text = "Go to Bingo";
                slotsButton.image.sprite = bingoImage;
                slotsText.color = activeColor;
            } else if (ScreensContainer.Instance.GetCurrentScreen().ToString().StartsWith("SlotScreen")) {
                goToSlotLobby = true;
                goToLobbyButton.enabled = true;
                goToLobbyText.color = activeColor;
                collectionButton.enabled = false;
                collectionText.color = inactiveColor;
                slotsButton.enabled = true;
                slotsText.text = "Go to Bingo";
                slotsButton.image.sprite = bingoImage;
                slotsText.color = activeColor;
            } else {
                goToSlotLobby = false;
                goToLobbyButton.enabled = true;
                goToLobbyText.color = activeColor;
                collectionButton.enabled = false;
                collectionText.color = inactiveColor;
                slotsButton.enabled = true;
                slotsText.text = "Slots";
                slotsButton.image.sprite = slotImage;
                slotsText.color = activeColor;
            }

            // Level gating overrides the screen-based slots state: if the first lobby entry is not
            // featured and needs a higher level than the player has, the slots button is disabled.
            // An empty or missing lobby list leaves the earlier state in place.
            if (player != null && GameLogic.Instance.SlotmachineController.Lobby != null &&
                GameLogic.Instance.SlotmachineController.Lobby.Count > 0)
            {
                List<LobbyConfigItem> configItems = GameLogic.Instance.SlotmachineController.Lobby;
                if (!ContextLogic.IsFeaturedSlot(configItems[0].Alias) &&
                    configItems[0].RequiredLevels > player.Level)
                {
                    slotsButton.enabled = false;
                    slotsText.color = inactiveColor;
                }
                else
                {
                    slotsButton.enabled = true;
                    slotsText.color = activeColor;
                }
            }
            // This flips the dimmer instead of setting it, so its state depends on what it was
            // before this show. OnHided always turns it off.
            this.blockPanel.gameObject.SetActive(!this.blockPanel.gameObject.activeSelf);

            this.backButton.image.sprite = this.shownButtonSprite;
            this.gameObject.SetActive(true);
            Init();
        }
        /// <summary>
        /// The object is kept active during hiding so the hide tween can run. The base class does
        /// not toggle activity, because IsGameObjectSetActiveState is false.
        /// </summary>
        protected override void OnHiding()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// With IsFullyHidedAndAnchor off, the first Show goes straight to the expanded mode.
        /// showState is forced to Hide so the next Show() runs the full-open branch. The open event
        /// is tracked only for the full panel, not the peek.
        /// </summary>
        protected override void OnShown()
        {
            base.OnShown();
            if (!this.fullyHided)
            {
                EventTrackingManager.UiInteraction("settings", "open", string.Empty, this.gameObject, null, null, null);
            }
            this.gameObject.SetActive(true);
            if (this.fullyHided && !this.IsFullyHidedAndAnchor)
            {
                this.fullyHided = false;
                this.showState = TalreBex.UI.Canvas.ShowStateType.Hide;
            }
        }
        /// <summary>
        /// Mirror of OnShown. With IsFullyHidedAndAnchor on, hiding the full panel drops back to
        /// the peek and marks it Visible. The object is deactivated only when StateIndex is 0, so
        /// the peek strip stays on screen.
        /// </summary>
        protected override void OnHided()
        {
            base.OnHided();
            this.levelView.HideIfActive();
            EventTrackingManager.UiInteraction("settings", "close", string.Empty, this.gameObject, null, null, null);
            this.blockPanel.gameObject.SetActive(false);

            this.backButton.image.sprite = this.hiddedButtonSprite;
            if (!this.fullyHided && this.IsFullyHidedAndAnchor)
            {
                this.fullyHided = true;
                this.showState = TalreBex.UI.Canvas.ShowStateType.Visible;
            }
            if (this.StateIndex == 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// In peek mode the wood panel slides from -447 to -185 and the scroll stays parked at
        /// -312. In full mode the scroll goes -312→244, the wood panel -185→0, and the block panel
        /// fades to 40% black, all over 0.5 s. Start positions are snapped first so the tween never
        /// starts from a half-finished position.
        /// </summary>
        IEnumerator<YieldInstruction> ShowCoroutine()
        {
            if (this.fullyHided)
            {
                this.sroll.anchoredPosition = new Vector2(-312, this.sroll.anchoredPosition.y);
                this.woodPanel.anchoredPosition = new Vector2(-447, this.woodPanel.anchoredPosition.y);
                var showSequence = DOTween.Sequence();
                showSequence.Join(woodPanel.DOAnchorPosX(-185, 0.5f).SetEase(curveShow));
 
                yield return showSequence.WaitForCompletion();
            }
            else
            {
                this.sroll.anchoredPosition = new Vector2(-312, this.sroll.anchoredPosition.y);
                this.woodPanel.anchoredPosition = new Vector2(-185, this.woodPanel.anchoredPosition.y);
                this.blockPanel.color = new Color(0, 0, 0, 0);
                var showSequence = DOTween.Sequence();

                showSequence.Append(sroll.DOAnchorPosX(244, 0.5f).SetEase(curveShow));
                showSequence.Join(woodPanel.DOAnchorPosX(0, 0.5f).SetEase(curveShow));
                showSequence.Join(blockPanel.DOFade(0.4f, 0.5f).SetEase(curveShow));

                yield return showSequence.WaitForCompletion();
            }
        }

        /// <summary>
        /// In peek mode the panel snaps to the peek layout and then slides off to -447. In full
        /// mode it snaps to the open layout and then reverses to the peek (hidedWoodPanelX, -185 by
        /// default) with the fade going back to clear.
        /// </summary>
        IEnumerator<YieldInstruction> HideCoroutine()
        {

            if (this.fullyHided)
            {
                this.SetHidedState();
                var showSequence = DOTween.Sequence();

                showSequence.Join(woodPanel.DOAnchorPosX(-447, 0.5f).SetEase(curveShow));

                yield return showSequence.WaitForCompletion();
            }
            else
            {
                this.SetShownState();
                var showSequence = DOTween.Sequence();

                showSequence.Append(sroll.DOAnchorPosX(-312, 0.5f).SetEase(curveHide));
                showSequence.Join(woodPanel.DOAnchorPosX(hidedWoodPanelX, 0.5f).SetEase(curveHide));
                showSequence.Join(blockPanel.DOFade(0, 0.5f).SetEase(curveHide));

                yield return showSequence.WaitForCompletion();
            }
        }
        public void SetHidedState()
        {
            this.backButton.image.sprite = this.hiddedButtonSprite;
            this.sroll.anchoredPosition = new Vector2(-312, this.sroll.anchoredPosition.y);
            this.woodPanel.anchoredPosition = new Vector2(hidedWoodPanelX, this.woodPanel.anchoredPosition.y);
        }
        public void SetShownState()
        {

            this.sroll.anchoredPosition = new Vector2(244, this.sroll.anchoredPosition.y);
            // The resting open x is -8, while ShowCoroutine tweens to 0. HideCoroutine snaps here
            // before reversing.
            this.woodPanel.anchoredPosition = new Vector2(-8, this.woodPanel.anchoredPosition.y);
            this.blockPanel.color = new Color(0, 0, 0, 0.4f);
        }
        protected override Task ShowAnimation()
        {
            this.levelView.HideIfActive();
            this.PlaySoundSettingMenuOpen();
            return FiberTaskExtensions.StartNew(UnityThread.Factory, this.ShowCoroutine());
        }
        protected override Task HideAnimation()
        {
            this.levelView.HideIfActive();
            return FiberTaskExtensions.StartNew(UnityThread.Factory, this.HideCoroutine());
        }

        public void OnFaderPressed()
        {
            if (this.ShowState ==  TalreBex.UI.Canvas.ShowStateType.Visible)
            {
                this.Hide();
            }
        }

        private void PlaySoundSettingMenuOpen()
        {
          var alias = "Lobby.SettingMenuOpen";

          var path = LSingleton<SoundManger>.Instance.GetPath(alias);
          LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }
        private void PlaySoundSettingMenuClose()
        {
          var alias = "Lobby.SettingMenuClose";

          var path = LSingleton<SoundManger>.Instance.GetPath(alias);
          LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }


        private void PlaySettingMenuToggle()
        {
          var alias = "Lobby.SettingMenuToggle";

          var path = LSingleton<SoundManger>.Instance.GetPath(alias);
          LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
        }

    }
}
