/*
 * Moves a rigidbody character with a capsule collider and turns it to face the camera direction or
 * a lock-on target. Init must run first: it caches components, builds a full-friction and a
 * zero-friction physics material, stores the collider's starting size, fills health and stamina,
 * and caches the flattened camera axes. Each call to UpdateMotor checks health, then the ground,
 * then locomotion, then stamina recovery. Locomotion writes the shared speed and direction fields,
 * and both movement modes turn the character through RotateToTargetDirection. The ground check
 * sets groundDistance and onGround, and picks the collider's physics material.
 */
using System;
using UnityEngine;

namespace Invector


{
    using System.Linq;

    public abstract class vThirdPersonMotor : vCharacter
    {
        [Header("--- Locomotion Setup ---")]
        public LocomotionType locomotionType;    // change this value in the Animator to trigger strafe or free movement

        [Tooltip("Slerp speed while to rotate toward target direction during move input window")]
        public float rotateTowardSpeed;
        [Header("---! Layers !---")]
        [Tooltip("Layers that the character can walk on")]
        public LayerMask groundLayer = 1 << 0;
        [Tooltip("Distance to became not grounded")]
        [SerializeField]
        protected float groundMinDistance = .1f;
        [SerializeField]
        protected float groundMaxDistance = .5f;
        [Tooltip("Add extra speed for the locomotion movement, keep this value at 0 if you want to use only root motion speed.")]
        [SerializeField]
        protected float walkSpeed = 1.5f, runningSpeed = 1.5f, sprintSpeed = 1.5f;
        [Tooltip("Multiplier applied to the capsule collider during rolling state to change the collider y position")]
        public float rollHeightControl = 2f;
        [Tooltip("Multiplier applied to the capsule collider during dashing state to change the collider y position")]
        public float jumpHeigthControl = 1.4f;
        [Tooltip("Multiplier applied to the capsule collider during dashing state to change the collider size")]
        public float jumpSizeControl = 1.4f;
        [Tooltip("ADJUST IN PLAY MODE - Offset height limit for sters - GREY Raycast in front of the legs")]
        public float stepOffsetEnd = 0.45f;
        [Tooltip("ADJUST IN PLAY MODE - Offset height origin for sters, make sure to keep slight above the floor - GREY Raycast in front of the legs")]
        public float stepOffsetStart = 0.05f;
        [Tooltip("Higher value will result jittering on ramps, lower values will have difficulty on steps")]
        public float stepSmooth = 2f;
        [Tooltip("Max angle to walk")]
        [SerializeField]
        protected float slopeLimit = 45f;        // limit the angle of the slope
        [Tooltip("Apply extra gravity when the character is not grounded")]
        [SerializeField]
        protected float extraGravity = -.35f;         // add extra gravity when the character is not grounded
        [Header("--- Head Track & IK---")]
        [Tooltip("The character Head will follow where you look at, leave with 0 if you are using TopDown or 2.5D or don't want to use")]
        [SerializeField]
        protected float headWeight = 1f;
        public float strafeRotationSpeed = 1f;
        public float fastRotationAfterRoll = 1f;
        [Header("--- Disarm ---")]
        [Tooltip("Force along the forward vector when character is disarmed")]
        [SerializeField]
        protected float disarmForceBack;
        [Tooltip("Force along the side vector when character is disarmed")]
        [SerializeField]
        protected float disarmForceRight;
        [Tooltip("Force along the up vector when character is disarmed")]
        [SerializeField]
        protected float disarmForceUp;
        [Header("--- Stun & Knockdown & Immunities---")]
        [Tooltip("Stunned state duration (seconds)")]
        [SerializeField]
        protected float stunTime;
        [Tooltip("Knockdown state duration (seconds)")]
        [SerializeField]
        protected float knockdownTime;
        [Header("--- Immunities ---")]
        [Tooltip("percentage of immunity versus knockdown effect")]
        [SerializeField]
        protected float immuneToKnockdown;
        [Tooltip("percentage of immunity versus stun effect")]
        [SerializeField]
        protected float immuneToStun;
        [Tooltip("percentage of immunity versus vorpal effect")]
        [SerializeField]
        protected float immuneToVorpal;

        /// <summary>
        /// Upper bound on the summed free-movement input before sprintExtra is added; Init sets it
        /// to 1.
        /// </summary>
        public float clampedSpeed
        {
            get;
            set;
        }

        [Header("Abilities")]
        [SerializeField]
        public Roll roll;
        [SerializeField]
        public Sprint sprint;

        [SerializeField]
        public Dash dash;

        [Header("--- Debug Info ---")]
        [Header("Locomotion Variables")]
        public float smoothDampAngleLo;
        public float smoothDampAngleHi;
        /// <summary>
        /// Rate at which speed is pulled toward 0 while a fast rotation is in progress.
        /// </summary>
        public float smoothSpeedToZero;

        /// <summary>
        /// Added to free-movement speed after the clamp, so it can push speed above clampedSpeed;
        /// blocked movement zeroes it.
        /// </summary>
        public float sprintExtra = 0;
        public int attackMoveSet;

        public enum LocomotionType
        {
            FreeWithStrafe,
            OnlyStrafe,
            OnlyFree
        }

        protected float angleSpeed;
        protected Transform lockOnTarget;
        protected float lockOnTargetRadius;


        private Transform cameraTransform;
        private Vector3 cameraForward;
        private Vector3 cameraRight;

        /// <summary>
        /// Returns every action flag to idle, re-enables movement and drops the lock-on target.
        /// </summary>
        protected void ResetActionsAndVars()
        {
            dashing = false;
            rolling = false;
            climbing = false;
            usingLadder = false;
            usingRope = false;
            reloading = false;
            inAttack = false;
            hitReaction = false;
            hitRecoil = false;
            blocking = false;
            stunned = false;
            strafing = false;
            stopMove = false;
            fastRotation = false;
            sheatingWeapons = false;
            cinematic = false;
            disarm = false;
            sprinting = false;
            canMove = true;
            lockOnTarget = null;
            customAction = 0;
            exitLadder = 0;
            attackMoveSet = 0;
        }

        protected void ResetMovementLocks()
        {
            onGround = true;
            lockMovement = false;
            stopMove = false;
        }

        /// <summary>
        /// Keeps only the horizontal part of the camera axes and rescales it to length 1. Example:
        /// a camera pitched down 30 degrees has forward (0, -0.5, 0.866); dropping y gives (0, 0,
        /// 0.866), which normalizes to (0, 0, 1). This needs Camera.main to exist.
        /// </summary>
        private void CacheCamera()
        {
            cameraTransform = Camera.main.transform;
            cameraForward = cameraTransform.forward;
            cameraRight = cameraTransform.right;
            cameraForward.y = 0;
            cameraRight.y = 0;
            cameraForward.Normalize();
            cameraRight.Normalize();
        }

        [HideInInspector]
        protected Vector2 oldInput;
        [HideInInspector]
        public vMeleeManager meleeManager;
        [HideInInspector]
        public Rigidbody _rigidbody;
        [HideInInspector]
        public PhysicMaterial frictionPhysics, slippyPhysics;
        [HideInInspector]
        public float colliderRadius, colliderHeight;
        [HideInInspector]
        public Vector3 colliderCenter;                      // storage the collider Height, center and radius
        [HideInInspector]
        public Vector2 input;                       // generate input for the controller 
        [HideInInspector]
        public float speed, direction, verticalVelocity;  // general variables to the locomotion       
        public void Init()
        {
            // get components & setup the variables

            animator = GetComponent<Animator>();
            meleeManager = GetComponent<vMeleeManager>();
            cachedTransform = transform;
            // Runs animation in the physics step, so it stays in step with the rigidbody.
            animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
            // init friction physics
            frictionPhysics = new PhysicMaterial();
            frictionPhysics.name = "frictionPhysics";
            frictionPhysics.staticFriction = 1f;
            frictionPhysics.dynamicFriction = 1f;
            // With a friction of 1 and Multiply, the combined friction equals the other surface's
            // friction.
            frictionPhysics.frictionCombine = PhysicMaterialCombine.Multiply;


            // init slippy physics
            slippyPhysics = new PhysicMaterial();
            slippyPhysics.name = "slippyPhysics";
            slippyPhysics.staticFriction = 0f;
            slippyPhysics.dynamicFriction = 0f;
            // With a friction of 0 and Minimum, contacts have no friction whatever the other
            // surface uses.
            slippyPhysics.frictionCombine = PhysicMaterialCombine.Minimum;

            _rigidbody = GetComponent<Rigidbody>();

            _rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;

            capsuleCollider = GetComponent<CapsuleCollider>();

            // storage the collider start configuration to change values during the runtime 

            colliderCenter = GetComponent<CapsuleCollider>().center;
            colliderRadius = GetComponent<CapsuleCollider>().radius;
            colliderHeight = GetComponent<CapsuleCollider>().height;

            // set health bar
            currentHealth = maxHealth;
            currentHealthRecoveryDelay = healthRecoveryDelay;
            // set stamina bar

            currentStamina = maxStamina;
            clampedSpeed = 1;

            CacheCamera();
        }

        public override Vector3 Center
        {
            get
            {
                return capsuleCollider.center;
            }
        }

        /// <summary>
        /// The four steps run in this fixed order on each call; stamina recovery gets the blocking
        /// flag and the frame's delta time.
        /// </summary>
        protected void UpdateMotor()
        {
            CheckHealth();
            CheckGround();
            ControlLocomotion();
            StaminaRecovery(blocking, Time.deltaTime);
        }

        private void ControlLocomotion()
        {
            // Ladder use also takes the strafe path, where speed comes straight from the vertical
            // input.
            if ((strafing) || (usingLadder)) StrafeMovement();
            else FreeMovement();
        }

        /// <summary>
        /// Refreshes and uses the flat camera axes and does not normalize the result. Input (0,1) gives
        /// the camera's flat forward, and (1,1) gives a vector of length about 1.41.
        /// </summary>
        public Vector3 GetFreeDirection(Vector2 _input)
        {
            CacheCamera();
            var cam_dir = (cameraForward * _input.y) + (cameraRight * _input.x);
            return cam_dir;
        }



        /// <summary>
        /// Projects the input, taken as the vector (x, 0, y), onto the character's right and
        /// flattened forward axes. Example: a character facing world +Z gives r = (1,0,0) and f =
        /// (0,0,1), so input (0.5, 1) returns (0.5, 0, 1). A character facing +X gives r = (0,0,-1)
        /// and f = (1,0,0), so the same input returns (-1, 0, 0.5).
        /// </summary>
        public Vector3 GetStrafeDirection(Vector2 _input)
        {
            //is _input is relative to local space
            var input = new Vector3(_input.x, 0, _input.y);

            if (cameraTransform == null)
            {
                Debug.LogError("Null Camera!?????");
                CacheCamera();
            }
            var f = cachedTransform.forward;
            f.y = 0;
            f.Normalize();

            var r = cachedTransform.right;
            var strafeVector = new Vector3(Vector3.Dot(input, r), 0, Vector3.Dot(input, f));

            return strafeVector;
        }
        private void StrafeMovement()
        {
            if (!usingLadder)
            {
                var strafeVector = GetStrafeDirection(input);

                // The forward part drives speed and the sideways part drives direction.
                speed = strafeVector.z;
                direction = strafeVector.x;
            }
            else
            {
                speed = input.y;
                direction = 0;
            }

            // Blocked movement zeroes speed and cancels sprint and fast rotation, and the lock-on
            // turn is skipped.
            if (stunned || lockMovement || stopMove || cinematic)
            {
                speed = 0;
                sprintExtra = 0;
                sprinting = false;
                fastRotation = false;
            }
            // strafe movement lock on target
            else if (canMove && lockOnTarget != null)
            {
                var lookPositionCam = lockOnTarget.position - cachedTransform.position;
                // Dropping the height difference keeps the turn to yaw only.
                lookPositionCam.y = 0;
                RotateToTargetDirection(Quaternion.LookRotation(lookPositionCam, Vector3.up));
            }
        }

        private void FreeMovement()
        {
            if (stunned || lockMovement || stopMove || cinematic)
            {
                speed = 0;
                sprintExtra = 0;
                sprinting = false;
                fastRotation = false;
            }
            else
            {
                // general variables
                speed = Mathf.Abs(input.x) + Mathf.Abs(input.y);
                speed = Mathf.Clamp(speed, 0, clampedSpeed);
                speed += sprintExtra;

                // rotate the character based on camera direction
                if (canMove && speed > 0f)
                {
                    var cam_dir = GetFreeDirection(input);

                    // Skips near-zero camera directions, so LookRotation never gets a vector too
                    // small to define a facing.
                    if (cam_dir.sqrMagnitude > 0.001f)
                    {
                        RotateToTargetDirection(Quaternion.LookRotation(cam_dir, Vector3.up));
                    }
                }
            }
        }



        /// <summary>
        /// Turns toward targetRotation with hysteresis: fast mode starts above 120 degrees and ends
        /// only below 20. Example: at 150 degrees fast mode starts, the Hi rate is used and speed
        /// eases toward 0. It stays fast at 60 degrees and returns to the Lo rate once under 20.
        /// Each call moves a fraction fixedDeltaTime × rate of the remaining angle, so 0.02 × 5
        /// gives 10%.
        /// </summary>
        public void RotateToTargetDirection(Quaternion targetRotation)
        {
            float smoothDampAngle;
            var deltaAngle = Quaternion.Angle(targetRotation, cachedTransform.rotation);
            if (Mathf.Abs(deltaAngle) > 120f)
            {
                fastRotation = true;
            }
            else if (fastRotation && Mathf.Abs(deltaAngle) < 20f)
            {
                fastRotation = false;
            }

            if (fastRotation)
                smoothDampAngle = smoothDampAngleHi;
            else
                smoothDampAngle = smoothDampAngleLo;
            if (fastRotation)
            {
                speed = Mathf.MoveTowards(speed, 0, Time.fixedDeltaTime * smoothSpeedToZero);
            }
            cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, targetRotation, Time.fixedDeltaTime * smoothDampAngle);
        }


        /// <summary>
        /// Faces the camera-relative input direction, either at once or by a slerp step.
        /// </summary>
        public void RotateTowardDirection(Vector2 _input, bool instant = false)
        {
            var cam_dir = GetFreeDirection(_input);
            // An input whose camera direction is shorter than 0.1 leaves the rotation unchanged.
            if (cam_dir.sqrMagnitude < 0.01f)
            {
                return;
            }

            var targetRotation = Quaternion.LookRotation(cam_dir, Vector3.up);

            

            if (instant)
                cachedTransform.localRotation = targetRotation;
            else
                cachedTransform.localRotation = Quaternion.Slerp(cachedTransform.localRotation, targetRotation, Time.fixedDeltaTime * rotateTowardSpeed);
        }

        [Header("--- Grounded Setup ---")]
        public RaycastHit groundHit;
        /// <summary>
        /// Check ground distance and the ground angle
        /// </summary>
        private void CheckGround()
        {
            // The ray starts one collider radius above the transform's position and points down.
            var ray = new Ray(cachedTransform.position + new Vector3(0, capsuleCollider.radius, 0), Vector3.down);
            // This stays the distance when the raycast misses.
            groundDistance = 5f;
            if (Physics.Raycast(ray, out groundHit, capsuleCollider.radius + 5f, groundLayer))
            {
                // Vertical gap from the transform's position down to the hit point.
                groundDistance = cachedTransform.position.y - groundHit.point.y;
            }
            if (Physics.SphereCast(ray, capsuleCollider.radius, out groundHit, capsuleCollider.radius + 5f, groundLayer))          // cast a sphere to detect the ground distance base on radius
            {
                // The sphere result wins when it is closer than the ray result plus 10% of the
                // radius. Example: with radius 0.3, a ray distance of 0.2 and a sphere distance of
                // 0.15, 0.15 < 0.23, so groundDistance becomes 0.15 − 0.03 = 0.12.
                if (groundHit.distance < groundDistance + (capsuleCollider.radius * .1f))
                {
                    groundDistance = groundHit.distance - (capsuleCollider.radius * .1f);
                }
            }

            float angle = GroundAngle();

            // change the physic material to very slip when not grounded or maxSlopeAngle
            capsuleCollider.material = (onGround && angle < slopeLimit) ? frictionPhysics : slippyPhysics;

            // Rolling, dashing, climbing, ladder, rope and cinematic states skip the height test
            // and count as grounded.
            var heightRayCheck = !(rolling || dashing || climbing || usingLadder || usingRope || cinematic);
            // Horizontal speed is rounded to 2 decimals and clamped to 0..1. Example: velocity
            // (0.3, y, 0.4) gives 0.5, which is above 0.25, so groundMaxDistance becomes the
            // limit.
            var v = (float)Math.Round(new Vector3(_rigidbody.velocity.x, 0f, _rigidbody.velocity.z).magnitude,2);
            v = Mathf.Clamp(v,0,1);
            var minDistance = groundMinDistance;
            if(v > 0.25f)
            {
                minDistance = groundMaxDistance;
            }
            if (heightRayCheck)
            {
                // check max distance to became not grounded
                if (groundDistance <= 0.05f)
                {
                    //  Grounded
                    onGround = true;
                }
                else if (groundDistance >= minDistance)
                {
                    // Not Grounded
                    onGround = false;
                    // update the vertical velocity limit to use on falling animation interation
                    verticalVelocity = _rigidbody.velocity.y;
                }
            }
            else
            {
                onGround = true;
            }

            // falling
            if (isDead && killedByFloor)
                onGround = false;                  
        }

        /// <summary>
        /// Get the Ground angle using the normal from the ground
        /// </summary>
        /// <returns>Returns the character~floor angle</returns>
        protected float GroundAngle()
        {
            var groundAngle = Vector3.Angle(groundHit.normal, Vector3.up);

            return groundAngle;
        }


    }
}
