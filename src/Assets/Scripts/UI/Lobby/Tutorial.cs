/*
 * Dims the lobby around a center hole with four click-to-dismiss panels and bobs an arrow, shown
 * only while the player's tutorial step is 0. Awake wires each background panel's click to Hide
 * and caches the arrow's rest position. Update runs every frame, in the editor too, resizing the
 * four panels around the center rect and keeping this object after a "settingspanel" sibling.
 * Clicking the tutorial target hides it and opens the room of the last island view in the scroll
 * list.
 */
using DG.Tweening;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;

namespace Assets.Scripts.UI.Lobby
{
    [ExecuteInEditMode]
    public class Tutorial : MonoBehaviour
    {
        [SerializeField] private TutorialBackground top;
        [SerializeField] private TutorialBackground bottom;
        [SerializeField] private TutorialBackground left;
        [SerializeField] private TutorialBackground right;

        [SerializeField] private RectTransform center;
        [SerializeField] private RectTransform canvasRect;
        [SerializeField] private ScrollRect islandScrollRect;

        [SerializeField] private RectTransform rt;

        [Header("Arrow Animation")]
        [SerializeField] private RectTransform arrow;
        [SerializeField] private float arrowAnimationYPos = 15f;
        [SerializeField] private float arrowAnimationSpeed = .3f;
        [SerializeField] private float arrowAnimationPause = .5f;

        private Vector2 arrowStartPosition;
        private RectTransform parentRect;
        private Sequence seq;

        private void Awake()
        {
            top.onClickAction = OnPointerClickHide;
            bottom.onClickAction = OnPointerClickHide;
            left.onClickAction = OnPointerClickHide;
            right.onClickAction = OnPointerClickHide;

            arrowStartPosition = arrow.anchoredPosition;
            parentRect = transform.parent.gameObject.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Returns an already completed task, so callers awaiting it continue at once.
        /// </summary>
        public Task<BoolClass> Hide()
        {
            gameObject.SetActive(false);

            if (seq != null)
            {
                // Kill(true) completes the sequence before killing it; the arrow is then put back
                // at its cached rest position.
                seq.Kill(true);
                seq = null;
                arrow.anchoredPosition = arrowStartPosition;
            }

            return Task.FromResult((BoolClass)true);
        }

        private void OrderLayer()
        {
            for (int i = 0; i < rt.parent.childCount; i++)
            {
                // Name match ignores case; if this object sits before the settings panel, moving
                // it to that index puts it just after, so it draws above.
                if (rt.parent.GetChild(i).gameObject.name.ToLower() == "settingspanel" && rt.GetSiblingIndex() < i)
                {
                    rt.SetSiblingIndex(i);
                    break;
                }
            }
        }

        public Task<BoolClass> Run()
        {
            var tutorialStep = GameLogic.Instance.PlayerStorage.TutorialStep;

            // Any other step returns true without showing anything.
            if (tutorialStep == 0)
            {
                OrderLayer();
                gameObject.SetActive(true);
                runArrowAnimation();
            }

            var catalog = ProductCatalog.LoadDefaultCatalog();
            foreach (var item in catalog.allProducts)
            {
                Debug.LogError("product: " + item.ToString());
            }

            return Task.FromResult((BoolClass)true);
        }

        private void runArrowAnimation()
        {
            if (seq != null)
            {
                seq.Kill(true);
                seq = null;
                arrow.anchoredPosition = arrowStartPosition;
            }

            // Example: rest y 0 and offset 15 dip to -15; with speed 0.3 each dip takes 0.15 s
            // down and 0.3 s back, so one loop lasts 0.9 + 0.5 pause = 1.4 s.
            var yOriginal = arrow.anchoredPosition.y;
            var yFinal = yOriginal - arrowAnimationYPos;

            seq = DOTween.Sequence();
            seq.Append(arrow.DOAnchorPosY(yFinal, arrowAnimationSpeed * 0.5f).SetEase(Ease.InBack));
            seq.Append(arrow.DOAnchorPosY(yOriginal, arrowAnimationSpeed));
            seq.Append(arrow.DOAnchorPosY(yFinal, arrowAnimationSpeed * 0.5f).SetEase(Ease.InBack));
            seq.Append(arrow.DOAnchorPosY(yOriginal, arrowAnimationSpeed));
            seq.AppendInterval(arrowAnimationPause);
            // A loop count of -1 repeats forever until Hide or the next run kills it.
            seq.SetLoops(-1, LoopType.Restart);

            seq.Play();
        }

        protected void Update()
        {
            OrderLayer();

            float height = parentRect.rect.height;
            float width = parentRect.rect.width;

            // Top height is half the scaled parent height minus the center's top edge: height
            // 1000, center y 100, center height 200 gives 500 - 100 - 100 = 300.
            top.Rect.sizeDelta = new Vector2(0, (height * parentRect.localScale.y) * 0.5f - center.localPosition.y - center.rect.height * center.localScale.y * 0.5f);
            // Bottom takes what remains: 1000 - (300 + 200) = 500.
            bottom.Rect.sizeDelta = new Vector2(0, height * parentRect.localScale.y - (top.Rect.rect.height + center.rect.height));

            left.Rect.localPosition = new Vector2(left.Rect.localPosition.x, center.localPosition.y);
            // Left width reaches the center's left edge: width 800, center x 0, center width 200
            // gives 400 - 100 = 300, and right gets 800 - 500 = 300.
            left.Rect.sizeDelta = new Vector2(width * 0.5f + center.localPosition.x - center.rect.width * 0.5f, center.rect.height);
            right.Rect.localPosition = new Vector2(right.Rect.localPosition.x, center.localPosition.y);
            right.Rect.sizeDelta = new Vector2(width - (left.Rect.rect.width + center.rect.width), center.rect.height);
        }

        private void OnPointerClickHide()
        {
            Hide();
        }

        public void OnPointerClick(BaseEventData data)
        {
            // The last BingoRoomView found among the scroll rect's children picks the room to
            // open.
            var allIslands = islandScrollRect.gameObject.GetComponentsInChildren<BingoRoomView>();
            var lastIslandData = allIslands[allIslands.Length - 1].BingoRoomData;
            Hide();
            GameLogic.Instance.GoToRoom(lastIslandData.Alias)
                .UCatchError("GoToRoom:" + lastIslandData.Alias);
        }
    }
}
