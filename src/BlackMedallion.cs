/*
 * Runs the player's medallion ability. It collects energy toward level-ups and spends slots either
 * to heal or to enter an attack boost that drains stamina. Level, slot total and energy are global
 * variables fetched from GameController, and OnRespawn and ResetOnSave fetch them again.
 * availableSlots is a local counter that is refilled from the slot total only at those two points.
 * Heal, boost and absorb act only once the progression flag is set. While boosted, UpdateBoostMode
 * must be called each frame; it ends the boost when stamina runs out.
 */
using UnityEngine;

public class BlackMedallion : MonoBehaviour 
{
	[Header("Absorbtion")]
	public int maxLevels = 10;
	/// <summary>
	/// Energy needed per level, indexed by the next level clamped to 0..maxLevels-1, so it needs at
	/// least maxLevels entries.
	/// </summary>
	public int[] levelsEnergy;

	[Header("Heal")]
	public int hpPerPotion = 5;

	[Header("Attack")]
	[Range(0f, 200f)]
	public float attackBonus;
	[Range(0f, 200f)]
	public float damageMalus;
	public float staminaDelayAfterBoost;
	public float staminaConsumeSpeed;

	public AttackBoost boostEffect;
	public HealEffect healEffect;
	public Interactor levelUpEffect;

	/// <summary>
	/// Objects fetched by name from GameController globals and fetched again on respawn and on save
	/// reset.
	/// </summary>
	VariantValue accumulatedEnergy;
	/// <summary>
	/// Stays 0 after Start until OnRespawn or ResetOnSave (through ActivateMedallion) copies the
	/// slot total in.
	/// </summary>
	int availableSlots;
	Teseo player;

	bool boostMode;

	VariantValue totalSlots;
	VariantValue currentLevel;

	void Start() 
	{
		player = GetComponentInParent<Teseo>();

		totalSlots = GameController.instance.GetGlobalVariable("MEDALLION_SLOTS");
		currentLevel = GameController.instance.GetGlobalVariable("MEDALLION_LEVEL");
		accumulatedEnergy = GameController.instance.GetGlobalVariable("MEDALLION_ENERGY");

		boostMode = false;
	}

	public bool CanActiveBoost
	{
		get 
		{
			return availableSlots > 0;
		}
	}

	public bool IsBoostMode
	{
		get
		{
			return boostMode;
		}
	}

	public int AvailableSlots
	{
		get
		{
			return availableSlots;
		}
	}

	public int TotalSlots
	{
		get
		{
			return totalSlots.IntValue;
		}
	}

	public int CurrentLevel
	{
		get
		{
			return currentLevel.IntValue;
		}
	}

	/// <summary>
	/// Floors the input and caps the total at the next level's requirement. For example, energy 8
	/// with a requirement of 10 and an input of 3.7 gives min(11, 10) = 10.
	/// </summary>
	public void Absorbe(float hpEnergy)
	{
		if (GameController.instance.Progression.BlackMedallion)
		{
			int energy = accumulatedEnergy.IntValue;
			int max = GetNextLevelEnergy();
			energy = Mathf.Min(energy + Mathf.FloorToInt(hpEnergy), max);
			accumulatedEnergy.IntValue = energy;
		}
	}

	public void ActivateMedallion()
	{
		ResetOnSave();
	}

	/// <summary>
	/// Levels up only below maxLevels and only when energy meets the requirement. Energy then
	/// restarts at 0, and the player's max HP is recomputed.
	/// </summary>
	public void UseAccumulatedEnergy()
	{
		int energyToConsume = GetNextLevelEnergy();
		if (currentLevel.IntValue < maxLevels && accumulatedEnergy.IntValue >= energyToConsume)
		{
			currentLevel.IntValue++;
			accumulatedEnergy.IntValue = 0;

			if (levelUpEffect != null && !levelUpEffect.isPlaying)
			{
				levelUpEffect.Play();
			}

			player.UpdateMaxHp();
		}
	}

	public bool canAborbeLife
	{
		get
		{
			return (GameController.instance.Progression.BlackMedallion && !boostMode);
		}
	}

	/// <summary>
	/// With maxLevels 10, level 3 reads levelsEnergy[4], and level 9 or above reads
	/// levelsEnergy[9].
	/// </summary>
	public int GetNextLevelEnergy()
	{
		int nextLevel = Mathf.Clamp(currentLevel.IntValue +1, 0, maxLevels -1);
		return levelsEnergy[nextLevel];
	}

	/// <summary>
	/// Stays between 0 and 1 as long as energy is only raised through Absorbe's cap.
	/// </summary>
	public float normalizedEnergy
	{
		get
		{
			return (float)accumulatedEnergy.IntValue / (float)GetNextLevelEnergy();
		}
	}

	public void EmptyMedalliom()
	{
		OnRespawn();
	}

	/// <summary>
	/// Same reset as ResetOnSave, except that it also empties accumulated energy.
	/// </summary>
	public void OnRespawn()
	{
		totalSlots = GameController.instance.GetGlobalVariable("MEDALLION_SLOTS");
		currentLevel = GameController.instance.GetGlobalVariable("MEDALLION_LEVEL");
		accumulatedEnergy = GameController.instance.GetGlobalVariable("MEDALLION_ENERGY");

		boostMode = false;
		player.meleeManager.attackBoost = 0f;
		player.attackMoveSet = 0;

		healEffect.Deactivate();
		boostEffect.Deactivate();

		accumulatedEnergy.IntValue = 0;
		availableSlots = totalSlots.IntValue;
	}

	/// <summary>
	/// Refetches the globals, cancels the boost and refills the slots, but keeps accumulated
	/// energy.
	/// </summary>
	public void ResetOnSave()
	{
		totalSlots = GameController.instance.GetGlobalVariable("MEDALLION_SLOTS");
		currentLevel = GameController.instance.GetGlobalVariable("MEDALLION_LEVEL");
		accumulatedEnergy = GameController.instance.GetGlobalVariable("MEDALLION_ENERGY");

		boostMode = false;
		player.meleeManager.attackBoost = 0f;
		player.attackMoveSet = 0;

		healEffect.Deactivate();
		boostEffect.Deactivate();

		availableSlots = totalSlots.IntValue;
	}

	/// <summary>
	/// Empties stamina and sets its recovery delay. attackBoost 0 and move set 0 match the reset
	/// methods.
	/// </summary>
	public void StopBoostMode()
	{
		boostMode = false;
		player.currentStamina = 0f;
		player.staminaRecoveryDelay = staminaDelayAfterBoost;
		player.meleeManager.attackBoost = 0f;
		player.attackMoveSet = 0;

		boostEffect.Deactivate();
	}

	public void Heal()
	{
		if (GameController.instance.Progression.BlackMedallion && availableSlots > 0)
		{
			availableSlots--;
			player.IncrementHealth(hpPerPotion);
			player.StopBleeding();

			healEffect.Activate();
		}
	}

	/// <summary>
	/// Spends one slot and fills stamina. The recovery delay becomes float.MaxValue, so stamina
	/// changes only through UpdateBoostMode. attackBonus is a percentage: 50 gives an attackBoost
	/// of 1.5.
	/// </summary>
	public void ActivateBoostMode()
	{
		if (GameController.instance.Progression.BlackMedallion && !boostMode && availableSlots > 0)
		{
			availableSlots--;
			player.currentStamina = player.maxStamina;
			player.staminaRecoveryDelay = float.MaxValue;
			player.meleeManager.attackBoost = 1f + (attackBonus/100f);
			player.attackMoveSet = 1;

			boostMode = true;
			boostEffect.Activate();
		}
	}

	/// <summary>
	/// Sets move set 1 again every frame. With staminaConsumeSpeed 20 and maxStamina 100, the boost
	/// lasts 5 s.
	/// </summary>
	public void UpdateBoostMode(float deltaTime)
	{
		if (boostMode)
		{
			player.attackMoveSet = 1;
			player.currentStamina -= staminaConsumeSpeed * Time.deltaTime;
			if (player.currentStamina <= 0f)
			{
				player.currentStamina = 0f;
				StopBoostMode();
			}
		}
	}
}
