/*
 * Lays out lobby island items in a vertical zigzag inside a scroll content rect and joins each
 * pair of neighbouring islands with a curved trail of dots. SetItems destroys the previous items
 * and clears the culler. It then swaps the background for the lobby type, sizes the content,
 * parents and tilts every item, places them alternately left and right, and bends ten dots per gap
 * along a quadratic Bezier curve. CreateDots must run after the items list is filled, because the
 * dot count comes from it. Saved scroll offsets are restored from PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Lobby
{
    public class IslandsScroller : MonoBehaviour
    {
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private FrustrumCuller culler;
        [SerializeField]
        private Image backGround;
        [SerializeField]
        private Sprite bingoLobbyBgSprite;
        [SerializeField]
        private Sprite slotLobbyBgSprite;

        /// <summary>
        /// Searches from the ScreensContainer's parent Canvas on every access, including inactive
        /// children, so the scroller is found even while hidden.
        /// </summary>
        public static IslandsScroller Instance
        {
            get
            {
                var lobbyCanvas = global::TalreBex.UI.Canvas.ScreensContainer.Instance.GetComponentInParent<Canvas>();
                return lobbyCanvas.GetComponentInChildren<IslandsScroller>(true);
            }
        }

        public void SetContentPosition()
        {
            var lastPosition = PlayerPrefs.GetFloat("IslandPos", 275);
            // A stored value of 275 (the default) maps to y 0; a saved 775 gives y -500.
            this.content.anchoredPosition = new Vector2 (content.anchoredPosition.x, -lastPosition + 275);
        }

        /// <summary>
        /// Returns false without moving the content when no slot offset has been saved, so the
        /// caller can choose a fallback.
        /// </summary>
        public bool SetSlotContentPosition()
        {
            if (PlayerPrefs.HasKey("SlotIslandPos"))
            {
                var lastPosition = PlayerPrefs.GetFloat("SlotIslandPos", 275);
                this.content.anchoredPosition = new Vector2 (content.anchoredPosition.x, -lastPosition + 275);
                return true;
            }
            else
            {
                return false;
            }
        }

        private readonly List<RectTransform> items = new List<RectTransform>();

        private ScrollRect scrollRect;
        private bool direction;

        [SerializeField]
        private float space = 400;
        [SerializeField]
        private int startYposition = 150;
        [SerializeField]
        private float rightDistortion = 0.5f;
        [SerializeField]
        private float leftDistortion = -0.5f;

        [SerializeField]
        private RectTransform redDotPrefab;
        [SerializeField]
        private Transform redDotContainer;

        private readonly List<RectTransform> redDots = new List<RectTransform>();

        private void ClearItems()
        {
            for (var i = 0; i < items.Count; i++)
            {
                DestroyObject(items[i].gameObject);
            }

            items.Clear();
            // Cleared together with items so the culler never keeps destroyed transforms.
            culler.culledObjects.Clear();
        }
        
        public void SetItems(List<RectTransform> rs, bool isSlotLobby)
        {
            direction = false;
            ClearItems();
            items.AddRange(rs);
            if (isSlotLobby) {
                backGround.sprite = slotLobbyBgSprite;
                backGround.type = Image.Type.Sliced;
            } else {
                backGround.sprite = bingoLobbyBgSprite;
                backGround.type = Image.Type.Tiled;
            }
            // One base height of 1000 plus one space per gap: 5 items with space 400 give 2600.
            content.sizeDelta = new Vector2(0, 1000 + space * (items.Count - 1));
            CreateDots();
            // Walking backwards while calling SetAsLastSibling leaves the first item as the last
            // sibling, so it draws on top.
            for (var i = items.Count - 1; i >= 0; i--)
            {
                items[i].SetParent(content, false);
                items[i].SetAsLastSibling();
                items[i].localScale = Vector3.one;
                items[i].localRotation = Quaternion.Euler(310f, 0, 0);
            }

            var current = 0f;
            for (var i = 0; i < items.Count; i++)
            {
                // Because direction is reset in SetItems, the first item sits at x -75 and then
                // sides alternate, while y steps by space from startYposition: 150, 550, 950.
                var side = direction ? 75 : -75;
                direction = !direction;
                var currentY = i == 0 ? startYposition : current + space;
                current = currentY;
                items[i].anchoredPosition = new Vector2(side, currentY);
            }

            for (var i = 0; i < items.Count - 1; i++)
            {
                ManageDotsBetweenRect(items[i].anchoredPosition, items[i + 1].anchoredPosition, i);
            }

            culler.culledObjects.AddRange(rs);
        }

        private void CreateDots()
        {
            for (var i = 0; i < redDots.Count; i++)
            {
                DestroyObject(redDots[i].gameObject);
            }

            redDots.Clear();
            for (var i = 0; i < items.Count - 1; i++)
            {
                for (var j = 0; j < 10; j++)
                {
                    // Ten dots per gap, which matches the j + i * 10 indexing in
                    // ManageDotsBetweenRect.
                    var newDot = Instantiate(redDotPrefab);

                    newDot.SetParent(redDotContainer, false);
                    newDot.localScale = Vector3.one;
                    redDots.Add(newDot);
                }
            }
        }

        private void ManageDotsBetweenRect(Vector2 first, Vector2 second, int i)
        {
            var distance = (first - second).magnitude;
            // The control point is pushed sideways by the gap length times a distortion. For
            // (-75,150) to (75,550), the distance is about 427.2 and leftDistortion -0.5 gives
            // -213.6, so the control point is (-213.6, 350).
            var distortionX = second.x > first.x ? distance * leftDistortion : distance * rightDistortion;
            var intermediatePoint = new Vector2(distortionX + (second.x + first.x) / 2, (second.y + first.y) / 2);

            for (var j = 0; j < 10; j++)
            {
                var current = redDots[j + i * 10];
                // t runs from 0 to 0.9, so no dot lands on the far island; the next gap's first
                // dot, at t 0, sits on it instead.
                var newPos = Bezie(j / 10f, first, intermediatePoint, second);
                current.localPosition = newPos;
            }
        }

        private static Vector2 Bezie(float t, Vector2 p0, Vector2 p1, Vector2 p2)
        {
            // Quadratic Bezier: at t 0 it returns p0 and at t 1 it returns p2, pulled toward p1 in
            // between.
            return (1 - t) * (1 - t) * p0 + 2 * t * (1 - t) * p1 + t * t * p2;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
        
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ScrollToBegin() {
            content.anchoredPosition = new Vector2 (content.anchoredPosition.x, 0);
        }
    }
}
