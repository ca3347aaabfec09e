/*
 * Node actions for an AI behavior graph. Each OnUpdate call returns the node to run next: this
 * means stay, NextNode() means the default successor, and outputs[i] picks a named branch.
 * AICheckBlock branches on conditions, while Attack, ComboAttack, CounterAttack, Defense and Pause
 * drive the AgentAI found on behavior.context. Per-run state lives on that shared context, above
 * all ATK_ID and phase, which the attack and counter actions reset in OnStart before the first
 * update; timed nodes compare stateTimer with their duration. Most OnStart overrides also set the
 * agent's roll, dash and block chances and a stamina floor, and OnEnd gives back what the node
 * holds, such as a group attack slot or blocking.
 */
using System;
using UnityEngine;



namespace AI
{
    /// <summary>
    /// Two-way branch node that tests its conditions on each update and routes to output 1 (True)
    /// or output 0 (False).
    /// </summary>
    [Serializable]
    public class AICheckBlock : AIAction
    {
        /// <summary>
        /// How condition results are combined: AllOrNothing needs every condition to pass,
        /// FirstTrue needs any one.
        /// </summary>
        public enum CheckType
        {
            AllOrNothing,
            FirstTrue
        }


        public AICondition[] conditions;
        public CheckType checkType;

        /// <summary>
        /// Output order must match GetOutputName: index 0 is False and index 1 is True, which is
        /// how OnUpdate picks outputs[0] or outputs[1].
        /// </summary>
        public override int MaxAllowedOutputs => 2;
        public override string GetOutputName(int index)
        {
            if (index == 0) return "False";
            else return "True";
        }

        /// <summary>
        /// The editor node grows 50 units per condition from a base of 150, so three conditions
        /// give 150 + 150 = 300.
        /// </summary>
        public override float NodeHeight
        {
            get
            {
                if (conditions != null)
                    return 150 + conditions.Length * 50;
                else
                    return 150;
            }
        }

        public override float NodeWidth => 250;

        public override AIAction OnUpdate(AIBehavior behavior, float deltaTime)
        {
            bool condition;
            // FirstTrue acts as an OR that stops at the first passing condition, so later
            // conditions are not checked. With no conditions the result stays false and the False
            // output is taken.
            if (checkType == CheckType.FirstTrue)
            {
                condition = false;

                for (int i = 0; i < conditions.Length && !condition; i++)
                {
                    condition = conditions[i].Check(behavior);
                }
            }
            else
            {
                // AllOrNothing acts as an AND that stops at the first failing condition. With no
                // conditions the result stays true and the True output is taken.
                condition = true;

                for (int i = 0; i < conditions.Length && condition; i++)
                {
                    condition = conditions[i].Check(behavior);
                }
            }

            if (condition == true)
            {
                return outputs[1];
            }
            else
                return outputs[0];
        }
    }

    /// <summary>
    /// Single-attack node: it issues one MeleeAttack, waits for it to finish and then advances. It
    /// leaves early when the target is out of range, out of view or can't be aimed at, or when the
    /// group has granted no attack slot.
    /// </summary>
    public class Attack : AIAction
    {
        /// <summary>
        /// Attack id passed to AgentAI.MeleeAttack. It is separate from context.ATK_ID, which this
        /// node uses only as a 0/1 issued flag.
        /// </summary>
        public int ATK_ID;
        /// <summary>
        /// Minimum stamina applied in OnStart; 0 leaves stamina unchanged.
        /// </summary>
        public float staminaModifier;
        public float attackDistModifier;
        /// <summary>
        /// Roll, dash and block chances handed to SetChances in OnStart.
        /// </summary>
        public float rollProb;
        public float dashProb;
        public float blockProb;
        public bool ignoreAttackDist;

        public override float NodeHeight => base.NodeHeight;

        public override AIAction OnUpdate(AIBehavior behavior, float deltaTime)
        {
            // Once the attack is issued, the node only waits for inAttack to drop and then
            // advances.
            if (behavior.context.ATK_ID != 0)
            {
                if (!behavior.context.agentAI.inAttack)
                    return NextNode();
                else
                    return this;
            }

            AgentAI npc = behavior.context.agentAI;

            // While reloading, stunned or reacting to a hit, the node waits without issuing an
            // attack and without running the range checks.
            if (npc.reloading || npc.stunned || npc.hitReaction || npc.hitRecoil)
                return this;

            // Range, view and aim are checked on every update until the attack is issued. Any
            // failure hands control to the next node instead of waiting.
            if (!AIUtilities.InAttackRange(behavior.context, attackDistModifier, ignoreAttackDist))
                return NextNode();

            if (!behavior.context.targetInFov)
                return NextNode();

            if (behavior.context.agentAI.meleeManager.hasRangeWeapon)
                if (!behavior.context.agentAI.meleeManager.aimingHelper.CanAimToTarget(behavior.context.targetDirection, behavior.context.targetDistance))
                    return NextNode();

            // A needed reload uses up this update, and the attack is tried again on a later one.
            if (npc.meleeManager.needReload)
            {
                npc.ReloadWeapon();
            }
            else if (AIUtilities.CanAttack(npc))
            {
                bool canAttack = true;
                // In a group, an agent without a granted slot leaves the node. A refused
                // RequestAttack keeps the node here, so it retries on the next update.
                if (npc.groupBehavior != null)
                {
                    if (!npc.groupBehavior.HasGrantedSlot())
                        return NextNode();

                    canAttack = npc.groupBehavior.RequestAttack();
                }

                if (canAttack)
                {
                    npc.MeleeAttack(ATK_ID);
                    // Marks the attack as issued, so later updates take the wait branch at the
                    // top.
                    behavior.context.ATK_ID = 1;
                }
            }


            return this;
        }

        public override void OnStart(AIBehavior behavior)
        {
            base.OnStart(behavior);
            // context.ATK_ID is shared with other nodes, so it is reset here; otherwise a leftover
            // value would skip straight to the wait branch.
            behavior.context.ATK_ID = 0;
            AgentAI npc = behavior.context.agentAI;

            // Stamina floor: a modifier of 50 raises stamina 20 to 50 but leaves 80 at 80. A zero
            // modifier skips the check.
            if (staminaModifier != 0)
            {
                if (npc.currentStamina < staminaModifier)
                    npc.currentStamina = staminaModifier;
            }
            npc.SetChances(rollProb, dashProb, blockProb);
        }

        public override void OnEnd(AIBehavior behavior)
        {
            base.OnEnd(behavior);
            GroupBehavior g = behavior.context.agentAI.groupBehavior;
            if (g != null)
            {
                // The slot granted for this attack is given back only when the group is set to
                // release after each attack.
                if (g.releaseSlotAfterAttack)
                {
                    behavior.context.agentAI.groupBehavior.ReleaseSlot();
                }

            }
        }

    }

    /// <summary>
    /// Chain node: it issues the attacks in ATK_IDS in order, one per CanAttack window, using
    /// context.ATK_ID as the index of the next step, and advances after the last one finishes.
    /// </summary>
    [Serializable]
    public class ComboAttack : AIAction
    {

        public int[] ATK_IDS;
        /// <summary>
        /// Per-step attack distance modifiers, parallel to ATK_IDS. They are ignored unless both
        /// arrays have the same length.
        /// </summary>
        public float[] ATK_Mod;
        public float staminaModifier;

        public float rollProb;
        public float dashProb;
        public float blockProb;

        public bool ignoreAttackDist;
        /// <summary>
        /// When set, range, view and slot are rechecked before every step instead of only before
        /// the first.
        /// </summary>
        public bool alwasyCheckDist;

        /// <summary>
        /// Editor height is 160 plus 20 per attack, so four attacks give 240.
        /// </summary>
        public override float NodeHeight
        {
            get
            {
                if (ATK_IDS != null)
                    return 160 + (ATK_IDS.Length * 20);
                else
                    return 160;
            }
        }

        /// <summary>
        /// atkId is a position in the chain, not an attack id. The method returns the modifier at
        /// that position, or 0 when ATK_Mod is missing or its length differs from ATK_IDS.
        /// </summary>
        public float GetAttackDistMod(int atkId)
        {
            if (ATK_Mod == null || ATK_Mod.Length != ATK_IDS.Length)
            {
                return 0;
            }

            return ATK_Mod[atkId];
        }

        public override AIAction OnUpdate(AIBehavior behavior, float deltaTime)
        {

            AgentAI npc = behavior.context.agentAI;

            // The chain is done once every step has been issued (index equals length) and the last
            // attack has ended. Example: ATK_IDS {3, 5} issues 3 (index becomes 1), then 5 (index
            // 2); the next update with inAttack false returns NextNode.
            if (behavior.context.ATK_ID == ATK_IDS.Length && !behavior.context.agentAI.inAttack)
            {
                return NextNode();
            }
            else if (npc.stunned | npc.reloading)
            {
                // Stunned or reloading: wait and keep the current index.
                return this;
            }
            else
            {

                // A needed reload takes up the update before any range check runs.
                if(npc.meleeManager.needReload)
                {
                    npc.ReloadWeapon();
                    return this;
                }

                // The range check uses the distance modifier of the step about to be issued.
                if ((behavior.context.ATK_ID == 0 || alwasyCheckDist) && behavior.context.ATK_ID < ATK_IDS.Length)
                {
                    // After the last attack is issued ATK_ID equals the array length, and these
                    // checks are skipped while that attack finishes.
                    if (!AIUtilities.InAttackRange(behavior.context, GetAttackDistMod(behavior.context.ATK_ID), ignoreAttackDist))
                        return NextNode();

                    if (!behavior.context.targetInFov)
                        return NextNode();

                    if (npc.groupBehavior != null)
                    {
                        if (!npc.groupBehavior.HasGrantedSlot())
                            return NextNode();
                    }
                }

                // A step is issued only when the agent can attack and, if it is in a group,
                // RequestAttack allows it. Otherwise the same step is retried on the next update.
                if (AIUtilities.CanAttack(npc))
                {
                    if (npc.groupBehavior == null || npc.groupBehavior.RequestAttack())
                    {
                        npc.MeleeAttack(ATK_IDS[behavior.context.ATK_ID]);
                        // Advancing only after issuing is what brings ATK_ID to ATK_IDS.Length
                        // after the last step.
                        behavior.context.ATK_ID++;
                    }
                }
            }

            return this;
        }

        public override void OnStart(AIBehavior behavior)
        {
            base.OnStart(behavior);
            // Restarts the chain from its first attack each time the node is entered.
            behavior.context.ATK_ID = 0;
            AgentAI npc = behavior.context.agentAI;

            npc.SetChances(rollProb, dashProb, blockProb);

            if (staminaModifier != 0)
            {
                if (npc.currentStamina < staminaModifier)
                    npc.currentStamina = staminaModifier;
            }
        }

        public override void OnEnd(AIBehavior behavior)
        {
            base.OnEnd(behavior);
            GroupBehavior g = behavior.context.agentAI.groupBehavior;
            if (g != null)
            {
                // Same slot-release rule as Attack.
                if (g.releaseSlotAfterAttack)
                {
                    behavior.context.agentAI.groupBehavior.ReleaseSlot();
                }

            }
        }

    }

    /// <summary>
    /// Waits up to maxTime for a counter and reports Expired, Success or Failed. Roll and Dash
    /// counters answer the target's damaging attack with a chance-based roll or dash and succeed
    /// once that movement ends; Block succeeds when a hit is blocked.
    /// </summary>
    public class CounterAttack : AIAction
    {
        public enum CounterType
        {
            Roll,
            Dash,
            Block,
        }
        /// <summary>
        /// Value written to the animator's Counter integer while the counter is active; 0 clears
        /// it.
        /// </summary>
        public int counterAnim = 1;
        public float maxTime;
        /// <summary>
        /// Chance given to SetChances in OnStart and to the roll or dash check.
        /// </summary>
        public float maxProbability;
        public CounterType counterType;
        public float staminaModifier;


        /// <summary>
        /// Values for context.phase: phase 0 waits for a trigger, and phase 1 means a roll or dash
        /// counter is in progress.
        /// </summary>
        const int COUNTER_NONE = 0;
        const int COUNTER_SUCCESS = 1;
        const int COUNTER_FAILED = 2;

        /// <summary>
        /// Output order must match GetOutputName: 0 Expired, 1 Success, 2 Failed.
        /// </summary>
        public override int MaxAllowedOutputs => 3;

        public override string GetOutputName(int index)
        {
            if (index == 0) return "Expired";
            if (index == 1) return "Success";
            return "Failed";
        }

        public override float MaxTime => maxTime;

        public override AIAction OnUpdate(AIBehavior behavior, float deltaTime)
        {
            Invector.vCharacter player = behavior.context.agentAI.GetTargetCharacter();
            AgentAI npc = behavior.context.agentAI;

            // Losing sight of the target ends the counter as Expired in any phase.
            if (!behavior.context.canSeeTarget)
                return outputs[0];

            // A hit that was not blocked means the counter failed. A blocked hit falls through, so
            // a Block counter can report success below.
            if (behavior.context.hit)
            {
                if (!behavior.context.hitBlocked)
                    return outputs[2];
            }

            if (behavior.context.phase == 0)
            {

                // While the agent is blocking in the waiting phase, the Counter parameter is held
                // at 0, overriding the value set in OnStart.
                if(behavior.context.agentAI.blocking)
                {
                    behavior.context.agentAI.animator.SetInteger(AnimatorStatics.Counter, 0);
                }

                if (counterType != CounterType.Block)
                {
                    iMeleeManager meleeManager = player.GetComponent<iMeleeManager>();

                    // The roll or dash trigger fires only while the target is attacking and its
                    // weapon is applying damage.
                    if (player.inAttack && meleeManager.applyDamage)
                    {
                        if (counterType == CounterType.Roll)
                        {
                            npc.CheckChanceToRoll(maxProbability);
                        }
                        else if (counterType == CounterType.Dash)
                        {
                            npc.CheckChanceToDash(maxProbability);
                        }

                        behavior.context.agentAI.animator.SetInteger(AnimatorStatics.Counter, counterAnim);


                        // Phase 1 waits for the roll or dash to finish.
                        behavior.context.phase = 1;

                        return this;
                    }
                }
                else
                {
                    if (behavior.context.hitBlocked)
                        return outputs[1];
                }

                // If nothing triggered within maxTime seconds, the result is Expired.
                if (behavior.context.stateTimer > maxTime)
                    return outputs[0];

            }
            else if (behavior.context.phase == 1)
            {
                // Success is reported on the first update where the agent is neither rolling nor
                // dashing.
                if (!(behavior.context.agentAI.rolling | behavior.context.agentAI.dashing))
                    return outputs[1];
            }


            return this;
        }

        public override void OnEnd(AIBehavior behavior)
        {
            base.OnEnd(behavior);
            behavior.context.agentAI.animator.SetInteger(AnimatorStatics.Counter, 0);
            // Zeroing the chances keeps this node's probability from staying on the agent after
            // the node ends.
            behavior.context.agentAI.SetChances(0, 0, 0);
        }

        public override void OnStart(AIBehavior behavior)
        {
            base.OnStart(behavior);

            AgentAI npc = behavior.context.agentAI;

            // Only the chance matching counterType gets maxProbability. For example, Dash with 0.6
            // sets roll 0, dash 0.6 and block 0.
            if (counterType == CounterType.Block)
            {
                npc.SetChances(0, 0, maxProbability);
            }
            else if (counterType == CounterType.Roll)
            {
                npc.SetChances(maxProbability, 0, 0);
            }
            else if (counterType == CounterType.Dash)
            {
                npc.SetChances(0, maxProbability, 0);
            }

            // The counter starts from a non-blocking state.
            npc.blocking = false;
            npc.animator.SetInteger(AnimatorStatics.Counter, counterAnim);


            behavior.context.phase = COUNTER_NONE;

            if (staminaModifier != 0)
            {
                if (npc.currentStamina < staminaModifier)
                    npc.currentStamina = staminaModifier;
            }
        }

    }

    /// <summary>
    /// Holds the agent's blocking flag for duration seconds, re-evaluating CanDefend on each
    /// update, and clears it on exit.
    /// </summary>
    public class Defense : AIAction
    {
        public float duration;
        public float staminaModifier;

        public override float MaxTime => duration;

        public override AIAction OnUpdate(AIBehavior behavior, float deltaTime)
        {
            if (behavior.context.stateTimer > duration)
                return NextNode();


            AgentAI npc = behavior.context.agentAI;
            // Set on every update, so blocking drops as soon as CanDefend returns false and comes
            // back when it returns true.
            npc.blocking = npc.CanDefend();

            return this;
        }

        public override void OnEnd(AIBehavior behavior)
        {
            // Clears blocking so it does not carry over after the node ends.
            behavior.context.agentAI.blocking = false;
        }

        public override void OnStart(AIBehavior behavior)
        {
            base.OnStart(behavior);
            AgentAI npc = behavior.context.agentAI;

            if (staminaModifier != 0)
            {
                if (npc.currentStamina < staminaModifier)
                    npc.currentStamina = staminaModifier;
            }
        }
    }

    /// <summary>
    /// Idle node: it waits duration seconds of stateTimer and then advances. On entry it sets the
    /// chances and the stamina floor and clears blocking.
    /// </summary>
    public class Pause : AIAction
    {
        [Tooltip("Pause state duration in seconds")]
        public float duration;
        public float rollProb;
        public float dashProb;
        public float blockProb;
        public float staminaModifier;

        public override float MaxTime => duration;

        public override AIAction OnUpdate(AIBehavior behavior, float deltaTime)
        {
            // The comparison is strict, so the node leaves on the first update after duration has
            // passed.
            if (behavior.context.stateTimer > duration)
                return NextNode();

            return this;
        }

        public override void OnStart(AIBehavior behavior)
        {
            base.OnStart(behavior);
            AgentAI source = behavior.context.agentAI;

            source.SetChances(rollProb, dashProb, blockProb);
            source.blocking = false;


            if (staminaModifier != 0)
            {
                if (source.currentStamina < staminaModifier)
                    source.currentStamina = staminaModifier;
            }
        }
    }

}
