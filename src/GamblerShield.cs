/*
 * Card effect with a one-in-two chance to add 80 to the resolver's shield, since Random.Range(0,
 * 2) returns 0 or 1.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/GamblerShield")]
public class GamblerShield : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Gambler rolling for shield");
        if (Random.Range(0, 2) > 0)
        {
            cardEffectResolver.shield += 80;
            Debug.Log("Gambler hit shield");
        }
    }
}
