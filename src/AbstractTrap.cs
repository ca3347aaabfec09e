/*
 * Base for trap components. Awake builds one Damage record, marked as trap damage that ignores
 * defense and can knock down and stun, then calls a hook so subclasses can finish setup.
 * Subclasses fill the shared SpecialAbilities and call InflictDamage, which rewrites the per-hit
 * fields of that same record and passes it to the target.
 */
using UnityEngine;
using Invector;

public abstract class AbstractTrap : MonoBehaviour
{
    [Tooltip("The tags that can activate the trap. By default only the player can activate them")]
    public TagsCollection tagsCollection;
    public bool triggerOnce = false;
    public bool ignoreTriggerOnDashRoll;
    public Transform ariannaRespawn;

    public bool ignoreRollOrDash = true;

    protected Damage damage;
    protected SpecialAbilities specialAbilities;

    private void Awake()
    {
        specialAbilities = new SpecialAbilities();
        damage = new Damage();
        damage.ignoreDefense = true;
        damage.ignoreRollOrDash = ignoreRollOrDash;
        damage.sender = transform;
        damage.hitPosition = Vector3.zero;
        damage.attackName = "Trap";
        damage.attackStrength = 1;
        damage.attackAbilities = specialAbilities;
        damage.activateKnockdown = true;
        damage.activateStun = true;
        damage.fromTrap = true;

        // The value starts at zero; InflictDamage sets the real amount on each hit.
        damage.value = 0;

        OnAwake();
    }

    /// <summary>
    /// Runs at the end of Awake, after the damage record exists, so overrides can adjust it.
    /// </summary>
    protected virtual void OnAwake()
    {
    }

    /// <summary>
    /// The damage value is cut to an int, so 2.9 becomes 2. A handler that is no IHitHandler (a
    /// dementor) takes no damage.
    /// </summary>
    public void InflictDamage(float value, vCharacter handler, Vector3 hitPosition, int hitDirection = -1)
    {
        damage.value = (int)value;
        damage.staminaDamage = 0;

        damage.hitPosition = hitPosition;
        damage.hitDirection = hitDirection;

        // One record is reused for every hit, so all per-hit fields, including a newly drawn
        // attack ID, are overwritten here each time.
        damage.attackID = AttackIDProvider.GetAttackID();
        damage.ignoreRollOrDash = ignoreRollOrDash;

        // A trigger-once trap disables itself on its first hit, so trigger callbacks that check
        // enabled state return early afterwards; other traps stay enabled.
        enabled = !triggerOnce;

        IHitHandler handlerRef = handler as IHitHandler;
        if (handlerRef != null)
            handlerRef.TakeDamage(damage);
    }
}
