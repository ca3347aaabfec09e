/*
 * Holds designer-tuned reaction tables indexed by attack strength (1 to 5) and defense strength (0
 * to 5). Index flattens that pair into a row of 6 slots per attack strength. The Compute methods
 * pick the shield table when the defending weapon's meleeType is Defense and the melee table
 * otherwise. For defense rate and recoil, a null weapon counts as melee with defense 0.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "FallOfLight/PlayerReactions")]
public class PlayerReactions : ScriptableObject
{
	public const int maxAttackStrength = 5;
	public const int maxDefenseStrength = 5;

	public int[] hitReactionForce = new int[maxAttackStrength];
	/// <summary>
	/// Each two-dimensional table holds 5 × 6 = 30 entries, one row per attack strength covering
	/// defense 0 to 5.
	/// </summary>
	public int[] shieldRecoilForce = new int[(maxAttackStrength) * (maxDefenseStrength + 1)];
	public int[] shieldBlockReaction = new int[(maxAttackStrength) * (maxDefenseStrength + 1)];
	public float[] shieldDefenseRate = new float[(maxAttackStrength) * (maxDefenseStrength + 1)];
	public float[] meleeDefenseRate = new float[(maxAttackStrength) * (maxDefenseStrength + 1)];
	public int[] meleeRecoilForce = new int[(maxAttackStrength) * (maxDefenseStrength + 1)];
	public int[] meleeBlockReaction = new int[(maxAttackStrength) * (maxDefenseStrength + 1)];

	/// <summary>
	/// Only values above the maximum are clamped, so callers must pass attack of at least 1 and
	/// defense of at least 0. For example, attack 3 and defense 2 give (3-1)*6+2 = 14, and attack 7
	/// with defense 9 clamp to (5-1)*6+5 = 29, the last slot.
	/// </summary>
	public int Index(int attackStrength, int defenseStrength)
	{
		if (attackStrength > maxAttackStrength)
			attackStrength = maxAttackStrength;
		if (defenseStrength > maxDefenseStrength)
			defenseStrength = maxDefenseStrength;

		return (attackStrength - 1 ) * (maxDefenseStrength+1) + defenseStrength;
	}

	public float ComputeDefenseRate(vMeleeWeapon defenseMelee, int attackStrength)
	{
		if (defenseMelee == null)
			return ComputeDefenseRate(false, attackStrength, 0);
		else
			return ComputeDefenseRate(defenseMelee.meleeType == vMeleeWeapon.MeleeType.Defense, attackStrength, defenseMelee.defenseStrength);
	}

	public int ComputeAttackRecoil(vMeleeWeapon defenseMelee, int attackStrength)
	{
		if (defenseMelee == null)
			return ComputeAttackRecoil(false, attackStrength, 0);
		else
			return ComputeAttackRecoil(defenseMelee.meleeType == vMeleeWeapon.MeleeType.Defense, attackStrength, defenseMelee.defenseStrength);
	}

	/// <summary>
	/// Unlike the two overloads above, this one needs a non-null weapon, because it reads meleeType
	/// directly.
	/// </summary>
	public int ComputeBlockReaction(vMeleeWeapon defenseMelee, int attackStrength)
	{
		return ComputeBlockReaction(defenseMelee.meleeType == vMeleeWeapon.MeleeType.Defense, attackStrength, defenseMelee.defenseStrength);
	}

	/// <summary>
	/// Strength 0 maps to the first entry and anything at or above 5 maps to the last, e.g. 0 reads
	/// hitReactionForce[0] and 9 reads hitReactionForce[4].
	/// </summary>
	public int ComputeReaction(int attackStrength)
	{
		if (attackStrength >= maxAttackStrength)
			attackStrength = maxAttackStrength;
		else if (attackStrength == 0)
			attackStrength = 1;

		return hitReactionForce[attackStrength - 1];
	}

	public float ComputeDefenseRate(bool shield, int attackStrength, int defenseStrength)
	{
		if (shield)
			return shieldDefenseRate[Index(attackStrength, defenseStrength)];
		else
			return meleeDefenseRate[Index(attackStrength, defenseStrength)];
	}

	public int ComputeAttackRecoil(bool shield, int attackStrength, int defenseStrength)
	{
		if (shield)
			return shieldRecoilForce[Index(attackStrength, defenseStrength)];
		else
			return meleeRecoilForce[Index(attackStrength, defenseStrength)];
	}

	public int ComputeBlockReaction(bool shield, int attackStrength, int defenseStrength)
	{
		if (shield)
			return shieldBlockReaction[Index(attackStrength, defenseStrength)];
		else
			return meleeBlockReaction[Index(attackStrength, defenseStrength)];
	}
}
