/*
 * Runs a trade panel that fills up to five slots with random collection items of one quality, each
 * taken from a randomly chosen unlocked island. LoadAndSetTradeItems downloads each item's sprite
 * and passes it to AddItem. Once the requested count is buffered, AddItem calls Init, which lays
 * out the slots and plays the character entry and the item appearance. When every visible item is
 * revealed, the ray and the reroll and collect buttons appear. Reroll buys a reroll offer, plays
 * the items away and reloads them with the remembered count, quality and offer. Collect flies the
 * items to the collection button, hides the panel, reopens the popup and walks the completed
 * collections.
 */
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Event;
using TalreBex.Helpers;
using TalreBex.Storage;
using TalreBex.UI.Canvas;
using TeldaRen;
using SpicyPixel.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnitySWF.SWF;
using Context.Collections;
using Context.BoostersByPackageLottery;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Sound;

namespace Assets.Scripts.UI.Popups {
	public class PawnShopPanel : MonoBehaviour {
		#region Fields

		[SerializeField] private Image bg;
		[SerializeField] private Image glow;
		[SerializeField] private Image ray;
		[SerializeField] private Image joe;
		[SerializeField] private Image joeGotYou;
		/// <summary>
		/// Init indexes slots 0 to 4 directly, so this array needs at least five entries.
		/// </summary>
		[SerializeField] private PawnShopPanelItem[] items;
		[SerializeField] private RectTransform allItems;
		[SerializeField] private Button rerollButton;
		[SerializeField] private Button collectButton;
		[SerializeField] private Text rerollPrice;
		[SerializeField] private RectTransform rerollPriceHolder;
		[SerializeField] private RectTransform freePriceHolder;
		[SerializeField] private CanvasGroup globalCg;
		[SerializeField] private List<AnimationPlayer> bubbleAnimations;
		[SerializeField] private AnimationPlayer collectionButton;
		[SerializeField] private RectTransform collectionButtonRt;
		[SerializeField] private FileAsset swfFileAsset;

		/// <summary>
		/// Set in Awake; AddItem initialises through this reference rather than through its own
		/// instance.
		/// </summary>
		public static PawnShopPanel Instance;

		/// <summary>
		/// Set by Init. When filled through AddItem it is the same list object as itemsToDisplay,
		/// so clearing itemsToDisplay in LoadAndSetTradeItems empties it too. Likewise,
		/// GoToCompletedCollections shrinking it also shrinks itemsToDisplay.
		/// </summary>
		private List<PawnShopItemConfig> currentData;

		/// <summary>
		/// This field and itemsLastCount keep the last load request so AnimateReroll can repeat it
		/// with the same count and quality.
		/// </summary>
		private string itemLastQuality = string.Empty;

		private Sequence joeSwimSequence;
		/// <summary>
		/// Resting positions captured in StartAnimate and restored whenever the entry or swim
		/// animation is cut short.
		/// </summary>
		private Vector2 joeStartPos;
		private Vector2 joeGotUStartPos;

		/// <summary>
		/// This field and the next are non-null only while a reroll's item and button disappearance
		/// runs; OnStatsChanged uses them to skip price refreshes during that window.
		/// </summary>
		private Sequence lastDissapearSeq;
		private Sequence dissapearButtonsSeq;

		private Sequence rayRotationSequence;

		private List<PawnShopItemConfig> itemsToDisplay = new List<PawnShopItemConfig>();

		private OfferItemConfiguration rerollOffer;

		int itemsLastCount;
		private OfferItemConfiguration currentOffer;
		/// <summary>
		/// Target size for itemsToDisplay; AddItem triggers Init when the buffer reaches it.
		/// </summary>
		private int itemsAmount;

		private AudioInstance shuffleLoopInstance;

		#endregion Fields

		#region Methods
		/// <summary>
		/// The stats subscription made here is removed in OnDestroy. Background and item container
		/// stay hidden until ShowAnimation and Init turn them on.
		/// </summary>
		private void Awake() {
			if (Instance != this) {
				Instance = this;
			}

			if (GameLogic.Instance != null && GameLogic.Instance.PlayerStorage != null) {
				GameLogic.Instance.PlayerStorage.StatsChanged += OnStatsChanged;
			}

			bg.gameObject.SetActive(false);
			allItems.gameObject.SetActive(false);
		}

		private void OnDestroy() {
			if (GameLogic.Instance != null && GameLogic.Instance.PlayerStorage != null) {
				GameLogic.Instance.PlayerStorage.StatsChanged -= OnStatsChanged;
			}
		}

		public void SetAsLastSibling() {
			transform.SetAsLastSibling();
		}


		/// <summary>
		/// More than five entries is rejected: every slot is hidden and currentData keeps its
		/// previous value. Slots past data.Count are hidden, so a count of zero hides all five.
		/// </summary>
		public void Init(List<PawnShopItemConfig> data, bool isReroll = false) {
			if (data.Count > 5) {
				LLogger.Current.Error("[PawnShopPanel] 5 objects is max, can't add more so quit");
				foreach (PawnShopPanelItem item in items) {
					item.gameObject.SetActive(false);
				}
				return;
			}

			currentData = data;

			allItems.gameObject.SetActive(true);
			// Returns exactly data.Count entries for counts 1 to 5, matching the indexes used
			// below.
			List<PawnShopItemPositionAndScale> posesAndScales = GetPostionsAndScales(data.Count);
			for (int i = 0; i < 5; i++) {
				if (i + 1 <= data.Count) {
					items[i].gameObject.SetActive(true);

					items[i].Init(data[i]);
					items[i].SetPosAndSize(posesAndScales[i].pos, posesAndScales[i].scale);
				} else {
					items[i].gameObject.SetActive(false);
				}
			}

			// A reroll keeps the character where it is and only replays the item appearance.
			if (!isReroll) {
				StartAnimate();
			} else {
				AnimateAppearItems();
			}
		}

		public void StartAnimate() {
			// Restores the resting positions before they are captured again below. Otherwise an
			// interrupted swim loop would be recorded as the new start.
			if (joeSwimSequence != null) {
				joeSwimSequence.Kill();
				joe.rectTransform.anchoredPosition = joeStartPos;
				joeGotYou.rectTransform.anchoredPosition = joeGotUStartPos;
			}

			StopShuffleLoop();

			joe.gameObject.SetActive(true);
			joeGotYou.gameObject.SetActive(true);

			joeStartPos = joe.rectTransform.anchoredPosition;
			joeGotUStartPos = joeGotYou.rectTransform.anchoredPosition;

			// The character starts at y 275 and the badge at y 90, the same heights
			// OnCollectButton sends them back to.
			joe.rectTransform.anchoredPosition = new Vector2(joeStartPos.x, 275f);
			joeGotYou.rectTransform.anchoredPosition = new Vector2(joeGotUStartPos.x, 90f);

			Sequence animatorSequence = DOTween.Sequence();
			animatorSequence.InsertCallback(1.6f, () => { });

			// The character reaches 10 units below rest at 1.9s and settles by 2.1s; the badge
			// follows the same path 0.2s later.
			animatorSequence.Insert(1.5f, joe.rectTransform.DOAnchorPosY(joeStartPos.y - 10f, 0.4f));
			animatorSequence.Insert(1.9f, joe.rectTransform.DOAnchorPosY(joeStartPos.y, 0.2f));

			animatorSequence.Insert(1.7f, joeGotYou.rectTransform.DOAnchorPosY(joeGotUStartPos.y - 10f, 0.4f));
			animatorSequence.Insert(2.1f, joeGotYou.rectTransform.DOAnchorPosY(joeGotUStartPos.y, 0.2f));

			// From 2.1s an endless loop bobs the character 5 units down and back up, one cycle per
			// second, relative to wherever it is.
			animatorSequence.InsertCallback(2.1f, () =>
			{
				joeSwimSequence = DOTween.Sequence();
				joeSwimSequence.Insert(0f, joe.rectTransform.DOAnchorPosY(-5f, 0.5f).SetRelative().SetEase(Ease.InOutSine));
				joeSwimSequence.Insert(0.5f, joe.rectTransform.DOAnchorPosY(5f, 0.5f).SetRelative().SetEase(Ease.InOutSine));
				joeSwimSequence.SetLoops(-1);
			});

			PawnShopPopup pawnPopup = PopupsContainer.Get<PawnShopPopup>("Popup.PawnShop");
			pawnPopup.KeepPanelActive = true;

			collectionButton.Play("open");
			collectButton.gameObject.SetActive(false);
			rerollButton.gameObject.SetActive(false);

			AnimateAppearItems();
		}

		/// <summary>
		/// Only visible slots animate, staggered 0.2s from a 1s start. With three visible items,
		/// they start at 1.0s, 1.2s and 1.4s, and only the first gets the true flag.
		/// </summary>
		public void AnimateAppearItems() {
			PlayShuffleLoop();
			float delay = 1f;
			for (int i = 0; i < items.Length; i++) {
				var item = items[i];
				if (item.gameObject.activeSelf == true) {
					item.AnimateAppear(delay, i == 0);
					delay += 0.2f;
				}
			}
		}

		#region Hide&Show

		/// <summary>
		/// Bubbles restart looped at 0s, 0.3s, 0.6s and so on. Ray and glow stay off until every
		/// item is revealed. The background fades from transparent to opaque in 0.4s on the
		/// returned sequence.
		/// </summary>
		public Sequence ShowAnimation() {
			allItems.gameObject.SetActive(false);
			globalCg.alpha = 1;
			Sequence s = DOTween.Sequence();

			float delayBubles = 0f;
			ray.gameObject.SetActive(false);
			glow.gameObject.SetActive(false);
			foreach (AnimationPlayer bubble in bubbleAnimations) {
				bubble.Stop();
				bubble.IsLooped = true;
				bubble.Rewind(false);

				s.InsertCallback(delayBubles, () =>
				{
					bubble.Play();
				});

				delayBubles += 0.3f;
			}

			Sequence rewardsSeq = DOTween.Sequence();
			bg.color = new Color(1, 1f, 1f, 0);
			bg.gameObject.SetActive(true);
			transform.SetAsLastSibling();

			rewardsSeq.InsertCallback(0, () =>
			{
				PawnShopPopup pawnPopup = PopupsContainer.Get<PawnShopPopup>("Popup.PawnShop");
				pawnPopup.KeepPanelActive = false;
			});

			rewardsSeq.Insert(0f, bg.DOFade(1f, 0.4f));

			return rewardsSeq;
		}

		

		/// <summary>
		/// Without collect, canvas and background fade out in 0.4s, then the background is switched
		/// off and the lobby character shown. With collect, only the canvas fades; afterwards the
		/// popup is rebuilt from the "pawn_shop" configuration and shown, alpha is restored and
		/// completed collections are processed.
		/// </summary>
		public Sequence HideAnimation(bool onCollectButton = false) {
			Sequence rewardsSeq = DOTween.Sequence();
			bg.color = new Color(1, 1f, 1f, 1f);

			if (!onCollectButton) {
				rewardsSeq.Insert(0, globalCg.DOFade(0, 0.40f));
				rewardsSeq.Insert(0, bg.DOFade(0, 0.40f)).OnComplete(() =>
				{
					bg.gameObject.SetActive(false);
					JoeInLobby.Instance.ShowAnimation();
				});
			} else {
				rewardsSeq.Insert(0, globalCg.DOFade(0, 0.40f)).OnComplete(() =>
				{
					PawnShopPopup pawnPopup = PopupsContainer.Get<PawnShopPopup>("Popup.PawnShop");

					GameConfigurationData gameConfig = GameLogic.Instance.AppFetcher.GameConfiguration;

					PopupConfiguration popupConfiguration = ConfigurableUIElementHelper.FindConfiguration<PopupConfiguration>(gameConfig.Popups, "pawn_shop");
					pawnPopup.Init(popupConfiguration.OfferList, popupConfiguration.Id);
					pawnPopup.Show();

					globalCg.alpha = 1f;
					allItems.gameObject.SetActive(false);

					pawnPopup.KeepPanelActive = false;

					GoToCompletedCollections();
				});
			}

			return rewardsSeq;
		}
		#endregion Hide&Show

		/// <summary>
		/// Processes currentData from the head. Empty or null data yields false straight away. A
		/// true result stops the walk and empties the list; otherwise the head is dropped and the
		/// rest is processed recursively.
		/// </summary>
		public Task<BoolClass> GoToCompletedCollections() {
			if (currentData == null || currentData.Count == 0) {
				return Task.FromResult((BoolClass)false);
			}

			return GoToCompletedCollection(currentData[0].bingoConfig).OkTaskResult((Task<BoolClass> task) => {
				if (task.Result) {
					currentData.Clear();
					return task;
				}

				currentData.RemoveAt(0);

				return GoToCompletedCollections();
			});
		}

		/// <summary>
		/// The reward popup is requested only when the collection is complete and its completion
		/// reward has not been collected. The continuation result is always False.
		/// </summary>
		private Task<BoolClass> GoToCompletedCollection(BingoConfigurationData data) {
			bool isCollectionComplete = GameLogic.Instance.CollectionsController.IsCollectionComplete(data.CollectionsSpawnProbability);
			bool hasReward = GameLogic.Instance.PlayerStorage.HasPlayerCollectedCollectionCompleteReward(data.Alias);

			bool showRewardPopup = isCollectionComplete && !hasReward;

			return GameLogic.Instance.GoToCompletedCollection(showRewardPopup, data)
				.OkTaskResult(() => Task.FromResult(BoolClass.False));
		}

		/// <summary>
		/// Both buttons are disabled and the ray loop is stopped before the flight, so neither
		/// button can fire twice.
		/// </summary>
		public void OnCollectButton() {
			rerollButton.interactable = false;
			collectButton.interactable = false;
			float delay = 0f;
			Sequence resultSeq = null;
			rayRotationSequence.Kill();
			ray.rectTransform.rotation = Quaternion.identity;
			ray.gameObject.SetActive(false);
			glow.gameObject.SetActive(false);

			collectionButton.Play("dance");
			PlaySoundEffect("PawnShop.CollectSnd");

			SendCollectionEvent();
			// resultSeq ends up as the last visible item's flight, so the callback below runs
			// after every item has reached the collection button.
			foreach (var item in items) {
				if (item.gameObject.activeSelf == true) {
					resultSeq = item.FlyAndDisappear(collectionButtonRt, delay);
					delay += 0.2f;
				}
			}

			resultSeq.AppendCallback(() =>
			{
				AnimateDisappearButtons(0f);

				Sequence mySeq = DOTween.Sequence();
				collectionButton.Play("close");

				// Nulling the swim loop keeps the next StartAnimate from restoring positions a
				// second time.
				joeSwimSequence.Kill();
				joeSwimSequence = null;

				mySeq.Insert(0f, joe.rectTransform.DOAnchorPosY(275f, 0.5f));
				mySeq.Insert(0.2f, joeGotYou.rectTransform.DOAnchorPosY(90f, 0.5f));

				mySeq.OnComplete(() =>
				{
					joe.gameObject.SetActive(false);
					joeGotYou.gameObject.SetActive(false);
					
					// Positions are reset while the objects are hidden, so the next StartAnimate
					// captures the true resting spots.
					joe.rectTransform.anchoredPosition  = joeStartPos;
					joeGotYou.rectTransform.anchoredPosition = joeGotUStartPos;

					HideAnimation(true);
				});
			});
		}

		/// <summary>
		/// Reports both sides of the trade, pay and receive quality and value, taken from
		/// currentOffer.
		/// </summary>
		private void SendCollectionEvent() {
			EventTrackingManager.SpareCollectionTrade(
				currentOffer,
				currentOffer.PawnShopGetPayItemQuality(),
				currentOffer.PawnShopGetPayItemValue(),
				currentOffer.PawnShopGetRecieveItemQuality(),
				currentOffer.PawnShopGetRecieveItemValue());
		}

		/// <summary>
		/// rerollOffer is built by SetRerollPrice, which runs when the buttons appear. A paid
		/// reroll the player cannot afford opens the buy panel at the coin section and changes
		/// nothing else.
		/// </summary>
		public void OnRerollButton() {
			if (rerollOffer.Coins > 0 && GameLogic.Instance.PlayerStorage.CoinsBalance < rerollOffer.Coins) {
				BasePopup popup = GameLogic.Instance.InitPopup("BuyPanel");
				popup.Show().OkTaskVoid(() => (popup as global::Assets.Scripts.UI.Shop.BuyPanelPopup).MoveToAnchor("shop_coins"));
				return;
			}


			rayRotationSequence.Kill();
			ray.rectTransform.rotation = Quaternion.identity;
			ray.gameObject.SetActive(false);
			glow.gameObject.SetActive(false);
			List<CollectionsSpawnProbabilityData> itemsData = new List<CollectionsSpawnProbabilityData>();
			foreach (PawnShopItemConfig item in currentData) {
				itemsData.Add(item.data);
			}

			// Removes the current items from the collections again, matching
			// AddCollectionItemsList in AddItem, before the replacement items are added.
			GameLogic.Instance.CollectionsController.DecreaseCollectionsAmount(itemsData);
			GameLogic.Instance.BuyShopOffer(rerollOffer).OkVoid(() =>
			{
				AnimateReroll();
			});

			// These counters advance as soon as the purchase is started, not in its success
			// callback. That moves the next SetRerollPrice result on to the next price step or
			// free reroll.
			if (rerollOffer.Coins > 0) {
				GameLogic.Instance.PlayerStorage.AddPawnShopRerollPriceStep(1);
			} else {
				GameLogic.Instance.PlayerStorage.AddPawnShopFreeReroll(1);
			}
		}

		private void AnimateReroll() {
			Sequence seq = null;

			float delay = 0f;

			PlaySoundEffect("PawnShop.RerollSound");
			rerollButton.interactable = false;
			collectButton.interactable = false;

			// All five slots get a disappear sequence, visible or not, 0.2s apart. seq is the last
			// slot's, so the callback waits for the whole row.
			foreach (PawnShopPanelItem item in items) {
				seq = item.AnimateDisappearReroll(delay, true);
				delay += 0.2f;
			}

			lastDissapearSeq = seq;

			seq.AppendCallback(() =>
			{
				lastDissapearSeq = null;

				// DOTween's OnComplete replaces the callback set inside AnimateDisappearButtons,
				// so here the buttons stay non-interactable until new items load.
				dissapearButtonsSeq = AnimateDisappearButtons(0f).OnComplete(() =>
				{
					dissapearButtonsSeq = null;

					UnityTaskFactory.Default.StartNew(LoadAndSetTradeItems(
						itemsLastCount,
						itemLastQuality,
						currentOffer,
						isReroll: true));
				});
			});
		}

		public void OnCollectionButton() {

		}

		/// <summary>
		/// Acts only when every visible item is revealed. With three visible and two revealed it
		/// returns; each later reveal press checks again.
		/// </summary>
		public void OnRevealButton() {
			#region Check Revealed Items
			int revealedItems = 0;
			int visibleItems = 0;
			for (int i = 0; i < items.Length; i++) {
				if (items[i].gameObject.activeSelf == true) {
					visibleItems++;

					if (items[i].IsRevealed) {
						revealedItems++;
					}
				}
			}

			if (visibleItems != revealedItems) {
				return;
			}
			#endregion Check Revealed Items

			ShowRayAnimtaion();
			AnimateAppearButtons(0.1f);
		}

		private void ShowRayAnimtaion() {
			ray.gameObject.SetActive(true);
			glow.gameObject.SetActive(true);

			// Any earlier spin is killed first so two loops never rotate the ray at once.
			if (rayRotationSequence != null) {
				rayRotationSequence.Kill();
				rayRotationSequence = null;
			}

			rayRotationSequence = DOTween.Sequence();
			// One full turn every 5s at constant speed, repeated forever until a reroll or collect
			// kills it.
			rayRotationSequence.Insert(0f, ray.rectTransform.DORotate(new Vector3(0, 0, 360), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
			rayRotationSequence.SetLoops(-1);
		}

		/// <summary>
		/// Stops each visible item's idle motion before revealing it, staggering the reveals 0.1s
		/// apart.
		/// </summary>
		private void RevealAllItems() {
			float delay = 0f;
			foreach (var item in items) {
				if (item.gameObject.activeSelf == true) {
					item.StopSwimSequence();
					item.StopWooshAnimation();
					item.AnimateReveal(delay);

					delay += 0.1f;
				}
			}
		}

		#region Show/Hide reroll&collect
		/// <summary>
		/// Starting from scale zero, reroll overshoots to 1.2 and settles while collect overshoots,
		/// then collect settles. With delay 0.1: reroll grows over 0.1s–0.4s and settles by 0.5s,
		/// collect grows over 0.4s–0.7s and settles by 0.8s. The buttons accept input only after
		/// that.
		/// </summary>
		public void AnimateAppearButtons(float delay) {
			Sequence appearSeq = DOTween.Sequence();

			rerollButton.image.rectTransform.localScale = Vector3.zero;
			collectButton.image.rectTransform.localScale = Vector3.zero;

			rerollButton.gameObject.SetActive(true);
			// Refreshes the price label and rebuilds rerollOffer before the reroll button can be
			// pressed.
			SetRerollPrice();
			collectButton.gameObject.SetActive(true);

			appearSeq.Insert(delay, rerollButton.image.rectTransform.DOScale(1.2f, 0.3f));
			delay += 0.3f;
			appearSeq.Insert(delay, collectButton.image.rectTransform.DOScale(1.2f, 0.3f));
			appearSeq.Insert(delay, rerollButton.image.rectTransform.DOScale(1.0f, 0.1f));
			delay += 0.3f;
			appearSeq.Insert(delay, collectButton.image.rectTransform.DOScale(1.0f, 0.1f));

			appearSeq.OnComplete(() =>
			{
				rerollButton.interactable = true;
				collectButton.interactable = true;
			});
		}

		/// <summary>
		/// The reverse of AnimateAppearButtons over 0.2s steps. Input is blocked from the start,
		/// and both buttons end at scale zero. The sequence is returned so callers can chain onto
		/// it.
		/// </summary>
		public Sequence AnimateDisappearButtons(float delay) {
			Sequence dissapearSeq = DOTween.Sequence();

			rerollButton.image.rectTransform.localScale = Vector3.one;
			collectButton.image.rectTransform.localScale = Vector3.one;

			dissapearSeq.InsertCallback(delay, () =>
			{
				rerollButton.interactable = false;
				collectButton.interactable = false;
			});

			dissapearSeq.Insert(delay, rerollButton.image.rectTransform.DOScale(1.2f, 0.2f));
			delay += 0.2f;
			dissapearSeq.Insert(delay, collectButton.image.rectTransform.DOScale(1.2f, 0.2f));
			dissapearSeq.Insert(delay, rerollButton.image.rectTransform.DOScale(0f, 0.2f));
			delay += 0.2f;
			dissapearSeq.Insert(delay, collectButton.image.rectTransform.DOScale(0f, 0.2f));

			dissapearSeq.OnComplete(() =>
			{
				rerollButton.interactable = true;
				collectButton.interactable = true;


			});

			return dissapearSeq;
		}
		#endregion Show/Hide reroll&collect

		/// <summary>
		/// Refreshes only an unaffordable (red) price, and not during a reroll disappearance. A
		/// rise in coin balance can turn the label white; a white price is left as it is.
		/// </summary>
		private void OnStatsChanged(object obj) {
			if (currentOffer == null) {
				return;
			}

			if (lastDissapearSeq != null || dissapearButtonsSeq != null) {
				return;
			}

			if (rerollPrice.color != Color.red) {
				return;
			}

			SetRerollPrice();
		}

		/// <summary>
		/// A free reroll is offered while the player's free-reroll counter is below
		/// FreeRerollsCount or the price at this step is zero. With FreeRerollsCount 3, counters 0,
		/// 1 and 2 give free rerolls and counter 3 shows the coin price. A FreeRerollsCount of 0
		/// goes straight to the paid price.
		/// </summary>
		private void SetRerollPrice() {
			int minAmount = currentOffer.FreeRerollsCount;
			int currentAmout = GameLogic.Instance.PlayerStorage.GetPawnShopCurrentFreeRerolls();

			bool result = true;
			if (minAmount > currentAmout) {
				result = false;
			}

			if (minAmount == 0) {
				result = true;
			}

			// The step index comes from storage, given the number of configured prices, and
			// selects the coin cost from RerollPurchaseCoinsPrice.
			int step = GameLogic.Instance.PlayerStorage.GetPawnShopRerollPriceStep(currentOffer.RerollPurchaseCoinsPrice.Count);
			if (currentOffer.RerollPurchaseCoinsPrice[step] > 0 && result) {
				freePriceHolder.gameObject.SetActive(false);
				rerollPriceHolder.gameObject.SetActive(true);

				rerollPrice.text = currentOffer.RerollPurchaseCoinsPrice[step].ToString();

				if (GameLogic.Instance.PlayerStorage.CoinsBalance >= currentOffer.RerollPurchaseCoinsPrice[step]) {
					rerollPrice.color = Color.white;
				} else {
					rerollPrice.color = Color.red;
				}

				// The paid offer carries the coin cost that OnRerollButton checks against the
				// balance. The free offer below sets no coins.
				rerollOffer = new OfferItemConfiguration();
				rerollOffer.Title = "PawnShopReroll";
				rerollOffer.Coins = currentOffer.RerollPurchaseCoinsPrice[step];
				rerollOffer.Reward = new RewardItem();
				rerollOffer.Reward.BoostersRestriction = new List<BoosterRestrictionData>();
			} else {
				freePriceHolder.gameObject.SetActive(true);
				rerollPriceHolder.gameObject.SetActive(false);

				rerollOffer = new OfferItemConfiguration();
				rerollOffer.Title = "PawnShopReroll";
				rerollOffer.Reward = new RewardItem();
				rerollOffer.Reward.BoostersRestriction = new List<BoosterRestrictionData>();
			}
		}

		/// <summary>
		/// Fixed layouts per count. One item is centred at full size; two sit side by side at 0.82;
		/// three form two over one at 0.55; four make a diamond; five make three over two. Any
		/// other count yields an empty list.
		/// </summary>
		public List<PawnShopItemPositionAndScale> GetPostionsAndScales(int count) {
			List<PawnShopItemPositionAndScale> posesAndScales = new List<PawnShopItemPositionAndScale>();
			Vector3 scale = Vector3.one;

			switch (count) {
				case 1:
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(0f, -23f), scale = scale });
					break;
				case 2:
					scale = new Vector3(0.82f, 0.82f, 0.82f);
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(-114f, -23f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(114f, -23f), scale = scale });
					break;
				case 3:
					scale = new Vector3(0.55f, 0.55f, 0.55f);
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(-80f, 85f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(80f, 85f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(0f, -165.5f), scale = scale });
					break;
				case 4:
					scale = new Vector3(0.55f, 0.55f, 0.55f);
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(-135f, -35f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(0f, 85f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(135f, -35f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(0f, -160f), scale = scale });
					break;
				case 5:
					scale = new Vector3(0.55f, 0.55f, 0.55f);
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(-140f, 68f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(0f, 68f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(140f, 68f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(-76.5f, -178f), scale = scale });
					posesAndScales.Add(new PawnShopItemPositionAndScale() { pos = new Vector2(76.5f, -178f), scale = scale });
					break;
			}

			return posesAndScales;
		}

		/// <summary>
		/// Candidates are islands whose required level the player has reached and that are not
		/// marked coming soon. One is picked through Randoms.RandomRange(0, count).
		/// </summary>
		private string GetRandomAvailableIslandAlias() {
			var bingoLobbyConfig = GameLogic.Instance.AppFetcher.GameConfiguration.BingoLobby;

			List<BingoLobbyConfigItem> availableIsland = new List<BingoLobbyConfigItem>();
			foreach (BingoLobbyConfigItem item in bingoLobbyConfig) {
				if (item.RequiredLevels <= GameLogic.Instance.PlayerStorage.Level && !item.IsComingSoon) {
					availableIsland.Add(item);
				}
			}

			int randIndx = Randoms.RandomRange(0, availableIsland.Count);
			return availableIsland[randIndx].Alias;
		}

		/// <summary>
		/// Stores the request for later rerolls and resets the buffer that AddItem fills. Then, for
		/// each requested item, it fetches a random island's configuration and picks a random item
		/// of the asked quality.
		/// </summary>
		public IEnumerator LoadAndSetTradeItems(int count, string recieveItemQuality, OfferItemConfiguration offer, bool isReroll = false) {
			itemsLastCount = count;
			itemLastQuality = recieveItemQuality;
			currentOffer = offer;
			itemsToDisplay.Clear();
			itemsAmount = count;

			// The event IDs raised here and in AddItem bracket the load: "2004" before fetching
			// and "2005" once the panel is initialised.
			EventHub.Instance.RaiseEvent("2004");

			yield return new WaitForSeconds(0.3f);

			for (int i = 0; i < count; ++i) {
				string randIslandAlias = GetRandomAvailableIslandAlias();

				yield return GameLogic.Instance.AppFetcher.GetBingoConfiguration(randIslandAlias).OkTaskVoid((Task<BingoConfigurationData> config) =>
				{
					var neededItem = GameLogic.Instance.CollectionsController.GetRandomItemByQuality(config.Result.CollectionsSpawnProbability, recieveItemQuality);
					string key = "%_big";
					// The sprite resource is looked up by name as the item's collection name plus
					// "_big". If several resources match, the last one wins.
					string itemName = key.Replace("%", neededItem.collection_name);

					ResourceItemData itemData = null;
					foreach (ResourceItemData item in config.Result.Resources) {
						if (item.Name == itemName) {
							itemData = item;
						}
					}

					// Only content type, remote path, hash and name are copied into a fresh record
					// for the download and sprite lookup.
					ResourceItemData assetFileRefs = new ResourceItemData();
					assetFileRefs.ContentType = itemData.ContentType;
					assetFileRefs.RemotePath = itemData.RemotePath;
					assetFileRefs.Hash = itemData.Hash;
					assetFileRefs.Name = itemData.Name;

					return GameLogic.BucketsStorage.DownloadListItem(assetFileRefs).OkVoid(() =>
					{
						Sprite sprite = BucketStorageManager.Instance.GetSprite(assetFileRefs);
						AddItem(neededItem, sprite, config.Result, isReroll);
					});
				});
			}
		}

		/// <summary>
		/// Buffers items up to itemsAmount and ignores any extra arrivals. When the buffer is full,
		/// it registers the items with the collections controller and initialises the panel with
		/// the buffer list itself. It then closes the popup while KeepPanelActive is true.
		/// </summary>
		public void AddItem(CollectionsSpawnProbabilityData spawnProb, Sprite sprite, BingoConfigurationData bingoConfig, bool isReroll = false) {
			PawnShopItemConfig item = new PawnShopItemConfig();
			item.data = spawnProb;
			item.sprite = sprite;
			item.islandName = bingoConfig.Name;
			item.bingoConfig = bingoConfig;

			if (itemsAmount > itemsToDisplay.Count) {
				itemsToDisplay.Add(item);
			}

			if (itemsToDisplay.Count == itemsAmount) {
				PawnShopPopup pawnPopup = PopupsContainer.Get<PawnShopPopup>("Popup.PawnShop");
				pawnPopup.KeepPanelActive = true;

				List<CollectionsSpawnProbabilityData> itemsData = new List<CollectionsSpawnProbabilityData>();
				foreach (PawnShopItemConfig itemConfig in itemsToDisplay) {
					itemsData.Add(itemConfig.data);
				}

				GameLogic.Instance.CollectionsController.AddCollectionItemsList(itemsData);

				Instance.Init(itemsToDisplay, isReroll);

				EventHub.Instance.RaiseEvent("2005");

				pawnPopup.OnCloseButtonPress();
			}
		}

		/// <summary>
		/// Plays a one-shot clip, resolved from its sound key, on the "general.popupappear" audio
		/// instance.
		/// </summary>
		public void PlaySoundEffect(string key) {
			string path = SoundManger.Instance.GetPath(key);
			AudioClip audioClip = AudioGlobalManager.Instance.Audio.GetAudioClip(path);
			AudioGlobalManager.GetAudioInstance("general.popupappear").Play(audioClip);
		}

		/// <summary>
		/// The looped clip's instance is kept so StopShuffleLoop can end it; StartAnimate stops any
		/// previous loop first.
		/// </summary>
		public void PlayShuffleLoop() {
			string path = SoundManger.Instance.GetPath("PawnShop.ShuffleLoop");
			AudioClip audioClip = AudioGlobalManager.Instance.Audio.GetAudioClip(path);

			shuffleLoopInstance = AudioGlobalManager.GetAudioInstance("general.popupappear");
			shuffleLoopInstance.Play(audioClip, TalreBex.AssetsManagment.AudioType.Effect, 0, true, 0, 1, null);
		}

		/// <summary>
		/// Clearing the reference makes repeated calls harmless.
		/// </summary>
		public void StopShuffleLoop() {
			if (shuffleLoopInstance != null) {
				shuffleLoopInstance.Stop();
				shuffleLoopInstance = null;
			}
		}
		#endregion Methods
	}
}
