/*
 * Drives one card on screen: fills its text and art from CardData, tilts and enlarges it under the
 * pointer, and handles dragging and clicking. What responds depends on CurrentContext: dragging
 * and engaging work only in Gameplay, hover effects are skipped in Preview, and a click in
 * Selection hands the card to DraftUI once before moving it to Selected. Scene services are looked
 * up once in Awake. GameManagement.UpdateCardSets is called after a hover exit while not dragging,
 * on each drag step, at drag end and after gameplay clicks.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public enum InteractionContext
{
    /// <summary>
    /// The only context where drag and click-to-engage run; clicks here also need the Player phase.
    /// </summary>
    Gameplay,
    /// <summary>
    /// Entered after a draft pick, so later clicks only play the sound.
    /// </summary>
    Selected,
    /// <summary>
    /// A left click passes the card to DraftUI.
    /// </summary>
    Selection,
    /// <summary>
    /// Hover enlargement and tilt are skipped, but clicks still play a sound.
    /// </summary>
    Preview
}

public class CardUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    [Header("---Card UI Info---")]
    public TextMeshProUGUI cardNameText;
    public TextMeshProUGUI cardDescriptionText;
    public Image cardArtwork;
    public Image cardBackground;
    /// <summary>
    /// Saved when hovering begins on a card that is not engaged, and when a drag begins, then
    /// restored on pointer exit so the card returns to its place in the drawing order.
    /// </summary>
    private int originalSiblingIndex;

    /// <summary>
    /// Serialized so a prefab or scene can start the card in a chosen context.
    /// </summary>
    [SerializeField]
    private InteractionContext _currentContext;
    public InteractionContext CurrentContext
    {
        get { return _currentContext; }
        set { _currentContext = value; }
    }


    [Header("---Outside Variables---")]
    private Canvas canvas;
    private GameManagement gameManager;
    private DraftUI draftUI;
    private GameloopManager gameloopManager;
    private SoundManager soundManager;

    [Header("---CardData---")]
    public CardData cardData;

    [Header("---CardVariables---")]
    private Vector3 originalRotation;
    private Vector3 targetRotation;
    private Vector2 originalPos;
    /// <summary>
    /// On hover the shadow shifts 20 units right and 20 down from its resting spot.
    /// </summary>
    private Vector2 shadowOffset = new Vector2(20f, -20f);
    private Color shadowReshade;
    private Color originalShadowColor;
    public Image shadow;
    private RectTransform rectTransform;
    private Vector2 positionTracker;
    /// <summary>
    /// True while the card sits in an engage slot; blocks the hover enlargement and the tilt.
    /// </summary>
    public bool isEngaged = false;
    private string highlightColorHexcode = "#0000FF";

    [Header("---Mouse Variables---")]
    public bool isHovered = false;
    public bool isDragging = false;
    /// <summary>
    /// After a pointer enter, further enters are ignored until this timer reaches hoverLockOutTime,
    /// which is 0.2 seconds.
    /// </summary>
    private float hoverLockOutTimer = 0f;
    private float hoverLockOutTime = 0.2f;
    private bool isLockedOut = false;

    /// <summary>
    /// Lookups run in Awake so they are ready before Start's SetupCard and before any pointer event
    /// arrives.
    /// </summary>
    private void Awake()
    {   

        canvas = GetComponentInParent<Canvas>();
        rectTransform = GetComponent<RectTransform>();
        gameManager = FindFirstObjectByType<GameManagement>();
        draftUI = FindFirstObjectByType<DraftUI>();
        gameloopManager = FindAnyObjectByType<GameloopManager>();
        soundManager = FindFirstObjectByType<SoundManager>();
    }


    void Start()
    {

        SetupCard();
        originalRotation = transform.eulerAngles;

        // The shadow's resting position and colour are captured only when a shadow is assigned.
        if (shadow != null)
        {
            originalPos = shadow.rectTransform.anchoredPosition;
            originalShadowColor = shadow.color;
        }

        if(soundManager == null)
        {
            Debug.LogWarning("soundManager could not be found");
        }
    }

    /// <summary>
    /// Public so an effect can redraw the card after changing its CardData; needs cardData and all
    /// three UI references set.
    /// </summary>
    public void SetupCard()
    {
        cardNameText.text = cardData.cardName;
        cardDescriptionText.text = TextAssistant.HighlightNumbersInText(cardData.cardDescription, highlightColorHexcode);
        cardArtwork.sprite = cardData.artwork;
    }

    void Update()
    {
        if (isLockedOut)
        {
            // The lockout clears once the accumulated frame time reaches 0.2 seconds, and the
            // timer resets to zero.
            hoverLockOutTimer += Time.deltaTime;

            if (hoverLockOutTimer >= hoverLockOutTime)
            {
                isLockedOut = false;
                hoverLockOutTimer = 0f;
            }
        }

        // Tilt follows the pointer only for a hovered card that is neither dragged nor engaged and
        // is not in Preview.
        if (isHovered && !isDragging && !isEngaged && CurrentContext != InteractionContext.Preview)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out localPoint);
            Vector2 tiltDirection = localPoint - rectTransform.anchoredPosition;

            // Offsets are scaled to -1..1 and then to at most 30 degrees: a pointer 65 units right
            // gives 65/130 = 0.5, so 15 degrees; 340 units up clamps to 30.
            float tiltX = Mathf.Clamp(tiltDirection.x / 130, -1f, 1f) * 30;
            float tiltY = Mathf.Clamp(tiltDirection.y / 170, -1f, 1f) * 30;

            // A new tween starts every frame while hovering; horizontal offset turns the card
            // about Y, vertical offset about X.
            transform.DORotate(new Vector3(tiltY, -tiltX, 0), 0.2f).SetEase(Ease.OutBack);

            Debug.Log("Card tilt information --> " + "local mouse position: " + localPoint.ToString() + " tilt offset: " + tiltDirection.ToString());
        }

        positionTracker = transform.position;

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The lockout is checked and started before the Preview check, so Preview cards also start
        // it.
        if (isLockedOut) return;
        isLockedOut = true;
        hoverLockOutTimer = 0f;

        if (InteractionContext.Preview == CurrentContext) return;

        soundManager.PlaySound("HoverCard", PlaySource.SFX);



        isHovered = true;

        // An engaged card still sets the hover flag and plays the sound, but is not raised, scaled
        // or shadowed.
        if (!isEngaged)
        {
            originalSiblingIndex = transform.GetSiblingIndex();
            transform.SetAsLastSibling();
            transform.DOScale(new Vector3(1.25f, 1.25f, 1f), 0.3f).SetEase(Ease.InBack);
            shadow.rectTransform.DOAnchorPos(originalPos + shadowOffset, 0.3f).SetEase(Ease.OutSine);
            shadowReshade = shadow.color;
            // The shadow fades to half its starting alpha, for example 0.8 becomes 0.4.
            shadowReshade.a = originalShadowColor.a/2;
            shadow.color = shadowReshade;
        }


    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (InteractionContext.Preview == CurrentContext) return;
        isHovered = false;

        // During a drag the card keeps its raised state until the drag ends.
        if (!isDragging)
        {
            transform.SetSiblingIndex(originalSiblingIndex);
            transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBounce);
            transform.DORotate(new Vector3(0, 0, 0), 0.2f).SetEase(Ease.OutBounce);
            shadow.rectTransform.DOAnchorPos(originalPos, 0.3f).SetEase(Ease.InSine);
            shadow.color = originalShadowColor;
            gameManager.UpdateCardSets();

        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Outside Gameplay no drag starts, so isDragging stays false.
        if (_currentContext != InteractionContext.Gameplay)
            return;

        isDragging = true;
        originalSiblingIndex = this.transform.GetSiblingIndex();
        this.transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData eventData)
    {

        if(_currentContext != InteractionContext.Gameplay)
            return;

        Vector3 mousePosition;

        // Turns the pointer's screen position into a world point on the canvas plane, and the card
        // snaps there.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(
            canvas.transform as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out mousePosition
        );
        this.transform.position = mousePosition;

        // Leans the card about Z in proportion to horizontal pointer speed: a delta of 10 gives 15
        // degrees.
        Quaternion targetTiltRotation = Quaternion.Euler(0, 0, eventData.delta.x * 1.5f);
        this.transform.DORotateQuaternion(targetTiltRotation, 0.2f).SetEase(Ease.OutQuad);

        gameManager.UpdateCardSets();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(_currentContext != InteractionContext.Gameplay)
            return;

        isDragging = false;
        // Stops any running tilt or scale tweens, so the card stays where it was dropped.
        this.transform.DOKill();
        gameManager.UpdateCardSets();

    }

    public void OnPointerClick(PointerEventData eventData)
    {


        // Only left clicks count, and none while a drag is in progress.
        if (eventData.button == PointerEventData.InputButton.Left && !isDragging)
        {

            soundManager.PlaySound("CardSelect", PlaySource.SFX);

            // Engaging needs both the Gameplay context and the Player phase; otherwise only the
            // sound plays.
            if (_currentContext == InteractionContext.Gameplay && gameloopManager.CurrentPhase == Phase.Player)
            {
                
                if (!isEngaged)
                {
                    // Engaging needs a free slot; with none, the card only shakes as a refusal and
                    // stays unengaged.
                    if (gameManager.IsEngageSlotAvailable())
                    {
                        gameManager.EngageCard(gameObject);
                        isEngaged = true;
                        this.transform.DOShakePosition(0.25f, new Vector3(15, 15, 0f), 35, 45, true, true);
                        this.transform.DOShakeRotation(0.25f, new Vector3(0, 0f, 25f), 35, 45, true, ShakeRandomnessMode.Full);
                    }
                    else
                    {
                        this.transform.DOShakeRotation(0.25f, new Vector3(0, 0f, 25f), 45, 45, true, ShakeRandomnessMode.Full);
                    }
                }
                else
                {
                    gameManager.DisengageCard(gameObject);
                    isEngaged = false;
                }
                
                // Runs after both engaging and disengaging.
                gameManager.UpdateCardSets();
            }

            if (_currentContext == InteractionContext.Selection)
            {

                draftUI.CardSelected(gameObject);
                _currentContext = InteractionContext.Selected;  // Prevent re-selection
            }

        }
    }


}
