/*
 * Renders a string as a row of sprites from a symbol map, like a bitmap font, with per-glyph
 * offsets, pair kerning and a blank width for characters without a sprite. Each character gets a
 * SymbolUIElement: a child row whose LayoutElement size the HorizontalLayoutGroup uses, and a
 * grandchild Image holding the sprite. SetText resizes that pool through Init, then gives each
 * element its character and the following one so pair offsets apply. ScaleFactor and TweenDigits
 * both route through SetText, and currentText lets repeated calls with the same string return
 * early.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI
{
    [AddComponentMenu("TalreBex/ImageText2")]
    [ExecuteInEditMode]
    [RequireComponent(typeof(HorizontalLayoutGroup), typeof(ContentSizeFitter))]
    public class ImageText2 : MonoBehaviour
    {
        [SerializeField] private SymbolMapAsset symbolMapAsset;
        /// <summary>
        /// Used as the layout spacing only when ignorePreferedSpaceOffset is set; otherwise the
        /// map's PreferedSpaceOffset applies.
        /// </summary>
        [SerializeField] private float spaceOffset;
        [SerializeField] private bool ignorePreferedSpaceOffset;
        [SerializeField] private string text;

        private string currentText;

        private readonly Dictionary<Type, Component> cache = new Dictionary<Type, Component>();
        private readonly List<SymbolUIElement> symbolUIElements = new List<SymbolUIElement>();

        [SerializeField] private float scale = 1.0f;

        public T Get<T>() where T : Component
        {
            var type = typeof(T);
            Component comp;
            if (!cache.TryGetValue(type, out comp))
            {
                comp = GetComponent<T>();
                cache.Add(type, comp);
            }
            return comp as T;
        }

        [UsedImplicitly]
        private void Awake()
        {
            var imageTextRect = Get<RectTransform>();
            imageTextRect.localScale = new Vector3(scale, scale, 1.0f);
            SetText(text);
        }

        private void Init(int needCount)
        {
            symbolUIElements.Clear();
            // Existing Images are wrapped again on every call. The parent of each found Image is
            // taken as its row, and that row's LayoutElement is paired with it.
            var oldImages = GetComponentsInChildren<Image>();
            foreach (var oldImage in oldImages)
            {
                oldImage.raycastTarget = false;
                var root = oldImage.gameObject.transform.parent.gameObject;
                var symbolUIElement = SymbolUIElement.From(oldImage, root.GetComponent<LayoutElement>());
                symbolUIElements.Add(symbolUIElement);
            }
            var hlg = Get<HorizontalLayoutGroup>();
            hlg.childForceExpandHeight = false;
            hlg.childForceExpandWidth = false;
            hlg.childAlignment = TextAnchor.MiddleLeft;
            // Spacing is spaceOffset when the override flag is set, otherwise the map's
            // PreferedSpaceOffset, or 0 when there is no map.
            hlg.spacing = ignorePreferedSpaceOffset ? spaceOffset : (symbolMapAsset == null ? 0 : symbolMapAsset.PreferedSpaceOffset);
            var csf = Get<ContentSizeFitter>();
            csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            var imageTextRect = Get<RectTransform>();
            imageTextRect.localScale = new Vector3(scale, scale, 1.0f);
            if (symbolUIElements.Count == needCount)
            {
                return;
            }
            if (symbolUIElements.Count > needCount)
            {
                // Surplus elements are destroyed from the end, so the first needCount rows keep
                // their order and objects.
                for (int i = symbolUIElements.Count - 1; i >= needCount; --i)
                {
                    symbolUIElements[i].DestroyMe();
                    symbolUIElements.RemoveAt(i);
                }
                return;
            }
            for (int i = symbolUIElements.Count; i < needCount; ++i)
            {
                symbolUIElements.Add(new SymbolUIElement(i, transform));
            }
        }

        /// <summary>
        /// Tweens an integer from the value parsed out of the current text to the target over the
        /// given seconds, rewriting the text at each step. For example, text "10" and to 13 passes
        /// through 11 and 12. int.Parse throws unless the text holds a plain integer when the tween
        /// reads its start value.
        /// </summary>
        public Tween TweenDigits(int to, float time)
        {
            return DOTween.To(() => int.Parse(text), (x) => SetText(x.ToString()), to, time);
        }

        /// <summary>
        /// Setting the scale applies it to the RectTransform at once, then re-runs SetText with the
        /// stored text.
        /// </summary>
        public float ScaleFactor
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                var imageTextRect = Get<RectTransform>();
                imageTextRect.localScale = new Vector3(scale, scale, 1.0f);
                SetText(text);
            }
        }

        public void SetText(string newText)
        {
            if (newText == null)
            {
                newText = string.Empty;
            }
            text = newText;
            // Returns early when the text is unchanged. currentText is written only at the end,
            // after every element was set.
            if (currentText == newText)
            {
                return;
            }
            Init(newText.Length);
            if (newText.Length > symbolUIElements.Count)
            {
                LLogger.Current.ErrorFormat("[ImageText] wrong length {0}", symbolUIElements.Count);
                return;
            }
            for (int i = 0; i < symbolUIElements.Count; ++i)
            {
                // Each element gets its character and the next one for pair offsets. The last
                // character gets '\0' as its neighbour, so only a pair entry with SymbolB '\0' can
                // match it.
                symbolUIElements[i].SetSymbol(symbolMapAsset, newText[i], i + 1 < newText.Length ? newText[i + 1] : '\0');
            }
            // An unknown character is logged inside SetSymbol and laid out as blank space, so the
            // loop always reaches this line once lengths match.
            currentText = newText;
        }

        /// <summary>
        /// Pairs one character's row LayoutElement with the Image under it. The parent layout group
        /// positions the row by its preferred size, not by the Image's own size.
        /// </summary>
        private class SymbolUIElement
        {
            public Image Image;
            public LayoutElement LayoutElement;
            /// <summary>
            /// Builds a row named Symbol{index+1} holding a LayoutElement under the parent, plus an
            /// Image child whose ContentSizeFitter sizes it to its sprite's preferred size.
            /// </summary>
            public SymbolUIElement(int index, Transform parentTransform)
            {
                var row = new GameObject
                {
                    name = "Symbol" + (index + 1)
                };
                row.transform.SetParent(parentTransform, false);
                var layoutElement = row.AddComponent<LayoutElement>();
                var go = new GameObject
                {
                    name = "Image"
                };
                go.transform.SetParent(row.transform, false);
                var image = go.AddComponent<Image>();
                image.preserveAspect = true;
                image.raycastTarget = false;
                var csf = go.AddComponent<ContentSizeFitter>();
                csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                var imageRect = image.GetComponent<RectTransform>();
                imageRect.anchoredPosition = Vector2.zero;
                imageRect.offsetMax = Vector2.zero;
                imageRect.offsetMin = Vector2.zero;
                imageRect.anchorMin = Vector2.zero;
                imageRect.anchorMax = Vector2.one;
                Image = image;
                LayoutElement = layoutElement;
            }

            /// <summary>
            /// Used only by From, to wrap Images that already exist in the hierarchy.
            /// </summary>
            private SymbolUIElement()
            {
            }

            public void DestroyMe()
            {
                // Destroys the whole row, which takes the Image with it, after detaching it so
                // layout stops counting it at once. Both fields are nulled afterwards.
                var row = Image.transform.parent.gameObject;
                row.transform.SetParent(null, false);
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(row);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(row);
                }
                Image = null;
                LayoutElement = null;
            }

            public static SymbolUIElement From(Image image, LayoutElement layoutElement)
            {
                return new SymbolUIElement
                {
                    Image = image,
                    LayoutElement = layoutElement
                };
            }

            /// <summary>
            /// Returns the index of the SymbolPairsOffset entry for this exact ordered pair, or -1
            /// when there is no map, no pair list or no match. For 'A' followed by 'V', only an
            /// entry with SymbolA 'A' and SymbolB 'V' matches.
            /// </summary>
            private int GetSymbolPairsOffsetXIndex(SymbolMapAsset map, char symbol, char nextSymbol)
            {
                if (map == null)
                {
                    return -1;
                }
                if (map.SymbolPairsOffset == null)
                {
                    return -1;
                }
                return map.SymbolPairsOffset.FindIndex(el => el.SymbolA == symbol && el.SymbolB == nextSymbol);
            }

            public void SetSymbol(SymbolMapAsset map, char symbol, char nextSymbol)
            {
                var bindingIndex = map.Symbols.FindIndex(el => el.Symbol == symbol);
                int offsetIndex = GetSymbolPairsOffsetXIndex(map, symbol, nextSymbol);
                if (bindingIndex > -1)
                {
                    var binding = map.Symbols[bindingIndex];
                    // A mapped character with no sprite acts as a space: no image, zero height,
                    // and the map's WhiteSpaceWidth as its width.
                    if (binding.Sprite == null)
                    {
                        Image.sprite = null;
                        LayoutElement.ignoreLayout = false;
                        LayoutElement.preferredHeight = 0;
                        LayoutElement.preferredWidth = map.WhiteSpaceWidth;
                    }
                    else
                    {
                        // Row width is the sprite's preferred width plus the glyph's OffsetX plus
                        // any pair offset to the next character. For example, preferred width 20,
                        // OffsetX 2 and pair OffsetX -3 give 19.
                        float offsetX = 0;
                        if (offsetIndex > -1)
                        {
                            var pairOffset = map.SymbolPairsOffset[offsetIndex];
                            offsetX += pairOffset.OffsetX;
                        }
                        // The sprite is assigned before Image.preferredWidth and preferredHeight
                        // are read, since those values come from the current sprite.
                        Image.sprite = binding.Sprite;
                        LayoutElement.ignoreLayout = false;
                        LayoutElement.preferredHeight = Image.preferredHeight + binding.OffsetY;
                        LayoutElement.preferredWidth = Image.preferredWidth + binding.OffsetX + offsetX;
                    }
                }
                else
                {
                    // Unknown characters are laid out like a space and logged, so the rest of the
                    // string still renders.
                    Image.sprite = null;
                    LayoutElement.ignoreLayout = false;
                    LayoutElement.preferredHeight = 0;
                    LayoutElement.preferredWidth = map.WhiteSpaceWidth;
                    LLogger.Current.Error("[ImageText] wrong symbol " + symbol);
                }
            }
        }
    }
}
