/*
 * Holds Arianna in place, switching to Follow when forced following or hand-by-hand starts; on
 * entry the agent stops and her alone timer restarts.
 */
using UnityEngine;
using UnityEngine.AI;

public class StayAction : AriannaAction
{
  public override void OnEnter(Arianna arianna)
  {
    arianna.aloneTime = 0f;
    arianna.agent.Stop();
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
    else if (arianna.agent.enabled == false || !arianna.agent.isOnNavMesh || arianna.cinematic || arianna.companion.inRealWorld)
    {
      return true;
    }

    if (arianna.forceFollow || arianna.IsHandByHand)
    {
      arianna.ChangeState(AriannaState.Follow);
      return false;
    }

    arianna.UpdateAgentSpeed(0f);

    // Alone time is updated only while she is standing and farther than moveToCampfireDist from
    // the companion.
    if (!arianna.crouched && Vector3.Distance(arianna.companion.cachedTransform.position, arianna.cachedTransform.position) > arianna.moveToCampfireDist)
    {
      arianna.UpdateAlone();
    }

    return true;
  }

}
