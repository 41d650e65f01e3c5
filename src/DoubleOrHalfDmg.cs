/*
 * Card effect that doubles or halves the resolver's attack damage with equal odds.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Card Effects/DoubleOrHalfDamage")]

public class DoubleOrHalfDmg : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Double or half damage triggered.");
        // Integer Random.Range excludes its upper bound, so this yields 0 or 1.
        if (Random.Range(0, 2) > 0)
        {
            cardEffectResolver.attackDamage *= 2;
            Debug.Log("DamageDoubled");
        }
        else
        {
            // The halved value is rounded to a whole number, and an exact half goes to the even
            // neighbour: 7 gives 4, 5 gives 2.
            cardEffectResolver.attackDamage = Mathf.Round((float)cardEffectResolver.attackDamage/2);
            Debug.Log("DamageHalved");
        }

    }
}
