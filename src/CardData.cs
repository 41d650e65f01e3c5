/*
 * Data asset behind a card: the name, description and artwork that CardUI shows, a rarity, and the
 * list of effects it applies.
 */
using System.Collections.Generic;
using UnityEngine;

public enum Rarity
{
    None,
    Common,
    Rare,
    Epic,
    Legendary
}

[CreateAssetMenu(fileName = "CardData", menuName = "Scriptable Objects/CardData")]
public class CardData : ScriptableObject
{
    public string cardName;
    public string cardDescription;
    public Sprite artwork;


    public Rarity rarity;

    [SerializeField]
    public List<CardEffect> cardEffects;
   
}
