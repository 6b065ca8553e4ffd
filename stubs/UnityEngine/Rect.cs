// Stand-in for UnityEngine.Rect and Bounds: an axis-aligned rectangle (x, y, width, height) and a
// box (centre, size).
namespace UnityEngine
{
    public struct Rect
    {
        [SerializeField] float m_XMin, m_YMin, m_Width, m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        /// <summary>
        /// Internal here; in Unity width, height, xMin, xMax, yMax and min/max can all be read and
        /// set publicly.
        /// </summary>
        internal float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } internal set { m_Height = value; } }
        public float xMin { get { return m_XMin; } internal set { m_Width += m_XMin - value; m_XMin = value; } }
        public float xMax { get { return m_XMin + m_Width; } internal set { m_Width = value - m_XMin; } }
        public float yMin { get { return m_YMin; } set { m_Height += m_YMin - value; m_YMin = value; } }
        public float yMax { get { return m_YMin + m_Height; } internal set { m_Height = value - m_YMin; } }
        public Vector2 min { internal get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { internal get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }
        public Vector2 center { get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } }
    }

    public struct Bounds
    {
        /// <summary>
        /// Unity's Bounds has a public center and a public constructor.
        /// </summary>
        internal Vector3 center;
        [SerializeField] Vector3 m_Size;

        internal Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            m_Size = size;
        }

        public Vector3 size { get { return m_Size; } }
    }
}
