// Stand-in for UnityEngine.Object: name, instance id, destroyed objects comparing equal to null,
// and the static Instantiate / Destroy / DontDestroyOnLoad entry points.
using System;

namespace UnityEngine
{
    public class Object
    {
        static int s_LastInstanceID;
        readonly int m_InstanceID = ++s_LastInstanceID;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get
            {
                var component = this as Component;
                return component != null && component.m_GameObject != null ? component.m_GameObject.name : m_Name;
            }
            set
            {
                var component = this as Component;
                if (component != null && component.m_GameObject != null)
                    component.m_GameObject.name = value;
                else
                    m_Name = value;
            }
        }

        public int GetInstanceID() { return m_InstanceID; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return Alive(o); }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, true, position, rotation);
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0f); }

        public static void DontDestroyOnLoad(Object target) { Engine.Keep(target); }
    }
}
