/*
 * Lookup tables of results indexed by attack strength and defense strength, stored flat in a
 * serialized array of T.
 */
using UnityEngine;

public abstract class AbstractAttackDefenseReaction : ScriptableObject
{
	public static readonly int maxAttackStrength = 5;
	public static readonly int maxDefenseStrength = 5;
}

public class AttackDefenseReaction<T> : AbstractAttackDefenseReaction {

	/// <summary>
	/// Five attack rows by six defense columns (defense 0 to 5), for 30 entries.
	/// </summary>
	public T[] table = new T[maxAttackStrength*(maxDefenseStrength+1)];

	public int Index(int attackStrength, int defenseStrength)
	{
		if (attackStrength > maxAttackStrength)
			attackStrength = maxAttackStrength;

		if (defenseStrength > maxDefenseStrength)
			defenseStrength = maxDefenseStrength;

		if (attackStrength<1)
		{
			attackStrength = 1;
			Debug.LogError("Attack strenght < 1");
		}

		// Row-major index after clamping attack to 1..5 and defense to at most 5. Attack 3 with
		// defense 2 gives 2*6+2 = 14; attack 7 with defense 9 clamps to 4*6+5 = 29, the last
		// entry.
		return (attackStrength-1)*(maxDefenseStrength+1) + defenseStrength;
	}

	public T Compute(vMeleeWeapon defenseMelee, int attackStrength)
	{
		// No defending weapon means a defense strength of 0.
		if (defenseMelee == null)
		{
			return Compute(attackStrength, 0);
		}

		return Compute (attackStrength, defenseMelee.defenseStrength);
	}

	public T Compute(int attackStrength, int defenseStrength)
	{
		return table[Index(attackStrength, defenseStrength)];
	}




}
