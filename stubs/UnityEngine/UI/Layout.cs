// Stand-in for UnityEngine.UI's layout components (the engine is not here): they hold their
// settings for callers to read back; no layout is computed.
namespace UnityEngine.UI
{
    /// <summary>Resizes its rectangle to the content.</summary>
    public class ContentSizeFitter : MonoBehaviour
    {
        /// <summary>How an axis is sized.</summary>
        public enum FitMode
        {
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }

        public FitMode verticalFit { get; set; }
    }

    /// <summary>Base of the components that lay out their children.</summary>
    public class LayoutGroup : MonoBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    /// <summary>Lays out children in a row or a column.</summary>
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        public bool childForceExpandWidth { get; set; } = true;

        public bool childForceExpandHeight { get; set; } = true;
    }

    /// <summary>Lays out children in a row.</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>Lays out children in a column.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>Lays out children in a grid.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 spacing { get; set; }

        public int constraintCount { get; set; } = 2;
    }

    /// <summary>A child's sizes for its layout group.</summary>
    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }

        public float preferredWidth { get; set; } = -1f;

        public float preferredHeight { get; set; } = -1f;
    }

    /// <summary>Clips children to its rectangle.</summary>
    public class RectMask2D : MonoBehaviour
    {
    }
}
