/*
 * Moves Arianna along the agent's current destination, halting once the remaining path is shorter
 * than moveToStopDistance and switching to Lifeless when needed.
 */
using UnityEngine;
using UnityEngine.AI;

public class GotoAction : AriannaAction
{
  public override void OnEnter(Arianna arianna)
  {
    arianna.agent.stoppingDistance = arianna.moveToStopDistance;
  }

  public override void OnExit(Arianna arianna)
  {
  }

  public override bool OnUpdate(Arianna arianna, float deltaTime)
  {
    if (arianna.lifeless)
    {
      arianna.ChangeState(AriannaState.Lifeless);
      return true;
    }
    else if (arianna.agent.enabled == false || !arianna.agent.isOnNavMesh)
    {
      return true;
    }

    float distanceTarget = arianna.agent.remainingDistance;

    // stop or move towards the target position
    if (arianna.agent.remainingDistance < arianna.moveToStopDistance)
    {
      // Speed is set every frame, so a target that drifts away again brings back chaseSpeed.
      arianna.UpdateAgentSpeed(0f);
    }
    else
    {
      arianna.UpdateAgentSpeed(arianna.chaseSpeed);
    }

    return true;
  }
}
