/*
 * Asset holding a relic's display name, description, artwork and rarity, plus its trigger context
 * and effect.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RelicData", menuName = "Scriptable Objects/RelicData")]
public class RelicData : ScriptableObject
{
    public string relicName;
    public string relicDescription;
    public TriggerContext triggerContext;
    public Sprite artwork;
    public Rarity rarity;
    public CardEffect relicEffect;
}
