/*
 * Describes one hit: configured damage and source flags, plus hidden per-hit data such as sender,
 * position, activated effects and a bonus struct added to the attack's special-ability chances.
 * Each chance property returns zero when the attack's own ability value is zero, so a bonus alone
 * never grants an effect. TriggerSpecial turns such a chance into a yes/no outcome, with a second
 * roll against the target's immunity.
 */
using UnityEngine;

public struct AbilitiesBonus
{
	public int bleeding;

	public int critical;

	public int knockdown;

	public int stun;

	public int vorpal;

	/// <summary>
	/// Zeroes every bonus so the struct can be reused for another hit.
	/// </summary>
	public void Reset()
	{
		critical = 0;
		stun = 0;
		knockdown = 0;
		vorpal = 0;
		bleeding = 0;
	}
}

[System.Serializable]
public class Damage
{
	[Tooltip("Apply damage to the Character Health")]
	public int value = 15;

	public int staminaDamage;

	[Tooltip("Apply damage conditions")]
	public bool ignoreDefense;

	public bool ignoreRollOrDash;

	[Tooltip("Set to true if the damage come from spell")]
	public bool fromSpell;

	[Tooltip("Set to true if the damage come from trap")]
	public bool fromTrap;

	[Tooltip("Set to true if the damage come from arrow or other ranged attack")]
	public bool ranged;

	public string attackName;

	[HideInInspector]
	public Transform sender;

	[HideInInspector]
	public Vector3 hitPosition;

	[HideInInspector]
	public int hitDirection;

	[HideInInspector]
	public int attackID = -1;

	[HideInInspector]
	public int attackStrength;

	[HideInInspector]
	public bool activateStun;

	[HideInInspector]
	public bool activateKnockdown;

	[HideInInspector]
	public bool activateCritical;

	[HideInInspector]
	public bool activateVorpal;

	[HideInInspector]
	public bool activateDisam;

	[HideInInspector]
	public bool activateBlock;

	[HideInInspector]
	public SpecialAbilities attackAbilities;

	[HideInInspector]
	public AbilitiesBonus bonus;

	/// <summary>
	/// Probability is a percentage: zero or less never triggers, and 100 or more skips the first
	/// roll. Otherwise one D100 roll must be at most probability. A success then needs a second
	/// roll above immunity, unless immunity is zero or less. Example: probability 30 and immunity
	/// 20 trigger when the first roll is 1 to 30 and the second is 21 or more.
	/// </summary>
	public static bool TriggerSpecial(int probability, int immunity = 0)
	{
		if (probability <= 0)
		{
			return false;
		}
		if (probability >= 100)
		{
			return immunity <= 0 || RandomUtils.D100() > immunity;
		}
		// A roll equal to probability succeeds, and one equal to immunity is resisted.
		if (RandomUtils.D100() <= probability)
		{
			return immunity <= 0 || RandomUtils.D100() > immunity;
		}
		return false;
	}

	public int CriticalHit
	{
		get
		{
			if (attackAbilities.criticalHit == 0)
			{
				return 0;
			}
			return attackAbilities.criticalHit + bonus.critical;
		}
	}

	public int Bleeding
	{
		get
		{
			if (attackAbilities.bleeding == 0)
			{
				return 0;
			}
			return attackAbilities.bleeding + bonus.bleeding;
		}
	}

	public int Stun
	{
		get
		{
			if (attackAbilities.stun == 0)
			{
				return 0;
			}
			return attackAbilities.stun + bonus.stun;
		}
	}

	public int Knockdown
	{
		get
		{
			if (attackAbilities.knockdown == 0)
			{
				return 0;
			}
			return attackAbilities.knockdown + bonus.knockdown;
		}
	}

	public int Vorpal
	{
		get
		{
			if (attackAbilities.vorpal == 0)
			{
				return 0;
			}
			return attackAbilities.vorpal + bonus.vorpal;
		}
	}
}
