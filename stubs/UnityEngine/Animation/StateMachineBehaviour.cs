// Stand-in for Unity's StateMachineBehaviour (with the Unity 5.x OnStateExit overload) and the Unity 5.x UnityEngine.Experimental.Director playables.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, Experimental.Director.AnimatorControllerPlayable controller) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }
}

namespace UnityEngine.Experimental.Director
{
    /// <summary>
    /// An empty struct in this stub, unlike the Unity struct, which exposes the controller's
    /// parameters and states.
    /// </summary>
    public struct AnimatorControllerPlayable
    {
    }

    public struct AnimationClipPlayable
    {
    }
}
