/*
 * Shows the deck or the discard pile as a grid by moving the card objects under contentTransform
 * in Preview context. On the next left click it hides them again and returns them to the main
 * canvas in Gameplay context. cardListSelected records which list was shown, so the cleanup walks
 * the same list. The panel deactivates itself in Start and is turned back on by ShowList, so
 * Update only listens for the closing click while the grid is open.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

//displays the content of the decks

public class DeckVisualisationScript : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static DeckVisualisationScript Instance;
    #endregion

    #region Variables
    [Header("---Buttons---")]
    [SerializeField] Button deckButton;
    [SerializeField] Button discardPileButton;

    [Header("---Outside Variables---")]
    GameManagement gameManagement;
    [SerializeField] RectTransform contentTransform;
    [SerializeField] RectTransform mainCanvasTransform;
    /// <summary>
    /// True when the deck is shown, false when the discard pile is shown.
    /// </summary>
    bool cardListSelected;
    SoundManager soundManager;

    //grid info
    int _numColumns = 5;
    Vector2 _spacing = new Vector2(30, 30);
    Vector2 _cardSize = new Vector2(200, 300);
    /// <summary>
    /// Amount every row is pushed down from the content origin.
    /// </summary>
    [SerializeField] int topMostPos = 275;

    [Header("---Display Variables---")]
    [SerializeField] TextMeshProUGUI titleText;
    #endregion

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        gameManagement = FindFirstObjectByType<GameManagement>();
        soundManager = FindFirstObjectByType<SoundManager>();
    }

    private void Start()
    {
        if (gameManagement == null) Debug.LogWarning("gameManaagement could not be found");

        deckButton.onClick.AddListener(OnDeckButtonClicked);
        discardPileButton.onClick.AddListener(OnDiscardPileButtonClicked);

        // Start runs before this, so the button listeners stay registered while the panel is
        // hidden.
        this.gameObject.SetActive(false);

        if (soundManager == null) Debug.LogWarning("soundManager could not be found");
    }

    private void Update()
    {
        //turn off UI
        if (Input.GetMouseButtonDown(0))
        {
            TurnOffDeckVisualisation();
        }
    }

    //cleanup to remove cards from UI
    private void TurnOffDeckVisualisation()
    {
        if (cardListSelected)
        {
            foreach (GameObject card in gameManagement.deck)
            {
                card.gameObject.SetActive(false);
                card.transform.SetParent(mainCanvasTransform, true);
                card.GetComponent<CardUI>().CurrentContext = InteractionContext.Gameplay;
                card.transform.localScale = new Vector3(1, 1, 1);
                card.transform.localRotation = Quaternion.identity;
            }
        }
        else
        {
            foreach (GameObject card in gameManagement.discardPile)
            {
                card.gameObject.SetActive(false);
                card.transform.SetParent(mainCanvasTransform, false);
                card.GetComponent<CardUI>().CurrentContext = InteractionContext.Gameplay;
                card.transform.localScale = new Vector3(1, 1, 1);
                card.transform.rotation = Quaternion.identity;
            }
        }
        this.gameObject.SetActive(false);
    }

    //displays discardpile
    private void OnDiscardPileButtonClicked()
    {
        titleText.text = "Discard Pile";
        // The title changes even when the list is empty, but the panel stays closed in that case.
        if (gameManagement.discardPile.Count == 0) return;

        soundManager.PlaySound("DrawCard", PlaySource.UI);
        cardListSelected = false;
        ShowList(gameManagement.discardPile);
    }

    //displays deck
    private void OnDeckButtonClicked()
    {
        titleText.text = "Deck";
        if (gameManagement.deck.Count == 0) return;

        soundManager.PlaySound("DrawCard", PlaySource.UI);
        cardListSelected = true;
        ShowList(gameManagement.deck);
    }

    //creates a grid with the cards in it
    private void ShowList(List<GameObject> list)
    {
        this.gameObject.SetActive(true);
        int index = 0;

        Vector2 newSize = contentTransform.sizeDelta;
        // Integer division, plus two spare rows. Example: 12 cards gives 12 / 5 = 2, plus 2 makes
        // 4 rows, and 4 × 330 = 1320 units of height.
        newSize.y = (list.Count / _numColumns + 2) * (_cardSize.y + _spacing.y);
        contentTransform.sizeDelta = newSize;

        foreach (GameObject card in list) //moves all relevant cards to the UI and updates their parent
        {
            card.transform.SetParent(contentTransform, true);
            card.GetComponent<CardUI>().CurrentContext = InteractionContext.Preview;
            card.transform.localScale = new Vector3(1, 1, 1);
            card.GetComponent<RectTransform>().localPosition = GetCardPos(index);
            card.gameObject.SetActive(true);
            index++;
        }
    }

    //calculates the position of a card in the grid
    private Vector2 GetCardPos(int Index)
    {
        var row = Index / _numColumns;
        // Centers the columns on x = 0. The total width is 5 × 200 + 4 × 30 = 1120, so index 0
        // lands at 0 − 560 + 100 = −460 and index 4 at 920 − 460 = 460. Index 7 is row 1, column
        // 2, so it lands at (0, −330 − 275 = −605).
        var xPos = (Index % _numColumns) * (_cardSize.x + _spacing.x) - ((_numColumns * _cardSize.x) + ((_numColumns - 1) * _spacing.x)) / 2 + _cardSize.x / 2;
        var yPos = -row * (_cardSize.y + _spacing.y) - topMostPos;

        return new Vector2(xPos, yPos);
    }
}
