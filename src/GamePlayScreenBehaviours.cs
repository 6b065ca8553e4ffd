/*
 * Shows the invalid-move message for a given time, then plays its Hide animation before hiding it.
 * A flag stays set for the whole coroutine, so calls made while the message is up do nothing.
 * Disabling the screen resets both the message and the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayScreenBehaviours : ScreenBehaviours
{
    [Header("Gameplay")]
    public GameObject invalidMoveMessage;

    private bool m_MessageVisible = false;

    /// <summary>
    /// Calls made while a message is showing are dropped; they neither restart nor extend it.
    /// </summary>
    public void InvalidMove(float duration)
    {
        if (!m_MessageVisible)
        {
            StartCoroutine(InvalidMoveCoroutine(duration));
        }
    }

    /// <summary>
    /// Deactivating the screen stops the coroutine, so the message is hidden and may start again.
    /// </summary>
    private void OnDisable()
    {
        invalidMoveMessage.SetActive(false);
        m_MessageVisible = false;
    }

    private IEnumerator InvalidMoveCoroutine(float duration)
    {
        m_MessageVisible = true;
        invalidMoveMessage.SetActive(true);

        const float animationTransitionTime = 0.32f;
        // The Hide transition fits inside duration: a 2.0 s call shows the message for 1.68 s,
        // then waits 0.32 s for Hide to play before deactivating it.
        float waitTime = duration - animationTransitionTime;

        yield return new WaitForSeconds(waitTime);

        Animator animator = invalidMoveMessage.GetComponent<Animator>();
        if (animator)
        {
            animator.SetTrigger("Hide");
        }
        else
        {
            Debug.LogError("[GamePlayScreenBehaviours] Didn't find an Animator component in the invalidMoveMessage GameObject.");
        }

        yield return new WaitForSeconds(animationTransitionTime);

        invalidMoveMessage.SetActive(false);
        m_MessageVisible = false;
    }
}
