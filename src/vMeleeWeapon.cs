using UnityEngine;

public class vMeleeWeapon : MonoBehaviour
{
    #region Weapon Settings

    /// <summary>
    /// The values are set explicitly and 3 is skipped. Unity stores enums by their number, so
    /// renumbering changes what existing assets hold.
    /// </summary>
    public enum WeaponClass
    {
        Shield = 0,
        Sword = 1,
        TwoHandSword = 2,
        Hammer = 4,
        Spear = 5,
        Range = 6
    }

    public enum MeleeType
    {
        Attack,
        Defense,
        All
    }

    public enum HandEquip
    {
        LeftHand,   // Shield
        RightHand,  // Rigth hand weapon type
        BothHand    // Two Hand weapon type
    }

    #endregion
    #region Attributes

    /// <summary>
    /// The tag is hashed once and passed to AudioManager as the tag for every sound.
    /// </summary>
    static readonly int WeaponTag = Animator.StringToHash("Weapon");

    #region Visible Attributes
    /// <summary>
    /// This field is hidden in the Inspector, and vMeleeManager reads it to decide whether the
    /// weapon needs both hand slots.
    /// </summary>
    [HideInInspector] public bool useTwoHand;

    [Header("Weapon Info")]
    public WeaponClass weaponClass;
    /// <summary>
    /// Weapon Name
    /// </summary>
    public string weaponName;
    /// <summary>
    /// Weapon Icon for UI
    /// </summary>
    public Sprite weaponIcon;
    /// <summary>
    /// Ability Icon for UI
    /// </summary>
    public Sprite abilityIcon;
    /// <summary>
    /// Change the Attack and Defense Motion Set
    /// </summary>
    public int MoveSet_ID;

    [Header("IK")]
    public Transform leftHandIK_Low;
    public Transform leftHandIK_Hi;

    /// <summary>
    /// Cached Transform
    /// </summary>
    [System.NonSerialized]
    public Transform cachedTransform;

    /// <summary>
    /// Define How much damage the weapon will give
    /// </summary>
    public float damage;

    public float staminaDamage;

    #region Trace
    public WeaponTrace trace;
    #endregion

    [Header("Hit Effects")]
    public WeaponReactionFx weaponFx;

    /// <summary>
    /// First person Weapon Controller
    /// </summary>
    public iMeleeManager meleeManager;
    #endregion

    #region Hidden Values

    private int _numShoots;

    protected bool active;
    #endregion

    #region Weapon Attributes

    [Header("Weapon Settings")]
    /// <summary>
    /// Select Which Attack Motion Set the weapon will use to attack
    /// </summary>
    public int AttackSet_ID = -1;

    /// <summary>
    /// Shoots quantity before reload a new Weapon
    /// </summary>
    public int maxShootBeforeReload = 5;

    /// <summary>
    /// How much stamina the attack will consume
    /// </summary>
    [Tooltip("How much stamina the attack will consume")]
    public float staminaCost = 30;

    /// <summary>
    /// Time for the stamina to recover
    /// </summary>
    [Tooltip("Time for the stamina to recover")]
    public float a_staminaRecoveryDelay = 1;

    /// <summary>
    /// Weapon attach strengh
    /// </summary>
    [Tooltip("Weapon attach strengh. Determine the recoil applied if blocked")]
    [Range(1 /* very weak*/, 5 /* very strong*/)]
    public int attackStrength = 1;

    /// <summary>
    /// Multiplier for strong attack
    /// </summary>
    [Tooltip("Multiplier for strong attack")]
    public float strongMultiplier = 3;

    #region Special Abilities
    /// <summary>
    /// Special abilities
    /// </summary>
    public SpecialAbilities specialAbilities = new SpecialAbilities();
    #endregion
    #endregion

    #region Defense Attributes

    /// <summary>
    /// The degrees the player can turn to the opponent to receive hit without getting damage
    /// </summary>
    [Header("Defense Attribute")]
    public float defenseRange = 90f;

    /// <summary>
    /// Time for the stamina to recover
    /// </summary>
    public float d_staminaRecoveryDelay = 1f;

    /// <summary>
    /// Time for the stamina to recover
    /// if you failed blocking attack...
    /// </summary>
    public float d_staminaRecoveryDelayBreak = 1f;

    /// <summary>
    /// Weapon defense strengh
    /// </summary>
    [Tooltip("Weapon defense strengh. Determine the recoil applied when blocking")]
    [Range(1 /* very weak*/, 5 /* very strong*/)]
    public int defenseStrength = 1;
    #endregion

    #region Properties
    public int numShoots
    {
        get
        {
            return _numShoots;
        }
    }

    public HitProperties hitProperties { get; set; }
    #endregion
    #endregion

    [HideInInspector]
    public MeleeType meleeType = MeleeType.All;

    void Awake()
    {
        // Shots start full at maxShootBeforeReload, which is 5 by default.
        ReloadShots();
        cachedTransform = base.transform;
        // The IK targets are looked up on the parent and replace any Inspector value, so the
        // parent needs "handIK" and "hintIK" children.
        leftHandIK_Low = cachedTransform.parent.Find("handIK");
        leftHandIK_Hi = cachedTransform.parent.Find("hintIK");

        if (AttackSet_ID == -1)
            AttackSet_ID = MoveSet_ID;
    }

    void Start()
    {
        // Start reads trace again from this GameObject and overwrites the serialized reference. It
        // is null when no WeaponTrace is attached, which Activate and Deactivate allow for.
        trace = GetComponent<WeaponTrace>();
    }

    public void ReloadShots()
    {
        _numShoots = maxShootBeforeReload;
    }

    public void ConsumeShot()
    {
        // The count stops at zero and never goes negative.
        if (_numShoots > 0)
        {
            this._numShoots -= 1;
        }
    }

    public void Activate()
    {
        if (trace != null)
        {
            trace.enabled = true;
            // The trace is configured with whatever meleeManager is set when the weapon activates.
            trace.Configure(meleeManager);
        }
    }

    public void Deactivate()
    {
        if (trace != null) trace.enabled = false;
    }

    public void PlayRecoilSound()
    {
        if (weaponFx.recoilSounds.Count > 0)
        {
            // The integer Random.Range excludes its maximum, so any index from 0 to Count - 1 can
            // be picked.
            AudioClip clip = weaponFx.recoilSounds[Random.Range(0, weaponFx.recoilSounds.Count)];
            AudioManager.PlaySound(clip, WeaponTag, cachedTransform.position);
        }
    }

    public void InstantiateParticle(Vector3 pos, Quaternion rot)
    {
        if (weaponFx.recoilParticles.Count > 0)
        {
            GameObject obj = weaponFx.recoilParticles[Random.Range(0, weaponFx.recoilParticles.Count)];
            if (obj != null)
                ObjectPoolSystem.InstantiateGameObject(obj, pos, rot);
        }
    }

    public void PlayDEFSound()
    {
        if (weaponFx.defSounds.Count > 0)
        {
            AudioClip clip = weaponFx.defSounds[Random.Range(0, weaponFx.defSounds.Count)];
            AudioManager.PlaySound(clip, WeaponTag, cachedTransform.position);
        }
    }
}
