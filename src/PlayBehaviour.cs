/*
 * Play button handler that opens a scene additively: the pre-game screen when the stored tutorial
 * flag is 1, otherwise the tutorial confirmation.
 */
using UnityEngine;
using UnityEngine.UI;


public class PlayBehaviour : MonoBehaviour {

    public Button playButton; 

    void Awake()
    {
        playButton.onClick.AddListener(OnPlayClick);
    }

    void OnPlayClick()
    {
        SoundManager.Click();

        // GetInt returns 0 for a missing key, so without a stored flag this goes to the
        // confirmation.
        if (PlayerPrefs.GetInt("melvevia4.player.playetutorial") == 1)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("PreGame-2.0", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("TutorialConfirmation", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
    }
}
