/*
 * Holds a set of static, parameterless game events, with one raise method per event that invokes
 * it and writes a log line. Any component can subscribe or raise without a reference to another.
 * Because the events are static, they keep handlers alive until removed, so subscribers must
 * detach them.
 */
using System;
using UnityEngine;

public class EventManager
{
    /// <summary>
    /// Handlers stay registered until explicitly removed, for example in OnDisable.
    /// </summary>
    public static event Action cardPlayed, effectPlayed, relicActivated, attackStarted, attackEnded, enemyDied, cardRewardSelected, startEnemyTurn, startPlayerTurn, rewardFinished, playerDied;

    public static void CardPlayedEvent()
    {
        // The null-conditional call turns a raise with no subscribers into a no-op, but the log
        // line is still written.
        cardPlayed?.Invoke();
        Debug.Log("EventManager cardplayed triggered");
    }

    public static void CardEffectPlayed()
    {
        effectPlayed?.Invoke();
        Debug.Log("EventManager cardeffectplayed triggered");
    }

    public static void RelicActivated() 
    {
        relicActivated?.Invoke();
        Debug.Log("EventManager relicactivated triggered");
    }

    public static void AttackStarted()
    {
        attackStarted?.Invoke();
        Debug.Log("EventManager attackstarted triggered");
    }

    public static void AttackEnded()
    {
        attackEnded?.Invoke();
        Debug.Log("EventManager attackended triggered");
    }
    
    public static void EnemyDied()
    {
        enemyDied?.Invoke();
        Debug.Log("EventManager enemydied triggered");
    }

    public static void CardRewardSelected()
    {
        cardRewardSelected?.Invoke();
        Debug.Log("EventManager cardrewardselected triggered");
    }

    public static void StartEnemyTurn()
    {
        startEnemyTurn?.Invoke();
        Debug.Log("EventManager startenemyturn triggered");
    }

    public static void StartPlayerTurn()
    {
        startPlayerTurn?.Invoke();
        Debug.Log("EventManager startplayerturn triggered");
    }

    public static void RewardFinished()
    {
        rewardFinished?.Invoke();
        Debug.Log("EventManager rewardfinished triggered");
    }
    
    public static void PlayerDied()
    {
        playerDied?.Invoke();
        Debug.Log("EventManager playerdied triggered");
    }
}
