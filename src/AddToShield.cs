/*
 * Card effect that adds a fixed amount to the resolver's shield.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/AddToShield")]
public class AddToShield : CardEffect
{
    /// <summary>
    /// Set per asset in the Inspector, so each asset of this effect can grant a different shield
    /// amount.
    /// </summary>
    [SerializeField] private int _shieldAmount;

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Shieldeffect has been played for an additional " + _shieldAmount.ToString() + " shield");
        cardEffectResolver.shield += _shieldAmount;
    }


}
