// Stand-in for UnityEngine.Sprite (Unity engine): its texture and rectangles as plain state. A placeholder
// sprite (from Resources) is one pixel: its texture is a blank texture of its rectangle, the whole of it.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Rect m_TextureRect;

        Sprite()
        {
            m_Rect = m_TextureRect = new Rect(0f, 0f, 1f, 1f);
            m_Texture = new Texture2D(1, 1);
        }

        public Texture2D texture { get { return m_Texture; } }

        public Rect rect { get { return m_Rect; } }

        public Rect textureRect { get { return m_TextureRect; } }
    }
}
