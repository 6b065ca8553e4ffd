/*
 * Pre-game popup that starts a match or closes itself. Play commits any pending diamond changes
 * and hands the gameplay scene to the loading screen, which treats loading as done once deck 0 is
 * loaded. Closing plays the Hide animation and unloads this additive scene after it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Assertions;

[RequireComponent(typeof(DiamondsBehaviours))]
public class PreGameBehaviours : ScreenBehaviours
{
    public Animator mainAnimator;
    public Button backgroundButton;
    public Button closeButton;
    public Button playButton;

    protected override void Awake()
    {
        base.Awake();

        backgroundButton.onClick.AddListener(OnBackgroundClick);
        closeButton.onClick.AddListener(OnCloseClick);
        playButton.onClick.AddListener(OnPlayClick);
    }

    private void OnPlayClick()
    {
        SoundManager.Click();

        DiamondsBehaviours diamondsBehaviours = GetComponent<DiamondsBehaviours>();

        // Changes are committed only while the diamond component is enabled.
        if (diamondsBehaviours.IsEnable())
        {
            diamondsBehaviours.CommitChanges();
        }

        LoadingScreen.LoadingScreenParams = new LoadingScreenParams
        {
            levelToLoad = "GamePlay-2.0",
            isLoadingDone = () => DeckManager.IsDeckLoaded(0),
            payload = new GameplayScenePayload
            {
                playTutorial = false
            }
        };

        LoadingScreen.LoadNewLevel();
    }

    private void OnBackgroundClick()
    {
        mainAnimator.SetTrigger("Hide");

        // First throws if the controller has no clip named Hide.
        AnimationClip hideAnimationClip = mainAnimator.runtimeAnimatorController.animationClips.First(clip => clip.name == "Hide");

        TimerHandler timerHandler = new TimerHandler();

        // Waits 1.2 times the clip length before unloading, e.g. a 0.5 s clip gives 0.6 s, so Hide
        // has finished by then.
        TimerManager.SetTimer(timerHandler, () => {
            SceneManager.UnloadSceneAsync("PreGame-2.0"); 
        }, hideAnimationClip.length * 1.2f);
    }

    private void OnCloseClick()
    {
        SoundManager.Click();

        // Same closing path as a background click, plus the click sound.
        OnBackgroundClick();
    }
}
