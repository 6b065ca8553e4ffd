/*
 * Keeps one persistent audio manager that scripts reach through static methods, all of which go
 * through the instance set in Awake, so Awake must have run first. Volumes are stored in
 * PlayerPrefs under the key constants, which are also the mixers' exposed parameter names, and
 * Start pushes the saved values back into the mixers. One-shot effects share this object's
 * AudioSource routed to the SFX group. Music gets its own new GameObject with a fade-in component.
 * Click with a callback waits for the clip length plus 0.1 seconds before running the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]

public class SoundManager : MonoBehaviour {

    [Header("Default Audio Clips")]
    public AudioClip clickAudioClip;
    public AudioClip boostAudioClip;
    public AudioClip cardDrawedClip;
    public AudioClip cardPlacedClip;
    public AudioClip cardRotatedClip;
    public AudioClip cardWrongAudioClip;

    [Header("Mixer Groups")]
    public AudioMixerGroup soundMixerGroup;
    public AudioMixerGroup sfxMixerGroup;

    public enum MixerGroupType {
        Sound, Sfx
    }

    public static SoundManager instance { get; private set; }

    /// <summary>
    /// Each key is used both for PlayerPrefs and as the exposed mixer parameter name, so renaming
    /// one affects both.
    /// </summary>
    public const string SOUND = "soundVolume";
    public const string SFX = "sfxVolume";
    public const string VOICES = "voicesVolume";

    /// <summary>
    /// Volumes are in decibels, and the defaults of 0 dB leave the mixers unattenuated.
    /// </summary>
    public const float SOUND_DEFAULT = 0f;
    public const float SFX_DEFAULT = 0f;
    public const float VOICE_DEFAULT = 0f;

    public const float SOUND_MIN_DB = -80f;
    public const float SOUND_MAX_DB = 0f;

    AudioSource m_AudioSource;
    System.Action m_DoneAction;

    protected void Awake () {
        if (instance == null) {
            instance = this;
        }
        else {
            // A second instance only logs. instance keeps pointing at the first one, yet this
            // object is still kept across scene loads.
            Debug.LogError ("Only one SoundManager is allowed!");
        }
        DontDestroyOnLoad (gameObject);

        m_AudioSource = GetComponent <AudioSource> ();

    }

    protected void Start () {
        // Pushes saved or default volumes into the mixers, and each setter also writes the same
        // value back to PlayerPrefs.
        SetSound (GetSound ());
        SetSfx (GetSfx ());
        SetVoices (GetVoices ());
    }

    public static void SetSound (float volume) {
        PlayerPrefs.SetFloat (SOUND, volume);
        // Saves first and then sets the mixer parameter. Nothing clamps the value, so callers must
        // pass decibels within SOUND_MIN_DB..SOUND_MAX_DB.
        instance.soundMixerGroup.audioMixer.SetFloat (SOUND, volume);
    }

    public static void SetSfx (float volume) {
        PlayerPrefs.SetFloat (SFX, volume);
        instance.sfxMixerGroup.audioMixer.SetFloat (SFX, volume);
    }

    public static void SetVoices (float volume) {
        PlayerPrefs.SetFloat (VOICES, volume);
        // The voices parameter is looked up on the mixer behind the SFX group.
        instance.sfxMixerGroup.audioMixer.SetFloat (VOICES, volume);
    }

    /// <summary>
    /// Gets the sound volume.
    /// </summary>
    public static float GetSound (bool is_normalized=false) {
        // Returns the stored decibel value, or SOUND_DEFAULT when the key has never been saved;
        // is_normalized is not read.
        return GetSoundPrivate (SOUND, SOUND_DEFAULT);
    }

    /// <summary>
    /// Gets the SFX volume.
    /// </summary>
    public static float GetSfx (bool is_normalized=false) {
        return GetSoundPrivate (SFX, SFX_DEFAULT);
    }

    /// <summary>
    /// Gets the voices volume.
    /// </summary>
    public static float GetVoices () {
        return GetSoundPrivate (VOICES, VOICE_DEFAULT);
    }

    private static float GetSoundPrivate (string key, float vdefault) {
        return PlayerPrefs.GetFloat (key, vdefault);
    }

    /// <summary>
    /// Plays the music.
    /// </summary>
    /// <returns>The AudioSource that is playing the music.</returns>
    /// <param name="audioClip">The Music audio clip.</param>
    public static AudioSource PlayMusic (AudioClip audioClip, bool loop = true) {
        var soundObject = new GameObject ("MusicSound");
        var audioSource = soundObject.AddComponent <AudioSource>();
        // Routed to the music group. The caller receives the source, and nothing in this class
        // destroys its GameObject.
        audioSource.outputAudioMixerGroup = instance.soundMixerGroup;
        audioSource.clip = audioClip;

        if (loop) {
            audioSource.loop = true;
        }

        soundObject.AddComponent <SoundFadeInEffect>();
        audioSource.Play ();
        return audioSource;

    }

    /// <summary>
    /// Plays the sfx once. This should be used when playing a SFX that is not loop.
    /// </summary>
    /// <param name="audioClip">Audio clip.</param>
    public static void PlaySfx (AudioClip audioClip) {
        // Every one-shot call resets the shared source's output group before playing, so all of
        // them play on the SFX group.
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        instance.m_AudioSource.PlayOneShot (audioClip);
    }

    public static void CardDrawed () {
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        instance.m_AudioSource.PlayOneShot (instance.cardDrawedClip);
    }

    public static void CardPlaced () {
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        instance.m_AudioSource.PlayOneShot (instance.cardPlacedClip);
    }

    public static void CardRotated () {
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        instance.m_AudioSource.PlayOneShot (instance.cardRotatedClip);
    }

    public static void CardWrong () {
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        instance.m_AudioSource.PlayOneShot (instance.cardWrongAudioClip);
    }

    public static void BoostClick () {
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        instance.m_AudioSource.PlayOneShot (instance.boostAudioClip);
    }

    public static void Click () {
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        instance.m_AudioSource.PlayOneShot (instance.clickAudioClip);
    }

    /// <summary>
    /// Play the Click sound and executes the doneAction after click duration + 0.1.s
    /// </summary>
    public static void Click (System.Action doneAction) {
        instance.m_AudioSource.outputAudioMixerGroup = instance.sfxMixerGroup;
        // Only one pending action is held. A later call replaces it, and every running wait then
        // invokes the newest one.
        instance.m_DoneAction = doneAction;
        instance.m_AudioSource.PlayOneShot (instance.clickAudioClip);
        instance.StartCoroutine (instance.WaitToExecuteDoneAction ());
    }

    public static void ClickAndLoadLevel (string scene, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode = UnityEngine.SceneManagement.LoadSceneMode.Single) {
        Click ();
        // The scene load is scheduled through TimerManager with a 0.1 delay, after the click has
        // started.
        TimerManager.SetTimer (new TimerHandler (), () => { UnityEngine.SceneManagement.SceneManager.LoadScene (scene, loadSceneMode); }, 0.1f);
    }

    public static void PlayAudiouSource (AudioSource audioSource, MixerGroupType mixerGroupType) {
        // Any value other than Sound goes to the SFX group.
        audioSource.outputAudioMixerGroup = mixerGroupType == MixerGroupType.Sound ? instance.soundMixerGroup : instance.sfxMixerGroup;
        audioSource.Play ();
    }

    public static float ClickDuration () {
        return instance.clickAudioClip.length;
    }

    public static float ConvertFromDbToVolume (float db) {
        // Inverse of ConvertFromVolumeToDb: -20 dB gives 0.1, and 0 dB gives 1.
        return Mathf.Pow (10f, db/20);
    }

    public static float ConvertFromVolumeToDb (float volume) {
        // A volume of 0.1 gives -20 dB and 1 gives 0 dB. A volume of 0 gives negative infinity.
        return 20f * Mathf.Log10 (volume);
    }

    protected IEnumerator WaitToExecuteDoneAction () {
        // Waits the click clip length plus 0.1 seconds, then invokes whatever m_DoneAction holds
        // at that moment.
        yield return new WaitForSeconds (SoundManager.instance.clickAudioClip.length + 0.1f);
        SoundManager.instance.m_DoneAction ();
    }


}
