// Stand-in for UnityEngine.RectTransformUtility: a point is in a rect when its x/y lie inside the
// rect's world corners (screen pixels for an overlay canvas).
namespace UnityEngine
{
    public class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return Contains(corners, screenPoint);
        }

        internal static bool Contains(Vector3[] corners, Vector2 p)
        {
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (Vector3 c in corners)
            {
                xMin = Mathf.Min(xMin, c.x); xMax = Mathf.Max(xMax, c.x);
                yMin = Mathf.Min(yMin, c.y); yMax = Mathf.Max(yMax, c.y);
            }
            return p.x >= xMin && p.x <= xMax && p.y >= yMin && p.y <= yMax;
        }
    }
}
