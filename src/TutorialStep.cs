using UnityEngine;
using System.Collections;

public abstract class TutorialStep : System.Collections.IEnumerator
{
    private float m_ElapsedTime;
    public abstract bool IsDone();
    public float m_MinTimeToSkip = 0.3f;

    public object Current
    {
        get { return null; }
    }

    public virtual void Tick(TutorialContext ctx)
    {
        m_ElapsedTime += Time.deltaTime;
    }

    /// <summary>
    /// A coroutine running this step resumes each frame until IsDone returns true.
    /// </summary>
    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {
    }

    public virtual bool IsInteractable() { return false; }

    /// <summary>
    /// Time only accrues in Tick, and must exceed the minimum strictly.
    /// </summary>
    public virtual bool ProcessSkipAction() { return m_ElapsedTime > m_MinTimeToSkip; }
}
