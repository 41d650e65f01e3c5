/*
 * Runs the opening draft, where the player picks one of three random cards until the starter deck
 * reaches its size, and also the later card and relic rewards. GenerateRewards rolls a rarity for
 * each slot, shifted upward by LuckStat, and takes a random prefab of that rarity. DraftUI shows
 * the options and must pass the instantiated copies back through SetCurrentInstantiatedObjects,
 * because every selection method checks membership in that list. A pick keeps one option and
 * destroys the rest. Rewards then raise the reward-finished event, which shows the skip button
 * once drafting is over.
 */
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

/// <summary>
/// Chooses the pool GenerateRewards draws from.
/// </summary>
public enum ObjectType
{
    Card,
    Relic
}

public class DraftManager : MonoBehaviour
{
    [Header("---DraftManager Variables---")]

    [SerializeField] private List<GameObject> _starterDeck = new List<GameObject>();
    private List<GameObject> _instantiatedCurrentOptions = new List<GameObject>();
    int _starterDeckSize = 10;
    [SerializeField] bool isDrafting = true;

    public List<GameObject> StarterDeck { get => _starterDeck; } 
    /// <summary>
    /// The setter discards the value, so the size stays 10.
    /// </summary>
    public int StarterDeckSize { get => _starterDeckSize; set { } }
    /// <summary>
    /// Only setting false has side effects: the draft counter is hidden and the confirmation button
    /// appears after a delay.
    /// </summary>
    public bool IsDrafting { get => isDrafting; set
        {
            isDrafting = value;
            if (!isDrafting)
            {
                draftUI.TurnOffDraftCounter();
                StartCoroutine(ActivateButton());
            }
        }
    }

    [Header("---Outside Variables---")]
    [SerializeField] Button skipButton;

    RelicManager relicManager;
    GameManagement gameManager;
    DraftUI draftUI;

    int _luckStat;

    public int LuckStat { get => _luckStat; set => _luckStat = value; }

    private void Awake()
    {
        gameManager = FindFirstObjectByType<GameManagement>();
        relicManager = FindFirstObjectByType<RelicManager>();
        draftUI = gameObject.GetComponent<DraftUI>();
    }

    void Start()
    {
        if (gameManager == null) Debug.LogWarning("GameManager could not be found");
        if (relicManager == null) Debug.LogWarning("RelicManager could not be found");
        if (draftUI == null) Debug.LogWarning("DraftUI could not be found");

        skipButton.onClick.AddListener(OnSkipButtonClick);
        skipButton.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        EventManager.rewardFinished += OnRewardCollected;
    }

    private void OnDisable()
    {
        EventManager.rewardFinished -= OnRewardCollected;
    }

    public List<GameObject> GenerateRewards(ObjectType objectType)
    {
        List<GameObject> objectsToChooseFrom = new List<GameObject>();
        List<GameObject> generatedItems = new List<GameObject>();

        //load all possible cards/relics
        if (objectType == ObjectType.Card)
        {
            objectsToChooseFrom = gameManager.GetAllCards();
        }
        else if (objectType == ObjectType.Relic)
        {
            objectsToChooseFrom = relicManager.GetAllRelics();
        }
        else
        {
            Debug.LogError("Could not find Object of type: " + objectType);
        }

        //generate 3 random cards/relics
        for (int i = 0; i < 3; i++)
        {
            Rarity _targetRarity = GetRandomRarity();

            if (objectType == ObjectType.Card)
            {
                var cardsOfRarity = objectsToChooseFrom.Where(card => card.GetComponent<CardUI>().cardData.rarity == _targetRarity).ToList();
                Debug.Log("Rarity: " + _targetRarity + " Number of results: " + cardsOfRarity.Count);
                generatedItems.Add(cardsOfRarity[Random.Range(0, cardsOfRarity.Count)]);
            }
            if (objectType == ObjectType.Relic)
            {
                var relicsOfRarity = objectsToChooseFrom.Where(relic => relic.GetComponent<RelicUI>().relicData.rarity == _targetRarity).ToList();
                if(relicsOfRarity.Count != 0) generatedItems.Add(relicsOfRarity[Random.Range(0, relicsOfRarity.Count)]);
            }
        }

        return generatedItems;
    }

    private Rarity GetRandomRarity()
    {
        // The integer overload excludes the upper bound, so the roll is 0 to 100.
        int randomValue = Random.Range(0, 101);

        //assign card rarity based on probability, luckstat shifts probabilities to better rarity
        if(randomValue < 100 - _luckStat)
        {
            randomValue += _luckStat;
        }

        if (randomValue >= 0 && randomValue < 51)
            return Rarity.Common;
        else if (randomValue >= 51 && randomValue < 81)
            return Rarity.Rare;
        else if (randomValue >= 81 && randomValue < 96)
            return Rarity.Epic;
        else if (randomValue >= 96 && randomValue < 101)
            return Rarity.Legendary;
        else
            return Rarity.None;
    }

    public void Draft()
    {
        skipButton.interactable = true;
        var generatedOptions = GenerateRewards(ObjectType.Card);
        
        draftUI.DisplayOptions(generatedOptions);
    }

    public void SelectedCardDraft(GameObject card)
    {
        //adds card to starting deck to apply to each floor
        if (_instantiatedCurrentOptions.Contains(card))
        {
            _starterDeck.Add(card);
            foreach (GameObject cardOption in _instantiatedCurrentOptions)
            {
                //clears deck
                if (cardOption != card)
                {
                    Destroy(cardOption);
                }
            }

            // Clears the same list object DraftUI handed in, since only the reference was stored.
            _instantiatedCurrentOptions.Clear();
            // Example: after the tenth pick the count is 10, which is not below 10, so drafting
            // ends.
            if(_starterDeck.Count < _starterDeckSize)
            {
                Draft();
            }
            else
            {
                IsDrafting = false;
            }
        }
        else
        {
            Debug.LogError("Card " + card + " could not be found!");
        }
    }

    /// <summary>
    /// Keeps the chosen card and adds it to the game's deck. Unlike the draft, this does not clear
    /// the options list.
    /// </summary>
    public void SelectedCardReward(GameObject card)
    {
        if (_instantiatedCurrentOptions.Contains(card))
        {
            foreach (GameObject cardOption in _instantiatedCurrentOptions)
            {
                //clears deck
                if (cardOption != card)
                {
                    Destroy(cardOption);
                }
                if (cardOption == card)
                {
                    gameManager.AddCard(cardOption);
                }
            }
            EventManager.RewardFinished();
        }
        else
        {
            Debug.LogError("Card " + card + " could not be found!");
        }
    }

    public void SelectedRelicReward(GameObject relic)
    {
        if (_instantiatedCurrentOptions.Contains(relic))
        {
            foreach (GameObject relicOption in _instantiatedCurrentOptions)
            {
                //clears deck
                if (relicOption != relic)
                {
                    Destroy(relicOption);
                }
                if (relicOption == relic)
                {
                    relicManager.AddRelic(relicOption);
                }
            }
            EventManager.RewardFinished();
        }
        else
        {
            Debug.LogError("Card " + relic + " could not be found!");
        }
    }

    /// <summary>
    /// Adds the same starter objects each time it is called.
    /// </summary>
    public void AddStarterDeckToDeck()
    {
        foreach (GameObject card in _starterDeck)
        {
            //adds cards of startingdeck to main deck
            gameManager.AddCard(card);
        }
    }

    public void SetCurrentInstantiatedObjects(List<GameObject> instantiatedCurrentOptions)
    {
        _instantiatedCurrentOptions = instantiatedCurrentOptions;
    }

    public List<GameObject> GetStarterDeck()
    {
        return _starterDeck;
    }

    public void RelicDraft()
    {
        skipButton.interactable = true;
        var generatedOptions = GenerateRewards(ObjectType.Relic);
        draftUI.DisplayRelics(generatedOptions);
    }

    private IEnumerator ActivateButton()
    {
        yield return new WaitForSeconds(0.8f);
        // The 0.8 second wait comes from ActivateButton, which IsDrafting starts when set to
        // false.
        draftUI._draftConfirmationButton.gameObject.SetActive(true);
    }

    private void OnSkipButtonClick()
    {
        skipButton.interactable = false;
        // Destroys every option, because skipping keeps nothing.
        foreach (GameObject option in _instantiatedCurrentOptions)
        {
            Destroy(option);
        }

        // Writes the field rather than the property, so the counter and confirmation-button side
        // effects do not run. The RewardFinished event that follows then shows the skip button,
        // since isDrafting is now false.
        isDrafting = false;
        EventManager.RewardFinished();
    }

    /// <summary>
    /// Subscribed only while this component is enabled.
    /// </summary>
    private void OnRewardCollected()
    {
        if (!isDrafting)
        {
            skipButton.gameObject.SetActive(true);
        }
    }
}
