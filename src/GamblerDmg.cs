/*
 * Card effect with a one-in-two chance to add 8 to attack damage, since Random.Range(0, 2) returns
 * 0 or 1.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/GamblerDmg")]
public class GamblerDmg : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Gambler rolling for damage");
        if (Random.Range(0, 2) > 0)
        {
            cardEffectResolver.attackDamage += 8;
            Debug.Log("Gambler hit damage");
        }
    }
}
