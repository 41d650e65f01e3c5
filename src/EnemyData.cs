/*
 * Asset describing one enemy kind: its model, display data and type, the base health and shield
 * that EnemyBehaviour raises to the difficulty, and the weights and multipliers used when choosing
 * intents.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyData", menuName = "Scriptable Objects/EnemyData")]
public class EnemyData : ScriptableObject
{
    [Header("---Enemy Visuals---")]
    public GameObject enemyModel;
    public int shield;
    public string enemyName;
    public string enemyDescription;
    public Sprite artwork;
    public EnemyType enemyType;

    /// <summary>
    /// These are base weights, not strict percentages; EnemyBehaviour rescales the three so they
    /// sum to 100.
    /// </summary>
    [Header("---Enemy Behaviour Profile---")]
    [Range(0, 100)]
    public float attackChance;
    [Range(0, 100)]
    public float shieldChance;
    [Range(0, 100)]
    public float healChance;
    public float HealMultiplier { get => _healMultiplier; set => _healMultiplier = value; }
    public float ShieldMultiplier { get => _shieldMultiplier; set => _shieldMultiplier = value; }
    public float AttackMultiplier { get => _attackMultiplier; set => _attackMultiplier = value; }
    public int AttackVariance{ get => _attackVariance; set => _attackVariance = value; }

    [Header("---Enemy Info---")]
    public int baseHealth = 1;
    /// <summary>
    /// Sets the width of the damage roll: EnemyBehaviour rolls a base from 2 to 1 plus this value.
    /// </summary>
    [SerializeField, Range(2, 8)]
    private int _attackVariance = 2;
    [SerializeField, Range(1, 100)]
    private float _attackMultiplier = 1;
    [SerializeField, Range(1, 100)]
    private float _shieldMultiplier = 1;
    [SerializeField, Range(1, 100)]
    private float _healMultiplier = 1;
}
