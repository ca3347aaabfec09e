/*
 * Stores one character's hand IK targets, elbow hints and weights, and applies them to an Animator
 * on each IK pass. A master weight multiplies both hand weights, so FadeInIK, FadeOutIK or
 * SetWeight can fade the whole rig without touching the per-hand values. ApplyPoser loads targets
 * from a transform's children; ResetIK clears them.
 */
using UnityEngine;

public class IKHands
{
    public Transform leftHandTarget;
    public Transform rightHandTarget;
    public float leftHandWeight;
    public float rightHandWeight;

    public Transform ikHintLeft;
    public Transform ikHintRight;

    float ikMasterWeight;       // Additional weight to set/fade in/fade out the IK

    Animator animator;

    /// <summary>
    /// The master weight starts at 1, so hand weights apply unscaled until a fade changes it.
    /// </summary>
    public IKHands()
    {
        ikMasterWeight = 1.0f;
    }

    /// <summary>
    /// Children are read by index (0 left target, 1 right target, 2 left hint, 3 right hint), so
    /// the poser needs at least four children in that order.
    /// </summary>
    public void ApplyPoser(Transform poser)
    {
        leftHandTarget = poser.GetChild(0);
        rightHandTarget = poser.GetChild(1);
        ikHintLeft = poser.GetChild(2);
        ikHintRight = poser.GetChild(3);
    }

    public void ResetIK()
    {
        leftHandTarget = null;
        rightHandTarget = null;
        ikHintLeft = null;
        ikHintRight = null;
        rightHandWeight = 0.0f;
        leftHandWeight = 0.0f;
        ikMasterWeight = 1.0f;
    }

    public void SetWeight(float w)
    {
        ikMasterWeight = w;
    }
	
    public void FadeInIK(float deltaTime)
    {
        // The argument is added directly. If the caller passes frame time each frame, a fade from
        // 0 to 1 takes about one second. The result is clamped to 0–1.
        ikMasterWeight = Mathf.Clamp01(ikMasterWeight + deltaTime);
    }

    public void FadeOutIK(float deltaTime)
    {
        ikMasterWeight = Mathf.Clamp01(ikMasterWeight - deltaTime);
    }

    public void OnAnimatorIK(Animator animator)
    {
        // Effective weights: a hand weight of 0.8 with a master weight of 0.5 gives 0.4. A null
        // target skips that goal, so no IK is set for it here.
        float lhw = leftHandWeight * ikMasterWeight;
        float rhw = rightHandWeight * ikMasterWeight;

        // Set IK positions
        if (leftHandTarget != null)
        {
            animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandTarget.position);
            animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandTarget.rotation);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, lhw);
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, lhw);
        }

        if (rightHandTarget != null)
        {
            animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandTarget.position);
            animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandTarget.rotation);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, rhw);
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rhw);
        }

        // Elbow hints reuse the effective weight of the matching hand.
        if (ikHintLeft != null)
        {
            animator.SetIKHintPosition(AvatarIKHint.LeftElbow, ikHintLeft.position);
            animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, lhw);
        }

        if (ikHintRight != null)
        {
            animator.SetIKHintPosition(AvatarIKHint.RightElbow, ikHintRight.position);
            animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, rhw);
        }
    }
}
