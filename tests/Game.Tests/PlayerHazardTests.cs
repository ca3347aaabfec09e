/*
 * Exercises environmental hazards against a spawned player: an enemy's spell cast, fireball
 * spawners, homing fireballs, a fire ray, a two-character area gate and a force field. Most tests
 * build a 2 m trigger box with Zone at the parked Away spot. They then slide it over the player
 * with Cover and back with Uncover, so the enter and exit callbacks fire at a chosen moment rather
 * than at spawn. Spawned effects are counted through Clones, which matches the "(Clone)" suffix
 * Unity gives instantiated copies. Time is advanced either by frames with Step or by seconds with
 * StepSeconds.
 */
using System.Linq;
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerHazardTests : PlayerTestBase
    {
        /// <summary>
        /// Ten metres along +Z and half a metre up, so a 2 m box parked here cannot overlap the
        /// player spawned at the origin until Cover moves it.
        /// </summary>
        static readonly Vector3 Away = new Vector3(0f, 0.5f, 10f);

        // A trigger box holding T, waiting away from the player until the test moves it onto him.
        static T Zone<T>(System.Action<T> set) where T : Component
        {
            // Captured by the Build callback, where set runs right after the trigger is made, so
            // the returned zone already carries the caller's fields.
            T zone = null;
            Engine.Build(() =>
            {
                zone = InteractFixture.Trigger<T>(Away, new Vector3(2f, 2f, 2f));
                set(zone);
            });
            return zone;
        }

        /// <summary>
        /// Cover puts the box centre at the player's height offset, then steps two frames so the
        /// overlap is detected and the enter callback has run before the test asserts; Uncover does
        /// the same for the exit.
        /// </summary>
        static void Cover(Component zone) { zone.transform.position = new Vector3(0f, 0.5f, 0f); Engine.Step(2); }
        static void Uncover(Component zone) { zone.transform.position = Away; Engine.Step(2); }

        /// <summary>
        /// Only names beginning with the given name plus "(Clone)" count, so the registered prefab
        /// itself, named plain "Burst" or "Fireball", is left out and only instances made from it
        /// are counted.
        /// </summary>
        static int Clones(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith(name + "(Clone)"));

        [Fact]
        public void AnEnemysSpellStateCastsOnThePlayerAndEveryTickOfTheSpellHurts()
        {
            // The prefab is built on demand: the spell aims at the Player layer, arms after 0.1 s,
            // lasts 2 s and ticks every 0.6 s within a 2 m radius.
            Engine.RegisterPrefab("Spells/Burst", () =>
            {
                var go = new GameObject("Burst");
                go.AddComponent<AudioSource>();
                var spell = go.AddComponent<SpellDamage>();
                spell.particles = go.AddComponent<ParticleSystem>();
                // NameToLayer gives a layer index, and shifting 1 by it turns that index into the
                // single-bit mask the field holds.
                spell.layer = 1 << LayerMask.NameToLayer("Player");
                spell.radius = 2f;
                spell.activationDelay = 0.1f;
                spell.duration = 2f;
                spell.damageFrequence = 0.6f;
                return go;
            });
            var cast = ScriptableObject.CreateInstance<SpellAttack>();
            cast.attackParams = new AttackParams { attackName = "burst", damageMultiplier = 0.2f };
            var player = PlayerFixture.Spawn(Vector3.zero);
            // The enemy's animator gets a one-second "Cast" state on layer 1 that carries the
            // SpellAttack behaviour, so playing that state is what starts the cast.
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 6f), configure: e =>
                e.GetComponent<Animator>().runtimeAnimatorController = EnemyFixture.Controller(new AnimatorStateDefinition { name = "Cast", layer = 1, length = 1f, next = "Empty", behaviours = { cast } }));
            Step(1);
            // Assigned after the first step; the cast is expected to instantiate whatever prefab
            // this field holds.
            enemy.meleeManager.arrowPrefab = Resources.Load<GameObject>("Spells/Burst");

            enemy.animator.Play("Cast", 1);
            // At 0.7 s one Burst copy exists and health has already dropped; two more seconds
            // carry past the 2 s duration, so further ticks have landed and the copy has removed
            // itself.
            StepSeconds(0.7f);
            Assert.Equal(1, Clones("Burst"));
            Assert.Equal(18, player.currentHealth);
            StepSeconds(2f);
            Assert.Equal(12, player.currentHealth);
            Assert.Equal(0, Clones("Burst"));
        }

        [Fact]
        public void AFireballSpawnerFiresOncePerDelayWhileThePlayerStaysInside()
        {
            Engine.RegisterPrefab("Hazards/Fireball", () => new GameObject("Fireball"));
            PlayerFixture.Spawn(Vector3.zero);
            var spawner = Zone<SpawnFireball>(s =>
            {
                s.spawnLoopElement = Resources.Load<GameObject>("Hazards/Fireball");
                // Here spawnPoints takes a GameObject, placed 3 m up and 5 m ahead.
                s.spawnPoints = new GameObject("SpawnPoint") { transform = { position = new Vector3(0f, 3f, 5f) } };
                s.delay = 1f;
            });
            Step(1);
            Assert.Equal(0, Clones("Fireball"));
            // Entering fires at once, so one clone exists straight after Cover.
            Cover(spawner);
            Assert.Equal(1, Clones("Fireball"));
            StepSeconds(0.5f);
            Assert.Equal(1, Clones("Fireball"));
            // With delay 1, the count is still one at 0.5 s and becomes two at 1.1 s after entry.
            StepSeconds(0.6f);
            Assert.Equal(2, Clones("Fireball"));
            Uncover(spawner);
            // After Uncover no new clone appears for 2 s, so firing stops on exit.
            StepSeconds(2f);
            Assert.Equal(2, Clones("Fireball"));
        }

        [Fact]
        public void AHomingFireballIsAimedAtWhoEnteredTheTrigger()
        {
            Engine.RegisterPrefab("Hazards/Homing", () =>
            {
                var go = new GameObject("Homing");
                go.AddComponent<ParticleSystem>();
                go.AddComponent<ParticleMagnet>();
                return go;
            });
            var player = PlayerFixture.Spawn(Vector3.zero);
            var trap = Zone<checkFireball>(c =>
            {
                c.fireball = Resources.Load<GameObject>("Hazards/Homing");
                c.origin = new GameObject("Origin") { transform = { position = new Vector3(0f, 3f, 5f) } }.transform;
                // With ricercante true, the spawned ParticleMagnet is expected to be attracted to
                // whoever entered.
                c.ricercante = true;
                c.delay = 1f;
            });
            Step(1);
            Cover(trap);
            StepSeconds(0.5f);
            // Single also fails if the trap fired more than once within the first 0.5 s.
            var fireball = Object.FindObjectsOfType<ParticleMagnet>().Single();
            Assert.Equal(new Vector3(0f, 3f, 5f), fireball.transform.position);
            // _attractorTransform is read by name through PlayerFixture.Get and must be the very
            // transform of the player that entered.
            Assert.Same(player.transform, PlayerFixture.Get(fireball, "_attractorTransform"));
            StepSeconds(0.6f);
            // At 1.1 s after entry a second homing fireball exists, one per 1 s delay.
            Assert.Equal(2, Object.FindObjectsOfType<ParticleMagnet>().Length);
        }

        [Fact]
        public void AFireRayShowsAndSoundsWhileThePlayerIsInIt()
        {
            PlayerFixture.Spawn(Vector3.zero);
            var ray = Zone<ActiveFireRay>(r =>
            {
                r.gameObjectTarget = new GameObject("Fire").AddComponent<EffectSettings>();
                r.gameObjectTarget.IsVisible = false;
                r.tags = InteractFixture.Tags("Player");
                r.sfx = r.gameObject.AddComponent<AudioSource>();
                // 44100 samples at 44100 Hz in one channel make a one-second clip, long enough for
                // its time to pass 0.4 s without ending.
                r.sfx.clip = AudioClip.Create("fire", 44100, 1, 44100, false);
            });
            Step(1);
            Cover(ray);
            Assert.True(ray.gameObjectTarget.IsVisible);
            Assert.True(ray.sfx.isPlaying);
            Step(30);
            // A playback position past 0.4 s after 30 frames shows the clip kept running while the
            // player stayed, rather than restarting from zero.
            Assert.True(ray.sfx.time > 0.4f);
            Uncover(ray);
            Assert.False(ray.gameObjectTarget.IsVisible);
            Assert.False(ray.sfx.isPlaying);
        }

        [Fact]
        public void AnAreaThatWaitsForBothCharactersOpensOnlyWhileBothAreInside()
        {
            // player holds the companion member of the spawned pair; its own companion field is
            // the second character moved in and out below.
            var player = CompanionFixture.SpawnWithPlayer().companion;
            // Seeded false, so the true and false readings below come from what the area wrote.
            GameController.instance.GetLevelVariables().Set("BothInside", false);
            var door = new GameObject("Door");
            door.SetActive(false);
            var area = Zone<checkCharacters>(c =>
            {
                c.tagsToDetect = new[] { "Player", "CompanionAI" };
                c.gameObjectToActivate = door;
                c.LevelVariableName = "BothInside";
            });
            Step(1);
            Cover(area);
            // Only one of the two detected tags is inside, so the door stays inactive.
            Assert.False(door.activeSelf);

            player.companion.transform.position = new Vector3(0.5f, 0f, 0f);
            Step(2);
            Assert.True(door.activeSelf);
            Assert.True(GameController.instance.GetLevelVariable("BothInside").BoolValue);

            player.companion.transform.position = new Vector3(0f, 0f, -5f);
            Step(2);
            Assert.False(door.activeSelf);
            Assert.False(GameController.instance.GetLevelVariable("BothInside").BoolValue);

            // Reversed order: the first character leaves, the companion enters alone, then the
            // first returns. The door must open again, so the gate depends on both being present,
            // not on who entered first.
            player.transform.position = new Vector3(0f, 0f, 5f);
            Step(2);
            player.companion.transform.position = new Vector3(0.5f, 0f, 0f);
            Step(2);
            player.transform.position = Vector3.zero;
            Step(2);
            Assert.True(door.activeSelf);
        }

        [Theory]
        [InlineData("Player")]
        [InlineData("Enemy")]
        public void AForceFieldKnocksThePlayerBackAndFlashesForAnyoneItStops(string who)
        {
            // Spawned 20 m behind the origin so it stays clear of the field until moved; the test
            // then drives Teseo.current rather than this return value.
            PlayerFixture.Spawn(new Vector3(0f, 0f, -20f));
            ForceField field = null;
            Renderer renderer = null;
            Engine.Build(() =>
            {
                var go = new GameObject("ForceField");
                go.transform.position = new Vector3(0f, 1f, 10f);
                go.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 0.5f);
                field = go.AddComponent<ForceField>();
                field.tags = InteractFixture.Tags("Player", "Enemy");
                field.duration = 1f;
                field.colorCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                field.forceFieldRenderer = renderer = go.AddComponent<MeshRenderer>();
                renderer.material = new Material((Shader)null);
            });
            Vector3 start = new Vector3(0f, 0f, 9.5f);
            if (who == "Player") Teseo.current.transform.position = start;
            else Engine.Build(() =>
            {
                var body = InteractFixture.Body("Enemy", start);
                body.GetComponent<Rigidbody>().isKinematic = false; // as the dementor's start leaves it
                body.AddComponent<Dementor>().enabled = false;      // present, not hunting
            });
            StepSeconds(0.5f);
            if (who == "Player")
            {
                Assert.Equal(-1, Teseo.current.animator.GetInteger("Knockdown"));
                Assert.True(Teseo.current.stunned);
            }
            // The colour curve rises linearly from 0 to 1 over the 1 s duration, so 0.5 s after
            // contact the blend should be near 0.5. The 0.3 to 0.7 range allows for frame timing
            // and holds for both the Player and the Enemy case.
            Assert.InRange(renderer.material.GetFloat("_SecondaryColorBlend"), 0.3f, 0.7f);
        }
    }
}
