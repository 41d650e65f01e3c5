/*
 * Runs the battle HUD. Each frame it refreshes the deck, discard pile, remaining-discard,
 * difficulty and enemies-faced labels from GameManagement and GameloopManager, and it also drives
 * three number indicators for damage, heal and shield. UpdateAttackIndicator writes and punches an
 * indicator when its value changes. EndTurnAttackAnimation then flies each number in turn to the
 * enemy or the player, clears it, returns it and resets the stored previous value. Through
 * EventManager events subscribed while enabled, the deck and discard buttons are switched off when
 * an attack starts and back on when the player's turn begins.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class UIInterfaceManager : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI _deckCount;
    [SerializeField] TextMeshProUGUI _discardPileCount;
    [SerializeField] Button deckButton;
    [SerializeField] Button discardPileButton;
    [SerializeField] Button settingsButton;
    GameManagement gameManager;
    GameloopManager gameloopManager;
    CardEffectResolver cardEffectResolver;
    SettingScript settingScript;


    // UI Elements
    [SerializeField] TextMeshProUGUI _remainingDiscardText;
    [SerializeField] RectTransform enemyUITransform;
    [SerializeField] TextMeshProUGUI _difficultyText;
    [SerializeField] TextMeshProUGUI _enemiesFacedText;
    [SerializeField] TextMeshProUGUI _damageIndicator;
    [SerializeField] TextMeshProUGUI _healIndicator;
    [SerializeField] TextMeshProUGUI _shieldIndicator;

    // Animation Variables
    RectTransform healIndicatorRect;
    RectTransform damageIndicatorRect;
    RectTransform shieldIndicatorRect;
    /// <summary>
    /// Seconds each indicator takes to fly to its target; the return trip takes 0.1 s.
    /// </summary>
    float numberMovementAnimationTime = 0.2f;
    Vector3 originalPositionDamage;
    Vector3 originalPositionHeal;
    Vector3 originalPositionShield;
    /// <summary>
    /// The last values shown, used to skip repeat animations, and set back to zero as each
    /// indicator lands.
    /// </summary>
    double previousDmg;
    double previousHeal;
    double previousShield;

    // Attack
    [SerializeField] Transform enemyWorldPos;
    [SerializeField] Transform playerWorldPos;

    // Overall
    void Awake()
    {
        gameManager = FindAnyObjectByType<GameManagement>();
        gameloopManager = FindFirstObjectByType<GameloopManager>();
        settingScript = FindFirstObjectByType<SettingScript>();
    }

    void Start()
    {
        if (settingScript == null)
        {
            Debug.LogWarning($"settingScript could not be found");
        }
        if (gameManager == null)
        {
            Debug.LogWarning("gameManager could not be found");
        }
        if (_remainingDiscardText == null)
        {
            Debug.LogWarning("remainingDiscardText could not be found");
        }
        if (_difficultyText == null)
        {
            Debug.LogWarning("difficultyText could not be found");
        }
        if (_enemiesFacedText == null)
        {
            Debug.LogWarning("enemiesFacedText could not be found");
        }
        if (gameloopManager == null)
        {
            Debug.LogWarning("gameloopManager could not be found");
        }
        // UI Element Initialization
        originalPositionDamage = _damageIndicator.GetComponent<RectTransform>().anchoredPosition;
        originalPositionShield = _shieldIndicator.GetComponent<RectTransform>().anchoredPosition;
        originalPositionHeal = _healIndicator.GetComponent<RectTransform>().anchoredPosition;
        damageIndicatorRect = _damageIndicator.GetComponent<RectTransform>();
        shieldIndicatorRect = _shieldIndicator.GetComponent<RectTransform>();
        healIndicatorRect = _healIndicator.GetComponent<RectTransform>();

        // Button Initialization
        settingsButton.onClick.AddListener(SettingsButtonClicked);
    }

    void OnEnable()
    {
        EventManager.attackStarted += OnAttackStarted;
        EventManager.startPlayerTurn += OnPlayerTurn;
    }

    void OnDisable()
    {
        EventManager.attackStarted -= OnAttackStarted;
        EventManager.startPlayerTurn -= OnPlayerTurn;
    }

    void Update()
    {
        _deckCount.text = gameManager.deck.Count.ToString();
        _discardPileCount.text = gameManager.discardPile.Count.ToString();
        // Shown as remaining over total, for example "2 / 3".
        _remainingDiscardText.text = gameManager.NumberOfRemainingDiscards.ToString() + " / " + gameManager.NumberOfTotalDiscards.ToString();
        _difficultyText.text = gameloopManager.Difficulty.ToString();
        _enemiesFacedText.text = (gameloopManager.EnemiesFaced + 1).ToString(); // + 1 since enemiesFaced starts at index 0
    }

    /// <summary>
    /// Moves the enemy intent panel to the given anchored position.
    /// </summary>
    public void AdjustIntentPosition(Vector3 iconPosition)
    {
        // Adjust Intent Styding
        enemyUITransform.anchoredPosition = iconPosition;

        Debug.Log("Position given: " + iconPosition);
    }

    // Numbers and indicators that represent the intent/actions that occur at the end of the turn
    public void UpdateAttackIndicator(double damage, double shield, double heal)
    {
        // A zero or unchanged value leaves the text as it was. Example: damage 5 sent twice in one
        // turn punches once; after the end-turn sequence sets previousDmg to 0, a 5 next turn
        // punches again.
        if (damage != 0 && damage != previousDmg)
        {
            _damageIndicator.text = damage.ToString();
            AttackAnim(damageIndicatorRect, originalPositionDamage);
        }
        if (heal != 0 && heal != previousHeal)
        {
            _healIndicator.text = heal.ToString();
            AttackAnim(healIndicatorRect, originalPositionHeal);
        }
        if (shield != 0 && shield != previousShield)
        {
            _shieldIndicator.text = shield.ToString();
            AttackAnim(shieldIndicatorRect, originalPositionShield);
        }

        previousDmg = damage;
        previousHeal = heal;
        previousShield = shield;
    }

    private void AttackAnim(RectTransform actionRect, Vector2 originalPos)
    {
        //Kill off tweeen on action rect
        actionRect.DOKill();
        // The punch moves 35 units upward over 0.3 s, with 5 vibrations and 0.15 elasticity.
        // Killing running tweens first keeps punches from stacking when values change quickly, and
        // the rect is then set back to its resting anchored position.
        actionRect.DOPunchPosition(new Vector3(0, 35, 0), 0.3f, 5, 0.15f);
        actionRect.anchoredPosition = originalPos;
    }

    public void EndTurnAttackAnimation()
    {
        // Calculate Enemy Screen Position with Respect to Canvas
        Vector3 screenPointEnemyPos = Camera.main.WorldToScreenPoint(enemyWorldPos.position);
        // Half-screen offsets turn screen pixels into positions relative to the canvas centre, the
        // same conversion PlayerUI uses for its stat panel.
        float enemyScreenPositionX = screenPointEnemyPos.x - Screen.width / 2;
        float enemyScreenPositionY = screenPointEnemyPos.y - Screen.height / 2;

        // Calculate Player Screen Position with Respect to Canvas
        Vector3 screenPointPlayerPos = Camera.main.WorldToScreenPoint(playerWorldPos.position);
        float playerScreenPositionX = screenPointPlayerPos.x - Screen.width / 2;
        float playerScreenPositionY = screenPointPlayerPos.y - Screen.height / 2;

        // Original Indicator Positions
        Vector3 enemyEffectPosition = new Vector3(enemyScreenPositionX, enemyScreenPositionY, 0);
        Vector3 playerEffectPosition = new Vector3(playerScreenPositionX, playerScreenPositionY, 0);

        // Attack sequence
        Sequence attackSection = DOTween.Sequence();
        attackSection.Append(damageIndicatorRect.DOAnchorPos(enemyEffectPosition, numberMovementAnimationTime).SetEase(Ease.InSine));
        attackSection.AppendCallback(() =>
        {
            // The text is cleared before the return move, so the number vanishes at the target and
            // travels back empty.
            _damageIndicator.text = "";
            previousDmg = 0;
        });
        attackSection.Append(damageIndicatorRect.DOAnchorPos(originalPositionDamage, 0.1f));

        // Heal sequence
        attackSection.Append(healIndicatorRect.DOAnchorPos(playerEffectPosition, numberMovementAnimationTime).SetEase(Ease.InSine));
        attackSection.AppendCallback(() =>
        {
            _healIndicator.text = "";
            previousHeal = 0;
        });
        attackSection.Append(healIndicatorRect.DOAnchorPos(originalPositionHeal, 0.1f));

        // Shield sequence
        attackSection.Append(shieldIndicatorRect.DOAnchorPos(playerEffectPosition, numberMovementAnimationTime).SetEase(Ease.InSine));
        attackSection.AppendCallback(() =>
        {
            _shieldIndicator.text = "";
            previousShield = 0;
        });
        attackSection.Append(shieldIndicatorRect.DOAnchorPos(originalPositionShield, 0.1f));
    }

    // ------------------------------------------------------------------
    // === User Interface Listeners ===
    // ------------------------------------------------------------------

    void SettingsButtonClicked()
    {
        settingScript.TurnOnSettings();
    }

    void OnAttackStarted()
    {
        // Disabling the Button components stops clicks on the deck and discard pile until
        // OnPlayerTurn enables them again.
        discardPileButton.enabled = false;
        deckButton.enabled = false;
    }

    void OnPlayerTurn()
    {
        discardPileButton.enabled = true;
        deckButton.enabled = true;
    }
}
