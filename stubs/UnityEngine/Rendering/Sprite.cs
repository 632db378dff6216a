// Stand-in for UnityEngine.Sprite (Unity engine): its texture and rectangles as plain state. A placeholder
// sprite (from Resources) has no texture and an empty rectangle.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Rect m_TextureRect;

        Sprite() { }

        public Texture2D texture { get { return m_Texture; } }

        public Rect rect { get { return m_Rect; } }

        public Rect textureRect { get { return m_TextureRect; } }
    }
}
