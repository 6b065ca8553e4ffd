/*
 * Runs one-shot delayed callbacks keyed by TimerHandler objects. The static methods share a
 * dictionary held by a hidden component that is created on first use and kept across scene loads.
 * Each frame its Update fires every entry whose trigger time has passed, measured in real time
 * since startup, and drops that entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TimerManager : MonoBehaviour
{
    static TimerManagerComponent s_ComponentInstance;

    static TimerManagerComponent ComponentInstance
    {
        get
        {
            // Created on first access from any static method, including IsTimerSet and
            // RemainingTime.
            return s_ComponentInstance ?? (s_ComponentInstance = new GameObject("_TimerManager",
                typeof (TimerManagerComponent)).GetComponent<TimerManagerComponent>());
        }
    }

    internal class TimerManagerEntry
    {
        public Action callbackAction;
        public float timeToTrigger;
    }

    private class TimerManagerComponent : MonoBehaviour
    {
        internal readonly Dictionary<TimerHandler, TimerManagerEntry> m_TimerHandlerMap =
            new Dictionary<TimerHandler, TimerManagerEntry>();

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            // Due entries are copied out first so that callbacks can add or clear timers without
            // breaking the loop.
            var callbackActionsToCall = m_TimerHandlerMap.Where(pair => pair.Value.timeToTrigger <= Time.realtimeSinceStartup).ToArray();

            foreach (var entry in callbackActionsToCall)
            {
                TimerManagerEntry current;
                // An entry that an earlier callback cleared or set again is not run from the copy.
                if (!m_TimerHandlerMap.TryGetValue(entry.Key, out current) || current != entry.Value)
                {
                    continue;
                }
                // Removed before its callback runs, so a callback that throws never fires twice,
                // and one that sets its own handler again keeps the new timer.
                m_TimerHandlerMap.Remove(entry.Key);
                entry.Value.callbackAction();
            }
        }
    }

    public static void SetTimer(TimerHandler timerHandler, Action callbackAction, float firstDelay)
    {
        timerHandler.MakeValid();
        // Add throws if the handler already has a pending timer, so a live timer must be cleared
        // before it is set again. A delay of 2 set at 10 s fires on the first frame at or after 12
        // s.
        ComponentInstance.m_TimerHandlerMap.Add(timerHandler, new TimerManagerEntry
        {
            callbackAction = callbackAction,
            timeToTrigger = Time.realtimeSinceStartup + firstDelay,
        });
    }

    public static bool IsTimerSet(TimerHandler timerHandler)
    {
        // False after the timer fires, because firing removes the entry while the handler stays
        // valid.
        return timerHandler.IsValid() && ComponentInstance.m_TimerHandlerMap.ContainsKey(timerHandler);
    }

    public static void ClearTimer(TimerHandler timerHandler)
    {
        if (timerHandler == null)
        {
            return;
        }
        if (ComponentInstance.m_TimerHandlerMap.ContainsKey(timerHandler))
        {
            ComponentInstance.m_TimerHandlerMap.Remove(timerHandler);
        }
        // The handler is invalidated even when no timer was pending.
        timerHandler.Invalidate();
    }

    public static float RemainingTime(TimerHandler timerHandler)
    {
        if (timerHandler == null)
        {
            return 0.0f;
        }
        TimerManagerEntry entry;
        // The result can be negative when a timer is due but not yet processed; a trigger at 12 s
        // read at 11.25 s gives 0.75. A null handler or a handler with no pending timer gives 0.
        return ComponentInstance.m_TimerHandlerMap.TryGetValue(timerHandler, out entry) ? entry.timeToTrigger - Time.realtimeSinceStartup : 0.0f;
    }
}
