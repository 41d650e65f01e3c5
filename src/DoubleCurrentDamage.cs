/*
 * Card effect that doubles the attack damage built up so far, so effects that run earlier are
 * doubled too.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/DoubleCurrentDamage")]
public class DoubleCurrentDamage : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("DoubleDamage Has been played");
        cardEffectResolver.attackDamage *= 2;
    }
}
