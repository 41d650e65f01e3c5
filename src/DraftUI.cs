/*
 * Shows draft choices on a canvas and animates the player's starter deck with DOTween.
 * DisplayOptions and DisplayRelics clone the offered prefabs into a centred row and hand the
 * clones to DraftManager. A click pulls the clones back together and, after a short wait, reports
 * the pick to DraftManager. Every frame, Update lays the drafted starter deck out in a row along
 * the bottom. That layout stops once TurnOffDraftCounter lifts the cards one by one, and the
 * confirmation button then flies them one at a time to the deck position and starts the relic
 * draft.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DraftUI : MonoBehaviour
{
    #region variable declarations
    [Header("---Outside Variables---"), Space(5)]
    private DraftManager draftManager;
    private GameManagement gameManager;
    private RelicManager relicManager;
    
    private Canvas _canvas;
    private RectTransform _canvasTransform;
    public TextMeshProUGUI _remainingDraftText;
    public Button _draftConfirmationButton;
    /// <summary>
    /// Its anchoredPosition is the target each card flies to in MoveCardsToDeck.
    /// </summary>
    public RectTransform deckPosition;
    private SoundManager soundManager;


    /// <summary>
    /// Holds the prefabs last passed to DisplayOptions or DisplayRelics, not their clones.
    /// </summary>
    private List<GameObject> _currentlyDisplayed;
    /// <summary>
    /// Clones of the current offer, replaced on every display call and shared with DraftManager, so
    /// CardSelected and RelicSelected tween whatever was shown last.
    /// </summary>
    private List<GameObject> _instantiatedObjects;
    /// <summary>
    /// Scratch list rebuilt on every step of MoveCardsToDeck and MoveCardsUp.
    /// </summary>
    private List<GameObject> _sortedList;
    /// <summary>
    /// Set by MoveCardsUp; once true, Update stops laying out the starter deck, so the lifted cards
    /// are not pulled back down.
    /// </summary>
    private bool _isDeckFinished;

    [Header("---DraftUI Variables---")]
    [SerializeField] private Vector2 _centerPosition = new Vector2(0, 0);

    #endregion

    #region NullWarningsChecks
    /// <summary>
    /// Runs after Awake, so the references checked here have already been looked up.
    /// </summary>
    private void Start()
    {
        _draftConfirmationButton.onClick.AddListener(EndDraftButtonClicked);
        _draftConfirmationButton.gameObject.SetActive(false);
        NullWanringLog();
    }

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _canvasTransform = _canvas.GetComponent<RectTransform>();
        
        draftManager = FindFirstObjectByType<DraftManager>();
        gameManager = FindFirstObjectByType<GameManagement>();
        relicManager = FindAnyObjectByType<RelicManager>();
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    #endregion
    private void NullWanringLog()
    {
        if (_canvas == null)
        {
            Debug.LogWarning("_canvas could not be found");
        }
        if (_canvasTransform == null)
        {
            Debug.LogWarning("_canvasTransform could not be found");
        }
        if (draftManager == null)
        {
            Debug.LogWarning("draftManager could not be found");
        }
        if (gameManager == null)
        {
            Debug.LogWarning("gameManager could not be found");
        }
        if (relicManager == null)
        {
            Debug.LogWarning("relicManager could not be found");
        }
        if (deckPosition ==  null)
        {
            Debug.LogWarning("deckPosition could not be found");
        }
        if (soundManager == null)
        {
            Debug.LogWarning("soundManger could not be found");
        }
    }

    /// <summary>
    /// Refreshes the count text, then sorts the deck by current x and tweens each card to its slot,
    /// so newly drafted cards keep left-to-right order. Slots are 125 units apart, centred on zero
    /// at y -325; with four cards the half point is 1.5, giving x -187.5, -62.5, 62.5 and 187.5.
    /// </summary>
    private void Update()
    {
        List<GameObject> deck = draftManager.GetStarterDeck();
        _remainingDraftText.text = deck.Count.ToString() + " / " + draftManager.StarterDeckSize.ToString();
        if (deck.Count > 0 && !_isDeckFinished)
        {
            float _halfPoint = (deck.Count-1) / 2f;
            deck = deck.OrderBy(card => card.GetComponent<RectTransform>().localPosition.x).ToList();
            for (int i = 0; i < deck.Count; i++)
            {
                RectTransform _card = deck[i].GetComponent<RectTransform>();
                _card.DOLocalMove(new Vector3((i-_halfPoint)*125, -325, 0), 0.3f).SetEase(Ease.OutQuad);
                // Sibling order follows the sort, so cards further right draw on top of their left
                // neighbours.
                _card.transform.SetSiblingIndex(i);
            }
        }
    }

    /// <summary>
    /// Each clone starts at the canvas origin and bounces to its slot over a random 0.2–0.55 s, so
    /// the cards land out of step.
    /// </summary>
    public void DisplayOptions(List<GameObject> displayOptions)
    {
        _instantiatedObjects = new List<GameObject>();
        _currentlyDisplayed = displayOptions;
        for (int i = 0; i < _currentlyDisplayed.Count; i++)
        {
            GameObject _instance = Instantiate(_currentlyDisplayed[i], _canvasTransform, false);
            _instance.GetComponent<CardUI>().CurrentContext = InteractionContext.Selection;
            _instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            float _width = _instance.GetComponent<RectTransform>().rect.width;
            // Slots sit one and a half widths apart, starting 1.5 widths left of centre; for width
            // 200 and centre 0, i = 0, 1, 2 give -300, 0 and 300, which centres exactly three
            // options.
            float _startPosition = _centerPosition.x - _width - _width / 2 + i * _width + i * _width / 2;
            _instance.GetComponent<RectTransform>().DOLocalMove(new Vector3(_startPosition, 0, 0), UnityEngine.Random.Range(0.2f, 0.55f)).SetEase(Ease.OutBounce);
            _instantiatedObjects.Add(_instance);
        }
        // DraftManager gets the same list, so it knows which clones belong to this offer.
        draftManager.SetCurrentInstantiatedObjects(_instantiatedObjects);
    }

    /// <summary>
    /// Uses the same layout as DisplayOptions but sets the context on RelicUI instead of CardUI, so
    /// each prefab needs a RelicUI.
    /// </summary>
    public void DisplayRelics(List<GameObject> displayOptions)
    {
        _instantiatedObjects = new List<GameObject>();
        _currentlyDisplayed = displayOptions;
        for (int i = 0; i < _currentlyDisplayed.Count; i++)
        {
            GameObject _instance = Instantiate(_currentlyDisplayed[i], _canvasTransform, false);
            _instance.GetComponent<RelicUI>().CurrentContext = InteractionContext.Selection;
            _instance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            float _width = _instance.GetComponent<RectTransform>().rect.width;
            float _startPosition = _centerPosition.x - _width - _width / 2 + i * _width + i * _width / 2;
            _instance.GetComponent<RectTransform>().DOLocalMove(new Vector3(_startPosition, 0, 0), UnityEngine.Random.Range(0.2f, 0.55f)).SetEase(Ease.OutBounce);
            _instantiatedObjects.Add(_instance);
        }

        draftManager.SetCurrentInstantiatedObjects(_instantiatedObjects);
    }

    /// <summary>
    /// Pulls every shown option back to the centre, then reports the pick after 0.4 s, by which
    /// time the 0.2–0.4 s tweens have ended.
    /// </summary>
    public void CardSelected(GameObject card)
    {
        for (int i = 0; i < _instantiatedObjects.Count; i++)
        {
            _instantiatedObjects[i].GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 0, 0), UnityEngine.Random.Range(0.2f, 0.4f)).SetEase(Ease.OutFlash);
        }   
        StartCoroutine(DraftManagerCardCall(card));
    }

    public void RelicSelected(GameObject relic)
    {
        for (int i = 0; i < _instantiatedObjects.Count; i++)
        {
            _instantiatedObjects[i].GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 0, 0), UnityEngine.Random.Range(0.2f, 0.4f)).SetEase(Ease.OutFlash);
        }
        StartCoroutine(DraftManagerRelicCall(relic));
    }

    /// <summary>
    /// Hides the count and starts lifting the deck; the lift also stops the layout in Update.
    /// </summary>
    public void TurnOffDraftCounter()
    {
        _remainingDraftText.enabled = false;
        StartCoroutine(MoveCardsUp());
    }

    /// <summary>
    /// The relic draft starts at once, while the cards are still flying to the deck one by one.
    /// </summary>
    private void EndDraftButtonClicked()
    {
        Debug.Log("EndDraftButtonClicked");
        MoveCardsToDeck(0);
        _draftConfirmationButton.gameObject.SetActive(false);
        draftManager.RelicDraft();
    }

    /// <summary>
    /// Moves one card per call and chains the next call from the tween's OnComplete. When cardIndex
    /// reaches StarterDeckSize, every card has been sent, and the starter deck is added to the
    /// deck. The list is re-sorted by current x on each step and indexed by cardIndex.
    /// </summary>
    private void MoveCardsToDeck(int cardIndex = 0)
    {
        if (cardIndex == draftManager.StarterDeckSize)
        {
            draftManager.AddStarterDeckToDeck();
            return;
        }
        _sortedList = draftManager.StarterDeck.OrderBy(card => card.GetComponent<RectTransform>().localPosition.x).ToList();
        RectTransform _card = _sortedList[cardIndex].GetComponent<RectTransform>();
        cardIndex++;
        soundManager.PlaySound("DrawCard", PlaySource.SFX);
        Sequence drawCardSequence = DOTween.Sequence();
        drawCardSequence.Append(_card.DOLocalMove(deckPosition.anchoredPosition, 0.1f).SetEase(Ease.OutCubic));
        drawCardSequence.OnComplete(() =>
        {
            MoveCardsToDeck(cardIndex);
        });
    }

    /// <summary>
    /// IsDrafting chooses the target: true means the starter-deck draft, false means a card reward.
    /// </summary>
    private IEnumerator DraftManagerCardCall(GameObject card)
    {
        yield return new WaitForSeconds(0.4f);
        if (!draftManager.IsDrafting)
        {
            draftManager.SelectedCardReward(card);
            Debug.Log("CardReward");
        }
        else
        {
            draftManager.SelectedCardDraft(card);
            Debug.Log("CardDraft");
        }
    }

    private IEnumerator DraftManagerRelicCall(GameObject relic)
    {
        yield return new WaitForSeconds(0.4f);
        draftManager.SelectedRelicReward(relic);
    }

    /// <summary>
    /// Lifts one card 300 units every 0.1 s, each step starting a new coroutine for the next index
    /// until StarterDeckSize cards are lifted.
    /// </summary>
    private IEnumerator MoveCardsUp(int _listCounter = 0)
    {
        yield return new WaitForSeconds(0.1f);
        // Set before the first lift, so Update no longer tweens cards back to y -325 over this
        // move.
        _isDeckFinished = true;
        if (_listCounter < draftManager.StarterDeckSize)
        {
            _sortedList = draftManager.StarterDeck.OrderBy(card => card.GetComponent<RectTransform>().localPosition.x).ToList();
            RectTransform _card = _sortedList[_listCounter].GetComponent<RectTransform>();
            _card.DOLocalMove(new Vector3(_card.anchoredPosition.x, _card.anchoredPosition.y+300, 0), 0.3f).SetEase(Ease.InOutBack);
            _listCounter++;
            soundManager.PlaySound("HoverCard", PlaySource.SFX);
            StartCoroutine(MoveCardsUp(_listCounter));
        }
    }
}
