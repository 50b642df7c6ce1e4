// Stand-in for UnityEngine.UI's ScrollRect (the engine is not here): holds its settings and
// scroll position; nothing scrolls.
namespace UnityEngine.UI
{
    /// <summary>A scrolling view of a content rectangle.</summary>
    public class ScrollRect : MonoBehaviour
    {
        /// <summary>What happens at the content's edges.</summary>
        public enum MovementType
        {
            Elastic
        }

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public MovementType movementType { get; set; }

        public bool inertia { get; set; } = true;

        public float decelerationRate { get; set; } = 0.135f;

        public float scrollSensitivity { get; set; } = 1f;

        public Scrollbar horizontalScrollbar { get; set; }

        public Scrollbar verticalScrollbar { get; set; }

        /// <summary>0..1 on each axis; (0, 0) is the bottom left.</summary>
        public Vector2 normalizedPosition { get; set; }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }
    }
}
