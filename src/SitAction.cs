/*
 * Keeps Arianna seated while the agent no longer moves her transform. She stands up once she is
 * fully in the sit loop and the companion is farther than distanceBeforeFollow, or following is
 * forced.
 */
using UnityEngine;

public class SitAction : AriannaAction
{
  public override void OnEnter(Arianna arianna)
  {
    arianna.agent.updatePosition = false;
  }

  public override bool OnUpdate(Arianna arianna, float deltaTime)
  {
    AnimatorStateInfo currentBaseState = arianna.animator.GetCurrentAnimatorStateInfo(0);

    if (!arianna.animator.IsInTransition(0))
    {
      if (currentBaseState.shortNameHash == AnimatorStatics.SitDownLoop && arianna.sitdown)
      {
        if (arianna.companionDistance > arianna.distanceBeforeFollow || arianna.forceFollow)
        {
          arianna.SitUp();
        }
      }
    }

    return true;
  }

  public override void OnExit(Arianna arianna)
  {
    arianna.agent.updatePosition = true;
  }
}
