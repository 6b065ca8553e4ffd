/*
 * Controls a sidebar with tabbed panels through static members filled in by its scene instance.
 * Awake finds the "Background" and "ContentPanel" children and hides them. Show reveals them,
 * activates one tab's panel and triggers the animator, while Hide only triggers it. LateUpdate
 * watches for the "Shown" or "Hidden" state. On Hidden it clears the active tab and hides
 * everything; in either state it runs a one-shot callback.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SidebarUIController : MonoBehaviour
{
    public const int NO_TAB = -1;

    // Display sidebar animation.
    private static Animator s_Animator;
    private static Action s_OnAnimationComplete;

    // Content panel.
    private static GameObject s_Background;
    private static GameObject s_ContentPanel;

    /// <summary>
    /// NO_TAB (-1) means no panel is active.
    /// </summary>
    public static int ActiveTabId { get; private set; }

    void Awake()
    {
        ActiveTabId = NO_TAB;
        s_Background = transform.Find("Background").gameObject;
        s_ContentPanel = transform.Find("ContentPanel").gameObject;
        s_Background.SetActive(false);
        s_ContentPanel.SetActive(false);
    }
    void OnEnable()
    {
        s_Animator = GetComponent<Animator>();
    }
    void OnDisable()
    {
        s_Animator = null;
    }
    void LateUpdate()
    {
        var currentState = s_Animator.GetCurrentAnimatorStateInfo(0);
        if (!currentState.IsName("Shown") && !currentState.IsName("Hidden")) 
        {
            return;
        }
        else if (currentState.IsName("Hidden"))
        {
            // This runs every frame while the animator rests in Hidden, so the panels stay off
            // until the next Show.
            ActiveTabId = NO_TAB;
            s_Background.SetActive(false);
            s_ContentPanel.SetActive(false);
            DeactivateAllPanels();
        }

        if (s_OnAnimationComplete == null)
        {
            return;
        }
        s_OnAnimationComplete();
        s_OnAnimationComplete = null;
    }

    static void DeactivateAllPanels()
    {
        for (int i = 0; i < s_ContentPanel.transform.childCount; ++i)
        {
            s_ContentPanel.transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    static void ActivatePanel(int tabId)
    {
        // The tab id is a child index of the content panel: tab 2 turns on its third child.
        s_ContentPanel.transform.GetChild(tabId).gameObject.SetActive(true);
    }

    public static void SetActiveTab(int tabId)
    {
        ActiveTabId = tabId;
        DeactivateAllPanels();
        ActivatePanel(tabId);
    }
    public static bool IsTabActive(int tabId)
    {
        return ActiveTabId == tabId;
    }

    public static void Show(int tabId, Action onAnimationComplete = null)
    {
        s_Background.SetActive(true);
        s_ContentPanel.SetActive(true);
        SetActiveTab(tabId);

        s_OnAnimationComplete = onAnimationComplete;
        s_Animator.SetTrigger("Show");
    }
    public static void Hide(int tabId, Action onAnimationAction = null)
    {
        // The panels stay active during the hide animation, and LateUpdate turns them off once
        // Hidden is reached.
        s_OnAnimationComplete = onAnimationAction;
        s_Animator.SetTrigger("Hide");
    }

    public static bool IsShown()
    {
        // Returns false while the sidebar animates between states, or when there is no live
        // animator.
        return (s_Animator != null) && s_Animator.GetCurrentAnimatorStateInfo(0).IsName("Shown");
    }
    public static bool IsHidden()
    {
        return (s_Animator != null) && s_Animator.GetCurrentAnimatorStateInfo(0).IsName("Hidden");
    }
}
