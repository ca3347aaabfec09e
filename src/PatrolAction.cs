/*
 * Runs a patrol state for a NavMesh-driven enemy. When its area has waypoints, Execute walks the
 * area's valid points in order. Otherwise it walks back to the agent's start position and turns to
 * the start rotation. The target waypoint, index, wait timer and return-home phase persist across
 * ticks. OnReset clears them, and OnStart restarts the return-home sequence and sets patrol speed
 * and stopping distance. LateUpdate turns the agent toward its desired velocity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Invector;

[Serializable]
public class PatrolAction : IAIState
{
    public vWaypointArea pathArea;
    [Header("--- Waypoint ---")]
    [Tooltip("Max Distance to change waypoint")]
    [Range(.5f, 2f)]
    public float distanceToChangeWaypoint = 1;
    [Tooltip("Min Distance to stop when Patrolling through waypoints")]
    [Range(.5f, 2f)]
    public float patrollingStopDistance = 0.5f;

    /// <summary>
    /// PatrolHome moves through these phases as BACK_HOME, then ROTATE, then HOME, where it stays
    /// idle.
    /// </summary>
    private const int PATROL_ZONE_HOME = 0;
    private const int PATROL_ZONE_BACK_HOME = 1;
    private const int PATROL_ZONE_ROTATE = 2;

    private vWaypoint targetWaypoint;
    /// <summary>
    /// Index into the valid-point list; OnReset sets it to -1 so the first GetNextWaypoint returns
    /// index 0.
    /// </summary>
    private int currentWaypoint;
    /// <summary>
    /// Seconds still to wait at the current waypoint.
    /// </summary>
    private float waitPatrolPoint;
    private int patrolZoneCheck;
    /// <summary>
    /// Squared patrollingStopDistance, so the arrival test avoids a square root; for example, 0.5
    /// gives 0.25.
    /// </summary>
    private float sqrPatrolDistance;

    /// <summary>
    /// Advances the index with wraparound over the valid points fetched on this call and returns
    /// that waypoint. With no valid points it returns null and leaves the index alone. For example,
    /// with 3 valid points, index 2 wraps to 0.
    /// </summary>
    private vWaypoint GetNextWaypoint() // Finding a valid point
    {
        List<vWaypoint> validWaypoints = pathArea.GetValidPoints();
        if (validWaypoints.Count <= 0)
        {
            return null;
        }

        currentWaypoint++;
        if (currentWaypoint >= validWaypoints.Count)
        {
            currentWaypoint = 0;
        }
        return validWaypoints[currentWaypoint];
    }

    /// <summary>
    /// Each call advances at most one phase. The destination is reissued every tick until the agent
    /// is within patrollingStopDistance of the start, then the agent is stopped and its path
    /// cleared. After that the agent slerps toward the start rotation at 5 times deltaTime.
    /// </summary>
    public void PatrolHome(AgentAIContext context)
    {
        if (patrolZoneCheck == PATROL_ZONE_HOME)
        {
            return;
        }
        else if (patrolZoneCheck == PATROL_ZONE_BACK_HOME)
        {
            context.agentAI.UpdateDestination(context.agentAI.startPosition);
            if (Vector3.SqrMagnitude(context.agentAI.cachedTransform.position - context.agentAI.startPosition) < sqrPatrolDistance)
            {
                context.agentAI.agent.Stop();
                context.agentAI.agent.ResetPath();
                patrolZoneCheck = PATROL_ZONE_ROTATE;
            }
        }
        else if (patrolZoneCheck == PATROL_ZONE_ROTATE)
        {
            // A quaternion dot product near 1 means the rotations nearly match, so 0.995 and above
            // counts as facing home.
            float rot = Quaternion.Dot(context.agentAI.startRotation, context.rotation);
            if (rot < 0.995f)
            {
                context.agentAI.cachedTransform.rotation = Quaternion.Slerp(context.rotation, context.agentAI.startRotation, 5f * context.deltaTime);
                context.agentAI.StopAgent();
            }
            else
            {
                patrolZoneCheck = PATROL_ZONE_HOME;
            }
        }
    }

    /// <summary>
    /// Picks a waypoint when there is none or it is invalid. Inside a waypoint's areaRadius the
    /// agent enters it, or moves on if entry is refused. Once the agent is within
    /// distanceToChangeWaypoint and on the way, it waits out timeToStay and then exits toward the
    /// next point.
    /// </summary>
    public void PatrolPoint(AgentAIContext context)
    {
        NavMeshAgent agent = context.agentAI.agent;
        Transform transform = context.agentAI.cachedTransform;
        AgentAI agentAI = context.agentAI;

        if (targetWaypoint == null || !targetWaypoint.isValid)
        {
            targetWaypoint = GetNextWaypoint();
            if (targetWaypoint != null)
            {
                agentAI.UpdateDestination(targetWaypoint.position);
            }
        }
        else
        {
            Vector3 tempPos = targetWaypoint.position;

            if (!agent.hasPath || !targetWaypoint.isValid)
            {
                agent.speed = 0;
            }
            else
            {
                agent.speed = agentAI.patrolSpeed;
            }

            float distance = Vector3.Distance(transform.position, tempPos);

            // Inside waypoint range
            if (distance <= targetWaypoint.areaRadius)
            {
                // Entering starts the wait at the waypoint's timeToStay; a waypoint that refuses
                // entry is replaced by the next one.
                if (targetWaypoint.CanEnter(transform) && !targetWaypoint.IsOnWay(transform))
                {
                    targetWaypoint.Enter(transform);
                    waitPatrolPoint = targetWaypoint.timeToStay;
                }
                // Waypoint is valid but we cant enter yet
                else if (!targetWaypoint.CanEnter(transform))
                {
                    targetWaypoint = GetNextWaypoint();
                    if (targetWaypoint != null)
                    {
                        agentAI.UpdateDestination(targetWaypoint.position);
                    }
                }
            }

            // Try to switch to new waypoint if we reached dist threshold, this is the main function flow
            if (targetWaypoint != null && distance < distanceToChangeWaypoint && targetWaypoint.IsOnWay(transform)) // reached waypoint
            {
                // Leaving needs the wait to be used up or the waypoint to have gone invalid; Exit
                // is called before the next waypoint is chosen.
                if (waitPatrolPoint <= 0 || !targetWaypoint.isValid)
                {
                    waitPatrolPoint = 0;
                    targetWaypoint.Exit(transform);
                    targetWaypoint = GetNextWaypoint();
                    if (targetWaypoint != null)
                    {
                        tempPos = targetWaypoint.position;
                        agentAI.UpdateDestination(tempPos);
                    }
                }
                else if (waitPatrolPoint > 0)
                {
                    // The wait only counts down while the agent is effectively stopped, so time
                    // spent still arriving is not counted.
                    if (agent.desiredVelocity.magnitude <= 0.01f) //desiredVelocity
                    {
                        waitPatrolPoint -= context.deltaTime;
                    }
                }
            }
        }
    }

    /// <summary>
    /// PatrolHome's arrival test relies on the sqrPatrolDistance set here, and each start restarts
    /// the return-home sequence at BACK_HOME.
    /// </summary>
    public void OnStart(AgentAIContext context)
    {
        sqrPatrolDistance = patrollingStopDistance * patrollingStopDistance;
        patrolZoneCheck = PATROL_ZONE_BACK_HOME;
        context.registerPlayerPosition = false;
        context.agentAI.strafing = false;
        context.agentAI.agent.speed = context.agentAI.patrolSpeed; //Patrol speed outside of pathpoints
        context.agentAI.agent.stoppingDistance = patrollingStopDistance;

        // Instant assign target if currently in range of a waypoint
        if (targetWaypoint != null)
        {
            // A remembered waypoint is resumed, and its destination is reissued only when the
            // agent is outside its areaRadius.
            Vector3 tempPos = targetWaypoint.position;
            float dst = Vector3.Distance(context.agentAI.cachedTransform.position, tempPos);

            if (dst > targetWaypoint.areaRadius)
            {
                context.agentAI.UpdateDestination(tempPos);
            }
        }
    }

	public void OnEnd(AgentAIContext context)
	{
	}
        

    /// <summary>
    /// Clearing to HOME leaves PatrolHome idle until OnStart sets BACK_HOME again.
    /// </summary>
    public void OnReset(AgentAIContext context)
    {
        targetWaypoint = null;
        currentWaypoint = -1;
        waitPatrolPoint = 0;
        patrolZoneCheck = PATROL_ZONE_HOME;
    }

    public void Execute(AgentAIContext context)
    {
        AgentAI agentAI = context.agentAI;

        if (!agentAI.agent.enabled)
        {
            return;
        }

        //Does enemy have waypoints
        if (pathArea == null || pathArea.waypoints.Count == 0)
        {
            // Only an area with no waypoints falls back to going home. An area whose waypoints are
            // all invalid still goes to PatrolPoint, where GetNextWaypoint returns null.
            PatrolHome(context);
        }
        else
        {
            PatrolPoint(context);
        }
    }

    /// <summary>
    /// Turns at up to angularSpeed degrees per second. Below the tiny squared-speed threshold the
    /// facing is kept, since LookRotation of a near-zero vector gives no usable direction.
    /// </summary>
    public void LateUpdate(AgentAIContext context)
    {
        Vector3 desiredVelocity = context.agentAI.agent.desiredVelocity;
        if (desiredVelocity.sqrMagnitude > 0.00001f)
        {
            Quaternion newLookRot = Quaternion.LookRotation(desiredVelocity);
            context.agentAI.cachedTransform.rotation = Quaternion.RotateTowards(context.agentAI.cachedTransform.rotation, newLookRot, context.agentAI.agent.angularSpeed * context.deltaTime);
        }
    }
}
