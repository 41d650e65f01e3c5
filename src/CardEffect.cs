/*
 * Base for every card effect: a subclass changes values on the CardEffectResolver it is given.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "CardEffect", menuName = "Scriptable Objects/CardEffect")]
public abstract class CardEffect : ScriptableObject
{

    public abstract void ApplyEffect(CardEffectResolver cardEffectResolver);
}
