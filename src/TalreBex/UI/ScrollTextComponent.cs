/*
 * Builds a scrollable, unwrapped text view from code and returns its controller component. The
 * static factory creates three levels: a root holding a ScrollRect, a "mask" child clipped by
 * RectMask2D and inset by the padding, and a "text" grandchild whose Text is sized to its content
 * by a ContentSizeFitter and serves as the scroll content. The factory then adds
 * ScrollTextComponent to the root and passes it the three references through Init. After that,
 * SetText changes the string and font settings on the stored Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI
{
    public class ScrollTextComponent : MonoBehaviour
    {
        /// <summary>
        /// These are set only through Init, which only InstatiateScrollTextComponent calls, so
        /// SetText needs an instance made by that factory.
        /// </summary>
        private RectTransform rootRect;
        private RectTransform maskRect;
        private Text text;

        private void Init(RectTransform rootRect, RectTransform maskRect, Text text)
        {
            this.rootRect = rootRect;
            this.maskRect = maskRect;
            this.text = text;
        }

        public void SetText(string text, Font font, int fontSize, float lineSpacing)
        {
            this.text.font = font;
            this.text.text = text;
            this.text.fontSize = fontSize;
            this.text.lineSpacing = lineSpacing;
        }

        public static ScrollTextComponent InstatiateScrollTextComponent(int padding = 0, Transform parentObject = null)
        {
            GameObject objScrollView = new GameObject() { name = "scrollTextComponent" };
            ScrollRect rectScrollView = objScrollView.AddComponent<ScrollRect>();
            // The RectTransform already exists because ScrollRect requires one, so adding it
            // replaced the plain Transform.
            var scrollViewRect = objScrollView.GetComponent<RectTransform>();


            if (parentObject != null)
            {
                // Passing false for worldPositionStays keeps local values, so the anchors of 0 to
                // 1 and the zero offsets below make the root fill its parent.
                objScrollView.transform.SetParent(parentObject, false);

                scrollViewRect.offsetMin = Vector2.zero;
                scrollViewRect.offsetMax = Vector2.zero;
                scrollViewRect.anchorMin = Vector2.zero;
                scrollViewRect.anchorMax = Vector2.one;
                scrollViewRect.pivot = new Vector2(0.5f, 0.5f);

            }

            GameObject objViewport = new GameObject() { name = "mask" };
            objViewport.AddComponent<RectMask2D>();
            objViewport.transform.SetParent(objScrollView.transform, false);
            var maskRect = objViewport.GetComponent<RectTransform>();

            // Insets the viewport on every side. For example, padding 8 leaves an 8-unit margin
            // inside the root where text is clipped away.
            maskRect.offsetMin = new Vector2(padding, padding);
            maskRect.offsetMax = new Vector2(-padding, -padding);
            maskRect.anchorMin = Vector2.zero;
            maskRect.anchorMax = Vector2.one;
            maskRect.pivot = new Vector2(0.5f, 0.5f);
            maskRect.localPosition = Vector2.zero;

            GameObject objText = new GameObject() { name = "text" };
            Text txtText = objText.AddComponent<Text>();
            ContentSizeFitter sfSizFilter = objText.AddComponent<ContentSizeFitter>();
            objText.transform.SetParent(objViewport.transform, false);
            var textRect = objText.GetComponent<RectTransform>();
            // The top-left anchor and pivot pin the text's top-left corner to the viewport, so
            // growth from the fitter extends right and down.
            textRect.offsetMin = new Vector2(0, 0);
            textRect.anchorMin = new Vector2(0, 1);
            textRect.anchorMax = new Vector2(0, 1);
            textRect.pivot = new Vector2(0, 1);

            rectScrollView.content = textRect;
            rectScrollView.horizontal = true;
            rectScrollView.vertical = true;
            rectScrollView.movementType = ScrollRect.MovementType.Elastic;
            rectScrollView.inertia = true;
            rectScrollView.decelerationRate = 0.135f;
            rectScrollView.scrollSensitivity = 1f;
            rectScrollView.viewport = maskRect;
            rectScrollView.horizontalScrollbar = null;
            rectScrollView.verticalScrollbar = null;

            sfSizFilter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            sfSizFilter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            txtText.alignment = TextAnchor.UpperLeft;
            txtText.fontSize = 15;
            txtText.lineSpacing = 1;
            // Overflow on both axes turns off wrapping and clipping in Text, so long lines widen
            // the content and ScrollRect scrolls sideways instead.
            txtText.horizontalOverflow = HorizontalWrapMode.Overflow;
            txtText.verticalOverflow = VerticalWrapMode.Overflow;
            txtText.color = Color.black;

            var instance = objScrollView.AddComponent<ScrollTextComponent>();
            instance.Init(scrollViewRect, maskRect, txtText);


            return instance;
        }
    }
}
