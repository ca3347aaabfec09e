using UnityEngine;

/// <summary>
/// Four tables of 5*6 = 30 cells each, indexed by attack and defense strength.
/// </summary>
public class EnemyReactionsTable : ScriptableObject {

	public const int maxAttackStrength = 5;
	public const int maxDefenseStrength = 5;
	public int[] hitReactionForce = new int[maxAttackStrength*(maxDefenseStrength+1)]; //forza di spostamento nella frame di hit reaction
	public int[] recoilForce = new int[maxAttackStrength*(maxDefenseStrength+1)]; //forza al momento dell'impatto in caso di miss
	public int[] blockReaction = new int[maxAttackStrength*(maxDefenseStrength+1)]; //forza al momento dell'impatto in caso di blocked attack
	public float[] defenseRate = new float[maxAttackStrength*(maxDefenseStrength+1)]; //probabilità di successo del parry

	public int Index(int attackStrength, int defenseStrength)
	{
		// attack*5+defense; for example, 2 and 3 give 13. This stride differs from the row size of
		// 6 used to size the arrays.
		return attackStrength*maxAttackStrength+defenseStrength; //non controllo maxiumum strength troppo alte, altrimenti mi sbalzerebbe sulla riga successiva
	}

	public float ComputeDefenseRate(int attackStrength, vMeleeWeapon defenseMelee)
	{
		if (defenseMelee==null)
		{
			// Without a weapon the arguments are passed as (0, attackStrength), so attack strength
			// lands in the defense position.
			return ComputeDefenseRate(0, attackStrength);
		}
		return ComputeDefenseRate (attackStrength, defenseMelee.defenseStrength);
	}

	public int ComputeAttackRecoil(int attackStrength, vMeleeWeapon defenseMelee)
	{
		if (defenseMelee==null)
		{
			return ComputeAttackRecoil(0, attackStrength);
		}
		return ComputeAttackRecoil(attackStrength, defenseMelee.defenseStrength);
	}
	
	public int ComputeBlockReaction(int attackStrength, vMeleeWeapon defenseMelee)
	{
		// Requires a defending weapon.
		return ComputeBlockReaction(attackStrength, defenseMelee.defenseStrength);
	}

	float ComputeDefenseRate(int attackStrength, int defenseStrength)
	{
		return defenseRate[Index(attackStrength, defenseStrength)];
	}

	int ComputeAttackRecoil(int attackStrength, int defenseStrength)
	{
		return recoilForce[Index(attackStrength, defenseStrength)];
	}

	int ComputeBlockReaction(int attackStrength, int defenseStrength)
	{
		return blockReaction[Index(attackStrength, defenseStrength)];
	}

	int ComputeHitReaction(int attackStrength, int defenseStrength)
	{
		return hitReactionForce[Index(attackStrength, defenseStrength)];
	}

}
