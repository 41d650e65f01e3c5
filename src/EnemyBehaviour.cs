/*
 * Runs one enemy through its turns: CreateEnemy rolls a type, picks a matching EnemyData asset and
 * raises its health and shield to the game loop's difficulty, GenerateIntent queues randomly
 * chosen attack, shield or heal intents, and ExecuteIntent applies and clears them. Before each
 * pick, UpdateBehaviorWeights rebuilds the three chance fields from the asset and the health of
 * both sides, and ActionSelection reads those fields, so the two must run in that order. The
 * static startEnemyTurn event starts a coroutine that executes the queue, generates the next one,
 * then changes the game phase. Damage goes through TakeDamage and the Health setter, which raises
 * the enemy-died event at or below zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public enum EnemyType
{
    Offensive,
    Defensive,
    Generalist
}

public enum ActionType
{
    Attack,
    Shield,
    Heal
}

public class EnemyBehaviour : MonoBehaviour
{
    /// <summary>
    /// Only meaningful after CreateEnemy overwrites it with a rolled type.
    /// </summary>
    private EnemyType _currentType = EnemyType.Generalist;

    [Header("---Enemy---")]
    [SerializeField]
    private double _health; 
    [SerializeField]
    private double _maxHealth;
    private double _attack;
    /// <summary>
    /// Absorbed before health in TakeDamage; shield intents add to it with no upper cap.
    /// </summary>
    private double _shield; 
    [SerializeField]
    private List<EnemyData> _enemyData = new List<EnemyData>();
    [SerializeField]
    private List<EnemyIntent> _pendingIntents = new List<EnemyIntent>(); 
    private EnemyData _currentEnemy;
    /// <summary>
    /// Working chances, reset from the asset and rescaled to percentages by UpdateBehaviorWeights,
    /// then read by ActionSelection.
    /// </summary>
    private float attackChance;
    private float shieldChance;
    private float healChance;


    [Header("---Outside Variables---")]
    private GameloopManager gameLoopManager;
    private PlayerManager playerManager;
    private EnemyUI enemyUI;

    public EnemyType CurrentType { get => _currentType; set => _currentType = value; }
    /// <summary>
    /// Any assignment at or below zero raises EnemyDied, again on each such write; code that writes
    /// _health directly, as CreateEnemy and healing do, skips this check.
    /// </summary>
    public double Health
    {
        get { return _health; }
        set
        {
            _health = value;
            if(_health <= 0)
            {
                EventManager.EnemyDied();
            }
        }
    }
    public double MaxHealth { get { return _maxHealth; } set { _maxHealth = value; } }
    public double Shield { get => _shield; set => _shield = value; }
    public List<EnemyIntent> PendingIntents { get => _pendingIntents; set => _pendingIntents = value; }

    void Awake()
    {
        gameLoopManager = FindFirstObjectByType<GameloopManager>();
        enemyUI = FindFirstObjectByType<EnemyUI>();
        // Uses the singleton when it is set and otherwise searches the scene.
        playerManager = PlayerManager.Instance ?? FindFirstObjectByType<PlayerManager>();

    }

    void Start()
    {
        if (gameLoopManager == null)
        {
            Debug.LogWarning("The gameLoopManager is null");
        }
        if (playerManager == null)
        {
            Debug.LogWarning("playerManager is null");
        }
        if (enemyUI == null)
        {
            Debug.LogWarning("enemyUI could not be found");
        }

    }

    /// <summary>
    /// Subscriptions are removed in OnDisable so the static events stop calling this enemy once it
    /// is disabled or destroyed.
    /// </summary>
    void OnEnable()
    {
        EventManager.startEnemyTurn += OnEnemyTurn;
        EventManager.enemyDied += OnEnemyDeath;
    }

    void OnDisable()
    {
        EventManager.startEnemyTurn -= OnEnemyTurn;
        EventManager.enemyDied -= OnEnemyDeath;
    }
    void Update()
    {
    }

    /// <summary>
    /// Returns a new list of the queued intents with the given action, in queue order, or an empty
    /// list when none match; EnemyUI builds hover tooltips from it.
    /// </summary>
    public List<EnemyIntent> GetIntentsOfType(ActionType intent){
        List<EnemyIntent> intentsOfType = new List<EnemyIntent>();
        for (int i = 0; i < _pendingIntents.Count; i++)
        {
            if (_pendingIntents[i].actionType == intent)
            {
                intentsOfType.Add(_pendingIntents[i]);
            }
        }
        return intentsOfType;
    } 

    public void CreateEnemy()
    {
        // Clearing the queue first keeps intents of a previous enemy from carrying over.
        _pendingIntents.Clear();
        _currentType = DetermineEnemyType();
        Debug.Log("CurrentType created: " + _currentType);
        var _filteredEnemyData = _enemyData.Where(enemy => enemy.enemyType == _currentType).ToList();
        // An empty filter only logs here; Random.Range(0, 0) then yields 0 and indexing the empty
        // list throws.
        if(_filteredEnemyData.Count == 0)
        {
            Debug.LogWarning("_filteredEnemyData has a length of 0 when trying to filter for enemy of type " + _currentType);
        }
        
        int index = UnityEngine.Random.Range(0, _filteredEnemyData.Count);
        _currentEnemy = _filteredEnemyData[index];
        // Both health fields become baseHealth raised to the difficulty, e.g. baseHealth 5 at
        // difficulty 2 gives 25 of 25; the direct field write bypasses the setter's death check.
        _health = _maxHealth = Math.Pow(_currentEnemy.baseHealth, gameLoopManager.Difficulty);
        // Shield scales the same way; Math.Pow(0, 0) is 1, so a zero-shield asset at difficulty 0
        // starts with 1 shield.
        _shield = Math.Pow(_currentEnemy.shield, gameLoopManager.Difficulty);
        SetToBaseEnemyBehavior();
        Debug.Log("Current enemy:" + _currentEnemy.enemyModel);
        // Spawns the model, shows the bars and fetches the Animator that PlayAnimation later
        // needs.
        enemyUI.ShowEnemyModel(_currentEnemy.enemyModel);
        
    }

    public void GenerateIntent()
    {   
        // New intents are appended to whatever is still queued, and the icons then reflect the
        // whole queue.
        Debug.Log("Creating enemy Intent");
        var _difficulty = gameLoopManager.Difficulty;
        var intentAmount = CalculateIntentAmount(_difficulty);

        // Adds intentAmount intents, at least one.
        for (int i = 0; i < intentAmount; i++)
        {
            // The integer Range excludes 101, so the roll is 1 to 100, matching the percentage
            // bands ActionSelection compares against.
            var randomRoll = UnityEngine.Random.Range(1, 101);
            Debug.Log(randomRoll);
            // Reweighing starts from the asset's base chances each time, so repeated calls in this
            // loop do not compound the multipliers.
            UpdateBehaviorWeights();
            var _actionType = ActionSelection(randomRoll);
            EnemyIntent intent = GetActionOfType(_currentEnemy.AttackVariance, _difficulty, _actionType);

            _pendingIntents.Add(intent);
        }
        enemyUI.ShowEnemyIntentIcons(_pendingIntents);
    }

    private void UpdateBehaviorWeights()
    {
        
        EnemyType enemyType = _currentEnemy.enemyType;
        bool playerHasLowHealth = IsPlayerLow();
        bool enemyHasLowHealth = IsEnemyLow();
        bool enemyCanKillPlayer = EnemyCanKillPlayer();
        bool enemyHasFullHealth = IsEnemyFullHealth();
        bool playerHasFullHealth = IsPlayerFullHealth();

        // Resets to base first so each call applies its adjustments to the asset's values only
        // once.
        SetToBaseEnemyBehavior();
        Debug.Log(attackChance + " " + shieldChance + " " + healChance);
        switch (enemyType)
        {
            
            case EnemyType.Offensive:
                // Offensive leans to heal and shield only when it is low and the player is at full
                // health; otherwise attack is boosted, and boosted again for a low player and for
                // a lethal hit, so attack multiplier 2 can reach 8 times base.
                if (enemyHasLowHealth && playerHasFullHealth)
                {
                    healChance *= _currentEnemy.HealMultiplier;
                    shieldChance *= _currentEnemy.ShieldMultiplier;
                }
                else
                {
                    attackChance *= _currentEnemy.AttackMultiplier;
                }
                if (playerHasLowHealth)
                {
                    attackChance *= _currentEnemy.AttackMultiplier;
                }
                if (enemyCanKillPlayer)
                {
                    attackChance *= _currentEnemy.AttackMultiplier;
                }

                break;



            case EnemyType.Defensive:
                // No healing is weighted at full health.
                if (enemyHasFullHealth)
                {
                    healChance = 0;
                }
                // Heal and shield grow when either side is below a quarter health and the enemy is
                // damaged.
                if((playerHasLowHealth || enemyHasLowHealth) && !enemyHasFullHealth)
                {
                    healChance *= _currentEnemy.HealMultiplier;
                    shieldChance *= _currentEnemy.ShieldMultiplier;
                }
                // At full health with a low player, shield and attack both grow while heal stays
                // at 0.
                if(enemyHasFullHealth && playerHasLowHealth)
                {
                    shieldChance *= _currentEnemy.ShieldMultiplier;
                    attackChance *= _currentEnemy.AttackMultiplier;
                }
                break;


            case EnemyType.Generalist:
                if (enemyHasFullHealth)
                {
                    healChance = 0;
                }

                // An unhurt Generalist presses a low player, while one that is itself low against
                // a healthy player turns to heal and shield.
                if (playerHasLowHealth && enemyHasFullHealth)
                {
                    attackChance *= _currentEnemy.AttackMultiplier;
                }

                if (enemyHasLowHealth && !playerHasLowHealth)
                {
                    healChance *= _currentEnemy.HealMultiplier;
                    shieldChance *= _currentEnemy.ShieldMultiplier;
                }

                // A possible lethal hit removes healing even if a branch above boosted it.
                if (enemyCanKillPlayer)
                {
                    attackChance *= _currentEnemy.AttackMultiplier;
                    healChance = 0;
                }
                break;
        }
        Debug.Log(attackChance + " " + shieldChance + " " + healChance);
        // Worked example: base 50/30/20 with an Offensive enemy, no low health and attack
        // multiplier 2 gives 100/30/20, sum 150, which normalizes to 66.67, 20 and 13.33.
        float chanceSum = attackChance + shieldChance + healChance;

        // Zero chances are left untouched, so when all three are 0 the sum of 0 is never divided
        // by and ActionSelection falls back to Attack.
        if(attackChance > 0){
        attackChance = (attackChance/chanceSum)*100;}

        if(shieldChance > 0){
        shieldChance = (shieldChance/chanceSum)*100;}

        if(healChance > 0){
        healChance = (healChance/chanceSum)*100;}

        // After normalization the sum is 100 up to float rounding; the warning flags anything
        // above.
        if(healChance + attackChance + shieldChance > 100)
        {
            Debug.LogWarning("Chances are higher than 100%: " + (attackChance + healChance + shieldChance));
        }

        Debug.Log("attackChance: " + attackChance + " shieldChance: " + shieldChance + " healChance: " + healChance);
    }

    private void SetToBaseEnemyBehavior()
    {
        attackChance = _currentEnemy.attackChance;
        shieldChance = _currentEnemy.shieldChance;
        healChance = _currentEnemy.healChance;
    }

    private ActionType ActionSelection(float randomRoll)
    {
        // The roll falls into cumulative bands: with 66.67/20/13.33, a roll of 50 attacks, 80
        // shields (up to 86.67) and 95 heals. A roll beyond all bands, as when every chance is 0,
        // keeps this Attack default.
        var actionType = ActionType.Attack;
        Debug.Log("ActionSelect:" + randomRoll);
        Debug.Log(attackChance + " " + shieldChance + " " + healChance);

        if (randomRoll <= attackChance)
        {
            return ActionType.Attack;
        }
        else if (randomRoll <= attackChance + shieldChance)
        {
            return ActionType.Shield;
        }
        else if (randomRoll <= attackChance + shieldChance + healChance)
        {
            return ActionType.Heal;
        }
        Debug.Log(actionType);
        return actionType;
    }

    private bool IsPlayerLow()
    {
        // Strictly below a quarter, e.g. under 10 of 40 max health.
        return playerManager.PlayerHealth < (playerManager.MaxHealth*0.25);
    }
    private bool IsEnemyFullHealth()
    {
        // Exact double comparison; it holds after a full heal because healing clamps health to
        // exactly _maxHealth.
        return _health == _maxHealth;
    }
    private bool IsPlayerFullHealth()
    {
        return playerManager.PlayerHealth == playerManager.MaxHealth;
    }

    private bool IsEnemyLow()
    {
        return _health < (_maxHealth)*0.25;
    }
    
    private bool EnemyCanKillPlayer()
    {
        // Uses 1 + AttackVariance, the largest base damage roll in GetActionOfType, raised to the
        // difficulty.
        double enemyMaxDamage = ScaleExpoByDifficulty(1+_currentEnemy.AttackVariance, gameLoopManager.Difficulty);
        // True only when that ceiling exceeds current health, e.g. variance 2 at difficulty 2
        // gives 3^2 = 9 against 8 health.
        if(enemyMaxDamage > playerManager.PlayerHealth)
        {
            return true;
        }
        return false;
    }

    public void ExecuteIntent()
    {
        // Per-type totals are kept only to choose the animation afterwards.
        double totalDamageTaken = 0, totalShieldTaken = 0, totalHealTaken = 0;
        // A dead enemy, at 0 health or below, does not act.
        if(_health <= 0 )
        {
             return;
            
        }
        foreach (EnemyIntent intent in _pendingIntents)
        {            
            switch (intent.actionType)
            {
                case ActionType.Attack:
                    totalDamageTaken += intent.value;
                    // Each attack intent is passed to the player separately rather than summed.
                    playerManager.TakeDamageFor(intent.value);
                    break;
                case ActionType.Heal:
                    totalHealTaken += intent.value;
                    // Healing clamps at max, e.g. 18 of 20 healed by 5 ends at 20.
                    var healedHealth = _health + intent.value;
                    if (healedHealth <= _maxHealth)
                    {
                        _health += intent.value;
                    }else if(healedHealth > _maxHealth)
                    {
                        _health = _maxHealth;
                    }
                    break;
                case ActionType.Shield:
                    totalShieldTaken += intent.value;
                    _shield += intent.value;                    
                    break;
                default:
                    Debug.LogWarning("Attack was not one of the specified ActionTypes options");    
                    break;
            }
        }
        string animTrigger = GetAnimBasedOnStats(totalDamageTaken, totalHealTaken, totalShieldTaken);
        enemyUI.PlayAnimation(animTrigger);
        // The queue is emptied and icons hidden so the next GenerateIntent starts from nothing.
        _pendingIntents.Clear();
        enemyUI.SetIntentIcons(false);

    }

    private string GetAnimBasedOnStats(double turnDamage, double turnHeal, double turnShield)
    {
        // Picks the largest of the three totals; ties between heal and shield, or damage and
        // shield, go to ShieldAnim, and an all-zero turn also gives ShieldAnim. The returned names
        // are used as Animator trigger names through EnemyUI.PlayAnimation.
        string returnType;
        if(turnHeal > turnDamage){
            if(turnHeal > turnShield){
                returnType = "HealAnim";
            }else{
                returnType = "ShieldAnim";
            }
        }else if(turnDamage > turnShield){
            returnType = "AttackAnim";
        }else{
            returnType = "ShieldAnim";
        }
        return returnType;
    }

private EnemyIntent GetActionOfType(int attackVariance, int _difficulty, ActionType _actionType)
{
    string intentDesc;
    double intentDamage;

    // The integer range excludes its end, so the base is 2 to 1 + attackVariance; variance 2 at
    // difficulty 3 gives 2 or 3, scaled to 8 or 27. The same magnitude serves as damage, heal or
    // shield amount.
    int baseDamage = UnityEngine.Random.Range(2,(2+attackVariance));
    intentDamage =  ScaleExpoByDifficulty(baseDamage, _difficulty);

    switch (_actionType)
    {
        case ActionType.Attack:
            intentDesc = "Enemy intends to attack for " + intentDamage + " damage";
            break;
        case ActionType.Heal:
            intentDesc = "Enemy intends to heal for " + intentDamage + " health";
            break;
        case ActionType.Shield:
            intentDesc = "Enemy intends to shield for " + intentDamage + " shield";
            break;
        default:
            intentDesc = "_actionType was unknown";
            break;
    }

    EnemyIntent intent = new EnemyIntent()
    {
        actionType = _actionType,
        value = intentDamage,
        icon = null,
        description = intentDesc
    };

    return intent;
}

private double ScaleExpoByDifficulty(int baseDamage, int difficulty)
{
    // Mathf.Pow computes in float before the result widens to double; difficulty 0 yields 1 for
    // any base.
    return Mathf.Pow(baseDamage, difficulty);
}

public EnemyType DetermineEnemyType()
{
    // Range(0, 3) yields 0, 1 or 2, giving each type one chance in three.
    int randomValue = UnityEngine.Random.Range(0,3);    
    switch(randomValue){
        case 0:
            return EnemyType.Offensive;
        case 1:
            return EnemyType.Defensive;
        default:
            return EnemyType.Generalist;
        
    }
}

private int CalculateIntentAmount(float difficulty)
{
    // Starts the chain at a 100 percent chance with no intents counted.
    return GetIntentAmount(100,0,difficulty);
}

private int GetIntentAmount(float successChance, int currentCount, float difficulty)
{
    // Each roll at or under the current chance adds an intent and divides the chance by
    // ReductionValue before rolling again; the first miss ends the chain. At difficulty 5 the
    // divisor is 2, so chances run 100, 50, 25 and so on.
    float randomRoll = UnityEngine.Random.Range(0,100.0001f);
    if(randomRoll <= successChance)
    {
        successChance = successChance/ ReductionValue(difficulty);
        currentCount++;
        return GetIntentAmount(successChance, currentCount, difficulty);
    }                                       
    Debug.Log("RandomRoll: " + randomRoll + " upperBoundry: " + successChance + " amount: " + currentCount + " difficulty: " + difficulty);
    return currentCount;
}
private float ReductionValue(float difficulty)
{
    // The divisor falls from 3 at difficulty 0 to the 1.01 floor by difficulty 10, so higher
    // difficulty decays the chance more slowly and yields more intents on average.
    return Mathf.Clamp(3-(difficulty*0.2f),1.01f, 3);
}

    void OnEnemyTurn()
    {
        StartCoroutine(EnemyAttack());
    }

    public void TakeDamage(double damage)
    {
        // Shield absorbs first: damage equal to the shield leaves health untouched, while 8 damage
        // on 5 shield empties the shield and removes 3 health.
        if (damage > _shield)
        {
            var healthDamage = damage - _shield;
            _shield = 0;
            // Going through Health lets the setter raise EnemyDied on a lethal hit.
            Health -= healthDamage;
            // The hurt animation is skipped on a lethal hit so it does not compete with the death
            // animation.
            if (_health > 0)
            {
                enemyUI.PlayAnimation("DamageAnim");
            }
        }
        else
        {
            _shield -= damage;
        }
    }

    void OnEnemyDeath()
    {
        enemyUI.PlayAnimation("DeathAnim");
        // Clearing the queue here leaves nothing for a later ExecuteIntent to apply.
        _pendingIntents.Clear();
    }

    IEnumerator EnemyAttack()
    {
        // Half-second pauses separate acting, showing the next intents and handing the phase to
        // the game loop; the queue runs before new intents are generated so the shown icons
        // describe the coming turn.
        yield return new WaitForSeconds(.5f);
        if (_pendingIntents != null)
        {
            ExecuteIntent();
        }
        yield return new WaitForSeconds(.5f);
            GenerateIntent();
        yield return new WaitForSeconds(.5f);
            gameLoopManager.ChangePhase();
    }

}
