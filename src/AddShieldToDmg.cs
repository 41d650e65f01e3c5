/*
 * Card effect that adds the resolver's current shield to its attack damage; the shield itself is
 * not reduced.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/AddShieldToDamage")]

public class AddShieldToDmg : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("AddShieldToDmg has been played");
        cardEffectResolver.attackDamage += cardEffectResolver.shield;
    }

}
