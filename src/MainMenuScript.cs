/*
 * Runs the main menu intro and its three buttons. Start applies the sound volumes and starts the
 * menu music. It records where the title, character and buttons rest, spawns one random card
 * prefab below the screen, moves the other elements off screen, and tweens everything back while
 * the cover image fades out. Play fades the cover back in and loads FightScene, settings opens
 * SettingScript's panel, and exit quits the application.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour
{
    [Header("---Transition Elements---")]
    [SerializeField]
    private RawImage fadeImage;
    [Header("---Main Menu Buttons---")]
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private Button settingButton;
    [SerializeField]
    private Button exitGameButton;
    [SerializeField]
    private RectTransform titleCardRect;
    [SerializeField]
    private RectTransform buttonsRect;
    [SerializeField]
    private RectTransform mainChar;
    [SerializeField]
    private RectTransform cardSpawn;
    private SettingScript settingScript;
    private SoundManager soundManager;
    private Vector2 titleCardOriginalPos;
    private Vector2 buttonsOriginalPos;
    private Vector2 mainCharOriginalPos;
    [SerializeField]
    private Transform thisCanvasTransform;
    [SerializeField]
    private List<GameObject> cards = new List<GameObject>();

    private void Awake()
    {
        settingScript = FindFirstObjectByType<SettingScript>();
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    private void Start()
    {
        // Only a warning is logged; a missing SettingScript surfaces only when the settings button
        // is clicked.
        if (settingScript == null)
        {
            Debug.LogWarning("settingScript could not be found");    
        }

        playButton.onClick.AddListener(PlayButtonClicked);
        settingButton.onClick.AddListener(SettingButtonClicked);
        exitGameButton.onClick.AddListener(ExitGameButtonClicked);

        soundManager.UpdateSoundVolumes();
        soundManager.PlaySound("MenuTheme", PlaySource.Music);

        // Resting positions are read before the elements are moved off screen, because the intro
        // tweens return to them.
        titleCardOriginalPos = titleCardRect.anchoredPosition;
        buttonsOriginalPos = buttonsRect.anchoredPosition;
        mainCharOriginalPos = mainChar.anchoredPosition;

        int randomIndex = Random.Range(0, cards.Count);
        GameObject card = Instantiate(cards[randomIndex], thisCanvasTransform, false);
        card.SetActive(false);
        card.GetComponent<CardUI>().CurrentContext = InteractionContext.Gameplay;
        // Places the card's top edge just below the bottom. Screen.height / 2 is integer division,
        // so at 1080 pixels the y value is -540 minus the card height.
        card.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardSpawn.anchoredPosition.x, -Screen.height / 2 - card.GetComponent<RectTransform>().rect.height);
        card.SetActive(true);

        titleCardRect.anchoredPosition = new Vector2(titleCardOriginalPos.x, Screen.height / 2 + titleCardRect.rect.height);
        // Moves the character fully past the left edge, keeping its y value.
        mainChar.anchoredPosition = new Vector2(-Screen.width / 2 - mainChar.rect.width, mainCharOriginalPos.y);
        buttonsRect.anchoredPosition = new Vector2(buttonsOriginalPos.x, -Screen.height / 2 - buttonsRect.rect.height);
        

        Sequence sequence = DOTween.Sequence();

        sequence.Append(fadeImage.DOFade(0f, 0.6f))
        .OnComplete(() =>
        {
            fadeImage.gameObject.SetActive(false);
        });

        // sequence2 plays the character tween for 0.25 s and then the title tween for 0.8 s. The
        // buttons and card tweens are not appended to it, so they start immediately alongside the
        // character.
        Sequence sequence2 = DOTween.Sequence();

        sequence2.Append(mainChar.DOAnchorPos(mainCharOriginalPos, 0.25f).SetEase(Ease.OutQuint));
        buttonsRect.DOAnchorPos(buttonsOriginalPos, 0.65f).SetEase(Ease.InOutBack);
        sequence2.Append(titleCardRect.DOAnchorPos(titleCardOriginalPos, 0.8f).SetEase(Ease.InOutBack));
        card.GetComponent<RectTransform>().DOAnchorPos(cardSpawn.anchoredPosition, 0.85f).SetEase(Ease.InOutBack);
    }

    private void Update()
    {

    }

    private void PlayButtonClicked()
    {
        Debug.Log("Play button was clicked");
        TransitionToScene("FightScene");
    }

    private void SettingButtonClicked()
    {
        settingScript.TurnOnSettings();
    }

    private void ExitGameButtonClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// Re-enables the cover image that the intro fade disabled, and loads the scene only after the
    /// 0.4 s fade-in completes.
    /// </summary>
    private void TransitionToScene(string sceneName)
    {
        fadeImage.gameObject.SetActive(true);
        Sequence sequence = DOTween.Sequence();

        sequence.Append(fadeImage.DOFade(1.0f, .4f))
            .OnComplete(() =>
            {
                SceneManager.LoadScene(sceneName);
            });
    }


}
