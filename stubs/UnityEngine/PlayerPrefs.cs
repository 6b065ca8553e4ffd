// Stand-in for UnityEngine.PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json under
// Application.persistentDataPath, written on every change so nothing is lost when the process ends.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static string s_Path;
        static Store s_Store;

        /// <summary>Loaded on first use, and again when persistentDataPath has been moved.</summary>
        static Store Current
        {
            get
            {
                // Unity keeps PlayerPrefs in platform storage, such as the registry on Windows,
                // not in a file under persistentDataPath.
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != s_Path)
                {
                    s_Path = path;
                    s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                }
                return s_Store;
            }
        }

        public static bool HasKey(string key)
        {
            Store store = Current;
            return store.Ints.ContainsKey(key) || store.Floats.ContainsKey(key) || store.Strings.ContainsKey(key);
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Current.Ints.TryGetValue(key, out v) ? v : defaultValue; }
        /// <summary>
        /// Unlike Unity, there is no GetFloat overload without a default, and no DeleteKey or
        /// DeleteAll.
        /// </summary>
        public static float GetFloat(string key, float defaultValue) { float v; return Current.Floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Current.Strings.TryGetValue(key, out v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { Clear(key).Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Clear(key).Floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Clear(key).Strings[key] = value; Save(); }

        static Store Clear(string key)
        {
            Store store = Current;
            store.Ints.Remove(key);
            store.Floats.Remove(key);
            store.Strings.Remove(key);
            return store;
        }

        public static void Save()
        {
            Store store = Current;
            File.WriteAllText(s_Path, JsonSerializer.Serialize(store));
        }
    }
}
