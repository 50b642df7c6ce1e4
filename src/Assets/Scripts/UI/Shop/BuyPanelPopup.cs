/*
 * Runs the shop popup with four tabs: coins, bingo credits, boosters and daub alert. The tabs
 * share one index across the types list and the scroll, content, view and instance arrays.
 * Configuration builds one panel per tab from the game configuration and routes each panel's
 * low-balance callbacks to the coins or bingo credits tab. MoveToAnchor picks a tab by reselecting
 * the top switchers, showing the matching view and toggling the shadows. While shown, the popup
 * follows player stat changes to keep the switcher counters current, and Update ticks the daub
 * alert countdown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.Events;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Shop.Panels;
using Assets.Scripts.UI.Shop.Panels.Items;
using Assets.Scripts.UI.Sound;
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Shop
{
	public class BuyPanelPopup : BasePopup, IConfigurablePopup
	{
        [SerializeField]
        private ScrollRect[] scrollRects = new ScrollRect[4];

		[SerializeField]
		private GameObject[] contentsGameObjects;

		[SerializeField]
		private GameObject[] views;

		[SerializeField]
		private GameObject[] prefabs;

        [SerializeField]
		private BuyPanelTopSwitcher coinsSwitcher;

        [SerializeField]
		private BuyPanelTopSwitcher bingoSwitcher;

        [SerializeField]
		private BuyPanelTopSwitcher boostersSwitcher;

        [SerializeField]
		private BuyPanelTopSwitcher daubAlertSwitcher;

        [SerializeField] private RectTransform globalShadowUp;

        [SerializeField] private RectTransform globalShadowDown;

        [SerializeField] private RectTransform boosterPanelRt;

         [SerializeField] 
        private BoosterWonItemsPanel boostersWonItemsPanel;
        
		#region Private and protected properties
        private readonly Dictionary<Type, Component> cache = new Dictionary<Type, Component>();

		/// <summary>
		/// Caches GetComponent results per type, so each type is looked up once; a missing
		/// component is cached as null and is not looked up again.
		/// </summary>
		public T Get<T>() where T : Component
		{
			Type type = typeof(T);
			Component comp;
			if (!this.cache.TryGetValue(type, out comp))
			{
				comp = this.GetComponent<T>();
				this.cache.Add(type, comp);
			}

            return comp as T;
		}

		private PlayerStorage player
		{
			get { return GameLogic.Instance.PlayerStorage; }
		}

		/// <summary>
		/// Holds one spawned panel per tab, at the same index as types, so a later configuration
		/// can destroy and replace it.
		/// </summary>
		private readonly GameObject[] instatiated = new GameObject[4];

		/// <summary>
		/// Order matters: index i selects the scroll rect, content parent, view and instance slot
		/// for that tab, and the target-click methods read these entries by fixed index.
		/// </summary>
		private readonly List<string> types = new List<string>()
		{
			"shop_coins",
			"shop_bingo_credits",
			"shop_boosters",
            "shop_daubalert"
		};

        private float delta = 150;

        private readonly Bounds[] anchorsBounds = new Bounds[4];
        private bool isInitialized;
        private float contentOffsetY;
        private string anchor;
        private bool lockScrollUpdate;
        #endregion
        #region Properties

        public bool IsAppear { get; set; }

		public string PopupID { get; set; }
		public string Type { get { return "BuyPanel"; } }
		public string Template { get { return string.Empty; } }
		public string Title { get; private set; }
		public Task<BoolClass> ActionTask { get { return Task.FromResult(BoolClass.False); } }

		public void Update()
		{
            // Refreshes the daub alert countdown every frame, but only while its tab is selected
            // and time remains.
            if (daubAlertSwitcher.IsSelected() && player.SecondsLeftDaubAlert() > 0)
                UpdateSwitcherValue(daubAlertSwitcher, player.SecondsLeftDaubAlert().TimeLeftToString());
		}

        #endregion
        #region Popup Behaviour
        /// <summary>
        /// Rebuilds every tab. The old panel is destroyed at once, and a new one is created from
        /// the popup configuration found under the tab's name. That panel's RectTransform becomes
        /// the scroll rect's content.
        /// </summary>
        public void InititializeConfiguration(IUIElementConfiguration p)
		{
            for (int i = 0; i < types.Count; i++)
            {
                var type = types[i];
                if (instatiated[i] != null)
                {
                    DestroyImmediate(instatiated[i]);
                    instatiated[i] = null;
                }

			    if (instatiated[i] == null)
			    {
				    GameConfigurationData configuration = GameLogic.Instance.AppFetcher.GameConfiguration;
				    PopupConfiguration popupConfiguration = ConfigurableUIElementHelper.FindConfiguration<PopupConfiguration>(configuration.Popups, type);
				    var iBuyPanelPopup = ConfigurableUIElementHelper.InstatiateElement<PopupConfiguration, IBuyPanelPopup>(prefabs, popupConfiguration, contentsGameObjects[i].transform);
			        scrollRects[i].content = iBuyPanelPopup.RectTransformThis;
				    // Only the boosters panel receives the won-items panel, through a cast to
				    // BoostersShopPanel.
				    if (type  == "shop_boosters")
				    {
					    var boostersShopPanel = iBuyPanelPopup as BoostersShopPanel;
                        boostersShopPanel.InitBoostersTab(boostersWonItemsPanel);
				    }
				    
				    if(iBuyPanelPopup != null)
				    {
                        // A panel that reports too few coins or credits sends the player to the
                        // coins or the bingo credits tab.
                        iBuyPanelPopup.OnBadCoinsBalanceAction = OnCoinsTargetClick;
                        iBuyPanelPopup.OnBadCreditsBalanceAction = OnBingoCreditsTargetClick;
					    instatiated[i] = (iBuyPanelPopup as MonoBehaviour).gameObject;
				    }
			    }
            }
		}

		public void Reset()
		{
	
		}
		#endregion
		#region Showing

		protected override void OnHided()
		{
			EventTrackingManager.UiInteraction("shop", "close", string.Empty, this.gameObject);
			if (isInitialized)
			{
				player.StatsChanged -= player_StatsChanged;
				isInitialized = false;
			}
			base.OnHided();
		}

		protected override void OnShown()
		{
		    lockScrollUpdate = false;
			EventTrackingManager.UiInteraction("shop", "open", string.Empty, this.gameObject);
			// isInitialized limits the StatsChanged subscription to one at a time: it is added on
			// the first OnShown and removed in OnHided.
			if (!isInitialized)
			{
				isInitialized = true;
				player.StatsChanged += player_StatsChanged;
				// Called once with null, so the counters show current balances before any stats
				// change arrives.
				player_StatsChanged(null);
			}
			base.OnShown();
		}

        protected override void OnHiding()
        {

            lockScrollUpdate = true;
            base.OnHiding();
        }

        protected override void OnShowing()
        {
            lockScrollUpdate = true;
            base.OnShowing();
        }
		#endregion
		#region Common
		private void player_StatsChanged(object e)
		{
			// Coins and bingo credits use the shared number formatting, while boosters show the
			// plain total count.
			UpdateSwitcherValue(coinsSwitcher, TextFormatUtils.FormatNumber(player.CoinsBalance, true, 1000000,1000));
			UpdateSwitcherValue(bingoSwitcher, TextFormatUtils.FormatNumber(player.BingoCreditsBalance, true, 1000000, 1000));
            UpdateSwitcherValue(boostersSwitcher, player.TotalBoostersCount.ToString());
		}
		#endregion

		#region Targets
		 public void OnCoinsTargetClick()
        {
		    PlaySoundBuyPanelTabClick();
			MoveToAnchor(types[0]);
		}

        public void OnBingoCreditsTargetClick()
        {
            PlaySoundBuyPanelTabClick();
			MoveToAnchor(types[1]);
		}

        public void OnBoostersTargetClick()
        {
            PlaySoundBuyPanelTabClick();
			MoveToAnchor(types[2]);
		}
        public void OnDaubAlertTargetClick()
        {
            PlaySoundBuyPanelTabClick();
			MoveToAnchor(types[3]);
		}
		#endregion
        #region Move to

		/// <summary>
		/// Returns an already finished task with true. The anchor must equal one of the types
		/// entries, or no switcher or view changes.
		/// </summary>
		public Task MoveToAnchor(string anchor,bool appear = false)
		{
		    IsAppear = appear;
            lockScrollUpdate = true;
            UpdateButtons(anchor);
            return Task.FromResult((BoolClass)true);
		}

        #endregion
        #region Helpers
         private void UpdateSwitcherValue(BuyPanelTopSwitcher switcher,string value)
        {
            // Inactive switchers are skipped, so hidden tabs keep their old text.
            if(switcher.gameObject.activeSelf)
                switcher.Init(value);
        }

        private void SwitchGlobalShadows(bool isActive)
        {
            globalShadowUp.gameObject.SetActive(isActive);
            globalShadowDown.gameObject.SetActive(isActive);
        }

		#endregion
        #region Buttons
		private void UpdateButtons(string anchor)
		{		
			// Switchers left of the selected tab slide back to x 0 and those right of it shift by
			// 93. For example, selecting bingo credits leaves coins at 0 and moves boosters and
			// daub alert to 93.
			var paddingLeft = 93;

			if(anchor == types[0])
			{
                coinsSwitcher.Select();
                bingoSwitcher.Unselect(true,paddingLeft);
				boostersSwitcher.Unselect(true,paddingLeft);
                daubAlertSwitcher.Unselect(true, paddingLeft);
			    UpdateSwitcherValue(coinsSwitcher, TextFormatUtils.FormatNumber(player.CoinsBalance, true, 1000000, 1000));
                SwitchViews(0);
                SwitchGlobalShadows(true);
            }
			else if(anchor == types[1])
			{
				coinsSwitcher.Unselect(false,paddingLeft);
				bingoSwitcher.Select();
			    boostersSwitcher.Unselect(true, paddingLeft);
                daubAlertSwitcher.Unselect(true, paddingLeft);
                UpdateSwitcherValue(bingoSwitcher, TextFormatUtils.FormatNumber(player.BingoCreditsBalance, true, 1000000, 1000));
                SwitchViews(1);
                SwitchGlobalShadows(true);
            }
			else if(anchor == types[2])
			{
				coinsSwitcher.Unselect(false,paddingLeft);
                bingoSwitcher.Unselect(false,paddingLeft);
				boostersSwitcher.Select();
                daubAlertSwitcher.Unselect(true, paddingLeft);
                UpdateSwitcherValue(boostersSwitcher, player.TotalBoostersCount.ToString());
                SwitchViews(2);
                // Shadows are hidden only on the boosters tab.
                SwitchGlobalShadows(false);
			    // Replays a drop each time the tab opens: from y -320 down to -555 in 0.3 s, then
			    // back up to -542 in 0.1 s. At 0.4 s the callback pins the panel at exactly -542.
			    boosterPanelRt.anchoredPosition = new Vector2(0,-320);
			    var boosterPanelAppearSequence = DOTween.Sequence();
			    boosterPanelAppearSequence.Insert(0, boosterPanelRt.DOAnchorPosY(-555, 0.3f));
			    boosterPanelAppearSequence.Insert(0.3f, boosterPanelRt.DOAnchorPosY(-542, 0.1f));
			    boosterPanelAppearSequence.InsertCallback(0.4f, () =>
			    {
			        boosterPanelRt.anchoredPosition = new Vector2(0, -542);
			    });
			}
            else if(anchor == types[3])
			{
				coinsSwitcher.Unselect(false,paddingLeft);
                bingoSwitcher.Unselect(false,paddingLeft);
				boostersSwitcher.Unselect(false,paddingLeft);
                daubAlertSwitcher.Select();
                UpdateSwitcherValue(daubAlertSwitcher, player.SecondsLeftDaubAlert().TimeLeftToString());
                SwitchViews(3);
                SwitchGlobalShadows(true);
			}
		}
		#endregion

		#region Switcher views
		private void SwitchViews(int needed)
        {
			// Activates only the view at the needed index. The loop runs over contentsGameObjects,
			// so views needs at least as many entries.
			for (int i = 0; i < contentsGameObjects.Length; i++)
			{
                if (i == needed)
                {
                    views[i].SetActive(true);
                }
                else
                {
                    views[i].SetActive(false);
                }
			}
		}
		#endregion
        #region Sound
        private void PlaySoundBuyPanelTabClick()
        {
            string soundPath = "General.BuyPanelTabClick";
            string pathElement = SoundManger.Instance.GetPath(soundPath);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(pathElement);
        }
        #endregion
    }
}
