/*
 * Drives the player character on top of Invector's third-person animator by turning controller
 * input into attacks, rolls, dashes, sprinting, blocking, lantern use, lock-on and companion
 * interactions. Each Update first drains or fills an input buffer tied to the animator's
 * InputWindow flag, then reads fresh input, then advances frame-counted roll and attack-turn
 * windows. Each FixedUpdate runs the inherited motor and animator, then rebuilds the `actions` and
 * `canMove` flags that most input handlers check before acting. Incoming hits go through
 * TakeDamage, which chains blocking, critical and bleeding rolls, health loss and a single
 * reaction. Animation events call back into the reload, sheath, torch and disarm handlers, and
 * death, respawn, save, cinematics and sector loads each reset their share of the shared state.
 */
using System;
using UnityEngine;
using Invector;

/// <summary>
/// Player controller that also receives hits through IHitHandler and keeps a static reference to
/// the live instance in `_instance`.
/// </summary>
public class Teseo : vThirdPersonAnimator, IHitHandler
{
   #region Inspector variables

   [Header("Input Buffering")]
   public int rollMoveWindow;
   /// <summary>
   /// Number of Update frames after a normal or heavy attack during which MoveBuffer keeps turning
   /// the character toward the stick while the attack plays.
   /// </summary>
   public int attackMoveWindow;

   [Header("--- Vibration --")]
   public RumbleSettings rumbleSettings;

   /// <summary>
   /// Settings index passed to the main camera's CameraShake when an incoming hit turns critical.
   /// </summary>
   public int shakeOnCritical;

   [Header("IK")]
   public IKHands handsIK;
   public LookAtTarget lookAt;


   [Header("Special Abilities")]
   [SerializeField]
   Bleeding bleeding;
   public BlackMedallion blackMedallion;
   public AriannaAura auraBonus;

   [Header("Pickable")]
   public float staminaPerRune;
   /// <summary>
   /// Upper bound for the rune count kept in the game progression; extra pickups beyond it add
   /// nothing.
   /// </summary>
   public int maxStaminaRunes;
   public PlayerReactions reactionTable;
   
   public CharacterCapes capes;
   #endregion

   private vThirdPersonInput playerInput;
   private InputBuffer inputBuffer;

   /// <summary>
   /// Maximum health and stamina captured in Awake before any bonus, so UpdateMaxHp and
   /// PickedStaminaRune can rebuild the maxima from the base instead of stacking on earlier
   /// results.
   /// </summary>
   private int maxBaseHp;
   private float maxBaseStamina;

   private CharacterInteraction interactionSystem;
   [NonSerialized]
   public bool handByHand = false;

   /// <summary>
   /// Non-zero sentinel written to customAction while the base layer plays a state tagged
   /// "CUSTOM_ACTION"; zero means no custom action.
   /// </summary>
   private const int CUSTOM_ACTION    = 1000;
   /// <summary>
   /// Values written to the animator's Dead integer: OnDead uses 1 for a normal death, and
   /// OnAriannaDead picks a kneel variant depending on whether the companion is being carried.
   /// </summary>
   private const int DEAD_NORMAL      = 1;
   private const int DEAD_KNEE        = 2;
   private const int DEAD_KNEEL_WHILE_CARRY = 3;
   

   /// <summary>
   /// Set in Awake and cleared in OnDestroy, so `current` is null before the player wakes and after
   /// it is destroyed.
   /// </summary>
   static Teseo _instance;

   /// <summary>
   /// Roll direction worked out by TriggerRoll from the stick input, kept between calls.
   /// </summary>
   private Vector3 wantedRoll;
   /// <summary>
   /// Cross-fade durations in seconds used when the roll and dash animator states are started.
   /// </summary>
   public float rollFadeTime = 0.1f;
   public float dashFadeTime = 0.1f;
   /// <summary>
   /// Largest horizontal distance from the player to the companion collider's centre at which a
   /// lifeless companion can be picked up.
   /// </summary>
   public float maxCarryDistance = 1f;

   /// <summary>
   /// Global access to the player, valid between Awake and OnDestroy.
   /// </summary>
   public static Teseo current
   {
      get
      {
         return _instance;
      }
   }


   #region properties
   public Arianna companion { get; private set; }
   public HandByHand actionHbH { get; private set; }
   public CarryInteraction actionCarry { get; private set; }
   public EnemyBattleCircle battleCircle { get; private set; }

   ///<summary>
   ///Mask where one bit active means player is doing some action
   ///</summary>
   public int playerActionMask { get; set; }
   /// <summary>
   /// Sets the bits of `action` in the level variable "ActionFlags" with a bitwise OR, treating
   /// each PlayerAction as a bit mask; e.g. flags 0101 with action 0010 become 0111.
   /// </summary>
   public void SetAction(PlayerAction action)
   {
      VariantValue value = GameController.instance.GetLevelVariable("ActionFlags");
      value.IntValue |= (int)action;      
   }

   /// <summary>
   /// Clears the bits of `action` with AND-NOT; e.g. flags 0111 with action 0100 become 0011, and
   /// clearing a bit that is not set changes nothing.
   /// </summary>
   public void ResetAction(PlayerAction action)
   {
      VariantValue value = GameController.instance.GetLevelVariable("ActionFlags");
      value.IntValue &= ~(int)action;      
   }

   ///<summary>
   ///True when player is performing an action that could not be interrupted
   ///</summary>
   public bool actions { get; private set; }

   ///<summary>
   ///Is player bleeding
   ///</summary>
   public bool isBleeding => bleeding.duration > 0f;

   /// <summary>
   /// Only calls into the bleeding ability while a bleeding duration is still running.
   /// </summary>
   public void StopBleeding()
   {
      if (isBleeding)
      {
         bleeding.StopBleeding();
      }
   }

   /// <summary>
   /// Reads the carry component found in Start, so it can't be used before Start has run.
   /// </summary>
   public bool isCarrying => actionCarry.carrying;
   
   
   public bool inRealWorld
   {
      get; set;
   }
   
   ///<summary>
   ///Check that some weapon is equipped
   ///</summary>
   ///<param name="weaponNameCheck">Weapon to check in right/left hand and right and left slots</param>
   public bool weaponCheck(string weaponNameCheck)
   {
      vCollectableMelee left = meleeManager.LeftHandWeapon;
      vCollectableMelee right = meleeManager.RightHandWeapon;

      MountPoint<vCollectableMelee>[] backSlots = new MountPoint<vCollectableMelee>[2] { meleeManager.backSlots[0], meleeManager.backSlots[1] };

      vCollectableMelee backSlotLeft = meleeManager.backSlots[0].item;
      vCollectableMelee backSlotRight = meleeManager.backSlots[1].item;

      // Each hand and back-slot item is reduced to its object name, or an empty string when the
      // slot is empty, and the check is an exact name match against any of the four.
      string lsw = (left != null) ? left.name : string.Empty;
      string rsw = (right != null) ? right.name : string.Empty;
      string rbs = (backSlotLeft != null) ? backSlotLeft.name : string.Empty;
      string lbs = (backSlotRight != null) ? backSlotRight.name : string.Empty;

      if (weaponNameCheck == lsw || weaponNameCheck == rsw || weaponNameCheck == rbs || weaponNameCheck == lbs)
            return true;

      return false;
   }
   public vCollectableMelee pickedCollectable
   {
      get;
      private set;
   }

    /// <summary>
    /// The closest interaction trigger, or null whenever the player is airborne, climbing, on a
    /// ladder, carrying, or the base layer is in mid-transition.
    /// </summary>
    public Interactable nearestInteractable
    {
        get
        {
            if (!onGround || climbing || usingLadder || isCarrying)
                return null;

            // Returning nothing during transitions keeps prompts from showing while an animation
            // is still blending into its next state.
            if (animator.IsInTransition(baseLayer))
                return null;

            return interactionSystem.GetClosestTrigger();
        }
    }

   /// <summary>
   /// Exposes the companion to the Invector base class as its companion character.
   /// </summary>
   public override vCharacter companionCharacter => companion;


   public override void SetLookAtTarget(Transform targetToLook)
   {
      lookAt.SetLookAtTarget(targetToLook);
   }

   #endregion    
    

   #region player inits
   /// <summary>
   /// Drops the static reference so `current` stops pointing at a destroyed object.
   /// </summary>
   void OnDestroy()
   {
      _instance = null;
   }   

   /// <summary>
   /// Runs before Start, so the IK helper, input buffer and base maxima exist before any other
   /// component reads them.
   /// </summary>
   void Awake()
    {
      handByHand = false;

      handsIK = new IKHands();
      inputBuffer = new InputBuffer();

      // Captures the inspector maxima once, before any medallion or rune bonus is added.
      maxBaseHp = maxHealth;
      maxBaseStamina = maxStamina;

      _instance = this;
    }

   /// <summary>
   /// Looks up sibling components and the companion; the companion must be found before the carry
   /// and hand-by-hand actions are initialised, because both receive it.
   /// </summary>
   void Start()
   {      
      // Init from vTPAnimator ( Invector )
      Init();
      InitLayers();

      // Init Player systems
      playerInput = GetComponent<vThirdPersonInput>();
      interactionSystem = GetComponent<CharacterInteraction>();
      actionHbH = GetComponent<HandByHand>();
      actionCarry = GetComponent<CarryInteraction>();
      battleCircle = GetComponent<EnemyBattleCircle>();
      // The companion is found by the "CompanionAI" tag and its Arianna component.
      companion = GameObject.FindGameObjectWithTag("CompanionAI").GetComponent<Arianna>();


      // Bleeding is stopped at start so no leftover duration from the inspector applies damage.
      actionCarry.Init(this, companion);
      actionHbH.Init(this, companion);
      bleeding.StopBleeding();
    }
   #endregion

   #region state update
   /// <summary>
   /// Physics-rate step: motor and animator from the base class run first, then the action flags
   /// are rebuilt from the resulting animator state, then a pending disarm is applied.
   /// </summary>
   void FixedUpdate()
   {

      // UpdateActionsFlags relies on the animator info refreshed here.
      UpdateMotor();
      UpdateAnimator();
      UpdateActionsFlags();
      ApplyDisarmForce();
   }    

   /// <summary>
   /// Keeps customAction in step with the "CUSTOM_ACTION" tag on the base layer, then folds every
   /// busy state into `actions` and derives `canMove`.
   /// </summary>
   public void UpdateActionsFlags()
   {
      // Update custom action state flag
      if (customAction == 0)
      {
         // Entry is detected either when the current state carries the tag or when a transition is
         // heading into a tagged state, so the flag is raised at the start of the blend.
         if (baseLayerInfo.IsTag("CUSTOM_ACTION"))
         {
            customAction = Teseo.CUSTOM_ACTION;            
         }
         
         else if (animator.IsInTransition(baseLayer))
         {
            if (animator.GetNextAnimatorStateInfo(baseLayer).IsTag("CUSTOM_ACTION"))
            {
               customAction = Teseo.CUSTOM_ACTION;
            }               
         }         
      }
      else if (!baseLayerInfo.IsTag("CUSTOM_ACTION"))
      {
         // Leaving happens when the current state loses the tag, or when a transition out of a
         // tagged state leads to an untagged one; a customAction written elsewhere is re-checked
         // against the tag here.
         customAction = 0;                
      }
      else if(animator.IsInTransition(baseLayer))
      {
         if (!animator.GetNextAnimatorStateInfo(baseLayer).IsTag("CUSTOM_ACTION"))
         {
            customAction = 0;
         }
      }

      // Any of these busy states blocks most input handlers, which check `actions` before starting
      // something new.
      actions = rolling || dashing || reloading || cinematic || inAttack || hitRecoil || hitReaction || customAction != 0;
      actions |= climbing || usingRope || usingLadder;


      // Movement needs ground contact, no busy state and none of the movement locks or stun.
      canMove = onGround && !actions && !(lockMovement || stopMove || stunned); 
   }
   /// <summary>
   /// Frame step: the buffered input window is handled before fresh input so queued moves fire
   /// first, and the frame-counted windows advance after input has been read.
   /// </summary>
   void Update()
    {
      EndActionInputWindow();
      InputHandle();
      MoveBuffer();


      // Bleeding, medallion boost and aura are advanced with the frame's delta time.
      float deltaTime = Time.deltaTime;
      bleeding.Update(this, deltaTime);
      blackMedallion.UpdateBoostMode(deltaTime);   
      auraBonus.UpdateAura(this);

      // Consume oil when lantern is on
      if (meleeManager.useLantern)
      {
         // Lantern oil is only consumed while the lantern is in use.
         meleeManager.lantern.Consume(Time.deltaTime);
      }
   }

   #endregion

   #region attack methods

   /// <summary>
   /// Starts the reload attack (attack type 2; normal and heavy attacks use 0 and 1) and locks
   /// movement until WeaponReloaded, a hit or a knockdown clears the lock.
   /// </summary>
   void ReloadWeapon()
   {
      if (!reloading)
      {
         // A second call while `reloading` is set does nothing.
         animator.SetInteger(AnimatorStatics.ATK_TYPE, 2);
         animator.SetInteger(AnimatorStatics.AttackSet, attackMoveSet);
         animator.SetTrigger(AnimatorStatics.Attack);
         reloading = true;
         lockMovement = true;
      }
   }
   /// <summary>
   /// Consumes the `disarm` flag raised by Disarm; the flag and the animator's Disarm bool are both
   /// cleared so the weapons are thrown only once.
   /// </summary>
   void ApplyDisarmForce()
   {
      // Apply force to the current weapons on
      // animation DISARM ( armhit.dreal )
      if (disarm)
      {
         vCollectableMelee left = meleeManager.LeftHandWeapon;
         vCollectableMelee right = meleeManager.RightHandWeapon;

         // Hand weapons are read before they are dropped so the dropped objects can still be
         // pushed.
         meleeManager.DropWeapons();

         if (left != null)
         {
            Rigidbody rl = left.GetComponent<Rigidbody>();
            // Both weapons get the same velocity change built from the character's forward, right
            // and up axes; VelocityChange ignores the weapon's mass.
            Vector3 forceLeft = cachedTransform.forward * disarmForceBack + cachedTransform.right * disarmForceRight + Vector3.up * disarmForceUp;

            rl.AddForce(forceLeft, ForceMode.VelocityChange);

         }

         if (right != null)
         {
            Rigidbody rr = right.GetComponent<Rigidbody>();
            Vector3 forceRight = cachedTransform.forward * disarmForceBack + cachedTransform.right * disarmForceRight + Vector3.up * disarmForceUp;

            rr.AddForce(forceRight, ForceMode.VelocityChange);
         }
         disarm = false;
         animator.SetBool(AnimatorStatics.Disarm, false);

      }
   }

   #endregion

   #region player health and stamina
   /// <summary>
   /// Health is refilled to the new maximum after the cap, which clamps the maximum to 25.
   /// </summary>
   internal void UpdateMaxHp()
   {
      // Worked example: base 20 with medallion level 3 gives 23; level 8 would give 28, which the
      // cap brings to 25.
      maxHealth = maxBaseHp + blackMedallion.CurrentLevel;

      if (maxHealth > 25)
         maxHealth = 25;
      currentHealth = maxHealth;
   }

   /// <summary>
   /// The picked rune is counted and stored runes are capped at maxStaminaRunes before stamina is
   /// rebuilt from the base. Example:
   /// base 100, 3 runes at 10 gives 130. Boost mode keeps current stamina untouched.
   /// </summary>
   public void PickedStaminaRune()
   {
      // The stored rune count lives in the game progression, so it is shared across levels rather
      // than kept on this component.
      var progression = GameController.instance.Progression;
      progression.StaminaScrolls++;

      // The count is raised first and then clamped, so a pickup at the cap leaves the count and
      // the stamina bonus unchanged.
      if (progression.StaminaScrolls > maxStaminaRunes)
      {
         progression.StaminaScrolls = maxStaminaRunes;
      }

      maxStamina = maxBaseStamina + (progression.StaminaScrolls * staminaPerRune);

      // Outside boost mode stamina is refilled to the new maximum.
      if (!blackMedallion.IsBoostMode)
      {
         currentStamina = maxStamina;
      }      
   }
   #endregion

   #region action callbacks (callable from animator)

   /// <summary>
   /// Starts a normal attack only when the stamina for it is available; the stamina is actually
   /// taken later in OnAttackEnter.
   /// </summary>
   private void NormalAttack(vCollectableMelee meleeAttack)
   {
      if (meleeAttack == null || sheatingWeapons || meleeManager.useLantern)
         return;

      // In boost mode the cost is 0, so the check always passes.
      float staminaCost = GetAttackStaminaCost(false);

      if (currentStamina >= staminaCost)
      {
         animator.SetTrigger(AnimatorStatics.Attack);
         animator.SetInteger(AnimatorStatics.ATK_TYPE, 0);
         animator.SetInteger(AnimatorStatics.AttackSet, attackMoveSet);
         // Without a lock-on target, or when not strafing, the attack-turn window lets the stick
         // steer the swing; while locked on and strafing the window is cleared.
         if (lockOnTarget == null || !strafing)
         {
            inputBuffer.inAttackMove = attackMoveWindow;
         }
         else
         {
            inputBuffer.inAttackMove = 0;
         }

         // Mark action
         SetAction(PlayerAction.ACT_Attack);
      }
   }

   /// <summary>
   /// Same flow as NormalAttack, using the strong-attack stamina cost and attack type 1.
   /// </summary>
   private void HeavyAttack(vCollectableMelee meleeAttack)
   {
      if (meleeAttack == null || sheatingWeapons || meleeManager.useLantern)
         return;

      float staminaCost = GetAttackStaminaCost(true);

      if (currentStamina >= staminaCost)
      {
         animator.SetTrigger(AnimatorStatics.Attack);
         animator.SetInteger(AnimatorStatics.ATK_TYPE, 1);
         animator.SetInteger(AnimatorStatics.AttackSet, attackMoveSet);
         if (lockOnTarget == null || !strafing)
         {
            inputBuffer.inAttackMove = attackMoveWindow;
         }
         else
         {
            inputBuffer.inAttackMove = 0;
         }

         // Mark action            
         SetAction(PlayerAction.ACT_HeavyAttack);
      }
   }

   /// <summary>
   /// Only sets the animator's Sheath bool; the weapons actually move in the UnsteathWeapon
   /// animation event.
   /// </summary>
   public void UnsheathWeapon()
   {
      if ((actions || isDead))
         return;      

      animator.SetBool(AnimatorStatics.Sheath, false);
   }

   /// <summary>
   /// Lock-on is cleared before sheathing, so no target stays selected with weapons away.
   /// </summary>
   public void SheathWeapon()
   {
      if (actions || isDead)
         return;

      ResetLockOn();
      animator.SetBool(AnimatorStatics.Sheath, true);
   }

   /// <summary>
   /// Immediately puts drawn weapons away and turns the lantern off, then syncs the animator's
   /// weapon mode; a positive WeaponMode is treated as drawn and a negative one as sheathed.
   /// </summary>
   public void PutWeaponsBack()
   {
      if (meleeManager.WeaponMode() > 0)
      {
         meleeManager.SheathWeapons();
      }

      meleeManager.TurnOffLantern();

      // Both the pending-sheath flag and lantern use are cleared, so later input handlers aren't
      // blocked.
      sheatingWeapons = false;
      meleeManager.useLantern = false;

      animator.SetInteger(AnimatorStatics.WeaponMode, meleeManager.WeaponMode());
      animator.SetBool(AnimatorStatics.LanternOn, false);
      EventDispatcher.Notify(GameEvent.ChangedWeapon);
   }

   /// <summary>
   /// Immediately draws sheathed weapons and pushes the melee manager's move and attack set ids to
   /// the animator so the next attack uses them.
   /// </summary>
   public void PutWeaponsHands()
   {
      if (meleeManager.WeaponMode() < 0)
      {
         meleeManager.UnsheathWeapons();
      }

      animator.SetInteger(AnimatorStatics.WeaponMode, meleeManager.WeaponMode());
      animator.SetInteger(AnimatorStatics.AttackSet, attackMoveSet);
      animator.SetFloat(AnimatorStatics.MoveSET_ID, meleeManager.MoveSet_ID);
      animator.SetInteger(AnimatorStatics.ATK_ID, meleeManager.AttackSet_ID);
      sheatingWeapons = false;

      EventDispatcher.Notify(GameEvent.ChangedWeapon);
   }

   /// <summary>
   /// Requests the lantern; the light itself is switched in OnTakeTorch when the animation reaches
   /// it.
   /// </summary>
   public void BringTorch()
   {
      if (actions || isDead || isCarrying)
         return;

      // Mark action      
      SetAction(PlayerAction.ACT_Lamp);

      meleeManager.useLantern = true;
      animator.SetBool(AnimatorStatics.LanternOn, true);


      // If any weapon is on then sheat it.
      // In hand by hand mode you can't take the lamp
      if (!handByHand && meleeManager.WeaponMode() > 0)
      {
         // SheathWeapon also clears lock-on, so the else branch only needs to clear lock-on when
         // no weapon is being sheathed.
         SheathWeapon();
      }
      else
      {
         ResetLockOn();
      }
   }

   /// <summary>
   /// Puts the lantern away through the animator and, outside hand-by-hand mode, draws the weapons
   /// that were sheathed for it.
   /// </summary>
   public void SheathTorch()
   {
      if (actions || isDead)
         return;


      meleeManager.useLantern = false;

      // In hand by hand mode you can't draw weapons
      if (!handByHand && meleeManager.WeaponMode() < 0)
      {
         // UnsheathWeapon refuses while `actions` or death is set, so the weapons can stay
         // sheathed in those cases.
         UnsheathWeapon();
      }

      animator.SetBool(AnimatorStatics.LanternOn, false);
   }

   /// <summary>
   /// Animation event: lights the lantern only if it is still wanted and the player is not
   /// carrying; in every other case it is switched off.
   /// </summary>
   void OnTakeTorch()
   {
      if (!isCarrying && meleeManager.useLantern)
      {
         meleeManager.TurnOnLantern();
      }
      else
      {
         meleeManager.TurnOffLantern();
      }

      EventDispatcher.Notify(GameEvent.ChangedWeapon);
   }

   ///<summary>
   ///When Teseo kill someone all the attacks applies
   ///an extra damage with the life of the enemy.
   ///Only availabled when Medallion is not in Boost mode.
   ///</summary>
   public void AbsorbeEnemyLife(float enemyLife)
   {
      // A dead player absorbs nothing.
      if (IsDead())
         return;

      if (!blackMedallion.IsBoostMode)
      {
         blackMedallion.Absorbe(enemyLife);
      }
   }

   /// <summary>
   /// Chooses which path to show by companion state, checked in this order: dead, then lifeless,
   /// then in jail; any other state shows no path.
   /// </summary>
   private void ShowAriannaPath()
   {
      if (companion.isDead)
      {
         AriannaFinder.ShowPath(cachedTransform.position, companion.cachedTransform.position, 10f);
      }
      else if (companion.lifeless)
      {
         AriannaFinder.ShowPathToSunray(cachedTransform);
      }
      else if (companion.inJail)
      {
         if (companion.Jail != null)
         {
            // In jail the path leads to the jail's child named "jailOut".
            Transform jailOut = companion.Jail.Find("jailOut");
            AriannaFinder.ShowPath(cachedTransform.position, jailOut.position, 10f);
         }
         else
         {
            Debug.LogError("ARIANNA INJAIL BUT NO CURRENT JAIL ASSIGNED");
         }

      }
   }

   /// <summary>
   /// Shows the quick-switch hint for 3 seconds, only when a weapon is held in the inventory.
   /// </summary>
   public void OnLevelInitialized()
   {
      if (meleeManager.hasWeaponInInventory)
      {
         GameController.GetInstance<LevelManager>().ShowQuickSwitchHelp(3f);
      }
   }

   /// <summary>
   /// The hand can be offered only while movement isn't locked by a reload, knockdown or companion
   /// death.
   /// </summary>
   public bool IsReadyToBringHand() 
   {
      return !lockMovement;
   }

   #endregion

   #region override base methods from invector

   /// <summary>
   /// Brings the player back after death: state and flags are reset first, the animator is rebound
   /// to its defaults, helper systems are cleared, and only then is the transform placed and
   /// physics turned back on.
   /// </summary>
   public void OnRespawn(Vector3 position, Quaternion rotation)
   {
      // When we load a previous level skipping the no saved levels
      // the weapon are loaded from player progression. They can not be saved.
      GameController.instance.disableWeaponSave = false;

      // Revive comes before the resets so they act on a living character.
      Revive();
      // A kill floor marks the death it caused; the next life starts unmarked.
      killedByFloor = false;
      ResetActionsAndVars();
      ResetMovementLocks();
      EnableEnemyCollisions();
      ResetImmunity();
      inputBuffer.Reset();
      // Rebind resets the animator's parameters and states, which drops any death or reaction
      // values left from the previous life.
      animator.Rebind();

      blackMedallion.OnRespawn();
      meleeManager.hitProperties.abilitiesBonus.Reset();

      handsIK.ResetIK();
      lookAt.ResetLookAt();
      battleCircle.Reset();
      actionHbH.StopInteraction();
      actionCarry.InterruptCarry();

      meleeManager.OnRespawn();
      // Start weapons are cleared here; OnDead stores the weapons in hand as start weapons.
      meleeManager.SetStartWeapons(null, null);

      // Position and rotation are set after the carry and hand-by-hand interactions are stopped,
      // so neither moves the player afterwards.
      cachedTransform.position = position;
      cachedTransform.rotation = rotation;

      // Restores the collider and rigidbody to their normal movement setup: gravity on,
      // non-kinematic, rotation frozen.
      capsuleCollider.enabled = true;
      _rigidbody.useGravity = true;
      _rigidbody.isKinematic = false;
      _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

      bleeding.StopBleeding();

      // A respawn always starts outside the real world.
      inRealWorld = false;

      // Input is enabled last, after every reset, so no input is read mid-reset.
      playerInput.enabled = true;
   }

   /// <summary>
   /// The aura reacts only for a living player who still has weapons.
   /// </summary>
   public override void OnWeaponChanged()
   {
      if (IsAlive && meleeManager.hasWeapons)
      {
         auraBonus.OnWeaponChanged();
      }
   }

   /// <summary>
   /// Animator callback at the start of an attack: outside boost mode the attack's stamina cost is
   /// taken and the recovery delay is rounded up to a whole value.
   /// </summary>
   public override void OnAttackEnter(AttackParams attackParams)
   {
      if (!blackMedallion.IsBoostMode)
      {
         float stamina = 0f, recovery = 0f;
         AIUtilities.ComputeAttackStaminaAndRecoveryCost(meleeManager, attackParams.strongAttack, ref stamina, ref recovery);

         ReduceStamina(stamina, false, 0);

         // E.g. a recovery of 1.2 becomes a delay of 2.
         staminaRecoveryDelay = Mathf.Ceil(recovery);
      }

      StartAttack();      
   }

   /// <summary>
   /// Returns the stamina the next attack would cost, or 0 in boost mode; used as a gate before the
   /// attack trigger is set.
   /// </summary>
   public float GetAttackStaminaCost(bool strongAttack)
   {
      if (!blackMedallion.IsBoostMode)
      {
         float stamina = 0f, recovery = 0f;
         AIUtilities.ComputeAttackStaminaAndRecoveryCost(meleeManager, strongAttack, ref stamina, ref recovery);
         return stamina;
      }
      return 0;
   }
   #endregion

   public void Disarm()
   {
      // Apply disarm only when disarm is true in the animator
      // We have a problem with animations that uses the disarm
      // marker, but the disarm animator is false.
      if (animator.GetBool(AnimatorStatics.Disarm))
         disarm = true;

      // Reset lock on
      if (disarm && lockOnTarget != null)
      {
         ResetLockOn();
      }
   }

   /// <summary>
   /// Animation event that finishes a reload: it reloads the weapon and lifts the movement lock set
   /// by ReloadWeapon; it does nothing when no reload is pending.
   /// </summary>
   void WeaponReloaded()
   {
      if (reloading)
      {
         meleeManager.Reload();
         lockMovement = false;
         reloading = false;
      }
   }

   /// <summary>
   /// Animation event that sheathes the weapons only if the Sheath bool still asks for it and they
   /// are drawn; the pending-sheath flag is cleared either way.
   /// </summary>
   void SteathWeapon()
   {
      if (cinematic || isDead)
         return;

      // Checking the bool here means a sheath request cancelled before the event leaves the
      // weapons in hand.
      if (animator.GetBool(AnimatorStatics.Sheath) && meleeManager.WeaponMode() > 0)
      {
         meleeManager.SheathWeapons();
      }
      sheatingWeapons = false;
   }

   /// <summary>
   /// Animation event for drawing: it runs queued actions right after the weapons come out, so an
   /// attack pressed during the draw fires.
   /// </summary>
   void UnsteathWeapon()
   {
      if (cinematic || isDead || isCarrying)
         return;

      if (!animator.GetBool(AnimatorStatics.Sheath) && meleeManager.WeaponMode() < 0)
      {
         meleeManager.UnsheathWeapons();
         // The queue is cleared inside PerformQueueActions whether or not anything ran.
         PerformQueueActions();
      }
      sheatingWeapons = false;
   }

   /// <summary>
   /// Knocks the player down from an external force unless dead or already stunned, then interrupts
   /// carrying, hand-by-hand and any interaction.
   /// </summary>
   public void KnockdownForce(Vector3 forceDirection)
   {
      if (IsDead())
         return;

      if (stunned)
      {
         return;
      }

      // A force at 90 degrees or more from facing (dot of 0 or less) gives direction -1, and a
      // force with the facing gives 1.
      if (Vector3.Dot(forceDirection, cachedTransform.forward) <= 0)
      {
         KnockDown(knockdownTime, -1);         
      }
      else
      {
         KnockDown(knockdownTime, 1);
      }

      playerInput.Vibration(rumbleSettings.knockdown.strength, rumbleSettings.knockdown.time);
      actionHbH.StopInteraction();
      actionCarry.InterruptCarry();

      interactionSystem.StopInteraction();

      // A knockdown cancels a reload in progress and its movement lock.
      lockMovement = false;
      reloading = false;
   }

   /// <summary>
   /// Applies one hit: filters out hits that can't land, lets the block decide the damage, rolls
   /// critical and bleeding, removes health, then either plays a reaction or records the death, and
   /// finally resets interrupted actions and spawns hit particles.
   /// </summary>
   public void TakeDamage(Damage damage)
   {
      // The same attackID is ignored after its first landing hit, so one swing touching several
      // colliders only hurts once.
      if (isDead || immunity || usingLadder || damage.attackID == hitAttackID)
            return;

      // Rolls and dashes dodge unless the damage says to ignore them; the id isn't recorded for a
      // dodged hit, so the same attack can still land later.
      if (!damage.ignoreRollOrDash && (rolling || dashing))
         return;

      hitAttackID = damage.attackID;

      bool breakDefense;
      // BlockAttack may use up stamina and reports whether the guard broke.
      int damageValue = BlockAttack(damage, out breakDefense);

      // A fully blocked ordinary hit stops here; trap and spell hits with 0 damage still go on to
      // the reaction and reset steps.
      if (damageValue == 0 && !(damage.fromTrap || damage.fromSpell))
         return;

      if (damageValue > 0)
      {
         // Critical and bleeding are only rolled for damage that got through.
         damageValue = ComputeCriticalDamage(damage, damageValue);
      }

      ReduceHealth(damageValue);

      if (!IsDead())
      {
         ComputeReaction(damage, breakDefense);
      }
      else
      {
         // Death statistics count the cause: trap first, then spell, otherwise a normal death.
         GameStats.Inc(GameStats.StatType.Death, 1);
         if (damage.fromTrap)
         {
            GameStats.Inc(GameStats.StatType.TrapDeath, 1);
         }
         else if (damage.fromSpell)
         {
            GameStats.Inc(GameStats.StatType.SpellDeath, 1);
         }
         else
         {
            GameStats.Inc(GameStats.StatType.NormalDeath, 1);
         }
      }

      // Any hit that got this far resets the animator state and cancels carrying, hand-by-hand,
      // interactions, custom actions and a reload.
      animator.SetTrigger(AnimatorStatics.ResetState);
      actionHbH.StopInteraction();
      actionCarry.InterruptCarry();
      StopInteractions();
      customAction = 0;
      reloading = false;
      lockMovement = false;


      // The hit particle is placed at the player's horizontal position and the hit's height.
      Vector3 sameHeightAsPlayer = new Vector3(cachedTransform.position.x, damage.hitPosition.y, cachedTransform.position.z);
      Quaternion rotation = Quaternion.LookRotation(Vector3.back);

      if (damageValue > 0)
      {
         hitInfo.position = sameHeightAsPlayer;
         hitInfo.rotation = rotation;
         hitInfo.hitName = damage.attackName;

         // Traps spawn the death particle instead of the hit particle.
         if (!damage.fromTrap)
         {
            SendMessage("TriggerHitParticle", hitInfo, SendMessageOptions.DontRequireReceiver);
         }
         else
         {
            SendMessage("TriggerDeadParticle", hitInfo, SendMessageOptions.DontRequireReceiver);
         }
      }
   }

   /// <summary>
   /// Stops the current interaction and, if the player was on or leaving a ladder, makes the
   /// collider solid and turns gravity back on.
   /// </summary>
   void StopInteractions()
   {
      interactionSystem.StopInteraction();

      if (usingLadder || exitLadder != 0)
      {
         capsuleCollider.isTrigger = false;
         _rigidbody.useGravity = true;
      }    

   }

   /// <summary>
   /// Returns the damage that gets past the guard. Boost mode scales damage up first; with no
   /// stamina, no defense weapon or undefendable damage it is returned unchanged. A block needs the
   /// Defense input held and the hit inside the weapon's defense range, or for spells a
   /// spell-protecting weapon.
   /// </summary>
   protected int BlockAttack(Damage damage, out bool breakedDefense)
   {
      breakedDefense = false;

      vMeleeWeapon w = meleeManager.CurrentDefenseWeapon();

      int damageValue = damage.value;
      if (blackMedallion.IsBoostMode)
      {
         // E.g. a damageMalus of 50 turns 7 damage into 1.5 × 7 = 10.5, rounded up to 11.
         damageValue = Mathf.CeilToInt((1 + blackMedallion.damageMalus / 100f) * damageValue);
      }
      if (currentStamina <= 0 || w == null || damage.ignoreDefense)
         return damageValue;


      // Spells ignore the direction check and depend only on the weapon's spell protection.
      bool checkAttackDirection = !damage.ignoreDefense;
      if (damage.fromSpell)
      {
         checkAttackDirection = w.specialAbilities.protectSpell;
      }
      else if (checkAttackDirection)
      {
         checkAttackDirection = meleeManager.AttackInDefenseRange(w, damage.sender);
      }

      if (blocking && checkAttackDirection)
      {
         // The defense rate from the reaction table scales the stamina the blocked hit costs; the
         // result is rounded half away from zero.
         float defenseRate = reactionTable.ComputeDefenseRate(w, damage.attackStrength);

         float staminaBlock = (float)Math.Round(damage.staminaDamage * defenseRate, MidpointRounding.AwayFromZero);

         // In boost mode no stamina is taken, so a block that passes the checks always holds.
         if (!blackMedallion.IsBoostMode)
         {
            currentStamina -= staminaBlock;
         }

         // If stamina stays at 0 or above the hit is fully blocked; otherwise the guard breaks and
         // the damage is scaled by the stamina shortfall. E.g. 10 damage, 5 stamina, block cost 8:
         // stamina drops to -3, damage is -(10 × -3)/8 = 3.75, rounded up to 4.
         if (currentStamina >= 0)
         {
            // block attack                   
            damageValue = 0;
            if (!blackMedallion.IsBoostMode)
            {
               staminaRecoveryDelay = w.d_staminaRecoveryDelay;
            }

            // A recoil is sent back to the attacker only for melee hits from a known sender.
            int recoilID = reactionTable.ComputeAttackRecoil(w, damage.attackStrength);
            int blockReactionID = reactionTable.ComputeBlockReaction(w, damage.attackStrength);

            if (damage.sender != null && recoilID > 0 && !damage.ranged)
            {
               damage.sender.SendMessage("TriggerRecoil", recoilID, SendMessageOptions.DontRequireReceiver);
            }

            w.PlayDEFSound();
            Quaternion rotation = cachedTransform.rotation;

            w.InstantiateParticle(damage.hitPosition, rotation);

            TriggerBlock(blockReactionID);
            playerInput.Vibration(rumbleSettings.block.strength, rumbleSettings.block.time);
         }
         else
         {
            // break defense
            damageValue = Mathf.CeilToInt(-(damageValue * currentStamina) / staminaBlock);
            // After a break, stamina is set to 0 and the break-recovery delay applies.
            currentStamina = 0f;

            if (!blackMedallion.IsBoostMode)
            {
               staminaRecoveryDelay = w.d_staminaRecoveryDelayBreak;
            }
            

            // Tells ComputeReaction to play the guard-break reaction.
            breakedDefense = true;

            playerInput.Vibration(rumbleSettings.breakDefense.strength, rumbleSettings.breakDefense.time);
         }
      }

      return damageValue;
   }

   /// <summary>
   /// Rolls the attack's critical and bleeding abilities; damage without abilities passes through
   /// unchanged.
   /// </summary>
   public int ComputeCriticalDamage(Damage damage, int damageValue)
   {
      //  Trap attack does not have attackAbilities.
      // Critical hit and Bleeding are special abilities
      if (damage.attackAbilities != null)
      {
         if (damage.activateCritical && Damage.TriggerSpecial(damage.attackAbilities.criticalHit))
         {
            // E.g. 9 damage with a 1.5 multiplier is 13.5, rounded down to 13.
            damageValue = Mathf.FloorToInt(damageValue * damage.attackAbilities.criticalHitDamageMultiplier);
            playerInput.Vibration(rumbleSettings.critical.strength, rumbleSettings.critical.time);

            CameraShake cs = Camera.main.GetComponent<CameraShake>();

            if (cs != null)
            {
               cs.SetSettings(shakeOnCritical);
               cs.Shake();
            }

         }

         // Bleeding is rolled independently of the critical, so one hit can do both.
         if (Damage.TriggerSpecial(damage.attackAbilities.bleeding))
         {
            bleeding.duration = damage.attackAbilities.bleedingDuration;
            bleeding.bleedingRate = damage.attackAbilities.bleedingHpRate;
            bleeding.StartBleeding();
         }
      }

      return damageValue;
   }

   /// <summary>
   /// Sets the recoil animation, then plays one reaction, tried in this order: knockdown, stun,
   /// disarm, plain hit reaction.
   /// </summary>
   public void ComputeReaction(Damage damage, bool breakedDefense)
   {
      if (!breakedDefense)
      {
          animator.SetInteger(AnimatorStatics.Recoil_ID, reactionTable.ComputeReaction(damage.attackStrength));
      }
      else
      {
         // Recoil id 4 is always used after a broken guard.
         animator.SetInteger(AnimatorStatics.Recoil_ID, 4);
      }

      // Stun and knockdown can't start while already stunned, and disarm can't start while a
      // disarm is pending.
      if (!stunned && damage.activateKnockdown && Damage.TriggerSpecial(damage.attackAbilities.knockdown))
      {
         // Traps knock the player down along the hit's own direction; other hits always use -1.
         if (damage.fromTrap)
         {
            KnockDown(knockdownTime, damage.hitDirection);
         }
         else
         {
            KnockDown(knockdownTime, -1);
         }

         playerInput.Vibration(rumbleSettings.knockdown.strength, rumbleSettings.knockdown.time);
      }
      else if (!stunned && damage.activateStun && Damage.TriggerSpecial(damage.attackAbilities.stun))
      {
         Stun(stunTime);
         playerInput.Vibration(rumbleSettings.stun.strength, rumbleSettings.stun.time);
      }
      else if (!disarm && damage.activateDisam && Damage.TriggerSpecial(damage.attackAbilities.disarm))
      {
         BreakDefenseAndDisarm();
         playerInput.Vibration(rumbleSettings.breakDefense.strength, rumbleSettings.breakDefense.time);
         ResetQueuedAttack();
      }
      else
      {
         HitReaction();
         playerInput.Vibration(rumbleSettings.hit.strength, rumbleSettings.hit.time);
      }
   }

   /// <summary>
   /// Death handling: weapon saving is switched on, the weapons in hand are kept as the start
   /// weapons, the lantern is put away, triggers and lock-on are cleared, and the companion and
   /// aura are told before the base class finishes.
   /// </summary>
   public override void OnDead()
   {
      // Save weapon usually is disabled when we load a level, but
      // when teseo is death we have to save in progression again
      GameController.instance.disableWeaponSave = true;      

      ResetActionsAndVars();

      // These become the start weapons for the next life; OnRespawn clears them again after
      // reviving.
      meleeManager.SetStartWeapons(meleeManager.LeftHandWeapon, meleeManager.RightHandWeapon);
      meleeManager.OnPlayerDead();

      PlaySoundAnimation teseoSounds = GetComponent<PlaySoundAnimation>();
      if (teseoSounds)
      {
         teseoSounds.PlayDead();
      }

      meleeManager.useLantern = false;

      ResetActionsAndVars();
      ResetTriggers();
      ResetLockOn();
            
      // 1 is the DEAD_NORMAL value.
      animator.SetInteger(AnimatorStatics.Dead, 1);
      companion.SetScared();
      auraBonus.ResetAura();

      // The companion respawn bubble is hidden during the player's death.
      GameController.GetInstance<LevelManager>().deadSystem.SetAriannaRespawnAndShowBubble(false);

      // The base handling runs last, after this class has reset its own state.
      base.OnDead();
   }

   /// <summary>
   /// Reaction to the companion's death: the player isn't killed but locked in a kneel, immune,
   /// with customAction set so `actions` stays true.
   /// </summary>
   public void OnAriannaDead()
   {
      if (!isDead)
      {
         lockMovement = true;
         customAction = Teseo.CUSTOM_ACTION;
         SetImmunity();
         // The kneel variant depends on whether the companion was being carried.
         if (actionCarry.isCarryingCompanion)
         {
            animator.SetInteger(AnimatorStatics.Dead, Teseo.DEAD_KNEEL_WHILE_CARRY);
         }
         else
         {
            animator.SetInteger(AnimatorStatics.Dead, Teseo.DEAD_KNEE);
         }
         
         PlaySoundAnimation teseoSounds = GetComponent<PlaySoundAnimation>();
         if (teseoSounds)
         {
            teseoSounds.PlayDead();
         }

      }
   }

   /// <summary>
   /// Clears leftover hit, recoil and attack triggers and the sheath and knockdown parameters so
   /// they don't fire after a reset.
   /// </summary>
   public void ResetTriggers()
   {
      animator.ResetTrigger(AnimatorStatics.HitReaction);
      animator.ResetTrigger(AnimatorStatics.HitRecoil);
      animator.ResetTrigger(AnimatorStatics.Attack);
      animator.SetBool(AnimatorStatics.Sheath, false);
      animator.SetInteger(AnimatorStatics.Knockdown, 0);
   }

   /// <summary>
   /// The aiming helper is used as an ILockOnHelper; then the local target and strafing are cleared
   /// as well.
   /// </summary>
   public void ResetLockOn()
   {
      ILockOnHelper lockOn = meleeManager.aimingHelper as ILockOnHelper;
      lockOn.ResetLockOn();
      lockOnTarget = null;
      strafing = false;
      
   }

   /// <summary>
   /// Raised by the base class once the death animation ends; only announces the player's death.
   /// </summary>
   public override void OnFinishedDeadAnimation()
   {
      EventDispatcher.Notify(GameEvent.PlayerDeath);
   }

   #region IK methods
   /// <summary>
   /// Chooses the hand IK fade each IK pass, checked in this order: hit, stun or interaction fades
   /// out; hand-by-hand fades in quickly; otherwise a two-handed weapon holds the left hand on its
   /// grip and other weapons fade out.
   /// </summary>
   void UpdateHandIKWeights()
   {
      bool noHand = hitRecoil || hitReaction || stunned || interactionSystem.inInteraction;
      
      if (noHand)
      {
         handsIK.FadeOutIK(Time.deltaTime);
      }
      else if(handByHand)
      {
         // Fades run at three times the frame delta, so they take a third of the time of the plain
         // fade-out.
         handsIK.FadeInIK(3f*Time.deltaTime);
      }
      else
      {      
         vCollectableMelee weapon = meleeManager.RightHandWeapon;

         if (weapon != null && weapon.meleeWeapon.useTwoHand)
         {
            // At speed 0.5 or above the high grip target is used, below it the low one.
            if (speed >= 0.5f)
            {
               handsIK.leftHandTarget = weapon.meleeWeapon.leftHandIK_Hi;
            }
            else
            {
               handsIK.leftHandTarget = weapon.meleeWeapon.leftHandIK_Low;
            }

            handsIK.leftHandWeight = 1f;
            handsIK.FadeInIK(3f*Time.deltaTime);
         }
         else
         {
            handsIK.leftHandTarget = null;
            handsIK.leftHandWeight = 0f;
            handsIK.FadeOutIK(3f*Time.deltaTime);
         }
      }
   }

   /// <summary>
   /// Unity IK callback: weights are chosen before the hand and look-at helpers apply their IK to
   /// the animator.
   /// </summary>
   void OnAnimatorIK()
   {
      UpdateHandIKWeights();
      interactionSystem.UpdateLookAt();
      handsIK.OnAnimatorIK(animator);
      lookAt.OnAnimatorIK(animator);
   }

   #endregion
   /// <summary>
   /// Forces hand-by-hand off, and the matching interaction is stopped from here.
   /// </summary>
   public void ResetHandByHand()
   {      
      handByHand = false;

      // If hand by hand is suddenly reset the reset o the variables should be in this method
      // not in stop interaction
      actionHbH.StopInteraction();
   }

   /// <summary>
   /// Toggles the Invector input component found in Start.
   /// </summary>
   public void DisableInput()
   {
      playerInput.enabled = false;
   }

   public void EnableInput()
   {
      playerInput.enabled = true;
   }

   /// <summary>
   /// Enters a cinematic. When not carrying, the animator is reset to full-body weight, target
   /// matching is interrupted, hand-by-hand and triggers are cleared and, if asked, the character
   /// cross-fades to locomotion; when carrying, only the lock and immunity steps below run.
   /// </summary>
   public override void StartCinematic(bool resetToIdle)
   {
      if (isDead)
         return;

      bool nowCarrying = isCarrying;

      if (!nowCarrying)
      {
         animator.SetTrigger(AnimatorStatics.ResetState);         
         animator.SetLayerWeight(fullbodyLayer, 1f);
         if (animator.isMatchingTarget)
         {
            animator.InterruptMatchTarget();
         }
         
         actionHbH.StopInteraction();

         ResetActionsAndVars();
         ResetTriggers();

         if (resetToIdle)
         {
            animator.CrossFadeInFixedTime(AnimatorStatics.Locomotion, 0.25f);
         }
      }

      stopMove = true;
      cinematic = true;
      // The flags are rebuilt at once so `actions` and `canMove` reflect the cinematic before the
      // next FixedUpdate.
      UpdateActionsFlags();
      SetImmunity();
   }

   /// <summary>
   /// Leaves a cinematic and also turns input back on, in case it was disabled for the cinematic.
   /// </summary>
   public override void EndCinematic()
   {
      stopMove = false;
      cinematic = false;
      playerInput.enabled = true;
      ResetImmunity();
   }

   /// <summary>
   /// Save point reset: the player is revived and refilled to the capped maximum health, bleeding
   /// and medallion are reset, lock-on is cleared, lantern oil is refilled and capes are reloaded.
   /// </summary>
   public override void ResetOnSave()
   {      
      Revive();
      UpdateMaxHp();

      bleeding.StopBleeding();
      blackMedallion.ResetOnSave();

      ResetLockOn();

      // When we save the game lantern oil is recovered
      // and lantern at full.
      Lantern lantern = meleeManager.lantern;

      if (lantern != null)
      {
         // A lantern in use is relit after the refill.
         lantern.oil = lantern.oilCapacity;
         
         if (meleeManager.useLantern)
         {
            lantern.TurnOn();
         }
      }

      if (capes != null)
      {
         capes.OnLoad();
      }
   }

   #region input and action buffering
   /// <summary>
   /// Advances the two frame-counted windows once per Update.
   /// </summary>
   void MoveBuffer()
   {
      if (inputBuffer.moveInputWindow > 0)
      {
         inputBuffer.moveInputWindow--;
         // When the move window runs out while the roll or dash flags from DashOrRollAction are
         // set, a held stick rolls and a centred stick dashes; e.g. with rollMoveWindow 3 the
         // choice is made on the third Update after the press.
         if (inputBuffer.moveInputWindow == 0 && (rolling || dashing))
         {
            // if there is no input when roll ends do dash, else, roll
            if (input != Vector2.zero)
            {
               TriggerRoll();
            }
            else
            {
               TriggerDash();
            }
         }
      }

      // The attack-turn window steers the character each frame while the attack plays, and is
      // dropped as soon as the attack ends.
      if (inputBuffer.inAttackMove > 0)
      {
         inputBuffer.inAttackMove--;
         if (inAttack)
         {
            RotateTowardDirection(input, false);
         }
         else
         {
            inputBuffer.inAttackMove = 0;
         }
      }
   }

   /// <summary>
   /// Starts the dash animation and, outside boost mode, takes its stamina and sets its recovery
   /// delay.
   /// </summary>
   void TriggerDash()
   {
      animator.CrossFadeInFixedTime(AnimatorStatics.Dash, dashFadeTime, 0);
      StartDashing();

      if (!blackMedallion.IsBoostMode)
      {
         ReduceStamina(dash.staminaCost, false, 0);
         staminaRecoveryDelay = dash.recoveryDelay;
      }
      
      GameStats.Inc(GameStats.StatType.Dash, 1);
   }

   /// <summary>
   /// Picks the roll animation from the angle between facing and the wanted direction.
   /// </summary>
   void TriggerRoll()
   {
      wantedRoll = GetFreeDirection(input);

      // Subtracting 90 centres the range on the character's sides: straight ahead gives -90,
      // straight right or left 0, straight back 90.
      float angle_coneVsCharacterForward = Vector3.Angle(cachedTransform.forward, wantedRoll) - 90f;
      
      float lateralCone = strafing ? roll.lateralConeStrafing : roll.lateralCone;

      // E.g. with a lateral cone of 30, a direction 70 degrees off facing gives -20 and rolls
      // sideways, while 40 degrees gives -50 and rolls forward.
      if (angle_coneVsCharacterForward > -lateralCone && angle_coneVsCharacterForward < lateralCone)
      {
         // The side is chosen by the sign of the dot product with the character's right axis.
         if (Vector3.Dot(cachedTransform.right, wantedRoll) > 0)
         {
            animator.SetInteger(AnimatorStatics.RollDirection, 1);
            animator.CrossFadeInFixedTime("RollRight", rollFadeTime, 0);
         }
         else
         {
            animator.SetInteger(AnimatorStatics.RollDirection, -1);
            animator.CrossFadeInFixedTime("RollLeft", rollFadeTime, 0);
         }
      }
      else
      {
         animator.SetInteger(AnimatorStatics.RollDirection, 0);
         animator.CrossFadeInFixedTime("RollForward", rollFadeTime, 0);
         // Forward rolls turn the character toward the stick first, so a roll pointing backwards
         // becomes a forward roll in the new direction.
         RotateTowardDirection(input, true);
      }

      StartRolling();

      // Mark queued actions
      SetAction(PlayerAction.ACT_Roll);

      // Boost mode makes rolls free.
      if (!blackMedallion.IsBoostMode)
      {
         ReduceStamina(roll.staminaCost, false, 0);
         staminaRecoveryDelay = roll.recoveryDelay;
      }
      
      GameStats.Inc(GameStats.StatType.Roll, 1);
   }

   /// <summary>
   /// Ties the buffer to the animator's InputWindow bool: while it is set presses are queued, and
   /// once it clears a non-empty buffer is run as soon as no action is busy.
   /// </summary>
   void EndActionInputWindow()
   {
      bool inWindow = animator.GetBool(AnimatorStatics.InputWindow);

      if (inWindow)
      {
         // If animation has started new action are accumulated
         // in the buffer
         BufferInputs();
      }
      else if (inputBuffer.pressInputWindow > 0 && !actions)
      {
         // pressInputWindow counts buffered frames, not presses, so any frame spent in the window
         // marks the buffer for a run.
         PerformQueueActions();
      }
   }

   /// <summary>
   /// Runs the queued move if the player is alive and movement isn't locked: 1 dash or roll, 3
   /// normal attack, 4 heavy attack; with a weapon needing reload any queued attack reloads
   /// instead.
   /// </summary>
   void PerformQueueActions()
   {
      if (!IsDead() && !(stopMove || lockMovement))
      {
         // A queued dash or roll is checked before the reload state, so it still runs when a
         // reload is due.
         if (inputBuffer.queuedMove == 1)
         {
            DashOrRollAction();
         }
         else if (!meleeManager.needReload)
         {
            if (inputBuffer.queuedMove == 3)
            {
               NormalAttack(meleeManager.RightHandWeapon);
            }
            else if (inputBuffer.queuedMove == 4)
            {
               HeavyAttack(meleeManager.RightHandWeapon);
            }
         }
         else if (inputBuffer.queuedMove != 0)
         {
            ReloadWeapon();
         }
      }

      // The queue is always cleared, so a move that couldn't run is dropped, not kept.
      inputBuffer.ClearQueue();
   }

   /// <summary>
   /// Drops a queued attack after a disarm but keeps a queued roll.
   /// </summary>
   void ResetQueuedAttack()
   {
      if (inputBuffer.queuedMove != 1)
      {
         inputBuffer.queuedMove = 0;
         inputBuffer.priority = 0;
      }
   }

   /// <summary>
   /// While the input window is open, queues roll and attack presses each frame; a stun empties the
   /// buffer instead.
   /// </summary>
   void BufferInputs()
   {
      if (!stunned)
      {
         // Counts frames spent in the window; checked by EndActionInputWindow.
         inputBuffer.pressInputWindow++;
         // Roll have higher priority
         if (playerInput.TriggerDown("Roll"))
         {
            QueueRoll();
         }

         // Attack and heavy attack have lower priority
         if (meleeManager.hasAttackWeapon)
         {
            // Attacks are only queued with an attack weapon; the attack checks run after the roll
            // check, so the last qualifying press of the frame wins.
            if (playerInput.TriggerDown("Attack"))
            {
               QueueAttack();
            }

            if (playerInput.TriggerDown("HeavyAttack"))
            {
               QueueHeavyAttack();
            }
         }
      }
      else
      {
         // A stun discards everything queued so far.
         inputBuffer.pressInputWindow = 0;
         inputBuffer.priority = 0;
         inputBuffer.queuedMove = 0;
      }
   }

   /// <summary>
   /// Attacks take priority 3 and replace anything of priority 3 or lower, including a queued roll
   /// or another attack.
   /// </summary>
   void QueueAttack()
   {
      if (inputBuffer.priority <= 3)
      {
         inputBuffer.queuedMove = 3;
         inputBuffer.priority = 3;
      }
   }

   void QueueHeavyAttack()
   {
      if (inputBuffer.priority <= 3)
      {
         inputBuffer.queuedMove = 4;
         inputBuffer.priority = 3;
      }
   }

   /// <summary>
   /// A roll takes priority 2 and can't replace a queued attack.
   /// </summary>
   void QueueRoll()
   {
      if (inputBuffer.priority <= 2)
      {
         inputBuffer.queuedMove = 1;
         inputBuffer.priority = 2;
      }
   }
   #endregion

   #region players inputs
   /// <summary>
   /// Reads this frame's player input in a fixed order: stick axes, sprint reset, interaction, then
   /// movement-related actions only when movement isn't locked, and companion input last.
   /// </summary>
   void InputHandle()
   {
      // The axes are read first because the sprint, roll and lock-on handlers use them.
      ControllerInput();

      // Any lock or stun ends sprinting and fast rotation.
      if (stunned || lockMovement || stopMove || cinematic)
      {
         sprintExtra = 0;
         sprinting = false;
         fastRotation = false;         
      }

      InteractInput();

      // No action can create conflict with the movements.
      // Roll or sprint
      if (!lockMovement)
      {
         // Weapon pickup and sprint run before the attack, defense and lock-on handlers in the
         // same frame.
         PickUpMeleeWeaponInput();
         DashRollSprint();

         AttackInput();
         BlackMedallionInput();
         DefenseInput();
         LockOnTargetInput();
         LanternInput();
         FastSwitchWeapons();
      }

      // Companion input runs even with movement locked; it has its own guards.
      AriannaInput();

   }
   /// <summary>
   /// Handles interaction prompts: stops a hold-to-use interaction on release, handles ladder
   /// exits, or starts the nearest interaction when free on the ground.
   /// </summary>
   void InteractInput()
   {
      Interactable current = interactionSystem.CurrentInteractable();

      if (current != null)
      {
         // Interactions marked continousPress stop as soon as their action button is released.
         if (current.continousPress && !playerInput.Pressed(current.action))
         {
            interactionSystem.StopInteraction();
         }
      }
      else if (usingLadder)
      {
         // On a ladder the nearest trigger must belong to a LadderAction to allow an exit.
         Interactable i = interactionSystem.GetClosestTrigger();

         if (i == null)
            return;

         var l = i.interactObject as LadderAction;

         if (l == null)
            return;
         
         // An exit at the bottom starts on the action press or on moving down faster than 0.05;
         // other exits start on the press or on moving up faster than 0.05.
         if (l.exitType == LadderAction.ExitType.FromBottom )
         {
            if (playerInput.TriggerDown(i.action) || speed < -0.05f)
            {
               // exitLadder is only set while it is 0, so an exit already running isn't started
               // again.
               if (exitLadder == 0)
               {
                  exitLadder = (int)l.exitType;
                  l.StartInteraction(this);
               }
            }
         }
         else
         {
            if (playerInput.TriggerDown(i.action) || speed > 0.05f)
            {
               if (exitLadder == 0)
               {
                  exitLadder = (int)l.exitType;
                  l.StartInteraction(this);
               }
            }
         }

      }
      else if (onGround && !(actions || isCarrying))
      {
         // New interactions need ground contact, no busy action and no carry.
         Interactable i = interactionSystem.GetClosestTrigger();

         if( i != null && playerInput.TriggerDown(i.action))
         {
            interactionSystem.StartInteraction(i);

            // Mark action
            SetAction(PlayerAction.ACT_Interact);
         }
      }
   }
   /// <summary>
   /// Starts boost mode when the player is free and the medallion allows it; the heal input is
   /// checked regardless of these conditions.
   /// </summary>
   void BlackMedallionInput()
   {
      // If player is performing any action or the boost mode is in passive mode
      // the player cant initiate boost mode
      if (!(actions || stopMove || isDead || isCarrying || sheatingWeapons) && playerInput.TriggerDown("BoostMode") && blackMedallion.CanActiveBoost)
      {
         blackMedallion.ActivateBoostMode();
      }

      // When you are in boost mode and you don't have enough life for the active mode,
      // you could heal yourself 
      if (playerInput.TriggerDown("Heal"))
      {         
         // Heal is tried on every press; the medallion decides whether it applies.
         blackMedallion.Heal();
      }
   }
   /// <summary>
   /// One Torch button toggles the lantern: bring it if it is away, put it away if it is in use.
   /// </summary>
   void LanternInput()
   {
      if (actions || stopMove || isDead || isCarrying)
         return;

      if (playerInput.TriggerDown("Torch") && meleeManager.hasLantern)
      {
         if (!meleeManager.useLantern)
         {
            BringTorch();
         }
         else
         {
            SheathTorch();
         }
      }
   }
   /// <summary>
   /// Handles attack presses on the ground when free, and only with an attack weapon drawn or
   /// sheathed.
   /// </summary>
   void AttackInput()
   {
      if (!onGround || stopMove || actions)
         return;      

      // Hand-by-hand mode blocks attacks entirely.
      if (handByHand ||
         (!meleeManager.hasAttackWeapon &&
         !meleeManager.hasWeaponSheathed))
         return;

      // With the lantern in use, an attack press puts it away and draws weapons at once; the same
      // press is then read again below.
      if (meleeManager.useLantern)
      {
         if (playerInput.TriggerDown("Attack"))
         {               
            SheathTorch();
            PutWeaponsHands();
         }
         else if (playerInput.TriggerDown("HeavyAttack"))
         {
            SheathTorch();
            PutWeaponsHands();
         }
      }

      // A weapon that needs reloading turns either attack press into a reload.
      if (!meleeManager.needReload)
      {
         if (playerInput.TriggerDown("Attack"))
         {
            NormalAttack(meleeManager.RightHandWeapon);
         }
         else if (playerInput.TriggerDown("HeavyAttack"))
         {
            HeavyAttack(meleeManager.RightHandWeapon);
         }
      }
      else if (playerInput.TriggerDown("Attack") || playerInput.TriggerDown("HeavyAttack"))
      {
         ReloadWeapon();
      }
   }

   /// <summary>
   /// Blocking is recomputed every frame: true only while Defense is held, the player is free on
   /// the ground and a defense weapon exists.
   /// </summary>
   void DefenseInput()
   {
	   // Holding Defense with the lantern in use puts it away.
	   if (meleeManager.useLantern && playerInput.Pressed("Defense") )
      {
         SheathTorch();
      }

      bool b = !(actions || stunned) && onGround;
      if (!b)
      {
         blocking = false;
      }
      else
      {
         var w = meleeManager.CurrentDefenseWeapon();
         b = w != null;
      }

      // A block is recorded as a player action each frame it is held.
      if (b && playerInput.Pressed("Defense"))
      {
         blocking = true;

         SetAction(PlayerAction.ACT_Defense);
      }
      else
      {
         blocking = false;
      }
   }

   /// <summary>
   /// On the PickObject press, tries to equip the weapon or torch the player stands over, and opens
   /// the inventory when nothing got equipped.
   /// </summary>
   void PickUpMeleeWeaponInput()
   {      
      if (actions || stopMove || isCarrying || sheatingWeapons)
         return;

      if (playerInput.TriggerDown("PickObject"))
      {
         bool trigger = true;

         // Hand-by-hand mode skips equipping, so the press goes on to the inventory.
         if (meleeManager.pickedWeapon != null && !handByHand)
         {
            
            // Objects tagged "Weapon" are auto-equipped and only cleared if equipping succeeded;
            // "Torch" objects always equip as the lantern.
            if (meleeManager.pickedWeapon.CompareTag("Weapon"))
            {
               if (meleeManager.AutoEquipWeapon(meleeManager.pickedWeapon))
               {
                  meleeManager.pickedWeapon = null;
               }  
            }            
            else if (meleeManager.pickedWeapon.CompareTag("Torch"))
            {
               meleeManager.EquipLantern(meleeManager.pickedWeapon);
               meleeManager.pickedWeapon = null;
            }

            // The inventory opens when a picked object is left over, including one with neither
            // tag.
            trigger = meleeManager.pickedWeapon != null;
         }

         // With no picked object `trigger` stays true, so a press with nothing nearby also opens
         // the inventory.
         if (trigger)
         {
            EventDispatcher.Notify(GameEvent.OpenInventory);
         }
      }

   }

   void FastSwitchWeapons()
   {
      if (actions || stopMove || isCarrying || sheatingWeapons)
         return;

      // Quick switching needs the lantern away, no sheathed attack weapon and a weapon in the
      // inventory.
      if (playerInput.TriggerDown("QuickSwitch") && 
          !meleeManager.useLantern && 
          !meleeManager.hasWeaponAttackSheated &&
           meleeManager.hasWeaponInInventory)
      {
         meleeManager.FastSwitchWeapons();
      }
   }

   /// <summary>
   /// Decides whether a dash, a roll or both are allowed and opens the move window; the actual move
   /// is picked later in MoveBuffer.
   /// </summary>
   void DashOrRollAction()
   {
      if (onGround &&  !(stopMove || lockMovement || actions || handByHand || stunned) && !isCarrying && 
      !interactionSystem.inInteraction)
      {
         // Check conditions
         bool roll = blackMedallion.IsBoostMode || (currentStamina > this.roll.staminaCost && Mathf.Abs(speed) >= this.roll.minSpeed);
         // A roll needs more stamina than its cost and at least the minimum speed; a dash needs
         // more than its cost and at most the maximum speed; boost mode allows both.
         bool dash = blackMedallion.IsBoostMode || (currentStamina > this.dash.staminaCost && Mathf.Abs(speed) <= this.dash.maxSpeed);

         // Both flags can be true at once; MoveBuffer then picks by stick input when the window
         // runs out.
         this.dashing = dash;
         this.rolling = roll;
         // The window opens only while `actions` is still clear, so the flags set just above don't
         // block it.
         if (!actions)
         {
            // Init positional buffering time for dashing.
            // Pressing the move button during this time will roll
            if (dash || roll)
            {
               inputBuffer.moveInputWindow = rollMoveWindow;
            }
         }

         // Marks the player busy right away so other handlers in the same frame don't start
         // anything.
         actions |= this.dashing || this.rolling;
      }
      
   }

   /// <summary>
   /// Stores this frame's stick axes in the inherited input vector.
   /// </summary>
   void ControllerInput()
   {
      input.x = playerInput.GetAxisHorizontal();
      input.y = playerInput.GetAxisVertical();
   }

   /// <summary>
   /// Handles lock-on toggling, cycling and target tracking; nothing changes while moving,
   /// airborne, interacting, carrying, rolling or dashing.
   /// </summary>
   void LockOnTargetInput()
   {
		// The aiming helper is used as a PlayerAimingHelper.
		PlayerAimingHelper lockOn = meleeManager.aimingHelper as PlayerAimingHelper;
		if (stopMove || !onGround || interactionSystem.inInteraction || isCarrying || rolling || dashing)
			return;
      
      if( meleeManager.hasRangeWeapon)
      {
         lockOn.SetLockRange(true);
      }
      else
      {
         lockOn.SetLockRange(true);
      }

      // A press while locked on always releases; locking on needs no hand-by-hand and puts the
      // lantern away first; sprinting ignores the press.
      if (!sprinting && playerInput.TriggerDown("LockOn"))
      {
         if (lockOn.isLockOn)
         {
            lockOn.ToggleLockOn();
         }
         else if (!handByHand)
         {
            if (meleeManager.useLantern)
            {
               SheathTorch();
            }

            lockOn.ToggleLockOn();

            SetAction(PlayerAction.ACT_Lock);
         }
      }

      // Sprinting cancels an active lock-on.
      if (lockOn.isLockOn && sprinting)
         lockOn.ResetLockOn();

	  // The target transform and radius follow the helper's current target each frame; a cycle
	  // input steps right with +1 or left with -1.
	  if (lockOn.isLockOn) 
	  {
		  if (playerInput.LockOnCycleRight()) 
		  {
			  lockOn.CycleTarget( 1 );
		  } 
		  else if( playerInput.LockOnCycleLeft())
		  {
			  lockOn.CycleTarget(-1 );
		  }

		  CapsuleCollider target = lockOn.GetCurrentTarget( );
		  if( target != null) 
		  {
			  lockOnTarget = target.transform;
			  lockOnTargetRadius = target.radius;
		  }
		  else
		  {
			  lockOnTarget = null;
		  }
	  } 
	  else 
	  {
		  lockOnTarget = null;
	  }

	  // Strafing mirrors the lock-on state.
	  strafing = lockOn.isLockOn;
   }

   /// <summary>
   /// Handles sprinting and the Roll press outside the input window; any blocking condition ends
   /// sprinting at once.
   /// </summary>
   void DashRollSprint()
   {
      if (!onGround || stopMove || lockMovement || actions || handByHand || stunned|| isCarrying || interactionSystem.inInteraction)
      {
         sprinting = false;
         sprintExtra = 0;
         return;
      }

      // Sprinting only from input not internal logic
      if (!sprinting)
      {
         // sprintExtra decays by 5 per second when not sprinting; e.g. from 0.5 it reaches 0 in
         // 0.1 seconds.
         if (sprintExtra > 0)
            sprintExtra = Mathf.Max(sprintExtra - Time.deltaTime * 5f, 0);

         // Sprint takes priority over Roll; Roll only asks for a dash or roll when sprinting
         // didn't start.
         if (playerInput.TriggerDown("Sprint", sprint.minTime))
         {
            sprinting = true;
         }
         else if (playerInput.TriggerDown("Roll"))
         {
            DashOrRollAction();
         }
      }
      else
      {
         // Sprinting continues while either Roll or Sprint is held.
         if (!(playerInput.Pressed("Roll") || playerInput.Pressed("Sprint")))
         {
            sprinting = false;
         }         

         // Sprinting keeps the stamina recovery delay reset each frame.
         if (!blackMedallion.IsBoostMode)
         {
            staminaRecoveryDelay = sprint.recoveryDelay;
         }

         // Stamina drains and the extra speed builds only while stamina is left, on the ground,
         // not strafing and above the sprint minimum speed.
         bool optinalCondition = (currentStamina > 0 && onGround && !strafing && speed > sprint.minSpeed);

         if (optinalCondition)
         {
            if( !blackMedallion.IsBoostMode)
            {
               ReduceStamina(sprint.staminaCost, true, Time.deltaTime);
            }
                     
            // Builds at 2 per second up to 0.5; e.g. from 0 it is full after 0.25 seconds.
            sprintExtra = Mathf.Min(sprintExtra + Time.deltaTime * 2f, 0.5f);
         }
         else
         {
            sprintExtra = Mathf.Max(sprintExtra - Time.deltaTime * 5f, 0);
         }
      }
   }

   /// <summary>
   /// Picks the companion handler by the companion's state: the carry handler when lifeless,
   /// otherwise the normal one.
   /// </summary>
   void AriannaInput()
   {
      if (cinematic || actions || isDead)
      {
         return;
      }

      if (!companion.lifeless)
      {
         if (!(actions || isDead))
         {
            InteractAriannaNormal();
         }
      }
      else
      {
         InteractAriannaLifeless();
      }
   }

   /// <summary>
   /// Handles the companion button: path search when the companion is dead or jailed, release from
   /// hand-by-hand, or hand-holding and follow orders otherwise.
   /// </summary>
   void InteractAriannaNormal()
   {
      // The path animation plays only with the radar enabled and the companion in the player's
      // location; otherwise a notice shows for 2 seconds.
      if (companion.isDead)
      {
         if (playerInput.TriggerDown("Arianna") && AriannaFinder.CanShowPathToArianna(companion.cachedTransform, cachedTransform))
         {
            var level = GameController.GetInstance<LevelManager>();
            if (level.IsAriannaRadarEnabled)
            {
               if (level.IsSamePlayerLocation(companion))
               {
                  animator.CrossFadeInFixedTime("ShowPath", 0.25f);
                  customAction = Teseo.CUSTOM_ACTION;
                  actions = true;
                  
                  SetAction(PlayerAction.ACT_SearchDead);
               }
               else
               {
                  level.ShowRadarDisabledJailFarAway(2f);
               }
            }
            else
            {
               level.ShowRadarDisabled(2f);
            }
         }
      }
      else if (companion.InJail)
      {
         // For a jailed companion the jail must be in the current region.
         if (playerInput.TriggerDown("Arianna") && AriannaFinder.CanShowPathToArianna(companion.cachedTransform, cachedTransform))
         {
            var level = GameController.GetInstance<LevelManager>();
            if (level.IsAriannaRadarEnabled)
            {
               if (level.IsJailInCurrentRegion())
               {
                  animator.CrossFadeInFixedTime("ShowPath", 0.25f);
                  customAction = Teseo.CUSTOM_ACTION;
                  actions = true;
                  
                  SetAction(PlayerAction.ACT_Search);
               }
               else
               {
                  level.ShowRadarDisabledJailFarAway(2f);
               }
            }
            else
            {
               level.ShowRadarDisabled(2f);
            }
         }
      }
      else if (handByHand)
      {
         // Hand-by-hand lasts only while the button is held.
         if (!playerInput.Pressed("Arianna"))
         {
            actionHbH.StopInteraction();
         }
      }
      else
      {
         // A release orders the companion to stay; a press held past the hand-by-hand minimum time
         // orders it to follow and, when close enough, starts holding hands.
         bool bringHand = playerInput.Pressed("Arianna");
         bool freeFollowAction = playerInput.TriggerUp("Arianna");
         bool bringHandAction = playerInput.TriggerDown("Arianna", actionHbH.minPressTime);

         if (bringHand && bringHandAction)
         {
            // Holding hands needs the companion's consent and a distance below its start distance.
            bool startBringHand = companion.CanBringPlayerHand() && Vector3.Distance(cachedTransform.position, companion.cachedTransform.position) < companion.handByHandStartDistance;

            if (startBringHand)
            {               
               actionHbH.BeginInteraction();
            }
         }

         // Follow orders are only given when hand-by-hand isn't active.
         if (!handByHand)
         {
            if (freeFollowAction)
            {               
               companion.FollowStay();
            }

            if (bringHandAction)
            {               
               companion.ForceFollow();
            }
         }
      }
   }

   /// <summary>
   /// With a lifeless companion, a press picks it up within reach or shows the path to a sunray;
   /// releasing the button drops it.
   /// </summary>
   void InteractAriannaLifeless()
   {
      if (!actionCarry.carrying)
      {
         if (!actions && playerInput.TriggerDown("Arianna"))
         {
            // Only the horizontal distance to the companion's collider centre counts.
            Vector3 toCheck = cachedTransform.position - companion.capsuleCollider.bounds.center;
            toCheck.y = 0f;
                        
            if (toCheck.magnitude < maxCarryDistance)
            {
               actionCarry.CarryCompanion();
            }
            else if (!companion.rechargingLife)
            {
               // The sunray path isn't offered while the companion is recharging.
               if (AriannaFinder.CanShowPathToSunray(cachedTransform))
               {
                  var level = GameController.GetInstance<LevelManager>();
                  if (level.IsAriannaRadarEnabled)
                  {
                     animator.CrossFadeInFixedTime("ShowPath", 0.25f);
                     customAction = Teseo.CUSTOM_ACTION;
                     actions = true;
                     
                     SetAction(PlayerAction.ACT_SearchSun);
                  }
                  else
                  {
                     level.ShowRadardDisabledSunrayFarAway(2f);
                  }
               }
            }
         }
      }
      else if (actionCarry.carrying)
      {
         // Carrying lasts only while the button is held.
         if (!playerInput.Pressed("Arianna"))
         {
            actionCarry.DropCompanion();
         }
      }
   }
   #endregion

   /// <summary>
   /// Clears movement state and the input buffer after a sector load, so no sprint, stun, roll or
   /// queued move is left over.
   /// </summary>
   public void OnSectorLoaded()
   {
      sprintExtra = 0;
      sprinting = false;
      fastRotation = false;   
      stunned = false;
      lockMovement = false;
      rolling = false;
      dashing = false;
      inRealWorld = false;
      inputBuffer.Reset();
   }

   /// <summary>
   /// Entering the real world hands the companion its own state when free, stops the spawner around
   /// the player and sheathes the weapons.
   /// </summary>
   public void EnterRealLifeWorld()
   {
      if (!companion.inJail && !companion.isDead && !companion.IsKidnapping)
         companion.PlayerInRealWorld();

      // The spawner is reached through its static instance.
      DementorSpawnerAroundObject.instance.enableSpawn = false;

      SheathWeapon();
      inRealWorld = true;
   }

   /// <summary>
   /// Reverses EnterRealLifeWorld: clears the companion's input-disable flag when it is free, draws
   /// weapons and turns the spawner back on.
   /// </summary>
   public void ExitRealLifeWorld()
   {
      if (!companion.inJail && !companion.isDead && !companion.IsKidnapping)
         companion.ResetFlag(Arianna.DisableFlag.DisableInput);

      UnsheathWeapon();
      DementorSpawnerAroundObject.instance.enableSpawn = true;
      inRealWorld = false;
   }

   /// <summary>
   /// Called when the player exit a dungeon well and we don't do any call to
   /// enter new level. For us this is an oportunity to show hints or common stuff.
   /// </summary>
   public void ExitDungeon()
   {
      // The hint only matters while carrying a lifeless companion.
      if (companion.lifeless && isCarrying)
      {
         var level = GameController.GetInstance<LevelManager>();
         // The sunray hint shows only when carrying has been recorded but a sunray search hasn't.
         if (!level.GetGlobalVariable("ACT_SearchSun").BoolValue && level.GetGlobalVariable("ACT_Carry").BoolValue)
            level.ShowFindSunray();
      }
   }
}
