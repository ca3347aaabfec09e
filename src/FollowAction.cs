/*
 * Keeps Arianna with the companion using one of three modes chosen each update: hand-by-hand,
 * forced following or ordinary following. OnUpdate first hands off to the Lifeless or Stay state
 * when needed and skips frames where the agent cannot act. It then stores the direction and
 * distance to the companion in fields that the hand-by-hand and forced modes read.
 */
using UnityEngine;
using UnityEngine.AI;

public class FollowAction : AriannaAction
{
  private bool hasMoved;
  private Vector3 lastTargetPosition;
  private Vector3 direction;
  private float distance;

  public override void OnEnter(Arianna arianna)
  {
    arianna.agent.enabled = true;
    arianna.interestSensor.enabled = true;

    hasMoved = false;
    lastTargetPosition = arianna.cachedTransform.position;
  }

  public override void OnExit(Arianna arianna)
  {
  }

  /// <summary>
  /// Aims at a point rightOffset to the companion's right. Past MoveThr and with the player faster
  /// than 1, she is also pulled straight toward a point backOffset behind it, bypassing the agent.
  /// </summary>
  void HandbyHand(Arianna arianna)
  {
    Transform player = arianna.companion.cachedTransform;

    Vector3 targetPosition = player.position;
    Vector3 endOffset = targetPosition + player.right * arianna.rightOffset;

    arianna.agent.stoppingDistance = 0.2f;
    arianna.agent.angularSpeed = arianna.HbHAngular;
    arianna.agent.speed = arianna.averagePlayerSpeed;

    if (distance > arianna.MoveThr)
    {
      if (arianna.averagePlayerSpeed > 1f)
      {

        Vector3 newPosition = Vector3.Lerp(arianna.cachedTransform.position, endOffset - player.forward * arianna.backOffset, arianna.ClampAlpha * Time.deltaTime);

        arianna.cachedTransform.position = newPosition;
      }
    }

    arianna.SetDestination(endOffset);
  }

  void ForceFollow(Arianna arianna)
  {
    Transform player = arianna.companion.cachedTransform;

    Vector3 targetPosition = player.position;
    Vector3 endOffset = targetPosition + player.right * arianna.rightOffset;

    arianna.agent.speed = arianna.chaseSpeed;
    arianna.agent.stoppingDistance = arianna.followStopDistance;
    arianna.agent.angularSpeed = 180f;

    // direction divided by distance is a unit vector, so the goal moves followStopDistance back
    // toward Arianna; with a stop distance of 2 it ends 2 units short of the offset point.
    endOffset -= direction * arianna.followStopDistance / distance;

    AIUtilities.UpdateNavAgentDestination(arianna.agent, endOffset, arianna.walkableArea, 0.5f);
  }

  void FollowPlayer(Arianna arianna)
  {
    var position = arianna.companion.transform.position;
    Vector3 delta = position - lastTargetPosition;
    var deltaSqrMagnitude = delta.sqrMagnitude;

    // Re-paths only after the companion has moved deltaBeforeMove from the last target, compared
    // squared: with 1, a 0.8-unit step does nothing. The goal is followDistance short of the
    // companion on the line from Arianna.
    if (deltaSqrMagnitude >= arianna.deltaBeforeMove * arianna.deltaBeforeMove)
    {
      Vector3 moveDirection = position - arianna.cachedTransform.position;
      moveDirection.Normalize();

      var destination = position - moveDirection * arianna.followDistance;
      AIUtilities.UpdateNavAgentDestination(arianna.agent, destination, arianna.walkableArea, 0.5f);

      lastTargetPosition = position;
      hasMoved = true;
    }
    else if (hasMoved)
    {
      // Once within followDistance after a move, the agent stops and the current companion
      // position becomes the new reference.
      if ((position - arianna.cachedTransform.position).magnitude < arianna.followDistance)
      {
        hasMoved = false;
        lastTargetPosition = position;
        arianna.agent.Stop();
      }
    }

    arianna.agent.stoppingDistance = arianna.followStopDistance;
    arianna.agent.angularSpeed = 180f;
    arianna.UpdateAgentSpeed(arianna.chaseSpeed);
  }

  public override bool OnUpdate(Arianna arianna, float deltaTime)
  {
    if (arianna.lifeless)
    {
      arianna.ChangeState(AriannaState.Lifeless);
      return true;
    }
    else if (arianna.companion.inRealWorld)
    {
      arianna.ChangeState(AriannaState.Stay);
      return true;
    }

    if (arianna.cinematic || arianna.crouched || arianna.customAction != 0 || arianna.agent.enabled == false || !arianna.agent.isOnNavMesh)
    {
      return true;
    }

    direction = arianna.companion.cachedTransform.position - arianna.cachedTransform.position;
    distance = direction.magnitude;

    if (arianna.IsHandByHand)
    {
      HandbyHand(arianna);
    }
    else
    {
      if (arianna.forceFollow)
      {
        ForceFollow(arianna);
      }
      else
      {
        FollowPlayer(arianna);
      }
    }

    arianna.UpdateInterest();

    return true;
  }

}
