/*
 * Plays an AnimationClip by sampling it every frame onto this component's own GameObject at
 * animTime. animTime advances with unscaled time, and only when updateTime is set. Play rewinds
 * the clip and enables the component, and Stop disables it. A missing clip or target also disables
 * the component, although the target is only checked and never sampled.
 */
using UnityEngine;

public class UIAnimationPlayer : MonoBehaviour {
    [SerializeField] AnimationClip animClip;
    public float speed;

    public float animTime;

    public bool updateTime;
    public bool disableOnAnimEnd;

    public GameObject target;

    public void Play(AnimationClip clip) {
        animTime = 0.0f;
        animClip = clip;
        enabled = true;
    }

    public void Stop() {
        enabled = false;
        animClip = null;
    }

    void Update() {
        if (animClip == null || target == null) {
            enabled = false;
            return;
        }
        // Clamping makes the final pose sample exactly at the clip's end even when the last step
        // overshoots.
        if (animTime > animClip.length) {
            animTime = animClip.length;
        }
        animClip.SampleAnimation(gameObject, animTime);
        AdvanceTime();
    }

    void AdvanceTime() {
        if (updateTime) {
            if (animTime < animClip.length) {
                animTime += Time.unscaledDeltaTime;
            }
            else {
                // Once the end is reached, enabled takes the value of disableOnAnimEnd. If that
                // value is false the component stops; if it is true the component keeps sampling
                // the last frame.
                enabled = disableOnAnimEnd;
            }
        }
    }

}
