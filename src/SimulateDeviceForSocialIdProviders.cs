/*
 * Loads the scene named by nextScene as soon as the component starts. Its social-login handler
 * methods and OnDestroy do nothing, so bus events are ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SimulateDeviceForSocialIdProviders : MonoBehaviour, SocialIdProviderBus.IHandler
{
    public string nextScene = "PersistentObjects";


    // Use this for initialization
    private IEnumerator Start ()
    {
        SceneManager.LoadScene(nextScene);
        yield break;
    }

    private void OnDestroy()
    {
    }

    public void OnLogin()
    {
    }
    
    public void OnLogout()
    {
    }
}
