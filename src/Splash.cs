/*
 * Fades every logo in, holds it, and fades it out, timed from when the scene loaded, then loads
 * nextLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    public string nextLevel = string.Empty;
    public Image[] logoList = new Image[0];
    public float fadeInDuration;
    public float visibleDuration;
    public float fadeOutDuration;

	private void Update ()
    {
        float elapsedSeconds = Time.timeSinceLevelLoad;
        float visibility;

		if (elapsedSeconds < fadeInDuration + visibleDuration)
        {
            // Lerp clamps, so alpha reaches 1 after fadeInDuration and stays there through
            // visibleDuration. With a fade-in of 1 and a visible time of 2, 0.5 s gives 0.5, and 2
            // s still gives 1.
            visibility = Mathf.Lerp (0, 1, elapsedSeconds / fadeInDuration);
        }
        else if (
            elapsedSeconds <
            fadeInDuration + visibleDuration + fadeOutDuration)
        {
            float elapsedFadeOut =
                elapsedSeconds - (fadeInDuration + visibleDuration);

            // With a fade-out of 1 starting after those 3 s, 3.5 s gives 0.5.
            visibility =
                Mathf.Lerp (1, 0, 
                    elapsedFadeOut / fadeOutDuration);
        }
        else
        {
            LoadNextLevel ();
            return;
        }

        foreach (Image logo in logoList)
        {
            Color color = logo.color;
            color.a = visibility;
            logo.color = color;
        }
	}

    private void LoadNextLevel ()
    {
        Debug.Log ("=== FROM Splash TO ==>> " + nextLevel);
        SceneManager.LoadScene (nextLevel);
    }
}
