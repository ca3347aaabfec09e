/*
 * Base behaviour for NavMesh-driven melee enemies. Init wires up physics, the NavMeshAgent, the
 * melee manager and an AgentAIContext, then restores the start pose. Each frame, UpdateAnimator
 * reads the animator layers and derives shared flags such as actions, hitReaction, rolling,
 * dashing and lockTarget. OnAnimatorMove captures root motion, and PostUpdate applies it to the
 * agent, Rigidbody and transform according to those flags and the LOD level. The attack, reload,
 * roll, dash, recoil, stun and knockdown methods start animator states by setting parameters, and
 * the animation handlers clear their flags when those states end or transition.
 */
using System;
using AI;
using Invector;
using UnityEngine;
using UnityEngine.AI;

public abstract class AgentAI : vCharacter {
    [Header("AI Target")]
    public string targetTag;
    public bool isWait;

    public AIBehavior aiBehavior;

    [NonSerialized] public GroupBehavior groupBehavior;

    [Header("--- Stun & Knockdown & Immunities---")]
    [Tooltip("Stunned state duration (seconds)")]
    public float stunTime;
    [Tooltip("Knockdown state duration (seconds)")]
    public float knockdownTime;

    [Header("--- Immunities ---")]
    [Tooltip("percentage of immunity versus knockdown effect")]
    public int immuneToKnockdown;
    [Tooltip("percentage of immunity versus stun effect")]
    public int immuneToStun;
    [Tooltip("percentage of immunity versus vorpal effect")]
    public int immuneToVorpal;
    [Tooltip("percentage of immunity versus bleeding")]
    public int immuneToBleeding;

    [Tooltip("enemy strength, used to determine the block attack behavior")] [Range(0, 5)]
    public int attackBlockStrength;

    [Header("Hit Reaction feedback")]
    public int shakeOnCritical;

    /// <summary>
    /// FullBody layer weight used while a hit reaction interrupts an attack; outside hit reactions
    /// an attack forces the weight to 1.
    /// </summary>
    public float attackLayerWeight;

    /// <summary>
    /// Passed to the particle magnet in ReleaseEnemyLife as the amount of life the effect carries.
    /// </summary>
    [Header("Life & Bleeding")] public float hpLife;
    public Bleeding bleeding;

    [HideInInspector] public iMeleeManager meleeManager;
    [HideInInspector] public NavMeshAgent agent;
    [HideInInspector] public Vector3 startPosition;
    [HideInInspector] public Quaternion startRotation;
    protected float direction;
    protected RaycastHit groundHit;
    protected Quaternion freeRotation;
    protected Vector3 combatMovement;
    /// <summary>
    /// Facing chosen by CheckChanceToRoll; MoveAgentWhileActions holds the transform at this
    /// rotation while the roll plays.
    /// </summary>
    protected Quaternion rollDirection;
    protected Rigidbody _rigidbody;
    protected Transform head;

    /// <summary>
    /// Level used by PostUpdate and SetLod: 0 is full simulation, any other value snaps the
    /// transform to animator root motion.
    /// </summary>
    protected IKHands ikHands;

    protected System.Random actionRandom;
    protected AnimatorStateInfo fullBodyInfo;
    protected bool baseLayerTransition;
    protected int fullBodyIndex;
    protected int baseLayerIndex;

    protected vCharacter cachedTarget;
    protected vFootStepFromTexture footSteps;
    protected bool resetAttack;
    protected bool fastRot;
    protected bool lockTarget;

    int currentLOD = 0;

    /// <summary>
    /// Recomputed every frame in LocomotionAnimation from the hit, roll, dash, stun and reload
    /// flags plus the WaitState tag, and also raised directly by ReloadWeapon. While true,
    /// locomotion speed is clamped to 0 and agent steering is skipped.
    /// </summary>
    [NonSerialized] public bool actions;
    public bool drawAgentPath;
    public bool manualUpdate;

    #region Enemy Settings

    protected abstract void StateRoutine();

    [Header("--- Modifiers For Nightmare ---")]
    [SerializeField]
    private float NightmareHpMultiplier = 3f;

    [SerializeField]
    private float NightmareDmgMult = 2f;

    [Header("---! Layers !---")]
    [Tooltip("Layers that the character can walk on")]
    public LayerMask groundLayer = 1 << 0;

    [Tooltip("Distance to became not grounded")] [SerializeField]
    protected float groundCheckDistance = 0.50f;

    [Header("--- Sensors ---")]
    public LayerMask obstacleLayer = 1 << 0;

    [Range(0, 180)] public float fieldOfView = 95f;

    [Tooltip("Max Distance to detect the Target with FOV")]
    public float maxDetectDistance = 10f;

    [Tooltip("Min Distance to noticed the Target without FOV")]
    public float minDetectDistance = 4f;

    [Tooltip("Distance to lost the Target")]
    public float distanceToLostTarget = 20f;

    [Tooltip("Distance to stop when chasing the Player")]
    public float chaseStopDistance = 1f;

    [Tooltip("Distance to switch to the strafe locomotion, leave with 0 if you don't want your character to strafe")]
    public float strafeDistance = 3f;

    [Tooltip("Min distance to attack")] public float attackRange = 3.0f;

    [Tooltip("Alert state max detect distance")]
    public float alertStateMaxDistance = 30f;

    [Tooltip("Alert state max detect distance")]
    public float alertStateLostDistance = 40f;


    [Tooltip("Alert state max time")] public float alertStatusTimer = 10f;

    [Header("--- Locomotion Speed ---")]
    [Tooltip("Use to limit your locomotion animation, if you want to patrol walking set this value to 0.5f")]
    [Range(0, 1.5f)]
    public float patrolSpeed = 0.5f;

    [Tooltip(
        "Use to limit your locomotion animation, if you want to chase the target walking set this value to 0.5f")]
    [Range(0, 1.5f)]
    public float chaseSpeed = 1f;

    [Tooltip(
        "Use to limit your locomotion animation, if you want to strafe the target walking set this value to 0.5f")]
    [Range(0, 1f)]
    public float strafeSpeed = 1f;

    [Tooltip("Velocity to rotate the character while strafing")]
    public float strafeRotationSpeed = 5f;

    [Tooltip("Rotation speed when in strafing and not seeing the player: ex after a roll")]
    public float fastRotMultiplier = 2f;

    [Tooltip("Normalized time when enemy start locking the player movement after roll")]
    public float rollNoticeTime = 0.5f;

    [Tooltip(
        "If the target is within the stop radius, the agent don't move. When tryng to mo to a target, it stop when the target point is inside the radius")]
    public float agentStopDistance = 0.25f;

    #endregion

    [Header("--- Combat & Behaviors ---")]
    [Tooltip("Check if you want the Enemy to chase the Target at first sight")]
    public bool agressive = true;

    public float chanceToRoll {
        get;
        set;
    }

    public float chanceToDash {
        get;
        set;
    }

    public float chanceToBlock {
        get;
        set;
    }

    public AgentAIContext context {
        get;
        private set;
    }

    #region Initialize & Reset

    /// <summary>
    /// Clears only the action flags, leaving health, stamina and movement locks untouched.
    /// StartCinematic uses it so a cutscene does not begin mid-roll or mid-hit.
    /// </summary>
    protected void DisableActions() {
        strafing = false;
        rolling = false;
        dashing = false;
        hitReaction = false;
        hitRecoil = false;
        stunned = false;
        customAction = 0;
        reloading = false;
    }

    /// <summary>
    /// Full restore to a fresh, alive state. Health and stamina return to their maximums, so it
    /// must run after InitHpAndDamage for the Nightmare multiplier to apply. The context is reset
    /// only once it exists.
    /// </summary>
    protected void ResetVars() {
        isDead = false;
        dashing = false;
        rolling = false;
        reloading = false;
        inAttack = false;
        hitReaction = false;
        hitRecoil = false;
        blocking = false;
        stunned = false;
        onGround = true;
        stopMove = false;
        actions = false;
        strafing = false;
        deadTriggered = false;
        sprinting = false;
        canMove = true;
        cinematic = false;
        lockTarget = false;
        chanceToRoll = 0;
        chanceToDash = 0;
        chanceToBlock = 0;
        customAction = 0;
        currentHealth = maxHealth;
        currentStamina = maxStamina;

        if (context != null) {
            context.Reset();
        }
    }

    /// <summary>
    /// The order matters. The cached transform, Rigidbody and agent must be set before ResetMotor
    /// and ResetAgent use them, and the context must exist before ResetVars calls context.Reset.
    /// Agent rotation is turned off because MoveAgent and MoveAgentWhileActions rotate the
    /// transform themselves. GetComponent results are used without null checks, so the
    /// NavMeshAgent, Animator, Rigidbody and melee manager must be present.
    /// </summary>
    protected virtual void Init() {
        this.cachedTransform = transform;
        capsuleCollider = GetComponent<CapsuleCollider>();
        _rigidbody = GetComponent<Rigidbody>();
        agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = false;
        startPosition = cachedTransform.position;
        startRotation = cachedTransform.rotation;
        ikHands = new IKHands();
        context = new AgentAIContext();
        context.agentAI = this;
        actionRandom = new System.Random();
        animator = GetComponent<Animator>();
        footSteps = GetComponent<vFootStepFromTexture>();
        head = animator.GetBoneTransform(HumanBodyBones.Head);
        fullBodyIndex = animator.GetLayerIndex("FullBody");
        groupBehavior = GetComponent<GroupBehavior>();
        baseLayerIndex = 0;
        SetChances(0, 0, 0);
        InitMeleeWeapons();
        InitHpAndDamage();
        ResetVars();
        ResetMotor();
        ResetAgent();
    }

    /// <summary>
    /// In Nightmare mode maxHealth is scaled and rounded down: 101 with multiplier 2.5 gives 252.5,
    /// which floors to 252. ResetVars later copies this into currentHealth.
    /// </summary>
    protected void InitHpAndDamage() {
        if (GameService.GameMode == GameConstants.NIGHTMARE_MODE) {
            maxHealth = Mathf.FloorToInt(maxHealth * NightmareHpMultiplier);
        }
    }

    /// <summary>
    /// Points the melee hit detection only at the Player and CompanionAI layers and tags, replacing
    /// any tags set in the inspector. In Nightmare mode the damage boost comes from
    /// NightmareDmgMult.
    /// </summary>
    protected void InitMeleeWeapons() {
        meleeManager = GetComponent<iMeleeManager>();
        meleeManager.hitProperties.hitLayers = LayerMask.GetMask("Player", "CompanionAI");
        meleeManager.hitProperties.hitDamageTags.Clear();
        meleeManager.hitProperties.hitDamageTags.Add("Player");
        meleeManager.hitProperties.hitDamageTags.Add("CompanionAI");

        if (GameService.GameMode == GameConstants.NIGHTMARE_MODE) {
            meleeManager.attackBoost = NightmareDmgMult;
        }
    }

    /// <summary>
    /// Gravity is off and X/Z position plus rotation are frozen, so physics can move the body only
    /// vertically; horizontal motion comes from the agent and PostUpdate. Roll, dash, hit, reload
    /// and death later relax these constraints.
    /// </summary>
    protected void ResetMotor() {
        capsuleCollider.isTrigger = false;
        cachedTransform.position = startPosition;
        cachedTransform.rotation = startRotation;
        _rigidbody.useGravity = false;
        _rigidbody.isKinematic = false;
        _rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        _rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        _rigidbody.WakeUp();
    }

    /// <summary>
    /// Warp moves the agent to the start position without pathing, and ResetPath drops any leftover
    /// destination.
    /// </summary>
    protected void ResetAgent() {
        agent.enabled = true;
        agent.updatePosition = true;
        agent.Warp(startPosition);
        agent.ResetPath();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns true whenever there is nothing left to follow: cinematic, disabled agent, off the
    /// NavMesh, no path, or an invalid path. For a partial path it measures from the agent's next
    /// position to the reachable end of the path instead of to the real destination. Otherwise it
    /// uses remainingDistance against stoppingDistance.
    /// </summary>
    public bool AgentDone() {
        if (cinematic || !agent.enabled || !agent.isOnNavMesh) {
            return true;
        }

        if (!agent.hasPath) {
            return true;
        }

        switch (agent.pathStatus) {
            case NavMeshPathStatus.PathInvalid:
                return true;
            case NavMeshPathStatus.PathPartial:
                float d = Vector3.Distance(agent.pathEndPosition, agent.nextPosition);
                return d <= agent.stoppingDistance;
            default:
                return agent.remainingDistance <= agent.stoppingDistance;
        }
    }

    /// <summary>
    /// Vertical gaps under 0.1 are ignored: a difference of (0.3, 0.05, 0.4) becomes (0.3, 0, 0.4),
    /// length 0.5. A gap of 0.2 is kept, giving about 0.54. The result is false while a path is
    /// still being computed.
    /// </summary>
    public bool HasArrived(float arriveDistance) {
        Vector3 diff = agent.destination - context.position;
        if (Mathf.Abs(diff.y) < 0.1f) {
            diff.y =  0.0f;
        }
        
        return !agent.pathPending && diff.magnitude <= arriveDistance;
    }
    
    public vCharacter GetTargetCharacter() {
        return cachedTarget;
    }

    /// <summary>
    /// Both stop and resume skip a disabled agent, which is the case at LOD 2.
    /// </summary>
    public void StopAgent() {
        if (agent.enabled) {
            agent.Stop();
        }
    }

    public void ResumeAgent() {
        if (agent.enabled) {
            agent.Resume();
        }
    }
    #endregion

    #region Checkers

    /// <summary>
    /// True when the target is within minDetectDistance, whether or not it is seen, or when the
    /// context already reports it as visible.
    /// </summary>
    protected bool InsideBlockingFov() {
        return context.targetDistance < minDetectDistance || context.canSeeTarget;
    }

    /// <summary>
    /// Stores targetAngle and targetInFov in the context as side effects. The target is in view
    /// when the angle between the look direction and the agent's facing is below fieldOfView
    /// degrees. Close targets within minDetectDistance skip the angle test. Either way, visibility
    /// means a 0.1-radius sphere cast from the head toward the aim point hits nothing on
    /// obstacleLayer within the cast length.
    /// </summary>
    public bool CheckLineOfSight(Vector3 targetPos, Vector3 direction) {
        
        //Validates if the target is inside the enemy's field of view

        Quaternion targetLook = Quaternion.LookRotation(direction, Vector3.up);
        context.targetAngle = Quaternion.Angle(targetLook, context.rotation);
        // The aim point is the capsule centre raised by half its height, relative to targetPos. A
        // centre at 0.9 with height 1.8 gives a point 1.8 above targetPos.
        Vector3 targetSpherePos = cachedTarget.capsuleCollider.center;
        targetSpherePos.y += cachedTarget.capsuleCollider.height * 0.5f;
        targetSpherePos += targetPos;
        context.targetInFov = context.targetAngle < fieldOfView;

        //If the target isn't inside the enemy's field of view, then see if the target is close enough to be noticed by the enemy.
        if (context.targetDistance < minDetectDistance) {
            Vector3 origin = head.position;
            Ray ray = new Ray(origin, targetSpherePos - origin);
            return !Physics.SphereCast(ray, 0.1f, minDetectDistance, obstacleLayer,
                QueryTriggerInteraction.Ignore);
        }

        //If the target is inside the enemy's field of view, then see if the target is close enough to be noticed by the enemy.
        if (context.targetAngle < fieldOfView) {
            Vector3 origin = head.position;
            Ray ray = new Ray(origin, targetSpherePos - origin);
            return !Physics.SphereCast(ray, 0.1f, maxDetectDistance, obstacleLayer,
                QueryTriggerInteraction.Ignore);
        }

        return false;
    }


    /// <summary>
    /// Fails without a defence weapon or while attacking, blocking or in an action. Otherwise
    /// NextDouble gives r in [0, 1) and the check succeeds when 0 &lt; r &lt; chance. A chance of
    /// 0.3 succeeds about 30% of the time, and a chance of 0 never does.
    /// </summary>
    protected bool CheckChanceToBlock(float chance) {
        if (meleeManager.CurrentDefenseWeapon() == null) {
            return false;
        }

        if (!(inAttack || blocking || actions)) {
            float chanceToTurn = (float) actionRandom.NextDouble();
            if (chanceToTurn < chance && chanceToTurn > 0) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same 0 &lt; r &lt; chance test as blocking, but also requires the target to be
    /// visible. On success it starts the roll itself instead of only reporting it.
    /// </summary>
    public bool CheckChanceToRoll(float chance) {
        if (inAttack || reloading) {
            return false;
        }
        float chanceToTurn = (float) actionRandom.NextDouble();
        if (chanceToTurn < chance && chanceToTurn > 0 && context.canSeeTarget) {
            float polarity = UnityEngine.Random.value > .5 ? -1 : 1;
            
            //Do a roll towards the left or right of the attacked target
            Vector3 toTarget = cachedTarget.cachedTransform.position - cachedTransform.position;
            toTarget.Normalize();
            // For a target straight ahead at (0,0,1), the cross product with up gives (-1,0,0).
            // Adding ±1 of it yields (-1,0,1) or (1,0,1), a roll heading 45 degrees to either side
            // of the target.
            Vector3 right = Vector3.Cross(toTarget, Vector3.up);
            toTarget += polarity * right;
            rollDirection = Quaternion.LookRotation(toTarget, Vector3.up);
            rolling = true;
            dashing = false;
            animator.CrossFadeInFixedTime(AnimatorStatics.Roll, 0.25f);
            animator.SetInteger(AnimatorStatics.Counter, 0);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same chance rules as the roll, but the dash keeps the current facing and clears rolling so
    /// only one of the two flags is set.
    /// </summary>
    public bool CheckChanceToDash(float chance) {
        if (inAttack || reloading) {
            return false;
        }

        float chanceToTurn = (float) actionRandom.NextDouble();
        if (chanceToTurn < chance && chanceToTurn > 0 && context.canSeeTarget) {
            dashing = true;
            rolling = false;
            animator.CrossFadeInFixedTime(AnimatorStatics.Dash, 0.25f);
            animator.SetInteger(AnimatorStatics.Counter, 0);
            return true;
        }

        return false;
    }

    #endregion

    #region Life

    /// <summary>
    /// The death sound plays only if a PlaySoundAnimation component is present. The life-absorb
    /// particles launch only when Teseo.current exists, is alive and its medallion can absorb; they
    /// fly to the medallion carrying hpLife.
    /// </summary>
    protected void ReleaseEnemyLife(EnemyDeathEffect effect) {
        PlaySoundAnimation playSoundAnimation = GetComponent<PlaySoundAnimation>();
        if (playSoundAnimation) {
            playSoundAnimation.PlayDead();
        }
        
        effect.OnPlayerDead();
        Teseo teseo = Teseo.current;
        if(teseo != null && teseo.IsAlive && teseo.blackMedallion.canAborbeLife) {
            var particlesMagnet = effect.effectParticleSystem.GetComponent<MultiParticlesMagnet>();
            particlesMagnet.enemyLife = hpLife;
            particlesMagnet.target = teseo.blackMedallion.transform;
            particlesMagnet.StartEffect();
        }
    }

    /// <summary>
    /// Clears the per-hit flags in the context so one hit is not reacted to again on later frames.
    /// </summary>
    protected void ResetContextVariables() {
        context.hit = false;
        context.hitBlocked = false;
        context.defenseBroken = false;
    }
    #endregion

    #region Navigation

    /// <summary>
    /// With a positive sampleDist, the point is first snapped to the nearest NavMesh position
    /// within that radius. If SetDestination still fails, the point is resampled within 20 units
    /// and assigned directly; if that also fails, the path is cleared. Only a successful first
    /// SetDestination resumes the agent.
    /// </summary>
    public void UpdateDestination(Vector3 position, float sampleDist = 0.0f) {
        NavMeshHit sampleHit;
        if (sampleDist > 0.0f && NavMesh.SamplePosition(position, out sampleHit, sampleDist, NavMesh.AllAreas)) {
            position = sampleHit.position;
        }
        NavMeshHit hit;
        if (!agent.SetDestination(position)) {
            if (NavMesh.SamplePosition(position, out hit, 20f, NavMesh.AllAreas))
            {
                position = hit.position;
                agent.destination = position;
          
            } else {
                agent.ResetPath();
            }
        } else {
            ResumeAgent();
        }
    }
    
    #endregion

    #region Physics
    /// <summary>
    /// Runs only while gravity is on, which is during roll, dash, hit or death. The ray starts 0.5
    /// above the feet and is 2 long, so it finds ground up to 1.5 below. The stored value is offset
    /// by -1: ground at the feet gives -1, ground 0.2 below gives -0.8, and no hit gives 9.
    /// </summary>
    protected void CheckGroundDistance() {
        if (capsuleCollider != null && _rigidbody.useGravity) {
            float dist = 10f;
            Vector3 origin = cachedTransform.position + new Vector3(0, 0.5f, 0);
            Ray ray = new Ray(origin, Vector3.down);
            if (Physics.Raycast(ray, out groundHit, 2f, groundLayer)) {
                dist = cachedTransform.position.y - groundHit.point.y;
            }

            groundDistance = (dist) - 1f;
        }
    }

    /// <summary>
    /// Ends the airborne phase once groundDistance drops below 0.3 outside an action: X/Z are
    /// refrozen, gravity is switched off and, if alive, the agent resumes.
    /// </summary>
    protected void UpdateOnGroundState() {
        if (_rigidbody.useGravity && !actions && groundDistance < 0.3f) {
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            _rigidbody.useGravity = false;
            if (currentHealth > 0 && agent.enabled) {
                agent.Resume();
            }
        }
    }

    /// <summary>
    /// Lets the agent drive its position only while the character is alive, grounded and not in an
    /// action or attack. In every other case the agent's simulated position is pinned to
    /// context.position, so it follows a body moved by animation or physics.
    /// </summary>
    protected void UpdateAgentPosition() {
        bool updatePosition = agent.updatePosition;
        bool updateAgentPosition;
        if (!(actions || inAttack) && onGround && currentHealth > 0) {
            updateAgentPosition = true;
            if (!updatePosition) {
                Vector3 agent_localPos = agent.nextPosition - context.position;
                agent_localPos.y = 0f;
                float agentError = Vector3.SqrMagnitude(agent_localPos);
                agent.updatePosition = agentError < 0.1f;
            }
        } else {
            updateAgentPosition = false;
        }

        if (!updateAgentPosition) {
            agent.updatePosition = false;
            agent.nextPosition = context.position;
        } else {
            agent.updatePosition = true;
        }

        if (!agent.updatePosition) {
            agent.nextPosition = context.position;
        }
    }
    #endregion
    
    #region Animator and Movement
    private Vector3 animatorRoot;
    private Vector3 animatorDelta;
    private Quaternion animatorRotation;
    private Vector3 animatorVelocity;

    /// <summary>
    /// Unity calls this instead of applying root motion automatically. The root pose and velocity
    /// are cached for PostUpdate, and the Rigidbody velocity is set from the frame's root delta
    /// only when neither gravity nor an action or attack is active.
    /// </summary>
    private void OnAnimatorMove() {
            if (animator != null) {
                animatorRoot = animator.rootPosition;
                animatorRotation = animator.rootRotation;
                
                animatorDelta = animator.deltaPosition;
                animatorVelocity = animator.velocity;
            
                if (!(actions || inAttack)) {
                    if (!_rigidbody.useGravity) {
                        _rigidbody.velocity = animatorDelta;
                    } else {
                        _rigidbody.velocity = Vector3.zero;
                    }
                } else {
                    _rigidbody.velocity = Vector3.zero;
                }
            }
    }
    
    /// <summary>
    /// Skips frames with zero delta time so nothing moves or rotates while time is stopped. The
    /// agent's velocity follows the animator's root velocity so navigation progress matches the
    /// animation, and it is zeroed during actions, cinematics, stopMove or attacks.
    /// </summary>
    public void PostUpdate() {
        var deltaTime = context.deltaTime;
        if (Mathf.Approximately(deltaTime, 0.0f)) {
            return;
        }
        
        bool canMoveByActions = !(actions || cinematic || stopMove);
        if (canMoveByActions && !inAttack) {
            agent.velocity = animatorVelocity;
        } else {
            agent.velocity = Vector3.zero;
        }
        
        
        if (!_rigidbody.useGravity && !(actions || inAttack)) {
            _rigidbody.velocity = animatorDelta;
        } 
        
        // At LOD 0 an alive, free agent only has its rotation steered here, and an action hands
        // the transform to root motion. An attack with no action leaves the transform as it is. A
        // dead or locked character, and every LOD other than 0, snaps straight to the cached root
        // pose.
        if (currentLOD == 0) {
            if (currentHealth > 0 && canMoveByActions) {
                if (!(actions || inAttack)) {
                    MoveAgent(deltaTime);
                } else if (actions) {
                    MoveAgentWhileActions(deltaTime);
                }
            } else {
                cachedTransform.position = animatorRoot;
                cachedTransform.rotation = animatorRotation;
            }
        } else {
            cachedTransform.position = animatorRoot;
            cachedTransform.rotation = animatorRotation;
        }
    }

    /// <summary>
    /// While strafing, the agent turns toward the target at angularSpeed degrees per second,
    /// multiplied by fastRotMultiplier when the target is unseen or outside the field of view. For
    /// example, 120 × 2 × 0.02 gives 4.8 degrees in that frame. It does not turn while the target
    /// is within rollNoticeTime of its roll.
    /// </summary>
    private void MoveAgent(float deltaTime) {
        if (strafing) {
            float angularSpeed = agent.angularSpeed;
            var toTarget = Quaternion.LookRotation(context.targetDirection, Vector3.up);

            if (!cachedTarget.IsRolling(rollNoticeTime)) {
                if (!context.canSeeTarget || !context.targetInFov) {
                    angularSpeed *= fastRotMultiplier;
                }
                cachedTransform.rotation = Quaternion.RotateTowards(cachedTransform.rotation, toTarget, angularSpeed * deltaTime);
            }

        } else {
            fastRot = false;
            Vector3 dir = agent.desiredVelocity;
            // The value here is an angle in degrees from 0 to 180, not a dot product. At 60
            // degrees or more the agent halts and turns with a slerp covering 10 × deltaTime of
            // the remaining angle, about 20% at a deltaTime of 0.02. Smaller angles use a
            // fixed-rate turn.
            float dot = Vector3.Angle(dir, cachedTransform.forward);
            float rotationSpeed = agent.angularSpeed;
            if (dir.sqrMagnitude > 0.00001f) {
                Quaternion toTarget = Quaternion.LookRotation(dir);
                if (Mathf.Abs(dot) >= 60) {
                    //agent not help too much to rotate in 60 angles
                    agent.velocity = Vector3.zero;
                    cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, toTarget, deltaTime * 10f);
                } else {
                    cachedTransform.rotation = Quaternion.RotateTowards(cachedTransform.rotation, toTarget, rotationSpeed * deltaTime);
                }
            }
        }
    }
    
    /// <summary>
    /// Outside an attack, the body follows root motion, and during a roll it is held at the chosen
    /// roll facing. In an attack, the body only turns toward the target while lockTarget holds, at
    /// the faster rate when the target is not seen.
    /// </summary>
    private void MoveAgentWhileActions(float deltaTime) {
        if (!inAttack) {
            cachedTransform.position = animatorRoot;
            if (rolling) {
                cachedTransform.rotation = rollDirection;
            } else {
                cachedTransform.rotation = animatorRotation;
            }

        } else if (lockTarget) {
            Quaternion q = Quaternion.LookRotation(context.targetDirection, Vector3.up);
            if (context.canSeeTarget) {
                cachedTransform.rotation = Quaternion.RotateTowards(cachedTransform.rotation, q, agent.angularSpeed * deltaTime);
            } else {
                cachedTransform.rotation = Quaternion.RotateTowards(cachedTransform.rotation, q, agent.angularSpeed * fastRotMultiplier * deltaTime);
            }
        }
    }
    #endregion
    #region Actions

    /// <summary>
    /// Init sets all three to 0, so an agent never rolls, dashes or blocks until other code
    /// supplies chances.
    /// </summary>
    public void SetChances(float roll, float dash, float block) {
        chanceToRoll = roll;
        chanceToDash = dash;
        chanceToBlock = block;
    }

    public bool CanDefend() {
        return meleeManager.CurrentDefenseWeapon() != null && !inAttack && !actions;
    }

    #endregion

    #region Attacks

    /// <summary>
    /// lockTarget lets MoveAgentWhileActions keep facing the target until Melee_Animation or
    /// FinishAttack clears it. The agent is stopped for the swing and resumed in FinishAttack if
    /// still alive.
    /// </summary>
    public override void OnAttackEnter(AttackParams attackParams) {
        if (attackParams != null) {
            ConsumeAttackStamina(attackParams);
        }
        
        StartAttack();
        lockTarget = true;
        StopAgent();
    }

    public override void FinishAttack() {
        base.FinishAttack();
        lockTarget = false;
        if (currentHealth > 0 && agent.enabled) {
            agent.Resume();
        }
    }

    /// <summary>
    /// Stamina cost and recovery time come from AIUtilities through ref arguments, based on whether
    /// the attack is strong. The recovery delay is rounded up, so 1.2 becomes 2.
    /// </summary>
    public void ConsumeAttackStamina(AttackParams attackParams) {
        vCollectableMelee weapon = meleeManager.LeftHandWeapon;
        float stamina = 0.0f;
        float cooldown = 0.0f;
        AIUtilities.ComputeAttackStaminaAndRecoveryCost(meleeManager, attackParams.strongAttack, ref stamina, ref cooldown);
        ReduceStamina(stamina, false);
        staminaRecoveryDelay = Mathf.Ceil(cooldown);
    }

    /// <summary>
    /// inAttack is raised even when the weapon needs a reload. In that case the reload animation
    /// runs instead of the attack trigger.
    /// </summary>
    public void MeleeAttack(int ATK_ID) {
        resetAttack = false;
        inAttack = true;
        fastRot = false;
        if (!meleeManager.needReload) {
            animator.SetInteger(AnimatorStatics.Counter, 0);
            animator.SetInteger(AnimatorStatics.ATK_ID, ATK_ID);
            animator.SetTrigger(AnimatorStatics.MeleeAttack);
        } else {
            ReloadWeapon();
        }
    }

    /// <summary>
    /// Ignored during another action or after death. The X/Z freeze is lifted, the reload counts as
    /// an action, and the agent stops until WeaponReloaded resumes it.
    /// </summary>
    public void ReloadWeapon() {
        if (!actions && !isDead) {
            animator.SetInteger(AnimatorStatics.Counter, 0);
            animator.ResetTrigger(AnimatorStatics.MeleeAttack);
            animator.SetTrigger(AnimatorStatics.Reload);
            reloading = true;
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            actions |= reloading;
            agent.Stop();
        }
    }
    #endregion

    #region Update Animation
    /// <summary>
    /// The order matters. LayerControl refreshes the layer state info that every later step reads,
    /// and LocomotionAnimation recomputes actions before the roll, dash and hit handlers act on it.
    /// The death check runs last.
    /// </summary>
    public void UpdateAnimator(float _speed, float _direction, float _maxSpeed) {
        LayerControl();
        LocomotionAnimation(_speed, _direction, _maxSpeed);
        RollAnimation();
        DashAnimation();
        Melee_Animation();
        HitReactionAnimation();
        DeadAnimation();
    }
    
    /// <summary>
    /// Outside cinematics, the FullBody layer weight eases toward 0 during hit reactions or stun
    /// and toward 1 otherwise, moving 4 × deltaTime of the gap per call: about 6.7% at 60 fps.
    /// </summary>
    private void LayerControl() {
        baseLayerInfo = animator.GetCurrentAnimatorStateInfo(baseLayerIndex);
        fullBodyInfo = animator.GetCurrentAnimatorStateInfo(fullBodyIndex);
        baseLayerTransition = animator.IsInTransition(baseLayerIndex);

        if (cinematic) {
            animator.SetLayerWeight(fullBodyIndex, 0f);
        } else {
            float layerWeight = animator.GetLayerWeight(fullBodyIndex);
            if (hitReaction || stunned) {
                animator.SetLayerWeight(fullBodyIndex, Mathf.Lerp(layerWeight, 0, Time.deltaTime * 4));
            } else {
                animator.SetLayerWeight(fullBodyIndex, Mathf.Lerp(layerWeight, 1, Time.deltaTime * 4));
            }
        }
    }

    /// <summary>
    /// onGround is forced true here every frame. Speed is clamped to ±maxSpeed, which drops to 0
    /// during actions or attacks: a requested 1.2 with a maximum of 0.5 sends 0.5. Speed and
    /// direction are damped over 0.25 seconds.
    /// </summary>
    private void LocomotionAnimation(float _speed, float _direction, float maxSpeed) {
        onGround = true;
        actions = (hitReaction || hitRecoil || rolling || dashing || stunned || reloading);
        actions |= baseLayerInfo.tagHash == AnimatorStatics.WaitState;

        if (actions || inAttack) {
            maxSpeed = 0f;
        }
        
        _speed = Mathf.Clamp(_speed, -maxSpeed, maxSpeed);
        if (strafing) {
            _direction = Mathf.Clamp(_direction, -strafeSpeed, strafeSpeed);
        }

        animator.SetBool(AnimatorStatics.OnGround, onGround);
        animator.SetFloat(AnimatorStatics.Speed, _speed, 0.25f, context.deltaTime);
        animator.SetFloat(AnimatorStatics.Direction, _direction, 0.25f, context.deltaTime);
        animator.SetBool(AnimatorStatics.Strafing, strafing);
        animator.SetBool(AnimatorStatics.CanSeeTarget, context.canSeeTarget);
    }

    /// <summary>
    /// Returns early once deadTriggered is set, so OnFinishedDeadAnimation fires once, when the
    /// Dead state reaches normalized time 1. The collider becomes a trigger at death. A body more
    /// than 0.1 above ground gets gravity to fall; otherwise it is frozen in place. ResetState is
    /// fired only while the current base state is in its first 10%.
    /// </summary>
    private void DeadAnimation() {
        if (currentHealth > 0 || deadTriggered) {
            return;
        }
        
        capsuleCollider.isTrigger = true;
        animator.SetBool(AnimatorStatics.Dead, true);
        animator.SetLayerWeight(fullBodyIndex, 0f);
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        if (baseLayerInfo.normalizedTime < 0.1f) {
            animator.SetTrigger(AnimatorStatics.ResetState);
        }

        if (groundDistance > 0.1f) {
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            _rigidbody.useGravity = true;
        } else {
            _rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }

        if (baseLayerInfo.shortNameHash == AnimatorStatics.Dead && baseLayerInfo.normalizedTime >= 1f) {
            deadTriggered = true;
            OnFinishedDeadAnimation();
        }
    }

    /// <summary>
    /// After 30% of a roll, gravity is enabled and X/Z unfrozen so physics can move the body, and
    /// the agent stops. UpdateOnGroundState restores the grounded setup later. The flag clears once
    /// the base layer starts transitioning out.
    /// </summary>
    protected void RollAnimation() {
        if (baseLayerInfo.tagHash == AnimatorStatics.Roll) {
            if (baseLayerInfo.normalizedTime > 0.3f) {
                _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                _rigidbody.useGravity = true;
                agent.Stop();
            }

            if (animator.IsInTransition(baseLayerIndex)) {
                rolling = false;
                fastRot = false;
            }
        }
    }

    /// <summary>
    /// Dash mirrors the roll handling. Since onGround is forced true each frame by
    /// LocomotionAnimation, the airborne branch does not run after that call.
    /// </summary>
    private void DashAnimation() {
        if (baseLayerInfo.tagHash == AnimatorStatics.Dash) {
            if (baseLayerInfo.normalizedTime > 0.3f) {
                _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                _rigidbody.useGravity = true;
                agent.Stop();
            }


            if (dashing && animator.IsInTransition(baseLayerIndex)) {
                dashing = false;
            }
        }


        if (!onGround) {
            if (dashing) {
                dashing = false;
            }
        }
    }

    /// <summary>
    /// Within an attack-tagged FullBody state, lockTarget is dropped once damage is live or the
    /// layer starts transitioning. Because of the &amp;=, it stays false until the next
    /// OnAttackEnter.
    /// </summary>
    private void Melee_Animation() {
        animator.SetFloat(AnimatorStatics.MoveSET_ID, (float) meleeManager.MoveSet_ID);
        animator.SetBool(AnimatorStatics.Blocking, blocking);
        if (fullBodyInfo.tagHash == AnimatorStatics.Attack) {
            lockTarget &= !(meleeManager.applyDamage || animator.IsInTransition(fullBodyIndex));
        }
    }

    private void Disarm() {
    }

    private void HitReactionAnimation() {
        hitReaction = (baseLayerInfo.tagHash == AnimatorStatics.HitReaction);
        AnimatorStateInfo transitionInfo = animator.GetNextAnimatorStateInfo(baseLayerIndex);
        hitReaction = ((baseLayerInfo.tagHash == AnimatorStatics.HitReaction)
                       || (baseLayerTransition && transitionInfo.tagHash == AnimatorStatics.HitReaction));
        hitRecoil = ((baseLayerInfo.tagHash == AnimatorStatics.HitRecoil) ||
                     (baseLayerTransition && transitionInfo.tagHash == AnimatorStatics.HitRecoil));

        hitRecoil = fullBodyInfo.tagHash == AnimatorStatics.HitRecoil;

        // When a hit reaction or recoil interrupts an attack started before a recoil, stun or
        // knockdown, weapon damage is switched off. After 10% of the base state the body gets
        // gravity and the agent stops.
        var isHitReaction = (hitReaction || hitRecoil);
        if (isHitReaction) {
            if (resetAttack) {
                meleeManager.DisableDamage(null);
            }

            if (baseLayerInfo.normalizedTime > 0.1f) {
                _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                _rigidbody.useGravity = true;
                StopAgent();
            }

            if (inAttack) {
                animator.SetLayerWeight(fullBodyIndex, attackLayerWeight);
            }
        }

        if (inAttack && !isHitReaction) {
            animator.SetLayerWeight(fullBodyIndex, 1f);
        }
    }

    /// <summary>
    /// RecoilType 1 marks this as a recoil, while TriggerBlock sends the same trigger with type 0.
    /// Only this path sets resetAttack, so damage is cut during the recoil.
    /// </summary>
    public void TriggerRecoil(int recoil_id) {
        animator.SetInteger(AnimatorStatics.Counter, 0);
        animator.SetInteger(AnimatorStatics.Recoil_ID, recoil_id);
        animator.SetInteger(AnimatorStatics.Knockdown, 0);
        animator.SetInteger(AnimatorStatics.RecoilType, 1);
        animator.SetTrigger(AnimatorStatics.ResetState);
        animator.SetTrigger(AnimatorStatics.HitRecoil);
        resetAttack = true;
       
    }

    public void TriggerBlock(int recoil) {
        animator.SetInteger(AnimatorStatics.Counter, 0);
        animator.SetInteger(AnimatorStatics.Recoil_ID, recoil);
        animator.SetTrigger(AnimatorStatics.ResetState);
        animator.SetInteger(AnimatorStatics.RecoilType, 0);
        animator.SetInteger(AnimatorStatics.Knockdown, 0);
        animator.SetTrigger(AnimatorStatics.HitRecoil);
    }

    public void HitReaction() {
        animator.SetInteger(AnimatorStatics.Counter, 0);
        animator.SetBool(AnimatorStatics.Stunned, false);
        animator.SetInteger(AnimatorStatics.Knockdown, 0);
        animator.SetTrigger(AnimatorStatics.HitReaction);
    }

    /// <summary>
    /// Stun and KnockDown share the HitReaction trigger with Stunned set; only KnockDown passes a
    /// non-zero Knockdown direction. StunTime carries the duration to the animator.
    /// </summary>
    public void Stun(float time) {
        animator.SetInteger(AnimatorStatics.Counter, 0);
        animator.SetBool(AnimatorStatics.Stunned, true);
        animator.SetInteger(AnimatorStatics.Knockdown, 0);
        animator.SetFloat(AnimatorStatics.StunTime, time);
        animator.SetTrigger(AnimatorStatics.HitReaction);
        resetAttack = true;
        stunned = true;
    }

    public void KnockDown(float time, int direction) {
        animator.SetInteger(AnimatorStatics.Counter, 0);
        animator.SetInteger(AnimatorStatics.Knockdown, direction);
        animator.SetBool(AnimatorStatics.Stunned, true);
        animator.SetFloat(AnimatorStatics.StunTime, time);
        animator.SetTrigger(AnimatorStatics.HitReaction);
        resetAttack = true;
        stunned = true;
    }

    public void FinisDashing() {
        dashing = false;
        animator.ResetTrigger(AnimatorStatics.Dash);
    }

    public void FinishRolling() {
        rolling = false;
        animator.ResetTrigger(AnimatorStatics.Roll);
    }

    /// <summary>
    /// Paired with ReloadWeapon. It does nothing unless a reload is in progress, then refills the
    /// weapon and resumes the agent.
    /// </summary>
    public void WeaponReloaded() {
        if (reloading) {
            meleeManager.Reload();
            animator.ResetTrigger(AnimatorStatics.Reload);
            reloading = false;
            ResumeAgent();
        }
    }
    #endregion
    
    /// <summary>
    /// Entering a cutscene is skipped for inactive or dead agents. It clears actions, ends the
    /// behaviour, neutralises animator parameters, stops the agent and runs StateRoutine once.
    /// Leaving always restores movement and resumes both the behaviour and the agent.
    /// </summary>
    public override void StartCinematic(bool cinematicStarted) {
        if (cinematicStarted) {
            if (isActiveAndEnabled && !isDead) {
                DisableActions();
                stopMove = true;
                cinematic = true;
                aiBehavior.OnEnd();
                ResetAnimator();
                StopAgent();
                StateRoutine();
            }
        } else {
            stopMove = false;
            cinematic = false;
            aiBehavior.Resume();
            ResumeAgent();
        }
    }

    /// <summary>
    /// Zeroes locomotion and combat parameters and fires ResetState so the cutscene starts from a
    /// neutral animator state.
    /// </summary>
    private void ResetAnimator() {
        animator.SetFloat(AnimatorStatics.Speed, 0f);
        animator.SetFloat(AnimatorStatics.VerticalVelocity, 0);
        animator.SetInteger(AnimatorStatics.ATK_ID, 0);
        animator.SetInteger(AnimatorStatics.DEF_ID, 0);
        animator.SetInteger(AnimatorStatics.Recoil_ID, 0);
        animator.ResetTrigger(AnimatorStatics.HitReaction);
        animator.ResetTrigger(AnimatorStatics.HitRecoil);
        animator.ResetTrigger(AnimatorStatics.MeleeAttack);
        animator.SetBool(AnimatorStatics.Stunned, false);
        animator.SetBool(AnimatorStatics.CanSeeTarget, false);
        animator.SetBool(AnimatorStatics.Dead, false);
        animator.SetTrigger(AnimatorStatics.ResetState);
    }
    
    #region Level of Detail methods (LOD)
    public int GetCurrentLod() {
        return currentLOD;
    }
    
    /// <summary>
    /// Before Init the Rigidbody is null, so only the level is stored. Level 1 keeps navigation but
    /// makes the body kinematic, turns off the collider and foot triggers, and culls animation
    /// completely. Level 2 also disables the animator and the agent.
    /// </summary>
    public void SetLod(int lod) {
        currentLOD = lod;
        if (_rigidbody != null) {
            switch (lod) {
                case 0:
                    animator.enabled = true;
                    agent.enabled = true;
                    _rigidbody.isKinematic = false;
                    capsuleCollider.enabled = true;
                    animator.updateMode = AnimatorUpdateMode.Normal;
                    animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
                    footSteps.leftFootTrigger.trigger.enabled = true;
                    footSteps.rightFootTrigger.trigger.enabled = true;
                    agent.updateRotation = false;
                    agent.updatePosition = true;
                    break;
                case 1:
                    animator.enabled = true;
                    agent.enabled = true;
                    _rigidbody.isKinematic = true;
                    capsuleCollider.enabled = false;
                    animator.updateMode = AnimatorUpdateMode.Normal;
                    animator.cullingMode = AnimatorCullingMode.CullCompletely;
                    footSteps.leftFootTrigger.trigger.enabled = false;
                    footSteps.rightFootTrigger.trigger.enabled = false;
                    agent.updatePosition = true;
                    agent.updateRotation = false;
                    break;
                case 2:
                    _rigidbody.isKinematic = true;
                    capsuleCollider.enabled = false;
                    animator.updateMode = AnimatorUpdateMode.Normal;
                    animator.cullingMode = AnimatorCullingMode.CullCompletely;
                    animator.enabled = false;
                    footSteps.leftFootTrigger.trigger.enabled = false;
                    footSteps.rightFootTrigger.trigger.enabled = false;
                    agent.Stop();
                    agent.enabled = false;
                    agent.updatePosition = false;
                    agent.updateRotation = false;
                    break;
            }
        }
    }
    #endregion
}
