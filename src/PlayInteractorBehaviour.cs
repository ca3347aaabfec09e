using UnityEngine;

public class PlayInteractor : MonoBehaviour{
    public Interactor interactorToPlay;
    public void PlayInteractorStart()
    {
        // Unset or already playing interactors are skipped, so re-entering the state does not
        // restart one.
        if (interactorToPlay != null && !interactorToPlay.isPlaying)
        {
            interactorToPlay.Play();
        }
    }
}

public class PlayInteractorBehaviour : StateMachineBehaviour
{
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Requires a PlayInteractor on the animator's object.
        animator.gameObject.GetComponent<PlayInteractor>().PlayInteractorStart();
    }
}
