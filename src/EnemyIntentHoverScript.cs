/*
 * Shows an intent tooltip once the pointer has rested on an intent icon for 0.4 seconds: enter
 * resets a timer, Update accumulates frame time while hovering, and exit resets it and hides the
 * tooltip. The serialized action type tells EnemyUI which queued intents to describe.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EnemyIntentHoverScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private bool isHovering;
    private float _hoverTime;
    private TooltipManager tooltipManager;
    private EnemyUI enemyUI;
    [SerializeField]
    private ActionType intent;

    void Awake()
    {
        tooltipManager = FindFirstObjectByType<TooltipManager>();
        enemyUI = FindAnyObjectByType<EnemyUI>();
    }
    void Start()
    {
        if (tooltipManager == null)
        {
            Debug.LogWarning("tooltipManager could not be found");
        }
        if (enemyUI == null)
        {
            Debug.LogWarning("enemyUI could not be found");
        }
    }
    void Update()
    {
        if (isHovering)
        {
            Debug.Log("This is being hovered");
            ShowTooltipAfterDelay();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovering = false;
        _hoverTime = 0;
        tooltipManager.TurnOffToolTip();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovering = true;
        _hoverTime = 0;
    }
    private void ShowTooltipAfterDelay()
    {
        _hoverTime += Time.deltaTime;
        // Past the threshold this calls EnemyUI on every frame until the pointer leaves,
        // rebuilding the tooltip each time.
        if(_hoverTime >= 0.4f)
        {
            enemyUI.IntentBeingHovered(intent);
        }
    }
}
