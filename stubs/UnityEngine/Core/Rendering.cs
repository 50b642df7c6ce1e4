// Stand-in for UnityEngine's rendering types (the engine is not here): cameras, meshes,
// materials and renderers keep what is set on them; nothing is drawn.
namespace UnityEngine
{
    /// <summary>A view into the scene: an orthographic camera of Unity's default size.</summary>
    public class Camera : Behaviour
    {
        private const float OrthographicSize = 5;

        /// <summary>0..1 across the camera's view, z the distance in front of it.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = transform.InverseTransformPoint(position);
            var aspect = (float)Screen.width / Screen.height;
            return new Vector3(p.x / (2 * OrthographicSize * aspect) + 0.5f, p.y / (2 * OrthographicSize) + 0.5f, p.z);
        }
    }

    /// <summary>How a material is drawn.</summary>
    public class Shader : Object
    {
    }

    /// <summary>A shader with its settings.</summary>
    public class Material : Object
    {
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
    }

    /// <summary>Geometry to draw.</summary>
    public class Mesh : Object
    {
    }

    /// <summary>Holds the mesh a MeshRenderer draws.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>Base of components that draw.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];
    }

    /// <summary>Draws the MeshFilter's mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }
}
