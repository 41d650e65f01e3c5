/*
 * Shows one relic icon and handles pointer input on it according to its interaction context.
 * Hovering without dragging counts up a timer, shows a tooltip with the relic's name and
 * description once the timer passes 0.4 s, and hides it when the pointer leaves. In Gameplay
 * context the icon can be dragged across the canvas, and RelicManager.UpdateRelicOrder is called
 * on every drag frame and again on release. In Selection context a left click hands the relic to
 * DraftUI and switches the context to Selected, so further clicks are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class RelicUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    [Header("---Relic UI Info")]
    public Image relicArtwork;

    [Header("---RelicData---")]
    public RelicData relicData;

    [Header("---Outside Variables---")]
    Canvas canvas;
    TooltipManager tooltipManager;
    RelicManager relicManager;
    SoundManager soundManager;
    DraftUI draftUI;

    [SerializeField] InteractionContext _currentContext;
    public InteractionContext CurrentContext
    {
        get { return _currentContext; }
        set { _currentContext = value;  }
    }
    [Header("---Relic Variables---")]
    bool isHovering;
    /// <summary>
    /// Update and OnPointerClick both check this flag, so an active drag blocks the tooltip timer
    /// and selection clicks.
    /// </summary>
    public bool isDragging;
    float _hoverTime;
    int _originalSiblingIndex;
    RectTransform rectTransform;

    // --------------------------

    void Awake()
    {
        canvas = GetComponentInParent<Canvas>();
        tooltipManager = FindFirstObjectByType<TooltipManager>(FindObjectsInactive.Include);
        relicManager = FindFirstObjectByType<RelicManager>();
        draftUI = FindFirstObjectByType<DraftUI>();
        rectTransform = GetComponent<RectTransform>();
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    void Start()
    {
        if (tooltipManager == null)
        {
            Debug.LogError("Could not find TooltipManager");
        }

        if (soundManager == null)
        {
            Debug.LogWarning("Could not find soundManager");
        }

        SetupRelic();
    }

    void SetupRelic()
    {
        relicArtwork.sprite = relicData.artwork;
    }

    void Update()
    {
        if (isHovering && !isDragging)
        {
            ShowTooltipAfterDelay();
        }
    }


    // ------------------------------------------------------------------
    // === Relic User Interface Listeners === 
    // ------------------------------------------------------------------
    public void OnPointerEnter(PointerEventData eventData)
    {
        soundManager.PlaySound("RelicHover", PlaySource.SFX);
        isHovering = true;
        // Resetting the timer makes each new hover wait the full delay.
        _hoverTime = 0;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovering = false;
        _hoverTime = 0;
        tooltipManager.TurnOffToolTip();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_currentContext == InteractionContext.Gameplay)
        {
            isDragging = true;
            _hoverTime = 0f;
            // Moving the relic to last sibling draws it above its siblings while it is dragged.
            _originalSiblingIndex = transform.GetSiblingIndex();
            transform.SetAsLastSibling();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_currentContext == InteractionContext.Gameplay)
        {
            // Move Relic
            RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)canvas.transform, eventData.position, eventData.pressEventCamera, out Vector3 worldPos);
            transform.position = worldPos;

            // Propagate through all Relics while dragging
            relicManager.UpdateRelicOrder();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // This runs in any context, so the dragging flag is always cleared on release.
        isDragging = false;

        relicManager.UpdateRelicOrder(); // Final Update check for relic order
    }


    // (Since there is no subtitle prefab for Relic UI, we can do this from here)
    void ShowTooltipAfterDelay()
    {
        _hoverTime += Time.deltaTime;
        // Past the threshold, the tooltip call repeats every frame until the pointer leaves. At 60
        // fps the delay is about 24 frames.
        if (_hoverTime >= 0.4f)
        {
            Debug.Log("Showing Relic Tooltip");
            tooltipManager.TurnOnToolTip(relicData.relicName, relicData.relicDescription);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && !isDragging && _currentContext == InteractionContext.Selection)
        {
            draftUI.RelicSelected(gameObject);
            // Leaving Selection makes later clicks fail the context test, so each relic is handed
            // to DraftUI once.
            _currentContext = InteractionContext.Selected;
        }
    }
}
