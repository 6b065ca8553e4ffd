/*
 * Captures the main camera into a screen-sized render texture, saves the capture as a PNG and
 * previews it on the publish canvas. Confirming the preview hands the file to NativeShare.
 * Screenshot starts the DoCapture coroutine, which redirects the camera, runs the caller's pre
 * hook, waits for the frame to render, restores the camera, runs the post hook, flashes a white
 * overlay, reads the pixels and saves them. A successful save shows the preview; a failed one
 * shows the message canvas. The close buttons and the confirm button all return to the game screen
 * with both canvases hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenCanvasBehaviours : MonoBehaviour
{
    [SerializeField][Header("Share screen UI references")]
    private Button shareConfirmButton;
    [SerializeField] private Button shareCloseButton;
    [SerializeField] private Image captureImage;
    [SerializeField] private Image overlay;
    [SerializeField] private Text message;
    [SerializeField] private Button messageCloseButton;

    [Header("Canvas references")] 
    [SerializeField] private GameObject canvasPublish;
    [SerializeField] private GameObject canvasMessage;

    // Gameplay
    private RenderTexture m_RenderTarget;
    /// <summary>
    /// Built once in Awake, so every capture writes to the same path.
    /// </summary>
    private string m_ScreenshotFilename;
    
    // Life cycle methods

    protected void Awake()
    {
        // Add event handling for UI element events
        shareConfirmButton.onClick.AddListener(OnShareConfirmButtonClicked);
        shareCloseButton.onClick.AddListener(OnShareCloseButtonClicked);
        messageCloseButton.onClick.AddListener(OnMessageCloseButtonClicked);

        // Hide this canvas at start
        canvasPublish.SetActive(false);
        canvasMessage.SetActive(false);
        overlay.gameObject.SetActive(false);

        // Screenshot config
        m_RenderTarget = new RenderTexture(Screen.width, Screen.height, -1);
        m_ScreenshotFilename = Application.persistentDataPath + "/D4_Screenshot.png";
    }

    // Framework

    public void Screenshot(Action preScreenshot, Action postScreenshot = null)
    {
        SoundManager.Click();
        // Runs as a coroutine because the capture must wait for the end of the frame.
        StartCoroutine(DoCapture(preScreenshot, postScreenshot));
    }
    
    private void OnShareConfirmButtonClicked()
    {
        SoundManager.Click();
        NativeShare.Share(string.Empty, m_ScreenshotFilename, string.Empty, string.Empty, "image/*", true, "Melvevia4");
        ShowGameScreen();
    }

    private void OnShareCancelButtonClicked()
    {
        SoundManager.Click();
        ShowGameScreen();
    }
    
    private void OnShareCloseButtonClicked()
    {
        SoundManager.Click();
        ShowGameScreen();
    }

    private void OnMessageCloseButtonClicked()
    {
        SoundManager.Click();
        ShowGameScreen();
    }
    
    private IEnumerator DoCapture(Action preScreenshot, Action postScreenshot)
    {
        // While targetTexture is set, the camera renders into m_RenderTarget and not to the
        // screen. The pre hook runs inside that frame, so changes it makes appear in the capture.
        Camera.main.targetTexture = m_RenderTarget; // From now on, render to the target
        
        if (preScreenshot != null)
            preScreenshot();

        // Resumes once this frame has been rendered into the target.
        yield return new WaitForEndOfFrame();
    
        // Setting targetTexture to null restores rendering to the screen, so any changes the post
        // hook makes come after the capture.
        Camera.main.targetTexture = null; // Back to normal rendering
        
        if (postScreenshot != null)
            postScreenshot();
        
        ShowScreenshotOverlay();
        
        // ReadPixels copies from the active render texture, so the target must be made active
        // first and then reset to null.
        RenderTexture.active = m_RenderTarget;
        // RGB24 has no alpha channel, and false requests no mipmaps.
        Texture2D snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // Apply uploads the read pixels so the sprite shows them.
        snap.Apply();
        RenderTexture.active = null;

        // Lets one frame pass before the PNG encoding and file write.
        yield return null;
        
        if (SaveScreenshot(snap))
        {
            captureImage.sprite = Sprite.Create(
                snap, 
                new Rect(0, 0, snap.width, snap.height),
                new Vector2(0.5f, 0.5f));
            // Keeps the preview's height and sets its width from the screen's aspect. Example:
            // height 800 on a 1920x1080 screen gives 800 * 1920 / 1080 ≈ 1422.
            captureImage.rectTransform.sizeDelta = new Vector2(captureImage.rectTransform.rect.height * Screen.width / Screen.height, captureImage.rectTransform.rect.height);
            ShowPublishScreen();
        }
        else
        {
            ShowErrorMessageScreen();
        }
    }
    
    /// <summary>
    /// Shows the preview and hides the message, so only one canvas is visible.
    /// </summary>
    public void ShowPublishScreen()
    {
        canvasPublish.SetActive(true);
        canvasMessage.SetActive(false);
    }
    
    /// <summary>
    /// Shows the message and hides the preview.
    /// </summary>
    public void ShowErrorMessageScreen()
    {
        canvasMessage.SetActive(true);
        canvasPublish.SetActive(false);
    }
    
    private void ShowGameScreen()
    {
        canvasPublish.SetActive(false);
        canvasMessage.SetActive(false);
    }

    /// <summary>
    /// Sets the overlay to opaque white at once, then fades its alpha to zero over 1.5 seconds as a
    /// flash.
    /// </summary>
    private void ShowScreenshotOverlay()
    {
        overlay.gameObject.SetActive(true);
        overlay.color = Color.white;
        overlay.CrossFadeAlpha(1f, 0f, false);
        overlay.CrossFadeAlpha(0f, 1.5f, false);
    }
    
    private bool SaveScreenshot(Texture2D texture)
    {
        // FileMode.Create replaces any existing file, so each save overwrites the previous
        // screenshot.
        FileStream file = File.Open(m_ScreenshotFilename, FileMode.Create);
        if (file == null)
        {
            Debug.LogError("[ShareScreenCanvasBehaviours] Error: unable to create file " + m_ScreenshotFilename);
            return false;
        }
        
        BinaryWriter writer = new BinaryWriter(file);
        // The whole image is encoded to PNG bytes in memory before it is written.
        byte[] imageContent = texture.EncodeToPNG();
        writer.Write(imageContent);

        file.Close();
        
        return true;
    }
}
