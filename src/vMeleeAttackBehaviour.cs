/*
 * Drives one attack animation state's damage window and weapon trail from its normalized playback
 * time. On entry it fetches the character and melee manager from the animator's object and reports
 * the attack start. Each update compares normalizedTime with the trail and damage bounds,
 * switching each on or off once per crossing, with isActive and isTrailActive as the record. Exit
 * closes whatever is still open.
 */
using UnityEngine;
using Invector;

public class vMeleeAttackBehaviour : StateMachineBehaviour
{
    [Tooltip("normalizedTime of Active Damage")]
    public float startDamage = 0.05f;
    [Tooltip("normalizedTime of Disable Damage")]
    public float endDamage = 0.9f;
    public float startTrail;
    public float endTrail;
    [HideInInspector]
    public float allowMovementAt = 0.9f;
    public AttackParams attackParams;
   
    bool isActive;
    bool isTrailActive;
    vCharacter character;
    iMeleeManager iMeleeManager;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        isActive = false;
        character = animator.GetComponent<vCharacter>();
        this.iMeleeManager = animator.GetComponent<iMeleeManager>();
        character.OnAttackEnter(attackParams);
       
        // A zero bound counts as unset and is derived from the damage window and written back to
        // the field: startDamage 0.05 gives startTrail -0.05, so the trail starts at once, and
        // endDamage 0.9 gives endTrail 1.0.
        if(startTrail == 0)
        {
            startTrail = startDamage - .1f;
        }

        if (endTrail == 0)
        {
            endTrail = endDamage + .1f;
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!isTrailActive && stateInfo.normalizedTime > startTrail && stateInfo.normalizedTime < endTrail)
        {
            isTrailActive = true;
            AnimatorStatics.ActivateTrail(animator);
        }
        else if (isTrailActive && stateInfo.normalizedTime > endTrail)
        {
            AnimatorStatics.DisableTrail(animator);
            isTrailActive = false;
        }

        // The flag makes the enable call happen once per window rather than on every frame inside
        // it.
        if (!isActive && stateInfo.normalizedTime >= startDamage && stateInfo.normalizedTime < endDamage)
        {
            isActive = true;
            // A ranged weapon shoots its projectile when the window opens instead of sweeping a blade.
            if (this.iMeleeManager.hasRangeWeapon)
                this.iMeleeManager.RangeAttack(attackParams);
            else
                this.iMeleeManager.EnableDamage(attackParams);
        }
        else if (isActive && stateInfo.normalizedTime >= endDamage)
        {
            isActive = false;
            this.iMeleeManager.DisableDamage(attackParams);

            // Only player characters are told the attack finished, and that happens when damage
            // ends, not when the state exits.
            if (character.isPlayer)
            {
                character.FinishAttack();
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Handles leaving the state before endDamage or endTrail is reached, such as an
        // interrupted attack.
        if (isActive)
        {
            this.iMeleeManager.DisableDamage(attackParams);
            isActive = false;
        }

        if (isTrailActive)
        {
            AnimatorStatics.DisableTrail(animator);
            isTrailActive = false;
        }
    }
}
