/*
 * Settings screen, stacked through ScreenBehaviours, that maps three volume sliders to
 * SoundManager levels in dB and offers closing and a tutorial run. The sliders work in volume
 * units: each reads the stored dB level in Awake and writes its value back as dB on every change.
 * Closing goes through MarketAnimationController and blocks input while the screen animates away.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class SettingsBehaviour : ScreenBehaviours
{
    [Header("Settings Behaviour References")]
    public Button backgroundButton;
    public Button mainButton;
    public Button playTutorialButton;
    public Slider musicVolumeSlider;
    public Slider specialFxVolumeSlider;
    public Slider voicesVolumeSlider;

    protected override void Awake()
    {
        base.Awake();

        //-- Buttons ---------------------------------------------------------------
        backgroundButton.onClick.AddListener(OnBackgroundClick);
        mainButton.onClick.AddListener(OnCloseClick);
        playTutorialButton.onClick.AddListener(OnPlayTutorialClick);

        //-- Sliders ---------------------------------------------------------------
        float minVolumeAccepted = SoundManager.ConvertFromDbToVolume(SoundManager.SOUND_MIN_DB);
        float maxVolumeAccepted = SoundManager.ConvertFromDbToVolume(SoundManager.SOUND_MAX_DB);

        // Music Energy
        musicVolumeSlider.minValue = minVolumeAccepted;
        musicVolumeSlider.maxValue = maxVolumeAccepted;
        musicVolumeSlider.value = SoundManager.ConvertFromDbToVolume(SoundManager.GetSound());
        // The listener is added after the value is set, so loading the stored level does not write
        // it straight back.
        musicVolumeSlider.onValueChanged.AddListener(OnSoundSliderChanged);

        // SFX
        specialFxVolumeSlider.minValue = minVolumeAccepted;
        specialFxVolumeSlider.maxValue = maxVolumeAccepted;
        specialFxVolumeSlider.value = SoundManager.ConvertFromDbToVolume(SoundManager.GetSfx());
        specialFxVolumeSlider.onValueChanged.AddListener(OnSpecialFxChanged);

        // Voices 
        voicesVolumeSlider.minValue = minVolumeAccepted;
        voicesVolumeSlider.maxValue = maxVolumeAccepted;
        voicesVolumeSlider.value = SoundManager.ConvertFromDbToVolume(SoundManager.GetVoices());
        voicesVolumeSlider.onValueChanged.AddListener(OnVoicesChanged);
    }

    private void OnSoundSliderChanged(float value)
    {
        SoundManager.SetSound(SoundManager.ConvertFromVolumeToDb(value));
    }

    private void OnSpecialFxChanged(float value)
    {
        SoundManager.SetSfx(SoundManager.ConvertFromVolumeToDb(value));
    }

    private void OnVoicesChanged(float value)
    {
        SoundManager.SetVoices(SoundManager.ConvertFromVolumeToDb(value));
    }

    private void OnBackgroundClick()
    {
        MarketAnimationController.Close(MarketAnimationController.MarketType.Settings);
        // Blocks input for the default time so that further clicks don't reach the closing screen.
        BlockInput();
    }

    private void OnCloseClick()
    {
        SoundManager.Click();

        MarketAnimationController.Close(MarketAnimationController.MarketType.Settings);
        BlockInput();
    }

    private void OnPlayTutorialClick()
    {
        SoundManager.Click();

        // Same parameters as the pre-game Play button, except that playTutorial is true.
        LoadingScreen.LoadingScreenParams = new LoadingScreenParams
        {
            levelToLoad = "GamePlay-2.0",
            isLoadingDone = () => DeckManager.IsDeckLoaded(0),
            payload = new GameplayScenePayload
            {
                playTutorial = true
            }
        };

        LoadingScreen.LoadNewLevel();
    }
}
