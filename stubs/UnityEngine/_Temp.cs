// TEMPORARY: minimal declarations for the core to compile; each helper replaces the ones in its area and deletes them here.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public void RecalculateBounds() { }
    }
    public class ParticleSystem : Component { public bool IsAlive() { return false; } }
    public class MeshFilter : Component { public Mesh sharedMesh; }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    // Rendering types that the UI stand-in refers to (from the ui branch).
    public class Camera : Behaviour { }
    public class Material : Object { }
    public class Texture : Object { }
    public class Sprite : Object { }
}
