/*
 * Shows a game-over panel that slides up from below the screen and offers retry, main menu and
 * quit. Start records the panel's resting position, hides it, and fades the cover image out over
 * 0.6 s before disabling it. TurnOnGameoverScreen plays the loss music and tweens the panel from
 * Screen.height below centre back to that position. Scene changes re-enable the cover image, fade
 * it in over 0.4 s and load the scene only when the fade completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameoverScreenManager : MonoBehaviour
{
    public static GameoverScreenManager Instance;
    /// <summary>
    /// Captured in Start before the panel is hidden, so TurnOnGameoverScreen depends on Start
    /// having run.
    /// </summary>
    private Vector2 originalPos;

    
    [Header("---Gameover Screen Buttons---")]
    [SerializeField]
    private Button retryButton;
    [SerializeField]
    private Button mainMenuButton;
    [SerializeField]
    private Button exitGameButton;
    
    [Header("---Transition Elements---")]
    [SerializeField]
    private RawImage fadeImage;
    [SerializeField]
    private GameObject gameoverScreenContainer;
    private SoundManager soundManager;
    

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    private void Start()
    {
        if (soundManager == null)
        {
            Debug.LogWarning("SoundManager could not be found");    
        }

        retryButton.onClick.AddListener(RetryButtonClicked);
        mainMenuButton.onClick.AddListener(MainMenuButtonClicked);
        exitGameButton.onClick.AddListener(ExitGameButtonClicked);

        originalPos = gameoverScreenContainer.GetComponent<RectTransform>().anchoredPosition;
        Sequence sequence = DOTween.Sequence();

        gameoverScreenContainer.SetActive(false);

        sequence.Append(fadeImage.DOFade(0f, 0.6f))
            .OnComplete(() =>
            {
                fadeImage.gameObject.SetActive(false);
            });
    }

    private void Update()
    {

    }

    public void TurnOnGameoverScreen()
    {
        soundManager.PlaySound("LossTheme", PlaySource.Music);
        RectTransform gameoverScreenContainerRectTransform = gameoverScreenContainer.GetComponent<RectTransform>();
        // Starts one full screen height below centre, so the panel slides up into view.
        gameoverScreenContainerRectTransform.anchoredPosition = new Vector2(0, -Screen.height);
        gameoverScreenContainer.SetActive(true);

        gameoverScreenContainerRectTransform.DOAnchorPos(originalPos, 0.80f).SetEase(Ease.OutQuint);
    }

    private void RetryButtonClicked()
    {
        TransitionToScene("FightScene");
    }

    private void MainMenuButtonClicked()
    {
        TransitionToScene("MainMenu");
    }

    private void ExitGameButtonClicked()
    {
        Application.Quit();
    }

    /// <summary>
    /// The image is re-enabled because the opening fade disabled it; LoadScene waits for the fade's
    /// OnComplete.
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
