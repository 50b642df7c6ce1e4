/*
 * Announces a jackpot win by sliding in a panel with the amount, a winner name and an avatar,
 * holding it, then sliding it out and hiding it. A JackpotWasWon event or a direct ShowWinner call
 * starts the display, and calls made while one is playing are dropped. Half the time the name is a
 * random guest label. Otherwise it is the jackpot controller's winner, with that winner's avatar.
 */
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using Slotmachine;
using Slotmachine.Loby;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI.Utils;
using Assets.Scripts.UI.Sound;

namespace Assets.Scripts.Game.Slot
{
    public class JackpotNotificationWidget : MonoBehaviour
    {
        [SerializeField] private Image avatarImage;
        [SerializeField] private Text nameText;
        [SerializeField] private Text winText;
        [SerializeField] private Sprite defaultAvatar;
        [SerializeField] private RectTransform Panel;

        /// <summary>
        /// Static, so every widget shares one loader cache.
        /// </summary>
        private static readonly ImageLoaderCacher ImageLoaderCacher = new ImageLoaderCacher();

        private Sequence showWinnerSequence;
        private EventDrivenComponent eventDrivenComponent;

        public JackpotController<JackpotWinner> JackpotController
        {
            get { return GameLogic.Instance.SlotmachineController.JackpotController; }
        }

        private void OnEnable()
        {
            // Created for this object each time it is enabled and destroyed in OnDisable, so a
            // fresh one replaces it on every enable.
            eventDrivenComponent = new EventDrivenComponent();
            eventDrivenComponent.Initialize(this);
        }

        private void OnDisable()
        {
            if (eventDrivenComponent != null)
            {
                eventDrivenComponent.Destroy();
                eventDrivenComponent = null;
            }
        }

        [EventListener("JackpotWasWon")]
        private void JackpotWasWon(int winAmount)
        {
            ShowWinner(winAmount);
        }

        public void ShowWinner(int winAmount)
        {
            if (showWinnerSequence != null && showWinnerSequence.IsPlaying())
            {
                return;
            }

            var pathSound = "Slot.JackpotWinOther";
            var nameSound = SoundManger.Instance.GetPath(pathSound);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(nameSound, false);

            Panel.gameObject.SetActive(true);
            // Starts from x = 0, the same position the sequence returns to before hiding the
            // panel.
            Panel.anchoredPosition = new Vector2(0, Panel.anchoredPosition.y);
            winText.text = string.Format("{0}\nJACKPOT", TextFormatUtils.FormatNumber(winAmount, false, 1000000, 1000));
            // The default avatar is set first, so a guest name, or a winner without a usable
            // avatar, never shows an earlier winner's picture.
            SetDefaultAvatar();
            // The int overload of Range excludes the max, so this picks 0 or 1 with equal chance.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                SetName(RandomGuestName());
            }
            else
            {
                var jackpotController = GameLogic.Instance.SlotmachineController.JackpotController;
                var jackpotWinner = jackpotController.GetJackpotWinner();
                if (jackpotWinner == null)
                {
                    SetName(RandomGuestName());
                }
                else
                {
                    SetName(jackpotWinner.Name);
                    SetAvatar(jackpotWinner.Avatar);
                }
            }


            showWinnerSequence = DOTween.Sequence();
            // Slides in to x = -207 over 1 second, holds 2 seconds, slides back over 1 second,
            // then hides: 4 seconds in all.
            showWinnerSequence.Append(Panel.DOAnchorPosX(-207f, 1f));
            showWinnerSequence.AppendInterval(2f);
            showWinnerSequence.Append(Panel.DOAnchorPosX(0, 1f));
            showWinnerSequence.AppendCallback(() =>
            {
                Panel.gameObject.SetActive(false);
            });
        }

        private void SetAvatar(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                SetDefaultAvatar();
            }
            else
            {
                // Applies the loaded sprite in the OkVoid callback; a null sprite falls back to
                // the default avatar.
                ImageLoaderCacher.Load(url).OkVoid(sprite =>
                {
                    if (sprite != null)
                    {
                        avatarImage.sprite = sprite;
                    }
                    else
                    {
                        SetDefaultAvatar();
                    }
                });
            }
        }

        private void SetDefaultAvatar()
        {
            avatarImage.sprite = defaultAvatar;
        }

        private string RandomGuestName()
        {
            // The number lies in 1..199999 because the int Range excludes 200000.
            var guestName = string.Format("Guest#{0}", UnityEngine.Random.Range(1, 200000));
            return guestName;
        }

        private void SetName(string name)
        {
            // Names longer than 16 characters are cut to their first 15, and the result is
            // upper-cased above JUST WON.
            if (name.Length > 16)
            {
                name = name.Substring(0, 15);
            }
            nameText.text = string.Format("{0}\nJUST WON", name.ToUpper());
        }
    }
}
