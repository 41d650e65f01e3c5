/*
 * Card effect that multiplies attack damage by 777 with odds of one in 101.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/GamblerJackpot")]
public class GamblerJackpot : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Gambler rolling for Jackpot");
        // Range(0, 101) yields 0 to 100, so only 100 passes.
        if (Random.Range(0, 101) > 99)
        {
            cardEffectResolver.attackDamage *= 777;
            Debug.Log("Gambler hit the Jackpot");
        }
    }
}
