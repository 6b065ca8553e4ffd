// Stand-in for the engine's player loop: scenes built by host-registered builders, the frame order,
// the messages found by name on each component's class chain, coroutines and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host drives the game only through this class and input: it registers one builder per scene
    /// name, loads the first scene with SceneManager and calls Step() once per frame of 1/60 s.
    /// </summary>
    public static partial class Engine
    {
        internal sealed class Scene
        {
            internal readonly string name;
            internal bool ready; // false while its builder runs, and for templates: no messages yet

            internal Scene(string name, bool ready)
            {
                this.name = name;
                this.ready = ready;
            }
        }

        sealed class SceneOp
        {
            internal string name;
            internal bool unload;
            internal LoadSceneMode mode;
            internal AsyncOperation operation;
        }

        /// <summary>
        /// Each Step advances time by exactly this amount in this stub, while Unity's frame time
        /// follows the real length of each frame.
        /// </summary>
        internal const double FrameTime = 1.0 / 60.0;
        internal static readonly Scene Prefabs = new Scene(null, false);
        static readonly Scene s_Kept = new Scene("DontDestroyOnLoad", true);
        static readonly Scene s_Cloning = new Scene(null, false);
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<Scene> s_Loaded = new List<Scene>();
        static Scene s_Active, s_Building;
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<SceneOp> s_SceneOps = new List<SceneOp>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static List<Action> s_Later = new List<Action>();
        static int s_Seq;
        internal static double s_Time, s_LevelLoadTime;
        internal static int s_Frame;

        public static void RegisterScene(string name, Action build) { s_Builders[name] = build; }

        /// <summary>A template outside every scene: never messaged or found; Instantiate makes live copies.</summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, Prefabs, typeof(Transform)); }

        /// <summary>Live scene objects (not templates, not destroyed), in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects()
        {
            return s_Objects.Where(go => !go.m_Destroyed && go.scene != Prefabs).ToList();
        }

        public static string SceneOf(GameObject go) { return go.scene.name; }

        public static IReadOnlyList<string> LoadedScenes() { return s_Loaded.Select(s => s.name).ToList(); }

        /// <summary>One frame: scene loads, Start, Update, later callbacks, coroutines, LateUpdate,
        /// OnGUI, end-of-frame coroutines, destroys.</summary>
        public static void Step()
        {
            // No FixedUpdate or physics step runs in this frame order, unlike Unity, which calls
            // FixedUpdate on its fixed timestep before Update.
            s_Frame++;
            s_Time = s_Frame * FrameTime;
            List<Action> later = s_Later;
            s_Later = new List<Action>();
            SceneOp[] operations = s_SceneOps.ToArray();
            s_SceneOps.Clear();
            foreach (SceneOp operation in operations)
                RunSceneOp(operation);
            StartComponents();
            SendToAll("Update");
            foreach (Action action in later)
            {
                try { action(); }
                catch (Exception e) { LogException(e); }
            }
            ResumeCoroutines(false);
            SendToAll("AnimatorTick");
            SendToAll("LateUpdate");
            SendToAll("OnGUI");
            ResumeCoroutines(true);
            for (int i = 0; i < s_Destroys.Count;)
            {
                KeyValuePair<Object, double> entry = s_Destroys[i];
                if (entry.Value > s_Time + 1E-05)
                {
                    i++;
                    continue;
                }
                s_Destroys.RemoveAt(i);
                DestroyNow(entry.Key);
            }
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>Runs action once at the stand-ins' callback point of the next frame.</summary>
        internal static void Later(Action action) { s_Later.Add(action); }

        /// <summary>How the engine reports an exception a message, coroutine or callback threw; the frame goes on.</summary>
        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            // Only the exception's type name and message are written, to standard output, while
            // Unity's console log also carries the stack trace.
            Console.Out.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message);
        }

        internal static Scene SceneForNewObject()
        {
            if (s_Building != null)
                return s_Building;
            if (s_Active == null)
            {
                s_Active = new Scene("Untitled", true);
                s_Loaded.Add(s_Active);
            }
            return s_Active;
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static Component NewComponent(GameObject go, Type type, bool fill = true)
        {
            var component = (Component)NewSerialized(type);
            component.m_GameObject = go;
            if (fill)
                FillNulls(component, 0);
            go.m_Components.Add(component);
            s_Components.Add(component);
            return component;
        }

        // ---- messages

        static MethodInfo Message(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_Messages.TryGetValue(type, out byName))
                s_Messages[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo method;
            if (!byName.TryGetValue(name, out method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(Object) && method == null; t = t.BaseType)
                    method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                byName[name] = method;
            }
            return method;
        }

        static object Send(Object target, string message)
        {
            MethodInfo method = Message(target.GetType(), message);
            if (method == null)
                return null;
            try { return method.Invoke(target, null); }
            catch (TargetInvocationException e) { LogException(e); }
            return null;
        }

        /// <summary>Calls a parameterless method by name on every component of go that has one.</summary>
        internal static void SendMessage(GameObject go, string method)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && Message(c.GetType(), method) != null)
                {
                    received = true;
                    Send(c, method);
                }
            if (!received)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        internal static void AssetAwake(Object asset)
        {
            Send(asset, "Awake");
            Send(asset, "OnEnable");
        }

        static bool IsEnabled(Component c)
        {
            var behaviour = c as Behaviour;
            return ReferenceEquals(behaviour, null) || behaviour.enabled;
        }

        /// <summary>Awake (once) and OnEnable for a component whose object is active in a ready scene.</summary>
        internal static void Wake(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || !go.activeInHierarchy || !go.scene.ready)
                return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (!c.m_Destroyed && !c.m_EnableSent && IsEnabled(c) && go.activeInHierarchy)
            {
                c.m_EnableSent = true;
                Send(c, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            var behaviour = c as MonoBehaviour;
            if (!ReferenceEquals(behaviour, null))
            {
                foreach (Coroutine co in behaviour.m_Coroutines)
                    co.m_Done = true;
                behaviour.m_Coroutines.Clear();
            }
            if (c.m_EnableSent)
            {
                c.m_EnableSent = false;
                Send(c, "OnDisable");
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (!(c is Transform))
                    Wake(c);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy)
                    Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                Disable(c);
            foreach (Transform child in go.transform.m_Children.ToArray())
                Deactivate(child.m_GameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active && !wasActive)
                Activate(go);
            else if (wasActive && !active)
                Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour.enabled)
                Wake(behaviour);
            else if (behaviour.m_EnableSent)
            {
                behaviour.m_EnableSent = false;
                Send(behaviour, "OnDisable");
            }
        }

        static void StartComponents()
        {
            for (int i = 0; i < s_Components.Count; i++)
            {
                Component c = s_Components[i];
                if (c.m_Started || !c.m_Awoken || c.m_Destroyed || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy)
                    continue;
                c.m_Started = true;
                var routine = Send(c, "Start") as IEnumerator;
                var behaviour = c as MonoBehaviour;
                if (routine != null && !ReferenceEquals(behaviour, null))
                    StartCoroutine(behaviour, routine);
            }
        }

        static void SendToAll(string message)
        {
            int count = s_Components.Count;
            for (int i = 0; i < count; i++)
            {
                Component c = s_Components[i];
                if (c.m_Started && !c.m_Destroyed && Message(c.GetType(), message) != null && IsEnabled(c) && c.m_GameObject.activeInHierarchy)
                    Send(c, message);
            }
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs a coroutine to its next wait; a nested IEnumerator (or CustomYieldInstruction)
        /// runs as part of it, honouring its own waits.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    co.m_Done = true;
                    co.m_Owner.m_Coroutines.Remove(co);
                    foreach (Coroutine waiter in co.m_Waiters)
                        if (!waiter.m_Done && waiter.m_Wait == co)
                        {
                            waiter.m_Wait = null;
                            Advance(waiter);
                        }
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    co.m_Done = true;
                    co.m_Owner.m_Coroutines.Remove(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                var other = wait as Coroutine;
                if (other != null && other.m_Done)
                    continue;
                if (other != null)
                    other.m_Waiters.Add(co);
                co.m_Wait = wait;
                co.m_Frame = s_Frame;
                co.m_Seq = ++s_Seq;
                if (wait is WaitForSeconds seconds)
                    co.m_Until = s_Time + seconds.m_Seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            int seq = s_Seq, count = s_Coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = s_Coroutines[i];
                if (co.m_Done || co.m_Seq > seq || co.m_Wait is Coroutine || (co.m_Wait is WaitForEndOfFrame) != endOfFrame)
                    continue;
                if (!endOfFrame)
                {
                    if (co.m_Frame >= s_Frame || (co.m_Wait is WaitForSeconds && s_Time < co.m_Until - 1E-05))
                        continue;
                    var operation = co.m_Wait as AsyncOperation;
                    if (operation != null && !operation.isDone)
                        continue;
                }
                co.m_Wait = null;
                Advance(co);
            }
        }

        // ---- destroys

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.Alive(obj))
                s_Destroys.Add(new KeyValuePair<Object, double>(obj, s_Time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
                return;
            if (obj is GameObject go)
            {
                Deactivate(go);
                Kill(go);
                Transform parent = go.transform.m_Parent;
                if (parent != null)
                    parent.m_Children.Remove(go.transform);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component component)
            {
                Disable(component);
                if (component.m_Awoken)
                    Send(component, "OnDestroy");
                component.m_Destroyed = true;
                component.m_GameObject.m_Components.Remove(component);
            }
            else
                obj.m_Destroyed = true;
        }

        /// <summary>OnDestroy for every component that got Awake, then the object and its children are gone.</summary>
        static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !c.m_Destroyed)
                    Send(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            foreach (Transform child in go.transform.m_Children.ToArray())
                Kill(child.m_GameObject);
        }

        /// <summary>DontDestroyOnLoad: the root of target's hierarchy moves to the kept scene.</summary>
        internal static void Keep(Object target)
        {
            GameObject go = target is Component component ? component.m_GameObject : target as GameObject;
            if (!Object.Alive(go))
                return;
            Transform root = go.transform;
            while (root.m_Parent != null)
                root = root.m_Parent;
            if (root.m_GameObject.m_Scene != Prefabs)
                root.m_GameObject.m_Scene = s_Kept;
        }

        // ---- scenes

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            if (name == null || !s_Builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new SceneOp { name = name, mode = mode, operation = new AsyncOperation() };
            s_SceneOps.Add(op);
            return op.operation;
        }

        internal static AsyncOperation RequestUnload(string name)
        {
            // Unloading the only loaded scene is accepted in this stub, unlike Unity, which
            // refuses to unload the last loaded scene and logs an error.
            if (!s_Loaded.Exists(s => s.name == name) && !s_SceneOps.Exists(o => !o.unload && o.name == name))
            {
                Debug.LogWarning("Scene to unload is invalid: " + name);
                return null;
            }
            var op = new SceneOp { name = name, unload = true, operation = new AsyncOperation() };
            s_SceneOps.Add(op);
            return op.operation;
        }

        static void RunSceneOp(SceneOp op)
        {
            if (op.unload)
            {
                Scene scene = s_Loaded.Find(s => s.name == op.name);
                if (scene == null)
                    Debug.LogWarning("Scene to unload is invalid: " + op.name);
                else
                {
                    DestroyScene(scene);
                    s_Loaded.Remove(scene);
                    if (s_Active == scene)
                        s_Active = s_Loaded.FirstOrDefault();
                }
            }
            else
            {
                var scene = new Scene(op.name, false);
                if (op.mode == LoadSceneMode.Single)
                {
                    foreach (Scene old in s_Loaded.ToArray())
                        DestroyScene(old);
                    s_Loaded.Clear();
                    s_Active = scene;
                    s_LevelLoadTime = s_Time;
                }
                s_Loaded.Add(scene);
                Build(scene, s_Builders[op.name]);
            }
            op.operation.isDone = true;
        }

        static void DestroyScene(Scene scene)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && go.m_Scene == scene)
                    DestroyNow(go);
        }

        /// <summary>Objects made while the builder runs belong to the scene and wake only after it
        /// returns, as when a scene file is loaded.</summary>
        static void Build(Scene scene, Action builder)
        {
            int first = s_Objects.Count;
            Scene outer = s_Building;
            s_Building = scene;
            try { builder(); }
            catch (Exception e) { LogException(e); }
            finally { s_Building = outer; }
            scene.ready = true;
            int last = s_Objects.Count;
            for (int i = first; i < last; i++)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed && go.activeInHierarchy && go.scene.ready)
                    foreach (Component c in go.m_Components.ToArray())
                        if (!(c is Transform))
                            Wake(c);
            }
        }
    }
}
