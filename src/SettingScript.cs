/*
 * Drives a settings panel whose three sliders store SFX, music and UI volumes in PlayerPrefs,
 * keyed by the PlaySource names, and ask SoundManager to reapply them. Start loads the saved
 * values, defaulting to 50, hooks the change listeners and then hides the panel. While the panel
 * is active, Update shows each slider's number only during a drag reported by its
 * SliderTrackingScript. The main menu button fades in an image and loads the "MainMenu" scene when
 * the fade ends.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SettingScript : MonoBehaviour
{
    [Header("---UI Elements---")]
    [SerializeField] private Button confirmationButton; //Save and Close
    [SerializeField] private Button mainMenuButton;
    [SerializeField] private Slider volumeSFXSlider;
    [SerializeField] private Slider volumeMusicSlider;
    [SerializeField] private Slider volumeUISlider;
    [SerializeField] private TextMeshProUGUI volNumberSFXText; // Sliders
    [SerializeField] private TextMeshProUGUI volNumberUIText;
    [SerializeField] private TextMeshProUGUI volNumberMusicText;

    SliderTrackingScript sfxScript;
    SliderTrackingScript uiScript;
    SliderTrackingScript musicScript;

    SoundManager soundManager;

    [SerializeField] private RawImage fadeImage;

    void Awake()
    {
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if (soundManager == null)
        {
            Debug.LogWarning("soundManager could not be found");
        }

        confirmationButton.onClick.AddListener(CloseSettings);
        mainMenuButton.onClick.AddListener(OnMainMenuButtonClicked);

        // Assign saved settings to slider values
        volumeSFXSlider.value = PlayerPrefs.GetFloat(PlaySource.SFX.ToString(), 50f);
        volumeMusicSlider.value = PlayerPrefs.GetFloat(PlaySource.Music.ToString(), 50f);
        volumeUISlider.value = PlayerPrefs.GetFloat(PlaySource.UI.ToString(), 50f);

        // Listeners are added after the saved values are applied, so loading does not fire
        // ChangeVolume and write the values straight back. Each lambda carries its own key.
        volumeSFXSlider.onValueChanged.AddListener(value => ChangeVolume(PlaySource.SFX.ToString(), value));
        volumeMusicSlider.onValueChanged.AddListener(value => ChangeVolume(PlaySource.Music.ToString(), value));
        volumeUISlider.onValueChanged.AddListener(value => ChangeVolume(PlaySource.UI.ToString(), value));

        sfxScript = volumeSFXSlider.GetComponent<SliderTrackingScript>();
        uiScript = volumeUISlider.GetComponent<SliderTrackingScript>();
        musicScript = volumeMusicSlider.GetComponent<SliderTrackingScript>();

        // Hiding happens at the end of Start, so the panel begins closed. Start does not run again
        // when TurnOnSettings reactivates it, so the listeners are added only once.
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Update runs only while the panel is active, so Escape closes the panel only when it is
        // shown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseSettings();
        }
            
        // The readout truncates to an integer, so 73.8 shows "73"; the text is blank when no drag
        // is active.
        if (sfxScript.IsDragging)
        {
            volNumberSFXText.text = ((int)volumeSFXSlider.value).ToString();
        }
        else
        {
            volNumberSFXText.text = "";
        }

        if (uiScript.IsDragging)
        {
            volNumberUIText.text = ((int)volumeUISlider.value).ToString();
        }
        else
        {
            volNumberUIText.text = "";
        }

        if (musicScript.IsDragging)
        {
            volNumberMusicText.text = ((int)volumeMusicSlider.value).ToString();
        }
        else
        {
            volNumberMusicText.text = "";
        }
    }
    
    /// <summary>
    /// Runs on every slider change, so a drag saves to disk and reapplies all three volumes many
    /// times.
    /// </summary>
    void ChangeVolume(string audioKey, float value) // Save volume level
    {        
        PlayerPrefs.SetFloat(audioKey, value);
        PlayerPrefs.Save(); // Ensure preferences are saved to disk

        Debug.Log($"Audio settings saved. {audioKey} now has a value of {value}");

        soundManager.UpdateSoundVolumes();
    }

    public void TurnOnSettings()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Volumes are reapplied before hiding, so the latest saved values are in effect once the panel
    /// closes.
    /// </summary>
    void CloseSettings()
    {
        soundManager.UpdateSoundVolumes();

        gameObject.SetActive(false);
    }

    void OnMainMenuButtonClicked() //Transition to scene
    {
        TransitionToScene("MainMenu");
    }

    /// <summary>
    /// The fade image is switched on before its alpha tweens to 1 over 0.4 s, and the scene loads
    /// only in OnComplete, after the screen is covered.
    /// </summary>
    void TransitionToScene(string sceneName) //Scene Transitions
    {
        fadeImage.gameObject.SetActive(true); //Turn on fadeObject

        Sequence transitionSequence = DOTween.Sequence(); //Creates Sequence to play
        transitionSequence.Append(fadeImage.DOFade(1, 0.4f)); 

        transitionSequence.OnComplete(() =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }
}
