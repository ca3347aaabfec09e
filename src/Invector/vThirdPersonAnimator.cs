/*
 * Moves data both ways between the character's motor state and its Animator. UpdateAnimator runs a
 * fixed chain each call: LayerControl reads the base and upper-body layer states and turns state
 * tags and short-name hashes into flags such as hitReaction, climbing and usingLadder. The later
 * steps read those flags and baseLayerInfo to switch gravity and collision, run target matching,
 * or end rolls and dashes. The chain closes by writing locomotion parameters and handling death.
 * The public trigger methods only set animator parameters and triggers. InitLayers must run before
 * UpdateAnimator, or all three layer indexes stay 0 and every layer call falls on layer 0.
 */
using UnityEngine;

namespace Invector
{
    // animations
    public abstract class vThirdPersonAnimator : vThirdPersonMotor
    {
        /// <summary>
        /// Filled on every UpdateAnimator call by LayerControl from the layer at upperBodyLayer.
        /// </summary>
        [System.NonSerialized]
        public AnimatorStateInfo upperBodyInfo;

        [System.NonSerialized]
        public AnimatorStateInfo fullBody;

        /// <summary>
        /// Position and rotation that MatchTarget pulls the climb-up and ladder-entry animations
        /// toward.
        /// </summary>
        [System.NonSerialized]
        public Transform matchTargetTransform;

        /// <summary>
        /// Resolved by layer name in InitLayers; Unity's GetLayerIndex returns -1 when no layer has
        /// that name.
        /// </summary>
        protected int baseLayer, upperBodyLayer, fullbodyLayer;
        /// <summary>
        /// Cached once per call in LayerControl, so every later step in the same call sees the same
        /// transition state.
        /// </summary>
        private bool baseLayerTransition;
        /// <summary>
        /// When set, RollAnimation ends a roll itself once the base layer starts moving to a state
        /// not tagged Roll; when clear, RollAnimation never calls FinishRolling.
        /// </summary>
        public bool PIANO_B;

        /// <summary>
        /// Zeroes the locomotion blend parameters so the blend trees add no movement. It turns off
        /// gravity and makes the capsule a trigger, so scripted climb and ladder motion is not
        /// blocked by colliders; EnableGravityAndCollision reverses this.
        /// </summary>
        protected void DisableGravityAndCollision()
        {
            animator.SetFloat(AnimatorStatics.Direction, 0);
            animator.SetFloat(AnimatorStatics.Speed, 0);
            animator.SetFloat(AnimatorStatics.VerticalVelocity, 0);
            _rigidbody.useGravity = false;
            capsuleCollider.isTrigger = true;
        }

        /// <summary>
        /// Called on every frame of the state, so it restores physics on the first frame at or past
        /// the threshold: with 0.9, a time of 0.85 does nothing and 0.91 restores.
        /// </summary>
        protected void EnableGravityAndCollision(float normalizedTime)
        {
            if (baseLayerInfo.normalizedTime >= normalizedTime)
            {
                capsuleCollider.isTrigger = false;
                _rigidbody.useGravity = true;
            }
        }

        /// <summary>
        /// These strings must match the layer names in the animator controller.
        /// </summary>
        protected void InitLayers()
        {
            baseLayer = animator.GetLayerIndex("Base Layer");
            upperBodyLayer = animator.GetLayerIndex("UpperBody");
            fullbodyLayer = animator.GetLayerIndex("FullBody");
        }

        /// <summary>
        /// The order matters: LayerControl must come first because each later step reads the
        /// baseLayerInfo and flags it sets in the same call.
        /// </summary>
        protected void UpdateAnimator()
        {
            if (animator == null || !animator.enabled) return;
            LayerControl();
            RollAnimation();
            DashAnimation();
            ClimbUpAnimation();
            LadderAnimation();
            HitReactionAnimation();
            HitRecoilAnimation();
            // moveset, attack and defense parameters
            ATK_DEF_Animation();
            // regular locomotion
            LocomotionAnimation();
            DeadAnimation();
        }

        /// <summary>
        /// The hit flags also become true while the base layer is blending into a HitReaction- or
        /// HitRecoil-tagged state, so they switch on at the start of the transition rather than
        /// after it. The upper-body weight eases by a Lerp factor of Time.deltaTime*4; at 60 fps
        /// that is about 0.067, closing roughly 6.7% of the remaining gap each frame. During
        /// cinematics the weight is set straight to 0.
        /// </summary>
        void LayerControl()
        {
            baseLayerTransition = animator.IsInTransition(baseLayer);
            AnimatorStateInfo nextBaseLayerInfo = animator.GetNextAnimatorStateInfo(baseLayer);
            baseLayerInfo = animator.GetCurrentAnimatorStateInfo(baseLayer);
            upperBodyInfo = animator.GetCurrentAnimatorStateInfo(upperBodyLayer);
            //--------------------------------------
            hitReaction = baseLayerInfo.tagHash == AnimatorStatics.HitReaction || (baseLayerTransition && nextBaseLayerInfo.tagHash == AnimatorStatics.HitReaction); // check if used hit reaction
            hitRecoil = baseLayerInfo.tagHash == AnimatorStatics.HitRecoil || (baseLayerTransition && nextBaseLayerInfo.tagHash == AnimatorStatics.HitRecoil); // check if used hit recoil
            climbing = (baseLayerInfo.shortNameHash == AnimatorStatics.ClimbUp);  // check if is climbing up
            usingLadder = baseLayerInfo.tagHash == AnimatorStatics.Ladder;         // check if is using ladder
            usingRope = (baseLayerInfo.shortNameHash == AnimatorStatics.ClimbRope);         // check if is using rope
            // The character can only be caught by traps while neither hit flag is set.
            affectedByTraps = !(hitRecoil || hitReaction);                   // check if can get caught by traps
            //--------------------------------------
            float weight = animator.GetLayerWeight(upperBodyLayer);
            // disable the upper body layer if is cinematic
            if (cinematic)
                animator.SetLayerWeight(upperBodyLayer, 0);
            // fade out the upper body layer on hit reaction or stun
            else if (hitReaction || stunned)
                animator.SetLayerWeight(upperBodyLayer, Mathf.Lerp(weight, 0f, Time.deltaTime * 4));
            else
                animator.SetLayerWeight(upperBodyLayer, Mathf.Lerp(weight, 1f, Time.deltaTime * 4));
        }

        /// <summary>
        /// Speed and Direction use a 0.25 damp time so the blend trees change smoothly, while the
        /// ground and strafe values are written directly. VerticalVelocity is only written in the
        /// air, so after landing it keeps its last airborne value until DisableGravityAndCollision
        /// zeroes it.
        /// </summary>
        void LocomotionAnimation()
        {
            float delta = Time.fixedDeltaTime;

            animator.SetBool(AnimatorStatics.OnGround, onGround);
            animator.SetBool(AnimatorStatics.Strafing, strafing);
            animator.SetFloat(AnimatorStatics.GroundDist, groundDistance);
            animator.SetFloat(AnimatorStatics.Speed, speed, 0.25f, delta);
            animator.SetFloat(AnimatorStatics.Direction, direction, 0.25f, delta);

            if (!onGround)
                animator.SetFloat(AnimatorStatics.VerticalVelocity, verticalVelocity);
        }

        /// <summary>
        /// Runs on every call while dead, so ResetState is triggered every frame. AlwaysAnimate
        /// keeps the death playing even when the renderer is culled. deadTriggered makes
        /// OnFinishedDeadAnimation fire once, when the Dead state reaches 99% of its length.
        /// </summary>
        void DeadAnimation()
        {
            if (!isDead) return;

            lockMovement = true;
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            ResetActionsAndVars();

            animator.SetTrigger(AnimatorStatics.ResetState);
            animator.SetInteger(AnimatorStatics.Knockdown, 0);

            if (baseLayerInfo.shortNameHash == AnimatorStatics.Dead && baseLayerInfo.normalizedTime >= 0.99f && !deadTriggered)
            {
                deadTriggered = true;
                OnFinishedDeadAnimation();
            }
        }

        /// <summary>
        /// Gravity and collision stay off for the first 90% of the climb, except while blending.
        /// The left hand is matched on Y and Z only (X weight 0, no rotation) over the first 30% of
        /// the clip, and physics returns at 90%.
        /// </summary>
        void ClimbUpAnimation()
        {
            if (!climbing) return;
            if (baseLayerInfo.normalizedTime < 0.9f && !baseLayerTransition)
            {
                DisableGravityAndCollision();
            }

            if (!ReferenceEquals(matchTargetTransform, null))
            {
                MatchTarget(matchTargetTransform.position, matchTargetTransform.rotation, AvatarTarget.LeftHand,
                          new MatchTargetWeightMask(new Vector3(0f, 1f, 1f), 0f/* rotation weight */), 0, 0.3f);
            }

            EnableGravityAndCollision(0.9f);
        }

        /// <summary>
        /// exitLadder is reset to 0 whenever the base state is not tagged Ladder.
        /// </summary>
        void LadderAnimation()
        {
            if (!usingLadder) exitLadder = 0;
            LadderBottom();
            LadderTop();
        }

        /// <summary>
        /// During the first quarter of the bottom entry, the root is matched on X and slightly on Z
        /// (weight 0.1) with no height. From 0.25 to 0.7 the full position is matched, and rotation
        /// is never matched. Leaving from the bottom restores physics from 10% of the exit state.
        /// </summary>
        void LadderBottom()
        {
            if (baseLayerInfo.shortNameHash == AnimatorStatics.EnterLadderBottom)
            {
                speed = 0;
                if (!baseLayerTransition)
                {
                    DisableGravityAndCollision();
                }

                if (baseLayerInfo.normalizedTime < 0.25f && !animator.IsInTransition(0))
                {
                    MatchTarget(matchTargetTransform.position, matchTargetTransform.rotation, AvatarTarget.Root,
                           new MatchTargetWeightMask(new Vector3(1f, 0f, 0.1f), 0f/* rotation weight */), 0f, 0.25f);
                }
                else if (!animator.IsInTransition(0))
                {
                    MatchTarget(matchTargetTransform.position, matchTargetTransform.rotation, AvatarTarget.Root,
                          new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 0f/* rotation weight */), 0.25f, 0.7f);
                }
            }

            if (baseLayerInfo.shortNameHash == AnimatorStatics.ExitLadderBottom)
            {
                EnableGravityAndCollision(0.1f);
            }
        }

        /// <summary>
        /// Same two-phase match as LadderBottom, but with rotation weight 1, so the character also
        /// turns to matchTargetTransform's rotation. Leaving from the top waits until 80% before
        /// restoring physics.
        /// </summary>
        void LadderTop()
        {
            if (baseLayerInfo.shortNameHash == AnimatorStatics.EnterLadderTop)
            {
                speed = 0;
                if (!baseLayerTransition)
                {
                    DisableGravityAndCollision();
                }
                if (baseLayerInfo.normalizedTime < 0.25f && !animator.IsInTransition(0))
                {
                    MatchTarget(matchTargetTransform.position, matchTargetTransform.rotation, AvatarTarget.Root,
                           new MatchTargetWeightMask(new Vector3(1f, 0f, 0.1f), 1f),
                           0f, 0.25f);
                }
                else if (!animator.IsInTransition(0))
                {
                    MatchTarget(matchTargetTransform.position, matchTargetTransform.rotation, AvatarTarget.Root,
                          new MatchTargetWeightMask(new Vector3(1, 1, 1), 1f),
                          0.25f, 0.7f);
                }
            }

            if (baseLayerInfo.shortNameHash == AnimatorStatics.ExitLadderTop)
            {
                EnableGravityAndCollision(0.8f);
            }
        }

        /// <summary>
        /// While the state is tagged Roll and verticalVelocity is at least 1, velocity is projected
        /// onto the ground plane so the character slides along slopes.
        /// </summary>
        void RollAnimation()
        {
            if (baseLayerInfo.tagHash == AnimatorStatics.Roll)
            {
                // slide on slopes while rolling
                if (verticalVelocity >= 1.0f)
                    _rigidbody.velocity = Vector3.ProjectOnPlane(_rigidbody.velocity, groundHit.normal);
                // rotated toward lockOn target while rolling
                if (!ReferenceEquals(lockOnTarget, null))
                    RollAroundTarget();

                if (PIANO_B)
                {
                    // The exit transition has no input condition, so the roll ends on the first
                    // frame the base layer moves toward a state not tagged Roll.
                    if (rolling && animator.IsInTransition(baseLayer))
                    {
                        // the exit transition has no input condition, so wait for the transition and check the next state
                        if (animator.GetNextAnimatorStateInfo(baseLayer).tagHash != AnimatorStatics.Roll)
                        {
                            FinishRolling();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only acts when RollDirection is nonzero. It turns at most 10 degrees per call toward the
        /// target on the horizontal plane. The dist &gt; 0.01 check avoids a zero look direction
        /// and dividing by almost zero.
        /// </summary>
        void RollAroundTarget()
        {
            if (animator.GetInteger(AnimatorStatics.RollDirection) != 0)
            {
                Vector3 dir = lockOnTarget.position - cachedTransform.position;
                dir.y = 0f;
                var dist = dir.magnitude;

                if (dist > 0.01f)
                {
                    var rot = Quaternion.LookRotation(dir, Vector3.up);
                    cachedTransform.rotation = Quaternion.RotateTowards(cachedTransform.rotation, rot, 10);
                    var lateralMinDist = lockOnTargetRadius + roll.lateralMinDist;
                    if (dist < lateralMinDist)
                    {
                        // dir points from the player to the target, so v lies on that line exactly
                        // lateralMinDist from the target, on the player's side. For example, with
                        // dist 1 and lateralMinDist 2, v is 2 units away, and the position eases
                        // toward it.
                        Vector3 v = lockOnTarget.position - dir * lateralMinDist / dist;
                        cachedTransform.position = Vector3.Lerp(cachedTransform.position, v, Time.deltaTime * 2);
                    }
                }
            }
        }

        /// <summary>
        /// In the Dash state the full-body layer is held at weight 0 while dashing, and the dash
        /// ends on the first frame the base layer starts a transition.
        /// </summary>
        void DashAnimation()
        {
            if (baseLayerInfo.shortNameHash == AnimatorStatics.Dash)
            {
                if (dashing)
                    animator.SetLayerWeight(fullbodyLayer, 0);

                // slide on slopes while dashing
                if (verticalVelocity >= 1.0f)
                    _rigidbody.velocity = Vector3.ProjectOnPlane(_rigidbody.velocity, groundHit.normal);

                if (dashing && animator.IsInTransition(baseLayer))
                {
                    EndDashing();
                }
            }
            // Leaving the ground ends a dash in any state.
            if (!onGround && dashing) { EndDashing(); }
        }

        /// <summary>
        /// Opens InputWindow while hitReaction holds. Past 25% of the state, once a base transition
        /// starts, it closes the window and clears the flag. LayerControl reassigns hitReaction on
        /// every call, so the cleared value only lasts for the rest of this call.
        /// </summary>
        void HitReactionAnimation()
        {
            // check input window
            if (hitReaction && baseLayerInfo.normalizedTime >= 0)
            {
                animator.SetBool(AnimatorStatics.InputWindow, true);
                if (baseLayerInfo.normalizedTime > 0.25f && animator.IsInTransition(baseLayer))
                {
                    animator.SetBool(AnimatorStatics.InputWindow, false);
                    hitReaction = false;
                }
            }
        }

        /// <summary>
        /// Mirrors HitReactionAnimation for recoils; both write the same InputWindow parameter.
        /// </summary>
        void HitRecoilAnimation()
        {
            // check input window
            if (hitRecoil && baseLayerInfo.normalizedTime >= 0)
            {
                animator.SetBool(AnimatorStatics.InputWindow, true);
                if (baseLayerInfo.normalizedTime > 0.25f && animator.IsInTransition(baseLayer))
                {
                    animator.SetBool(AnimatorStatics.InputWindow, false);
                    hitRecoil = false;
                }
            }
        }

        /// <summary>
        /// Skipped when there is no melee manager. The character turns toward input during an
        /// attack only before the damage window (applyDamage false) and only when not strafing.
        /// Weapon mode and lantern parameters stay unchanged during cinematics.
        /// </summary>
        void ATK_DEF_Animation()
        {
            if (meleeManager == null || animator == null) return;

            // set animator parameters from meleeManager           
            animator.SetFloat(AnimatorStatics.MoveSET_ID, (float)meleeManager.MoveSet_ID);
            animator.SetInteger(AnimatorStatics.ATK_ID, meleeManager.AttackSet_ID);
            animator.SetFloat(AnimatorStatics.Sheath_ID, (float)meleeManager.GetUnsteathingMoveSet());
            animator.SetBool(AnimatorStatics.Blocking, blocking);

            // rotate toward input
            if (inAttack && !meleeManager.applyDamage && !strafing)
                RotateTowardDirection(input, false);

            if (!cinematic)
            {
                animator.SetInteger(AnimatorStatics.WeaponMode, meleeManager.WeaponMode());
                animator.SetBool(AnimatorStatics.LanternOn, meleeManager.useLantern);
            }
        }

        /// <summary>
        /// Clears dashing so rolling and dashing are never both set by these calls. It zeroes the
        /// full-body layer and opens InputWindow; FinishRolling undoes the layer weight and the
        /// window.
        /// </summary>
        public void StartRolling()
        {
            rolling = true;
            dashing = false;
            animator.SetLayerWeight(fullbodyLayer, 0);
            animator.SetBool(AnimatorStatics.InputWindow, true);
        }

        /// <summary>
        /// Counterpart of StartRolling that clears rolling; EndDashing restores the layer weight
        /// and closes the window.
        /// </summary>
        public void StartDashing()
        {
            animator.SetLayerWeight(fullbodyLayer, 0);
            animator.SetBool(AnimatorStatics.InputWindow, true);
            rolling = false;
            dashing = true;
        }

        public void FinishRolling()
        {
            rolling = false;
            animator.SetBool(AnimatorStatics.InputWindow, false);
            animator.SetLayerWeight(fullbodyLayer, 1);
        }

        void EndDashing()
        {
            dashing = false;
            animator.SetBool(AnimatorStatics.InputWindow, false);
            animator.SetLayerWeight(fullbodyLayer, 1);
        }

        /// <summary>
        /// Sets RecoilType to 1, while TriggerBlock uses 0; otherwise both clear Knockdown and fire
        /// ResetState and HitRecoil.
        /// </summary>
        public void TriggerRecoil(int recoil_id)
        {
            animator.SetInteger(AnimatorStatics.Recoil_ID, recoil_id);
            animator.SetInteger(AnimatorStatics.Knockdown, 0);
            animator.SetInteger(AnimatorStatics.RecoilType, 1);
            animator.SetTrigger(AnimatorStatics.ResetState);
            animator.SetTrigger(AnimatorStatics.HitRecoil);
        }

        public void TriggerBlock(int recoil)
        {
            animator.SetInteger(AnimatorStatics.Recoil_ID, recoil);
            animator.SetTrigger(AnimatorStatics.ResetState);
            animator.SetTrigger(AnimatorStatics.HitRecoil);
            animator.SetInteger(AnimatorStatics.RecoilType, 0);
            animator.SetInteger(AnimatorStatics.Knockdown, 0);
        }

        /// <summary>
        /// Same as BreakDefense but also sets Disarm; both clear Stunned and use Recoil_ID 4.
        /// </summary>
        public void BreakDefenseAndDisarm()
        {
            animator.SetInteger(AnimatorStatics.Recoil_ID, 4);
            animator.SetBool(AnimatorStatics.Disarm, true);
            animator.SetBool(AnimatorStatics.Stunned, false);
            animator.SetInteger(AnimatorStatics.Knockdown, 0);
            animator.SetTrigger(AnimatorStatics.HitReaction);
        }

        public void BreakDefense()
        {
            animator.SetInteger(AnimatorStatics.Recoil_ID, 4);
            animator.SetBool(AnimatorStatics.Stunned, false);
            animator.SetInteger(AnimatorStatics.Knockdown, 0);
            animator.SetTrigger(AnimatorStatics.HitReaction);
        }

        /// <summary>
        /// Setting stunned makes LayerControl fade out the upper-body layer.
        /// </summary>
        public void Stun(float time)
        {
            animator.SetBool(AnimatorStatics.Stunned, true);
            animator.SetFloat(AnimatorStatics.StunTime, time);
            animator.SetInteger(AnimatorStatics.Knockdown, 0);
            animator.SetTrigger(AnimatorStatics.HitReaction);
            stunned = true;
        }

        /// <summary>
        /// Unlike Stun, this writes the given direction into Knockdown instead of 0 and also fires
        /// ResetState.
        /// </summary>
        public void KnockDown(float time, int direction)
        {
            animator.SetInteger(AnimatorStatics.Knockdown, direction);
            animator.SetBool(AnimatorStatics.Stunned, true);
            animator.SetFloat(AnimatorStatics.StunTime, time);
            animator.SetTrigger(AnimatorStatics.HitReaction);
            animator.SetTrigger(AnimatorStatics.ResetState);
            stunned = true;
        }

        public void HitReaction()
        {
            animator.SetInteger(AnimatorStatics.Knockdown, 0);
            animator.SetTrigger(AnimatorStatics.ResetState);
            animator.SetTrigger(AnimatorStatics.HitReaction);
        }

        /// <summary>
        /// Wraps Animator.MatchTarget: it starts no match while one is already running or while
        /// layer 0 is blending. Repeat wraps looping time into [0,1), so 2.3 counts as 0.3. A match
        /// is skipped once that time is past the end, for example 0.4 against an end of 0.25.
        /// </summary>
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget target, MatchTargetWeightMask weightMask, float normalisedStartTime, float normalisedEndTime)
        {
            if (animator.isMatchingTarget || animator.IsInTransition(0))
                return;

            float normalizeTime = Mathf.Repeat(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f);
            if (normalizeTime > normalisedEndTime) return;

            animator.MatchTarget(matchPosition, matchRotation, target, weightMask, normalisedStartTime, normalisedEndTime);
        }
    }
}
