/*
 * Drives a melee enemy agent. Tick, scheduled through AILoadBalanced, runs only at LOD levels
 * below 2. Each run refreshes perception in the shared context, tunes NavMeshAgent avoidance,
 * picks the chase or patrol state and feeds movement to the animator. TakeDamage turns a Damage
 * into defense attempts, critical and bleeding effects, health loss, parry or hit reactions and
 * particles, with BlockAttack charging stamina for blocks. On death the enemy ignores collision
 * with Teseo.current's capsule. OnRespawn only re-enables the object and raises shouldRespawn;
 * RespawnEnemy performs the full reset and clears the flag.
 */
using UnityEngine;
using UnityEngine.AI;


public class Enemy : AgentAI, IRespawnHandler, IHitHandler, AILoadBalanced
{
    /// <summary>
    /// The two states StateRoutine switches between; chase also supplies sideSpeed for strafing
    /// movement.
    /// </summary>
    [Header("Behaviors")]
    [SerializeField]
    private ChaseAction chase;

    [SerializeField]
    private PatrolAction patrol;

    /// <summary>
    /// Calculators used by TakeDamage and BlockAttack; each Compute maps attack strength and weapon
    /// or block strength to a reaction or ratio.
    /// </summary>
    [Header("Reaction Params")]
    public HitReactionForce reactionForce;
    public RecoilReaction recoilReaction;
    public BlockReaction blockReaction;
    public DefenseRatio defenseRatio;
    public HitReactionForce parryReaction;
    [Tooltip("Avoidance priority if not attacking or chasing the player")]
    public int minAvoidancePrio;
    [Tooltip("Avoidance priority if attacking or chasing the player and very close to him")]
    public int maxAvoidancePrio;

    /// <summary>
    /// Set by OnRespawn and cleared at the end of RespawnEnemy.
    /// </summary>
    private bool flagRespawnNextUpdate;

    //INFO STATE
    private IAIState currentState;

    [Header("Animator")]
    public string startState = string.Empty;

    /// <summary>
    /// bestAvoidanceDist chooses high-quality avoidance while a detected player is nearer; below
    /// hightAvoidancePrioDist the agent takes maxAvoidancePrio.
    /// </summary>
    [Header("Avoidance")]
    public float bestAvoidanceDist = 10.0f;
    public float hightAvoidancePrioDist = 5.0f;



    public bool shouldRespawn
    {
        get { return flagRespawnNextUpdate; }
    }

    /// <summary>
    /// Base initialization runs first, then the target lookup and behavior setup, then the current
    /// LOD is applied once.
    /// </summary>
    protected void Start()
    {
        Init();
        
        // allow to have different types of behavior
        InitBehaviors();

        SetLod(GetCurrentLod());
    }

    protected void SetTargetsAndParameters()
    {

    }

    /// <summary>
    /// A dead enemy or a dead target clears sight, detection and alert. Otherwise, distance, the
    /// alert countdown, detection and the last known player position are updated.
    /// </summary>
    protected void UpdateAgentContext(AgentAIContext context, float deltaTime)
    {
        context.position = cachedTransform.position;
        context.rotation = cachedTransform.rotation;
        context.deltaTime = deltaTime;

        if(isDead || currentHealth <= 0)
        {
            context.canSeeTarget = false;
            context.registerPlayerPosition = false;
            context.alerted = false;
        }
        else if(!cachedTarget.IsDead())
        {
            Vector3 targetPosition = cachedTarget.cachedTransform.position;
            Vector3 dir = targetPosition - context.position;
            context.targetDistance = dir.magnitude;

            // The alert lasts as long as alertTimer; for example, 2 seconds at 0.5 per tick ends
            // on the fourth tick, when alerted turns false.
            if(context.alertTimer > 0.0f)
            {
                context.alertTimer -= deltaTime;
                context.alerted = (context.alertTimer > 0.0f);
            }
            
            // Once detected, the player stays detected while closer than the lost distance, even
            // without line of sight. Line of sight is tested only for an aggressive enemy.
            if(context.playerDetected)
            {
                float maxDistance = context.alerted ? alertStateLostDistance : distanceToLostTarget;

                context.playerDetected = context.targetDistance < maxDistance;
                
                if(context.targetDistance <= maxDistance && agressive)
                {
                    context.canSeeTarget = CheckLineOfSight(targetPosition, dir);
                }
                else
                {
                    context.canSeeTarget = false;
                }

                context.registerPlayerPosition = context.playerDetected;
            }
            else
            {
                // An undetected player becomes detected only through line of sight within the
                // detect distance, so a non-aggressive enemy never detects anyone on its own.
                float maxDistance = context.alerted ? alertStateMaxDistance : maxDetectDistance;

                if (context.targetDistance <= maxDistance && agressive)
                {
                    context.canSeeTarget = CheckLineOfSight(targetPosition, dir);
                }
                else
                {
                    context.canSeeTarget = false;
                }

                context.playerDetected = context.canSeeTarget;
                context.registerPlayerPosition = context.canSeeTarget;
            }
            
            // Only the horizontal direction is kept. lastPlayerPosition changes only while the
            // player is detected or seen.
            if(context.registerPlayerPosition)
            {
                context.lastPlayerPosition = targetPosition;

                context.targetDirection = dir;
                context.targetDirection.y = 0.0f;
            }
        }
        else
        {
            context.canSeeTarget = false;
            context.playerDetected = false;
            context.registerPlayerPosition = false;
            context.alerted = false;
        }
    }

    public float nextUpdate { get; set; }
    public float lastUpdate { get; set; }


    /// <summary>
    /// Always schedulable; Tick itself filters by LOD.
    /// </summary>
    public bool canSchedule
    {
        get { return true; }
    }

    public void Tick(float deltaTime)
    {
        // At LOD 2 and above the whole update is skipped, so AI, movement, ground checks and
        // bleeding all pause. Perception runs first, and the context is reset last, after every
        // step has read it.
        if (GetCurrentLod() < 2)
        {
            CheckHealth();
            StaminaRecovery(blocking, deltaTime);
            UpdateAgentContext(context, deltaTime);

            UpdateAvoidance();

            // execute AI code
            StateRoutine();

            // move
            ControlLocomotion(deltaTime);

            // solve ground state
            CheckGroundDistance();
            UpdateOnGroundState();

            // update bleeding if applicable
            bleeding.Update(this, deltaTime);

            ResetContextVariables();
        }
    }

    /// <summary>
    /// Revives the enemy, then resets the animator, actions, variables and motor, and warps the
    /// agent to startPosition. It also resets IK, the state machine, the death and particle
    /// effects, weapons and bleeding, plays the start state and finally clears the respawn flag.
    /// </summary>
    public void RespawnEnemy()
    {
        Revive();

        // reset animator
        animator.Rebind();
        DisableActions();
        ResetVars();
        ResetMotor();
        agent.enabled = true;
        agent.Warp(startPosition);
        ikHands.ResetIK();
        StopStateMachine();

        // disable effect if active
        EnemyDeathEffect enemyDread = GetComponent<EnemyDeathEffect>();
        enemyDread.Stop();
        MultiParticlesMagnet mpm = enemyDread.GetComponent<MultiParticlesMagnet>();
        if (mpm != null)
        {
            mpm.DisableEffect();
        }

        meleeManager.OnRespawn();
        bleeding.StopBleeding();


        if (!string.IsNullOrEmpty(startState))
        {
            animator.Play(startState);
        }


        flagRespawnNextUpdate = false;
    }

    /// <summary>
    /// Quality: a detected player nearer than bestAvoidanceDist gives high, no detection gives
    /// none, and a farther detected player gives low. Priority follows Unity's rule that lower
    /// values matter more: close or attacking enemies take maxAvoidancePrio, chasing ones 50, and
    /// all others 99.
    /// </summary>
    protected void UpdateAvoidance()
    {
        if (context.playerDetected && context.targetDistance < bestAvoidanceDist)
        {
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        }
        else if(!context.playerDetected)
        {
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        }
        else
        {
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
        }

        if (context.targetDistance < hightAvoidancePrioDist || inAttack)
        {
            agent.avoidancePriority = maxAvoidancePrio;
        }
        else if(context.chasingTarget)
        {
            agent.avoidancePriority = 50;
        }
        else
        {
            agent.avoidancePriority = 99;
        }
    }

    /// <summary>
    /// When strafing, the desired velocity is moved into local space, side movement is added, and
    /// the result is normalized and eased in. For example, at deltaTime 0.02 the blend covers 6% of
    /// the gap per tick. Otherwise the speed magnitude goes out with chaseSpeed or patrolSpeed;
    /// cinematics and finished paths send zeros.
    /// </summary>
    protected void ControlLocomotion(float deltaTime)
    {
        var agentDone = AgentDone();

        if (!cinematic)
        {
            if (strafing)
            {
                if (!agentDone)
                {
                    Vector3 inputPosition = agent.desiredVelocity;
                    inputPosition = cachedTransform.InverseTransformDirection(inputPosition);

                    if (context.sideMovement != 0)
                    {
                        inputPosition.x += context.sideMovement * chase.sideSpeed;
                    }

                    inputPosition = inputPosition.normalized;

                    combatMovement = Vector3.Lerp(combatMovement, inputPosition, 3.0f * deltaTime);
                    UpdateAnimator(combatMovement.z, combatMovement.x, strafeSpeed);
                }
                else
                {
                    combatMovement = Vector3.zero;
                    UpdateAnimator(0.0f, 0.0f, strafeSpeed);
                }
            }
            else
            {
                combatMovement = Vector3.zero;
                if (!agentDone)
                {
                    UpdateAnimator(agent.desiredVelocity.magnitude, 0.0f, context.chasingTarget ? chaseSpeed : patrolSpeed);
                }
                else
                {
                    UpdateAnimator(0.0f, 0.0f, 0.0f);
                }
            }
        }
        else
        {
            combatMovement = Vector3.zero;
            UpdateAnimator(0.0f, 0.0f, 0.0f);
        }
    }
    
    public void OnSectorEnable()
    {
        // Only a live, active enemy with an animator is reset when its sector turns on.
        if (gameObject.activeInHierarchy && gameObject.activeSelf && !isDead && animator != null)
        {
            // reset animator
            animator.Rebind();
            ResetMotor();
            ResetAgent();


            meleeManager.OnRespawn();
            ikHands.ResetIK();
            
            if (!string.IsNullOrEmpty(startState))
            {
                animator.Play(startState);
            }
        }
    }

    /// <summary>
    /// Cleanup runs only for an active, living enemy, so a killed enemy keeps its death effects
    /// running.
    /// </summary>
    public void OnSectorDisable()
    {
        // is the enemy being despawned (not killed in the combat)?
        if (gameObject.activeInHierarchy && gameObject.activeSelf && !isDead)
        {
            // disable effect if active
            MultiParticlesMagnet mpm = GetComponent<MultiParticlesMagnet>();
            EnemyDeathEffect enemyDread = GetComponent<EnemyDeathEffect>();

            if (mpm != null)
            {
                if (mpm.IsPlaying)
                {
                    mpm.HealPlayer();
                }

                mpm.DisableEffect();
            }

            enemyDread.Stop();

            bleeding.StopBleeding();

            DisableActions();
            ResetVars();
        }
    }

    /// <summary>
    /// Returns early without an animator. Otherwise it only reactivates the object and defers the
    /// reset through the flag, and it restores the collision that OnDead ignored.
    /// </summary>
    public void OnRespawn()
    {
        if (animator == null)
        {
            return;
        }
        gameObject.SetActive(true);
        flagRespawnNextUpdate = true;

        Physics.IgnoreCollision(Teseo.current.capsuleCollider, capsuleCollider, false);
    }

    /// <summary>
    /// AlwaysAnimate keeps the death animation running off screen until OnFinishedDeadAnimation
    /// restores CullUpdateTransforms. Collision with Teseo.current's capsule stays ignored until
    /// OnRespawn.
    /// </summary>
    public override void OnDead()
    {
        ReleaseEnemyLife(GetComponent<EnemyDeathEffect>());
        DisableActions();
        animator.ResetTrigger(AnimatorStatics.Reload);
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        animator.ResetTrigger(AnimatorStatics.MeleeAttack);
        StopStateMachine();
        StopAgent();
        
        bleeding.StopBleeding();

        agent.ResetPath();

        Physics.IgnoreCollision(Teseo.current.capsuleCollider, capsuleCollider, true);

        base.OnDead();
    }

    public override void OnFinishedDeadAnimation()
    {
        meleeManager.DropWeapons();
        EnemyDeathEffect enemyDread = GetComponent<EnemyDeathEffect>();
        enemyDread.StartFading();
        animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
    }

    /// <summary>
    /// Targets the object tagged targetTag and falls back to Teseo.current when none is found; the
    /// group behavior is optional.
    /// </summary>
    void InitBehaviors()
    {
        GameObject targetGameObject = GameObject.FindGameObjectWithTag(targetTag);
        if(targetGameObject != null)
        {
            cachedTarget = targetGameObject.GetComponent<Invector.vCharacter>();
        }
        else
        {
            cachedTarget = Teseo.current;
        }

        if (groupBehavior != null)
        {
            groupBehavior.Init(this);
        }

        currentState = null;

        aiBehavior.Init(context);

        if (!string.IsNullOrEmpty(startState))
        {
            animator.Play(startState);
        }
    }

    /// <summary>
    /// Ends the active state, the AI behavior and any group slot, and resets both states so that
    /// the next StateRoutine starts fresh.
    /// </summary>
    public void StopStateMachine()
    {
        if (currentState != null)
        {
            currentState.OnEnd(context);
            currentState = null;
        }

        aiBehavior.OnEnd();

        if (groupBehavior != null)
        {
            groupBehavior.ReleaseSlot();
            groupBehavior.Reset();
        }

        chase.OnReset(context);
        patrol.OnReset(context);
    }

    /// <summary>
    /// Picks one state per tick: none during cinematics; chase when aggressive and the player was
    /// detected, seen or landed a hit; patrol otherwise. A change calls OnEnd on the old state and
    /// OnStart on the new one, and Execute then runs every tick.
    /// </summary>
    protected override void StateRoutine()
    {
        if(currentHealth <= 0)
        {
            return;
        }

        IAIState state = null;
        if(cinematic)
        {
            state = null;
        }
        else if(agressive && (context.playerDetected | context.hit | context.canSeeTarget))
        {
            state = chase;
        }
        else
        {
            state = patrol;
        }
        
        if (currentState != null && !object.ReferenceEquals(currentState, state))
        {
            currentState.OnEnd(context);
            currentState = null;
        }

        if (state != null)
        {
            if (currentState == null)
            {
                state.OnStart(context);
                currentState = state;
            }

            state.Execute(context);
        }
    }

    public void KnockdownForce(Vector3 forceDirection)
    {
        if(IsDead() || stunned)
        {
            return;
        }

        // A force against the enemy's facing, where the dot product is negative, knocks it down
        // with direction -1; any other force uses 1.
        if(Vector3.Dot(forceDirection, cachedTransform.forward) < 0.0f)
        {
            KnockDown(knockdownTime, -1);
        }
        else
        {
            KnockDown(knockdownTime, 1);
        }

        reloading = false;
        resetAttack = true;
        
    }

    public void TakeDamage(Damage damage)
    {
        // A repeated attackID is ignored, so one attack damages this enemy only once.
        if (isDead || damage.attackID == hitAttackID)
        {
            return;
        }

        if (!damage.ignoreRollOrDash && (rolling | dashing))
        {
            return;
        }

        if (immunity)
        {
            ImmunityReaction(damage);
            return;
        }

        // The ID is stored only after the dodge and immunity checks, so an attack that was dodged
        // can still land later.
        hitAttackID = damage.attackID;

        // A hit from the target raises the alert only if the player was not yet detected, and it
        // makes the enemy aggressive in any case.
        if (damage.sender != null && damage.sender.gameObject.CompareTag (targetTag))
        {
            if(!context.playerDetected)
            {
                // trigger alert
                context.alerted = true;
                context.alertTimer = alertStatusTimer;
            }

            context.playerDetected = true;
            context.registerPlayerPosition = true;
			context.hit = true;
            context.hitDirection = damage.sender.position - cachedTransform.position;
            context.hitDirection.Normalize();
			agressive = true;
		}

        bool breakedDefense = false;
        int damageValue = damage.value;

        // CHECK DEFENSE

        // NOTE: player cannot roll over an incoming attack even if it has not been detected because the player was
        // not aware of it

        //isn't being hit by player's weapon animation and not currently executing an attack
        if (!damage.ignoreDefense && !(inAttack | reloading))
        {
            // roll or dash chance, if success roll and ignore hit
            if (!blocking && InsideBlockingFov())
            {
                // A successful roll or dash avoids the hit entirely. It is tried only when the
                // enemy is not already blocking and the attacker is inside the blocking field of
                // view.
                if(CheckChanceToRoll(chanceToRoll) || CheckChanceToDash(chanceToDash))
                {
                    return;
                }
            }

            if (blocking || CheckChanceToBlock(chanceToBlock))
            {
                damageValue = BlockAttack(damage, out breakedDefense);
                
                // A fully blocked hit ends here with hitBlocked set; damage that got through a
                // broken block carries on.
                if(damageValue == 0)
                {
                    context.hitBlocked = true;
                    return;
                }
            }
        }
        
        context.hitBlocked = false;
        context.defenseBroken = breakedDefense;

        // critical hit and bleeding
        if (damageValue > 0)
        {
            // Critical and bleeding effects apply only to damage that got through.
            damageValue = ComputeCriticalDamage(damage, damageValue);
        }

        ReduceHealth(damageValue);

        // COUNTER STRIKE?
        int recoilValue = 0;
        // A parry happens when the enemy is mid-attack, the incoming attack can be blocked, and
        // the enemy's own swing has not been reset, applied damage or entered a transition. A
        // nonzero result cancels the enemy's attack.
        if (inAttack && damage.activateBlock && damage.attackAbilities.blockAttack > 0 && 
            !resetAttack && !meleeManager.applyDamage && !animator.IsInTransition(fullBodyIndex))
        {
            recoilValue = parryReaction.Compute(attackBlockStrength, damage.attackStrength);
            
            // the "recoil" case cancel any current attacking action
            resetAttack = recoilValue == 0 ? false : true;
        }

        if (!IsDead())
        {
            // Reaction ID priority: parry recoil first, then 4 for a broken defense, then the
            // normal hit force.
            if(recoilValue != 0)
            {
                animator.SetInteger(AnimatorStatics.Recoil_ID, recoilValue);
            }
            else if (breakedDefense)
            {
                animator.SetInteger(AnimatorStatics.Recoil_ID, 4);
            }
            else
            {
                animator.SetInteger(AnimatorStatics.Recoil_ID, reactionForce.Compute(damage.attackStrength, attackBlockStrength));
            }

            // trigger special conditions

            // KNOCK DOWN
            if (!stunned && damage.activateKnockdown && Damage.TriggerSpecial(damage.Knockdown, immuneToKnockdown))
            {
                // Traps knock the enemy down along their own hit direction; other sources use -1.
                if (damage.fromTrap)
                {
                    KnockDown(knockdownTime, damage.hitDirection);
                }
                else
                {
                    KnockDown(knockdownTime, -1);
                }
            }
            // STUN?? strong so stun
            else if (!stunned && damage.activateStun && Damage.TriggerSpecial(damage.Stun, immuneToStun))
            {
                Stun(stunTime);
            }
            // otherwise play the hit reaction
            else
            {
                HitReaction();
            }
        }
        else if(!(damage.fromTrap | damage.fromSpell)) 
        {
            // A kill counts in the game stats only when the fatal damage came from neither a trap
            // nor a spell.
            GameStats.Inc(GameStats.KILLS, 1);
        }

        // cancel the attack
        if (resetAttack | reloading | stunned)
        {
            // An attack that was reset, a reload or a stun sends the animator back to its reset
            // state.
            animator.SetTrigger(AnimatorStatics.ResetState);
        }

        reloading = false;

        if (damageValue > 0d)
        {
            // Particles use the enemy's x and z with the hit's height, face world back, and use
            // the death variant once health is gone.
            hitInfo.position = new Vector3(cachedTransform.position.x, damage.hitPosition.y, cachedTransform.position.z);
            hitInfo.rotation = Quaternion.LookRotation(Vector3.back);
            hitInfo.hitName = damage.attackName;

            if (currentHealth > 0)
            {
                SendMessage("TriggerHitParticle", hitInfo, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SendMessage("TriggerDeadParticle", hitInfo, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void ImmunityReaction(Damage damage)
    {
        // Immune enemies push melee attackers into recoil 1; ranged hits get no reaction.
        if (damage.sender && !damage.ranged)
        {
            damage.sender.SendMessage("TriggerRecoil", 1, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Block attack and reduce stamina
    /// Return the post-blocking damage value
    /// </summary>
    /// <param name="damage"></param>
    /// <returns></returns>
    protected int BlockAttack(Damage damage, out bool breakedDefense)
    {
        breakedDefense = false;
        vMeleeWeapon weapon = meleeManager.CurrentDefenseWeapon();

        // With no stamina or no defense weapon the block fails and the full damage passes through.
        if(currentStamina <= 0.0f || weapon == null)
        {
            //return eventually the full damage. The result %of damage has been already applyed
            return damage.value;
        }

        int damageValue = damage.value;

        bool canBlockAttack = !damage.ignoreDefense;

        // Spells are blocked only by weapons with protectSpell, even when the damage ignores
        // defense. Other attacks also need the attacker inside the weapon's defense range.
        if (damage.fromSpell)
        {
            canBlockAttack = weapon.specialAbilities.protectSpell;
        }
        else if (canBlockAttack)
        {
            // check if the attack from "sender"
            canBlockAttack = meleeManager.AttackInDefenseRange(weapon, damage.sender);
        }

        if (canBlockAttack)
        {
            float increaseValue = defenseRatio.Compute(weapon, damage.attackStrength);
            // The stamina cost is staminaDamage times the defense ratio, rounded half away from
            // zero; for example, 7 × 1.5 = 10.5 costs 11.
            float staminaDamage = (float)System.Math.Round(damage.staminaDamage * increaseValue, System.MidpointRounding.AwayFromZero);
            currentStamina -= staminaDamage;
            // With enough stamina the whole hit is blocked, a melee attacker recoils, and the
            // block sound, particle and animation play.
            if (currentStamina >= 0)
            {
                damageValue = 0;
                staminaRecoveryDelay = weapon.d_staminaRecoveryDelay;

                int attackRecoil = recoilReaction.Compute(weapon, damage.attackStrength);
                int blockReact = blockReaction.Compute(weapon, damage.attackStrength);

                if (damage.sender != null)
                {
                    if (attackRecoil > 0 && !damage.ranged)
                    {
                        damage.sender.SendMessage("TriggerRecoil", attackRecoil, SendMessageOptions.DontRequireReceiver);
                    }
                }
                
                weapon.PlayDEFSound();

                Quaternion rotation = Quaternion.LookRotation(new Vector3(cachedTransform.position.x, damage.hitPosition.y, cachedTransform.position.z) - damage.hitPosition);
                weapon.InstantiateParticle(damage.hitPosition, rotation);

                TriggerBlock(blockReact);
            }
            else
            {
                // currentStamina is negative here, so the uncovered share of the damage passes.
                // For example, damage 20, cost 10 and stamina 4 leave -6, giving ceil(20 × 6 / 10)
                // = 12. Stamina is then zeroed and the break recovery delay applies.
                damageValue = Mathf.CeilToInt((-damageValue * currentStamina) / staminaDamage);
                currentStamina = 0.0f;
                staminaRecoveryDelay = weapon.d_staminaRecoveryDelayBreak;
                breakedDefense = true;
            }
        }

        return damageValue;
    }

    /// <summary>
    /// A critical multiplies the damage and rounds down, so 15 × 1.5 = 22.5 gives 22, and it shakes
    /// the main camera if that has a CameraShake. Bleeding is rolled separately and can occur
    /// without a critical; a null attackAbilities leaves the value unchanged.
    /// </summary>
    public int ComputeCriticalDamage(Damage damage, int damageValue)
    {
        if (damage.attackAbilities != null)
        {
            if (damage.activateCritical && Damage.TriggerSpecial(damage.CriticalHit, 0))
            {
                damageValue = Mathf.FloorToInt(damageValue * damage.attackAbilities.criticalHitDamageMultiplier);

                CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
                if (cameraShake != null)
                {
                    cameraShake.SetSettings(shakeOnCritical);
                    cameraShake.Shake();
                }
            }
        
            if (Damage.TriggerSpecial(damage.Bleeding, immuneToBleeding))
            {
                bleeding.duration = damage.attackAbilities.bleedingDuration;
                bleeding.bleedingRate = damage.attackAbilities.bleedingHpRate;
                bleeding.StartBleeding();
            }
        }

        return damageValue;
    }

    public void ComputeReaction(Damage damage, bool breakedDefense)
    {
    }


    void OnAnimatorIK()
    {
        if (agent == null && ikHands == null)
        {
            return;
        }

        // Left-hand IK applies only with a two-handed right-hand weapon. It fades out during
        // actions or death. Otherwise it uses leftHandIK_Hi when agent.speed, the agent's maximum
        // speed setting, is at least 0.5, else leftHandIK_Low, and fades in at 3 × deltaTime.
        vCollectableMelee rightHandWeapon = meleeManager.RightHandWeapon;
        if (rightHandWeapon != null && rightHandWeapon.meleeWeapon.useTwoHand)
        {
            if (actions || isDead || rightHandWeapon == null)
            {
                ikHands.FadeOutIK(Time.deltaTime);
            }
            else if (rightHandWeapon != null)
            {
                if (agent.speed >= 0.5f)
                {
                    ikHands.leftHandTarget = rightHandWeapon.meleeWeapon.leftHandIK_Hi;
                }
                else
                {
                    ikHands.leftHandTarget = rightHandWeapon.meleeWeapon.leftHandIK_Low;
                }
                ikHands.leftHandWeight = 1.0f;
                ikHands.FadeInIK(3f * Time.deltaTime);
                ikHands.OnAnimatorIK(animator);
            }
        }
    }

}

/// <summary>
/// used to customize the behavior of an agent if it one in a slot
/// </summary>
public struct SlotLimits
{
    public Vector3 minDir;
    public Vector3 maxDir;

    /// <summary>
    /// d1 becomes minDir and d2 becomes maxDir exactly as given; nothing checks or normalizes them.
    /// </summary>
    public SlotLimits(Vector3 d1, Vector3 d2)
    {
        minDir = d1;
        maxDir = d2;
    }
}
