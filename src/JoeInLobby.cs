/*
 * Controls a lobby character that slides in from the left, pulses in a loop, and opens the pawn
 * shop popup when pressed. Init shows the graphic only when the game configuration has a pawn_shop
 * popup entry, then slides it in. The slide starts the endless pulse when it completes, and
 * HideAnimation stops the pulse and slides the character out. The one running pulse is held in
 * infiniteJumpSeq and is killed before any new slide. The button handler reads the same
 * configuration, fills the popup, and chains the hide, the shop panel animation and the popup
 * show.
 */
using Assets.Scripts;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using TalreBex;
using TalreBex.UI.Canvas;
using DG.Tweening;
using Facebook.Unity;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;

public class JoeInLobby : MonoBehaviour
{
	public static JoeInLobby Instance;

	[SerializeField] private RectTransform moveableRt;
	[SerializeField] private RectTransform graphicObject;
	[SerializeField] private Button button;

	private Sequence infiniteJumpSeq;

	public void Awake()
	{
		// Each Awake overwrites the static Instance, so the object awakened most recently becomes
		// it.
		if (Instance != this)
			Instance = this;
	}
	
	public void Init()
	{
		if (!moveableRt.gameObject.activeSelf)
		{
			moveableRt.gameObject.SetActive(true);
		}
		PawnShopPanel.Instance.SetAsLastSibling();
		GameConfigurationData gameConf = GameLogic.Instance.AppFetcher.GameConfiguration;
		PopupConfiguration confData = ConfigurableUIElementHelper
			.FindConfiguration<PopupConfiguration>(gameConf.Popups, "pawn_shop");
		// Without a pawn_shop entry the graphic is hidden and no animation starts, while the
		// movable object stays active.
		if (confData == null)
		{
			graphicObject.gameObject.SetActive(false);
			return;
		}
		graphicObject.gameObject.SetActive(true);
		ShowAnimation();
	}

	/// <summary>
	/// Ставит Джо в позицию для лобби бинго
	/// </summary>
	public void SetPositionForBingoLobby()
	{
		moveableRt.anchoredPosition = new Vector2(0,-310f);
	}

	/// <summary>
	/// Ставит Джо в позицию для лобби слотов
	/// </summary>
	public void SetPositionForSlotLobby()
	{
		moveableRt.anchoredPosition = new Vector2(0,-215);
	}

	/// <summary>
	/// Совмещает скриптовое и визуальное отключение джо
	/// </summary>
	public void TurnOff()
	{
		moveableRt.gameObject.SetActive(false);
	}

	/// <summary>
	/// Открытие запускается вместе с открытием определенного попапа если для этого есть условия. Как только попап закрывается - HideAnimation
	/// </summary>
	/// <returns></returns>
	public Sequence ShowAnimation()
	{
		if (infiniteJumpSeq!=null)
		{
			infiniteJumpSeq.Kill();
			infiniteJumpSeq = null;
		}
		Sequence showAnimationSeq = DG.Tweening.DOTween.Sequence();
		// Only X is animated, so Y keeps the value placed by the bingo or slot position setters.
		float myPosition = moveableRt.anchoredPosition.y;
		moveableRt.anchoredPosition = new Vector2(-156f,myPosition);
		showAnimationSeq.Insert(0f, moveableRt.DOAnchorPosX(0f, .5f));
		// The pulse starts only if the slide completes; a slide that is killed leaves no pulse
		// running.
		showAnimationSeq.OnComplete(() =>
		{
			infiniteJumpSeq = InfiniteJumpingSequence();
		});
		return showAnimationSeq;
	}

	/// <summary>
	/// Анимация ухода Джо, запускается перед открытием магазина
	/// </summary>
	/// <returns></returns>
	public Sequence HideAnimation()
	{
		if (infiniteJumpSeq!=null)
		{
			infiniteJumpSeq.Kill();
			infiniteJumpSeq = null;
		}
		Sequence hideAnimationSeq = DG.Tweening.DOTween.Sequence();
		float myPosition = moveableRt.anchoredPosition.y;
		moveableRt.anchoredPosition = new Vector2(0f, myPosition);
		hideAnimationSeq.Insert(0f, moveableRt.DOAnchorPosX(-156f, .5f));
		return hideAnimationSeq;
	}

	/// <summary>
	/// Джо служит до тех пор, пока перед ним не откроют определеннный попап
	/// </summary>
	/// <returns></returns>
	public Sequence InfiniteJumpingSequence()
	{
		Sequence jumpSeq = DG.Tweening.DOTween.Sequence();
		RectTransform imageRt = button.image.rectTransform;
		jumpSeq = DOTween.Sequence();
		jumpSeq.Insert(0f, imageRt.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f));
		jumpSeq.Insert(0.1f, imageRt.DOScale(new Vector3(1f, 1f, 1f), 0.3f));
		jumpSeq.AppendInterval(1f);
		// A loop count of -1 repeats forever: grow to 1.2 over 0.1 s, shrink back over 0.3 s, then
		// pause 1 s, giving a 1.4 s cycle.
		jumpSeq.SetLoops(-1);
		return jumpSeq;
	}
	
	public void OnButtonPress()
	{
		PawnShopPopup popup = PopupsContainer.Get<PawnShopPopup>("Popup.PawnShop");
		GameConfigurationData gameConf = GameLogic.Instance.AppFetcher.GameConfiguration;
		PopupConfiguration confData =
			ConfigurableUIElementHelper.FindConfiguration<PopupConfiguration>(gameConf.Popups,
				"pawn_shop");
		popup.Init(confData.OfferList, confData.Id);
		// The shop panel animation and the popup show wait for the slide-out to finish, so the
		// character is off screen first.
		HideAnimation().OnComplete(() =>
		{
			EventTrackingManager.UiInteraction("spareCollectionsShop", "appear", string.Empty, gameObject);
			PawnShopPanel.Instance.ShowAnimation().OnComplete(() => popup.Show(true));
		});
	}
}
