using UnityEngine;
using System;

/// <summary>
/// Chances are whole-number percentages. For example, damage 20 with criticalHitDamageMultiplier
/// 1.5 gives 30 on a critical hit, and bleedingDuration 6 with bleedingHpRate 2 drains 3 HP.
/// </summary>
[Serializable]
public class SpecialAbilities
{
    #region Attack ability

    /// <summary>
    /// The percentage to inflict a Critical Hit
    /// </summary>
    [Tooltip("The percentage to inflict a Critical Hit")]
    public int criticalHit;

    /// <summary>
    /// The multiplier applied to the damage in case of critical hit
    /// </summary>
    [Tooltip("The multiplier applied to the damage in case of critical hit")]
    public float criticalHitDamageMultiplier;

    /// <summary>
    /// The percentage to stun the opponent if hit
    /// </summary>
    [Tooltip("The percentage to stun the opponent if hit")]
    public int stun;

    /// <summary>
    /// The percentage to knock down the opponent if hit
    /// </summary>
    [Tooltip("The percentage to knock down the opponent if hit")]
    public int knockdown;

    /// <summary>
    /// The percentage to instant death for the opponent if hit
    /// </summary>
    [Tooltip("The percentage to instant death for the opponent if hit")]
    public int vorpal;

    /// <summary>
    /// The percentage to disarm the player
    /// </summary>
    [Tooltip("The percentage to disarm the player")]
    public int disarm;

    /// <summary>
    /// Only for crossbow, if set the weapon use the fast recharge animation
    /// </summary>
    [Tooltip("Only for crossbow, if set the weapon use the fast recharge animation")]
    public bool fastRecharge;

    /// <summary>
    /// Protect by spell if defending
    /// </summary>
    [Tooltip("Protect by spell if defending")]
    public bool protectSpell;

    /// <summary>
    /// Percentange to block attack in progress (if any) when hit
    /// </summary>
    [Tooltip("Percentange to block attack in progress (if any) when hit")]
    public int blockAttack;

    /// <summary>
    /// Probability of bleending
    /// </summary>
    [Tooltip("Probability of bleending")]
    public int bleeding;

    /// <summary>
    /// Duration (s)
    /// </summary>
    [Tooltip("Duration (s)")]
    public float bleedingDuration;

    /// <summary>
    /// Seconds to consume 1 HP
    /// </summary>
    [Tooltip("Seconds to consume 1 HP")]
    public float bleedingHpRate;

    #endregion

}
