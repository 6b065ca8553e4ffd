// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject: the script
// bases; the engine (Engine.cs) sends their messages and runs their coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnableSent, m_Started;

        public Transform transform { get { return m_GameObject.transform; } }
        public GameObject gameObject { get { return m_GameObject; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        /// <summary>
        /// Internal here, while Unity's GetComponents is public.
        /// </summary>
        internal T[] GetComponents<T>() { return m_GameObject.m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// Only this overload; Unity also offers StartCoroutine by method name, and StopCoroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class ScriptableObject : Object { }
}
