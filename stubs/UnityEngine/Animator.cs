// Stand-in for UnityEngine.Animator and its controller: the controller assets are missing, so the
// host gives each animator a table (DefineState, DefineTrigger). Each frame a pending trigger with a
// transition from the current state switches state; a state that reaches its length sends its end
// message to the object's components once and moves on to its next state, if it has one.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name, float length)
        {
            m_Name = name;
            this.length = length;
        }

        public float length { get; }

        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        internal class State
        {
            public string name, next, endMessage;
            public float length;
        }

        [Serializable]
        internal class Transition
        {
            public string trigger, toState, fromState;
        }

        [SerializeField] private List<State> m_States = new List<State>();
        [SerializeField] private List<Transition> m_Transitions = new List<Transition>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        State m_Current;
        float m_Time;
        bool m_Ended;
        RuntimeAnimatorController m_Controller;

        // Host-facing: the first state defined is the default one.
        public void DefineState(string name, float length, string next = null, string endMessage = null)
        {
            m_States.Add(new State { name = name, length = length, next = next, endMessage = endMessage });
            m_Controller = null;
        }

        // Host-facing: fromState null means from any state.
        public void DefineTrigger(string trigger, string toState, string fromState = null)
        {
            m_Transitions.Add(new Transition { trigger = trigger, toState = toState, fromState = fromState });
        }

        // Host-facing: the name of the current state (null without a table).
        public string CurrentState { get { State s = Current(); return s != null ? s.name : null; } }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (m_States.Count == 0) return null;
                if (m_Controller == null)
                    m_Controller = new RuntimeAnimatorController { name = name, animationClips = m_States.ConvertAll(s => new AnimationClip { name = s.name, length = s.length }).ToArray() };
                return m_Controller;
            }
        }

        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s = Current();
            if (s == null) return default(AnimatorStateInfo);
            return new AnimatorStateInfo(s.name, s.length);
        }

        State Current()
        {
            if (m_Current == null && m_States.Count > 0) m_Current = m_States[0];
            return m_Current;
        }

        State Find(string name)
        {
            State s = m_States.Find(x => x.name == name);
            if (s == null) Debug.LogWarning("Animator on " + gameObject.name + " has no state " + name);
            return s;
        }

        void Enter(State s)
        {
            if (s == null) return;
            m_Current = s;
            m_Time = 0f;
            m_Ended = false;
        }

        // Runs at the engine's animator point of the frame: after Update and coroutines, before LateUpdate.
        void AnimatorTick()
        {
            State s = Current();
            if (s == null) return;
            foreach (Transition t in m_Transitions)
                if (m_Triggers.Contains(t.trigger) && (t.fromState == null || t.fromState == s.name))
                {
                    m_Triggers.Remove(t.trigger);
                    Enter(Find(t.toState));
                    break;
                }
            s = m_Current;
            m_Time += Time.deltaTime;
            if (m_Ended || m_Time < s.length) return;
            m_Ended = true;
            if (!string.IsNullOrEmpty(s.endMessage)) Engine.SendMessage(gameObject, s.endMessage);
            // The message may have switched the object off (which rewinds the animator).
            if (m_Current == s && !string.IsNullOrEmpty(s.next)) Enter(Find(s.next));
        }

        // As in the engine, a deactivated animator starts again from its default state.
        void OnDisable()
        {
            m_Current = null;
            m_Time = 0f;
            m_Ended = false;
            m_Triggers.Clear();
        }
    }
}
