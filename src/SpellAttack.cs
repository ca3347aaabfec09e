/*
 * Times a spell attack within one animator state. On enter it starts the attack with attackParams.
 * Once normalizedTime passes fireTime, it casts the spell once from the right arm through the
 * melee manager. Once normalizedTime passes allowMovementAt, it finishes the attack. If the state
 * is left before that, exit finishes it instead, so FinishAttack runs once per visit.
 */
using UnityEngine;
using Invector;

public class SpellAttack : StateMachineBehaviour
{

    public float fireTime = 0.5f;
    public float allowMovementAt = 0.85f;
    public AttackParams attackParams;

    bool fired, triggeredExit;
    vCharacter character = null;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        fired = false;
        triggeredExit = false;
        character = animator.GetComponent<vCharacter>();
        character.OnAttackEnter(attackParams);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime counts clip plays, so fireTime 0.5 fires halfway through the first play.
        if (!fired && stateInfo.normalizedTime > fireTime)
        {
            fired = true;
            // Sets the hitbox on the attackParams field itself before passing it on.
            attackParams.hitbox = HitboxFrom.RightArm;
            character.GetComponent<iMeleeManager>().SpellAttack(attackParams);
        }
        if (!triggeredExit && stateInfo.normalizedTime > allowMovementAt)
        {
            character.FinishAttack();
            triggeredExit = true;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!triggeredExit)
        {
            character.FinishAttack();
            triggeredExit = false;
        }
    }
}
