/*
 * Tests the state behaviours and effect components that an enemy's animator states drive. Caster
 * builds an enemy 6 m in front of the player, with extra base-layer states that each hold one
 * behaviour, and adds the components a test needs. Playing a state with animator.Play then enters
 * its behaviour. The other helpers make particle systems that do not play on awake, inactive
 * objects, and interactors with one activation of a given length. The last tests cover an effect
 * that targets the player whenever it is enabled and the archer's aiming helper.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EnemyEffectTests : EnemyTestBase
    {
        // An enemy 6 m in front of the player whose controller also has the given base-layer states, each
        // carrying its state behaviour (entered as the boss's controller enters it); add puts its effect components.
        static Enemy Caster(System.Action<Enemy> add, params (string state, StateMachineBehaviour behaviour)[] states)
        {
            // The player is made only for its side effect; tests reach it through Teseo.current.
            Player();
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 6f), configure: e =>
            {
                e.chaseSpeed = 0f;
                // Each state lasts 0.5 s and then moves to Idle, which is why tests wait 0.6 s to
                // be sure a state has been left.
                e.GetComponent<Animator>().runtimeAnimatorController = EnemyFixture.Controller(states.Select(s =>
                    new AnimatorStateDefinition { name = s.state, length = 0.5f, next = "Idle", behaviours = { s.behaviour } }).ToArray());
                add(e);
            });
            EnemyFixture.StartDirector();
            Step(5);
            return enemy;
        }

        static T Behaviour<T>(System.Action<T> set = null) where T : StateMachineBehaviour
        {
            var b = ScriptableObject.CreateInstance<T>();
            set?.Invoke(b);
            return b;
        }

        static ParticleSystem Particles(Component owner, string name)
        {
            var ps = new GameObject(name).AddComponent<ParticleSystem>();
            ps.transform.SetParent(owner.transform, false);
            var main = ps.main;
            // Not playing on awake, so an isPlaying assert shows that the effect started it.
            main.playOnAwake = false;
            return ps;
        }

        static GameObject Off(string name)
        {
            var go = new GameObject(name);
            // Starting inactive lets activeSelf show that the effect switched the object on.
            go.SetActive(false);
            return go;
        }

        static Interactor Act(string name, float seconds)
        {
            var act = new GameObject(name).AddComponent<Interactor>();
            // The activation's duration is how long the tests expect the interactor to keep
            // playing.
            act.activations = new List<EnableGameObject> { new EnableGameObject { duration = seconds } };
            return act;
        }

        [Fact]
        public void APowerUpStateBoostsHealsOncePerEffectCastsSpawnsOnceAndPlaysItsInteractor()
        {
            var enemy = Caster(e =>
            {
                e.gameObject.AddComponent<BoostAttackAI_effect>().particleBoost = Particles(e, "Boost");
                var heal = e.gameObject.AddComponent<HealAI_effect>();
                heal.hpRestored = 30;
                heal.duration = 1f;
                heal.particles = Particles(e, "Heal");
                heal.audioSource = e.gameObject.AddComponent<AudioSource>();
                var special = e.gameObject.AddComponent<SpecialAttackAI_effect>();
                special.projectileList = new[] { Off("Orb0") };
                special.duration = 0.5f;
                var spawn = e.gameObject.AddComponent<SpawnAttackAI_effect>();
                spawn.spawnsOnceElements = new[] { Off("Guard") };
                spawn.spawnEffect = Off("Portal");
                spawn.particleEffect = Particles(e, "PortalFx");
                e.gameObject.AddComponent<PlayInteractor>().interactorToPlay = Act("Roar", 2f);
            }, ("PowerUp", Behaviour<BoostAttackAI>(b => b.boost = b.heal = b.specialAttack = b.spawnOnce = b.activateObject = true)));
            // 40 health and 5 s of bleeding show the heal adding its 30, to 70, and clearing the
            // bleed.
            enemy.currentHealth = 40;
            enemy.bleeding.duration = 5f;

            enemy.animator.Play("PowerUp");
            Step(2);
            Assert.True(enemy.animator.GetBool("Boost"));
            Assert.True(enemy.GetComponent<BoostAttackAI_effect>().particleBoost.isPlaying);
            Assert.Equal(70, enemy.currentHealth);
            Assert.Equal(0f, enemy.bleeding.duration);
            var orb = enemy.GetComponent<SpecialAttackAI_effect>().projectileList[0];
            Assert.True(orb.activeSelf);
            // The orb is moved away so that its return to the origin, after the 0.5 s special
            // duration, can be seen.
            orb.transform.position += new Vector3(0f, 0f, 5f);
            Assert.True(enemy.GetComponent<SpawnAttackAI_effect>().spawnsOnceElements[0].activeSelf);
            Assert.True(enemy.GetComponent<SpawnAttackAI_effect>().spawnEffect.activeSelf);
            Assert.True(enemy.GetComponent<PlayInteractor>().interactorToPlay.isPlaying);

            StepSeconds(0.6f);
            Assert.Equal(Vector3.zero, orb.transform.position);
            // Entering again at once heals nothing, since the heal's 1 s duration has not passed.
            // After another 0.6 s a third entry heals 30 more, to 100.
            enemy.animator.Play("PowerUp");
            Step(2);
            Assert.Equal(70, enemy.currentHealth);
            StepSeconds(0.6f);
            enemy.animator.Play("PowerUp");
            Step(2);
            Assert.Equal(100, enemy.currentHealth);
            NoExceptions();
        }

        [Fact]
        public void ASummonStateSpawnsItsMinionsWhileImmuneAndTheyGoWhenTheBossDies()
        {
            // The minion prefab is registered under the path spawnLoopElement loads. It carries
            // DestroySpawnedOnBossDead, so minions can be counted and tied to their boss.
            Engine.RegisterPrefab("Boss/Minion", () => new GameObject("Minion").AddComponent<DestroySpawnedOnBossDead>().gameObject);
            var enemy = Caster(e =>
            {
                var spawn = e.gameObject.AddComponent<SpawnAttackAI_effect>();
                spawn.spawnQuantity = 2;
                spawn.spawnLoopElement = Resources.Load<GameObject>("Boss/Minion");
                spawn.spawnPoints = new[] { new GameObject("Rift") };
                // With quantity 2 and delay 0.3, one minion exists after two frames and the second
                // within 0.7 s, when spawning ends.
                spawn.delay = 0.3f;
                spawn.spawnEffect = Off("Portal");
                spawn.pivotEffect = e.transform;
            }, ("Summon", Behaviour<BoostAttackAI>(b => b.spawnLoop = true)));
            int Minions() => Object.FindObjectsOfType<DestroySpawnedOnBossDead>().Length;

            enemy.animator.Play("Summon");
            Step(2);
            // While summoning, the boss is immune and the portal shows. Both end with the second
            // minion, when SpawnDone is set.
            Assert.True(enemy.immunity);
            Assert.True(enemy.GetComponent<SpawnAttackAI_effect>().spawnEffect.activeSelf);
            Assert.Equal(1, Minions());
            Assert.Same(enemy, Object.FindObjectOfType<DestroySpawnedOnBossDead>().enemyOwner);

            StepSeconds(0.7f);
            Assert.Equal(2, Minions());
            Assert.False(enemy.immunity);
            Assert.True(enemy.animator.GetBool("SpawnDone"));
            Assert.False(enemy.GetComponent<SpawnAttackAI_effect>().spawnEffect.activeSelf);

            // Setting zero health, with no damage call, is enough for the minions to go within two
            // frames.
            enemy.currentHealth = 0;
            Step(2);
            Assert.Equal(0, Minions());
        }

        [Theory]
        [InlineData(2f, 2f)]
        [InlineData(0f, 0f)]
        public void ARageStatePlaysItsEffectAndKeepsItsMoveSetWhileTheEnemyTicks(float moveSet, float animatorMoveSet)
        {
            var enemy = Caster(e =>
            {
                var effect = e.gameObject.AddComponent<EnemyEffect>();
                effect.effect = Particles(e, "Rage");
                // The animator's MoveSet_ID is expected to equal MoveSetID as given, zero
                // included.
                effect.MoveSetID = moveSet;
            }, ("Rage", Behaviour<EnemyEffectBehaviour>()));

            enemy.animator.Play("Rage");
            StepSeconds(0.5f);

            Assert.True(enemy.GetComponent<EnemyEffect>().effect.isPlaying);
            Assert.Equal(animatorMoveSet, enemy.animator.GetFloat("MoveSet_ID"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheRechargeEffectShowsFromTheReloadsStartToItsEndOrTheEnemysDeath(bool killed)
        {
            var enemy = Caster(e =>
            {
                var recharge = e.gameObject.AddComponent<EnemyRechargeEffect>();
                recharge.rechargeParticle = Particles(e, "Charge");
                recharge.rechargeEffect = Off("Glow");
            });
            var effect = enemy.GetComponent<EnemyRechargeEffect>();

            // Starting the reload shows the particle and the glow within a frame. Either
            // ReloadEffectEnd or zero health hides the glow within three frames.
            effect.ReloadEffectStart();
            Step(1);
            Assert.True(effect.rechargeParticle.isPlaying);
            Assert.True(effect.rechargeEffect.activeSelf);

            if (killed) enemy.currentHealth = 0;
            else effect.ReloadEffectEnd();
            Step(3);
            Assert.False(effect.rechargeEffect.activeSelf);
        }

        [Fact]
        public void StatesPlayTheirInteractorARandomPickThatFallsBackWhenBusyAndClearTheWaitFlag()
        {
            var enemy = Caster(e =>
            {
                e.gameObject.AddComponent<PlayInteractor>().interactorToPlay = Act("Cast", 1f);
                var random = e.gameObject.AddComponent<RandomInteractor>();
                random.interactorList = new[] { Act("Bolt", 1f), Act("Flame", 1f) };
                // Asking for two from a list of two means both must end up playing, whichever is
                // picked first.
                random.numInteractor = 2;
            }, ("Cast", Behaviour<PlayInteractorBehaviour>()), ("Storm", Behaviour<RandomInteractorAIBehavior>()), ("Wait", Behaviour<WaitAIBehaviour>()));

            enemy.animator.Play("Cast");
            Step(1);
            Assert.True(enemy.GetComponent<PlayInteractor>().interactorToPlay.isPlaying);

            enemy.animator.Play("Storm");
            Step(1);
            Assert.All(enemy.GetComponent<RandomInteractor>().interactorList, i => Assert.True(i.isPlaying));

            // isWait is set before Wait is entered, so that its clearing can be seen.
            enemy.animator.SetBool("isWait", true);
            enemy.animator.Play("Wait");
            Step(1);
            Assert.False(enemy.animator.GetBool("isWait"));
        }

        [Fact]
        public void ARandomStateWithOneInteractorCanBeEnteredAgainWhileItPlays()
        {
            var enemy = Caster(e => e.gameObject.AddComponent<RandomInteractor>().interactorList = new[] { Act("Bolt", 2f) },
                ("Storm", Behaviour<RandomInteractorAIBehavior>()));

            enemy.animator.Play("Storm");
            // The second entry comes 0.6 s in, while the only interactor's 2 s activation still
            // plays; the test passes if nothing throws.
            StepSeconds(0.6f);
            enemy.animator.Play("Storm");
            Step(1);
            NoExceptions();
        }

        [Fact]
        public void AShieldStateMakesTheEnemyImmuneUntilItIsLeft()
        {
            var enemy = Caster(e => { }, ("Shielded", Behaviour<ImmunityBehaviour>()));
            enemy.animator.Play("Shielded");
            Step(1);

            // While shielded, an attack that ignores defense does no damage and puts the player
            // into recoil 1.
            enemy.TakeDamage(new Damage { value = 10, sender = Teseo.current.transform, attackID = 1, ignoreDefense = true });
            Assert.Equal(100, enemy.currentHealth);
            Assert.Equal(1, Teseo.current.animator.GetInteger("Recoil_ID"));

            StepSeconds(0.6f);
            // After 0.6 s the 0.5 s state has been left. A new attack ID keeps the repeated-attack
            // rule from stopping this hit, which now takes 10.
            enemy.TakeDamage(new Damage { value = 10, sender = Teseo.current.transform, attackID = 2, ignoreDefense = true });
            Assert.Equal(90, enemy.currentHealth);
        }

        [Fact]
        public void APooledPlayerEffectAimsAtThePlayerEachTimeItIsEnabled()
        {
            var player = Player();
            EffectSettings settings = null;
            // The target is expected to be set one frame after the build.
            Engine.Build(() =>
            {
                var go = new GameObject("Beam");
                settings = go.AddComponent<EffectSettings>();
                go.AddComponent<TargetPlayerEffect>();
            });
            Step(1);
            Assert.Same(player.gameObject, settings.Target);

            // Reactivating the object alone sets the target again; no frame is stepped.
            settings.gameObject.SetActive(false);
            settings.Target = null;
            settings.gameObject.SetActive(true);
            Assert.Same(player.gameObject, settings.Target);
        }

        [Theory]
        [InlineData(0f, 5f, true)]
        [InlineData(80f, 5f, true)]
        [InlineData(90f, 5f, false)]
        [InlineData(0f, 0.4f, false)]
        public void AnArcherAimsOnlyWithinItsTrackingLimitAndNotPointBlank(float angle, float distance, bool canAim)
        {
            var enemy = Caster(e => e.gameObject.AddComponent<EnemyAimingHelper>());
            // The direction is turned from the enemy's facing. At 5 m it can aim up to 80° off but
            // not at 90°, and it cannot aim at 0.4 m even head on.
            Vector3 direction = Quaternion.Euler(0f, angle, 0f) * enemy.transform.forward;
            Assert.Equal(canAim, enemy.GetComponent<EnemyAimingHelper>().CanAimToTarget(direction, distance));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnArchersArrowFliesAtTheSeenPlayersBodyElseAlongItsFacing(bool seen)
        {
            var enemy = Caster(e => e.gameObject.AddComponent<EnemyAimingHelper>());
            if (!seen)
            {
                // In the unseen case the player is moved 40 m ahead and ten frames pass.
                PlayerAt(Teseo.current, new Vector3(0f, 0f, 40f));
                Step(10);
            }
            var arrow = new GameObject("Arrow").AddComponent<vProjectile>();
            arrow.transform.position = enemy.transform.position + Vector3.up;

            enemy.GetComponent<EnemyAimingHelper>().AimToTarget(arrow);

            // When seen, the arrow must point from its own position at the player's capsule
            // centre; when unseen, along the enemy's forward. Both are checked within 0.5°.
            Vector3 expected = seen ? Teseo.current.capsuleCollider.bounds.center - arrow.transform.position : enemy.transform.forward;
            Assert.True(Vector3.Angle(arrow.transform.forward, expected) < 0.5f);
        }
    }
}
