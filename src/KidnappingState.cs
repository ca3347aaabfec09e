/*
 * Companion state for being seized. Entering blocks input, sets kidnapState to 1 and loads a stun
 * countdown from groundStunTime. Each update reads the layer-0 animation: during the seize
 * animations gravity is switched off. After a failed seize, the countdown runs unless kidnapState
 * is 2 or a jail is assigned, and it feeds StunTime until passing zero sends the companion to
 * Follow. Leaving resets kidnapState, input and StunTime.
 */
using UnityEngine;

public class KidnappingState : AriannaAction
{
    private float deadOnGroundTimer;

    public override void OnEnter(Arianna arianna)
    {
        arianna.SetFlag(Arianna.DisableFlag.DisableInput);
        arianna.kidnapState = 1;

        arianna.ResetBreathless();

        deadOnGroundTimer = arianna.dementorsCircle.groundStunTime;
    }

    public override void OnExit(Arianna arianna)
    {
        arianna.kidnapState = 0;
        arianna.ResetFlag(Arianna.DisableFlag.DisableInput);

        arianna.animator.SetFloat(AnimatorStatics.StunTime, 0f);
    }

    /// <summary>
    /// Does nothing while the agent can't navigate or a cinematic runs, and returns true on every
    /// path.
    /// </summary>
    public override bool OnUpdate(Arianna arianna, float deltaTime)
    {
        if (!arianna.agent.enabled || !arianna.agent.isOnNavMesh || arianna.cinematic)
        {
            return true;
        }

        var animState = arianna.animator.GetCurrentAnimatorStateInfo(0);

        if (animState.shortNameHash == AnimatorStatics.StartKidnapping ||
            animState.shortNameHash == AnimatorStatics.StartKidnappingLifeless ||
            animState.shortNameHash == AnimatorStatics.Kidnapped)
        {
            arianna.rigidBody.useGravity = false;
        }
        else if (animState.shortNameHash == AnimatorStatics.KidnapFailed)
        {
            if (arianna.kidnapState != 2 && arianna.Jail == null)
            {
                deadOnGroundTimer -= Time.deltaTime;
                arianna.animator.SetFloat(AnimatorStatics.StunTime, deadOnGroundTimer);
                if (deadOnGroundTimer < 0f)
                {
                    arianna.ChangeState(AriannaState.Follow);
                }
            }
        }
        else if (animState.shortNameHash != AnimatorStatics.Fall &&
                   arianna.kidnapState == 0)
        {
            // This can happen after revival
            arianna.ChangeState(AriannaState.Follow);
        }

        return true;
    }
}
