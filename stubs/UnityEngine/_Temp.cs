// TEMPORARY: minimal declarations for the core to compile; each helper replaces the ones in its area and deletes them here.
namespace UnityEngine
{
    public class Mesh : Object { }
    public class MeshFilter : Component { public Mesh sharedMesh; }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class Collider : Component { }
    public class MeshCollider : Collider { }
}
