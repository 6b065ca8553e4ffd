using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook social id provider: signs in and out with FB, connects the backend with the access
/// token, and fills the user info with the Facebook name and picture when the backend asks.
/// </summary>
public class FacebookController : MonoBehaviour, SocialIdProviderRequestBus.IHandler
{
    /// <summary>
    /// The picture is requested square, at this size in pixels.
    /// </summary>
    const int PICTURE_SIZE = 128;

    public static bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    protected void Awake()
    {
        // Lives in the persistent objects, so the backend can ask it on every scene.
        DontDestroyOnLoad(gameObject);
    }

    protected void OnEnable()
    {
        SocialIdProviderRequestBus.Connect(this);
    }

    protected void OnDisable()
    {
        SocialIdProviderRequestBus.Disconnect(this);
    }

    /// <summary>
    /// A cancelled or failed login leaves the player signed out and raises nothing.
    /// </summary>
    public static void Login()
    {
        if (FB.IsLoggedIn)
        {
            return;
        }

        FB.LogInWithReadPermissions(new List<string> { "public_profile" }, (result) =>
        {
            if (result.Cancelled)
            {
                Debug.Log("[FacebookController] Login cancelled by the user.");
                return;
            }
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("[FacebookController] Login failed with error: " + result.Error);
                return;
            }

            // The backend loads the user info again once connected, which asks for LoadUserInfo.
            Backend.AddFacebookLogin(result.AccessToken.TokenString);
            SocialIdProviderBus.Broadcast(SocialIdProviderBus.Events.OnLogin);
        });
    }

    public static void Logout()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        // Signed out first, so the backend's re-authentication finds no social login.
        FB.LogOut();
        Backend.RemoveFacebookLogin();
        SocialIdProviderBus.Broadcast(SocialIdProviderBus.Events.OnLogout);
    }

    #region SocialIdProviderRequestBus requests

    public void LoadUserInfo()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }

        FB.API("/me?fields=first_name,last_name", HttpMethod.GET, (result) =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("[FacebookController] Failed to load the user's name with error: " + result.Error);
                return;
            }
            var userInfo = Backend.UserInfoService.userInfo;
            userInfo.firstName = result.ResultDictionary["first_name"] as string;
            userInfo.lastName = result.ResultDictionary["last_name"] as string;
        });

        FB.API("/me/picture?width=" + PICTURE_SIZE + "&height=" + PICTURE_SIZE, HttpMethod.GET, (result) =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("[FacebookController] Failed to load the user's picture with error: " + result.Error);
                return;
            }
            // The photo setter caches the picture under the user's photoUrl.
            var texture = result.Texture;
            Backend.UserInfoService.userInfo.photo = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        });
    }

    public bool IsSocialIdProviderLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public string GetAccessToken()
    {
        return FB.IsLoggedIn ? AccessToken.CurrentAccessToken.TokenString : null;
    }

    #endregion
}
