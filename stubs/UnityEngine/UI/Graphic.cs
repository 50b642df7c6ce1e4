// Stand-in for UnityEngine.UI's Graphic, Image, Text and Outline (the engine is not here): they
// hold what is set on them and draw nothing.
namespace UnityEngine.UI
{
    /// <summary>Base of the visible UI components.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : Graphic
    {
        /// <summary>How the sprite fills the rectangle.</summary>
        public enum Type
        {
            Sliced,
            Tiled
        }

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        public bool preserveAspect { get; set; }

        public float fillAmount { get; set; } = 1f;

        /// <summary>The sprite's width in pixels (0 without a sprite).</summary>
        public float preferredWidth
        {
            get { return sprite == null ? 0f : sprite.rect.width; }
        }

        /// <summary>The sprite's height in pixels (0 without a sprite).</summary>
        public float preferredHeight
        {
            get { return sprite == null ? 0f : sprite.rect.height; }
        }

        /// <summary>Sizes the rectangle to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
            }
        }
    }

    /// <summary>Shows a string.</summary>
    public class Text : Graphic
    {
        public string text { get; set; } = "";

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public float lineSpacing { get; set; } = 1f;

        public TextAnchor alignment { get; set; }

        public HorizontalWrapMode horizontalOverflow { get; set; }

        public VerticalWrapMode verticalOverflow { get; set; }

        public bool resizeTextForBestFit { get; set; }
    }

    /// <summary>Draws an outline around a Graphic.</summary>
    public class Outline : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }
}

namespace UnityEngine
{
    /// <summary>A font asset.</summary>
    public class Font : Object
    {
    }

    /// <summary>Where text sits in its rectangle.</summary>
    public enum TextAnchor
    {
        UpperLeft,
        MiddleLeft,
        LowerLeft
    }

    /// <summary>What text does at the rectangle's sides.</summary>
    public enum HorizontalWrapMode
    {
        Overflow
    }

    /// <summary>What text does below the rectangle.</summary>
    public enum VerticalWrapMode
    {
        Overflow
    }
}
