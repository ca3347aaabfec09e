/*
 * Persists a chest as INACTIVE, CLOSED or OPENED in a ChestState object stored in the game data
 * under this object's key. The chest counts as opened when its interactable has been activated at
 * least once. Load restores the active flag and the activation count and disables further
 * interaction. Both Load and Start can snap the animator to the end of the open state, so a
 * reopened chest never replays its animation.
 */
using UnityEngine;

public class SaveChest : SaveObject
{
    public Interactable chestInteractable;

    public Animator chestAnimator;

    public string openStateName = "Open";
    public bool useMethod1 = false;

    protected override void Start()
    {
        // This covers chests that were marked opened by Load before the animator could be played.
        if (chestInteractable.activationsCount > 0)
        {
            OpenChest();
        }
    }
    
    public override void Load(SaveDataContext context)
    {
        // With no saved state, the chest keeps its scene setup.
        ChestState state = context.gameData.GetObject<ChestState>(key, null);

        if (state != null )
        {
            if(state.state == STATE.INACTIVE)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);

                if (state.state == STATE.OPENED)
                {
                    chestInteractable.activationsCount = 1;
                    chestInteractable.DisableInteraction();
                    // If the animator is not ready yet, the pose is not set here; Start applies it
                    // later because activationsCount is now 1.
                    if (chestAnimator.isInitialized && chestAnimator.isActiveAndEnabled)
                    {
                        OpenChest();
                    }
                }
            }
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
       // A ChestState is created and stored under the key only the first time; later saves update
       // the fields of the state object fetched here.
       ChestState state = context.gameData.GetObject<ChestState>(key, null);
        
       if(state == null)
        {
            state = context.factory.Create<ChestState>();
            context.gameData.SetObject(key, state);
        }

        if(!gameObject.activeSelf)
        {
            state.state = STATE.INACTIVE;
        }
        else
        {
            if (chestInteractable.activationsCount == 0)
            {
                state.state = STATE.CLOSED;
            }
            else
            {
                state.state = STATE.OPENED;
                // The stored hash is the hash of openStateName.
                state.animState = Animator.StringToHash(openStateName);
            }
        }
    }

    /// <summary>
    /// Play with normalized time 1 jumps to the end of the open state. Update(0) applies that pose
    /// at once. AlwaysAnimate makes sure the update evaluates even when the chest is off screen.
    /// CullCompletely then stops the animator from animating whenever it is not visible.
    /// </summary>
    void OpenChest()
    {
	    chestAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
	    chestAnimator.Play(Animator.StringToHash(openStateName),0,1);
	    chestAnimator.Update(0.0f);
	    chestAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
    }

    /// <summary>
    /// Returns the first missing reference it finds; when both are set, it returns a reminder about
    /// the chest's contents.
    /// </summary>
    protected override string InternalWarnings()
    {
        if(chestInteractable == null)
        {
            return "Must assign chest interactable";
        }
        if(chestAnimator == null)
        {
            return "Must assign chest animator";
        }
        return "If chest contains items or other interactable objects, please remember to setup the SaveObject on them";
    }

}
