/*
 * When a collider with a listed tag enters, the trap copies its stun, knockdown, disarm and vorpal
 * settings into the shared abilities. It then deals damageOnEnter once, at the centre of the
 * character's capsule, and plays an optional interactor.
 */
using UnityEngine;
using Invector;

// Very basic trap
public class BasicTrap : AbstractTrap
{
    [Tooltip("Damage applied to the player when the trap is activated")]
    public int damageOnEnter;
    [Header("Special Abilities")]
    public int stun;
    public int knockdown;
    public int disarm;
    public int vorpal;

    public Interactor interactorToPlay;

    public int recoil_id = 1;

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (tagsCollection.IsTagInList(other.gameObject))
        {
            vCharacter characterHandler = other.gameObject.GetComponent<vCharacter>();

            // The entering object needs a vCharacter. With ignoreTriggerOnDashRoll set, a rolling
            // or dashing character passes through untouched.
            if(ignoreTriggerOnDashRoll && (characterHandler.rolling || characterHandler.dashing))
            {
                return;
            }

            // The abilities are copied just before the hit because InflictDamage sends the shared
            // record that points to them.
            SetSpecialAbilities();
            InflictDamage(damageOnEnter, characterHandler, characterHandler.capsuleCollider.bounds.center);

            if (interactorToPlay != null)
            {
                interactorToPlay.Play();
            }
        }
    }

    private void SetSpecialAbilities()
    {
        specialAbilities.disarm = disarm;
        specialAbilities.knockdown = knockdown;
        specialAbilities.stun = stun;
        specialAbilities.vorpal = vorpal;
    }
}
