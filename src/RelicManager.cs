/*
 * Keeps the player's relics on a canvas, lays them out in a row, and fires their effects when game
 * events occur. Five static EventManager events are subscribed in OnEnable, and each handler
 * passes its own TriggerContext to ResolveRelicEffects. That method starts a coroutine which walks
 * activeRelics in order. For each relic whose data matches the context, it shakes the relic,
 * applies the effect to the CardEffectResolver found in Awake, and refreshes the attack indicator.
 * AddRelic accepts a relic only while a slot is free and then calls UpdateRelicOrder, which sorts
 * relics by their current x position and tweens each one into its slot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// ResolveRelicEffectsRoutine compares each relic's relicData.triggerContext against the value
/// passed by the matching handler.
/// </summary>
public enum TriggerContext
{
    CardPlayed,
    EffectTriggered,
    RelicTriggered,
    AttackStarted,
    AttackEnded
}

public class RelicManager : MonoBehaviour
{
    [Header("---Relic Collections---")]
    [SerializeField] private List<GameObject> allRelics = new List<GameObject>(); // All relic prefabs
    /// <summary>
    /// Overwritten from relicStartingPosition on every UpdateRelicOrder, so the serialized value
    /// only matters until the first layout.
    /// </summary>
    [SerializeField] private Vector3 activeRelicLocation = new Vector3(0f, 0f, 0f); // Where new relics will appear
    /// <summary>
    /// List order decides both a relic's slot in the row and its turn when effects resolve.
    /// </summary>
    [SerializeField] private List<GameObject> activeRelics = new List<GameObject>(); // All instantiated Relics
    
    [Header("---Settings---")]
    private int relicAmount = 15; //Sets to a default relic amount
    /// <summary>
    /// Horizontal gap in local units between slots: relic i sits at start plus i times 90, so the
    /// fourth relic (i = 3) lands 270 to the right.
    /// </summary>
    private float relicSpacing = 90f;

    [Header("---Outside Objects---")]
    public RectTransform relicStartingPosition;
    CardEffectResolver cardEffectResolver;
    public Transform canvasTransform; // The relic location
    UIInterfaceManager uIInterfaceManager;

    void Awake()
    {
        cardEffectResolver = FindFirstObjectByType<CardEffectResolver>();
        uIInterfaceManager = FindFirstObjectByType<UIInterfaceManager>();
    }

    void Start()
    {
        if (cardEffectResolver == null)
        {
            Debug.LogWarning("CardEffectResolver could not be found");
        }

        if (uIInterfaceManager == null)
        {
            Debug.LogWarning("uiinterfaceManager could not be found");
        }
    }

    /// <summary>
    /// Instantiates a random prefab under canvasTransform. Unlike AddRelic, it does not check
    /// IsRelicSlotAvailable.
    /// </summary>
    void TestMethod()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            // The integer overload of Random.Range excludes the maximum, so the index stays within
            // a non-empty list.
            int randomNumb = UnityEngine.Random.Range(0, allRelics.Count);

            //Creates new relic
            GameObject spawnedRelic = Instantiate(allRelics[randomNumb], canvasTransform, false);
            spawnedRelic.GetComponent<RelicUI>().CurrentContext = InteractionContext.Gameplay;
            activeRelics.Add(spawnedRelic);
            
            UpdateRelicOrder();
        }
    }

    /// <summary>
    /// Pairs with OnDisable so that a disabled or destroyed manager is no longer called by the
    /// static EventManager delegates.
    /// </summary>
    private void OnEnable()
    {
        EventManager.cardPlayed += CardReactionTrigger;
        EventManager.effectPlayed += EffectReactionTrigger;
        EventManager.relicActivated += RelicActivatedReactionTrigger;
        EventManager.attackStarted += StartAttackReactionTrigger;
        EventManager.attackEnded += EndAttackReactionTrigger;
    }

    private void OnDisable()
    {
        EventManager.cardPlayed -= CardReactionTrigger;
        EventManager.effectPlayed -= EffectReactionTrigger;
        EventManager.relicActivated -= RelicActivatedReactionTrigger;
        EventManager.attackStarted -= StartAttackReactionTrigger;
        EventManager.attackEnded -= EndAttackReactionTrigger;
    }

    // Update is called once per frame
    void Update() { }

    /// <summary>
    /// Returns false once the count reaches relicAmount (15): with 15 relics held, 15 &gt;= 15
    /// gives no slot; with 14 it returns true.
    /// </summary>
    public bool IsRelicSlotAvailable()
    {
        if (activeRelics.Count >= relicAmount) // Too many and no room for new one
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each reaction handler only forwards its own context; all the work happens in
    /// ResolveRelicEffects.
    /// </summary>
    void CardReactionTrigger()
    {
        ResolveRelicEffects(TriggerContext.CardPlayed);
    }

    void EffectReactionTrigger()
    {
        ResolveRelicEffects(TriggerContext.EffectTriggered);
    }

    void RelicActivatedReactionTrigger()
    {
        ResolveRelicEffects(TriggerContext.RelicTriggered);
    }

    void StartAttackReactionTrigger()
    {
        ResolveRelicEffects(TriggerContext.AttackStarted);
    }

    void EndAttackReactionTrigger()
    {
        ResolveRelicEffects(TriggerContext.AttackEnded);
    }

    /// <summary>
    /// When no slot is free, the incoming object is destroyed, so callers must not use it
    /// afterwards. Otherwise SetParent with worldPositionStays false keeps its local values, and
    /// its current local x then feeds the sort in UpdateRelicOrder.
    /// </summary>
    public void AddRelic(GameObject relic) //Comes from Relic object through Persistent manager
    {
        if (!IsRelicSlotAvailable())
        {
            Destroy(relic);
            return;
        }

        relic.GetComponent<RelicUI>().CurrentContext = InteractionContext.Gameplay;
        relic.transform.SetParent(canvasTransform, false);
        activeRelics.Add(relic);

        UpdateRelicOrder();
    }

    /// <summary>
    /// Removes the relic only from the list; the object stays in the scene and no re-layout is
    /// done.
    /// </summary>
    void RemoveRelic(GameObject relic) //Removes relic from active relics
    {
        if (activeRelics.Contains(relic))
        {
            activeRelics.Remove(relic);
        }
    }

    /// <summary>
    /// The relic is added to endingList before it is removed from startingList; if it is not found,
    /// nothing moves and a message is logged.
    /// </summary>
    void MoveRelic(GameObject relic, List<GameObject> startingList, List<GameObject> endingList) //transports relics between lists
    {
        if (startingList.Contains(relic))
        {
            endingList.Add(relic);
            startingList.Remove(relic);
        }
        else
        {
            Debug.Log($"{relic.name} | with ID: {relic.GetInstanceID()} cannot be found in {startingList}");
        }
    }

    /// <summary>
    /// Sorting by current x first means a relic dragged left of another takes the earlier slot. For
    /// example, relics at x 200, 50 and 120 become the order 50, 120, 200, with targets at start
    /// +0, +90 and +180.
    /// </summary>
    public void UpdateRelicOrder()
    {
        // Sort relics by their x position
        activeRelics = activeRelics
        .OrderBy(relic => relic.GetComponent<RectTransform>().localPosition.x)
        .ToList();

        activeRelicLocation = relicStartingPosition.localPosition;

        // Update the positions based on the new order
        for (int i = 0; i < activeRelics.Count; i++)
        {
            RectTransform relicPos = activeRelics[i].GetComponent<RectTransform>();

            // A relic being dragged keeps its list place but gets no tween or sibling change, so
            // it stays under the pointer.
            if (!activeRelics[i].GetComponent<RelicUI>().isDragging)
            {
                relicPos.DOLocalMove(activeRelicLocation + new Vector3(i * relicSpacing, 0, 0), 0.3f).SetEase(Ease.OutQuart);
                Debug.Log(activeRelicLocation + new Vector3(i * relicSpacing, 0, 0));
                // Draw order follows slot order, so later slots render on top.
                relicPos.SetSiblingIndex(i);
                relicPos.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutQuart); //Scale                    
                relicPos.DORotate(new Vector3(0, 0, 0), 0.2f).SetEase(Ease.OutQuart); //Rotation
            }
        }
    }

    /// <summary>
    /// Each call starts its own coroutine, so two events close together run overlapping passes.
    /// </summary>
    void ResolveRelicEffects(TriggerContext context)
    {
        StartCoroutine(ResolveRelicEffectsRoutine(context));
    }

    IEnumerator ResolveRelicEffectsRoutine(TriggerContext context)
    {
        // An empty list is only logged; the loop below then runs zero times.
        if (activeRelics.Count == 0)
        {
            Debug.LogWarning("No relics in activeRelics");
        }

        // The loop reads the activeRelics field on each pass. Because the coroutine yields inside
        // the loop, a re-sort or addition during a wait changes which relic index i refers to.
        for (int i = 0; i <= activeRelics.Count - 1; i++)
        {
            GameObject relic = activeRelics[i];
            RelicUI relicUIScript = relic.GetComponent<RelicUI>();

            if (relicUIScript.relicData.triggerContext == context)
            {
                Debug.Log($"Relic has been triggered in context: {context}");
                // Passes started by RelicTriggered skip this call, so relics reacting to an
                // activation do not announce another one.
                if (context != TriggerContext.RelicTriggered) EventManager.RelicActivated(); //Event triggered, but not by a relic reacting to one
                // The shake finishes before the effect applies, so the visual comes before the
                // numbers change.
                yield return RelicShakeAnim(relic); // Visual effects play

                relicUIScript.relicData.relicEffect.ApplyEffect(cardEffectResolver); //Resolves Relic Effect

                // Reads the resolver's running totals after every effect, so the indicator updates
                // once per triggered relic.
                uIInterfaceManager.UpdateAttackIndicator(cardEffectResolver.attackDamage, cardEffectResolver.shield, cardEffectResolver.heal);
                yield return new WaitForSeconds(0.02f); //Slight delay
            }
        }
    }

    /// <summary>
    /// Kill stops any tween on this transform, such as a layout move from UpdateRelicOrder, before
    /// a 0.1 s shake of up to 25 degrees on z that fades out.
    /// </summary>
    IEnumerator RelicShakeAnim(GameObject relic)
    {
        DOTween.Kill(relic.transform);

        Tween shakeTween = relic.transform.DOShakeRotation(0.10f, new Vector3(0, 0, 25f), 35, 45f, true);

        yield return shakeTween.WaitForCompletion();
    }

    /// <summary>
    /// Returns the prefab list itself, so changes made by a caller alter this manager's pool.
    /// </summary>
    public List<GameObject> GetAllRelics()
    {
        return allRelics;
    }
}
