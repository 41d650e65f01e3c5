/*
 * Card effect whose damage grows with use: it adds its current damage to the resolver, raises that
 * damage, and rewrites the played card's description to show the new value.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/DealxDmgAddxDmg")]
public class DealxDmgAndAddxDmg : CardEffect
{
    /// <summary>
    /// Held on the effect asset, so every card listing this asset shares one counter: the first use
    /// adds 1 and raises it to 2, the next adds 2.
    /// </summary>
    private double damage = 1;
    private double damageAddition = 1;

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        
        Debug.Log(damage.ToString() + " damage is being added and damage is being increased by " + damageAddition.ToString());
        cardEffectResolver.attackDamage += damage;
        damage += damageAddition;

        // Skipped when no card UI is attached; otherwise it writes into that card's CardData asset
        // and SetupCard redraws the text.
        if(cardEffectResolver.cardUI != null)
        {
            cardEffectResolver.cardUI.cardData.cardDescription = "Adds " + damage.ToString() + " damage. " + "The damage is increased by 1 for all Cultivation cards every time one is activated!";
            cardEffectResolver.cardUI.SetupCard();
        }

        
    }

  
}
