/*
 * Slides a victory panel up from below the screen while playing the victory music, and hides it
 * again when continue is clicked, then raises EventManager.RewardFinished. Start records the
 * panel's resting position before hiding it. TurnOnVictoryScreen must therefore run after Start,
 * or the tween has no position to return to.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VictoryScreenManager : MonoBehaviour
{
    private Vector2 originalPos;

    [Header("---Victory Screen Elements---")]
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private GameObject victoryScreenContainer;
    private SoundManager soundManager;

    private void Awake()
    {
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    private void Start()
    {
        if (soundManager == null)
        {
            Debug.LogWarning("SoundManager could not be found");
        }

        continueButton.onClick.AddListener(ContinueButtonClicked);

        originalPos = victoryScreenContainer.GetComponent<RectTransform>().anchoredPosition;
        victoryScreenContainer.SetActive(false);
    }

    public void TurnOnVictoryScreen()
    {
        soundManager.PlaySound("VictoryTheme", PlaySource.Music);
        RectTransform victoryScreenContainerRectTransform = victoryScreenContainer.GetComponent<RectTransform>();
        // Starts one full screen height below the resting spot, then eases back over 0.8 seconds.
        victoryScreenContainerRectTransform.anchoredPosition = new Vector2(0, -Screen.height);
        victoryScreenContainer.SetActive(true);

        victoryScreenContainerRectTransform.DOAnchorPos(originalPos, 0.80f).SetEase(Ease.OutQuint);
    }

    // Endless mode is on by now, so the next fight begins once the screen is closed.
    private void ContinueButtonClicked()
    {
        victoryScreenContainer.SetActive(false);
        EventManager.RewardFinished();
    }
}
