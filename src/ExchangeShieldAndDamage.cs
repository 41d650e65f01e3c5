/*
 * Card effect that swaps the resolver's attack damage and shield values.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/ExchangeShieldAndDamage")]
public class ExchangeShieldAndDamage : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        // Both values are read before either is written; otherwise the second assignment would
        // copy the value just overwritten.
        double tempShield = cardEffectResolver.shield;
        double tempAttackDamage = cardEffectResolver.attackDamage;

        cardEffectResolver.attackDamage = tempShield;
        cardEffectResolver.shield = tempAttackDamage;

        
    }
}
