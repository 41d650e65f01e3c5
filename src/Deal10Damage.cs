/*
 * Card effect that adds a fixed damage amount, set per asset in the Inspector, to the resolver's
 * attack damage.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/DealDamage")]
public class Deal10Damage : CardEffect
{
    [SerializeField] private int _damageAmount;

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Damage Effect has been played for an additional " + _damageAmount.ToString() + " damage");
        cardEffectResolver.attackDamage += _damageAmount;
    }
}
