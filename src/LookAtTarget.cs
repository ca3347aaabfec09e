using UnityEngine;
using Invector;

/// <summary>
/// Head and body look-at that is clamped to an angle range and relative to the character's facing.
/// </summary>
[System.Serializable]
public class LookAtTarget
{
    [SerializeField]
    float lookAtTargetWeight;                  // Overall weight for all lookAt
    [SerializeField]
    float lookAtHeadWeight;                    // Weight for head lookAt
    [SerializeField]
    float lookAtBodyWeight;                  // Weight for body lookAt
    [SerializeField]
    float lookAtClamp;
    [SerializeField]
    float lookAtDistance;
    [SerializeField]
    Vector2 minAngle;
    [SerializeField]
    Vector2 maxAngle;

    float _currentHeadWeight;                       // Local weight for head lookAt
    Transform lookAtTransform;                      // LookAtTransform -> object tranform to look at (ej: look at others)
    Vector3 lookAtPos;                              // LookAtPosition -> local position

    public LookAtTarget()
    {
    }

    public void ResetLookAt()
    {
        lookAtTransform = null;
        _currentHeadWeight = 0.0f;
    }

    public void SetLookAtTarget(Transform transform)
    {
        lookAtTransform = transform;
    }

    public void OnAnimatorIK(Animator animator)
    {
        var spine = animator.GetBoneTransform(HumanBodyBones.Head);
        var fwd = animator.transform;

        Vector3 diff = Vector3.zero;

        if (lookAtTransform != null)
        {
            // The direction is taken from the head bone, so the limits are set around where the
            // eyes are.
            diff = lookAtTransform.position - spine.position;

            // The rotation is made local to the character, so the min and max angles are relative
            // to its facing rather than to the world.
            var localRot = Quaternion.Inverse(fwd.rotation) * Quaternion.LookRotation(diff);
            // Angles are normalised to a signed range first, so that 350 degrees is clamped as
            // -10.
            var angles = vExtensions.NormalizeAngle(localRot.eulerAngles);
            angles.x = Mathf.Clamp(angles.x, minAngle.x, maxAngle.x);
            angles.y = Mathf.Clamp(angles.y, minAngle.y, maxAngle.y);
            var rot = Quaternion.AngleAxis(angles.y, fwd.up) * Quaternion.AngleAxis(angles.x, fwd.right);
            // diff becomes a unit vector here, so its squared length is 1 whenever there is a
            // target.
            diff = rot * fwd.forward;
            // The look point is placed at a fixed distance along the clamped direction, not at the
            // target itself.
            lookAtPos = spine.position + diff * lookAtDistance;
        }
        
        var dist = diff.sqrMagnitude;

        // With a target, dist is always 1, so the weight eases toward 1; with no target it eases
        // toward 0, while lookAtPos keeps its last value.
        if (dist > 0 && dist < 20)
        {
            _currentHeadWeight = Mathf.Lerp(_currentHeadWeight, 1, Time.deltaTime * 2.0f);
        }
        else
        {
            _currentHeadWeight = Mathf.Lerp(_currentHeadWeight, 0, Time.deltaTime * 2.0f);
        }

        // If the angle is OK set LookAt towards target
        animator.SetLookAtWeight(_currentHeadWeight * lookAtTargetWeight, lookAtBodyWeight, lookAtHeadWeight);
        animator.SetLookAtPosition(lookAtPos);
    }

}
