/*
 * Card effect that adds a fixed amount to the resolver's damage multiplier.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/AddToMult")]
public class AddToMult : CardEffect
{
    /// <summary>
    /// Set per asset in the Inspector, so several assets of this effect can carry different
    /// amounts.
    /// </summary>
    [SerializeField] private int _multAmount;

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Mult Effect has been played for an additional " + _multAmount.ToString() + " mult");
        cardEffectResolver.damageMult += _multAmount;
    }


}
