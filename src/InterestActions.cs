/*
 * Sends Arianna to the nearest interest object with input disabled, forced following cancelled and
 * further interests switched off. OnUpdate steers toward the object or its nearest anchor, stops
 * within moveToStopDistance and calls OnReachedCenter once. It drops the interest when she
 * crouches or the object is gone.
 */
using UnityEngine;
using UnityEngine.AI;

public class InterestActions : AriannaAction
{
  private bool recomputePath;
  private bool interestPointReached;

  public override void OnEnter(Arianna arianna)
  {
    arianna.interestObject = arianna.interestSensor.GetNearest();

    arianna.SetFlag(Arianna.DisableFlag.DisableInput);
    arianna.forceFollow = false;
    arianna.interestSensor.EnableInterests(false);

    NavMeshHit hit;

    Vector3 destination;

    // If the object's position is not within 0.5 of the NavMesh, the same position is still used,
    // but recomputePath makes the first update retarget its nearest anchor.
    bool ok = NavMesh.SamplePosition(arianna.interestObject.cachedTransform.position, out hit, 0.5f, NavMesh.AllAreas);

    if (ok)
    {
      destination = arianna.interestObject.cachedTransform.position;
      recomputePath = false;
    }
    else
    {
      recomputePath = true;
      destination = arianna.interestObject.cachedTransform.position;
    }

    arianna.ResetBreathless();
    arianna.SetDestination(destination);

    arianna.agent.stoppingDistance = arianna.moveToStopDistance;
    interestPointReached = false;

    if (arianna.IsHandByHand)
    {
      arianna.companion.actionHbH.StopInteraction();
    }
  }

  public override void OnExit(Arianna arianna)
  {
    arianna.interestObject = null;
  }

  public override bool OnUpdate(Arianna arianna, float deltaTime)
  {
    if (arianna.lifeless)
    {
      arianna.ChangeState(AriannaState.Lifeless);
      return true;
    }
    else if (arianna.agent.enabled == false || !arianna.agent.isOnNavMesh || arianna.cinematic)
    {
      return true;
    }

    if (arianna.crouched || arianna.interestObject == null)
    {
      arianna.StopInterest();
      return false;
    }

    Debug.DrawLine(arianna.cachedTransform.position, arianna.agent.destination);

    float distanceTarget = arianna.agent.remainingDistance;

    var bounds = arianna.interestObject.objectCollider.bounds;

    NavMeshHit hit;

    // Try to recompute route if the recompute flag is set or the object is not being targeted at a far distance
    if (recomputePath || (!arianna.agent.hasPath && bounds.SqrDistance(arianna.cachedTransform.position) > 9f))
    {
      // Recomputes when flagged, or when there is no path and she is over 3 units (squared 9) from
      // the object's bounds. NavMesh.Raycast returns true when blocked, so she heads to the
      // blocking point; otherwise she goes straight to the anchor.
      if (NavMesh.Raycast(arianna.cachedTransform.position, arianna.interestObject.GetNearestAnchor(arianna), out hit, NavMesh.AllAreas))
      {
        recomputePath = false;
        arianna.SetDestination(hit.position);
      }
      else
      {
        recomputePath = false;
        arianna.SetDestination(arianna.interestObject.GetNearestAnchor(arianna));
      }
    }

    // pathPending is checked because remainingDistance is not yet valid while a path is being
    // computed; the reached flag makes OnReachedCenter fire only once.
    if (!recomputePath && !arianna.agent.pathPending && arianna.agent.remainingDistance < arianna.moveToStopDistance)
    {
      arianna.UpdateAgentSpeed(0f);

      if (!interestPointReached)
      {
        arianna.interestObject.OnReachedCenter(arianna);
      }

      interestPointReached = true;
    }
    else
    {
      arianna.UpdateAgentSpeed(arianna.chaseSpeed);
    }

    return true;
  }
}
