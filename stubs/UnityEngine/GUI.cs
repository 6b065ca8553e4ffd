// Stand-in for UnityEngine.GUI (immediate-mode drawing): there is no renderer, so it draws nothing.
namespace UnityEngine
{
    public enum ScaleMode { StretchToFill }

    public class GUI
    {
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
    }
}
