/*
 * Companion state while collapsed. Entering marks the companion lifeless, clears triggers, forces
 * the lifeless animation, ends hand-holding and halts the agent. Updates count the lifeless timer
 * down, scaled by lifelessTimerFactor, and call OnDead when it crosses zero. Leaving re-enables
 * the collider and agent movement.
 */
using UnityEngine;

public class LifelessState : AriannaAction
{
    public override void OnEnter(Arianna arianna)
    {
        arianna.lifeless = true;

        arianna.ResetTriggers();
        arianna.animator.SetBool(AnimatorStatics.Lifeless, true);
        arianna.animator.SetFloat(AnimatorStatics.Health, arianna.currentHealth);
        arianna.animator.CrossFadeInFixedTime(AnimatorStatics.Lifeless, 0.25f);

        arianna.player.actionHbH.StopInteraction();

        arianna.agent.updateRotation = false;
        arianna.StopAgent();
    }
    public override void OnExit(Arianna arianna)
    {
        arianna.capsuleCollider.enabled = true;

        arianna.agent.enabled = true;
        arianna.agent.updatePosition = true;
        arianna.agent.updateRotation = false;
    }

    public override bool OnUpdate(Arianna arianna, float deltaTime)
    {
        // The timer pauses while life is recharging, unless a kidnap is under way. Once it is at
        // or below zero the countdown stops, so OnDead fires only on the crossing.
        if (arianna.lifeless && (!arianna.rechargingLife || arianna.kidnapState != 0))
        {
            if (arianna.lifelessTimer > 0f)
            {
                // Decrease lifeless timer
                arianna.lifelessTimer -= Time.deltaTime * arianna.lifelessTimerFactor;

                if (arianna.lifelessTimer <= 0f)
                {
                    arianna.OnDead();
                }
            }
        }

        return true;
    }
}
