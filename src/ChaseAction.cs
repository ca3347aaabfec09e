/*
 * Runs a chase state for a NavMesh-driven enemy. Each Execute first lets the agent's behavior act,
 * then updates strafing and then movement, unless the agent is attacking, cinematic, in actions or
 * has its agent disabled. UpdateStrafing sets the strafe flag and the inAttackRange and
 * checkReachability fields that UpdateGroupBehavior and CheckReachable read later in the same
 * tick, so the two calls must stay in that order. Movement heads to a group slot, an outer-radius
 * ring or a point offset from the last known player position. The agent advances, backs off or
 * holds still, with a timed random sideways step.
 */
using UnityEngine;
using UnityEngine.AI;

// Characters can stop and walk in circles, align with their target, and try to stay close

[System.Serializable]
public class ChaseAction : IAIState
{
    /// <summary>
    /// Seconds left before the sideways direction is picked again. It starts at zero, so the first
    /// strafing tick picks a direction at once, and it only counts down while strafing with
    /// strafeSideways on.
    /// </summary>
    private float strafeSwapeFrequency;

    /// <summary>
    /// Set every tick by UpdateStrafing, true only when the target is at about the same height and
    /// closer than attackRange. It decides whether side steps are picked and whether the agent may
    /// hold inside chaseStopDistance.
    /// </summary>
    private bool inAttackRange;

    /// <summary>
    /// Reused for every reachability query so CalculatePath gets the same path object; created once
    /// in OnStart.
    /// </summary>
    private NavMeshPath pathToPlayer;
    /// <summary>
    /// CheckReachable only recalculates a path while this is set.
    /// </summary>
    private bool checkReachability;
    /// <summary>
    /// Time.time before which CheckReachable will not recalculate; pushed 0.25 s ahead after each
    /// failed check.
    /// </summary>
    private float lastReachCheckTime;

    /// <summary>
    /// Time.time before which the sideways obstacle raycast is skipped, so it runs at most once
    /// every 0.5 s.
    /// </summary>
    private float lastSideCheck;

    [Header("--- Strafe ---")]
    [Tooltip("Strafe around the target")]
    public bool strafeSideways = true;
    [Tooltip("Try keep the correct distance")]
    public bool maintainDistance = true;
    [Tooltip("Min time to change the strafe direction")]
    public float minStrafeSwape = 2f;
    [Tooltip("Max time to change the strafe direction")]
    public float maxStrafeSwape = 5f;
    [Tooltip("Engage distance that the enemy try to keep")]
    public float strafeLookhead = .5f;

    public float strafeDistBuffer = 2f;
    public float chaseMinDist = 0.3f;

    public float sideSpeed = 0.2f;

    // Massively favour side walk
    int[] sideSteps = new int[] {1, -1, 1, -1, 0}; 

    /// <summary>
    /// Clears reachability and attack-range state so nothing from an earlier chase carries over;
    /// strafeSwapeFrequency and lastSideCheck keep their values.
    /// </summary>
    public void OnStart(AgentAIContext context)
    {
        context.agentAI.aiBehavior.OnStart();
        context.chasingTarget = true;
        context.registerPlayerPosition = true;
        context.agentAI.strafing = false;
        context.agentAI.agent.speed = context.agentAI.chaseSpeed;
        context.agentAI.agent.stoppingDistance = context.agentAI.agentStopDistance;
        context.sideMovement = 0;

        lastReachCheckTime = 0;
        checkReachability = false;
        inAttackRange = false;
        if (pathToPlayer == null)
        {
            pathToPlayer = new NavMeshPath();
        }
    }

    /// <summary>
    /// Gives up any group slot so it stops counting as taken while the agent is not chasing.
    /// </summary>
    public void OnEnd(AgentAIContext context)
    {
        context.agentAI.aiBehavior.OnEnd();
        context.chasingTarget = false;
        context.agentAI.strafing = false;
        context.sideMovement = 0;

        if (context.agentAI.groupBehavior != null)
        {
            context.agentAI.groupBehavior.ReleaseSlot();
        }
    }

	public void OnReset(AgentAIContext context)
	{

	}

    /// <summary>
    /// Strafing uses hysteresis. It starts at strafeDistance or closer, only when heights match,
    /// and ends beyond strafeDistance plus strafeDistBuffer. For example, with 3 and 2 the agent
    /// starts strafing at 3 units and keeps it until 5. Losing sight of the target, or a
    /// strafeDistance of 0.01 or less, ends strafing.
    /// </summary>
    private void UpdateStrafing(AgentAIContext context)
    {
        //Is the enemy at the same height as the player?
        bool enemyInRange = Mathf.Abs(context.position.y - context.lastPlayerPosition.y) < 1.5f;

        //Decide to strafe
        if (context.canSeeTarget && context.agentAI.strafeDistance > 0.01f)
        {
            if (context.agentAI.strafing)
            {
                context.agentAI.strafing = context.targetDistance < context.agentAI.strafeDistance + strafeDistBuffer;
            }
            else if (enemyInRange && context.agentAI.strafeDistance > 0.01f)
            {
                context.agentAI.strafing = context.targetDistance <= context.agentAI.strafeDistance;
            }
            else
            {
                context.agentAI.strafing = false;
            }
        }
        else
        {
            context.agentAI.strafing = false;
        }

        // A height gap of 1.5 or more, such as a player 2 units up, counts as out of attack range
        // and asks CheckReachable for a fresh path test.
        if (enemyInRange)
        {
            inAttackRange = context.targetDistance < context.agentAI.attackRange;
            checkReachability = false;
        }
        else
        {
            checkReachability = true;
            inAttackRange = false;
        }

        if (!strafeSideways)
        {
            context.sideMovement = 0;
        }
    }

    /// <summary>
    /// Destination orders are only given when CheckReachable passes, so for an unreachable target
    /// the previous destination and speed stay in place while the side-step timer still runs.
    /// </summary>
    private void UpdateGroupBehavior(AgentAIContext context)
    {
        const int BACKWARD = -1;
        const int STOP = 0;
        const int FORWARD = 1;

        NavMeshHit navMeshHit;

        Vector3 point;
        int currentSlotAssigned = -1;
        
        if (context.agentAI.groupBehavior != null)
        {
            if (context.canSeeTarget)
            {
                context.agentAI.groupBehavior.RequestSlot();
            }
            else
            {
                context.agentAI.groupBehavior.ReleaseSlot(); // Dont use a specific slot index - release all slots
            }

            // Update destination from group behavior
            currentSlotAssigned = context.agentAI.groupBehavior.GetSlotAssigned();
            // A slot index of -1 means none is assigned. Otherwise the point sits
            // chaseStopDistance out from the player along the slot's direction.
            if (currentSlotAssigned != -1)
            {
                Vector3 offset = context.agentAI.groupBehavior.GetAssignedSlotDirection(currentSlotAssigned);
                point = context.lastPlayerPosition + offset * context.agentAI.chaseStopDistance;
            }
            else
            {
                // Group behavior returned no slot, circle around the outer radius
                point = context.lastPlayerPosition - context.targetDirection * context.agentAI.groupBehavior.outerRadius;
            }
        }
        else
        {
            point = context.lastPlayerPosition - context.targetDirection * context.agentAI.chaseStopDistance;
        }

        if (context.agentAI.strafing)
        {
            //Strafe backwards if too close
            int dirStep = STOP;
            bool canGetInside = context.targetDistance < context.agentAI.chaseStopDistance;
            // Check if need to approach, the positions are calculated based off the chasestop distance
            if (context.targetDistance > chaseMinDist && (!inAttackRange || !canGetInside))
            {
                // Advances unless the agent is both in attack range and already inside
                // chaseStopDistance. For example, with chaseMinDist 0.3 and chaseStopDistance 1, a
                // distance of 0.8 in range gives STOP and a distance of 2 gives FORWARD. A target
                // outside the field of view turns any step into STOP.
                dirStep = context.targetInFov ? FORWARD : STOP;
            }
            else if (context.targetDistance <= chaseMinDist)
            {
                dirStep = context.targetInFov ?  BACKWARD : STOP;
            } // Else STOP

            if (CheckReachable(context))
            {
                if (dirStep == FORWARD)
                {
                    context.agentAI.UpdateDestination(point);
                    context.agentAI.agent.speed = context.agentAI.chaseSpeed;
                }
                else if(dirStep == BACKWARD)
                {
                    // Always need to back INFRONT of the player
                    context.agentAI.UpdateDestination(context.position - context.targetDirection * (context.agentAI.agentStopDistance + .5f), 30f);
                    context.agentAI.agent.speed = context.agentAI.chaseSpeed;
                }
                else
                {
                    // Holding is done by zeroing speed, so the current destination is kept.
                    context.agentAI.agent.speed = 0;
                }
            }

            //Timer for the strafe side switching
            if (strafeSideways)
            {
                // While the timer runs, a 1-unit NavMesh raycast toward the current side checks
                // whether that side is blocked and flips the side step if it is.
                if (strafeSwapeFrequency > 0)
                {
                    strafeSwapeFrequency -= context.deltaTime;
                    //Reversed side movement if raycast is occupied.
                    if (context.sideMovement != 0 && Time.time > lastSideCheck)
                    {
                        if (context.agentAI.agent.Raycast(context.agentAI.cachedTransform.position + context.agentAI.cachedTransform.right * (context.sideMovement * 1.0f), out navMeshHit))
                        {
                            context.sideMovement = -context.sideMovement;
                        }
                        lastSideCheck = Time.time + 0.5f;
                    }
                }
                else
                {
                    //Random side movement value
                    if (inAttackRange)
                    {
                        // A new side step is only drawn within attack range; otherwise sideways
                        // motion stops. Either way the timer restarts with a random length between
                        // minStrafeSwape and maxStrafeSwape.
                        context.sideMovement = RandomUtils.Choice(sideSteps);
                    }
                    else
                    {
                        context.sideMovement = 0;
                    }

                    strafeSwapeFrequency = Random.Range(minStrafeSwape, maxStrafeSwape);
                }
            }
        }
        else if (CheckReachable(context))
        {
            // A visible target is chased at chaseStopDistance or more, and the agent halts below
            // chaseMinDist. Between the two, speed and destination stay unchanged. A hidden target
            // is followed to its last known position at 75% of chaseSpeed.
            if (context.canSeeTarget)
            {
                if (context.targetDistance >= context.agentAI.chaseStopDistance)
                {
                    context.agentAI.UpdateDestination(context.lastPlayerPosition);
                    context.agentAI.agent.speed = context.agentAI.chaseSpeed;
                }
                else if (context.targetDistance < chaseMinDist)
                {
                    context.agentAI.agent.speed = 0;
                }
            }
            else
            {
                context.agentAI.UpdateDestination(context.lastPlayerPosition);
                context.agentAI.agent.speed = context.agentAI.chaseSpeed * 0.75f; // Hardcoded
            }
        }
    }

    /// <summary>
    /// Starts from the agent's own path: a finished but incomplete path marks the target
    /// unreachable and requests a recheck. While that flag is set and the throttle has passed, a
    /// path to the last player position is computed. A failed or partial result keeps the flag and
    /// waits 0.25 s, while a full path clears it. For example, a failed check at time 10 blocks
    /// recalculation until 10.25.
    /// </summary>
    private bool CheckReachable(AgentAIContext context)
    {
        bool reachable = true; // Default Guarantee

        if (context.agentAI.agent.hasPath && !context.agentAI.agent.pathPending && context.agentAI.agent.pathStatus != NavMeshPathStatus.PathComplete)
        {
            checkReachability = true;
            reachable = false;
        }

        // Recheck reachability periodically
        if (checkReachability && lastReachCheckTime < Time.time)
        {
            if (!context.agentAI.agent.CalculatePath(context.lastPlayerPosition, pathToPlayer))
            {
                checkReachability = true;
                lastReachCheckTime = Time.time + 0.25f;
                reachable = false;
            }
            else if (pathToPlayer.status == NavMeshPathStatus.PathPartial)
            {
                checkReachability = true;
                lastReachCheckTime = Time.time + 0.25f;
                reachable = false;
            }
            else
            {
                checkReachability = false;
                reachable = true;
            }
        }
        return reachable;
    }

    /// <summary>
    /// Behave runs every tick even when the movement logic below is skipped.
    /// </summary>
    public void Execute(AgentAIContext context)
    {
        AgentAI agentAI = context.agentAI;

        context.agentAI.aiBehavior.Behave(context);

        if (agentAI.inAttack || agentAI.cinematic || agentAI.actions || !agentAI.agent.enabled)
        {
            return;
        }

        UpdateStrafing(context);
        UpdateGroupBehavior(context);
    }
}
