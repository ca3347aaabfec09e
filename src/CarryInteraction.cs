/*
 * Coordinates the player picking up, carrying and putting down the collapsed companion by driving
 * both animators and moving the companion's transform. Init must run first to store both
 * characters and the player's hand bones. CarryCompanion sets the player's carry parameters. From
 * then on, Update polls the player's layer-0 state: in the grab state it hands the companion over,
 * matches root and hands with MatchTarget and turns carry sync on. LateUpdate then places the
 * companion between the player's hands each frame. Near the end of the drop state the companion is
 * put down, and InterruptCarry clears everything at any point.
 */
using UnityEngine;

public class CarryInteraction : MonoBehaviour
{
    Teseo player;
    Arianna companion;

    [Header("Companion match target")]
    public Transform grabStartPosition;
    public Vector3 targetPosWeight;
    public float targetRotWeight;
    public float carriedStartTime;
    public float carriedEndTime;

    [Header("Player hand match target")]
    public Vector3 playerPosWeight;
    public float playerRotWeight;
    /// <summary>
    /// Grab points found under the companion's hips and chest in StartCarryMatchTarget. The
    /// player's hands are matched to them, so they must be set before UpdateAnimator's hand
    /// matching reaches them.
    /// </summary>
    Transform leftHandPos;
    Transform rightHandPos;
    public float grabMatchStart;

    [Header("Carry Offsets")]
    public Vector3 offset;
    public Vector3 offsetAngle;

    [Header("Anim Sync")]
    public float dropEndTime;

    /// <summary>
    /// carryTime and grabStartTime are normalized times in the player's grab state, and dropEndTime
    /// is measured back from the end of the drop state.
    /// </summary>
    public float carryTime;
    public float grabStartTime;
    public float grabEndTime;

    [Header("Status")]
    public bool carrying;
    public bool isCarryingCompanion;
    public bool enableCarrySync;

    Transform rightHand;
    Transform leftHand;

    MatchTargetWeightMask weightMask;
    Vector3 matchPosition;
    Quaternion matchRotation;

    /// <summary>
    /// Set by InterruptCarry and cleared by the next CarryCompanion. While set, it blocks hand
    /// matching and carry sync.
    /// </summary>
    bool interrupted;

    public void Init(Teseo player, Arianna companion)
    {
        this.player = player;
        this.companion = companion;

        interrupted = false;
        isCarryingCompanion = false;
        carrying = false;

        rightHand = player.animator.GetBoneTransform(HumanBodyBones.RightHand);
        leftHand = player.animator.GetBoneTransform(HumanBodyBones.LeftHand);

        weightMask = new MatchTargetWeightMask();
    }

    /// <summary>
    /// Starts only when the companion is collapsed, no carry is requested or under way, and
    /// CompanionCanCarry agrees. ActionState 1 marks a pick-up, which UpdateAnimator checks before
    /// the hand-off.
    /// </summary>
    public void CarryCompanion()
    {
        if (companion.lifeless && !player.animator.GetBool(AnimatorStatics.Carry) 
            && !isCarryingCompanion && CompanionCanCarry())
        {
            carrying = true;
            interrupted = false;

            player.animator.SetBool(AnimatorStatics.Carry, true);
            player.animator.SetInteger(AnimatorStatics.ActionState, 1);

            player.animator.SetBool(AnimatorStatics.LanternOn, false);
            player.meleeManager.TurnOffLantern();

            player.meleeManager.useLantern = false;
            player.SheathWeapon();

            player.SetAction(PlayerAction.ACT_Carry);
        }
    }

    /// <summary>
    /// If the companion is really carried, it keeps Carry true and sets ActionState 0, and
    /// UpdateAnimator finishes the drop. If the hand-off hasn't happened yet, the whole carry is
    /// cancelled instead.
    /// </summary>
    public void DropCompanion()
    {
        if (companion.lifeless)
        {
            if (CompanionIsBeingCarried())
            {
                player.animator.SetBool(AnimatorStatics.Carry, true);
                player.animator.SetInteger(AnimatorStatics.ActionState, 0);
            }
            else
            {
                InterruptCarry();
            }
        }
    }

    /// <summary>
    /// Also cancels any target matching in progress and returns the companion's Carried parameter
    /// to 0.
    /// </summary>
    public void InterruptCarry()
    {
        enableCarrySync = false;
        carrying = false;

        player.UnsheathWeapon();

        player.animator.SetBool(AnimatorStatics.Carry, false);
        player.animator.SetInteger(AnimatorStatics.ActionState, 0);
        player.animator.InterruptMatchTarget();

        isCarryingCompanion = false;
        interrupted = true;

        CompanionStopCarrying();
    }

    void UpdateAnimator()
    {
        var animState = player.animator.GetCurrentAnimatorStateInfo(0);

        if (animState.shortNameHash == AnimatorStatics.Grabbing)
        {
            // The hand-off happens once, outside transitions and after carryTime. Afterwards
            // CompanionIsBeingCarried returns true, so this block doesn't repeat.
            if (!player.animator.IsInTransition(0)
                && animState.normalizedTime >= carryTime
                && !CompanionIsBeingCarried())
            {
                // And state is grabbing
                if (companion.isDead || companion.kidnapState != 0)
                {
                    // Something has stopped the carrying interaction
                    InterruptCarry();
                }
                else if (player.animator.GetInteger(AnimatorStatics.ActionState) == 1)
                {
                    // Transfer to Arianna
                    CompanionCarryFromGround();

                    // Companion match target
                    StartCarryMatchTarget();
                }
            }

            if (!interrupted && animState.normalizedTime >= grabStartTime)
            {
                // isMatchingTarget keeps a running match from being restarted every frame. Both
                // hands use the same mask and the window grabMatchStart..grabStartTime.
                if (!player.animator.IsInTransition(0) && !player.animator.isMatchingTarget)
                {
                    weightMask.positionXYZWeight = playerPosWeight;
                    weightMask.rotationWeight = playerRotWeight;
                    player.animator.MatchTarget(
                        leftHandPos.position,
                        leftHandPos.rotation,
                        AvatarTarget.LeftHand,
                        weightMask,
                        grabMatchStart,
                        grabStartTime
                    );

                    player.animator.MatchTarget(
                        rightHandPos.position,
                        rightHandPos.rotation,
                        AvatarTarget.RightHand,
                        weightMask,
                        grabMatchStart,
                        grabStartTime
                    );
                }

                // Carry sync turns on from grabStartTime, which can come before the hand-off.
                enableCarrySync = !interrupted;
            }
        }
        else if (animState.shortNameHash == AnimatorStatics.Carrying)
        {
            enableCarrySync = !interrupted;
        }
        else if (animState.shortNameHash == AnimatorStatics.Dropping
                    && isCarryingCompanion && animState.normalizedTime >= 1f - dropEndTime)
        {
            // This runs once the drop state is within dropEndTime of its end; dropEndTime 0.2
            // triggers at normalized time 0.8. Clearing isCarryingCompanion stops it from running
            // again.
            CompanionPutDownFromCarry();
            isCarryingCompanion = false;
            enableCarrySync = false;

            carrying = false;
            player.UnsheathWeapon();
        }
    }

    /// <summary>
    /// b is perpendicular to both the hand axis and up, so it is horizontal. An offset of (0.5,
    /// 0.1, 0.2) puts the companion midway between the hands, 0.1 higher and 0.2 along b. The
    /// rotation follows the player's facing, not the hands.
    /// </summary>
    void ComputeCarryMatchTarget()
    {
        Vector3 playerPos = player.cachedTransform.position;

        // Do not head in x axis
        Vector3 vector = leftHand.position - rightHand.position;
        Vector3 a = vector.normalized;
        Vector3 b = Vector3.Cross(a, Vector3.up);

        matchPosition = Vector3.Lerp(rightHand.position, leftHand.position, offset.x);
        matchPosition.y += offset.y;
        matchPosition += (b * offset.z);

        // Generate a rotation from the degrees given in the offset
        Quaternion r = Quaternion.Euler(offsetAngle);
        // Combine the rotation with the player's rotation, so additional logic can be written for the carry position
        matchRotation = player.cachedTransform.rotation * r;
    }

    private void Update()
    {
        UpdateAnimator();
    }

    /// <summary>
    /// Runs after the animation update, so the companion follows the hands as posed in this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (enableCarrySync)
        {
            SyncTargetPositionAndOrientation();
        }
    }

    void SyncTargetPositionAndOrientation()
    {
        ComputeCarryMatchTarget();
        // Update Arianna timeline
        companion.cachedTransform.position = matchPosition;
        companion.cachedTransform.rotation = matchRotation;
        // When the agent doesn't move the transform, Warp keeps the agent's own position in step
        // with the carried position.
        if (!companion.agent.updatePosition)
        {
            companion.agent.Warp(matchPosition);
        }
    }

    /// <summary>
    /// Sets Carried to 1 and matches the companion's root toward grabStartPosition within its
    /// current animation.
    /// </summary>
    public void StartCarryMatchTarget()
    {
        leftHandPos = companion.animator.GetBoneTransform(HumanBodyBones.Hips).Find("GrabLeftHand");
        rightHandPos = companion.animator.GetBoneTransform(HumanBodyBones.Chest).Find("GrabRightHand");

        companion.animator.SetInteger(AnimatorStatics.Carried, 1);

        weightMask.positionXYZWeight = targetPosWeight;
        weightMask.rotationWeight = targetRotWeight;

        var matchStart = grabStartPosition.position;
        var matchRot = grabStartPosition.rotation;
        companion.animator.MatchTarget(
            matchStart,
            matchRot,
            AvatarTarget.Root, weightMask,
            carriedStartTime,
            carriedEndTime
        );
    }

    /// <summary>
    /// Refuses when lifelessTimer is below 0.1 or within 0.1 of lifelessTime. It also waits until
    /// the Grounded-tagged animation has played through (normalizedTime &gt; 1) outside a
    /// transition.
    /// </summary>
    public bool CompanionCanCarry()
    {
        if (companion.isDead || !companion.lifeless
            || companion.lifelessTimer < 0.1f || companion.lifelessTimer > companion.lifelessTime - 0.1f)
        {
            return false;
        }
        else
        {
            var animState = companion.animator.GetCurrentAnimatorStateInfo(0);
            return !companion.animator.IsInTransition(0)
                && animState.normalizedTime > 1f
                && animState.tagHash == AnimatorStatics.Grounded;
        }
    }

    /// <summary>
    /// Stricter than CompanionIsBeingCarried: it requires being past halfway into the Carried state
    /// with no transition.
    /// </summary>
    public bool CompanionIsCarried()
    {
        var animState = companion.animator.GetCurrentAnimatorStateInfo(0);
        return !companion.animator.IsInTransition(0)
               && animState.normalizedTime > 0.5f
               && animState.shortNameHash == AnimatorStatics.Carried;
    }

    /// <summary>
    /// During a transition, the target state counts only while Carried is still 1, so a transition
    /// after a put-down or stop doesn't count.
    /// </summary>
    public bool CompanionIsBeingCarried()
    {
        if (isCarryingCompanion)
        {
            return true;
        }

        var animState = companion.animator.GetCurrentAnimatorStateInfo(0);
        if (!companion.animator.IsInTransition(0))
        {
            return (animState.shortNameHash == AnimatorStatics.Carried);
        }
        else
        {
            var nextAnimState = companion.animator.GetNextAnimatorStateInfo(0);

            return nextAnimState.shortNameHash == AnimatorStatics.Carried &&
                    companion.animator.GetInteger(AnimatorStatics.Carried) == 1;
        }
    }

    /// <summary>
    /// Sets isCarryingCompanion even when the companion object is inactive, so UpdateAnimator
    /// doesn't attempt the hand-off again.
    /// </summary>
    public void CompanionCarryFromGround()
    {
        isCarryingCompanion = true;
        if (companion.gameObject.activeSelf)
        {
            companion.animator.SetInteger(AnimatorStatics.Carried, 1);
            companion.StartCarry();
        }
    }

    /// <summary>
    /// Value 2 signals a put-down. CompanionStopCarrying uses 0 to cancel and also calls EndCarry.
    /// </summary>
    public void CompanionPutDownFromCarry()
    {
        if (companion.gameObject.activeSelf)
        {
            companion.animator.SetInteger(AnimatorStatics.Carried, 2);
        }
    }

    public void CompanionStopCarrying()
    {
        if (companion.gameObject.activeSelf)
        {
            companion.animator.SetInteger(AnimatorStatics.Carried, 0);
            companion.EndCarry();
        }
    }
}
