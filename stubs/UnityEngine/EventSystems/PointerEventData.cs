// Stand-in for UnityEngine.EventSystems (the engine is not here): the event data the game's
// handlers take and the click handler interface. Nothing here sends input; callers may.
namespace UnityEngine.EventSystems
{
    /// <summary>Data of an input event.</summary>
    public class BaseEventData
    {
    }

    /// <summary>Data of a pointer (touch or mouse) event.</summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public Vector2 delta { get; set; }
    }

    /// <summary>Implemented by components that take clicks.</summary>
    public interface IPointerClickHandler
    {
    }
}
