/*
 * Card effect that raises the resolver's shield by its current attack damage, leaving the attack
 * damage itself unchanged.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/AddDmgToShield")]

public class AddDmgToShield : CardEffect
{

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("AddDmgToShield has been played");
        cardEffectResolver.shield += cardEffectResolver.attackDamage;
    }

}
