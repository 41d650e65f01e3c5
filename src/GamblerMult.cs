/*
 * Card effect that adds 3 to the damage multiplier with odds of one in 21.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/GamblerMult")]
public class GamblerMult : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Gambler rolling for mult");
        // Range(0, 21) yields 0 to 20, so only 20 passes.
        if (Random.Range(0, 21) > 19)
        {
            cardEffectResolver.damageMult += 3;
            Debug.Log("Gambler hit mult");
        }
    }
}
