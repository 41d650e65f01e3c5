using System;
using UnityEngine;

/// <summary>
/// One planned enemy action, filled by EnemyBehaviour.GetActionOfType.
/// </summary>
[Serializable]
public class EnemyIntent
{
    public ActionType actionType;
    public double value;
    public Texture icon;
    public string description;
}
