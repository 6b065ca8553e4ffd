// Stand-in for UnityEngine.Sprite: a rectangle of a texture with a pivot; its bounds are the rect in
// world units (pixels / pixelsPerUnit) around the pivot.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                return new Bounds(new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f), size);
            }
        }
    }
}
