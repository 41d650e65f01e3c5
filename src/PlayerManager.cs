/*
 * Holds the player's health, maximum health and shield as a scene-wide singleton, and changes them
 * through heal, shield and damage calls. Damage comes off the shield first, and only the overflow
 * reaches health through the PlayerHealth setter, which raises the player-died event at zero or
 * below. While the component is enabled it listens for player and enemy deaths: a player death
 * starts PlayerUI's death coroutine, and an enemy death clears the shield. PlayerUI reads these
 * values every frame to draw its bars.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public static PlayerManager Instance;

    [Header("---Player Variables---")]
    double _playerHealth = 100;
    double _maxHealth = 100;
    double _playerShield;

    PlayerUI playerUI;

    
    public double PlayerShield
    {
        get { return _playerShield; }
        set { _playerShield = value; }
    }

    public double PlayerHealth
    {
        get { return _playerHealth; }
        set
        {
            _playerHealth = value;
            // This fires on every set that leaves health at or below zero, so each hit after death
            // raises the event again.
            if (_playerHealth <= 0)
            {
                EventManager.PlayerDied();
            }
        }
    }

    public double MaxHealth
    {
        get { return _maxHealth; }
        set { _maxHealth = value; }
    }

    // ------------------------------------------------------------------
    private void Awake()
    {
        // The first instance to wake keeps the static reference, and any later copy destroys its
        // own GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        playerUI = FindFirstObjectByType<PlayerUI>();
    }

    private void Start()
    {
        if (playerUI == null)
        {
            Debug.LogWarning("playerUI could not be found");
        }
    }

    private void Update()
    {
        
    }

    // ------------------------------------------------------------------
    void OnEnable()
    {
        EventManager.playerDied += OnPlayerDeath;
        EventManager.enemyDied += OnEnemyDied;
    }

    void OnDisable()
    {
        EventManager.playerDied -= OnPlayerDeath;
        EventManager.enemyDied -= OnEnemyDied;
    }

    public void HealFor(double health)
    {
        // Example: with health 90, healing 20 gives 110, which is above the max of 100, so health
        // is capped at 100. The field is written directly, so healing never raises the death
        // event.
        double healthSoFar = health + _playerHealth;
        // Retrieve Player HP

        // Keep player HP from getting to high
        if (healthSoFar <= _maxHealth)
        {
            _playerHealth += health;
        }
        else if (healthSoFar > _maxHealth)
        {
            _playerHealth = _maxHealth;
        }
    }

    public void ShieldFor(double shield)
    {
        this._playerShield += shield;
    }

    public void TakeDamageFor(double damage)
    {
        // Example: with shield 10, damage 15 takes the else branch, which sets the shield to 0 and
        // lowers health by 5.
        if (damage <= _playerShield) // Only Shield gets damaged
        {
            _playerShield -= damage;
        }
        else
        {
            playerUI.PlayerAnimation("DamageAnim");
            double damageRemaining = damage - _playerShield;
            
            _playerShield = 0;

            PlayerHealth -= damageRemaining;
        }

        Debug.Log("The player is currently at " + _playerHealth + " health.");
    }

    void OnEnemyDied()
    {
        _playerShield = 0;
    }

    void OnPlayerDeath()
    {
        StartCoroutine(playerUI.PlayerDeathAnim());
    }
}
