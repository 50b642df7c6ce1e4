// Stand-in for UnityEngine's Canvas, CanvasGroup and CanvasRenderer (the engine is not here):
// they hold their settings; nothing is drawn.
namespace UnityEngine
{
    /// <summary>The root that UI is drawn in.</summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }
    }

    /// <summary>How a Canvas is drawn.</summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera
    }

    /// <summary>Fades and blocks a whole UI branch.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Draws a UI element's mesh; here it draws nothing.</summary>
    public class CanvasRenderer : Component
    {
        public int materialCount { get; set; }

        public void SetMaterial(Material material, int index)
        {
        }

        public void SetMesh(Mesh mesh)
        {
        }

        public void Clear()
        {
        }
    }
}
