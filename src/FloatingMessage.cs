/*
 * Shows a modal message by loading its scene additively and filling it from parameters stored
 * before the load. When the scene's instance wakes, it registers itself as the static instance,
 * copies the texts and sprites into its widgets, and wires both buttons. Either button plays the
 * "End" animation. The end of that animation calls OnEndAnimationComplete, and the next LateUpdate
 * unloads the scene and reports through onEndAction whether OK was pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Animator))]
public class FloatingMessage : MonoBehaviour
{
    public Text titleContent;
    public Image messageImage;
    public Text messageContent;
    public Button okButton;
    public Text okButtonText;
    public Image okButtonIcon;
    public Button closeButton;

    private Animator m_Animator;
    /// <summary>
    /// Set by OnEndAnimationComplete and cleared by LateUpdate, which does the actual unload.
    /// </summary>
    private bool m_UnloadSceneRequested;
    private bool okButtonClicked;

    private static FloatingMessage s_Instance;
    private static FloatingMessageParams s_FloatingMessageParams;

    void Awake()
    {
        s_Instance = this;
        
        m_Animator = GetComponent<Animator>();

        if (s_FloatingMessageParams.title != null)
        {
            titleContent.text = s_FloatingMessageParams.title;
        }

        titleContent.text = s_FloatingMessageParams.title;

        messageImage.sprite = s_FloatingMessageParams.icon;
        messageContent.text = s_FloatingMessageParams.message;

        // Widgets that would be empty are hidden. For example, a plain-text message has no icon,
        // so its image object is turned off.
        messageImage.gameObject.SetActive(messageImage.sprite != null);
        messageContent.gameObject.SetActive(!string.IsNullOrEmpty(messageContent.text));

        okButton.onClick.AddListener(OnOkButtonClicked);
        okButtonText.text = s_FloatingMessageParams.buttonMessage;
        okButtonIcon.sprite = s_FloatingMessageParams.buttonIcon;
        okButtonIcon.gameObject.SetActive(okButtonIcon.sprite != null);
        // hasButtonMessage defaults to true, so the OK button shows unless the caller clears it.
        okButton.gameObject.SetActive(s_FloatingMessageParams.hasButtonMessage);

        closeButton.onClick.AddListener(OnCloseButtonClicked);
    }
    void OnDestroy()
    {
        s_Instance = null;
    }
    void LateUpdate()
    {
        if (!m_UnloadSceneRequested)
        {
            return;
        }
        // The callback runs in the same frame the unload is requested, with true only when the OK
        // button closed the message. The flag is cleared so both happen once.
        m_UnloadSceneRequested = false;
        SceneManager.UnloadSceneAsync("FloatingMessage-2.0"); 
        if (s_FloatingMessageParams.onEndAction != null)
        {
            s_FloatingMessageParams.onEndAction(okButtonClicked);
        }
    }

    private void OnOkButtonClicked()
    {
        okButtonClicked = true;
        RequestClose();
    }
    private void OnCloseButtonClicked()
    {
        okButtonClicked = false;
        RequestClose();
    }

    private void RequestClose()
    {
        m_Animator.SetTrigger("End");
    }
    public void OnEndAnimationComplete()
    {
        m_UnloadSceneRequested = true;
    }

    public static void Show(FloatingMessageParams parameters)
    {
        // The parameters sit in a static field because the instance doesn't exist until the scene
        // loads and its Awake reads them. A second Show before then replaces them.
        s_FloatingMessageParams = parameters;
        SceneManager.LoadSceneAsync("FloatingMessage-2.0", LoadSceneMode.Additive);
    }
    public static void ShowPlainTextMessage(string title, string message, string buttonLabel)
    {
        var floatingMessageParams = new FloatingMessageParams
        {
            title = title,
            message = message,
            buttonMessage = buttonLabel
        };
        Show(floatingMessageParams);
    }
    /// <summary>
    /// These static updaters need a live instance. IsShown reports whether the scene's Awake has
    /// run and OnDestroy has not.
    /// </summary>
    public static void UpdateMessageText(string newText)
    {
        s_Instance.messageContent.text = newText;
    }
    public static void UpdateMessageButton(bool hasButton, string buttonLabel = "OK")
    {
        s_Instance.okButton.gameObject.SetActive(hasButton);
        if (hasButton)
        {
            s_Instance.okButtonText.text = buttonLabel;   
        }
    }
    public static bool IsShown()
    {
        return s_Instance != null;
    }
}
