/*
 * Card effect that adds a fixed healing amount to the resolver's heal total.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/Heal")]
public class Heal : CardEffect
{
    /// <summary>
    /// Set per asset in the Inspector, so each asset of this effect can heal a different amount.
    /// </summary>
    [SerializeField] private int _healAmount;

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Heal Effect has been played for an additional " + _healAmount.ToString() + " healing");
        cardEffectResolver.heal += _healAmount;
    }


}
