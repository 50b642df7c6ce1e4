/*
 * Shows the player's level number, experience progress bar and an active experience-boost badge in
 * the lobby, and animates a pop-up bubble in and out. Init subscribes to the player storage's
 * experience and level events, and OnDestroy removes them, so the view redraws by itself after
 * Init. SetManualy pushes the current values without waiting for an event. The tooltip methods
 * disable both buttons until each 0.2-second scale tween ends, so a click can't start a competing
 * tween.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.Events;
using Assets.Scripts.UI.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Lobby
{
    /// <summary>
    /// Reads all data through GameLogic.Instance.PlayerStorage on each access rather than caching
    /// it.
    /// </summary>
    public class LevelView : MonoBehaviour
    {
        [SerializeField] private Slider levelSlider;
        [SerializeField] private ImageText2 levelText;
        [SerializeField] private ImageText2 levelProgressText;

        [SerializeField] private Image bubbleFlach;
        [SerializeField] private Button levelProgressBarButton;
        [SerializeField] private Button bubbleFlachButton;

        [SerializeField] private Image doubleXP;
        [SerializeField] private Image trippleXP;

        private PlayerStorage player { get { return GameLogic.Instance.PlayerStorage; } }

        public void Init()
        {
            // Removing before adding keeps handlers from stacking when Init runs more than once,
            // since removing a handler that isn't attached does nothing.
            player.ExperianceChanged -= OnExperianceChanged;
            player.LevelChanged -= OnLevelChanged;
            player.ExperianceChanged += OnExperianceChanged;
            player.LevelChanged += OnLevelChanged;

            // A multiplier of 2 shows only the double badge, 3 only the triple badge, and any
            // other value hides both.
            switch (GameLogic.Instance.PromotionsController.GetPromoIncreasedXPMultiplier())
            {
                case 2:
                    doubleXP.gameObject.SetActive(true);
                    trippleXP.gameObject.SetActive(false);
                    break;

                case 3:
                    doubleXP.gameObject.SetActive(false);
                    trippleXP.gameObject.SetActive(true);
                    break;

                default:
                    doubleXP.gameObject.SetActive(false);
                    trippleXP.gameObject.SetActive(false);
                    break;
            }
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Instance is checked first because the player getter dereferences it.
            if (GameLogic.Instance != null && player != null)
            {
                player.ExperianceChanged -= OnExperianceChanged;
                player.LevelChanged -= OnLevelChanged;
            }
        }

        public void SetManualy()
        {
            // The event argument is ignored by both handlers, which read the player directly.
            OnLevelChanged(player.Level);
            OnExperianceChanged(player.Experience);
        }

        private void OnExperianceChanged(object obj)
        {
            float valueForNextLvl = player.Experience - player.ExperienceFrom;
            float lenghtOfLvl = player.ExperienceTo - player.ExperienceFrom;
            // This term is ExperienceFrom minus itself, zero, so the divisor is the level's
            // length.
            float startPos = player.ExperienceFrom - player.ExperienceFrom;

            // Progress inside the current level: with From 100, To 300 and Experience 150, the
            // value is 50 / 200 = 0.25.
            levelSlider.value = valueForNextLvl / (lenghtOfLvl - startPos);

            var currentXP = TextFormatUtils.FormatNumber(player.Experience - player.ExperienceFrom);

            // Once experience passes ExperienceTo, the fixed label "999K" replaces the level's
            // span.
            var nextLvLXp = player.ExperienceTo >= player.Experience
                                ? TextFormatUtils.FormatNumber(player.ExperienceTo - player.ExperienceFrom)
                                : "999K";

            if (levelProgressText == null)
                return;

            if (levelProgressText)
                levelProgressText.SetText(string.Format("{0}/{1}", currentXP, nextLvLXp) + " XP");
        }

        private void OnLevelChanged(object obj)
        {
            if (levelText == null)
                return;

            if (player.Level > 0) {
                levelText.SetText(player.Level.ToString());
            }

            // Levels of three or more digits, such as 100, shrink the text to 70% to fit.
            if (player.Level.ToString().Length > 2) {
                levelText.ScaleFactor = 0.7f;
            }
        }

        public void ShowTooltip()
        {
            levelProgressBarButton.interactable = false;
            bubbleFlachButton.interactable = false;

            // Starting from zero scale makes the bubble grow in from nothing once activated.
            bubbleFlach.rectTransform.localScale = Vector3.zero;
            bubbleFlach.gameObject.SetActive(true);
            bubbleFlach.rectTransform.DOScale(Vector3.one, 0.2f).OnComplete(() =>
                {
                    levelProgressBarButton.interactable = true;
                    bubbleFlachButton.interactable = true;
                }
            );
        }

        public void HideTooltip()
        {
            levelProgressBarButton.interactable = false;
            bubbleFlachButton.interactable = false;

            bubbleFlach.rectTransform.localScale = Vector3.one;
            bubbleFlach.rectTransform.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
                {
                    levelProgressBarButton.interactable = true;
                    bubbleFlachButton.interactable = true;
                    // The bubble is deactivated only after shrinking, so activeSelf stays true for
                    // the whole hide tween.
                    bubbleFlach.gameObject.SetActive(false);
                }
            );
        }

        public void ShowOrHide()
        {
            // Uses the bubble's own active flag as the shown/hidden state.
            if (!bubbleFlach.gameObject.activeSelf)
                ShowTooltip();
            else
                HideTooltip();
        }

        public void HideIfActive()
        {
            if (bubbleFlach.gameObject.activeSelf)
                HideTooltip();
        }
    }
}
