/*
 * Asks whether to play the tutorial. Both answers store the tutorial preference. Yes loads the
 * gameplay scene through the loading screen, with a tutorial payload, once deck 0 is loaded. No
 * and Close play the "End" animation; OnEndAnimationComplete then sets a flag. LateUpdate sees the
 * flag, unloads this scene and, only after No, loads the pre-game scene additively.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Animator))]
public class TutorialConfirmationScreenBehaviour : MonoBehaviour
{
    [SerializeField] private Button m_YesButton;
    [SerializeField] private Button m_NoButton;
    [SerializeField] private Button m_CloseButton;
    
    // Gameplay
    private Animator m_Animator;
    private bool m_UnloadSceneRequested;
    /// <summary>
    /// Set only by No, so Close unloads the screen without loading the pre-game scene.
    /// </summary>
    private bool m_LoadPreGameOnUnload;

    // Life cycle methods

    private void Awake()
    {
        m_Animator = GetComponent<Animator>();
        m_YesButton.onClick.AddListener(YesClicked);
        m_NoButton.onClick.AddListener(NoClicked);
        m_CloseButton.onClick.AddListener(RequestClose);
    }

    private void LateUpdate()
    {
        if (!m_UnloadSceneRequested)
        {
            return;
        }

        // The flag is cleared so the unload, and the pre-game load, are requested once.
        m_UnloadSceneRequested = false;
        // The name must match the loaded scene's name for the unload to find it.
        SceneManager.UnloadSceneAsync("TutorialConfirmation");
        if (m_LoadPreGameOnUnload)
        {
            // Loaded additively, so it joins the scenes already loaded.
            SceneManager.LoadSceneAsync("PreGame-2.0", LoadSceneMode.Additive);
        }
    }

    // Framework

    private void YesClicked()
    {
        // Yes also writes the preference, so either answer records it.
        ClearTutorialRequirement();
        SoundManager.Click();

        LoadingScreen.LoadingScreenParams = new LoadingScreenParams()
        {
            levelToLoad = "GamePlay-2.0",
            isLoadingDone = () => DeckManager.IsDeckLoaded(0),
            payload = new GameplayScenePayload { playTutorial = true }
        };
        
        LoadingScreen.LoadNewLevel();
    }
    
    private void NoClicked()
    {
        // Set before the close starts, so LateUpdate sees it when the flag arrives.
        m_LoadPreGameOnUnload = true;
        ClearTutorialRequirement();
        RequestClose();
    }

    private void RequestClose()
    {
        SoundManager.Click();
        m_Animator.SetTrigger("End");
    }

    private void ClearTutorialRequirement()
    {
        // Stores 1 under the tutorial key, and Save writes the preferences to storage immediately.
        PlayerPrefs.SetInt("melvevia4.player.playetutorial", 1);
        PlayerPrefs.Save();
    }

    // Animation

    public void OnEndAnimationComplete()
    {
        // Only sets the flag; the unload itself waits for LateUpdate.
        m_UnloadSceneRequested = true;
    }
}
