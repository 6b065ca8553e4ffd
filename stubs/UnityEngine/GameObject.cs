// Stand-in for UnityEngine.GameObject: a named list of components (the first is its Transform),
// active state through its parents, Find, and AddComponent honouring RequireComponent and
// DisallowMultipleComponent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Engine.Scene m_Scene; // meaningful on roots: children belong to their root's scene
        internal bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.SceneForNewObject(), typeof(Transform)) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, Engine.Scene scene, Type transformType)
        {
            this.name = name;
            m_Scene = scene;
            var transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.m_GameObject = this;
            m_Components.Add(transform);
            Engine.Register(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = transform;
                for (; t.m_Parent != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                return t.m_GameObject.m_ActiveSelf && t.m_GameObject.m_Scene != Engine.Prefabs;
            }
        }

        /// <summary>The scene of the root of this object's hierarchy.</summary>
        internal Engine.Scene scene
        {
            get
            {
                Transform t = transform;
                while (t.m_Parent != null)
                    t = t.m_Parent;
                return t.m_GameObject.m_Scene;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T found && !c.m_Destroyed)
                    return found;
            return default(T);
        }

        /// <summary>
        /// This is internal here, while Unity offers GetComponent(Type) publicly.
        /// </summary>
        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                    ReplaceTransform();
                return transform;
            }
            for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
                if (declaring.IsDefined(typeof(DisallowMultipleComponent), false) && GetComponent(declaring) != null)
                {
                    Debug.LogWarning("Can't add component '" + type.Name + "' to " + name + " because such a component is already added to the game object!");
                    return null;
                }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (require.m_Type != null && !require.m_Type.IsAbstract && GetComponent(require.m_Type) == null)
                    AddComponent(require.m_Type);
            Component component = Engine.NewComponent(this, type);
            Engine.Wake(component);
            return component;
        }

        /// <summary>What the engine does when a UI component or type asks for a RectTransform.</summary>
        void ReplaceTransform()
        {
            Transform old = transform;
            var rect = new RectTransform
            {
                m_GameObject = this,
                m_LocalPosition = old.m_LocalPosition,
                m_LocalRotation = old.m_LocalRotation,
                m_LocalScale = old.m_LocalScale,
                m_Parent = old.m_Parent,
            };
            rect.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rect.m_Children)
                child.m_Parent = rect;
            if (old.m_Parent != null)
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            m_Components[0] = rect;
            old.m_Destroyed = true;
        }

        /// <summary>
        /// Only the object's own name is compared; unlike Unity, a name with '/' is not followed as
        /// a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.s_Objects)
                if (!go.m_Destroyed && go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }
    }
}
