// Stand-in for the engine's serializer: Instantiate copies what the engine would serialize, and
// assets (Resources, bundles) are read from JSON into the same fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public and [SerializeField] fields of the class chain, except [NonSerialized],
        /// static, readonly and const ones, and those of a type the engine does not serialize.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
                return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>
        /// Every value type in a UnityEngine namespace counts as serialized in this stub, while
        /// Unity serializes only a fixed set of built-in structs, such as vectors, quaternions,
        /// colours and rects.
        /// </summary>
        static bool IsEngineValue(Type t) { return t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineValue(t))
                return true;
            if (t.IsArray || IsList(t))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return (!t.IsArray || t.GetArrayRank() == 1) && !item.IsArray && !IsList(item) && IsSerializable(item);
            }
            return !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        internal static object NewSerialized(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>As after the engine's deserialization: serialized strings, arrays, lists and
        /// [Serializable] class values are never null.</summary>
        internal static void FillNulls(object target, int depth)
        {
            if (depth > 7)
                return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t))
                    continue;
                object value = f.GetValue(target);
                if (value == null)
                    f.SetValue(target, value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : NewSerialized(t));
                if (!(value is IEnumerable))
                    FillNulls(value, depth + 1);
            }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        /// <summary>Values by value; engine objects by reference, re-pointed into the copy when map has them.</summary>
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
                return null;
            if (value is Object obj)
            {
                Object mapped;
                return map != null && map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || IsEngineValue(t))
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            object clone = NewSerialized(t);
            CopyFields(value, clone, map);
            return clone;
        }

        /// <summary>Instantiate: a GameObject hierarchy (or a component's, returning its copy of the
        /// component) or another object, copied as the engine serializes it.</summary>
        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!Object.Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component component ? component.m_GameObject : original as GameObject;
            if (ReferenceEquals(source, null))
            {
                var copy = (Object)NewSerialized(original.GetType());
                CopyFields(original, copy, null);
                FillNulls(copy, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                    AssetAwake(copy);
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    FillNulls(pair.Value, 0);
            root.name = source.name + "(Clone)";
            root.transform.m_LocalPosition = placed ? position : source.transform.position;
            root.transform.m_LocalRotation = placed ? rotation : source.transform.rotation;
            root.m_Scene = SceneForNewObject();
            if (root.activeInHierarchy)
                Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, s_Cloning, source.transform.GetType()) { m_ActiveSelf = source.m_ActiveSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            if (!ReferenceEquals(parent, null))
            {
                go.transform.m_Parent = parent.transform;
                parent.transform.m_Children.Add(go.transform);
            }
            foreach (Component c in source.m_Components)
                if (!(c is Transform) && !c.m_Destroyed)
                    map[c] = NewComponent(go, c.GetType(), false);
            foreach (Transform child in source.transform.m_Children)
                CloneTree(child.m_GameObject, go, map);
            return go;
        }

        // ---- assets

        internal static bool IsArt(Type t) { return t == typeof(Sprite) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip); }

        /// <summary>A ScriptableObject (or art placeholder) of type from the asset JSON: properties name
        /// its serialized fields.</summary>
        internal static Object ReadAsset(Type type, string json, string name)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument document = JsonDocument.Parse(json, options))
                return ReadObject(type, document.RootElement, name);
        }

        static Object ReadObject(Type type, JsonElement e, string name)
        {
            if (IsArt(type))
            {
                bool described = e.ValueKind == JsonValueKind.Object;
                JsonElement p;
                string artName = !described ? e.GetString() : e.TryGetProperty("name", out p) ? p.GetString() : name;
                // A width or height missing from the asset data gives 256 in this stub, while a
                // real Unity texture or sprite reports the size of its imported image.
                int width = described && e.TryGetProperty("width", out p) ? p.GetInt32() : 256;
                int height = described && e.TryGetProperty("height", out p) ? p.GetInt32() : 256;
                Object art = Placeholder(type, artName, width, height);
                if (art is AudioClip clip && described && e.TryGetProperty("length", out p))
                    clip.length = p.GetSingle();
                return art;
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogWarning("Can't read a " + type.Name + " from asset data: " + name);
                return null;
            }
            var asset = (Object)NewSerialized(type);
            asset.name = name;
            ReadFields(asset, e);
            FillNulls(asset, 0);
            AssetAwake(asset);
            return asset;
        }

        static void ReadFields(object target, JsonElement e)
        {
            FieldInfo[] fields = SerializedFields(target.GetType());
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = Array.Find(fields, x => x.Name == p.Name);
                if (f == null)
                    Debug.LogWarning("Asset data names no serialized field " + target.GetType().Name + "." + p.Name);
                else
                    f.SetValue(target, ReadValue(f.FieldType, p.Value, p.Name));
            }
        }

        static object ReadValue(Type t, JsonElement e, string name)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return null;
            if (typeof(Object).IsAssignableFrom(t))
                return ReadObject(t, e, name);
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.GetBoolean();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
                return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || IsList(t))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                object[] items = e.EnumerateArray().Select(x => ReadValue(item, x, name)).ToArray();
                IList list = t.IsArray ? Array.CreateInstance(item, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++)
                    if (t.IsArray)
                        list[i] = items[i];
                    else
                        list.Add(items[i]);
                return list;
            }
            object value = NewSerialized(t);
            ReadFields(value, e);
            return value;
        }
    }
}
