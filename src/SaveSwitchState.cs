/*
 * Persists a switch's animator state as the short name hash of layer 0 under the object's key,
 * with -1 meaning the GameObject is inactive. An inactive or uninitialized animator cannot report
 * its state, so OnDisable caches the last one in lastAnimation. currentAnimation is fed by the
 * AnimatorStateChange behaviour and only signals that some state change has been seen. On load,
 * the saved state is played at its end so the switch shows its final pose.
 */
using UnityEngine;

public class SaveSwitchState : SaveObject, AnimatorStageListener {

    int lastAnimation;
    int currentAnimation;
    Animator animator;

    /// <summary>
    /// GetAnimation returns 0 when there is no ready animator, and in that case the earlier cached
    /// value is kept.
    /// </summary>
    void OnDisable()
    {
        // Save last animation state 
        int lastAnim = GetAnimation(gameObject.GetComponent<Animator>());
        if (lastAnim != 0)
        {
            lastAnimation = lastAnim;
        }
    }

    protected override void Start()
    {
        animator = gameObject.GetComponent<Animator>();
        // Requires an Animator on this GameObject with an AnimatorStateChange behaviour, or this
        // line throws.
        animator.GetBehaviour<AnimatorStateChange>().listener = this;

        if (startActive)
            Load();
    }

    public void OnAnimatorStateChange(int animatorState)
    {
        currentAnimation = animatorState;
    }

    public override void Load(SaveDataContext context)
    {
        int state = 0;
        if (context.gameData.LoadInt(key, ref state))
        {

            if (state == -1)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                // The cache is cleared so a stale state from before the load is not saved again.
                lastAnimation = 0;
                // Normalized time 1 jumps straight to the end of the saved state.
                if (animator != null && animator.isInitialized)
                    animator.Play(state, 0, 1f);
            }
        }
    }

    protected override void SaveWithContext(SaveDataContext context)
    {
        if (!gameObject.activeSelf)
        {
            context.gameData.SetInt(key, -1);
        }
        else
        {
            // When a parent is inactive, the animator cannot be read, so the cached lastAnimation
            // is saved instead.
            if (gameObject.activeInHierarchy)
            {
                int state = GetAnimation(gameObject.GetComponent<Animator>());
                // If no state can be read and no change was ever reported, nothing is written and
                // the earlier saved value stays.
                if (state != 0)
                    context.gameData.SetInt(key, state);
                else if (currentAnimation != 0)
                    context.gameData.SetInt(key, lastAnimation);
            }
            else if (currentAnimation != 0)
            {
                context.gameData.SetInt(key, lastAnimation);
            }
        }
    }

    /// <summary>
    /// Returns 0 for a missing or uninitialized animator; callers treat 0 as no state.
    /// </summary>
    int GetAnimation(Animator anim)
    {
        if (anim != null && anim.isInitialized)
            return anim.GetCurrentAnimatorStateInfo(0).shortNameHash;
        return 0;
    }
}
