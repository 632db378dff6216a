// Stand-in for UnityEngine.RenderSettings and UnityEngine.Rendering.AmbientMode (Unity engine): the scene's
// lighting settings as plain state. The skybox starts as a default material, as in a new scene.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;

        public static Color ambientLight { get; set; }

        public static Color ambientSkyColor { get; set; }

        public static Color ambientEquatorColor { get; set; }

        public static Color ambientGroundColor { get; set; }

        public static Cubemap customReflection { get; set; }

        public static Material skybox { get; set; } = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
