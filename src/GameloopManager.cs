/*
 * Runs the loop of draft, fight and reward and tracks whose turn it is. Start shows the draft
 * canvas and opens the first draft. When a reward is finished, the draft canvas slides away and a
 * fight begins with the player's turn, provided the new enemy has health. Each enemy death counts
 * toward a five-fight cycle that raises difficulty and decides whether the next draft offers
 * relics or cards. At difficulty 5 the victory screen appears once, and later deaths carry on in
 * endless play. Handlers are attached to the static EventManager events only while this component
 * is enabled.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// None and Shop freeze ChangePhase; only Player and Enemy alternate.
/// </summary>
public enum Phase
{
    None,
    Player,
    Enemy,
    Shop
}

public class GameloopManager : MonoBehaviour
{
    [Header("---Game Variables---")]
    [SerializeField] private int _difficulty = 1;

    /// <summary>
    /// Length of the fight cycle, used as the modulus for both difficulty rises and relic drafts.
    /// </summary>
    private int _bossStage = 5;
    private Phase _currentPhase;
    private int _enemiesFaced = 0;
    /// <summary>
    /// Set after the victory screen, so later deaths at difficulty 5 fall through to the normal
    /// draft flow.
    /// </summary>
    private bool endlessmode;

    [Header("---Outside Variables---"), Space(5)]
    private EnemyBehaviour enemyBehaviour;
    private SoundManager soundManager;
    private DraftManager draftManager;

    public Canvas draftCanvas;
    public Canvas uiInterface;
    [SerializeField]
    private RawImage draftBackgroundImage;
    /// <summary>
    /// On-screen position of the draft background, captured in Start and used as the slide-in
    /// target.
    /// </summary>
    private Vector2 originalInterfacePos;
    /// <summary>
    /// Kept so draftPhase can kill a running slide before starting another.
    /// </summary>
    private Sequence draftSequence;
    private SettingScript settingScript;
    private EnemyUI enemyUI;
    private VictoryScreenManager victoryScreenManager;

    public int Difficulty
    {
        get { return _difficulty; }
    }

    public Phase CurrentPhase
    {
        get { return _currentPhase; }
        set { _currentPhase = value; }
    }

    public int EnemiesFaced
    {
        get { return _enemiesFaced; }
        set { _enemiesFaced = value; }
    }

    private void Awake()
    {
        settingScript = FindFirstObjectByType<SettingScript>();
        enemyBehaviour = FindFirstObjectByType<EnemyBehaviour>();
        draftManager = FindFirstObjectByType<DraftManager>();
        soundManager = FindFirstObjectByType<SoundManager>();
        enemyUI = FindFirstObjectByType<EnemyUI>();
        victoryScreenManager = FindAnyObjectByType<VictoryScreenManager>();
    }

    /// <summary>
    /// Shows the draft canvas and hides the battle interface before the first card draft.
    /// </summary>
    private void Start()
    {
        WarningLogCheck();
        originalInterfacePos = draftBackgroundImage.GetComponent<RectTransform>().anchoredPosition;
        draftCanvas.enabled = true;
        uiInterface.enabled = false;
        draftManager.Draft();
        soundManager.UpdateSoundVolumes();
        soundManager.PlaySound("DraftTheme", PlaySource.Music);
    }

    private void WarningLogCheck()
    {
        if (victoryScreenManager == null)
        {
            Debug.LogWarning("victoryScreenManager could not be found");
        }
        if (settingScript == null)
        {
            Debug.LogWarning("settingScript could not be found");
        }
        if (enemyBehaviour == null)
        {
            Debug.LogWarning("enemyBehavior could not be found");
        }
        if (draftCanvas == null)
        {
            Debug.LogWarning("draftCanvas could not be found");
        }
        if (uiInterface == null)
        {
            Debug.LogWarning("uiInterface could not be found");
        }
        if (draftManager == null)
        {
            Debug.LogWarning("draftManager could not be found");
        }
        if (soundManager == null)
        {
            Debug.LogWarning("soundManager could not be found");
        }
        if (enemyUI == null)
        {
            Debug.LogWarning("enemyUI could not be found");
        }
    }
    private void OnEnable()
    {
        EventManager.enemyDied += OnEnemyDeath;
        EventManager.rewardFinished += OnRewardCollected;
    }

    private void OnDisable()
    {
        EventManager.enemyDied -= OnEnemyDeath;
        EventManager.rewardFinished -= OnRewardCollected;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            settingScript.TurnOnSettings();
        }
    }

    /// <summary>
    /// Phase is set to Enemy first, so ChangePhase flips it to Player and raises StartPlayerTurn
    /// when the new enemy has health above zero.
    /// </summary>
    private void BeginFight()
    {
        soundManager.PlaySound("BattleTheme", PlaySource.Music);
        _currentPhase = Phase.Enemy;
        enemyBehaviour.CreateEnemy();
        Debug.Log("Enemy created");
        enemyBehaviour.GenerateIntent();
        ChangePhase();
        Debug.Log(CurrentPhase);
        soundManager.PlaySound("StartBattleSound", PlaySource.SFX);
    }

    /// <summary>
    /// Handler for rewardFinished: hides the draft and starts the next fight.
    /// </summary>
    private void OnRewardCollected()
    {
        draftPhase(false);
        BeginFight();
        Debug.Log("OnRewardCollected finished");
    }

    private void draftPhase(bool isDrafting)
    {
        // A reward taken while the draft still slides in must not let the old sequence hide the interface.
        draftSequence?.Kill();
        Sequence sequence = draftSequence = DOTween.Sequence();
        // When sliding in, the interface is disabled only after the 0.8 s slide ends, so the
        // battle view stays visible behind it.
        if (isDrafting)
        {
            soundManager.PlaySound("DraftTheme", PlaySource.Music);
            draftCanvas.enabled = true;
            sequence.Append(draftBackgroundImage.GetComponent<RectTransform>().DOAnchorPos(originalInterfacePos, 0.8f).SetEase(Ease.OutBack)).
                AppendCallback(() => 
                {
                    uiInterface.enabled = false;
                });
        }
        else
        {
            // When sliding out, the interface is enabled first, the background moves up to twice
            // its height over 0.4 s, and then the draft canvas is disabled.
            soundManager.PlaySound("BattleTheme", PlaySource.Music);
            uiInterface.enabled = true;
            sequence.Append(draftBackgroundImage.GetComponent<RectTransform>().DOAnchorPos(new Vector2(originalInterfacePos.x, draftBackgroundImage.GetComponent<RectTransform>().rect.height*2), 0.4f).SetEase(Ease.InQuint)).
                AppendCallback(() =>
                {
                    draftCanvas.enabled = false;
                });
        }
    }

    /// <summary>
    /// Alternates Player and Enemy and raises the matching turn event; from Enemy it stays put
    /// while the enemy has no health, so no player turn starts after a kill.
    /// </summary>
    public void ChangePhase() 
    {
        if (_currentPhase == Phase.None || _currentPhase == Phase.Shop) return;
        if (_currentPhase == Phase.Enemy)
        {
            if (enemyBehaviour.Health > 0)
            {
                _currentPhase = Phase.Player;
                EventManager.StartPlayerTurn();
            }
            else
            {
                Debug.Log("Phase will not be swapped due to enemy being dead");
            }
        }
        else
        {
            _currentPhase = Phase.Enemy;
            EventManager.StartEnemyTurn();
        }
        Debug.Log("Current Phase is: " + _currentPhase);
    }

    public void IncreaseDifficulty()
    {
        _difficulty++;
    }

    public void DecreaseDifficulty()
    {
        _difficulty--;
    }

    /// <summary>
    /// Counts the kill and raises difficulty one fight before each cycle ends. Going from 3 to 4
    /// kills makes (4+1) % 5 zero, so difficulty rises, and the next kill, at 5, gets a relic draft
    /// in DelayedDraftPhase. The victory branch starts no draft.
    /// </summary>
    private void OnEnemyDeath()
    {
        if (_difficulty == 5 && !endlessmode)
        {
            victoryScreenManager.TurnOnVictoryScreen();
            endlessmode = true;
        }
        else
        {
            _enemiesFaced++;
            Debug.Log("Enemy has died");
            if ((_enemiesFaced + 1) % _bossStage == 0)
            {
                IncreaseDifficulty();
                Debug.Log("Difficulty has increased");
            }
            StartCoroutine(DelayedDraftPhase());
        }
    }

    private IEnumerator DelayedDraftPhase()
    {
        // Waits 1.5 s before the draft slides in; the enemy is removed from the UI only after the
        // draft has started.
        yield return new WaitForSeconds(1.5f);
        draftPhase(true);
        Debug.Log("Enemies faced: " + _enemiesFaced + " Bossstage: " + _bossStage + " Difficulty: " + _difficulty);
        if (_enemiesFaced % _bossStage == 0)
        {
            draftManager.RelicDraft();
        }
        else 
        {
            draftManager.Draft();
        }
        enemyUI.KillEnemy();
    }
}
