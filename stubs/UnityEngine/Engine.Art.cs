// Stand-in for the engine's imported art: a missing sprite, texture or clip becomes a blank
// placeholder with a name and a size (Resources and asset reading call this).
using System;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static Object Placeholder(Type type, string name, int width = 256, int height = 256)
        {
            if (type == typeof(AudioClip))
                return new AudioClip { name = name, length = 1f };
            var texture = new Texture2D(width, height) { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture))
                return texture;
            if (type != typeof(Sprite))
                throw new ArgumentException("No placeholder for " + type.Name);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
