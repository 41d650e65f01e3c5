/*
 * Plays named audio clips through three AudioSources, one per PlaySource, using a name-to-clip
 * table built in Awake from the serialized sounds array. Non-music plays of the same name are
 * throttled to one per 50 ms through timeOfLastAudioPlay, and SFX and UI plays get a random pitch.
 * A music request cross-fades to the new clip through a temporary AudioSource. Volumes are stored
 * in PlayerPrefs on a 0 to 100 scale and divided by 100 when applied.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public enum PlaySource
{
    Music,
    SFX,
    UI
}

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Awake becomes Instance; any later one destroys its own GameObject.
    /// </summary>
    public static SoundManager Instance;
    
    [Header("---Audio Sources---")]
    [SerializeField] public AudioSource musicSource;
    [SerializeField] public AudioSource sfxSource;
    [SerializeField] public AudioSource uiSource;

    [Header("---Audio Clips---")]
    [SerializeField] AudioEntry[] sounds;
    private Dictionary<string, AudioClip> audioCollection;
    private Dictionary<string, float> timeOfLastAudioPlay;

    /// <summary>
    /// 50 / 1000 gives 0.05 s as the minimum gap between plays of the same name.
    /// </summary>
    float betweenSoundDelay = 50 / 1000f; // Miliseconds converted to seconds
    /// <summary>
    /// 0.3 total, so a random pitch falls between 0.85 and 1.15.
    /// </summary>
    float audioPitchRange = 30 / 100f; // Percentage converted to fraction


    void Awake()
    {        
        if (Instance == null) //Creates singleton instance
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject); //Destroys dupes
        }

        audioCollection = new Dictionary<string, AudioClip>();
        timeOfLastAudioPlay = new Dictionary<string, float>();

        foreach (AudioEntry entry in sounds)
        {
            // If two entries share a name, the later one replaces the earlier. Every time starts
            // at 0, so a first play passes the gap check once Time.time reaches 0.05.
            audioCollection[entry.audioName] = entry.audioClip;
            timeOfLastAudioPlay[entry.audioName] = 0f;
        }
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start() { }

    public void PlaySound(string soundName, PlaySource audioSource) //Plays audio
    {
        Debug.Log($"Attempting to play sound -{soundName}- from audio source -{audioSource}-");

        if (!audioCollection.ContainsKey(soundName))
        {
            Debug.LogWarning($"The sound -{soundName}- could not be found");
            return;
        }

        // Music skips the throttle. For example, a play at 1.00 s followed by a request at 1.03 s
        // gives 0.03 < 0.05, so the request returns.
        if (Time.time - timeOfLastAudioPlay[soundName] < betweenSoundDelay && audioSource != PlaySource.Music)
        {
            Debug.Log("wait longer");
            return;
        }


        switch (audioSource)
        {
            case PlaySource.Music:
                StartCoroutine(MusicTransition(audioCollection[soundName]));
                break;
            case PlaySource.SFX:
                sfxSource.pitch = UnityEngine.Random.Range(1f - audioPitchRange / 2, 1f + audioPitchRange / 2);
                sfxSource.PlayOneShot(audioCollection[soundName]);
                break;
            case PlaySource.UI:
                uiSource.pitch = UnityEngine.Random.Range(1f - audioPitchRange / 2, 1f + audioPitchRange / 2);
                uiSource.PlayOneShot(audioCollection[soundName]);
                break;
            default:
                Debug.LogWarning($"Given audioSource -{audioSource}- could not be found");
                break;
        }

        // The timestamp is also updated for music, and it is set only when the request passes both
        // checks above.
        timeOfLastAudioPlay[soundName] = Time.time;
    }

    public void PlayCardTrigger(int cardsPlayed, string soundName) //Plays audio with pitch based on cardsPlayed
    {
        if (!audioCollection.ContainsKey(soundName))
        {
            Debug.LogWarning($"The sound -{soundName}- could not be found");
            return;
        }

        if (Time.time - timeOfLastAudioPlay[soundName] < betweenSoundDelay)
        {
            Debug.Log("wait longer");
            return;
        }

        // Pitch rises by 0.1 per card played, so 3 cards gives 1.15 to 1.45; the throttle here
        // applies with no music exception.
        sfxSource.pitch = UnityEngine.Random.Range(1f - audioPitchRange / 2, 1f + audioPitchRange / 2) + (cardsPlayed / 10f);
        sfxSource.PlayOneShot(audioCollection[soundName]);
        timeOfLastAudioPlay[soundName] = Time.time;
    }

    public void UpdateSoundVolumes()
    {
        // A stored 75 becomes 0.75; a key never saved reads 100, which gives full volume.
        musicSource.volume = PlayerPrefs.GetFloat(PlaySource.Music.ToString(), 100) / 100;
        sfxSource.volume = PlayerPrefs.GetFloat(PlaySource.SFX.ToString(), 100) / 100;
        uiSource.volume = PlayerPrefs.GetFloat(PlaySource.UI.ToString(), 100) / 100;
    }

    /// <summary>
    /// Over transitionDuration (default 2 s), driven by frame deltas, the temporary source fades up
    /// from 0 toward the music volume while the main source fades to 0. The main source then takes
    /// over the clip.
    /// </summary>
    IEnumerator MusicTransition(AudioClip newAudio, float transitionDuration = 2) //Coroutine to transition from playing music to a new clip
    {
        // Create a temporary GameObject for the newAudio
        GameObject tempAudioObject = new GameObject("TempAudioSource");
        AudioSource tempAudioSource = tempAudioObject.AddComponent<AudioSource>();
        tempAudioSource.volume = 0;
        
        tempAudioSource.clip = newAudio;
        tempAudioSource.Play();

        // Reloads the saved volume first, so the fade starts from the stored level and not from a
        // value left by an earlier fade.
        musicSource.volume = PlayerPrefs.GetFloat(PlaySource.Music.ToString(), 100) / 100;
        float musicStartVolume = musicSource.volume;
        float tempStartVolume = tempAudioSource.volume;

        // Fade out old audio
        for (float timer = 0f; timer < transitionDuration; timer += Time.deltaTime)
        {
            float lerpValue = timer / transitionDuration;
            tempAudioSource.volume = Mathf.Lerp(tempStartVolume, musicStartVolume, lerpValue);
            musicSource.volume = Mathf.Lerp(musicStartVolume, 0f, lerpValue);
            yield return null;
        }

        // Stop oldAudio
        musicSource.Stop();
        // The saved volume is restored after Stop, so the new clip resumes at the stored level.
        musicSource.volume = PlayerPrefs.GetFloat(PlaySource.Music.ToString(), 100) / 100;

        // Play new audio
        musicSource.clip = newAudio;
        // Copying the playback time lets the main source continue from where the faded-in copy had
        // reached, instead of restarting the track.
        musicSource.time = tempAudioSource.time;
        musicSource.Play();

        // Destroy Temp gameObject
        Destroy(tempAudioObject);
    }
}
