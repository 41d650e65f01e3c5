/*
 * Presents the current enemy: ShowEnemyModel spawns the model at the spawn point, reveals the
 * health and shield bars and takes the model's Animator, which PlayAnimation then drives. Update
 * mirrors EnemyBehaviour's health and shield into the sliders each frame. The three intent icons
 * are toggled per action type present in the queue, and hovering one builds tooltip text from
 * EnemyBehaviour's matching intents.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnemyUI: MonoBehaviour
{
    private EnemyBehaviour enemyBehaviour;
    private GameObject currentModel;
    private TooltipManager tooltipManager;
    [SerializeField]
    private Transform enemySpawnPosition;
    private UIInterfaceManager interfaceManager;
    private Animator animator;

    
    [Header("---Intent Icons---")]
    [SerializeField]
    private RawImage attackIcon;
    [SerializeField]
    private RawImage shieldIcon;
    [SerializeField]
    private RawImage healIcon;
    private int iconOffset = 60;
    
    

    [Header("---Healthbar Variables---")]
    [SerializeField]
    private Slider healthSlider;
    [SerializeField]
    private TextMeshProUGUI healthbarText;
    [SerializeField]
    private GameObject healthbar;

    [Header("---Shieldbar Variables---")]
    [SerializeField]
    private Slider shieldSlider;
    [SerializeField]
    private TextMeshProUGUI shieldbarText;
    [SerializeField]
    private GameObject shieldbar;
    
    void Awake()
    {
        
        enemyBehaviour = FindFirstObjectByType<EnemyBehaviour>();
        interfaceManager = FindFirstObjectByType<UIInterfaceManager>();
        tooltipManager = FindFirstObjectByType<TooltipManager>();
    }

    void Start()
    {
        NullWarningLog();
        // Icons and bars stay hidden until an enemy and its intents exist.
        SetIntentIcons(false);
        healthbar.SetActive(false);
        shieldbar.SetActive(false);

    }

    private void NullWarningLog()
    {
        if (enemyBehaviour == null)
        {
            Debug.LogWarning("enemyBehavior could not be found");
        }
        if (interfaceManager == null)
        {
            Debug.LogWarning("interfacemanager could not be found");
        }
        if (attackIcon == null)
        {
            Debug.LogWarning("attackIcon could not be found");
        }
        if (shieldIcon == null)
        {
            Debug.LogWarning("shieldIcon could not be found");
        }
        if (healIcon == null)
        {
            Debug.LogWarning("healIcon could not be found");
        }
        if (tooltipManager == null)
        {
            Debug.LogWarning("tooltipManager could not be found");
        }
        if (healthSlider == null)
        {
            Debug.LogWarning("healthSlider could not be found");
        }
        if (shieldSlider == null)
        {
            Debug.LogWarning("shieldSlider could not be found");
        }
    }

    public void SetIntentIcons(bool isEnabled)
    {
        attackIcon.enabled = isEnabled;
        shieldIcon.enabled = isEnabled;
        healIcon.enabled = isEnabled;
    }

    void Update()
    {
        UpdateHealthbar();
        UpdateShieldbar();
    }

    private void UpdateHealthbar()
    {
        // Before any model exists a zero max health is not skipped: 0/0 gives NaN, which fails the
        // > 0 test and sets the slider to 0.
        if (enemyBehaviour.MaxHealth == 0 && currentModel != null)
        {
            Debug.LogWarning("enemyMaxHealth was 0");
            return;
        }
        // Fraction of max health, e.g. 15 of 20 gives 0.75; negative health after a lethal hit
        // shows as 0.
        float healthSliderValue = (float)(enemyBehaviour.Health/ enemyBehaviour.MaxHealth);
        if( healthSliderValue > 0)
        {
            healthSlider.value = healthSliderValue;
        }else{
            healthSlider.value = 0;
        }
        healthbarText.text = enemyBehaviour.Health + " / " + enemyBehaviour.MaxHealth;
    }

    private void UpdateShieldbar()
    {
        // Shield is measured against max health, e.g. 10 shield on 40 max gives 0.25; the Slider
        // clamps anything past its maximum.
        float shieldSliderValue = (float)(enemyBehaviour.Shield/ enemyBehaviour.MaxHealth);
        if(shieldSliderValue > 0)
        {
            shieldSlider.value = shieldSliderValue;
        }else{
            shieldSlider.value = 0;
        }
        if(enemyBehaviour.Shield > 0)
        {
            shieldbarText.text = "+ " + enemyBehaviour.Shield;
        }else{
            shieldbarText.text = "";
        }
    }

    public void ShowEnemyModel(GameObject enemyModel)
    {
        // The previous model is destroyed before spawning so only one model exists at a time.
        if (currentModel != null)
        {
            Destroy(currentModel);
        }
        // A null model returns early, leaving the bars and the old Animator reference as they
        // were.
        if (enemyModel == null)
        {
            Destroy(currentModel);
            Debug.LogWarning("enemyModel was null");
            return;
        }
        currentModel = Instantiate(enemyModel,enemySpawnPosition.position, enemyModel.transform.rotation);
        healthbar.SetActive(true);
        shieldbar.SetActive(true);
        // The spawn point is converted to screen pixels and made relative to the screen centre,
        // e.g. (1200, 700) on a 1920x1080 screen gives (240, 160), for the intent display offset.
        Vector3 enemySpawnPosScreen = Camera.main.WorldToScreenPoint(enemySpawnPosition.position);
        float xPos = enemySpawnPosScreen.x - Screen.width / 2;
        float yPos = enemySpawnPosScreen.y - Screen.height / 2;
        interfaceManager.AdjustIntentPosition(new Vector3(xPos, yPos, 0));
        // PlayAnimation depends on this Animator, so it needs a model to have been shown.
        animator = currentModel.GetComponent<Animator>();
    }

    public void KillEnemy()
    {
        Destroy(currentModel);
    }

    public void ShowEnemyIntentIcons(List<EnemyIntent> intents)
    {
        Debug.Log("EnemySpawnPosition: " + enemySpawnPosition.position);
        // All icons are hidden first, then one per action type present is shown, so duplicate
        // intents share a single icon.
        SetIntentIcons(false);
        foreach (EnemyIntent intent in intents)
        {
            Debug.Log(intent.actionType);
            switch (intent.actionType)
            {
                case ActionType.Attack:
                attackIcon.enabled = true;
                    break;
                case ActionType.Shield:
                    shieldIcon.enabled = true;
                    break;
                case ActionType.Heal:
                    healIcon.enabled = true;
                    break;
                default:
                    break;
            }

        }
    }

    public void IntentBeingHovered(ActionType intent)
    {
        string _description = "";
        var intentOfTypes = enemyBehaviour.GetIntentsOfType(intent);
        // Several intents of one type are joined with ",<br>", a line break in TextMeshPro rich
        // text; a single intent is used as is.
        if(intentOfTypes.Count > 1)
        {
            for (int i = 0; i < intentOfTypes.Count; i++)
            {
                if (intentOfTypes.Count-1 == i)
                {
                    _description += intentOfTypes[i].description;
                }else{
                    _description += intentOfTypes[i].description + ",<br>";
                }
            }
        }else{
            // With no intent of this type the list is empty and this index throws.
            _description = intentOfTypes[0].description;
        }
        tooltipManager.TurnOnToolTip(intent.ToString(), _description);
    }

    public void PlayAnimation(string animationTrigger)
    {
        // Resetting before setting clears any still-pending copy of the trigger before it is
        // raised again.
        animator.ResetTrigger(animationTrigger);
        animator.SetTrigger(animationTrigger);
    }
}
