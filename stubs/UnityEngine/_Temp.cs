// TEMPORARY: minimal declarations for the core to compile; each helper replaces the ones in its area and deletes them here.
namespace UnityEngine
{
    public static class Input { internal static void BeginFrame() { } }
    public static partial class EngineHost { static void ResetInput() { } }
    public static class Application { internal static bool quitRequested; internal static void Reset(string path) { } }
    public static class Screen { public static int width { get { return 1280; } } public static int height { get { return 720; } } }
    public class Collider : Component { }
    public class MeshCollider : Collider { }
}
