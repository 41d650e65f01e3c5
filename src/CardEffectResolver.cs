/*
 * Resolves a turn's engaged cards in order as a coroutine. Each card's effects add into the public
 * stat fields on this component, and each effect gets a punch animation that grows shorter as the
 * turn goes on. After the last card, the damage multiplier is applied once and a player animation
 * is picked from the totals. The totals then go to the player and the enemy, the phase changes and
 * the hand is discarded. ResetStats clears the totals for the next turn unless resetStats is off.
 */
using System.Collections;

using DG.Tweening;

using UnityEngine;

//Card effect resolver, calculate resulting effects from stats, combo's and relics.

public class CardEffectResolver : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static CardEffectResolver Instance;
    #endregion

    #region Variables
    [Header("---Outside Refereces---")]
    GameManagement gameManager;
    PlayerManager playerManager;
    EnemyBehaviour enemyBehavior;
    GameloopManager gameloopManager;
    UIInterfaceManager uIInterfaceManager;
    SoundManager soundManager;
    PlayerUI playerUI;

    [Header("---Attack Variables---")]
    public double attackDamage;// temporary damage var used for combos, relics etc.
    public double playerTakenDamage;
    public double heal;
    public double shield;
    /// <summary>
    /// Number of times each card is played; starts at 1 so every card plays once, and ResetStats
    /// sets it back to 1.
    /// </summary>
    public int cardPlayCount = 1;
    /// <summary>
    /// Applied once to attackDamage after all cards, not per effect; a value of 1 leaves damage
    /// unchanged.
    /// </summary>
    public double damageMult = 1;

    public CardUI cardUI;
    /// <summary>
    /// When false, ResetStats keeps the totals, so they carry into the next resolution.
    /// </summary>
    public bool resetStats = true;

    /// <summary>
    /// Duration of each card's punch tween; set back to 1 when a resolution starts and shortened
    /// after every effect.
    /// </summary>
    float _attackAnimationTime = 1f;
    #endregion

    #region Accessors
    public float AttackAnimationTime { get => _attackAnimationTime; set => _attackAnimationTime = value; }
    #endregion

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        gameManager = FindFirstObjectByType<GameManagement>();
        playerManager = FindFirstObjectByType<PlayerManager>();
        enemyBehavior = FindFirstObjectByType<EnemyBehaviour>();
        gameloopManager = FindFirstObjectByType<GameloopManager>();
        uIInterfaceManager = FindAnyObjectByType<UIInterfaceManager>();
        soundManager = FindAnyObjectByType<SoundManager>();
        playerUI = FindFirstObjectByType<PlayerUI>();
    }

    private void Start()
    {
        if (playerManager == null) Debug.LogWarning("Couldn't find PlayerManager");
        if (gameManager == null) Debug.LogWarning("Couldn't find GameManager");
        if (enemyBehavior == null) Debug.LogWarning("Couldn't find EnemyBehaviour");
        if (gameloopManager == null) Debug.LogWarning("Couldn't find gameloopManager");
        if (uIInterfaceManager == null) Debug.LogWarning("UIInterfaceManager couldn't be found");
        if (soundManager == null) Debug.LogWarning("soundManager could not be found");
        if (playerUI == null) Debug.LogWarning("playerUI could not be found");
    }

    public void ResolveCards()
    {
        StartCoroutine(ResolveEngagedCards());
    }

    public IEnumerator ResolveEngagedCards()
    {
        Debug.Log("CardEffectResolver---ResolvingEffects");
        _attackAnimationTime = 1f;

        // Only logs; with no cards the loop runs zero times and the turn still ends normally.
        if (gameManager.engagedCards.Count == 0)
            Debug.LogError("engagedCards list was empty");


        // Running count of effects played this turn, passed to PlayCardTrigger.
        int totalAmount = 0;
        EventManager.AttackStarted();

        for (int i = 0; i < gameManager.engagedCards.Count; i++)
        {
            // Read before the card plays, so a card that adds plays replays the cards after it,
            // not itself without end.
            for (int j = 0, plays = cardPlayCount; j < plays; j++)
            {
                Debug.Log("Card played: " + i);

                EventManager.CardPlayedEvent();
                GameObject currentCard = gameManager.engagedCards[i];
                cardUI = currentCard.GetComponent<CardUI>();

                // Effects run in list order, and each one changes this resolver's fields through
                // ApplyEffect(this).
                for (int z = 0; z <= cardUI.cardData.cardEffects.Count - 1; z++)
                {
                    cardUI.cardData.cardEffects[z].ApplyEffect(this);
                    Debug.Log("effect played: " + z + " of card: " + i);

                    soundManager.PlayCardTrigger(totalAmount, "RelicHover");
                    // Waits for the tween to finish, so effects are shown one at a time.
                    yield return CardUseAnim(currentCard);

                    EventManager.CardEffectPlayed();
                    yield return new WaitForSeconds(0.02f);
                    // Example: 1, then 0.75, 0.5, 0.25, then held at the 0.15 floor for every
                    // later effect.
                    _attackAnimationTime = Mathf.Max(_attackAnimationTime - 0.25f, 0.15f);
                    totalAmount += 1;
                }
            }
        }

        EventManager.AttackEnded();
        yield return new WaitForSeconds(0.35f);

        // Example: 10 damage with a multiplier of 1.5 becomes 15. The indicator is redrawn here
        // only when the multiplier is above 1.
        attackDamage *= damageMult;
        if (damageMult > 1)
        {
            uIInterfaceManager.UpdateAttackIndicator(attackDamage, shield, heal);
        }

        yield return new WaitForSeconds(0.35f);
        uIInterfaceManager.EndTurnAttackAnimation();

        playerUI.PlayerAnimation(GetAnimBasedOnStats(attackDamage, heal, shield));

        yield return new WaitForSeconds(1.5f);

        // The stats are applied before the phase change and discard, and ResetStats runs last, so
        // the full totals are what get applied.
        ApplyStatChanges();
        gameloopManager.ChangePhase();
        gameManager.EndTurnDiscard();

        ResetStats();
    }

    /// <summary>
    /// Ties go to the later branch. Example: heal 5, damage 5, shield 3 gives AttackAnim, because
    /// heal is not greater than damage. All zero gives ShieldAnim.
    /// </summary>
    private string GetAnimBasedOnStats(double turnDamage, double turnHeal, double turnShield)
    {
        string state;
        if (turnHeal > turnDamage)
        {
            if (turnHeal > turnShield)
            {
                state = "HealAnim";
            }
            else
            {
                state = "ShieldAnim";
            }
        }
        else if (turnDamage > turnShield)
        {
            state = "AttackAnim";
        }
        else state = "ShieldAnim";

        return state;
    }

    IEnumerator CardUseAnim(GameObject card)
    {
        // Punches the card 35 units up and back with vibrato 5 and elasticity 0.15, over the
        // current animation time.
        var tween = card.transform.DOPunchPosition(new Vector3(0f, 35f, 0f), _attackAnimationTime, 5, 0.15f);
        uIInterfaceManager.UpdateAttackIndicator(attackDamage, shield, heal);

        yield return tween.WaitForCompletion();
    }

    //resets all stats
    void ResetStats()
    {
        if (resetStats)
        {
            heal = 0;
            attackDamage = 0;
            playerTakenDamage = 0;
            shield = 0;
            damageMult = 1;
            cardPlayCount = 1;
        }
    }

    //apply the stats gained by the cards
    void ApplyStatChanges()
    {
        Debug.Log("Damage: " + attackDamage + " Heal: " + heal + " Shield: " + shield + " DamageMult: " + damageMult);
        // The enemy receives attackDamage after the multiplier has already been applied.
        playerManager.HealFor(heal);
        playerManager.ShieldFor(shield);
        playerManager.TakeDamageFor(playerTakenDamage);
        enemyBehavior.TakeDamage(attackDamage);
    }
}
