/*
 * Defines per-attack settings, a global attack-ID counter and a Unity component that equips
 * weapons in two hand slots and turns attack windows into damage. Weapons are mounted under each
 * hand bone's "Weapons" child, and every equip or drop recomputes the moveset and attackset IDs.
 * EnableDamage activates the chosen weapons and stores the attack, MeleeHit builds a Damage for
 * each collider hit while it is on, and DisableDamage deactivates them. Ranged and spell attacks
 * spawn pooled objects and fill their Damage through the same FillDamageInfo. Start must run
 * before any equip, because UpdateCombatID reads the character it caches.
 */
using UnityEngine;
using System;
using Invector;

[Serializable]
public class AttackParams
{
	/// <summary>
	/// Picks which hand slots an attack uses; LeftArm and RightArm are also cast straight to
	/// indices into hands.
	/// </summary>
	public HitboxFrom hitbox = HitboxFrom.RightArm;
	public bool activateStun;
	public bool activateKnockdown;
	public bool activateCritical;
	public bool activateVorpal;
	public bool activateDisam;
	public bool activateBlock;
	public bool strongAttack;
	public string attackName;

	/// <summary>
	/// Scales the weapon's base damage in FillDamageInfo; stamina damage is not scaled by it.
	/// </summary>
	public float damageMultiplier = 1;
	public float staminaMultiplier = 1;
	public float forceMultiplier = 1;
}
public static class AttackIDProvider
{
	/// <summary>
	/// Shared by every fighter, so IDs are unique across all of them until the next OnLevelLoaded
	/// reset.
	/// </summary>
	private static int currentAttackID = 0;

	public static void OnLevelLoaded()
	{
		currentAttackID = 0;
	}

	public static int GetAttackID()
	{
		// Pre-increment, so the first ID after a reset is 1 and the next is 2.
		return currentAttackID += 1;
	}
}
public class iMeleeManager : MonoBehaviour
{
    public HitProperties hitProperties;
	/// <summary>
	/// Values above zero multiply both damage and stamina damage in FillDamageInfo; zero or less
	/// means no boost.
	/// </summary>
	public float attackBoost = 0;

	/// <summary>
	/// Indices into hands and startWeapons.
	/// </summary>
	public const int SlotLeftHand = 0;
	public const int SlotRightHand = 1;

	public GameObject arrowPrefab;

	[HideInInspector]
	public AimingHelper aimingHelper;

	protected int movesetID;
	protected int attacksetID;


	protected MountPoint<vCollectableMelee>[] hands;
	protected vCharacter character;
	protected Transform cachedTransform;

	/// <summary>
	/// Weapons re-equipped by OnRespawn; InitMountPoints overwrites them in Start, so
	/// SetStartWeapons only lasts if called after Start.
	/// </summary>
	private vCollectableMelee[] startWeapons;

	/// <summary>
	/// True from a successful EnableDamage until DisableDamage, and MeleeHit ignores hits while it
	/// is false.
	/// </summary>
	public bool applyDamage
	{
		get; 
		private set;
	}


	/// <summary>
	/// One Damage object reused and refilled for every melee hit.
	/// </summary>
	Damage currentDamage;
	AttackParams currentAttack;
	/// <summary>
	/// Stays -1 until the first successful EnableDamage, and then every hit in one attack window
	/// carries the same ID.
	/// </summary>
	int currentAttackID;

	int currentMoveSet;

	void Awake()
	{
		hands = new MountPoint<vCollectableMelee>[2];

		startWeapons = new vCollectableMelee[2];
		currentAttack = null;
		currentDamage = new Damage();
		currentDamage.attackAbilities = new SpecialAbilities();
		currentAttackID = -1;
		OnAwake ();
	}

	void Start()
	{
		aimingHelper = GetComponent<AimingHelper>();
		// character must be set before InitMountPoints, since equipping calls UpdateCombatID,
		// which reads character.isPlayer.
		character = GetComponent<vCharacter>();
		cachedTransform = transform;

		movesetID = 0;
		attacksetID = 0;

		InitMountPoints ();
	}

	protected virtual void OnAwake ()
	{

	}

	protected virtual void InitMountPoints ()
	{
		Animator animator = GetComponent<Animator>();


		Transform right = animator.GetBoneTransform(HumanBodyBones.RightHand);
		Transform left = animator.GetBoneTransform (HumanBodyBones.LeftHand);

		// Each hand bone needs a child named "Weapons", or the lookups below fail on a null
		// handler.
		hands[0].handler = left.Find("Weapons");
		hands[1].handler = right.Find ("Weapons");
		
		// The weapon found under the left hand is stored at index 0 and equipped to the left slot;
		// the one under the right hand goes to index 1 and the right slot.
		vCollectableMelee weaponRight = hands[0].handler.GetComponentInChildren<vCollectableMelee>();
		vCollectableMelee weaponLeft = hands[1].handler.GetComponentInChildren<vCollectableMelee>();

		startWeapons[0] = weaponRight;
		startWeapons[1] = weaponLeft;

		if (weaponLeft != null)
		{
			SetRightHandWeapon (weaponLeft);
		}

		if (weaponRight != null)
		{
			SetLeftHandWeapon (weaponRight);
		}
	}


	public virtual void OnRespawn()
	{
		currentAttack = null;
		applyDamage = false;

		// Reactivates and re-equips the remembered start weapons; empty entries are skipped.
		if (startWeapons[0] != null)
		{
			startWeapons[0].gameObject.SetActive(true);
			SetLeftHandWeapon (startWeapons[0]);
		}

		if (startWeapons[1] != null)
		{
			startWeapons[1].gameObject.SetActive(true);
			SetRightHandWeapon(startWeapons[1]);
		}
	}

    

	#region Getters and Checkers

	public vCollectableMelee LeftHandWeapon
	{
		get { return hands[0].item;}
	}

	public vCollectableMelee RightHandWeapon
	{
		get 
		{ 	
			return hands[1].item;	
		}
	}

	public bool hasWeapons
	{
		get 
		{ 	
			// True if either hand holds an item; hasAttackWeapon below checks only the right hand.
			return hands[1].item != null || hands[0].item != null;	
		}
	}

	public bool hasRangeWeapon
	{
		get 
		{	
			return hands[1].item !=null && hands[1].item.meleeWeapon.weaponClass == vMeleeWeapon.WeaponClass.Range;
		}
	}

	public bool hasAttackWeapon
	{
		get 
		{	
			return hands[1].item !=null;
		}
	}

	public bool needReload
	{
		get
		{
			if (!hasRangeWeapon)
			{
				return false;
			}

			// A range weapon needs reloading once its shot count reaches zero or less.
			return RightHandWeapon.meleeWeapon.numShoots <= 0;
		}
	}

	public int MoveSet_ID
	{
		get { return movesetID;  }
		set { movesetID = value; }
	}

	public int AttackSet_ID
	{
		get { return attacksetID; }
	}


	/// <summary>
	/// The left hand is always the defense slot when filled; the right-hand weapon is used only
	/// when its type is All.
	/// </summary>
	public vMeleeWeapon CurrentDefenseWeapon()
	{
		if (hands[0].item != null)
		{
			return hands[0].item.meleeWeapon;
		}
		else if (hands[1].item != null && hands[1].item.meleeWeapon.meleeType == vMeleeWeapon.MeleeType.All)
		{
			return hands[1].item.meleeWeapon;
		}

		return null;	
	}


	public vMeleeWeapon GetWeaponInSlot(HitboxFrom hitbox)
	{
		// The enum value is used directly as the slot index, and no caller in this class passes
		// BothArm; Defense-type weapons never count as attacking weapons.
		int slot = (int)hitbox;

		if (hands[slot].item != null && hands[slot].item.meleeWeapon.meleeType != vMeleeWeapon.MeleeType.Defense)
		{
			return hands[slot].item.meleeWeapon;
		}
		
		return null;
	}
	#endregion

	#region Weapons Methods

	public void DropRightWeapon()
	{
		DropWeapon(SlotRightHand, true);
	}
				
	public void DropLeftWeapon()
	{
		DropWeapon(SlotLeftHand, true);
	}

	public void SetStartWeapons(vCollectableMelee leftHand, vCollectableMelee rightHand)
	{
		startWeapons[SlotLeftHand] = leftHand;
		startWeapons[SlotRightHand] = rightHand;
	}

    /// <summary>
    /// collectable must not be null, because PickItem is called on it even though MountToSlot skips
    /// nulls.
    /// </summary>
    public void SetLeftHandWeapon(vCollectableMelee collectable)
    {
        hands[0].item = collectable;
		MountToSlot(collectable, hands[0]);
        collectable.PickItem(this);
        UpdateCombatID();
    }

    public void SetRightHandWeapon(vCollectableMelee collectable)
	{
        hands[1].item = collectable;
		MountToSlot(collectable, hands[1]);
        collectable.PickItem(this);
        UpdateCombatID();
    }

	public void DropWeapons()
	{
		DropWeapon(SlotLeftHand);
		// Both drops run without their own combat-ID update, so the IDs are recomputed only once
		// here.
		DropWeapon(SlotRightHand);
		UpdateCombatID ();
	}

	public void Reload()
	{
		vCollectableMelee rangeWeapon = RightHandWeapon;

		if (rangeWeapon == null || rangeWeapon.meleeWeapon.weaponClass != vMeleeWeapon.WeaponClass.Range)
		{
			return;
		}
       
		rangeWeapon.meleeWeapon.ReloadShots();
	}

	protected void MountToSlot(vCollectableMelee collectable, MountPoint<vCollectableMelee> slot)
	{
		if (collectable != null)
		{
			Transform point = slot.handler;

			// A non-empty handler name selects a named child of the hand's Weapons node as the
			// mount point.
			if (!string.IsNullOrEmpty(collectable.handler))
			{
				point = slot.handler.Find(collectable.handler);
			}

			// Snaps the weapon to the point first, then parents it, so it keeps that pose relative
			// to the hand.
			collectable.cachedTransform.position = point.position;
			collectable.cachedTransform.rotation = point.rotation;
			collectable.cachedTransform.parent = point;
		}
	}

	/// <summary>
	/// Returns the removed weapon, or null when the slot was already empty, in which case nothing
	/// is updated.
	/// </summary>
	vCollectableMelee DropWeapon(int slot, bool updateCombatID = false, bool disableSaves = false)
	{
		vCollectableMelee existing = hands[slot].item;

		if (existing != null)
		{
			hands[slot].item = null;
			existing.cachedTransform.parent = null;

			// Weapons flagged destroyOnDrop are destroyed; the rest are handed back through
			// DropItem.
			if (existing.destroyOnDrop)
			{
                Destroy(existing.gameObject);
			}
			else
			{
                existing.DropItem ();
			}

			if (updateCombatID)
			{
				UpdateCombatID ();
			}
		}

		return existing;
	}

	protected void UpdateCombatID()
	{
		// With no weapons both IDs are 0; a defense item on the left with a weapon on the right
		// gives moveset 1 and the right weapon's attackset; two non-defense items give 3 and 3; a
		// right weapon alone supplies both IDs; a left item alone gives 1 and 0.
		if (hands[0].item == null && hands[1].item == null)
		{
			movesetID = 0;
			attacksetID = 0;
		}
		else if (hands[0].item != null && hands[1].item != null)
		{
			if (hands[0].item.meleeWeapon.meleeType == vMeleeWeapon.MeleeType.Defense)
			{
				movesetID = 1;
				attacksetID = hands[1].item.meleeWeapon.AttackSet_ID;
			}
			else
			{
				movesetID = 3;
				attacksetID = 3;
			}
		}
		else if (hands[1].item != null)
		{
			movesetID = hands[1].item.meleeWeapon.MoveSet_ID;
			attacksetID = hands[1].item.meleeWeapon.AttackSet_ID;
		}
		else
		{
			movesetID = 1;
			attacksetID = 0;
		}

		// Only the player character raises the weapon-changed event and callback.
		if (character.isPlayer)
		{
			EventDispatcher.Notify(GameEvent.ChangedWeapon);
			character.OnWeaponChanged();	
		}
	}
    #endregion

    #region Melee System

    public void EnableDamage(AttackParams attackParams)
	{
		// A single-hand attack with no attacking weapon in its slot clears the stored attack, so
		// MeleeHit ignores contacts until the next EnableDamage.
		if (attackParams.hitbox != HitboxFrom.BothArm && GetWeaponInSlot(attackParams.hitbox) == null)
		{
			currentAttack = null;
			return;
		}

		bool applyd = false;
		vMeleeWeapon w;
		switch (attackParams.hitbox)
		{
			case HitboxFrom.LeftArm:
                w = GetWeaponInSlot(attackParams.hitbox);
				if (w != null)
				{
                    applyd = true;
                    w.Activate();
				}

				break;

			case HitboxFrom.RightArm:
                w = GetWeaponInSlot(attackParams.hitbox);
				if (w != null)
				{
					w.Activate();
					applyd = true;
				}

				break;

			case HitboxFrom.BothArm:

                w = GetWeaponInSlot(HitboxFrom.LeftArm);
				if (w != null)
				{
					w.Activate();
					applyd = true;
				}

                w = GetWeaponInSlot(HitboxFrom.RightArm);
				if (w != null)
				{
					w.Activate();
					applyd = true;
				}

				break;

			default:
				applyd = false;
				break;
		}

		// If nothing was activated, for example BothArm with empty hands, the stored attack and
		// flag stay unchanged.
		if (applyd)
		{
			currentAttack = attackParams;
			applyDamage = true;
			// A fresh ID is taken for each activated attack window.
			currentAttackID = AttackIDProvider.GetAttackID();
		}
	}

	public void DisableDamage(AttackParams attackParams)
	{
		applyDamage = false;

		// Which weapons to deactivate comes from the stored attack's hitbox.
		if (currentAttack != null)
		{
			vMeleeWeapon w;
			switch (currentAttack.hitbox)
			{
				case HitboxFrom.LeftArm:
                    w = GetWeaponInSlot(currentAttack.hitbox);
					if (w != null)
					{
                        w.Deactivate();
					}

					break;

				case HitboxFrom.RightArm:
                    w = GetWeaponInSlot(currentAttack.hitbox);
					if (w != null)
					{
                        w.Deactivate();
					}

					break;

				case HitboxFrom.BothArm:
			        w = GetWeaponInSlot(HitboxFrom.LeftArm);
					if (w != null)
					{
                        w.Deactivate();
					}

			        w = GetWeaponInSlot(HitboxFrom.RightArm);
					if (w != null)
					{
                        w.Deactivate();
					}

					break;
			}
		}
	}
	#endregion

	#region Damage

	/// <summary>
	/// Method executed when hitbox collides with someone that can receive damage
	/// </summary>
	/// <param name="collider"></param>
	public void MeleeHit(Collider collider)
	{
		if (currentAttack == null || !applyDamage || character.isDead)
		{
			return;
		}

		vMeleeWeapon w;
		// For BothArm the right-hand weapon supplies the damage stats, and the left one is used
		// only when the right slot has no attacking weapon.
		if (currentAttack.hitbox != HitboxFrom.BothArm)
		{
			w = GetWeaponInSlot(currentAttack.hitbox);
		}
		else
		{
			w = GetWeaponInSlot(HitboxFrom.RightArm);
			if (w == null)
			{
				w = GetWeaponInSlot(HitboxFrom.LeftArm);
			}
		}

		if (w != null)
		{
			FillDamageInfo(currentAttackID, w, currentAttack, currentDamage);
			// The hit position is the centre of the struck collider's bounds, not the exact
			// contact point.
			currentDamage.hitPosition = collider.bounds.center;
            // DontRequireReceiver lets colliders without a TakeDamage method be hit without an
            // error.
            collider.SendMessage("TakeDamage", currentDamage, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.LogError("Null weapon");
		}
	}

	public bool AttackInDefenseRange(vMeleeWeapon defenseWeapon, Transform damageSender)
    {
        if (damageSender == null) {
            return true;
        }

		// The sender's position in this character's local space gives its angle from forward:
		// local (1,0,1) is 45 degrees and directly behind is 180. With defenseRange 60 the first
		// is in range and the second is not; a null sender always counts as in range.
		Vector3 dir = cachedTransform.InverseTransformPoint (damageSender.position);
		var hitAngle = Mathf.Atan2 (dir.x, dir.z) * Mathf.Rad2Deg;

        if (hitAngle <= defenseWeapon.defenseRange && hitAngle >= -defenseWeapon.defenseRange) {
            // On range
            return true;
        }
        return false;
    }

	public void RangeAttack(AttackParams attackObject)
	{
		if (character.isDead || character.stunned)
		{
			return;
		}

		vMeleeWeapon weapon = RightHandWeapon != null ? RightHandWeapon.meleeWeapon : null;
		if (weapon == null)
		{
			return;
		}

		// The weapon's parent needs a child named "emit" for the spawn point, and a shot is
		// consumed before the projectile is spawned.
		Transform emitPoint = weapon.cachedTransform.parent.Find("emit");
		weapon.ConsumeShot();

		GameObject projectileObject = ObjectPoolSystem.InstantiateGameObject(arrowPrefab, emitPoint.position, Quaternion.identity, null);
		vProjectile projectile = projectileObject.GetComponent<vProjectile>();
		aimingHelper.AimToTarget(projectile);

		if (projectile.damage == null)
		{
			projectile.damage = new Damage();
		}

		// Velocity is the projectile's forward after AimToTarget has run, times projectileSpeed.
		projectile.Init(projectileObject.transform.forward * projectile.projectileSpeed);
		projectile.SetHitProperties(hitProperties);
		projectile.SetSender(transform);

		// Each projectile gets its own attack ID, and a Damage already on a pooled projectile is
		// reused and refilled.
		int attackID = AttackIDProvider.GetAttackID();
		FillDamageInfo(attackID, weapon, attackObject, projectile.damage);
	}

	public void SpellAttack(AttackParams attackObject)
	{
		if (character.isDead || character.stunned)
		{
			return;
		}

		// Only works on an object with an Enemy component; with no target nothing is spawned and
		// no shot is used.
		Enemy enemy = GetComponent<Enemy>();
		vCharacter target = enemy.GetTargetCharacter();

		if (target != null)
		{
			vMeleeWeapon weapon = RightHandWeapon.meleeWeapon;
			weapon.ConsumeShot();

			// The spell is spawned at the target's position and rotation, not at this character.
			GameObject spellObject = ObjectPoolSystem.InstantiateGameObject(arrowPrefab, target.cachedTransform.position, target.cachedTransform.rotation, null);
			SpellDamage spell = spellObject.GetComponent<SpellDamage>();

			if (spell.damage == null)
			{
				spell.damage = new Damage();
			}

			int attackID = AttackIDProvider.GetAttackID();
			FillDamageInfo(attackID, weapon, attackObject, spell.damage);
		}
	}

    public void FillDamageInfo(int attackID, vMeleeWeapon weapon, AttackParams attackObject, Damage damage)
    {
		// Example: weapon damage 7 and damageMultiplier 1.5 give 10.5; attackBoost 2 makes it 21,
		// while with no boost it is floored to 10.
		float dmg = weapon.damage * attackObject.damageMultiplier;
		float stDamage = weapon.staminaDamage;

		if (attackBoost > 0)
		{
			dmg = attackBoost * dmg;
			stDamage *= attackBoost;
		}

        damage.value = Mathf.FloorToInt(dmg);
        damage.staminaDamage = Mathf.FloorToInt(stDamage);

        damage.sender = transform;
        damage.attackName = attackObject.attackName;
        // Force is floored as well: attackStrength 5 with forceMultiplier 1.5 gives 7.
        damage.attackStrength =  Mathf.FloorToInt(attackObject.forceMultiplier * (float) weapon.attackStrength);
        damage.ignoreDefense = false;

        damage.activateStun = attackObject.activateStun;
        damage.activateKnockdown = attackObject.activateKnockdown;
        damage.activateCritical = attackObject.activateCritical;
        damage.activateVorpal = attackObject.activateVorpal;
        damage.activateDisam = attackObject.activateDisam;
        damage.activateBlock = attackObject.activateBlock;
		damage.attackAbilities = weapon.specialAbilities;

        damage.bonus = hitProperties.abilitiesBonus;
        damage.attackID = attackID;

        // ranged is only ever set to true, and only for Range-class weapons.
        if (weapon.weaponClass == vMeleeWeapon.WeaponClass.Range)
        {
            damage.ranged = true;
        }
    }

    #endregion
}
