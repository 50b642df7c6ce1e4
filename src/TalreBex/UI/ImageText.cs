/*
 * Shows a string as a horizontal row of sprites, one child Image per character, with each sprite
 * looked up in a symbol map asset. Awake applies the scale and pushes the serialized text through
 * SetText, which resizes the pool of child Images through Init and then assigns sprites in order.
 * Init rebuilds its list from the existing child Images on every call, so the hierarchy holds the
 * state between calls. currentText lets SetText skip all work when the string has not changed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(HorizontalLayoutGroup), typeof(ContentSizeFitter))]
    public class ImageText : MonoBehaviour
    {
        [SerializeField] private SymbolMapAsset symbolMapAsset;

        [SerializeField] private string text;

        private string currentText;

        /// <summary>
        /// Per-type component lookup for this object. GetComponent runs once per type, and its
        /// result is stored even when it is null.
        /// </summary>
        private readonly Dictionary<Type, Component> cache = new Dictionary<Type, Component>();
        private readonly List<Image> images = new List<Image>();

        [SerializeField] private float scale = 1.0f;

        /// <summary>
        /// Returns the cached component of type T, querying this GameObject only on the first
        /// request for that type.
        /// </summary>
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
            // Renders the serialized text on wake. Because of ExecuteInEditMode this also runs in
            // the editor.
            SetText(text);
        }

        private void Init(int needCount)
        {
            // The list is refilled from the children found now, so Images added or removed by hand
            // are picked up. GetComponentsInChildren also returns an Image on this object itself,
            // if there is one.
            images.Clear();
            var oldImages = GetComponentsInChildren<Image>();
            foreach (var oldImage in oldImages)
            {
                images.Add(oldImage);
            }
            var hlg = Get<HorizontalLayoutGroup>();
            hlg.childForceExpandHeight = false;
            hlg.childForceExpandWidth = false;
            hlg.childAlignment = TextAnchor.MiddleLeft;
            var csf = Get<ContentSizeFitter>();
            csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            var imageTextRect = Get<RectTransform>();
            imageTextRect.localScale = new Vector3(scale, scale, 1.0f);
            // Equal counts need no change. Otherwise the surplus is trimmed from the end, or new
            // Images are appended. For example, 5 existing and needCount 3 destroys indices 4 and
            // 3.
            if (images.Count == needCount)
            {
                return;
            }
            if (images.Count > needCount)
            {
                for (int i = images.Count - 1; i >= needCount; --i)
                {
                    var doomed = images[i].gameObject;
                    // The object is detached first so layout stops counting it at once, since
                    // Destroy only takes effect at the end of the frame. Outside play mode,
                    // DestroyImmediate is used instead.
                    doomed.transform.SetParent(null, false);
                    if (Application.isPlaying)
                    {
                        Destroy(doomed);
                    }
                    else
                    {
                        DestroyImmediate(doomed);
                    }
                    images.RemoveAt(i);
                }
                return;
            }
            for (int i = images.Count; i < needCount; ++i)
            {
                // New children are named Image1, Image2 and so on from their 1-based index, and
                // stretched to fill their slot with zero offsets.
                var go = new GameObject
                {
                    name = "Image" + (i + 1)
                };
                var image = go.AddComponent<Image>();
                go.transform.SetParent(transform, false);
                images.Add(image);
                image.preserveAspect = true;
                var imageRect = image.GetComponent<RectTransform>();
                imageRect.anchoredPosition = Vector2.zero;
                imageRect.offsetMax = Vector2.zero;
                imageRect.offsetMin = Vector2.zero;
                imageRect.anchorMin = Vector2.zero;
                imageRect.anchorMax = Vector2.one;
            }
        }



        public void SetText(string newText)
        {
            if (newText == null)
            {
                newText = string.Empty;
            }
            text = newText;
            // Unchanged text returns early. currentText is set only after every sprite was
            // assigned, so a run that failed is redone on the next call with the same text.
            if (currentText == newText)
            {
                return;
            }
            Init(newText.Length);
            // Reached only if Init did not leave one Image per character.
            if (newText.Length > images.Count)
            {
                LLogger.Current.ErrorFormat("[ImageText] wrong length {0}", images.Count);
                return;
            }
            for (int i = 0; i < images.Count; ++i)
            {
                var symbol = newText[i];
                // Linear search of the map for each character; the first entry whose Symbol
                // matches wins.
                var bindingIndex = symbolMapAsset.Symbols.FindIndex(el => el.Symbol == symbol);
                if (bindingIndex <= -1)
                {
                    LLogger.Current.Error("[ImageText] wrong symbol " + newText[i]);
                    // An unmapped character stops the loop. Later Images keep their previous
                    // sprites, and currentText stays unchanged.
                    return;
                }
                images[i].sprite = symbolMapAsset.Symbols[bindingIndex].Sprite;
            }
            currentText = newText;
        }
    }
}
