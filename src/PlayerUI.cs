/*
 * Draws the player's health and shield bars from PlayerManager each frame, spawns the player model
 * at a spawn point and plays its animations. Start places the stat panel over the spawn point on
 * screen, instantiates the model as a child of that point and takes the Animator from the model's
 * root. PlayerManager calls PlayerAnimation when damage gets past the shield, and starts
 * PlayerDeathAnim on death, which plays the death trigger and then shows the game-over screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class PlayerUI : MonoBehaviour
{
    [Header("---Outside Variables")]
    PlayerManager playerManager;
    GameoverScreenManager gameoverScreenManager;

    [SerializeField] Slider healthSlider;
    [SerializeField] Slider shieldSlider;
    [SerializeField] TextMeshProUGUI healthbarText;
    [SerializeField] TextMeshProUGUI shieldbarText;
    [SerializeField] Transform playerSpawnPosition;
    [SerializeField] RectTransform playerStatUi;
    Animator animator;
    [SerializeField] GameObject currentModel;
    GameObject spawnedPlayerModel;


    // Condensed Variables
    int iconOffset = 60;

    // ---------------

    void Awake()
    {
        playerManager = FindAnyObjectByType<PlayerManager>();
        gameoverScreenManager = FindAnyObjectByType<GameoverScreenManager>();
    }

    void Start()
    {
        if (gameoverScreenManager == null)
        {
            Debug.LogWarning("gameoverScreenManager could not be found");
        }
        if (playerManager == null)
        {
            Debug.LogWarning("playerManager could not be found");
        }

        // Adjust Statbar Position
        Vector3 screenPointPlayerSpawnPos = Camera.main.WorldToScreenPoint(playerSpawnPosition.position);
        // Subtracting half the screen size gives a pixel offset from the screen centre. For
        // example, x = 1200 on a 1920-wide screen gives 240.
        float playerSpawnPositionX = screenPointPlayerSpawnPos.x - Screen.width / 2;
        float playerSpawnPositionY = screenPointPlayerSpawnPos.y - Screen.height / 2;
        playerStatUi.anchoredPosition = new Vector3(playerSpawnPositionX, playerSpawnPositionY, 0f);
        spawnedPlayerModel = Instantiate(currentModel, playerSpawnPosition);

        // Get Animator For Player
        animator = spawnedPlayerModel.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateHealthbar();
        UpdateShieldbar();
    }

    // Status UI Methods
    void UpdateHealthbar()
    {
        // Returning early at zero max health avoids dividing by zero for both the bar and the
        // text.
        if (playerManager.MaxHealth == 0)
        {
            Debug.LogWarning("playerHealth has hit 0");
            return;
        }
        // Example: 50 / 100 gives 0.5. Negative health after death falls to the else branch and
        // shows an empty bar.
        float healthbarPercent = (float)(playerManager.PlayerHealth / playerManager.MaxHealth);
        if (healthbarPercent > 0)
        {
            healthSlider.value = healthbarPercent;
        }
        else
        {
            healthSlider.value = 0;
        }
        
        healthbarText.text = playerManager.PlayerHealth + " / " + playerManager.MaxHealth;
    }

    void UpdateShieldbar()
    {
        // The shield is measured against max health, so a shield of 25 with a max of 100 fills a
        // quarter of the bar.
        float shieldbarPercent = (float)(playerManager.PlayerShield / playerManager.MaxHealth);

        if (shieldbarPercent > 0) // Shield exists
        {
            shieldSlider.value = shieldbarPercent;
        }
        else // Set Shield To empty
        {
            shieldSlider.value = 0;
        }

        // Setup text value
        if (playerManager.PlayerShield > 0)
        {
            shieldbarText.text = "+ " + playerManager.PlayerShield.ToString();
        }
        else
        {
            shieldbarText.text = "";
        }
    }

    // Animation Methods
    public void PlayerAnimation(string animType)
    {
        if (animator == null)
        {
            Debug.LogWarning("animator could not be found");
            return;
        }
        // Clearing the trigger first drops any still-pending request before it is set again.
        animator.ResetTrigger(animType);
        animator.SetTrigger(animType);
    }

    public IEnumerator PlayerDeathAnim()
    {
        Debug.Log("Playing death animation");
        PlayerAnimation("DeathAnim");

        // This wait uses scaled time, so the game-over screen appears one second after the death
        // trigger.
        yield return new WaitForSeconds(1f);

        gameoverScreenManager.TurnOnGameoverScreen();
    }
}
