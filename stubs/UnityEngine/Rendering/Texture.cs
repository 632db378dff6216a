// Stand-in for UnityEngine.Texture, TextureWrapMode and Cubemap (Unity engine): size and wrap mode as plain state.
namespace UnityEngine
{
    public class Texture : Object
    {
        TextureWrapMode m_WrapMode;

        protected Texture() { }

        public virtual int width { get { return 0; } }

        public virtual int height { get { return 0; } }

        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
    }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Cubemap : Texture
    {
        Cubemap() { }
    }
}
