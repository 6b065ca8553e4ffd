// Stand-in for UnityEngine.Resources: Load<T>(path) reads Resources/<path>.json beside the build into
// a new asset (the same one on later loads); missing art becomes a placeholder named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).FullName + ":" + path;
            Object asset;
            if (!s_Loaded.TryGetValue(key, out asset) || !asset)
                s_Loaded[key] = asset = Read(typeof(T), path);
            return asset as T;
        }

        static Object Read(Type type, string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            string name = Path.GetFileName(path);
            if (File.Exists(file))
                return Engine.ReadAsset(type, File.ReadAllText(file), name);
            return Engine.IsArt(type) ? Engine.Placeholder(type, name) : null;
        }
    }
}
