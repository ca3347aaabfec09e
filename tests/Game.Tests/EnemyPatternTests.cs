/*
 * Tests how an enemy's AI pattern runs its nodes and how enemies share the player's battle circle.
 * Patterns are built from Node calls, whose trailing arguments are the node's outputs, and are
 * started with StartDirector. Run and CurrentNode show which node is active, and PlayAttack plays
 * each attack the animator asks for so attack nodes can end. The group tests place several enemies
 * around the player and check slot assignment, slot capacity and the attack budget of
 * EnemyBattleCircle and GroupBehavior.
 */
using System.Collections.Generic;
using System.Linq;
using AI;
using Game.Tests.Fixtures;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixtures.EnemyFixture;

namespace Game.Tests
{
    public class EnemyPatternTests : EnemyTestBase
    {
        // Steps the frames and lists the nodes run, each once per stay; attacks asked for are played.
        static List<AIAction> Run(Enemy enemy, int frames, params AIAction[] skip)
        {
            var seen = new List<AIAction>();
            for (int i = 0; i < frames; i++)
            {
                Step(1);
                if (enemy.animator.GetBool("MeleeAttack")) PlayAttack(enemy);
                AIAction node = CurrentNode(enemy);
                // A node is added only when it differs from the last one added, so a node reached
                // again after another is listed again. Nodes in skip, such as a check that is
                // passed straight through, are left out.
                if (node != null && !skip.Contains(node) && (seen.Count == 0 || seen[seen.Count - 1] != node)) seen.Add(node);
            }
            return seen;
        }

        static AICondition Condition(AICondition.ConditionType type, float value, bool invert = false) =>
            new AICondition { type = type, value = value, invert = invert };

        [Fact]
        public void TheBehaviourRunsOneNodeAtATimeAndFollowsItsOutputs()
        {
            Player();
            var pause = Node<Pause>(n => n.duration = 0.5f);
            var attack = Node<Attack>(n => n.ATK_ID = 2, pause);
            var defense = Node<Defense>(n => n.duration = 0.5f);
            // The check takes its first output when the condition fails and its second when it
            // holds. At 6 m the 2.5 distance test fails, so the enemy defends first.
            var check = Node<AICheckBlock>(n => n.conditions = new[] { Condition(AICondition.ConditionType.PlayerDistance, 2.5f) }, defense, attack);
            var enemy = Build(new Vector3(0f, 0f, 6f), Pattern(check, defense, attack, pause));
            StartDirector();

            Step(10);
            Assert.Same(defense, CurrentNode(enemy));
            Assert.True(enemy.blocking);

            // With the check skipped, the expected order shows the enemy, which is free to chase,
            // taking the attack once close. The pause follows, and then the attack again.
            var seen = Run(enemy, 480, check);
            Assert.Equal(new AIAction[] { defense, attack, pause, attack }, seen.Take(4));
            Assert.Equal(2, enemy.animator.GetInteger("ATK_ID"));
            Assert.False(enemy.blocking);
            NoExceptions();
        }

        [Fact]
        public void NodeTimersRunOnTheDirectorsTickTime()
        {
            Player();
            var defense = Node<Defense>(n => n.duration = 10f);
            var pause = Node<Pause>(n => n.duration = 1f, defense);
            var enemy = Build(new Vector3(0f, 0f, 6f), Pattern(pause, defense), e => e.chaseSpeed = 0f);
            StepSeconds(2f); // the level starts a while into the run
            // The pause's 1 s is timed from here, not from the level start: at 0.8 s it still
            // runs, and by 1.2 s the defense does.
            StartDirector();

            StepSeconds(0.8f);
            Assert.Same(pause, CurrentNode(enemy));
            StepSeconds(0.4f);
            Assert.Same(defense, CurrentNode(enemy));

            // Switched off for longer than the defense lasts, it goes on from where it was.
            enemy.gameObject.SetActive(false);
            StepSeconds(10f);
            enemy.gameObject.SetActive(true);
            StepSeconds(0.5f);
            Assert.Same(defense, CurrentNode(enemy));
        }

        [Theory]
        [InlineData(AICheckBlock.CheckType.AllOrNothing, 0, false)]
        [InlineData(AICheckBlock.CheckType.AllOrNothing, 3, true)]
        [InlineData(AICheckBlock.CheckType.FirstTrue, 0, true)]
        [InlineData(AICheckBlock.CheckType.FirstTrue, 4, false)]
        public void ACheckBlockTestsAllItsConditionsOrStopsAtTheFirstTrue(AICheckBlock.CheckType checkType, int inverted, bool passes)
        {
            Player();
            var no = Node<Pause>();
            var yes = Node<Pause>();
            var check = Node<AICheckBlock>(n =>
            {
                n.checkType = checkType;
                // Each bit of inverted flips one condition: 1 the Hp test, 2 the PlayerHp test, 4
                // the distance test. The rows show that here, uninverted, Hp and PlayerHp fail and
                // the 6 m distance holds. AllOrNothing therefore needs 3 to pass, and FirstTrue
                // fails only with 4.
                n.conditions = new[]
                {
                    Condition(AICondition.ConditionType.Hp, 50f, (inverted & 1) != 0),
                    Condition(AICondition.ConditionType.PlayerHp, 10f, (inverted & 2) != 0),
                    Condition(AICondition.ConditionType.PlayerDistance, 10f, (inverted & 4) != 0)
                };
            }, no, yes);
            var enemy = Build(new Vector3(0f, 0f, 6f), configure: e => e.chaseSpeed = 0f);
            StartDirector();
            Step(5);

            // OnUpdate is called directly, and the node it returns is the output taken.
            Assert.Same(passes ? yes : no, check.OnUpdate(enemy.aiBehavior, 0f));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AComboPlaysItsAttacksInTurnEachAfterTheLastHasEnded(bool rangePerAttack)
        {
            Player();
            var pause = Node<Pause>(n => n.duration = 5f);
            var combo = Node<ComboAttack>(n =>
            {
                n.ATK_IDS = new[] { 3, 4 };
                // The range is checked again before every hit, each with its own modifier.
                if (rangePerAttack)
                {
                    n.ATK_Mod = new[] { 0.5f, 0.5f };
                    n.alwasyCheckDist = true;
                }
            }, pause);
            var wait = Node<Pause>(n => n.duration = 0.2f, combo);
            // The enemy stands 2.5 m away and does not chase, so both variants must reach their
            // hits from there.
            var enemy = Build(new Vector3(0f, 0f, 2.5f), Pattern(wait, combo, pause), e => e.chaseSpeed = 0f);
            StartDirector();

            var attacks = new List<int>();
            // The loop stops once the pause after the combo is current, or after 180 frames. Each
            // requested attack is recorded and played out, so the next one can start.
            for (int i = 0; i < 180 && CurrentNode(enemy) != pause; i++)
            {
                Step(1);
                if (enemy.animator.GetBool("MeleeAttack"))
                {
                    attacks.Add(enemy.animator.GetInteger("ATK_ID"));
                    PlayAttack(enemy);
                }
            }
            Assert.Equal(new[] { 3, 4 }, attacks);
            Assert.Same(pause, CurrentNode(enemy));
            NoExceptions();
        }

        [Theory]
        [InlineData(0, false, 0)]
        [InlineData(1, false, 1)]
        [InlineData(1, true, 2)]
        public void ABlockCounterExpiresSucceedsOnABlockedHitOrFailsOnAHitThatGetsThrough(int hits, bool unblockable, int output)
        {
            var player = Player();
            // Three long pauses keep the output taken current long enough to check. Output 0
            // follows when the 1 s window expires, 1 a blocked hit, and 2 a hit that gets through.
            var outputs = new AIAction[] { Node<Pause>(n => n.duration = 10f), Node<Pause>(n => n.duration = 10f), Node<Pause>(n => n.duration = 10f) };
            var counter = Node<CounterAttack>(n =>
            {
                n.counterType = CounterAttack.CounterType.Block;
                n.maxTime = 1f;
                n.maxProbability = 1f;
            }, outputs);
            var enemy = Build(new Vector3(0f, 0f, 2f), Pattern(counter, outputs[0], outputs[1], outputs[2]), e => e.chaseSpeed = 0f);
            StartDirector();
            Step(5);
            Assert.Same(counter, CurrentNode(enemy));

            for (int i = 0; i < hits; i++)
                enemy.TakeDamage(new Damage { value = 10, staminaDamage = 10, attackStrength = 1, sender = player.transform, hitPosition = Vector3.up, attackID = 7, ignoreDefense = unblockable });
            StepSeconds(1.2f);

            Assert.Same(outputs[output], CurrentNode(enemy));
        }
    }

    public class EnemyGroupTests : EnemyTestBase
    {
        static AIPattern Attacker()
        {
            var pause = Node<Pause>(n => n.duration = 0.2f);
            // An attack with ID 1 that leads to a 0.2 s pause.
            return Pattern(Node<Attack>(n => n.ATK_ID = 1, pause), pause);
        }

        [Fact]
        public void EnemiesAroundThePlayerEachTakeASlotAndAtMostMaxAttacksOfThemAttackAtOnce()
        {
            var player = Player();
            var around = new[] { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
            // Four enemies stand 2.5 m out, each turned to face the player, and each must get its
            // own slot.
            var enemies = around.Select(d => Build(d * 2.5f, Attacker(), e =>
            {
                e.chaseSpeed = 0f;
                e.transform.rotation = Quaternion.LookRotation(-d);
            })).ToArray();
            StartDirector();
            Step(5);
            Assert.Equal(4, enemies.Select(e => e.groupBehavior.GetSlotAssigned()).Distinct().Count());
            var circle = player.GetComponent<EnemyBattleCircle>();

            int most = 0;
            for (int i = 0; i < 300; i++)
            {
                Step(1);
                // Over 300 frames, the most enemies attacking at once must equal the circle's
                // maxAttacks, neither more nor fewer.
                most = Mathf.Max(most, enemies.Count(e => e.inAttack));
                foreach (var e in enemies.Where(e => e.animator.GetBool("MeleeAttack"))) PlayAttack(e);
            }

            Assert.Equal(circle.maxAttacks, most);
            Assert.All(enemies, e => Assert.Equal(1, e.animator.GetInteger("ATK_ID")));
            NoExceptions();
        }

        [Fact]
        public void SlottedEnemiesCloseInOnTheirSlotsDirectionAroundThePlayer()
        {
            Player();
            // Long pauses keep both enemies idle in their patterns while the circle places them.
            var east = Build(new Vector3(2.5f, 0f, 0f), Pattern(Node<Pause>(n => n.duration = 100f)));
            var west = Build(new Vector3(-2.5f, 0f, 0f), Pattern(Node<Pause>(n => n.duration = 100f)));
            StartDirector();
            Step(10);

            Assert.True(east.strafing);
            Assert.Equal(0, east.groupBehavior.GetSlotAssigned());
            Assert.Equal(3, west.groupBehavior.GetSlotAssigned());
            // Slot 0 lies east and slot 3 west, each destination 1 m from the player on that side.
            Assert.True(Vector3.Distance(east.agent.destination, new Vector3(1f, 0f, 0f)) < 0.01f);
            Assert.True(Vector3.Distance(west.agent.destination, new Vector3(-1f, 0f, 0f)) < 0.01f);
        }

        [Fact]
        public void TheCircleGrantsSlotsUpToItsCapacityTheRestWaitUntilOneIsFreed()
        {
            Teseo player = null;
            StandIn.Engine.Build(() =>
            {
                player = Player();
                player.GetComponent<EnemyBattleCircle>().slotCapacity = 2;
            });
            // Capacity 2 with three enemies leaves exactly one waiting, and a waiting enemy is
            // refused an attack.
            var enemies = new[] { -1f, 0f, 1f }.Select(x => Build(new Vector3(x, 0f, 2.5f), Pattern(Node<Pause>(n => n.duration = 100f)), e => e.chaseSpeed = 0f)).ToArray();
            StartDirector();
            Step(5);
            var circle = player.GetComponent<EnemyBattleCircle>();
            Assert.Equal(2, enemies.Count(e => circle.HasGrantedSlot(e.groupBehavior)));
            var waiting = enemies.Single(e => !circle.HasGrantedSlot(e.groupBehavior));
            Assert.False(circle.RequestAttack(waiting.groupBehavior));

            // Zero health frees the dead enemy's slot within five frames; the waiting one gets it
            // and may then attack.
            enemies.First(e => e != waiting).currentHealth = 0;
            Step(5);
            Assert.True(circle.HasGrantedSlot(waiting.groupBehavior));
            Assert.True(circle.RequestAttack(waiting.groupBehavior));
        }

        [Fact]
        public void AnAttackCostsItsWeightCappedAtMaxAttacksAndACancelReturnsIt()
        {
            var player = Player();
            var heavy = Build(new Vector3(-1f, 0f, 2.5f), Pattern(Node<Pause>(n => n.duration = 100f)), e => e.chaseSpeed = 0f);
            var light = Build(new Vector3(1f, 0f, 2.5f), Pattern(Node<Pause>(n => n.duration = 100f)), e => e.chaseSpeed = 0f);
            // At weight 5 the heavy enemy's request succeeds and takes the whole budget. The light
            // one is refused until CancelAttack returns the budget, and then the heavy one is
            // refused in turn.
            heavy.GetComponent<GroupBehavior>().attackWeight = 5;
            StartDirector();
            Step(5);

            Assert.True(heavy.groupBehavior.RequestAttack());
            Assert.False(light.groupBehavior.RequestAttack());
            heavy.groupBehavior.CancelAttack();
            Assert.True(light.groupBehavior.RequestAttack());
            Assert.False(heavy.groupBehavior.RequestAttack());
        }
    }
}
