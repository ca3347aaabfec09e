/*
 * Plays randomly chosen interactors from a list, and an animator state behaviour triggers it on
 * state enter. Each of numInteractor rounds picks a random index. If that interactor is busy, the
 * round tries one neighbour instead.
 */
using UnityEngine;

public class RandomInteractor : MonoBehaviour{

    public Interactor[] interactorList;
    public int numInteractor = 1;

    public void PlayRandomInteractor()
    {
        // An empty list makes the whole call do nothing.
        if(interactorList.Length > 0)
        {
            for(int i=0;i< numInteractor; i++)
            {
                int random = Random.Range(0, interactorList.Length);
                if (!interactorList[random].isPlaying)
                {
                    interactorList[random].Play();
                }
                else
                {
                    // The next index is tried first, and the previous one only when the pick was
                    // the last index. For example, with 3 interactors, a busy pick at 2 falls back
                    // to 1. If the neighbour is also busy, that round plays nothing.
                    if (random + 1 < interactorList.Length)
                    {
                        random++;
                        if (!interactorList[random].isPlaying)
                        {
                            interactorList[random].Play();
                        }
                    }
                    else if (random > 0)
                    {
                        random--;
                        if (!interactorList[random].isPlaying)
                        {
                            interactorList[random].Play();
                        }
                    }
                }
            }
        }
    }
}

public class RandomInteractorAIBehavior : StateMachineBehaviour
{
    /// <summary>
    /// Found on the animator's object the first time the state is entered and reused after that.
    /// </summary>
    private RandomInteractor randomInteractorManager;

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        startRandomize(animator);
    }

    void startRandomize(Animator animator)
    {
        if(randomInteractorManager == null)
        {
            randomInteractorManager = animator.GetComponent<RandomInteractor>();
        }
        randomInteractorManager.PlayRandomInteractor();
    }

}
