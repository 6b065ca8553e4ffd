using System;
using System.Collections;
using TutorialUtils;
using UnityEngine;

namespace TutorialUtils
{

    /// <summary>
    /// Counts frame time up to a fixed duration and only advances when its owner calls Tick each
    /// frame.
    /// </summary>
    public class TimeCounter 
    {
        private float m_CurrentTime;
        private float m_Duration;

        public TimeCounter(float duration)
        {
            this.m_CurrentTime = 0f;
            this.m_Duration = duration;
        }

        public void Tick()
        {
            this.m_CurrentTime += Time.deltaTime;
        }

        public float Progress()
        {
            // Capped at 1, e.g. 3s into a 2s duration gives 1, not 1.5.
            return Mathf.Min(this.m_CurrentTime / this.m_Duration, 1f);
        }

        public bool IsDone()
        {
            // A zero or negative duration counts as done before any tick.
            return this.m_CurrentTime >= this.m_Duration;
        }
    }

    // A coroutine operation that will be executed for a given duration.
    public class TaskOperation : IEnumerator
    {
        public float m_Duration;    // The operation's expected duration.
        private float m_ElapsedTime;  // To be incremented with for m_Duration.

        /// <summary>
        /// The defaults are no-ops, and the Call helpers also accept null, so unset callbacks are
        /// skipped.
        /// </summary>
        public Action<float> m_OnTickCb = percentage => {};  // called within Tick().
        public Action m_OnCompleteCb = () => {};  // will be called when Tick() ends.

        void CallTickCb(float progress)
        {
            if (this.m_OnTickCb != null)
                this.m_OnTickCb(progress);
        }

        void CallOnCompleteCb()
        {
            if (this.m_OnCompleteCb != null)
                this.m_OnCompleteCb();
        }

        // Returns false if the operation's ended.
        // It must be called within every game cycle.
        public bool Tick()
        {
            // If the duration is not valid, just tell the user that we're done.
            if (this.m_Duration <= Mathf.Epsilon)
            {
                // Zero or negative durations complete on the first call without ever calling the
                // tick callback.
                this.CallOnCompleteCb();
                return false;
            }

            this.m_ElapsedTime += Time.deltaTime;
            // Completion fires on every call once elapsed time reaches the duration, so callers
            // stop after false. The tick callback never receives 1.
            if (this.m_ElapsedTime >= this.m_Duration)
            {
                this.CallOnCompleteCb();
                return false;
            }

            // Lets call user back and tell him the operation's progress.
            float progress = Mathf.Min(1f, this.m_ElapsedTime/this.m_Duration);
            // e.g. 0.5s elapsed of a 2s duration reports 0.25.
            this.CallTickCb(progress);
            return true;

        }
        // From IEnumerator

        // This is required for a generic coroutine to be attached.
        public object Current 
        {
            // Null lets the coroutine resume on the next frame, one Tick per frame.
            get { return null; }
        }

        // Queried by coroutine when in order to decide whether we should
        // update this operation or not.
        public bool MoveNext()
        {
            // Each call adds one frame's deltaTime, so it must run only once per frame.
            return this.Tick();
        }

        public void Reset()
        {
            // Only elapsed time is cleared. Duration and callbacks stay, so the same operation can
            // run again.
            this.m_ElapsedTime = 0f;
        }
    }



}
