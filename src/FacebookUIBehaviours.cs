/*
 * Keeps the social login buttons and the profile picture in step with the login state, the backend
 * state and the user info. It listens on three event buses, but only while enabled. Each event
 * updates only the part it concerns.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookUIBehaviours : MonoBehaviour, SocialIdProviderBus.IHandler, BackendBus.IHandler, UserInfoBus.IHandler
{
    public Button connectButton;
    public Button disconnectButton;

    public Image profilePictureImage;

    /// <summary>
    /// Both buttons are optional; an unassigned reference tests false. Listeners are added once
    /// here rather than in OnEnable, so re-enabling does not stack them.
    /// </summary>
    protected void Awake()
    {
        if(connectButton)
            connectButton.onClick.AddListener(OnLogginButtonClick);

        if(disconnectButton)
            disconnectButton.onClick.AddListener(OnLogoutButtonClick);
    }

	/// <summary>
	/// Events raised while the component was disabled are missed. On enable it therefore reads the
	/// login state, backend state and photo directly.
	/// </summary>
	protected void OnEnable ()
	{
	    SocialIdProviderBus.Connect(this);
	    BackendBus.Connect(this);
	    UserInfoBus.Connect(this);
        
	    if(connectButton)
	        connectButton.gameObject.SetActive(!FacebookController.IsLoggedIn);
        
	    if(disconnectButton)
	        disconnectButton.gameObject.SetActive(FacebookController.IsLoggedIn);

        HandleBackendState(Backend.CurrentState);
        RefreshUI();
	}

	protected void OnDisable ()
	{
        SocialIdProviderBus.Disconnect(this);
        BackendBus.Disconnect(this);
        UserInfoBus.Disconnect(this);
    }

    protected void OnLogginButtonClick()
    {
        SoundManager.Click();
        FacebookController.Login();
    }

    protected void OnLogoutButtonClick()
    {
        SoundManager.Click();
        FacebookController.Logout();
    }

    /// <summary>
    /// Outside the Ready state, the picture keeps its current sprite; the photo is read from user
    /// info only once the backend is Ready.
    /// </summary>
    void RefreshUI()
    {
        if (profilePictureImage)
        {
            if (Backend.CurrentState != Backend.State.Ready)
            {
                Debug.Log("[FacebookUIBehaviours] RefreshUI - Backend's state is not ready [" + Backend.CurrentState + "], just ignoring.");
                return;
            }

            profilePictureImage.sprite = Backend.UserInfoService.userInfo.photo;
        }
    }

    /// <summary>
    /// Only Initializing and Unknown disable the buttons. For example, Disconnected still leaves
    /// both clickable.
    /// </summary>
    void HandleBackendState(Backend.State newBackendState)
    {
        bool enableSocialActions = newBackendState != Backend.State.Initializing && newBackendState != Backend.State.Unknown;

        connectButton.interactable = enableSocialActions;
        disconnectButton.interactable = enableSocialActions;
    }

    #region SocialIdProviderBus event listeners

    public void OnLogin()
    {
        Debug.Log("Logged in");
        if(connectButton)
            connectButton.gameObject.SetActive(false);
        
        if(disconnectButton)
            disconnectButton.gameObject.SetActive(true);
    }

    public void OnLogout()
    {
        Debug.Log("Logged out");
        if (connectButton)
            connectButton.gameObject.SetActive(true);

        if (disconnectButton)
            disconnectButton.gameObject.SetActive(false);
    }

    #endregion

    #region BackendBus event listeners

    /// <summary>
    /// Only the new state matters here; it sets the buttons' interactivity and may load the photo.
    /// </summary>
    public void OnStateChange(Backend.State oldSate, Backend.State newState)
    {
        HandleBackendState(newState);
        RefreshUI();
    }

    #endregion

    #region UserInfoBus event listeners

    public void OnAccountIdChange()
    {
    }

    public void OnNameChange()
    {
    }

    public void OnPhotoChange()
    {
        RefreshUI();
    }

    public void OnNumDiamondsChange()
    {
    }

    public void OnDecksChange()
    {
    }

    public void OnInfoChange()
    {
    }

    #endregion
}
