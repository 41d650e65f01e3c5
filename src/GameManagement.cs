/*
 * Keeps the card GameObjects in four piles (deck, hand, engaged cards, discard) and moves them
 * between the lists with MoveCard, while DOTween animations place each card on screen. Turn events
 * from EventManager drive the flow. A player turn draws cards into the hand. An enemy turn or an
 * enemy death discards everything, and a death also reshuffles the discard pile into the deck and
 * restores the discard count. Two buttons act on the engaged cards: one hands them to
 * CardEffectResolver and sets isAttacking, the other discards them and redraws as many. Update
 * recomputes both buttons' interactable state every frame from the phase, isAttacking and the pile
 * counts.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameManagement : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static GameManagement Instance;
    [Header("---Card Piles---")]
    [SerializeField]
    private List<GameObject> collection = new List<GameObject>();

    public List<GameObject> deck = new List<GameObject>();

    public List<GameObject> hand = new List<GameObject>();

    public List<GameObject> engagedCards = new List<GameObject>();

    public List<GameObject> discardPile = new List<GameObject>();
    
    /// <summary>
    /// Local positions that cards tween to when discarded, and when reshuffled back into the deck.
    /// </summary>
    private Vector3 _discardPosition = new Vector3(1900, -365, 0);
    private Vector3 _deckPosition = new Vector3(-1900, -365, 0);

    [SerializeField]
    private int _handPosition = -365;
    [SerializeField]
    private int _numberOfRemainingDiscards;

    [Header("---Settings---")]
    private int _handSize = 10;
    private int _engageAttackSize = 5;
    /// <summary>
    /// Horizontal spacing per card. The engaged row uses it as is, while the hand shrinks it by 5
    /// per card down to a floor of 35.
    /// </summary>
    private float _screenPositionRatio = 150f;

    private int _numberOfTotalDiscards = 5;
    private int _numberOfTotalCardDraws = 7;
    /// <summary>
    /// True from a Cut click until the next player turn. While it is set, both buttons stay
    /// disabled and the engaged row is not re-sorted.
    /// </summary>
    private bool isAttacking = false;

    [Header("---Objects---")]
    public Transform canvasTransform;
    public Button endTurnButton;
    public Button discardCardsButton;

    public int HandSize { get => _handSize; set => _handSize = value; }
    public int EngageAttackSize { get => _engageAttackSize; set => _engageAttackSize = value; }
    public int NumberOfRemainingDiscards { get => _numberOfRemainingDiscards; set => _numberOfRemainingDiscards = value; }
    public int NumberOfTotalDiscards { get => _numberOfTotalDiscards; set => _numberOfTotalDiscards = value; }
    public int NumberOfTotalCardDraws { get => _numberOfTotalCardDraws; set => _numberOfTotalCardDraws = value; }

    private CardEffectResolver cardEffectResolver;
    private GameloopManager gameloopManager;
    private SoundManager soundManager;

    private void Awake()
    {
        cardEffectResolver = FindFirstObjectByType<CardEffectResolver>();
        gameloopManager = FindFirstObjectByType<GameloopManager>();
        soundManager = FindFirstObjectByType<SoundManager>();

        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void NullWarningLog()
    {
        if (cardEffectResolver == null)
        {
            Debug.LogWarning("cardEffectResolver is null");
        }
        if (endTurnButton == null)
        {
            Debug.LogWarning("endTurnButton is null");
        }
        if (discardCardsButton == null)
        {
            Debug.LogWarning("discardCardsButton is null");
        }
        if (gameloopManager == null)
        {
            Debug.LogWarning("gameloopManager is null");
        }
    }

    private void TestMethod()
    {
    }

    private void OnEnable()
    {
        EventManager.startPlayerTurn += OnPlayerTurn;
        EventManager.enemyDied += OnEnemyDeath;
        EventManager.startEnemyTurn += OnEnemyTurn;
    }

    private void OnDisable()
    {
        EventManager.startPlayerTurn -= OnPlayerTurn;
        EventManager.enemyDied -= OnEnemyDeath;
        EventManager.startEnemyTurn -= OnEnemyTurn;
    }

    /// <summary>
    /// Button listeners are wired here, so both buttons must be assigned; NullWarningLog only logs
    /// and does not stop execution.
    /// </summary>
    private void Start()
    {
        endTurnButton.onClick.AddListener(CutCardsButtonClicked);
        discardCardsButton.onClick.AddListener(DiscardButtonClicked);

        NullWarningLog();
        
        _numberOfRemainingDiscards = _numberOfTotalDiscards;
    }

    private void Update()
    {
        TestMethod();
        UpdateButtonInteractable();
    }

    private void UpdateButtonInteractable()
    {
        // Runs every frame, so it overrides any interactable value set elsewhere, such as the one
        // in OnPlayerTurn, on the next frame.
        if (gameloopManager.CurrentPhase == Phase.Player && isAttacking == false)
        {
            discardCardsButton.interactable = (engagedCards.Count > 0 && _numberOfRemainingDiscards > 0);
            endTurnButton.interactable = (engagedCards.Count > 0);
        }
        else
        {
            discardCardsButton.interactable = false;
            endTurnButton.interactable = false;
        }
    }

    private void CutCardsButtonClicked()
    {
        // Set first so that Update keeps both buttons disabled while the effects resolve. Only the
        // isEngaged flags are cleared below; the cards stay in engagedCards.
        isAttacking = true; 
        endTurnButton.interactable = false;
        Debug.Log("Cut Cards Button was clicked");

        if (engagedCards.Count > 0)
        {
            DisengageCardUI();
            cardEffectResolver.ResolveCards();
        }
    }

    private void DiscardButtonClicked()
    {
        // Read before the loop empties the list. For example, 3 engaged cards are discarded and
        // then DrawCard(3) runs.
        int cardsToDrawCount = engagedCards.Count;
        DisengageCardUI();
        // Each DiscardCard removes engagedCards[0] through MoveCard, so the loop ends once the
        // list is empty.
        while (engagedCards.Count > 0)
        {
            DiscardCard(engagedCards[0], engagedCards);
        }

        DrawCard(cardsToDrawCount);

        UpdateCardSets();
        _numberOfRemainingDiscards--;
    }

    private void DisengageCardUI()
    {
        foreach (GameObject card in engagedCards)
        {
            card.GetComponent<CardUI>().isEngaged = false;
        }
    }

    private void UpdateHand()
    {
        if (hand.Count == 0)
        {
            Debug.LogWarning("UpdatingHand--------------------Hand is empty!");
            return;
        }

        // Centers the row on x = 0 at (index - center) * ratio. With 5 cards, center = 2 and ratio
        // = max(35, 150 - 25) = 125, so the x values are -250, -125, 0, 125, 250.
        float currentHandCenterScreenPosition = (hand.Count - 1) / 2f;
        float ratio = Mathf.Max(35, _screenPositionRatio - hand.Count * 5);
        // Sorting by the current x lets a card dragged past its neighbours take their slot; this
        // builds a new list that replaces hand.
        hand = hand.OrderBy(card => card.GetComponent<RectTransform>().localPosition.x).ToList();

        for (int index = 0; index < hand.Count; index++)
        {
            Debug.Log(string.Format("UpdatingHand--------------------Moving card {0} to position {1}", index, (index - currentHandCenterScreenPosition) * _screenPositionRatio));
            RectTransform cardRectTransform = hand[index].GetComponent<RectTransform>();
            // A card being dragged keeps its slot index but is not tweened, so it stays under the
            // pointer.
            if (hand[index].GetComponent<CardUI>().isDragging == false)
            {
                cardRectTransform
                .DOLocalMove(new Vector3((index - currentHandCenterScreenPosition) * ratio, _handPosition, 0), 0.30f)
                .SetEase(Ease.OutQuad);

                // Sets each card's sibling index to its slot index, so the draw order follows
                // left-to-right order.
                cardRectTransform.transform.SetSiblingIndex(index);

                cardRectTransform
                    .DOScale(new Vector3(1f, 1f, 1f), 0.3f)
                    .SetEase(Ease.OutBounce);

                cardRectTransform
                    .DORotate(new Vector3(0f, 0f, 0f), 0.2f)
                    .SetEase(Ease.OutBounce);
            }
        }
    }

    private void UpdateEngagedCards()
    {
        if (engagedCards.Count == 0)
        {
            Debug.LogWarning("UpdateEngagedCards-----------Engaged cards is empty!");
            return;
        }

        // Same centering as the hand but at y = 0 with fixed spacing; 2 cards give center 0.5 and
        // x = -75 and 75.
        float currentHandCenterScreenPosition = (engagedCards.Count - 1) / 2f;
        // While attacking, the order is frozen as it stood when Cut was clicked.
        if (isAttacking == false)
        {
            engagedCards = engagedCards.OrderBy(card => card.GetComponent<RectTransform>().localPosition.x).ToList();
        }

        for (int index = 0; index < engagedCards.Count; index++)
        {
            RectTransform cardRectTransform = engagedCards[index].GetComponent<RectTransform>();
            if (engagedCards[index].GetComponent<CardUI>().isDragging == false)
            {
                cardRectTransform
                    .DOLocalMove(new Vector3((index - currentHandCenterScreenPosition) * _screenPositionRatio, 0, 0), 0.30f)
                    .SetEase(Ease.OutQuad);

                cardRectTransform.transform.SetSiblingIndex(index);

                cardRectTransform
                    .DOScale(new Vector3(1f, 1f, 1f), 0.3f)
                    .SetEase(Ease.OutBounce);

                cardRectTransform
                    .DORotate(new Vector3(0f, 0f, 0f), 0.2f)
                    .SetEase(Ease.OutBounce);
            }
        }
    }

    /// <summary>
    /// Moves the card from hand to engaged; only the engaged row is re-laid out here.
    /// </summary>
    public void EngageCard(GameObject card)
    {
        Debug.Log("---------Engaged Card:" + card.name);
        MoveCard(card, hand, engagedCards);
        UpdateEngagedCards();
        card.GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, 0f), 0.2f);
    }

    public void DisengageCard(GameObject card)
    {
        Debug.Log("---------Disengaged Card:" + card.name);
        MoveCard(card, engagedCards, hand);
        UpdateEngagedCards();
    }

    /// <summary>
    /// With the default limit of 5, this returns false once 5 cards are engaged.
    /// </summary>
    public bool IsEngageSlotAvailable()
    {
        if (engagedCards.Count >= _engageAttackSize)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each pass plays the draw sound, refills an empty deck from the discard pile, then takes a
    /// random deck card only while hand plus engaged is below HandSize. With HandSize 10, hand 6,
    /// engaged 2 and cardAmount 7, only 2 cards are drawn; the remaining passes add nothing but
    /// still re-lay out the hand.
    /// </summary>
    private void DrawCard(int cardAmount)
    {
        for (int drawingCardsLoop = 0; drawingCardsLoop < cardAmount; drawingCardsLoop++)
        {
            soundManager.PlaySound("DrawCard", PlaySource.SFX);
            
            if (deck.Count == 0)
            {
                ShuffleDiscardPileToDeck();
            }
            Debug.Log("hand count" + hand.Count.ToString() + " engaged cardsd count " + engagedCards.Count.ToString() + " HandSize" + HandSize.ToString() + "deckcount " + deck.Count.ToString() + "card to draw" + _numberOfTotalCardDraws.ToString());
            if (hand.Count + engagedCards.Count <= HandSize - 1 && deck.Count > 0)
            {
                Debug.Log("Drawing cards");
                int randomCardIndex = UnityEngine.Random.Range(0, deck.Count);
                // Deck cards are inactive (AddCard and SetDiscardPileInactive turn them off), so
                // the card is activated before it enters the hand.
                deck[randomCardIndex].SetActive(true);
                MoveCard(deck[randomCardIndex], deck, hand);
            }
            UpdateHand();
        }
    }

    /// <summary>
    /// Moves random discard cards one by one into the deck, then tweens every deck card, including
    /// ones already there, to _deckPosition.
    /// </summary>
    private void ShuffleDiscardPileToDeck()
    {
        while (discardPile.Count > 0)
        {
            MoveCard(discardPile[UnityEngine.Random.Range(0, discardPile.Count)], discardPile, deck);
        }
        for (int i = 0; i < deck.Count; i++)
        {
            deck[i].GetComponent<RectTransform>().DOLocalMove(_deckPosition, 0.3f).SetEase(Ease.OutQuad);
        }
    }

    /// <summary>
    /// Empties hand first, then engaged cards; hiding is deferred to the coroutine so the discard
    /// tweens can play out.
    /// </summary>
    public void EndTurnDiscard()
    {
        Debug.Log("End turn discard was called");
        while (hand.Count > 0)
        {
            DiscardCard(hand[0], hand);
        }
        while (engagedCards.Count > 0)
        {
            DiscardCard(engagedCards[0], engagedCards);
        }
        StartCoroutine(SetDiscardPileInactive());
    }

    /// <summary>
    /// Adds to endingList before removing from startingList. If the card is absent, it only logs
    /// and neither list changes. Remove takes the first match only, so one call moves a single card
    /// even when it appears more than once.
    /// </summary>
    private void MoveCard(GameObject card, List<GameObject> startingList, List<GameObject> endingList)
    {
        if (startingList.Contains(card))
        {
            Debug.Log("Moving card from " + startingList + " to " + endingList);
            endingList.Add(card);
            startingList.Remove(card);
        }
        else
        {
            Debug.Log(card.name + " | with ID: " + card.GetInstanceID() + " cannot be found in " + startingList);
        }
    }

    private IEnumerator<WaitForSeconds> SetDiscardPileInactive()
    {
        List<GameObject> discarded = new List<GameObject>(discardPile); // An enemy's death shuffles them into the deck before the wait ends
        // 0.31 s is just longer than the 0.30 s discard tween, so cards reach the discard spot
        // before being deactivated.
        yield return new WaitForSeconds(0.30f + 0.01f);

        for (int index = 0; index < discarded.Count; index++)
        {
            discarded[index].SetActive(false);
            // Clears the engaged flag too, so the card starts unengaged when drawn again.
            discarded[index].GetComponent<CardUI>().isEngaged = false;
        }
    }

    /// <summary>
    /// The list move happens at once, while the tween to _discardPosition at quarter scale plays
    /// over the next 0.30 s.
    /// </summary>
    private void DiscardCard(GameObject card, List<GameObject> cardList)
    {
        RectTransform cardRectTransform = card.GetComponent<RectTransform>();
        cardRectTransform
            .DOLocalMove(_discardPosition, 0.30f)
            .SetEase(Ease.OutQuad);

        cardRectTransform
            .DOScale(new Vector3(0.25f, 0.25f, 1f), 0.30f)
            .SetEase(Ease.OutQuad);

        MoveCard(card, cardList, discardPile);
    }

    public void UpdateCardSets()
    {
        UpdateHand();
        UpdateEngagedCards();
    }

    /// <summary>
    /// Returns the serialized list itself, so callers modify the same list.
    /// </summary>
    public List<GameObject> GetAllCards()
    {
        return collection;
    }

    /// <summary>
    /// A new card enters the deck inactive, parented to the canvas; with worldPositionStays false
    /// it keeps its local layout values.
    /// </summary>
    public void AddCard(GameObject card)
    {
        card.SetActive(false);
        card.GetComponent<CardUI>().CurrentContext = InteractionContext.Gameplay;
        card.transform.SetParent(canvasTransform, false);
        deck.Add(card);
    }

    private void OnPlayerTurn()
    {
        isAttacking = false;
        Debug.Log("_numberOfTotalCardDraws" + _numberOfTotalCardDraws.ToString() + " attempting to draw cards");
        DrawCard(_numberOfTotalCardDraws);
        endTurnButton.interactable = true;
    }

    /// <summary>
    /// The discard coroutine started by EndTurnDiscard still deactivates these cards after they are
    /// shuffled into the deck.
    /// </summary>
    private void OnEnemyDeath()
    {
        EndTurnDiscard();
        ShuffleDiscardPileToDeck();
        _numberOfRemainingDiscards = _numberOfTotalDiscards;
    }

    private void OnEnemyTurn()
    {
        EndTurnDiscard();
    }
}
