/*
 * Drives a button that slides in and out and sends the player to the slot or bingo lobby, chosen
 * by the slotLobby flag. Awake wires the click to hide the button and start the lobby change.
 * While the button is enabled, a looping sequence replays the attached animation once per cycle.
 * AnimateAppear slides the button in from its hidden x. AnimateHide slides it back out,
 * deactivates it and restores its position. The button takes no input during either slide.
 */
using DG.Tweening;
using TalreBex.UI;
using UnityEngine;
using UnityEngine.UI;
using UnitySWF.SWF;

namespace Assets.Scripts.Game.Slot
{
    public class GoToLobbyButton : MonoBehaviour
    {
        [SerializeField] private bool slotLobby;
        [SerializeField] private RectTransform thisRt;
        [SerializeField] private MeshRendererToCanvasRenderer meshToCanvas;
        [SerializeField] private AnimationPlayer animationPlayer;

        private Button button;
        private Sequence seq;

        /// <summary>
        /// Anchored x positions for each lobby: the slot button hides at +140 and the bingo button
        /// hides at -140.
        /// </summary>
        private readonly float slotShowX = -8;
        private readonly float slotHideX = 140;

        private readonly float bingoShowX = 8;
        private readonly float bingoHideX = -140;

        public void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() => {
                if (slotLobby) {
                    AnimateHide();
                    LobbyChangeAnimation.Instance.GoToSlotLobbyAnimate();
                } else {
                    AnimateHide();
                    LobbyChangeAnimation.Instance.GoToBingoLobbyAnimate();
                }
            });
            animationPlayer.IsLooped = false;
        }

        public void OnEnable()
        {
            // Each cycle rewinds and plays the animation, then waits its LabelTime plus 5 seconds.
            // It repeats without end until OnDisable kills it.
            seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                animationPlayer.Rewind(false);
                animationPlayer.Play();
            });
            seq.AppendInterval(animationPlayer.LabelTime);
            seq.AppendInterval(5f);
            seq.SetLoops(-1);
        }

        public void OnDisable()
        {
            if (seq != null)
            {
                seq.Kill();
                seq = null;
            }
        }

        public void AnimateAppear()
        {
            button.interactable = false;
            gameObject.SetActive(true);
            var hideX = slotLobby ? slotHideX : bingoHideX;
            var showX = slotLobby ? slotShowX : bingoShowX;
            var pos = thisRt.anchoredPosition;
            pos.x = hideX;
            thisRt.anchoredPosition = pos;
            var seq = DOTween.Sequence();
            seq.AppendInterval(1);
            seq.Append(thisRt.DOAnchorPosX(showX, 0.5f)).OnComplete(() => {
                button.interactable = true;
            });
        }

        private void AnimateHide()
        {
            var hideX = slotLobby ? slotHideX : bingoHideX;
            var cachPos = thisRt.anchoredPosition;
            button.interactable = false;

            thisRt.DOAnchorPosX(hideX, 0.5f).OnComplete(() => {
                thisRt.anchoredPosition = cachPos;
                gameObject.SetActive(false);
            });
        }
    }
}
