/*
 * Controls a melee weapon object's rigidbody, colliders, effects and saved state as it moves
 * between lying on the ground, being held and being sheathed. Awake raises flags so the first
 * Update turns effects on. Update then waits for the rigidbody to sleep, freezes it and switches
 * itself off. PickItem and Sheath make the body kinematic, turn colliders and effects off and
 * disable the component. DropItem reverses this and re-enables Update, so the settle-and-freeze
 * step runs again. PickItem and DropItem also attach or clear the melee manager on the child
 * vMeleeWeapon and persist through saveObject.
 */
using UnityEngine;

public class vCollectableMelee : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Optional; Load and Save do nothing while it is null.
    /// </summary>
    public SaveWeapon saveObject;
    public bool destroyOnDrop = false;
    [LocalizedText]
    public string message;
    
    [System.NonSerialized]
    public Transform cachedTransform;
    #region For Change and ignore on build
    SphereCollider _sphere;
    BoxCollider _collider;
    Rigidbody _rigidbody;
    /// <summary>
    /// One-shot request, consumed by the next Update, which calls EnableEffects.
    /// </summary>
    bool activateEffect;
    /// <summary>
    /// Read together with the sphere collider's enabled state by isOnGround.
    /// </summary>
    bool onGround;
    #endregion For Change and ignore on build
    public string handler = "handler@weaponName";
    [SerializeField]
    vMeleeWeapon _meleeWeapon;
    public WeaponEffects weaponEffects;

    #endregion Variables

    protected virtual void Awake()
    {
        cachedTransform = transform;
        activateEffect = true;
        onGround = true;
    }

    void Start()
    {
        InitComponents();
    }

    public void Load()
    {
        if (saveObject != null)
            saveObject.Load();
    }

    public void Save()
    {
        if (saveObject != null)
            saveObject.Save();
    }

    /// <summary>
    /// Only fills references that are still null, so PickItem and DropItem can call it repeatedly
    /// without replacing assigned ones.
    /// </summary>
    void InitComponents()
    {
        if (_meleeWeapon == null)
        {
            _meleeWeapon = GetComponentInChildren<vMeleeWeapon>();
        }

        if (_sphere == null)
            _sphere = GetComponent<SphereCollider>();

        if (_rigidbody == null)
            _rigidbody = GetComponent<Rigidbody>();

        if (_collider == null)
            _collider = GetComponent<BoxCollider>();
        if (weaponEffects == null)
            weaponEffects = GetComponent<WeaponEffects>();

        if (cachedTransform == null)
            cachedTransform = transform;

        // Continuous detection keeps a falling weapon from passing through thin colliders between
        // physics steps.
        if (_rigidbody)
            _rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
    }

    /// <summary>
    /// Looks up the child weapon on first access; GetName and GetIcon read the field directly, so
    /// they use their fallbacks until it is filled.
    /// </summary>
    public vMeleeWeapon meleeWeapon
    {
        get
        {
            if (_meleeWeapon == null)
            {
                _meleeWeapon = GetComponentInChildren<vMeleeWeapon>();
            }
            return _meleeWeapon;
        }
    }

    public bool isOnGround
    {
        get
        {
            // True if either source says so. For example, after PickItem both the flag and the
            // sphere are off, so it returns false.
            return onGround || (_sphere != null && _sphere.enabled);
        }
    }

    #region Interface Methods

    public virtual string GetName()
    {
        if (_meleeWeapon != null)
            return _meleeWeapon.weaponName;

        return name;
    }

    public virtual Sprite GetIcon()
    {
        if (_meleeWeapon != null)
            return _meleeWeapon.weaponIcon;
        return null;
    }

    #endregion

    void Update()
    {
        if (activateEffect)
        {
            EnableEffects();
            activateEffect = false;
        }

        if (_rigidbody != null)
        {
            // Once the body has come to rest, it is frozen in place and Update stops running until
            // DropItem re-enables it.
            if (_rigidbody.IsSleeping())
            {
                _collider.enabled = false;
                _rigidbody.isKinematic = true;
                _rigidbody.useGravity = false;
                enabled = false;
                onGround = true;
            }
        }
        else
        {
            // Without a rigidbody there is no settling to wait for, so per-frame work ends
            // immediately.
            enabled = false;
        }      
    }

    #region Logic components

    public void PickItem(iMeleeManager meleeManager)
    {
        // Captured before the flag and sphere are cleared below. ReloadShots therefore runs only
        // when the weapon is taken from the ground.
        var onGround = isOnGround;
        enabled = false;
        activateEffect = false;
        this.onGround = false;
        if (meleeWeapon != null)
        {
            meleeWeapon.meleeManager = meleeManager;
            meleeWeapon.hitProperties = meleeManager.hitProperties;
            meleeWeapon.Deactivate();
        }

        InitComponents();
        if (_rigidbody != null)
        {
            _rigidbody.isKinematic = true;
            _rigidbody.useGravity = false;
        }

        if (_sphere != null)
            _sphere.enabled = false;
        if (_collider != null)
            _collider.enabled = false;

        if (meleeWeapon != null && onGround)
            meleeWeapon.ReloadShots();

        DisableEffects();
        Save();
    }

    public void DropItem()
    {
        enabled = true;
        onGround = true;
        if (meleeWeapon != null)
        {
            meleeWeapon.meleeManager = null;
            meleeWeapon.hitProperties = null;
            meleeWeapon.Deactivate();
        }
        InitComponents();
        if (_rigidbody != null)
        {
            _rigidbody.isKinematic = false;
            _rigidbody.useGravity = true;
        }
        if (_sphere != null)
            _sphere.enabled = true;
        if (_collider != null)
            _collider.enabled = true;
        // The component was re-enabled above, so the next Update switches the effects back on.
        activateEffect = true;
        Save();
    }

    /// <summary>
    /// Hides the weapon like PickItem, but keeps the melee manager, skips InitComponents and does
    /// not save.
    /// </summary>
    public void Sheath()
    {
        enabled = false;
        onGround = false;
        activateEffect = false;
        _sphere.enabled = false;
        _collider.enabled = false;
        _rigidbody.isKinematic = true;
        _rigidbody.useGravity = false;
        DisableEffects();
        if (meleeWeapon != null)
            meleeWeapon.Deactivate();
    }

    #endregion Logic components

    #region Weapon FX
    public void DisableEffects()
    {
        // Fetched on each call instead of using the weaponEffects field.
        var effects = GetComponent<WeaponEffects>();
        if (effects)
        {
            effects.DisableEffectFX();
            effects.DisableTrail();
            effects.DisableAura();
            effects.enabled = false;
        }
    }

    public void EnableEffects()
    {
        var effects = GetComponent<WeaponEffects>();
        if (effects)
        {
            effects.enabled = true;
            effects.EnableEffectFX();
            // Only the effect FX is switched on; the trail and aura stay off while the weapon lies
            // loose.
            effects.DisableTrail();
            effects.DisableAura();
        }
    }
    #endregion Weapon FX
}
