// Stand-in for UnityEngine.Color: RGBA floats.
namespace UnityEngine
{
    public struct Color
    {
        /// <summary>
        /// Internal here; in Unity r, g and b are public.
        /// </summary>
        [SerializeField] internal float r, g, b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
    }
}
