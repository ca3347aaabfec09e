/*
 * Holds the Animator parameter and state names as integer hashes, built once with
 * Animator.StringToHash, so callers pass ints to SetBool, SetInteger and SetFloat instead of
 * typing strings. Each hash only works if its string matches the name in the Animator Controller
 * exactly. A different spelling hashes to an id that no parameter has. The class also holds plain
 * int codes for hit levels, layer names kept as strings, and helpers that switch the weapon trail
 * effect on both of a character's hands.
 */
using UnityEngine;
/// <summary>
/// Animator param for avoid mistakes in writing strings
/// </summary>
public static class AnimatorStatics
{
    /// <summary>
    /// Expects an iMeleeManager on the animator's GameObject. It switches the trail on for both
    /// hand weapons, and either hand may be empty.
    /// </summary>
    public static void ActivateTrail(Animator animator)
    {
        iMeleeManager cMeleeManager = animator.GetComponent<iMeleeManager>();
        EnableTrail(cMeleeManager.LeftHandWeapon, true);
        EnableTrail(cMeleeManager.RightHandWeapon, true);
    }

    /// <summary>
    /// Mirror of ActivateTrail. ResetAttackBehavior calls it whenever an attack-reset state is
    /// entered.
    /// </summary>
    public static void DisableTrail(Animator animator)
    {
        iMeleeManager cMeleeManager = animator.GetComponent<iMeleeManager>();
        EnableTrail(cMeleeManager.LeftHandWeapon, false);
        EnableTrail(cMeleeManager.RightHandWeapon, false);
    }

    /// <summary>
    /// Searches the weapon and its children for WeaponEffects. A null weapon or a weapon without
    /// effects is silently skipped.
    /// </summary>
    public static void EnableTrail(vCollectableMelee melee, bool enable)
    {
        if (melee != null)
        {
            WeaponEffects w = melee.GetComponentInChildren<WeaponEffects>();
            if (w != null)
            {
                if (enable)
                    w.EnableTrail();
                else
                    w.DisableTrail();
            }
        }
    }

    //Base Locomotion
    public static readonly int Dead = Animator.StringToHash("Dead");
    /// <summary>
    /// All these fields are readonly statics, hashed once in the class's static initializer, so
    /// every behaviour shares the same ids.
    /// </summary>
    public static readonly int Roll = Animator.StringToHash("Roll");
    public static readonly int Dash = Animator.StringToHash("Dash");
    public static readonly int Fall = Animator.StringToHash("Fall");
    public static readonly int Land = Animator.StringToHash("Land");
    /// <summary>
    /// Cleared to false by WaitAIBehaviour when its state is entered.
    /// </summary>
    public static readonly int isWait = Animator.StringToHash("isWait");
    /// <summary>
    /// The field names detectPlayer and GroundDist differ from their strings, DetectPlayer and
    /// GroundDistance. The hash follows the string.
    /// </summary>
    public static readonly int detectPlayer = Animator.StringToHash("DetectPlayer");
    public static readonly int OnGround = Animator.StringToHash("OnGround");
    public static readonly int GroundDist = Animator.StringToHash("GroundDistance");
    public static readonly int Direction = Animator.StringToHash("Direction");
    public static readonly int InputVertical = Animator.StringToHash("InputVertical");
    public static readonly int InputHorizontal = Animator.StringToHash("InputHorizontal");
    public static readonly int Strafing = Animator.StringToHash("Strafing");
    public static readonly int Speed = Animator.StringToHash("Speed");
    public static readonly int ForwardVelocity = Animator.StringToHash("ForwardVelocity");
    public static readonly int VerticalVelocity = Animator.StringToHash("VerticalVelocity");
    public static readonly int WaitState = Animator.StringToHash("WaitState");
    public static readonly int SitBonFire = Animator.StringToHash("SitBonFire");
    public static readonly int Counter = Animator.StringToHash("Counter");
    public static readonly int CanSeeTarget = Animator.StringToHash("CanSeeTarget");

    //MeleeCombat
    public static readonly int MoveSET_ID = Animator.StringToHash("MoveSet_ID");
    /// <summary>
    /// The hashed name here is WeaponsMode, plural, not the field name.
    /// </summary>
    public static readonly int WeaponMode = Animator.StringToHash("WeaponsMode");
    public static readonly int Attack = Animator.StringToHash("Attack");
    public static readonly int ATK_ID = Animator.StringToHash("ATK_ID");
    public static readonly int ATK_TYPE = Animator.StringToHash("ATK_TYPE");
    public static readonly int AttackSet = Animator.StringToHash("AttackSet");
    public static readonly int DEF_ID = Animator.StringToHash("DEF_ID");
    public static readonly int Blocking = Animator.StringToHash("Blocking");
    public static readonly int Disarm = Animator.StringToHash("Disarm");
    public static readonly int InputWindow = Animator.StringToHash("InputWindow");
    public static readonly int ResetState = Animator.StringToHash("ResetState");
    public static readonly int Sheath = Animator.StringToHash("Sheath");
    public static readonly int Sheathing = Animator.StringToHash("Sheathing");
    /// <summary>
    /// Hashes SheathID. WeaponSteathBehaviour writes it as a float, choosing between the current
    /// and the unsheathing move set.
    /// </summary>
    public static readonly int Sheath_ID = Animator.StringToHash("SheathID");

    public static readonly int LanternOn = Animator.StringToHash("LanternOn");

    public static readonly int RollDirection = Animator.StringToHash("RollDirection");

    //RangedCombat
    public static readonly int Reload = Animator.StringToHash("Reload");
    public static readonly int Recoil_ID = Animator.StringToHash("Recoil_ID");

    //HitReaction
    public const int HitReaction_Low = 1;
    /// <summary>
    /// These are plain values 1 to 3, not hashes. HitReaction below is the parameter key they would
    /// be written under.
    /// </summary>
    public const int HitReaction_Mid = 2;
    public const int HitReaction_Hi = 3;
    public static readonly int HitReaction = Animator.StringToHash("HitReaction");

    //HitRecoil
    public const int HitRecoil_Low = 1;
    /// <summary>
    /// Recoil level codes 1 to 4, with Break as the strongest. HitRecoil is the matching parameter
    /// key.
    /// </summary>
    public const int HitRecoil_Mid = 2;
    public const int HitRecoil_Hi = 3;
    public const int HitRecoil_Break = 4;
    public static readonly int HitRecoil = Animator.StringToHash("HitRecoil");

    //Knockdown
    public static readonly int Knockdown = Animator.StringToHash("Knockdown");

    /// <summary>
    /// Plain codes 0 and 1 that sit alongside the RecoilType parameter key below.
    /// </summary>
    public const int Reaction_Block = 0;
    public const int Reaction_Recoil = 1;
    public static readonly int RecoilType = Animator.StringToHash("RecoilType");
    public static readonly int KnockdownDir = Animator.StringToHash("KnockdownDir");
    /// <summary>
    /// Stunned is set true by the Stunned behaviour and cleared by it and by ResetStunBehavior.
    /// ResetStunBehavior also writes Knockdown and Down as integers, Down only for the player.
    /// StunTime is read as a float to decide when a stun ends.
    /// </summary>
    public static readonly int Stunned = Animator.StringToHash("Stunned");
    public static readonly int Down = Animator.StringToHash("Down");
    public static readonly int StunTime = Animator.StringToHash("StunTime");

    //bools
    public static readonly int Fatigue = Animator.StringToHash("Fatigue");

    public static readonly int MeleeAttack = Animator.StringToHash("MeleeAttack");
    public static readonly int HeavyAttack = Animator.StringToHash("HeavyAttack");
    public static readonly int BlockAttack = Animator.StringToHash("BlockAttack");

    public static readonly int Wait = Animator.StringToHash("Wait");
    public static readonly int Action_ID = Animator.StringToHash("Action_ID");

    public static readonly int Fear = Animator.StringToHash("Fear");
    public static readonly int ManaTrigger = Animator.StringToHash("ManaTrigger");

    //NPC
    public static readonly int IdleRandom = Animator.StringToHash("IdleRandom");
    public static readonly int IdleRandomTrigger = Animator.StringToHash("IdleRandomTrigger");
    public static readonly int Crouch = Animator.StringToHash("Crouch");

    //Player
    public static readonly int Stamina = Animator.StringToHash("Stamina");
    public static readonly int Breathless = Animator.StringToHash("Breathless");

    // Arianna states
    public static readonly int Locomotion = Animator.StringToHash("Locomotion");
    public static readonly int Prisoned = Animator.StringToHash("Prisoned");
    public static readonly int ClimbUp = Animator.StringToHash("ClimbUp");
    public static readonly int Ladder = Animator.StringToHash("Ladder");
    public static readonly int ClimbRope = Animator.StringToHash("ClimbRope");

    // Arianna Locomotion states
    public static readonly int EnterLadderBottom = Animator.StringToHash("EnterLadderBottom");
    public static readonly int EnterLadderTop = Animator.StringToHash("EnterLadderTop");
    public static readonly int ExitLadderBottom = Animator.StringToHash("ExitLadderBottom");
    public static readonly int ExitLadderTop = Animator.StringToHash("ExitLadderTop");
    public static readonly int SitDownLoop = Animator.StringToHash("SitDownLoop");
    public static readonly int Kidnapped = Animator.StringToHash("Kidnapped");
    public static readonly int StartKidnapping = Animator.StringToHash("StartKidnapping");
    /// <summary>
    /// The hashed name LifelessKidnapping reverses the field name's word order.
    /// </summary>
    public static readonly int StartKidnappingLifeless = Animator.StringToHash("LifelessKidnapping");
    public static readonly int KidnapFailed = Animator.StringToHash("KidnapFailed");
  
    // Teseo states
    public static readonly int ActionState = Animator.StringToHash("ActionState");
    public static readonly int Grabbing = Animator.StringToHash("Grabbing");
    public static readonly int Carrying = Animator.StringToHash("Carrying");
    public static readonly int Dropping = Animator.StringToHash("Dropping");
    public static readonly int Carried = Animator.StringToHash("Carried");
    public static readonly int Grounded = Animator.StringToHash("Grounded");
    public static readonly int Lifeless = Animator.StringToHash("Lifeless");
    public static readonly int Recovery = Animator.StringToHash("Recovery");
    public static readonly int Health = Animator.StringToHash("Health");
    public static readonly int Carry = Animator.StringToHash("Carry");
    public static readonly int Kidnapping = Animator.StringToHash("Kidnapping");
    public static readonly int ReadyToMove = Animator.StringToHash("ReadyToMove");

    /// <summary>
    /// Kept as strings rather than hashes, which suits Animator APIs that take a layer name, such
    /// as GetLayerIndex.
    /// </summary>
    public const string BaseLayer = "Base Layer";
    public const string FullBodyLayer = "FullBody";
    public const string UpperBodyLayer = "UpperBody";
}
