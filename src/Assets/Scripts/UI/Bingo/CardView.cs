/*
 * Drives the main bingo card screen: it draws the selected card's cells into a fixed array of
 * number views, keeps a row of mini cards for switching between cards, and handles the bingo
 * button. Init resets state, rebuilds the mini cards, draws the current card and starts a loop
 * that replays the cell animations every two seconds until the round ends. A bingo call, a
 * detected win or the round end plays an overlay animation; TurnOnAnimation blocks input and
 * TurnOffAnimation restores it. The animation that ended decides the follow-up: a bad or winning
 * bingo may move the selection to another playable card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game;
using Assets.Scripts.UI.Bingo.Boosters;
using Assets.Scripts.UI.Sound;
using Bingo;
using Context;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;
using UnitySWF.SWF;

namespace Assets.Scripts.UI.Bingo {
	public class CardView : MonoBehaviour {
		#region set in Inspector
		[SerializeField] private Button bingoButton;
		[SerializeField] private Button patternsButton;
		/// <summary>
		/// Filled row by row: cell (i, j) of the card maps to index i * columns + j, so on a
		/// 5-column card cell (1, 3) uses view 8.
		/// </summary>
		[SerializeField] private NumberView[] numberViews;

		[SerializeField] private GameObject patternPanel;
		[SerializeField] private MiniCardView miniCardViewPrefab;
		[SerializeField] private GridLayoutGroup gridForMiniCards;

		[SerializeField] private Button closePatternsButton; 
		[SerializeField] private Image roundOverImage; 

		[SerializeField] private AnimationPlayer badBingoAnimation;
		[SerializeField] private AnimationPlayer roundOverAnimation;
		[SerializeField] private AnimationPlayer bingoWinAnimation;
		[SerializeField] private AnimationPlayer badBingoDisqualifiedAnimation;
		[SerializeField] private Text badBingoLeftText;

		[SerializeField] private BoosterView boosterView;
		
		[SerializeField] private CanvasGroup canvasGroup;

		[SerializeField] private RectTransform rewardsFlyTarget;
		#endregion

		#region fields
		/// <summary>
		/// Cached by Round and cleared in Init so a new round is read again from the game logic.
		/// </summary>
		private BingoRound bingoRound;
		#endregion

		#region custom properties
		public bool AnimationInProgress { get; private set; }

		private BingoRound Round {
			get { return bingoRound ?? (bingoRound = GameLogic.Instance.BingoIsland.ActiveBingoRound); }
		}
		/// <summary>
		/// The card currently shown; it stays set when a call passes null, so redraws reuse the
		/// last card.
		/// </summary>
		public BingoRoundLogic.Card card { get; private set; }
		#endregion

		#region custom methods & event handlers
		public void BlockCard(bool isBlocked) {
			// Turning raycasts off on the canvas group stops all clicks on the card while an
			// overlay animation plays.
			canvasGroup.blocksRaycasts = !isBlocked;
		}

		public void PlayRoundEnded() {
			AnimationInProgress = true;
			SoundManger.Instance.StopSoundBackgroundMusic();
			PlaySoundRoundOver();
			TurnOnAnimation(roundOverAnimation);
			isRoundOver = true;
			StopCoroutine(CardAnimationControll());
		}

		public void RunBoosterAnimation() {
			if (card == null) {
				return;
			}

			var cells = card.Cells;
			for (var i = 0; i < cells.GetLength(0); i++) {
				for (var j = 0; j < cells.GetLength(1); j++) {
					var numberView = numberViews[i*cells.GetLength(1) + j];
					numberView.RunBoosterAnimation();
				}
			}
		}

		private void RoundOver() {
			
		}
		#endregion
		private IEnumerator CardAnimationControll() {
			// Each pass waits two seconds before animating, so the first cell animation comes two
			// seconds after Init; with no card it just waits and checks again.
			while(!isRoundOver) {
				yield return new WaitForSeconds(2);
				if (card == null) {
					yield return null;
					continue;
				}

				var cells = card.Cells;
				for (var i = 0; i < cells.GetLength(0); i++) {
					for (var j = 0; j < cells.GetLength(1); j++) {
						var numberView = numberViews[i*cells.GetLength(1) + j];
						numberView.PlayAnimation();
					}
				}
			}
		}

		private IList<BingoRoundLogic.Card> cards;
		private RectTransform rectTransform;
		public RectTransform RectTransform {
			get { return rectTransform ?? (rectTransform = GetComponent<RectTransform>()); }
		}

		private readonly List<MiniCardView> miniCards = new List<MiniCardView>();
		private int appliedBallCount;
		private bool isCardWin;
		
		/// <summary>
		/// Stops both the animation loop and the win check in Update once the round-over animation
		/// has started.
		/// </summary>
		private bool isRoundOver = false;
		/// <summary>
		/// Set on a bingo press and cleared when any overlay ends, so Update does not start a
		/// second win animation over one started by the button.
		/// </summary>
		private bool bingoClicked = false;
		[UsedImplicitly]
		private void Awake() {
			bingoButton.onClick.AddListener(OnBingoClicked);
			patternsButton.onClick.AddListener(OnPatternsButtonClicked);
			// Open and close share one handler, which toggles the panel.
			closePatternsButton.onClick.AddListener(OnPatternsButtonClicked);
		}

		[UsedImplicitly]
		private void OnDestroy() {
			foreach (MiniCardView miniCardView in miniCards) {
				miniCardView.MiniCardClicked -= OnMiniCardClicked;
			}
		}

		public void Init(IList<BingoRoundLogic.Card> cards, BingoRoundLogic.Card current) {
			isRoundOver = false;
			isCardWin = false;
			bingoClicked = false;
			badBingoAnimation.Stop();
			badBingoAnimation.gameObject.SetActive(false);
			roundOverAnimation.Stop();
			roundOverAnimation.gameObject.SetActive(false);
			bingoWinAnimation.Stop();
			bingoWinAnimation.gameObject.SetActive(false);
			AnimationInProgress = false;
			patternPanel.gameObject.SetActive(false);
			// Forces the next use of Round to fetch the active round again.
			bingoRound = null;
			for (var i = 0; i < miniCards.Count; i++) {
				// Destroyed immediately, not at frame end, so the new mini cards are the only
				// children of the grid when it lays them out.
				DestroyImmediate(miniCards[i].gameObject);
			}
			miniCards.Clear();
			CreateMiniCards(cards);
			RedrawCard(current);
			// A new loop is started on every Init.
			StartCoroutine(CardAnimationControll());
		}

		public void RedrawCard(BingoRoundLogic.Card current = null, bool reinit = false) {
			if (current != null) {
				card = current;
			}
			if (card == null) {
				return;
			}
			var cells = card.Cells;
			
			for (var i = 0; i < cells.GetLength(0); i++) {
				for (var j = 0; j < cells.GetLength(1); j++) {
					var numberView = numberViews[i*cells.GetLength(1) + j];
					// Only the cell at row 2, column 2 gets true as its last argument; on a 5x5
					// card that is the centre.
					numberView.Init(cells[i, j], rewardsFlyTarget, reinit, (i == 2 && j == 2) ? true : false);
				}
			}
			ManageMiniCards();
		}

		public void ChangeCardView(BingoRoundLogic.Card current) {
			// Clears the win flag when the new card has no win or no positive place, so Update can
			// show the win animation again if that card wins later.
			if (current == null || current.Win == null || current.Win.Place <= 0) {
				isCardWin = false;
			} 
			card = current;
			var cells = card.Cells;
			
			for (var i = 0; i < cells.GetLength(0); i++) {
				for (var j = 0; j < cells.GetLength(1); j++) {
					var numberView = numberViews[i*cells.GetLength(1) + j];
					numberView.ChangeCard(cells[i, j], (i == 2 && j == 2) ? true : false);
				}
			}
			ManageMiniCards();
		}

		public void ActivateBooster() {
			if (card == null) {
				return;
			}
			var cells = card.Cells;
			
			for (var i = 0; i < cells.GetLength(0); i++) {
				for (var j = 0; j < cells.GetLength(1); j++) {
					var numberView = numberViews[i*cells.GetLength(1) + j];
					numberView.ActivateBooster();
				}
			}
		}

		public void CheckDaubNotificationsOnCard(BingoRoundLogic.Card current = null) {
			if (current != null) {
				card = current;
			}
			if (card == null) {
				return;
			}
			var cells = card.Cells;
			
			for (var i = 0; i < cells.GetLength(0); i++) {
				for (var j = 0; j < cells.GetLength(1); j++) {
					var numberView = numberViews[i*cells.GetLength(1) + j];
					numberView.CheckAlert();
				}
			}
		}
		private void ManageMiniCards() {
			foreach (MiniCardView miniCardView in miniCards) {
				miniCardView.RedrawCard();
			}
		}

		private void CreateMiniCards(IList<BingoRoundLogic.Card> cards) {
			// Always makes four slots; slots beyond the given cards are shown disabled and get no
			// click handler, and the first slot starts selected.
			for (var i = 0; i < TotalCardsCount; i++) {
				var miniCard = Instantiate(miniCardViewPrefab);
				miniCard.transform.SetParent(gridForMiniCards.transform);
				miniCard.transform.localScale = Vector3.one;

				miniCards.Add(miniCard);
				if (i < cards.Count) {
					var card = cards[i];
					miniCard.MiniCardClicked += OnMiniCardClicked;
					miniCard.Card = card;
					miniCard.Init(i);
				} else {
					miniCard.DisableCard(i);
				}
				if (i == 0) {
					miniCard.Select();
				}
			}
		}

		private void OnMiniCardClicked(MiniCardView miniCard) {
			// A click while the win animation plays closes it first, and if the clicked card can
			// no longer be played the first playable mini card is chosen instead.
			if (bingoWinAnimation.IsPlaying) {
				TurnOffAnimation(bingoWinAnimation);
				if (!miniCard.Card.IsPlayable) {
					foreach (MiniCardView mCard in miniCards) {
						if (mCard != null && mCard.Card != null) {
							if (mCard.Card.IsPlayable) {
								miniCard = mCard;
								break;
							}
						} 
					}
				}
			}
			
			PlaySoundSwitchCard();
			// The switch sound plays even when the already shown card is clicked again; only the
			// redraw is skipped.
			if (miniCard.Card == card) {
				return;
			}
			foreach (MiniCardView localMiniCard in miniCards) {
				localMiniCard.Unselect();
			}
			miniCard.Select();
			ChangeCardView(miniCard.Card);
		}

		private const int TotalCardsCount = 4;

		[UsedImplicitly]
		private void Update() {
			// Fires once per win: isCardWin stays true until the shown card changes to one without
			// a positive win place.
			if (!isRoundOver && card != null && card.Win != null && !isCardWin && card.Win.Place > 0 && !bingoClicked) {
				isCardWin = true;
				TurnOnAnimation(bingoWinAnimation);
				PlaySoundBingoWin();
			}
		}

		private void OnBingoClicked() {
			// Set before the early returns, so even an ignored press stops the automatic win
			// animation until the next overlay ends.
			bingoClicked = true;
			if (AnimationInProgress) {
				return;
			}
			if (Round.IsRoundEnded) {
				return;
			}
			// The time is read from the pausable game clock before the button tween starts and is
			// passed with the card to SayBingo.
			var timeStamp = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
			const float duration = 0.4f;
			var sequence = DOTween.Sequence();
			sequence.Append(bingoButton.GetComponent<RectTransform>().DOScale(0.9f, duration/4));
			sequence.Append(bingoButton.GetComponent<RectTransform>().DOScale(1.1f, duration/2));
			sequence.Append(bingoButton.GetComponent<RectTransform>().DOScale(1, duration/4));
			sequence.Play();
			var place = Round.SayBingo(card, timeStamp);

			// SayBingo returns -1 or below for a bad call; any other value is the place and feeds
			// the place-based achievement.
			if (place > -1) {
				GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.BingoWinYplaceBingoXTimes, null, place, true);
				GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.BingoWinXBingosInIslandByAlias, ContextLogic.IslandConfiguration.Alias, 0, true);
				GameLogic.Instance.AchievementsController.ApplyAchievementProgress(1, AchievementKeys.WinXBingosInAllIslands, null, 0, true);
				PlaySoundBingoWin();
				TurnOnAnimation(bingoWinAnimation);
			} else {
				PlaySoundBadBingo();
				SetBadBingo();
			}

			// Boosters and the patterns button stay off until TurnOffAnimation re-enables them
			// when the overlay ends.
			boosterView.DisableView();
			patternsButton.interactable = false;
		}

		private void SetBadBingo() {
			BadBingoCall();
		}

		private void BadBingoCall() {
			// The count is raised before BadBingoLeft is read, so the check and the "Left" text
			// see the card after this bad call; a negative value shows the disqualified animation
			// instead.
			card.BadBingoCount++;
			if (card.BadBingoLeft < 0) {
				TurnOnAnimation(badBingoDisqualifiedAnimation);
			} else {
				badBingoLeftText.text = string.Empty + card.BadBingoLeft + " Left";
				TurnOnAnimation(badBingoAnimation);
			}
		}

		private void ManageMiniCardsAfterBadBingo() {
			// Only a disqualified card forces a move: the first mini card with no win and not
			// disqualified is clicked, which also ends the loop.
			if (card.BadBingoLeft < 0) {
				for (var i = 0; i < miniCards.Count; i++) {
					if (miniCards[i] != null && miniCards[i].Card != null && miniCards[i].Card.Win == null && miniCards[i].Card.BadBingoLeft > -1) {
						miniCards[i].OnClicked();
						break;
					}
				}
			}
			ManageMiniCards();
		}

		private void ManageCardsAfterBingo() {
			// After a win the same search moves the selection to the next card that has not won
			// and is not disqualified; if none is found the current card stays selected.
			if (card.Win != null) {
				for (var i = 0; i < miniCards.Count; i++) {
					if (miniCards[i] != null && miniCards[i].Card != null && miniCards[i].Card.Win == null && miniCards[i].Card.BadBingoLeft > -1) {
						miniCards[i].OnClicked();
						break;
					}
				}
			}
			ManageMiniCards();
		}
		private void TurnOnAnimation(AnimationPlayer obj) {
			BlockCard(true);
			AnimationInProgress = true;
			obj.gameObject.SetActive(true);
			obj.Play();
			// Subscribed on each play and removed in TurnOffAnimation, so every play ends with
			// exactly one TurnOffAnimation call for that player.
			obj.OnPlayEnd += TurnOffAnimation;
		}

		private void TurnOffAnimation(AnimationPlayer obj) {
			BlockCard(false);
			bingoClicked = false;
			AnimationInProgress = false;
			// Resetting the label time with Stop rewinds the player so the next Play starts from
			// the beginning.
			obj.LabelTime = 0;
			obj.Stop();
			obj.OnPlayEnd -= TurnOffAnimation;
			obj.gameObject.SetActive(false);
			// Chooses the follow-up by which player ended; a bad call and a disqualification share
			// the same follow-up.
			if (obj == badBingoAnimation || obj == badBingoDisqualifiedAnimation) {
				ManageMiniCardsAfterBadBingo();
			} else if (obj == bingoWinAnimation) {
				ManageCardsAfterBingo();
			} else if (obj == roundOverAnimation) {
				RoundOver();
			}
			boosterView.EnableView();
			patternsButton.interactable = true;
		}
	
		private void ClearUnused() {
			foreach (MiniCardView miniCard in miniCards) {
				Destroy(miniCard.gameObject);
			}
			miniCards.Clear();
		}

		private void OnPatternsButtonClicked() {
			// The tracked action and sound follow the state before the toggle: an open panel logs
			// "close", a closed one logs "open".
			if (patternPanel.activeSelf) {
				EventTrackingManager.UiInteraction("pattern", "close", string.Empty, gameObject, null, null, null);
				PlaySoundBingoPopupClose();
			} else {
				EventTrackingManager.UiInteraction("pattern", "open", string.Empty, gameObject, null, null, null);
				PlaySoundBingoPopupOpen();
			}
				
			patternPanel.SetActive(!patternPanel.activeSelf);
		}

		private void PlaySoundSwitchCard() {
			// Every sound helper resolves its key to a path through the sound manager, then plays
			// it as a one-shot effect with the same fixed options.
			const string soundPath = "Bingo.SwitchCard";
			var bingoSoundPath = SoundManger.Instance.GetPath(soundPath);
			AudioGlobalManager.Instance.Audio.TryPlayEffect(bingoSoundPath, false, true, 0f, false);
		}

		private void PlaySoundBadBingo() {
			const string soundPath = "Bingo.BadBingo";
			var bingoSoundPath = SoundManger.Instance.GetPath(soundPath);
			AudioGlobalManager.Instance.Audio.TryPlayEffect(bingoSoundPath, false, true, 0f, false);
		}

		private void PlaySoundBingoWin() {
			const string soundPath = "Bingo.BingoWin";
			var bingoSoundPath = SoundManger.Instance.GetPath(soundPath);
			AudioGlobalManager.Instance.Audio.TryPlayEffect(bingoSoundPath, false, true, 0f, false);
		}

		private void PlaySoundBingoPopupOpen() {
			const string soundPath = "BingoPopup.PopupOpen";
			var bingoSoundPath = SoundManger.Instance.GetPath(soundPath);
			AudioGlobalManager.Instance.Audio.TryPlayEffect(bingoSoundPath, false, true, 0f, false);
		}

		private void PlaySoundBingoPopupClose() {
			const string soundPath = "BingoPopup.PopupClosed";
			var bingoSoundPath = SoundManger.Instance.GetPath(soundPath);
			AudioGlobalManager.Instance.Audio.TryPlayEffect(bingoSoundPath, false, true, 0f, false);
		}

		private void PlaySoundRoundOver() {
			const string soundPath = "Bingo.RoundOver";
			var bingoSoundPath = SoundManger.Instance.GetPath(soundPath);
			AudioGlobalManager.Instance.Audio.TryPlayEffect(bingoSoundPath, false, true, 0f, false);
		}
	}
}
