/*
 * Trap with damage on entry plus damage over time. A listed character entering takes
 * damageOnEnter, if positive, and a pooled damage dealer is spawned at damageRate with duration
 * -1. On exit the character is asked to remove damage keyed by this trap's instance ID. If the
 * trap was enabled, a second dealer is spawned at damageDecayRate for damageDecayTime seconds
 * under the same key.
 */
using UnityEngine;
using Invector;

public class Trap : BasicTrap
{
    [Header("Continuous Damage && Decay")]
    [Tooltip("The damage amount (in hp/s) while the player stay inside/in contact with the trap")]
    public float damageRate;
    [Tooltip("The duration of the inflicted damage after the player exit the trap, in seconds")]
    public float damageDecayTime;
    [Tooltip("The damage amount (in hp/s) when the player exit the trap and damageDecaytime > 0")]
    public float damageDecayRate;
    public GameObject damageObject;

    protected void OnTriggerExit(Collider other)
    {
        if (tagsCollection.IsTagInList(other.gameObject))
        {
            // Read before DeactivateTrap, which may disable a trigger-once trap. The decay dealer
            // spawns only when the trap was live at exit.
            bool wasEnabled = enabled;
            DeactivateTrap();

            // Get character handler
            vCharacter character = other.GetComponent<vCharacter>();

            if (damageRate > 0)
            {
                character.RemoveDamage(this.GetInstanceID());
            }

            if (damageDecayRate > 0 && wasEnabled)
            {
                AddDecayDamage(character);
            }
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // Unlike BasicTrap, this checks enabled rather than isActiveAndEnabled and skips the roll
        // and dash test.
        if(!enabled)
        {
            return;
        }

        if (tagsCollection.IsTagInList(other.gameObject))
        {
            ActivateTrap(other.GetComponent<vCharacter>());
        }
    }

    public void DeactivateTrap()
    {
        // A trigger-once trap stays disabled after exit, so later entries return early; other
        // traps are enabled again.
        enabled = !triggerOnce;
    }

    public void ActivateTrap(vCharacter character)
    {
        // Deal initial damage
        if (damageOnEnter > 0)
        {
            SetSpecialAbilities();
            InflictDamage(damageOnEnter, character, character.capsuleCollider.bounds.center);
        }

        // Apply continuous damage
        if (damageRate > 0)
        {
            AddContinuousDamage(character);
        }
    }

    /// <summary>
    /// Same copy as in BasicTrap, where that method is private and cannot be called from here.
    /// </summary>
    private void SetSpecialAbilities()
    {
        specialAbilities.disarm = disarm;
        specialAbilities.knockdown = knockdown;
        specialAbilities.stun = stun;
        specialAbilities.vorpal = vorpal;
    }

    private void AddContinuousDamage(vCharacter character)
    {
        if (damageObject != null)
        {
            // Spawn damage dealer
            GameObject container = ObjectPoolSystem.InstantiateGameObject(damageObject, Vector3.zero, Quaternion.identity, null);
            TrapDamage trapDamage = container.GetComponent<TrapDamage>();
            // Keys the dealer to this trap's instance ID, the same ID OnTriggerExit passes to
            // RemoveDamage.
            trapDamage.Init(GetInstanceID(), damageRate, -1, character);
            trapDamage.trap = gameObject;
        }
    }

    private void AddDecayDamage(vCharacter character)
    {
        if (damageObject != null)
        {
            // Spawn damage dealer
            GameObject container = ObjectPoolSystem.InstantiateGameObject(damageObject, Vector3.zero, Quaternion.identity, null);
            TrapDamage trapDamage = container.GetComponent<TrapDamage>();
            // Going by the field tooltips, damageDecayRate 5 and damageDecayTime 2 give 5 hp/s for
            // 2 seconds, about 10 hp.
            trapDamage.Init(GetInstanceID(), damageDecayRate, damageDecayTime, character);
            trapDamage.trap = gameObject;
        }
    }
}
