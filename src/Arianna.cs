/*
 * Drives a navmesh-guided companion character each frame: Update samples ground and safe-area
 * state, turns the agent's desired speed into an animator speed through a PI-style regulator,
 * updates light, fear and stamina, then runs the current behaviour action. The behaviour is a
 * small state machine: ChangeState only records a wanted state, and LateUpdate applies the switch
 * by calling OnExit on the old action and OnEnter on the new one, so a request made during Update
 * takes effect at the end of that frame. Movement comes from root motion in OnAnimatorMove, which
 * feeds the NavMeshAgent and Rigidbody rather than letting the agent move the transform on its
 * own. Public entry points such as TakeDamage, SetInJail, SetLifeless, OnRespawn and the cinematic
 * hooks change shared flags (lifeless, inJail, kidnapState, disableFlags) that every per-frame
 * step checks before acting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using System.Collections.Generic;
using Invector;

/// <summary>
/// Keeps a single static instance, set in Awake and cleared in OnDestroy, and takes hits through
/// IHitHandler.
/// </summary>
public class Arianna : vCharacter, IHitHandler
{
    /// <summary>
    /// Backing field for the static current property; the last object to run Awake overwrites it.
    /// </summary>
    static Arianna _instance;

    [Header("Layers & Ground")]
    public LayerMask groundLayer;
    public LayerMask obstacleLayer;
    /// <summary>
    /// onGround is true only while the measured ground distance is below this value.
    /// </summary>
    public float groundMinDist;
    /// <summary>
    /// Ground distance above which UpdateFall releases the X/Z freeze and turns gravity on.
    /// </summary>
    public float airborneThreshold;
    public bool agentUpdatePos;
    public AnimState animState;


    /// <summary>
    /// Values that UpdateAnimatorVariables sends to the animator: moveSet picks the normal or
    /// breathless move set (0 or 1) and speed is the regulator output.
    /// </summary>
    public struct AnimState
    {
        public float moveSet;
        public float speed;

        public void Reset()
        {
            moveSet = 0f;
            speed = 0f;
        }
    }

#region Locomotion Controls
    //Speed controls
    [Header("Locomotion Controls")]
    public float smoothSpeed;
    /// <summary>
    /// Limit for the integral term ie, which is clamped to the range minus windUp to plus windUp.
    /// </summary>
    public float windUp;
    /// <summary>
    /// Control values below this are forced to zero, so very small outputs do not produce a
    /// creeping walk.
    /// </summary>
    public float controlLo;
    /// <summary>
    /// Feed-forward gain: this fraction of the smoothed target speed is added straight to the
    /// control output.
    /// </summary>
    public float speedOffset;

    /// <summary>
    /// kp and ki are the proportional and integral gains of RegulateVelocity.
    /// </summary>
    public float kp = 0.2f;
    public float ki = 0.001f;
    /// <summary>
    /// Filter factor for the measured animator speed: each frame keeps this share of the old value,
    /// so 0.95 means 5 percent of each new sample is blended in.
    /// </summary>
    public float ka = 0.95f;
    /// <summary>
    /// Upper saturation limit for the regulator output.
    /// </summary>
    public float controlHi = 1f;

    [Header("Movement")]
    [Range(2, 5), SerializeField]
    internal float chaseSpeed = 1.0f;
    
    [Range(2, 3), SerializeField]
    internal float moveToSpeed = 1.0f;
    [SerializeField]
	internal float moveToStopDistance = 0.5f;

    [SerializeField]
    internal float followStopDistance = 2.0f;
    [SerializeField]
    internal float followDistance = 1.5f;
    [SerializeField]
    internal float deltaBeforeMove = 0.5f;
    /// <summary>
    /// Weight kept from the previous player-speed average; with 0.75 a player speed of 4 starting
    /// from an average of 0 gives 1 after one frame.
    /// </summary>
    [SerializeField]
    internal float smoothedAverage = 0.75f;
    [SerializeField]
	internal float hugSnapDist = 0.05f;
	
	[SerializeField]
	internal float safeGrabDistance = 0.3f;
	
	[SerializeField]
	internal float MoveThr = 0.5f;
	[SerializeField]
	internal float ClampAlpha = 5f;
    [SerializeField]
    internal float HbHAngular = 300f;

    /// <summary>
    /// runExtraSpeed and handbyHandExtraSpeed are copied into extraSpeed by UpdateAgentControl, and
    /// OnAnimatorMove then scales the agent velocity by 1 plus that value.
    /// </summary>
    public float runExtraSpeed;
    public float extraSpeed;

	/// <summary>
	/// Distance over which UpdateAgentSpeed ramps the agent speed down to zero.
	/// </summary>
	public float arrivalRadius;
#endregion
#region Behaviors
    [Header("Behaviors")]
    public float enemySenseRange;
    /// <summary>
    /// Seconds spent inside a safe area before UpdateAlone switches to WaitPlayer.
    /// </summary>
    public float timeToCampfire;
    public float moveToCampfireDist;
    public float distanceBeforeFollow;
#endregion
#region Light
    [Header("Light Emission")]
    public int maxLightGlobes;
    public int lightGlobes;
    [SerializeField] private Light ariannaLightSource;
    [SerializeField] private float lightIntensity;
    [SerializeField] private float lightRange;
#endregion
#region IK
    [Header("IK")]
    public LookAtTarget lookAt;
    public IKHands ikHands;
#endregion
#region HandByHand
    [Header("HandByHand & Hug")]
    [SerializeField] internal float rightOffset;
    [SerializeField] internal float backOffset;

    [SerializeField] internal float handByHandStartDistance;
    [SerializeField] internal float handByHandMaxDistance;
    [SerializeField] internal float handbyHandExtraSpeed;
#endregion
#region Stamina
    /// <summary>
    /// Maps the current animator speed value to a stamina drain rate while hand-by-hand.
    /// </summary>
    [SerializeField, Header("Respiro Affannoso")]
    [Tooltip("the stamina consumtion speed by arianna velocity")]
    internal AnimationCurve staminaConsumeSpeed;
    [SerializeField]
    internal bool recoverStaminaIfNotMove;
    [SerializeField, Tooltip("Stamina consume multiplier for StaminaConsumeSpeed")]
    internal float staminaPerSecond;
    /// <summary>
    /// Also used as the recovery time: InitCompanion sets the recovery rate so that a full stamina
    /// bar refills in this many seconds.
    /// </summary>
    [SerializeField, Tooltip("breathless state duration")]
	internal float breathnessDuration;
#endregion
#region Kidnapping
    [Header("Kidnapping & Jail")]
    public AriannaDementorCircle dementorsCircle;
#endregion
#region Lifeless
    [Header("Lifeless")]
    public float lifelessTime;
    /// <summary>
    /// RechargeLife refills the timer from zero to lifelessTime in about this many seconds.
    /// </summary>
    [Tooltip("Time to restore arianna from lifeless state in seconds")]
    public float lifelessRestoreTime;
#endregion
#region Physics
    /// <summary>
    /// Fetched in Awake and agent in Initialize; both are excluded from serialization.
    /// </summary>
    [System.NonSerialized]
    public Rigidbody rigidBody;
    [System.NonSerialized]
    public NavMeshAgent agent;

#endregion
    [Header("State")]
    public AriannaState startState;

    public InterestSensor interestSensor;
#region flags, state vars and cache

    /// <summary>
    /// The three values of kidnapState; any value other than NOTKIDNAPPED blocks following,
    /// interests and most commands.
    /// </summary>
    public const int NOTKIDNAPPED = 0;
    public const int KIDNAPPING = 1;
    public const int KIDNAPPED = 2;
    int followMode;
    internal AriannaSounds sounds;
    internal bool breathless;
    internal bool crouched;
    internal bool sitdown;
    internal int kidnapState;
    internal bool forceFollow;
    internal bool rechargingLife;
    internal bool lifeless;
    internal bool waitBonfire;
    internal float aloneTime;
    internal float averagePlayerSpeed;
    /// <summary>
    /// Counts down the remaining lifeless time; zero together with lifeless means a fully faded
    /// state.
    /// </summary>
    internal float lifelessTimer;
    internal float lifelessTimerFactor = 1f;

    /// <summary>
    /// Filtered measured speed taken from animator.velocity, updated in RegulateVelocity.
    /// </summary>
    float _speedS;
    /// <summary>
    /// Integral of the speed error, clamped by windUp and reset when the target speed reaches zero.
    /// </summary>
    float ie;
    /// <summary>
    /// Latest speed error, the smoothed target minus the filtered measured speed.
    /// </summary>
    float e;
    /// <summary>
    /// Target speed, eased toward the agent's desired speed at the rate smoothSpeed.
    /// </summary>
    float _smoothedSpeed;
    /// <summary>
    /// Regulator output, written into animState.speed.
    /// </summary>
    float control;
    /// <summary>
    /// Fear level from 0 to 1; it is set to 1 by enemies or dementors and decays by one unit per
    /// second when calm.
    /// </summary>
    float fear;
    bool insideSafeArea;
    bool hasEnemiesNearby;
    /// <summary>
    /// True only while OnRespawn runs, so that OnEnable does not log an error when a dead character
    /// is reactivated.
    /// </summary>
    bool isRespawn;

    /// <summary>
    /// When false, TakeDamage ignores all hits except those marked as coming from traps or spells.
    /// </summary>
    [SerializeField]
    public bool allowEnemyDamage = true;

    
    /// <summary>
    /// Bit flags, so several can be set at once; disableFlags equal to None means no flag is set.
    /// </summary>
    [System.Flags]
    public enum DisableFlag {
        None = 0,
        DisableInput = 1 << 0,
        ReadyToMove = 1 << 1,
    }

    private DisableFlag disableFlags;

    /// <summary>
    /// NavMesh area mask for the area named SafeArea, built in Awake by shifting 1 by the area
    /// index.
    /// </summary>
    internal int safeAreaMask;
    internal int walkableArea;
    internal AriannaInterestObject interestObject;
    public Vector3 moveToTarget { get; set; }
    internal Transform gotoDestination;
    internal bool inJail;
    Transform currentJail;

    /// <summary>
    /// SetFlag and ResetFlag add or clear bits and leave the other bits unchanged.
    /// </summary>
    public void SetFlag(DisableFlag flag) {
        disableFlags |= flag;
    }
    public void ResetFlag(DisableFlag flag) {
        disableFlags &= ~flag;
    }
    /// <summary>
    /// With a combined flag this returns true when any one of its bits is set, not only when all of
    /// them are.
    /// </summary>
    public bool FlagIsSet(DisableFlag flag) {
        return (disableFlags & flag) != 0;
    }   
    public bool FlagIsNotSet(DisableFlag flag) {
        return (disableFlags & flag) == 0;
    }
#endregion

#region PROPERTIES
    /// <summary>
    /// Returns null before Awake and after the instance is destroyed.
    /// </summary>
    public static Arianna current
    {
        get
        {
            return _instance;
        }
    }
    public Teseo companion { get; set; }
    public Teseo player
    {
        get
        {
            return companion;
        }
    }

    public bool IsHandByHand
    {
        get
        {
            return player.handByHand;
        }
    }

    public bool IsState(AriannaState state)
    {
        return companionState == state;
    }

    /// <summary>
    /// True only when nothing is restraining her: not jailed, stunned, lifeless, kidnapped, in a
    /// custom animation, or blocked for input.
    /// </summary>
    public bool CanBringPlayerHand()
    {
        return !inJail && !stunned && !lifeless && kidnapState == NOTKIDNAPPED && customAction == 0
            && FlagIsNotSet(DisableFlag.DisableInput);
    }

    /// <summary>
    /// Light interaction is only possible while lifeless and lying free, not while she is being
    /// carried.
    /// </summary>
    public bool CanInteractWithLight()
    {
        return lifeless && !IsCarriedByPlayer();
    }

    public bool InJail
    {
        get
        {
            return inJail;
        }
    }

    public UnityEngine.Transform Jail {
        get {
            return currentJail;
        }
    }
    /// <summary>
    /// Forgets both the jail flag and the jail transform; RespawnInJail saves the transform around
    /// it.
    /// </summary>
    public void ResetJailState()
    {
        inJail = false;
        currentJail = null;
    }
    public bool InsideJail(Transform jail) {
        return inJail && currentJail == jail;
    }
    /// <summary>
    /// Get disnatce from Player
    /// </summary>
    /// <value></value>
    public float companionDistance
    {
        get
        {
            return Vector3.Distance(cachedTransform.position, companion.cachedTransform.position);
        }
    }
    /// <summary>
    /// Get disnatce from Player
    /// </summary>
    /// <value></value>
    public float companionDistanceSqr
    {
        get
        {
            // Squared distance, used where a range is compared against its square so that no
            // square root is needed.
            return Vector3.SqrMagnitude(cachedTransform.position - companion.cachedTransform.position);
        }
    }

    /// <summary>
    /// Returns false while a path is still being computed, because remainingDistance is not yet
    /// valid at that time.
    /// </summary>
    public bool IsArrived(float tolerance = 0.5f)
    {
        if (agent.pathPending)
        {
            return false;
        }
        return agent.remainingDistance < tolerance;
    }

    public bool IsKidnapping
    {
        get
        {
            return kidnapState != NOTKIDNAPPED;
        }
    }
    public bool IsCustomAction()
    {
        return customAction != 0;
    }

    #endregion

    #region API
    /// <summary>
    /// Does nothing when the agent is disabled or off the mesh, since path calls on such an agent
    /// are invalid.
    /// </summary>
    public void StopAgent()
    {
        if (agent.isOnNavMesh && agent.enabled)
        {
            agent.Stop();
            agent.ResetPath();
        }
    }

    /// <summary>
    /// Every destination uses moveToStopDistance as its stopping distance and resumes an agent that
    /// may have been stopped.
    /// </summary>
    public void SetDestination(Vector3 pos)
    {
        agent.destination = pos;
        agent.stoppingDistance = moveToStopDistance;
        agent.Resume();
    }

    /// <summary>
    /// Enables the agent and warps it to the current transform so that it is bound to the navmesh
    /// where the body actually stands.
    /// </summary>
    public void ResetAgent()
    {
        agent.enabled = true;
        agent.Warp(cachedTransform.position);
        if (agent.isOnNavMesh)
        {
            agent.ResetPath();
        }
    }
    public void EnableAgent() {
        agent.enabled = true;
    }
    public void DisableAgent() {
        agent.enabled = false;
    }

    #endregion

#region Virtual methods
    /// <summary>
    /// Rigidbody starts with gravity off and X/Z position frozen, so physics can only move her
    /// vertically; horizontal motion comes from root motion and the agent.
    /// </summary>
    void Awake()
    {
        _instance = this;
        cachedTransform = transform;
        animState = new AnimState();
        walkableArea = -1;
        // A mask with a single bit, compared for exact equality against navmesh hit masks in
        // UpdateSafeArea.
        safeAreaMask = 1 << NavMesh.GetAreaFromName("SafeArea");
        rigidBody = GetComponent<Rigidbody>();
        rigidBody.useGravity = false;
        rigidBody.isKinematic = false;
        rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        rigidBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// SetActive(true) in OnRespawn triggers this at once, which is why isRespawn is set
    /// beforehand.
    /// </summary>
    void OnEnable()
    {
        if (isDead && !isRespawn)
        {
            dbg.LogError("Activating Arianna while isDead == true");
        }
    }
    
    // Use this for initialization
    void Start()
    {
        // Order matters: Initialize fetches the agent and collider that InitCompanion and
        // DisableAgentBehaviours use.
        Initialize();
        InitCompanion();
        InitAriannaBehaviors();

        // Begins with physics and agent steering switched off; SetStartState, ReadyToMove or a
        // respawn turn them back on.
        DisableAgentBehaviours();
    }
    
    void Initialize() {
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        // Rotation is applied by hand in OnAnimatorMove, turning toward the agent's desired
        // velocity.
        agent.updateRotation = false;
        capsuleCollider = GetComponent<CapsuleCollider>();
        animState = new AnimState();
        hasEnemiesNearby = false;
        insideSafeArea = false;
    }

    void InitCompanion()
    {
        // Finds the object tagged Player; all distance, hand-by-hand and fear checks go through
        // this reference.
        companion = GameObject.FindWithTag("Player").GetComponent<Teseo>();
        currentHealth = maxHealth;
        currentStamina = maxStamina;
        staminaRecoveryDelay = breathnessDuration;
        // Example: maxStamina 100 and breathnessDuration 5 give a recovery of 20 per second.
        staminaRecoveryNormal = maxStamina / breathnessDuration;
        sounds = GetComponent<AriannaSounds>();
        dementorsCircle = GetComponent<AriannaDementorCircle>();
        companionState = AriannaState.None;
        ikHands = new IKHands();
        breathless = false;
        hitReaction = false;
        ResetJailState();
    }
    /// <summary>
    /// Sets up a dead start at a given position, with input and movement both blocked and no start
    /// state.
    /// </summary>
    public void StartDead(Vector3 position)
    {
        isDead = true;
        currentHealth = 0;
        SetFlag(DisableFlag.DisableInput | DisableFlag.ReadyToMove);
        startState = AriannaState.None;
        cachedTransform.position = position;
        ResetLifessTimer();        
    }
    /// <summary>
    /// A Sit start plays the Barile state at its end (normalized time 1) and keeps input blocked
    /// instead of entering the Sit action.
    /// </summary>
    public void SetStartState()
    {
        if (startState == AriannaState.Sit)
        {
            SetFlag(DisableFlag.DisableInput);
            animator.Play("Barile", 0 ,1f);
            ChangeState(AriannaState.None);
        }
        else
        {
            ChangeState(startState);
        }
    }

    /// <summary>
    /// Applies the state change requested during Update, so actions switch after all of this
    /// frame's updates.
    /// </summary>
    void LateUpdate()
    {
        UpdateStateMachineTransitions();
    }

    /// <summary>
    /// The lerp factor is clamped to 0..1, so full speed is used beyond arrivalRadius. Example:
    /// maxSpeed 3, arrivalRadius 2, remaining 1 gives a target of 1.5, and agent.speed eases toward
    /// it by 2 times the frame delta each call.
    /// </summary>
    public void UpdateAgentSpeed(float maxSpeed)
    {
        float speed = Mathf.Lerp(0,maxSpeed,agent.remainingDistance/arrivalRadius);
        agent.speed = Mathf.Lerp(agent.speed, speed,2 * Time.deltaTime);
    }
    /// <summary>
    /// Order matters: ground and locomotion come first so that the fall, stamina and animator steps
    /// read this frame's values, and the behaviour update runs last.
    /// </summary>
    void Update()
    {
        CheckGroundDistance();
        UpdateSafeArea();
        UpdateLocomotion();
        UpdateFall();
        UpdateLightEmission();
        UpdateFeared();
        UpdateBreathless();
        UpdateDeadAnimation();
        // Aggiorna le variabili della state machine dell'animatore
        UpdateAnimatorVariables();
        UpdateAgentControl();
        //update Behaviours
        UpdateStateMachine();
    }

    void ResetLifessTimer() {
        lifeless = false;
        lifelessTimer = 0f;
        lifelessTimerFactor = 1f;
    }
    /// <summary>
    /// Picks the extra speed for this frame and stops the agent whenever her state forbids moving.
    /// </summary>
    void UpdateAgentControl() {
        if (IsHandByHand) {
            extraSpeed = handbyHandExtraSpeed;
        }
        else {
            extraSpeed = runExtraSpeed;
        }

        // A lifeless character only has its speed zeroed; the agent itself is not stopped.
        if (lifeless) {
            agent.speed = 0f;
        }
        else if (customAction != 0 || stunned  ||  lifeless  || !onGround || kidnapState != NOTKIDNAPPED) { 
            if (agent.enabled && agent.isOnNavMesh) {
                agent.speed = 0f;
                agent.Stop();
            }
        }
        else if (!inJail && !cinematic) {
            if (!agent.enabled) {
                agent.enabled = true;
            }
            if (crouched) {
                if (agent.isOnNavMesh) {
                    agent.Stop();
                }
            }
        }
    }

    void CheckGroundDistance()
    {
        groundDistance = AIUtilities.GetGroundDistance(transform, 1f, capsuleCollider.radius, (int)groundLayer);
        // The ground distance is also kept for UpdateFall and for the airborne threshold test.
        onGround = groundDistance < groundMinDist;
    }

    /// <summary>
    /// Ignored while jailed, dead, lifeless or waiting at a bonfire. Otherwise it clears fear,
    /// stamina and kidnap progress, blocks input, grants immunity and drops to state None.
    /// </summary>
    public override void StartCinematic(bool resetToIdle)
    {   
            
        if (!inJail && !isDead && !lifeless && !waitBonfire) {
            ResetBreathless();
            ResetTriggers();
            StopAgent();
            dementorsCircle.Reset();

            if (IsKidnapping)
            {
                dementorsCircle.ResetKidnapping();
            }

            SetFlag(DisableFlag.DisableInput);
            SetImmunity();
            cinematic = true;
            // resetToIdle also clears the regulator memory so that no stored error pushes her
            // forward after the cinematic.
            if (resetToIdle) {

                ResetSpeedControls();
                agent.speed = 0;
                animState.speed = 0;
                animator.SetFloat(AnimatorStatics.Speed, 0);
                animator.Play("Idle", 0);
            }

            ChangeState(AriannaState.None);
        }
    }
    public override void EndCinematic() {
        // Following resumes only if she was free and the player is not in the real world;
        // cinematic and immunity are cleared in every case.
        if (!inJail && !isDead && !lifeless && !waitBonfire && !companion.inRealWorld) {
            EnableAgentBehaviours();
            agent.Warp(cachedTransform.position);
            ResetFlag(DisableFlag.DisableInput);
            ChangeState(AriannaState.Follow);
        }
        cinematic = false;
        ResetImmunity();
    }

    #endregion

#region API
    /// <summary>
    /// Clears pending animator triggers and all transient behaviour flags, including the kidnap
    /// state.
    /// </summary>
    public void ResetTriggers()
    {
        animator.ResetTrigger(AnimatorStatics.IdleRandomTrigger);
        animator.ResetTrigger(AnimatorStatics.HitReaction);

        forceFollow = false;
        crouched = false;
        fear = 0;
        
        kidnapState = NOTKIDNAPPED;
        breathless = false;
        forceFollow = false;
    }
    public void ResetFear()
    {
        crouched = false;
        fear = 0f;
    }

    /// <summary>
    /// Only takes effect when she is fully free, with no disable flag of any kind set.
    /// </summary>
    public void ForceFollow()
    {
        // Any set bit in disableFlags, including ReadyToMove, rejects the request.
        if (inJail || cinematic || isDead || lifeless || kidnapState != NOTKIDNAPPED || disableFlags != DisableFlag.None)
        {
            return;
        }

        forceFollow = true;
    }

    /// <summary>
    /// Toggles between Follow and Stay when the player calls; a seated character stands up instead,
    /// and a pending forced follow wins over the toggle.
    /// </summary>
    public void FollowStay()
    {
        if (inJail || cinematic || isDead || lifeless || crouched || kidnapState != NOTKIDNAPPED || disableFlags != DisableFlag.None)
        {
            return;
        }

        if (sitdown || IsState(AriannaState.Sit))
        {
            sounds.PlayFollow();
            animator.CrossFadeInFixedTime("SitUp", 0.25f, 0);
        }
        else if (forceFollow)
        {
            forceFollow = false;
            ChangeState(AriannaState.Follow);
        }
        else if (IsState(AriannaState.Follow))
        {
            animator.CrossFadeInFixedTime("Stay", 0.25f);
            sounds.PlayStay();
            player.SetAction(PlayerAction.ACT_Stay);
            ChangeState(AriannaState.Stay);
        }
        else if (IsState(AriannaState.Stay))
        {
            animator.CrossFadeInFixedTime("Follow", 0.25f);
            sounds.PlayFollow();
            player.SetAction(PlayerAction.ACT_Follow);
            forceFollow = false;
            ChangeState(AriannaState.Follow);
        }
    }

    /// <summary>
    /// The setup inside the check runs only on the first call, so repeated calls do not refill the
    /// timer; the state request is made on every call.
    /// </summary>
    public void SetLifeless()
    {
        if (!lifeless)
        {
            lifeless = true;
            kidnapState = NOTKIDNAPPED;
            lifelessTimer = lifelessTime;
            lifelessTimerFactor = 1f;
            SetFlag(DisableFlag.DisableInput);
            GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_LIFELESS;
            GameController.instance.Progression.RespawnArianna = false;
            if (GameController.instance.GetLevelVariable("FINAL_BOSS").BoolValue){
                GameController.GetInstance<LevelManager>().ShowCarry();
            }
        }
        // Requested even if she was already lifeless, which keeps the Lifeless action as the
        // target.
        ChangeState(AriannaState.Lifeless);
    }

    /// <summary>
    /// Refused while dead, lifeless or being kidnapped; the transform is kept in gotoDestination.
    /// </summary>
    public void GotoDestination(Transform destination)
    {
        if (isDead || lifeless || kidnapState != NOTKIDNAPPED)
        {
            dbg.LogError("Cannot Goto. Arianna Dead or Lifeless or in kidnap phase");
            return;
        }

        gotoDestination = destination;
        NavMeshHit hitinfo;
        Vector3 dest;
        // Snaps the target to the navmesh within 0.25 units; if nothing is found there, the raw
        // position is passed on as it is.
        bool onMesh = NavMesh.SamplePosition(gotoDestination.position, out hitinfo, 0.25f, NavMesh.AllAreas);
        if (onMesh) {
            dest = hitinfo.position;
        } 
        else {
            dest = gotoDestination.position;
        }

        SetDestination(dest);
        ChangeState(AriannaState.Goto);
    }

    public void SitUp()
    {
        sitdown = false;
        animator.CrossFadeInFixedTime("SitUp", 0.25f, 0);
    }

    public void SitDown()
    {
        animator.CrossFadeInFixedTime("SitDown", 0.25f, 0);
        ChangeState(AriannaState.Sit);
    }

    /// <summary>
    /// SitAtBonFire and PlayerInRealWorld both lead into the WaitPlayer action.
    /// </summary>
    public void SitAtBonFire()
    {
        ChangeState(AriannaState.WaitPlayer);
    }

    public void PlayerInRealWorld() {
        ChangeState(AriannaState.WaitPlayer);
    }
    /// <summary>
    /// Add a slot to the arianna manaballs counter
    /// </summary>
    public void AddManaSlot()
    {
        var progress = GameController.instance.Progression;
        progress.LightGlobes++;
        if (lightGlobes > maxLightGlobes) 
        {
            lightGlobes = maxLightGlobes;
        }
    }
    /// <summary>
    /// Restores every behaviour flag, timer and counter to its starting value and refills health.
    /// </summary>
    void ResetVariables()
    {
        hitReaction = false;
        breathless = false;
        crouched = false;
        forceFollow = false;
        sitdown = false;
        waitBonfire = false;
        kidnapState = NOTKIDNAPPED;
        lifeless = false; 
        inJail = false;
        currentJail = null;
        rechargingLife = false;
        insideSafeArea = false;
        disableFlags = DisableFlag.None;
        aloneTime = 0f;
        fear = 0f;
        averagePlayerSpeed = 0f;
        groundDistance = 0f;
        lifelessTimer = 0f;
        lifelessTimerFactor = 1f;
        currentHealth = maxHealth;
        customAction = 0;
    }

    /// <summary>
    /// A Sit start stays seated only while the level variable AriannaCall is true; otherwise the
    /// start state becomes Follow with physics enabled.
    /// </summary>
    void RestoreInitialState()
    {
        if (startState == AriannaState.Sit)
        {
            if (GameController.instance.GetLevelVariable("AriannaCall").BoolValue) {
                DisableAgentBehaviours();
                startState = AriannaState.Sit;
            }
            else {
                EnableAgentBehaviours();
                startState = AriannaState.Follow;
            }
        }
        else
        {
            EnableAgentBehaviours();
        }
    }
    /// <summary>
    /// Chooses one of three respawn paths by the state she was in before; the jail check comes
    /// first, so a jailed character respawns in jail even if lifeless.
    /// </summary>
    public void OnRespawn(Vector3 position, Quaternion rotation)
    {
        isRespawn = true;
        GameController.instance.Progression.RespawnArianna = false;
        GameController.instance.Progression.variables.Set("AriannaIsDead",  GameController.instance.Progression.RespawnArianna);

        // Reactivating runs OnEnable at once, and isRespawn keeps it from reporting a
        // dead-but-active error.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        if (inJail) 
        {
            RespawnInJail();
        } 
        else if (lifeless) 
        {
            LifelessRespawn(position, rotation);            
        } 
        else
        {
            NormalRespawn(position, rotation);
        }

        isRespawn = false;
    }
    /// <summary>
    /// Revives her and forces a fresh Jail entry: SetState clears the current state, so the Jail
    /// action runs OnEnter again even if it was already active.
    /// </summary>
    public void RespawnInJail() 
    {
        Revive();
        respawnPoint = null;
        dementorsCircle.Reset();
        // Leaving the jail state forgets the jail, so it is kept across the re-entry.
        Transform jail = currentJail;
        // The transition is then applied at once below rather than waiting for LateUpdate.
        SetState(AriannaState.Jail);
        currentJail = jail;
        UpdateStateMachineTransitions();
    }
    /// <summary>
    /// Respawns her still lifeless at the given pose, keeping the remaining lifeless time.
    /// </summary>
    public void LifelessRespawn(Vector3 position, Quaternion rotation)
    {
        // Saved first because ResetVariables sets lifelessTimer to zero.
        var timer = lifelessTimer;
        Revive();
        ResetVariables();
        animState.Reset();
        dementorsCircle.Reset();
        GetComponent<AriannaDissolve>().RestoreMaterials();
        currentHealth = maxHealth;
        animator.Play("LifelessOnGround", 0);
        animator.SetBool(AnimatorStatics.Kidnapping, false);
        animator.SetBool(AnimatorStatics.Dead, false);
        animator.SetInteger(AnimatorStatics.Carried,0);
        cachedTransform.position = position;
        cachedTransform.rotation = rotation;
        agent.Warp(position);
        capsuleCollider.enabled = true;
        rigidBody.useGravity = true;
        rigidBody.isKinematic = false;
        rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        rigidBody.velocity = Vector3.zero;

        respawnPoint = null;
        lifeless = true;

        // An expired timer is refilled to lifelessTime; example: with lifelessTime 10 a saved 3
        // stays 3, while 0 becomes 10.
        if (timer <= 0)
        {
            lifelessTimer = lifelessTime;
        }
        else 
        {
            lifelessTimer = timer;
        }
        ChangeState(AriannaState.Lifeless); 
        GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_LIFELESS;
        GameController.GetInstance<LevelManager>().ShowCarry();
        UpdateStateMachineTransitions();
    }

    /// <summary>
    /// Full reset to a normal following character at the given pose.
    /// </summary>
    public void NormalRespawn(Vector3 position, Quaternion rotation)
    {
        Revive();
        // Rebind resets the animator to its default state, and ResetVariables clears all flags
        // before physics and the agent are turned back on.
        animator.Rebind();
        animState.Reset();
        ResetVariables();
        ikHands.ResetIK();
        lookAt.ResetLookAt();
        dementorsCircle.Reset();

        respawnPoint = null;
        cachedTransform.position = position;
        cachedTransform.rotation = rotation;
        capsuleCollider.enabled = true;
        rigidBody.useGravity = true;
        rigidBody.isKinematic = false;
        rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        rigidBody.velocity = Vector3.zero;

        ResetAgent();
        ResetImmunity();
        GetComponent<AriannaDissolve>().Stop();

        // SetState is used instead of ChangeState so that whatever action was running exits first
        // and Follow is entered fresh.
        SetState(AriannaState.Follow);
        GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_NORMAL;
    }

    /// <summary>
    /// Only a free, non-lifeless character is reset when the game is saved; jailed and lifeless
    /// states are kept as they are.
    /// </summary>
    public override void ResetOnSave() {
        if (!inJail && !lifeless) {
            Revive();
            ResetVariables();
            RestoreInitialState();
            SetStartState();
        }
    }

    /// <summary>
    /// Freezes her as a scripted object: the agent is stopped, the collider is off, the body is
    /// kinematic and CustomAction is 1.
    /// </summary>
    public void DisableAgentBehaviours()
    {
        StopAgent();
        
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        capsuleCollider.enabled = false;
        rigidBody.useGravity = false;
        rigidBody.isKinematic = true;
        // UpdateAnimatorVariables reads CustomAction back each frame, so a value of 1 blocks
        // root-motion movement and agent control.
        animator.SetInteger("CustomAction", 1);
    }

    /// <summary>
    /// Undoes DisableAgentBehaviours, restoring the X/Z freeze and collider and clearing any path.
    /// </summary>
    public void EnableAgentBehaviours()
    {
        // X/Z stay frozen while grounded; UpdateFall lifts that freeze only while she is airborne.
        rigidBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        rigidBody.useGravity = true;
        rigidBody.isKinematic = false;
        capsuleCollider.enabled = true;

        agent.speed = 1f;
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        agent.updatePosition = true;
        if (agent.enabled) {
            agent.ResetPath();
        }
        animator.SetInteger("CustomAction", 0);
    }
    /// <summary>
    /// Switches the rigidbody between grounded mode, with X/Z frozen and no gravity, and falling
    /// mode, with gravity and free X/Z, using the ground distance.
    /// </summary>
    void UpdateFall() {
        // Airborne: gravity and horizontal freedom are enabled once, at the first frame above the
        // threshold.
        if (groundDistance > airborneThreshold) {
            if (!rigidBody.useGravity) {
                rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
                rigidBody.useGravity = true;
            }
        }
        else if (rigidBody.useGravity && !cinematic && customAction == 0)
        {
            rigidBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            rigidBody.useGravity = false;
        }
    }

    /// <summary>
    /// Updates the player speed average and runs the speed regulator on the agent's wanted speed.
    /// </summary>
    void UpdateLocomotion()
    {
        baseLayerInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Lerp with smoothedAverage as the weight of the old value gives an exponential moving
        // average of the player's animated speed.
        averagePlayerSpeed = Mathf.Lerp(player.animator.velocity.magnitude, averagePlayerSpeed, smoothedAverage);
        
        // The target is zero when the agent is off the mesh or already inside its stopping
        // distance.
        var agentSpeed = agent.isOnNavMesh && agent.remainingDistance > agent.stoppingDistance ? agent.desiredVelocity.magnitude : 0;

		RegulateVelocity(Time.deltaTime, agentSpeed);
    }
#endregion

#region Animation
    /// <summary>
    /// Reads CustomAction back from the animator and pushes locomotion, health, stamina and crouch
    /// values to it.
    /// </summary>
    void UpdateAnimatorVariables()
    {
        // customAction is owned by the animator parameter; other code changes it by writing that
        // parameter.
        customAction = animator.GetInteger("CustomAction");

        animator.SetFloat(AnimatorStatics.MoveSET_ID, animState.moveSet, 0.5f, Time.deltaTime);
        animator.SetBool(AnimatorStatics.OnGround, onGround);

        if (IsHandByHand)
        {

            // During hand-by-hand, a gap above 0.5 between player and companion speed uses a
            // shorter damping time (0.1 instead of 0.25), so the animation catches up faster.
            if (Mathf.Abs(averagePlayerSpeed - _speedS) > 0.5f)
            {
                animator.SetFloat(AnimatorStatics.Speed, animState.speed, 0.1f, Time.deltaTime);
            }
            else {
                animator.SetFloat(AnimatorStatics.Speed, animState.speed, 0.25f, Time.deltaTime);       
            }
        }
        else
        {

            animator.SetFloat(AnimatorStatics.Speed, animState.speed, 0.25f, Time.deltaTime);
        }
        animator.SetFloat(AnimatorStatics.Health, currentHealth);

        animator.SetBool(AnimatorStatics.Breathless, breathless);
        animator.SetFloat(AnimatorStatics.Stamina, currentStamina);
        animator.SetBool(AnimatorStatics.Crouch, crouched);

    }

    /// <summary>
    /// True while the filtered measured speed is above zero.
    /// </summary>
    public bool HasSameSpeed() {
        return _speedS > 0;
    }
    /// <summary>
    /// Clears the regulator memory; the filtered speed and the integral restart from zero.
    /// </summary>
    void ResetSpeedControls() {
        _smoothedSpeed = 0f;
        _speedS = 0f;
        ie = 0;
    }
    /// <summary>
    /// PI controller with feed-forward that turns the agent's desired speed into an animator speed
    /// value in animState.speed.
    /// </summary>
    void RegulateVelocity(float dt, float speed)
    {
		// The target speed approaches the agent speed by smoothSpeed times the frame delta per
		// frame; the lerp factor is clamped at 1.
		_smoothedSpeed = Mathf.Lerp(_smoothedSpeed, speed, smoothSpeed  * Time.deltaTime);
        var animspeed = animator.velocity.magnitude;
        // With ka 0.95 and a measured speed of 2 from a filtered value of 0, the filtered value
        // becomes 0.1 after one frame.
        _speedS = _speedS * ka + (1 - ka) * animspeed;
        // Example: target 2 and measured 1 give an error of 1.
        e = _smoothedSpeed - _speedS;
        // Integration is clamped to plus or minus windUp so that a long stall cannot build an
        // unbounded push.
        ie = Mathf.Clamp(ie + e * dt, -windUp, windUp);
        
        // Hand-by-hand with a large error fills the integral at once so she catches up with the
        // player quickly.
        if (IsHandByHand && speed > 0.5f && Mathf.Abs(e) > 1f)
        {
            ie = windUp;
        }

         // Example: kp 0.2, e 1, ki 0.001, ie 0.5 and speedOffset 0.3 with a target of 2 give 0.2
         // + 0.0005 + 0.6 = 0.8005.
         control = kp * e + ki * ie + speedOffset * _smoothedSpeed;
        
        


        // When the output is clamped, the step just added to the integral is removed again, so the
        // integral only grows while the output is within its limits.
        if (control > controlHi)
        {
            // saturation
            control = controlHi;
            // anti wind-up
            ie = ie - e * dt;
        }
        else if (control < controlLo)
        {
            // Below controlLo the output drops to zero rather than to controlLo.
            control = 0;
            // same anti-windup
            ie = ie - e * dt;
        }

        // Near-zero target and smoothed speed clear the integral as well, so no leftover value
        // moves her once she has stopped.
        if (speed < 0.05f && _smoothedSpeed <= 0.1f) {
                ie = 0;
                control = 0;
            }

        // UpdateAnimatorVariables then sends this value to the Speed parameter with damping.
        animState.speed = control;
        
    }
	#endregion

	#region AI State Machine

    /// <summary>
    /// Dead path used when the player dies: it blocks everything and zeroes the lifeless timer, but
    /// does not change state or play death effects.
    /// </summary>
    public void SetDeadState()
    {
        if (!inJail)
        {
            base.OnDead();
            isDead = true;
            agent.enabled = false;
            //Forza la morte di arianna quando muore Teseo
            lifelessTimer = 0;
            SetFlag(DisableFlag.DisableInput | DisableFlag.ReadyToMove);

            companion.actionHbH.StopInteraction();
            ResetBreathless();
        }
    }

    /// <summary>
    /// Ignored in jail. A lifeless character fades out and is reported dead at once; otherwise the
    /// death animation runs, and UpdateDeadAnimation finishes the sequence.
    /// </summary>
    public override void OnDead()
    {
        if (!inJail)
        {
            base.OnDead();
            isDead = true;
            agent.enabled = false;
            SetFlag(DisableFlag.DisableInput | DisableFlag.ReadyToMove);

            companion.actionHbH.StopInteraction();
            ResetBreathless();
            
            lifelessTimer = 0;
            ChangeState(AriannaState.None);

            // Lifeless already means lying on the ground, so no death animation is played before
            // fading.
            if (lifeless)
            {
                companion.OnAriannaDead();
                GetComponent<AriannaDissolve>().StartFading();
                EventDispatcher.Notify(GameEvent.AriannaDead);
            }
            else
            {
                // The animated path also removes all dementors and hides the respawn bubble.
                GetComponent<AriannaDissolve>().OnAriannaDead();
                sounds.PlayDead();
                animator.SetBool(AnimatorStatics.Dead, true);
                animator.SetTrigger(AnimatorStatics.ResetState);
                DementorSpawnerAroundObject.instance.VanishAllDementors();
                GameController.GetInstance<LevelManager>().deadSystem.SetAriannaRespawnAndShowBubble(false);
            }
        }
    }
    
    public void KnockdownForce(Vector3 forceDirection)
    {
    }

    /// <summary>
    /// Stun is driven by the animator through the StunTime parameter; the stunned flag blocks
    /// movement here until other code clears it.
    /// </summary>
    public void KnockDown(float time, int direction)
    {
        animator.SetBool(AnimatorStatics.Stunned, true); 
        animator.SetFloat(AnimatorStatics.StunTime, time);
        animator.SetTrigger(AnimatorStatics.Knockdown); 
        stunned = true;
    }

    public Transform respawnPoint { get; set; }
    /// <summary>
    /// Filters hits in order: enemy damage switched off, dead, immune or jailed, then repeats of
    /// the same attack ID; only then does the hit count.
    /// </summary>
    public void TakeDamage(Damage damage) {
        if (!allowEnemyDamage && !(damage.fromTrap || damage.fromSpell)) {
            return;
        }
        if (isDead || immunity || inJail) 
        {
            return;
        }
        // A single attack can call this several times; the stored ID makes it count once.
        if (damage.attackID == hitAttackID)
        {
            return;
        }

        hitAttackID = damage.attackID;

        // A trap hit with value 0 may only knock her down and shows no hit effect.
        if (damage.fromTrap && damage.value == 0)
        {
           if (!stunned && damage.activateKnockdown && Damage.TriggerSpecial(damage.attackAbilities.knockdown, 0))
           {
               KnockDown(1f, damage.hitDirection);
           }
            return;
        }

        // Any positive damage is lethal; there is no partial health loss here.
        if (damage.value > 0)
        {
            OnDead();
        }

        // Trap hits store the trap's respawn point; the sender must have an AbstractTrap
        // component.
        if (damage.fromTrap && damage.sender != null)
        {
            respawnPoint = damage.sender.GetComponent<AbstractTrap>().ariannaRespawn;
        }

        // Hit effect placed at her horizontal position, at the height of the hit, facing backward.
        hitInfo.position = new Vector3(cachedTransform.position.x, damage.hitPosition.y, cachedTransform.position.z);
        hitInfo.rotation = Quaternion.LookRotation(Vector3.back);
        hitInfo.hitName = damage.attackName;
        
        SendMessage("TriggerHitParticle", hitInfo, SendMessageOptions.DontRequireReceiver);

    }

    /// <summary>
    /// Same lethal rule as TakeDamage, without the attack-ID and enemy-damage filters, with the
    /// effect placed at the collider centre.
    /// </summary>
    public void ContinuousDamage(GameObject sender, int damage)
    {
        if (isDead || immunity || inJail) 
        {
            return;
        }

        if (damage > 0)
        {
            OnDead();
        }

        if (sender != null)
        {
            respawnPoint = sender.GetComponent<AbstractTrap>().ariannaRespawn;
        }

        hitInfo.position = capsuleCollider.bounds.center;
        hitInfo.rotation = Quaternion.LookRotation(Vector3.back);
        hitInfo.hitName = string.Empty;

        SendMessage("TriggerHitParticle", hitInfo, SendMessageOptions.DontRequireReceiver);
    }
    
    /// <summary>
    /// Fades her out and sends the global death event once the death animation has finished.
    /// </summary>
    public override void OnFinishedDeadAnimation() {
        GetComponent<AriannaDissolve>().StartFading();
        EventDispatcher.Notify(GameEvent.AriannaDead);
    }
    /// <summary>
    /// Scare arianna if is alive and not kidnapped and not in jail
    /// </summary>    
    public bool SetScared() {
        // Scaring succeeds only for an active, living, free character; it sets full fear,
        // crouches, pauses interests and unblocks input. Returns whether it was applied.
        if (!isDead && !inJail && kidnapState == NOTKIDNAPPED && isActiveAndEnabled) 
        {
       
            fear = 1f;
            crouched = true;
            forceFollow = false;
            interestSensor.EnableInterests(false);

            ResetFlag(DisableFlag.DisableInput);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Kidnapping also stops any hand-by-hand interaction and crouches her in fear.
    /// </summary>
    public void DementorStartKidnapping()
    {
        companion.actionHbH.StopInteraction();
        fear = 1f;
        crouched = true;
        forceFollow = false;
        kidnapState = KIDNAPPING;
        
        animator.SetBool(AnimatorStatics.Kidnapping, true);
        // A lifeless character uses a separate kidnap animation.
        if (!lifeless)
        {
            animator.CrossFadeInFixedTime("StartKidnapping", 0.25f, 0);
        }
        else
        {
            animator.CrossFadeInFixedTime("LifelessKidnapping", 0.25f, 0);
        }
        
        ChangeState(AriannaState.Kidnapping); 
    }

    
    /// <summary>
    /// The collider is off while she is carried, so it does not collide with the player carrying
    /// her.
    /// </summary>
    public void StartCarry()
    {
        capsuleCollider.enabled = false;
    }

    public void EndCarry()
    {
        capsuleCollider.enabled = true;
    }

    /// <summary>
    /// With no jail given, the jail linked to the current checkpoint is used.
    /// </summary>
    public void SetInJail(Transform jail = null)
    {
        if (jail == null)
        {
            jail = ClosestJail();
        }

        respawnPoint = null;
        SetFlag(DisableFlag.DisableInput);
        animator.SetInteger("CustomAction",1);

        currentJail = jail;
        kidnapState = KIDNAPPED;
        // The Jail state is requested only after the dissolve effect has finished in WarpToJail.
        StartCoroutine(WarpToJail());

        GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_JAILED;
        GameController.instance.Progression.RespawnArianna = false;
    }
    
    /// <summary>
    /// Waits for the dissolve effect, then enters the Jail state; materials are restored one frame
    /// later, after that frame's LateUpdate has applied the transition.
    /// </summary>
    IEnumerator WarpToJail()
    {
        var effect = GetComponent<AriannaDissolve>();
        effect.OnAriannInJail();
        while (effect.isPlaying)
        {    
            yield return null;
        }

        dementorsCircle.InJail();
        ChangeState(AriannaState.Jail);

        yield return null;

        effect.RestoreMaterials();
    }

    /// <summary>
    /// Places her at the jail's child named jailOut, snapped to the navmesh within 0.5 units when
    /// possible; the currentJail must have such a child.
    /// </summary>
    public void FreeFromJail()
    {
        var jailOut = currentJail.transform.Find("jailOut");
        var nextPos = jailOut.position;

        if (NavMesh.SamplePosition(nextPos, out var hitinfo, 0.5f, NavMesh.AllAreas))
        {
            nextPos = hitinfo.position;
        }
        else 
        {
            Debug.LogErrorFormat("Jail {0} out node not on navmash", UnityExtensions.LogObjectNameWithParent(currentJail.gameObject));
        }

        cachedTransform.position = nextPos;
        StartCoroutine(WarpOutFromJail(nextPos));
    }

    /// <summary>
    /// Reports jail or freedom to progression and listeners; the free branch also unlocks the
    /// free-from-jail trophy.
    /// </summary>
    public void DispatchJailEvent()
    {
        if (inJail)
        {
            GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_JAILED;
            DementorSpawnerAroundObject.instance.VanishAllDementors();
            EventDispatcher.Notify(GameEvent.AriannaJailed);
            GameController.GetInstance<LevelManager>().ShowFindJail();
        }
        else
        {
            GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_NORMAL;
            EventDispatcher.Notify(GameEvent.AriannaFree);
            GameAchievements.UnlockTrophy(TrophyIDS.ONE_TIME_FREEJAIL);
        }
    }
    
    /// <summary>
    /// Waits one frame before reactivating and re-enabling the agent, then warps it to the exit
    /// point.
    /// </summary>
    IEnumerator WarpOutFromJail(Vector3 position)
    {
        yield return null;

        gameObject.SetActive(true);

        animator.SetTrigger(AnimatorStatics.ResetState);
        EnableAgentBehaviours();
        agent.Warp(position);

        sounds.Stop();

        ResetJailState();

        ResetFlag(DisableFlag.DisableInput);
        currentHealth = maxHealth;
        ChangeState(AriannaState.Follow);

        // Called after ResetJailState, so it takes the free branch.
        DispatchJailEvent();
    }

    /// <summary>
    /// Requires the current checkpoint to carry a JailLink component.
    /// </summary>
    Transform ClosestJail()
    {
        Transform checkpoint = GameController.GetInstance<LevelManager>().GetCheckpoint();
        var checkpointJailLink = checkpoint.GetComponent<JailLink>();
        return checkpointJailLink.nearestJail;
    }

    /// <summary>
    /// Runs once per death: deadTriggered stops it after the animation has been handled.
    /// </summary>
    void UpdateDeadAnimation()
    {
        if (isDead && !deadTriggered)
        {
            if (onGround && !IsCarriedByPlayer())
            {
                // A grounded body that is not being carried is frozen on all axes so physics does
                // not move the corpse.
                rigidBody.constraints = RigidbodyConstraints.FreezeAll; 
            }

            // The finish is detected when the base layer's Dead state reaches normalized time 1.
            if (baseLayerInfo.shortNameHash == AnimatorStatics.Dead)
            {
                if (baseLayerInfo.normalizedTime >= 1f)
                {
                    deadTriggered = true;
                    OnFinishedDeadAnimation();
                }
            }
        }
    }
    /// <summary>
    /// Root motion handler
    /// </summary>
    void OnAnimatorMove()
    {
        // Movement is allowed only while alive, free of custom actions and not stunned; otherwise
        // the transform follows the animator's root motion directly.
        bool canMove = currentHealth > 0 && customAction == 0 && !stunned;
        //If is the Dead animation the rigibody should be stopped by the physics
        if (canMove && agent.enabled)
        {
            if (onGround && !rigidBody.useGravity && !agent.isOnOffMeshLink)
            {
                // Applies the animator's per-frame displacement as velocity only when grounded, in
                // grounded physics mode and not on an off-mesh link.
                rigidBody.velocity = animator.deltaPosition;
            }

            if (agent.enabled && kidnapState == NOTKIDNAPPED && !(crouched || lifeless))
            {
                // The agent follows the animation's velocity scaled by extraSpeed; crouched,
                // lifeless or kidnapped characters give it zero.
                agent.velocity = animator.velocity * (1 + extraSpeed);
            }
            else
            {
                agent.velocity = Vector3.zero;
            }
            //Rotate the agent to match the nav mash directions
            if (agent.desiredVelocity.sqrMagnitude > 0.1f && animator.GetInteger("ReadyToMove") != 0)
            {
                // Turns only when the desired velocity is clearly non-zero (squared magnitude
                // above 0.1) and the animator's ReadyToMove is set, at most angularSpeed degrees
                // per second.
                var lookAtRotation = Quaternion.LookRotation(agent.desiredVelocity);

                cachedTransform.rotation = Quaternion.RotateTowards(cachedTransform.rotation, lookAtRotation, agent.angularSpeed * Time.deltaTime);
            }
        }
        else
        {
            // Without movement rights the body is moved only by root motion, and both velocities
            // are zeroed.
            cachedTransform.position = animator.rootPosition;
            cachedTransform.rotation = animator.rootRotation;
            rigidBody.velocity = Vector3.zero;
            agent.velocity = Vector3.zero;
        }
    }
    /// <summary>
    /// called every frame for optimize IK calculations
    /// </summary>
    void OnAnimatorIK()
    {
        // The head look-at target is the player's head bone, set again every IK pass.
        lookAt.SetLookAtTarget(player.animator.GetBoneTransform(HumanBodyBones.Head));
        lookAt.OnAnimatorIK(animator);

        ikHands.OnAnimatorIK(animator);
    }

	#endregion

    /// <summary>
    /// Fully releases her into Follow: all disable flags are cleared, jail is forgotten, interests
    /// are on and physics is restored; refused when lifeless or jailed.
    /// </summary>
    public void ReadyToMove()
    {
        if (lifeless || inJail) 
        {
            dbg.LogError("Arianna not ReadyToMove. Is lifeless or in jail");
            return;
        }

        ChangeState(AriannaState.Follow);
        ResetJailState();
        interestSensor.enabled = true;
        disableFlags = DisableFlag.None;
        sitdown = false;
        EnableAgentBehaviours();
    }

    /// <summary>
    /// Screams only when the scare was actually applied.
    /// </summary>
    public void OnDementorSpawn(int numDementors)
    {        
        if (SetScared())
        {
            sounds.PlayFearScream();
        }
    }

    /// <summary>
    /// Works out fear and crouching by priority: hand-by-hand clears fear, a dementor nearby
    /// crouches her, a detected enemy crouches her unless follow is forced, otherwise fear decays.
    /// </summary>
    void UpdateFeared()
    {
        bool dementorNearby = dementorsCircle.dementorsNearby;
        bool enemies = player.battleCircle.HasEnemiesInCircle();
        
        // Kidnapped, jailed or lifeless states keep their fear values unchanged.
        if (kidnapState == NOTKIDNAPPED && !inJail && !lifeless)
        {
            // Holding the player's hand removes fear but still records nearby threats for
            // UpdateInterest.
            if (IsHandByHand)
            {
                crouched = false;
                fear = 0f;
                hasEnemiesNearby = dementorNearby || enemies || interestSensor.enemyDetected;
            }
            else if (dementorNearby)
            {
                // Dementors crouch her regardless of forced follow.
                fear = 1f;
                crouched = true;
                hasEnemiesNearby = true;
            }
            else if (interestSensor.enemyDetected || (enemies && companionDistanceSqr < enemySenseRange * enemySenseRange))
            {
                // Player-side enemies count only within enemySenseRange of the player, compared as
                // squares.
                fear = 1f;
                hasEnemiesNearby = true;
                // A forced follow overrides crouching and starts following while the player lives.
                crouched = !forceFollow;
                if (forceFollow && companion.IsAlive)
                {
                    StartFollowingPlayer();
                }
            }
            else
            {
                // No threat: fear drops by one per second, so full fear of 1 clears in about one
                // second.
                hasEnemiesNearby = false;
                if (companion.IsAlive && fear > 0)
                {
                    // Decay runs only while the player is alive.
                    fear -= Time.deltaTime;
                    if (fear < 0.01f)
                    {
                        fear = 0;
                    }

                    // She resumes following once fear is gone, or at once if follow was forced.
                    if (forceFollow || fear < 0.01f) 
                    {
                        crouched = false;
                        StartFollowingPlayer();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A seated character first plays SitUp; otherwise Follow is requested.
    /// </summary>
    void StartFollowingPlayer()
    {
        if (sitdown || IsState(AriannaState.Sit))
        {
            animator.CrossFadeInFixedTime("SitUp", 0.25f, 0);
        }
        else 
        { 
            ChangeState(AriannaState.Follow); 
        }
    }

    /// <summary>
    /// Refused in jail or when lifeless; otherwise unblocks input and returns to Follow.
    /// </summary>
    public void StopInterest()
    {
        if (inJail || lifeless)
        {
            dbg.LogError("StopInterest: no state change in jail or lifeless state");
            return;
        }
        ResetFlag(DisableFlag.DisableInput);
        ChangeState(AriannaState.Follow);
    }

    public void InteractWithInterest(AriannaInterestObject interestObject)
    {
        interestSensor.RemoveInterest(interestObject);
    }

    /// <summary>
    /// Interests are sensed only when no threat is near and fear is below 0.1; a visible interest
    /// moves her into the Interested state.
    /// </summary>
    public void UpdateInterest()
    {
        if (interestSensor != null)
        {
            // enable interest sensor only if no enemies nearby
            // and if we are not affraid of something else
            interestSensor.EnableInterests(!hasEnemiesNearby && fear < 0.1f);
            // Also requires no current interest object, so an active interest is not replaced.
            if (!hasEnemiesNearby && kidnapState == NOTKIDNAPPED && !crouched 
                && interestObject == null && interestSensor.numVisibleInterests > 0)
            {
                ChangeState(AriannaState.Interested);
            }
        }
    }

    /// <summary>
    /// While lifeless the light fades with the remaining lifeless time; example: a timer of 5 out
    /// of 10 gives half intensity.
    /// </summary>
    void UpdateLightEmission()
    {
        if (lifeless)
        {
            ariannaLightSource.intensity = lightIntensity * lifelessTimer / lifelessTime;
        }
        else
        {
            ariannaLightSource.intensity = lightIntensity;
        }
        ariannaLightSource.range = lightRange;
    }

    /// <summary>
    /// Drains stamina while hand-by-hand according to animation speed and recovers it otherwise;
    /// skipped when dead or jailed.
    /// </summary>
    void UpdateBreathless()
    {
        if (isDead || inJail)
        {
            return;
        }

        // The drain rate comes from the curve value times staminaPerSecond; a curve value of 0.01
        // or less counts as resting and recovers instead.
        bool handByHand = IsHandByHand;
        if (handByHand)
        {
            float speedToConsume = staminaConsumeSpeed.Evaluate(animState.speed);
            if (speedToConsume > 0.01f)
            {
                currentStamina -= Time.deltaTime * speedToConsume * staminaPerSecond;
            }
            else 
            {
                currentStamina += Time.deltaTime * staminaRecoveryNormal;
            }

            // Clamped to 0..maxStamina so overshoot in either direction is discarded.
            currentStamina = Mathf.Clamp(currentStamina, 0, maxStamina);
            
            // Empty stamina makes her breathless and ends the hand-by-hand interaction.
            if (currentStamina <= 0)
            {
                breathless = true;
                companion.actionHbH.StopInteraction();
            }
        }
        else if (currentStamina < maxStamina && baseLayerInfo.tagHash != AnimatorStatics.Breathless)
        {
            // Recovery is paused while a Breathless-tagged animation plays; a full bar clears the
            // breathless state.
            currentStamina += Time.deltaTime * staminaRecoveryNormal;
            if (currentStamina >= maxStamina) {
                ResetBreathless();
            }
        }

        if (breathless)
        {
            sounds.PlayRandomBreathlessness();
        }
        
        // The breathless move set is used only outside hand-by-hand.
        if (IsHandByHand) 
        {
            animState.moveSet = 0f;
        }
        else if (breathless) 
        {
            animState.moveSet = 1f;
        }
        else 
        {
            animState.moveSet = 0f;
        }
    }

    

    /// <summary>
    /// Refills stamina to full and stops breathing sounds of type 1.
    /// </summary>
    internal void ResetBreathless()
    {    
        breathless = false;    
        currentStamina = maxStamina;
        sounds.StopSoundByType(1);
    }

    public bool InsideSafeArea()
    {
        return insideSafeArea;
    }

    public bool OutsideSafeArea()
    {
        return !insideSafeArea;
    }

    /// <summary>
    /// Works out whether she counts as safe: sitting always counts; otherwise her spot must sample
    /// onto exactly the SafeArea navmesh area within 0.25 units, and the nearest campfire must be
    /// active.
    /// </summary>
    public void UpdateSafeArea()
    {
        NavMeshHit hit;

        if (sitdown) {
            insideSafeArea = true;
        }
        else {
            insideSafeArea = false;
        
            // Check for extra safety against falling to another nav mesh if there is another nav mesh underneath
            if (NavMesh.SamplePosition(cachedTransform.position, out hit, 0.25f, NavMesh.AllAreas) && hit.mask == safeAreaMask)
            {
                // The nearest fire's parent must carry an enabled Campfire for the area to count
                // as safe.
                var fireLightObject = LightsourceManager.instance.FindNearestCampfire(hit.position);
            
                if (fireLightObject != null)
                { 
                    var campFire = fireLightObject.GetComponentInParent<Campfire>();
                    if (campFire != null) {
                        insideSafeArea = campFire.isActiveAndEnabled;
                    }
                    else {
                        insideSafeArea = false;
                    }
                }
                else {
                    insideSafeArea = false;
                }
            }
        }
    }
#region BEHAVIORS
    /// <summary>
    /// Maps each state to its action object; None maps to null, which means no action runs. Any
    /// state passed to ChangeState must be a key here, or the lookup in
    /// UpdateStateMachineTransitions throws.
    /// </summary>
    void InitAriannaBehaviors()
    {
        ariannaActions = new Dictionary<AriannaState, AriannaAction>();
        ariannaActions.Add(AriannaState.None, null);
        ariannaActions.Add(AriannaState.Follow, new FollowAction());
        ariannaActions.Add(AriannaState.Stay, new StayAction());
        ariannaActions.Add(AriannaState.Sit, new SitAction());
        ariannaActions.Add(AriannaState.Goto, new GotoAction());
        ariannaActions.Add(AriannaState.Jail, new InJailAction());
        ariannaActions.Add(AriannaState.Interested, new InterestActions());
        ariannaActions.Add(AriannaState.WaitPlayer, new WaitPlayerInCampfire());
        ariannaActions.Add(AriannaState.Kidnapping, new KidnappingState());
        ariannaActions.Add(AriannaState.Lifeless, new LifelessState());
    }


    /// <summary>
    /// companionState is the applied state, wantedState the requested one, and currentAction the
    /// action of the applied state.
    /// </summary>
    AriannaState companionState;
    AriannaState wantedState;
    AriannaAction currentAction;
    Dictionary<AriannaState, AriannaAction> ariannaActions;
    /// <summary>
    /// Only records the request; the switch happens in UpdateStateMachineTransitions. A request
    /// that is not Lifeless while lifeless is logged but still recorded.
    /// </summary>
    internal void ChangeState(AriannaState state) {
        wantedState = state;
        if (!isDead && lifeless && wantedState !=  AriannaState.Lifeless) {
            dbg.LogErrorFormat("Cannot transition to state {0} if lifeless", wantedState);
        }
    }
    /// <summary>
    /// Exits the current action and marks the applied state as None, so the next transition enters
    /// the wanted state even if it equals the old one.
    /// </summary>
    void SetState(AriannaState state) {
        wantedState = state;
        companionState = AriannaState.None;
        if (currentAction != null) {
            currentAction.OnExit(this);
        }

        currentAction = null;
    }
    /// <summary>
    /// Runs OnExit of the old action before OnEnter of the new one; nothing happens while wanted
    /// and applied states match.
    /// </summary>
    void UpdateStateMachineTransitions() {
        if (wantedState != companionState) {
            if (currentAction != null) {
                currentAction.OnExit(this);
            }
            currentAction = ariannaActions[wantedState];
            companionState = wantedState;
            if (currentAction != null) {
                currentAction.OnEnter(this);
            }
        }
    }
    /// <summary>
    /// The active action is updated each frame unless the component is disabled or she is dead.
    /// </summary>
    void UpdateStateMachine() {

        if (!enabled || isDead) {
            return;
        }

        if (currentAction != null) {
            currentAction.OnUpdate(this, Time.deltaTime);
        }
    }
    /// <summary>
    /// Time spent inside a safe area accumulates and is cleared only by ResetVariables; past
    /// timeToCampfire she waits at the campfire.
    /// </summary>
    internal void UpdateAlone() {
        if (insideSafeArea) {
            aloneTime += Time.deltaTime;
            if (aloneTime > timeToCampfire) {
                ChangeState(AriannaState.WaitPlayer);
            }
        }
    }

#endregion

/// <summary>
/// The sunray currently absorbed during a life recharge, kept so it can be dismissed when the
/// recharge finishes.
/// </summary>
public Sunray sunRay {get;set;}
    /// <summary>
    /// The first call starts a recharge only when the animator is in LifelessOnGround; later calls
    /// refill the lifeless timer and finish once it reaches lifelessTime.
    /// </summary>
    public void RechargeLife(Sunray theSunray)
    {
        if (!rechargingLife)
        {
            if (baseLayerInfo.IsName("LifelessOnGround"))
            {
                rechargingLife = true;
                sunRay = theSunray;
                sunRay.StartAbsorbe();
                animator.SetBool(AnimatorStatics.Recovery, true);
            }
        }
        else 
        {
            animator.SetBool(AnimatorStatics.Recovery, true);
            if (lifelessTimer < lifelessTime) 
            {
                // Each call adds lifelessTime times the frame delta over lifelessRestoreTime;
                // example: lifelessTime 10 and restore time 4 give 2.5 per second, so a full
                // refill from 0 takes 4 seconds.
                lifelessTimer += lifelessTime * Time.deltaTime / lifelessRestoreTime; 
            }
            else 
            {
                //End recharge
                currentHealth = maxHealth;
                GameController.instance.Progression.AriannaState = GameConstants.ARIANNA_NORMAL;
                rechargingLife = false;
                animator.SetBool(AnimatorStatics.Lifeless, false);
                animator.SetBool(AnimatorStatics.Recovery, false);
                ResetLifessTimer();
                if (sunRay != null)
                {
                    sunRay.VanishRay();
                }
                sunRay = null;
                ResetFlag(DisableFlag.DisableInput);
                ChangeState(AriannaState.Follow);
            }
        }
    }

    /// <summary>
    /// She counts as carried when the player carries the companion or her Carried animator value is
    /// non-zero; without an active carry, only a lifeless character checks that value.
    /// </summary>
    public bool IsCarriedByPlayer()
    {
        //Se lifeless sta facendo il carry
        //oppure se sta in piedi in braccio al player
        if (companion.actionCarry.carrying)
        {
            if (companion.actionCarry.isCarryingCompanion)
            {
                return true;
            }
            return animator.GetInteger(AnimatorStatics.Carried) != 0;
        }
        else
        {
            if(lifeless)
            {
                return animator.GetInteger(AnimatorStatics.Carried) != 0;
            }
        }

        return false;
    }
}
