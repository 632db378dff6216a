// Stand-in for UnityEngine.RenderTexture, RenderTextureFormat and RenderTextureReadWrite (Unity engine): the
// texture's settings as plain state; nothing is ever drawn into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        int m_Width;
        int m_Height;
        int m_Depth;
        RenderTextureFormat m_Format;
        RenderTextureReadWrite m_ReadWrite;
        bool m_UseMipMap;
        bool m_AutoGenerateMips = true;

        RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
            m_ReadWrite = readWrite;
        }

        // The texture drawing goes to; null is the screen.
        public static RenderTexture active { get; set; }

        public override int width { get { return m_Width; } }

        public override int height { get { return m_Height; } }

        public bool useMipMap { get { return m_UseMipMap; } set { m_UseMipMap = value; } }

        public bool autoGenerateMips { get { return m_AutoGenerateMips; } set { m_AutoGenerateMips = value; } }
    }

    public enum RenderTextureFormat { Default = 7 }

    public enum RenderTextureReadWrite { Default = 0 }
}
