using UnityEngine;
using System;

/// <summary>
/// Idle state that walks to the nearest campfire, sits, and gets up when the player comes within
/// triggerUpDistance.
/// </summary>
public class WaitPlayerInCampfire : AriannaAction
{
    /// <summary>
    /// True while the player has not yet left nearRadius since arrival; she only stands up after
    /// the player has left and come back.
    /// </summary>
    private bool playerInsideNearRadius;
    public float triggerUpDistance = 4f;
    public float nearRadius = 10f;
    public float distanceToReactFollow = 30f;

    public override void OnEnter(Arianna arianna)
    {
        arianna.forceFollow = false;
        arianna.waitBonfire = false;
        
        // Make sure the NPC does not have "fear" while doing one of the idle actions...
        arianna.ResetFear();
       

        GameObject lightSource = LightsourceManager.instance.FindNearestCampfire(
                arianna.cachedTransform.position);

        // With no campfire to walk to, fall back to the Stay state.
        if (lightSource == null)
        {
            arianna.ChangeState(AriannaState.Stay);
            return;
        }
        else if (!arianna.animator.GetBool(AnimatorStatics.Wait))
        {
            // Check if player is inside near radius
            playerInsideNearRadius = arianna.companionDistance < nearRadius;
            // Go to nearest lightsource
            arianna.agent.stoppingDistance = arianna.moveToStopDistance;

            // Points from the fire towards her, so she approaches from the side she is already on.
            Vector3 destination = (arianna.cachedTransform.position - lightSource.transform.position);

            // Only move when farther than 2 units; the target sits 1.5 units out along that
            // direction, e.g. 10 units away ends 1.5 units from the fire.
            if (destination.magnitude > 2f)
            {
                destination.Normalize();
                destination = lightSource.transform.position + destination * 1.5f;
                AIUtilities.UpdateNavAgentDestination(arianna.agent, destination, arianna.walkableArea, 0.5f);
            }
            else if (arianna.agent.enabled)
            {
                // Already close enough: clear any old path so the arrival check below sits her
                // down.
                arianna.agent.ResetPath();
            }
        }
        else
        {
            // Stop immediately
            arianna.agent.speed = 0f;
            // Check if player is inside near radius
            this.playerInsideNearRadius = arianna.companionDistance < this.nearRadius;
            // Already sitting (Wait set in the animator), so skip walking and start waiting at
            // once.
            arianna.waitBonfire = true;
        }
    }

    public override void OnExit(Arianna arianna)
    {
        arianna.waitBonfire = false;
        // Clears Wait so the sitting pose does not carry into the next state.
        arianna.animator.SetBool(AnimatorStatics.Wait, false);
    }

    public override bool OnUpdate(Arianna arianna, float deltaTime)
    {
        if (arianna.lifeless)
        {
            arianna.ChangeState(AriannaState.Lifeless);
            return true;
        }

        // Without a usable agent or during a cinematic the state does nothing and keeps running.
        if (!arianna.agent.enabled || !arianna.agent.isOnNavMesh || arianna.cinematic)
        {
            return true;
        }

        if (arianna.IsHandByHand)
        {
            arianna.ChangeState(AriannaState.Follow);
            return true;
        }

        // A forced follow while seated only fires if the player is within distanceToReactFollow;
        // while walking it fires at once.
        if (arianna.forceFollow)
        {
            // Check if player is close enough if Arianna is not moving
            if (arianna.waitBonfire)
            {
                if (arianna.companionDistance < this.distanceToReactFollow)
                {
                    arianna.ChangeState(AriannaState.Follow);
                }
            }
            else 
            {
                arianna.ChangeState(AriannaState.Follow);
            }

            return false;
        }

        // Do not react if we are doing a companion action
        if (arianna.crouched)
        {
            return false;
        }

        if (!arianna.waitBonfire)
        {
            // Walks on until within twice the stop distance of the spot by the fire, then sits.
            if (arianna.agent.hasPath && arianna.agent.remainingDistance > 2f * arianna.moveToStopDistance)
            {
                arianna.UpdateAgentSpeed(arianna.moveToSpeed);
            }
            else
            {
                arianna.animator.CrossFade(AnimatorStatics.SitBonFire, 0.25f, 0);
                arianna.animator.SetBool(AnimatorStatics.Wait, true);
                arianna.waitBonfire = true;
            }
        }
        else
        {
            // Waiting
            arianna.UpdateAgentSpeed(0f);

            // Exit if out of safe area
            if (arianna.OutsideSafeArea())
            {
                arianna.animator.SetBool(AnimatorStatics.Wait, false);
                arianna.ChangeState(AriannaState.Stay);
                return true;
            }

            // Check if player is close enough to get up
            var playerDistance = arianna.companionDistance;
            // Keep waiting until the player has once left nearRadius, so a player standing nearby
            // on arrival does not make her stand up straight away.
            if (this.playerInsideNearRadius)
            {
                this.playerInsideNearRadius = playerDistance < this.nearRadius;
                return true;
            }

            if (playerDistance < this.triggerUpDistance)
            {
                arianna.animator.SetBool(AnimatorStatics.Wait, false);
                // Start following again
                arianna.ChangeState(AriannaState.Follow);
            }
        }

        return true;
    }
}
