// TEMPORARY: minimal declarations for the core to compile; each helper replaces the ones in its area and deletes them here.
namespace UnityEngine
{
    public static class Input { internal static void BeginFrame() { } }
    public static partial class EngineHost { static void ResetInput() { } }
    public static class Application { internal static bool quitRequested; internal static void Reset(string path) { } }
    public class Mesh : Object { }
    public class MeshFilter : Component { public Mesh sharedMesh; }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class Collider : Component { }
    public class MeshCollider : Collider { }
    // Rendering types that the UI stand-in refers to (from the ui branch).
    public class Camera : Behaviour { }
    public class Material : Object { }
    public class Texture : Object { }
    public class Sprite : Object { }
}
