// Stand-in for UnityEngine.Input: the pointer state the host feeds with Engine.SetMouse and
// Engine.SetTouches. As on a device, touches also drive the mouse (position of the first touch,
// button 0 held while any touch is down).
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        internal static Vector2 s_Mouse;
        internal static bool s_MouseDown;
        internal static Touch[] s_Touches = new Touch[0];

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 mousePosition { get { return s_Mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && (s_MouseDown || s_Touches.Length > 0); }
    }
}
