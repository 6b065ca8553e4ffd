// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): runtime listeners
// only; they are not serialized, so a copied object's events start with none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// There is no RemoveListener here, unlike Unity; a listener is only dropped with
        /// RemoveAllListeners.
        /// </summary>
        List<Delegate> m_Calls;

        internal List<Delegate> calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

        public void RemoveAllListeners() { calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}
