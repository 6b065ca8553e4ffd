// Stand-in for the game's AssetBundles manager: a bundle is the local file AssetBundles/<name>.json
// beside the build, read on a later frame into one asset of the requested type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadAllAssetsOperation : AssetBundleLoadOperation
    {
        bool m_Done;
        Object[] m_Assets = new Object[0];

        internal AssetBundleLoadAllAssetsOperation(string bundleName, Type type)
        {
            Engine.Later(() =>
            {
                string json = AssetBundleManager.LoadBundle(bundleName);
                if (json != null) m_Assets = new[] { Engine.ReadAsset(type, json, bundleName) };
                m_Done = true;
            });
        }

        public override bool IsDone() { return m_Done; }

        public T GetAsset<T>(int index) where T : Object
        {
            return index >= 0 && index < m_Assets.Length ? m_Assets[index] as T : null;
        }
    }

    public static class AssetBundleManager
    {
        // Loaded bundles: name -> file text, kept until UnloadAssetBundle.
        static readonly Dictionary<string, string> s_Loaded = new Dictionary<string, string>();

        public static bool IsInitialized() { return true; }

        public static AssetBundleLoadAllAssetsOperation LoadAllAssetsAsync(string bundleName, Type type)
        {
            return new AssetBundleLoadAllAssetsOperation(bundleName, type);
        }

        public static void UnloadAssetBundle(string bundleName) { s_Loaded.Remove(bundleName); }

        internal static string LoadBundle(string bundleName)
        {
            if (s_Loaded.TryGetValue(bundleName, out string json)) return json;
            string path = Path.Combine(AppContext.BaseDirectory, "AssetBundles", bundleName + ".json");
            if (!File.Exists(path)) return null;
            return s_Loaded[bundleName] = File.ReadAllText(path);
        }
    }
}
