/*
 * Card effect that logs a message and adds a flat 50 to the resolver's attack damage.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/Test Effect")]
public class TestEffect : CardEffect
{
    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("This is just a test effect being triggered--TestEffect");
        cardEffectResolver.attackDamage += 50;
    }
}
