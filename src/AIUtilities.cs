/*
 * Static helpers for an AI agent's steering, sensing and melee decisions, built on Unity physics
 * casts, NavMesh queries and the agent's context. No state is held, so each method works only from
 * its arguments. Visibility is layered: the field-of-view overload of CanSeeTarget rejects by
 * distance, then by view angle through CheckFieldOfView, and only then runs the three-point
 * linecast overload. Attack decisions combine InAttackRange, which reads an AgentAIContext, with
 * CanAttack and the averaged weapon costs from ComputeAttackStaminaAndRecoveryCost.
 */
using UnityEngine;
using UnityEngine.AI;


public static class AIUtilities
{
    /// <summary>
    /// Atan2 on the local x and z gives a signed yaw in degrees, positive to the right; a world
    /// direction equal to transform.right maps to local (1,0,0) and returns 90.
    /// </summary>
    public static float GetAngleFromForward(Transform transform, Vector3 worldDirection)
    {
        var local = transform.InverseTransformDirection(worldDirection);
        return Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
    }

    public static bool CheckFieldOfView(Vector3 direction, Vector3 forward, float fov)
    {
        var viewAngle = Vector3.Angle(forward, direction);
        return viewAngle > 0 && viewAngle < fov ? true : false;
    }

    public static void UpdateNavAgentDestination(NavMeshAgent agent, Vector3 position, int areaMask, float sampleMaxDist = 0.5f)
    {
        // Calls on a disabled agent or one off the navmesh are ignored.
        if (!agent.enabled || !agent.isOnNavMesh) return;
        NavMeshHit navMeshHit;
        // When the destination is off the navmesh, a nearby sampled point is passed to the agent
        // instead.
        if (!agent.SetDestination(position) && NavMesh.SamplePosition(position, out navMeshHit, sampleMaxDist, areaMask))
        {
            position = navMeshHit.position;
            agent.SetDestination(position);
        }
        agent.Resume();
    }

    public static Vector3 GetStraighNavMeshDestination(Transform transform, Vector3 position, int areaMask = -1)
    {
        NavMeshHit navMeshHit;
        // NavMesh.Raycast returns true when a navmesh edge blocks the straight path, and the hit
        // position is where the trace stopped, so the result is the farthest reachable point along
        // the line.
        if (NavMesh.Raycast(transform.position, position, out navMeshHit, areaMask))
            return navMeshHit.position;
        else
            return position;
    }

    public static RaycastHit GetSpherecastHit(Transform transform, float threshold, float radius, int groundLayers)
    {
        // The ray starts threshold above the pivot and travels 2 * threshold down, so it probes
        // from threshold above to threshold below the transform; on a miss the returned hit keeps
        // its default values with no collider.
        var ray = new Ray(transform.position + Vector3.up * threshold, -Vector3.up);
        var hit = new RaycastHit();
        Physics.SphereCast(ray, radius, out hit, threshold * 2, groundLayers);
        return hit;
    }

    public static float GetGroundDistance(Transform transform, float threshold, float radius, int groundLayers)
    {
        // Casting from radius above the pivot lets ground slightly above the feet still be found;
        // the cast reaches only 1 unit.
        var pos = transform.position + Vector3.up * radius;
        var ray = new Ray(pos, -Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1f, groundLayers))
        {
            // Positive when the transform is above the hit point.
            var d = transform.position.y - hit.point.y;
            return d;
        }
        return transform.position.y;
    }

    public static bool CanSeeTarget(Transform target, Transform origin, Vector3 top, Vector3 bottom, LayerMask obstacleLayer)
    {
        RaycastHit rayHit;
        // Visible only when none of the linecasts to the top, bottom and midpoint hits the
        // obstacle layer; the || stops at the first blocked line.
        var hit = !(Physics.Linecast(origin.position, top, out rayHit, obstacleLayer.value) ||
                   Physics.Linecast(origin.position, bottom, out rayHit, obstacleLayer.value) ||
                   Physics.Linecast(origin.position, (top + bottom) * 0.5f, out rayHit, obstacleLayer.value));

        return hit;
    }

    public static void CheckIsOnNavMesh(Invector.vCharacter character, NavMeshAgent agent)
    {
        // An enabled agent that has left the navmesh kills its character by setting health to
        // zero.
        if (!agent.isOnNavMesh && agent.enabled)
        {
            character.currentHealth = 0;
        }
    }

    public static bool CanSeeTarget(Transform target, Transform origin, float fieldOfView, float maxDistance, LayerMask obstacleLayer)
    {
        if (target == null) return false;

        var capsule = target.GetComponent<CapsuleCollider>();
        var direction = target.position - origin.position;

        // Comparing squared lengths avoids a square root: with maxDistance 10, a 12-unit direction
        // gives 144 > 100 and is rejected.
        if(direction.sqrMagnitude > maxDistance * maxDistance)
        {
            return false;
        }

        if(!CheckFieldOfView(direction, origin.forward, fieldOfView))
        {
            return false;
        }

        // The capsule's world bounds give the top and bottom points the linecast overload aims at.
        var bounds = capsule.bounds;
        var top = bounds.center + Vector3.up * bounds.extents.y;
        var bottom = bounds.center - Vector3.up * bounds.extents.y;
        return CanSeeTarget(target, origin, top, bottom, obstacleLayer);
    }

    public static bool CheckRandom(float chance)
    {
        var value = UnityEngine.Random.value;
        return value > 0 && value < chance;
    }

    public static float NormalizeAngle(float angle)
    {
        // Wraps only once: 270 becomes -90 and -200 becomes 160.
        if (angle > 180)
        {
            angle = angle - 360;
        }
        else if (angle < -180)
        {
            angle = angle + 360;
        }
        return angle;
    }

    public static bool InsideStrafeArea(Transform target, Transform origin, float fieldOfView, float strafeDistance, LayerMask obstacleLayer)
    {
        if (target == null) return false;

        var distance = Vector3.Distance(target.position, origin.position);
        // Counts as low only when the target is less than 1.5 units above the origin; any target
        // below passes.
        var lowPlatform = (target.position.y - origin.position.y) < 1.5f;

        return lowPlatform && distance <= strafeDistance;
    }

    public static bool IsLineOfSightFree(Transform targetTransform, Transform aimTransform, float maxDetectDistance)
    {
        var direction = targetTransform.position - aimTransform.position;
        var ray = new Ray(aimTransform.position, direction);

        // The mask holds only the aim object's own layer, so only colliders on that layer block
        // the sight line.
        var mask = 1 << aimTransform.gameObject.layer;

        if (Physics.Raycast(ray, maxDetectDistance, mask)) return false;

        return true;
    }

    public static Vector3 MoveInStrafeArea(AgentAI agentAI, float strafeRadius, float targetDistance, float side, float lookHead)
    {
        Vector3 direction;
        direction.x = side;
        direction.y = 0;
        direction.z = 0;

        if (targetDistance > strafeRadius)
        {
            direction.z = 1;
        }
        else if (targetDistance < strafeRadius)
        {
            direction.z = -1;
        }

        // The vector is scaled by its own magnitude rather than normalized: side 1 while farther
        // than strafeRadius gives (1,0,1), magnitude 1.414, and with lookHead 2 each component
        // becomes 2.83.
        var mag = direction.magnitude * lookHead;
        direction.x *= mag;
        direction.y *= mag;
        direction.z *= mag;

        // Rotating by the agent's rotation turns the local strafe offset into world space.
        return agentAI.cachedTransform.rotation * direction;
    }

    public static bool CanAttack(AgentAI agentAI)
    {
        // Needs the agent out of an attack, with no melee damage being applied and no action
        // running.
        return !agentAI.inAttack && !(agentAI.meleeManager.applyDamage || agentAI.actions);
    }

    public static bool InsideRange(float d, float rs, float re)
    {
        // Both ends are inclusive.
        return d >= rs && d <= re;
    }

    public static bool InAttackRange(AgentAIContext aiContext, float attackDistMod, bool ignoreDistance)
    {
        if (ignoreDistance)
            return aiContext.canSeeTarget;

        // The lower bound 0.3 rejects a target almost on top of the agent; attackRange 2 with
        // attackDistMod 0.5 accepts distances from 0.3 to 2.5.
        return aiContext.canSeeTarget && InsideRange(aiContext.targetDistance, 0.3f, aiContext.agentAI.attackRange + attackDistMod);
    }

    public static void ComputeAttackStaminaAndRecoveryCost(iMeleeManager meleeManager, bool strongAttack, ref float totalStamina, ref float totalDelay)
    {
        var lWeapon = meleeManager.LeftHandWeapon;
        totalStamina = 0;
        totalDelay = 0;
        var weaponCount = 0;

        // Defense-type weapons add neither stamina nor delay.
        if (lWeapon != null && lWeapon.meleeWeapon.meleeType != vMeleeWeapon.MeleeType.Defense)
        {
            if (strongAttack)
                totalStamina += lWeapon.meleeWeapon.staminaCost * lWeapon.meleeWeapon.strongMultiplier;
            else
                totalStamina += lWeapon.meleeWeapon.staminaCost;

            totalDelay += lWeapon.meleeWeapon.a_staminaRecoveryDelay;
            weaponCount++;
        }

        var rWeapon = meleeManager.RightHandWeapon;

        if (rWeapon != null && rWeapon.meleeWeapon.meleeType != vMeleeWeapon.MeleeType.Defense)
        {
            if (strongAttack)
                totalStamina += rWeapon.meleeWeapon.staminaCost * rWeapon.meleeWeapon.strongMultiplier;
            else
                totalStamina += rWeapon.meleeWeapon.staminaCost;

            totalDelay += rWeapon.meleeWeapon.a_staminaRecoveryDelay;
            weaponCount++;
        }

        // Averages over counted weapons: left cost 10 and right cost 20 in a normal attack give
        // 15; with none counted both outputs stay 0.
        if (weaponCount > 0)
        {
            totalStamina /= weaponCount;
            totalDelay /= weaponCount;
        }
    }
}
