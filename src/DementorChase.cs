/*
 * Chase state for a dementor: it runs toward the last known player position and, once near,
 * strafes around the player at attack range. OnStart and OnEnd switch the agent between chase
 * speed and stopped, and set the context flags. Execute runs each frame from the dementor's
 * StateRoutine and returns early while an attack plays. The strafe side and its timer are kept in
 * this instance's fields.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class DementorChase : IAIState
{
    [Tooltip("Min time to change the strafe direction")]
    public float minStrafeSwape = 2f;
    [Tooltip("Max time to change the strafe direction")]
    public float maxStrafeSwape = 5f;

    private float strafeSwapeFrequency;
    private float sideMovement;

    public void OnStart(AgentAIContext context)
    {
        context.agentAI.aiBehavior.OnStart();
        context.chasingTarget = true;
        context.agentAI.agent.speed = context.agentAI.chaseSpeed;
        context.agentAI.agent.stoppingDistance = context.agentAI.chaseStopDistance;
        context.registerPlayerPosition = true;
    }

    public void OnEnd(AgentAIContext context)
    {
        context.agentAI.aiBehavior.OnEnd();
        context.chasingTarget = false;
        context.agentAI.StopAgent();

        if (context.agentAI.groupBehavior != null)
        {
            context.agentAI.groupBehavior.ReleaseSlot();
        }
    }

    public void OnReset(AgentAIContext context) { }

    public void Execute(AgentAIContext context)
    {
        context.agentAI.aiBehavior.Behave(context);

        if (context.agentAI.inAttack)
        {
            return;
        }

        context.agentAI.agent.speed = context.agentAI.chaseSpeed;

        // Strafing starts within strafeDistance but stops only beyond strafeDistance + 2. With 5,
        // it starts at 5 and ends past 7, so it does not flicker at the edge.
        if (context.agentAI.strafing)
        {
            context.agentAI.strafing = context.targetDistance < context.agentAI.strafeDistance + 2f;
        }
        else
        {
            context.agentAI.strafing = context.targetDistance <= context.agentAI.strafeDistance;
        }

        if (!context.agentAI.strafing)
        {
            context.agentAI.UpdateDestination(context.lastPlayerPosition, 0f);
        }
        else
        {
            var attackRange = context.agentAI.attackRange - 0.5f;

            // A dementor without an attack slot (slot -1) holds back at attackRange + 3 instead of
            // attackRange - 0.5.
            if (context.agentAI.groupBehavior != null)
            {
                context.agentAI.groupBehavior.RequestSlot();

                int mySlot = context.agentAI.groupBehavior.GetSlotAssigned();

                if (mySlot == -1)
                {
                    attackRange = context.agentAI.attackRange + 3f;
                }
            }

            // When the timer runs out, a new side of 2 or -2 is picked and held for a random time
            // between the min and max.
            if (strafeSwapeFrequency > 0f)
            {
                strafeSwapeFrequency -= Time.deltaTime;
            }
            else
            {
                sideMovement = UnityEngine.Random.value > 0.5 ? 2f : -2f; // sideways magnitude
                strafeSwapeFrequency = UnityEngine.Random.Range(minStrafeSwape, maxStrafeSwape);
            }

            float forwardMovement;

            // A 1-unit dead band keeps the dementor still. With attackRange 2.5 (2 after the
            // -0.5), it advances beyond 2, backs off under 1, and holds between them.
            if (context.targetDistance > attackRange)
            {
                forwardMovement = 1f;
            }
            else if (context.targetDistance < attackRange - 1f)
            {
                forwardMovement = -1f;
            }
            else
            {
                forwardMovement = 0f;
            }

            Vector3 sideDirection = context.agentAI.transform.right * sideMovement;
            Vector3 combatDirection = context.agentAI.transform.forward * forwardMovement + sideDirection;
            // The ray starts at the dementor but at the player's height, and the destination is
            // half a unit along the combined direction, so the agent moves a short step each
            // frame.
            Ray ray = new Ray(new Vector3(context.position.x, context.lastPlayerPosition.y, context.position.z), combatDirection);
            Vector3 destination = ray.GetPoint(0.5f);

            context.agentAI.UpdateDestination(destination, 0f);
        }
    }
}
