// Stand-in for UnityEngine.Graphics, UnityEngine.GL and UnityEngine.Rendering.GraphicsTier (Unity engine): the
// graphics tier as plain state; the drawing calls draw nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static Rendering.GraphicsTier activeTier { get; set; }

        public static void Blit(Texture source, RenderTexture dest) { }

        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public static class GL
    {
        public static void PushMatrix() { }

        public static void PopMatrix() { }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }
}
