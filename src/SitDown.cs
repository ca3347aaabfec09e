/*
 * Handles the sit-down animator state for Arianna. On enter it disables her agent behaviours and
 * her interest sensor, stops the NavMeshAgent from moving the transform, and switches her to the
 * Sit state. On exit it re-enables the sensor and clears the input-disable flag. If a
 * MatchTargetHelper has been assigned, each update outside a transition aligns the chosen avatar
 * part to the helper's transform between its start and end times.
 */
using UnityEngine;

public class SitDown : StateMachineBehaviour
{
    public MatchTargetHelper matchTarget { get; set; }
    private MatchTargetWeightMask weightMask;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Arianna agent = animator.GetComponent<Arianna>();
        agent.DisableAgentBehaviours();
        agent.sitdown = true;
        agent.interestSensor.enabled = false;
        // Lets the animation move her instead of the agent. SitUp switches this back on.
        agent.agent.updatePosition = false;
        agent.ChangeState(AriannaState.Sit);

        //Position transition
        if(matchTarget!=null)
            weightMask = new MatchTargetWeightMask(matchTarget.bodyWeight, matchTarget.rotWeight);
        
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Experimental.Director.AnimatorControllerPlayable controller)
    {
        // Cleared so a later visit does not match to a stale target.
        matchTarget = null;
        Arianna agent = animator.GetComponent<Arianna>();
        agent.interestSensor.enabled = true;
        agent.ResetFlag(Arianna.DisableFlag.DisableInput);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        // weightMask is only built on enter. A helper assigned after entry is matched with
        // whatever mask already exists.
        if (matchTarget != null && !animator.IsInTransition(layerIndex))
        {
            animator.MatchTarget(matchTarget.cachedTransform.position, matchTarget.cachedTransform.rotation, matchTarget.avatarTarget, weightMask, matchTarget.startTime, matchTarget.endTime);
        }
    }
}
