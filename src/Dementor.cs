/*
 * Controls a dementor enemy that chases Arianna. Start initializes the agent, targets Arianna,
 * wires the death effects and chase behaviour, tells its spawner it has spawned, and registers
 * with DementorSpawnerAroundObject. Each frame, Update refreshes the shared context from Arianna's
 * position, runs the chase state, drives the animator from the NavMesh agent, and vanishes the
 * dementor once Arianna is jailed or dead. Vanish, OnDead and OnSectorDisable each stop the
 * behaviours and report the death to the spawner, which frees that spawner's active count.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class Dementor : AgentAI
{
    [Header("Behaviors")]
    [SerializeField] private DementorChase chaseBehavior = null;
    [SerializeField] private EnemyDeathEffect vanishEffect = null;
    [SerializeField] private EnemyDeathEffect deadEffect = null;


    private Arianna arianna;

    /// <summary>
    /// Set by the object that spawns this dementor. NonSerialized keeps Unity from serializing it.
    /// </summary>
    [NonSerialized] public IDememtorSpawner spawner;

    void Start()
    {
        Init();
        InitTarget();
        InitBehaviors();
    }

    private void InitTarget()
    {
        arianna = Arianna.current;
        cachedTarget = arianna;
    }

    protected void UpdateAgentContext(AgentAIContext context)
    {
        context.position = cachedTransform.position;
        context.rotation = cachedTransform.rotation;
        context.deltaTime = Time.deltaTime;


        // Once dead, sight and position recording are switched off; lastPlayerPosition keeps its
        // previous value.
        if (isDead || currentHealth <= 0)
        {
            context.canSeeTarget = false;
            context.registerPlayerPosition = false;
            context.playerDetected = true;
        }
        else if (!arianna.inJail && !arianna.IsDead())
        {
            context.lastPlayerPosition = arianna.cachedTransform.position;
            context.targetDirection = context.lastPlayerPosition - context.position;
            context.targetDistance = context.targetDirection.magnitude;
            context.canSeeTarget = true;
        }
    }

    protected virtual void Update()
    {
        CheckHealth();
        StaminaRecovery(blocking, Time.deltaTime);
        // The context must be refreshed before StateRoutine, because the chase reads
        // targetDistance and lastPlayerPosition from it.
        UpdateAgentContext(context);

        StateRoutine();
        ControlLocomotion();
        CheckGroundDistance();
        UpdateOnGroundState();
        Despawn();
    }

    void LateUpdate()
    {
        PostUpdate();
    }

    protected void Despawn()
    {
        if (!isDead && arianna != null)
        {
            // Vanish sets isDead, so this path runs only once. The dementor is unregistered here
            // because Vanish does not do it.
            if (arianna.inJail || arianna.isDead)
            {
                DementorSpawnerAroundObject.UnregisterDementor(this);
                Vanish();
            }
        }
    }

    protected void ControlLocomotion()
    {
        // AgentDone is read once and used by both branches to zero the movement when the agent has
        // arrived.
        bool isDone = AgentDone();

        if (isDone)
        {
            combatMovement = Vector3.zero;
        }

        if (strafing)
        {
            // The agent's desired velocity is turned into local space, so z drives the forward
            // speed and x the sideways speed of the strafe blend.
            Vector3 targetDirection = cachedTransform.InverseTransformDirection(agent.desiredVelocity).normalized;
            // Lerping at rate 2 per second smooths changes of strafe direction; at 60 fps each
            // frame moves about 3% toward the target.
            combatMovement = Vector3.Lerp(combatMovement, targetDirection, 2.0f * Time.deltaTime);

            float desiredSpeed = combatMovement.z;

            if (isDone)
            {
                desiredSpeed = 0f;
            }

            UpdateAnimator(desiredSpeed, combatMovement.x, strafeSpeed);
        }
        else
        {
            combatMovement = Vector3.zero;
            float desiredSpeed;

            if (isDone)
            {
                desiredSpeed = 0f;
            }
            else
            {
                desiredSpeed = agent.desiredVelocity.magnitude;
            }

            // Chase speed applies while the chase state has set chasingTarget, and patrol speed
            // otherwise.
            float agentSpeed = context.chasingTarget ? chaseSpeed : patrolSpeed;

            UpdateAnimator(desiredSpeed, 0f, agentSpeed);
        }
    }

    private void InitBehaviors()
    {
        vanishEffect.target = gameObject;
        deadEffect.target = gameObject;

        if (groupBehavior != null)
        {
            groupBehavior.Init(this);
        }

        // aiBehavior is initialized before chaseBehavior.OnStart, which calls aiBehavior.OnStart
        // through the context.
        aiBehavior.Init(context);

        // spawner is called here without a null check, so it must be assigned before Start runs.
        spawner.OnDementorSpawned();
        chaseBehavior.OnStart(context);
        DementorSpawnerAroundObject.RegisterDementor(this);
    }

    protected override void StateRoutine()
    {
        if (isDead || cinematic)
        {
            return;
        }

        if (arianna.IsDead() || arianna.inJail)
        {
            return;
        }

        chaseBehavior.Execute(context);
    }

    public void TakeDamage(Damage damage)
    {
        // A hit with the same attackID as the last one is ignored, so one swing damages only once.
        if (isDead || damage.attackID == hitAttackID)
        {
            return;
        }

        if (!damage.ignoreRollOrDash && (rolling || dashing))
        {
            return;
        }

        // The ID is recorded before the dodge check, so a dodged attack cannot land later either.
        hitAttackID = damage.attackID;

        if (!damage.ignoreDefense && !inAttack)
        {
            // Outside its own attack, the dementor may dodge by chance, and the hit then counts as
            // a miss.
            if (CheckChanceToDash(chanceToDash)) // miss effect
            {
                return;
            }
        }

        int damageVal = damage.value;

        if (damageVal > 0 && damage.attackAbilities != null && damage.activateCritical)
        {
            if (Damage.TriggerSpecial(damage.CriticalHit, 0))
            {
                // Critical damage is floored; for example, 7 with multiplier 1.5 gives 10.
                damageVal = Mathf.FloorToInt(damageVal * damage.attackAbilities.criticalHitDamageMultiplier);
                CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
                cameraShake.SetSettings(shakeOnCritical);
                cameraShake.Shake();
            }
        }

        ReduceHealth(damageVal);

        // Recoil and the hit reaction play only when the hit leaves the dementor alive.
        if (currentHealth > 0)
        {
            animator.SetInteger(AnimatorStatics.Recoil_ID, 1);
            HitReaction();
        }

        // reset the animation state of the demetor to idle (fix for critical hits)
        animator.SetTrigger(AnimatorStatics.ResetState);

        

        // A hit that deals no damage spawns no particle. The particle sits at the dementor's x and
        // z at the hit's height.
        if (damageVal > 0)
        {
            // hit information
            hitInfo.position = new Vector3(cachedTransform.position.x, damage.hitPosition.y, cachedTransform.position.z);
            hitInfo.rotation = Quaternion.LookRotation(Vector3.back);
            hitInfo.hitName = damage.attackName;
            // hit particle event
            SendMessage("TriggerHitParticle", hitInfo, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Vanish()
    {
        // The isDead guard makes Vanish run once, whether Despawn or another caller starts it.
        if (isDead)
        {
            return;
        }

        isDead = true;
        DisableActions();
        StopBehaviors();
        animator.SetTrigger(AnimatorStatics.ResetState);
        animator.ResetTrigger(AnimatorStatics.MeleeAttack);
        if (spawner != null)
        {
            spawner.OnDementorDead();
        }
        vanishEffect.OnPlayerDead();
        vanishEffect.StartFading();
    }

    public override void OnDead()
    {
        DisableActions();
        StopBehaviors();

        // AlwaysAnimate keeps the death animation playing even when the dementor is off-screen.
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        animator.ResetTrigger(AnimatorStatics.MeleeAttack);
        if (spawner != null)
        {
            spawner.OnDementorDead();
        }

        DementorSpawnerAroundObject.UnregisterDementor(this);
        ReleaseEnemyLife(deadEffect);
    }

    public override void OnFinishedDeadAnimation() {
        deadEffect.StartFading();
    }

    public void OnSectorEnable()
    {
    }

    ///<summary>
    /// Called by room logic when the player exits a room - if this particle effect is still playing, disable it now and force its parent gameObject (this gameObject) to disable as well
    /// </summary>
    public void OnSectorDisable()
    {
        //Remove the death particle effect if it is active
        if (gameObject.activeSelf && isDead)
        {
            // If the magnet effect is still playing, HealPlayer is invoked first; the effect is
            // then disabled in either case.
            MultiParticlesMagnet multiMagnet = deadEffect.effectParticleSystem.GetComponent<MultiParticlesMagnet>();
            if(multiMagnet.IsPlaying)
                multiMagnet.HealPlayer();
            multiMagnet.DisableEffect();
        }
        DisableActions();
        StopBehaviors();
        if (spawner != null) {
            spawner.OnDementorDead();
        }

        deadEffect.Stop();
        vanishEffect.Stop();

        // Removed through the object pool with no delay.
        ObjectPoolSystem.DestroyGameObject(gameObject,0f);
    }

    private void StopBehaviors()
    {
        aiBehavior.OnEnd();
        chaseBehavior.OnEnd(context);   
    }
}
