/*
 * Card effect that raises the resolver's card play count by a fixed amount.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Card Effects/PlayCardsAgain")]
public class PlayCardsAgain : CardEffect
{
    /// <summary>
    /// Set per asset in the Inspector, so each asset can add a different number of extra plays.
    /// </summary>
    [SerializeField] private int _replayAmount;

    public override void ApplyEffect(CardEffectResolver cardEffectResolver)
    {
        Debug.Log("Play cards an additional " + _replayAmount.ToString() + " times has been activated");
        cardEffectResolver.cardPlayCount += _replayAmount;
    }
}
