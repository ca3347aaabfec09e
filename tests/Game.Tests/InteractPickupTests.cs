using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>PickableObject; DestructibleItem with its debris; RandomDelay; KillParticlesWhenFished.</summary>
    public class InteractPickupTests : TestBase
    {
        // A pickup as a level holds it: trigger, Interactable reacting with the PickableObject, its sparkle and its fading mesh.
        static PickableObject Pickup(PickableObject.Stat stat)
        {
            // The pickup is created inside the Build callback and captured here, so the helper can
            // return it once the engine has run the setup.
            PickableObject pickable = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Pickup");
                go.transform.position = new Vector3(0f, 1f, 0.5f);
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<Interactor>();
                pickable = go.AddComponent<PickableObject>();
                pickable.key = "Pickup1";
                pickable.stat = stat;
                var sparkle = go.AddComponent<ParticleSystem>();
                var main = sparkle.main;
                // The sparkle stays idle until the pickup plays it, so the later isPlaying
                // assertion shows the pickup started it rather than play-on-awake.
                main.playOnAwake = false;
                pickable.particles = new ParticleSystemEvent { particles = sparkle, duration = 1f, stopOnEnd = true };
                pickable.objectRenderer = go.AddComponent<MeshRenderer>();
                // Gives the renderer a material whose colour alpha the stamina test reads back
                // mid-fade.
                pickable.objectRenderer.sharedMaterial = new Material((Shader)null);
                // A one-second fade: the stamina test checks alpha partway through it, then
                // expects the object to be inactive one more second later.
                pickable.fadeTime = 1f;
                // The Interactable hands interaction to the PickableObject as its interactObject;
                // this is the path an Interact press takes in the stamina test.
                go.AddComponent<Interactable>().interactObject = pickable;
            });
            // One step lets the new components start before the caller uses the pickup.
            Step(1);
            return pickable;
        }

        [Fact]
        public void ThePlayerPicksAStaminaRuneItFadesOutAndIsSavedPicked()
        {
            var save = SaveFixture.NewSaveManager();
            // The player spawns at the origin, close to the pickup placed at (0, 1, 0.5).
            var player = PlayerFixture.Spawn(Vector3.zero);
            var rune = Pickup(PickableObject.Stat.Stamina);
            Step(1);

            // After the Interact press, 31 steps pass and then the stat, save entry and sparkle
            // are checked while the fade is still running.
            InputDevice.Press("Interact");
            Step(31);
            // One stamina rune is expected to leave the spawned player with a max stamina of 110.
            Assert.Equal(110f, player.maxStamina);
            // A saved 1 under the pickup's key marks it as picked; an inactive pickup is saved as
            // -1 in a later test.
            Assert.Equal(1, save.context.gameData.GetInt("Pickup1"));
            Assert.True(rune.particles.particles.isPlaying);
            // Alpha is checked in a 0.4 to 0.6 band around half opacity, partway through the
            // one-second fade, so small differences in step timing do not fail the test.
            Assert.InRange(rune.objectRenderer.material.color.a, 0.4f, 0.6f);

            // Once the rest of the fade has passed, the pickup object is deactivated and the
            // player's movement lock is off.
            StepSeconds(1f);
            Assert.False(rune.gameObject.activeSelf);
            Assert.False(player.lockMovement);
        }

        [Theory]
        [InlineData(PickableObject.Stat.Mana)]
        [InlineData(PickableObject.Stat.Fragment)]
        [InlineData(PickableObject.Stat.Amulet)]
        public void EachPickupGrantsItsStat(PickableObject.Stat stat)
        {
            SaveFixture.NewSaveManager();
            var player = PlayerFixture.Spawn(Vector3.zero);
            // The Fragment level variable is reset to 0, so the Fragment case starts from a known
            // count.
            GameController.instance.GetLevelVariables().Set("Fragment", 0);
            // Reads the counter each stat feeds: light globes for Mana, the Fragment level
            // variable for Fragment, and the MEDALLION_SLOTS progression value for Amulet.
            int Value() => stat == PickableObject.Stat.Mana ? GameController.instance.Progression.LightGlobes
                : stat == PickableObject.Stat.Fragment ? GameController.instance.GetLevelVariable("Fragment").IntValue
                : GameController.instance.Progression.variables.GetInt("MEDALLION_SLOTS");
            int before = Value();

            // StartInteraction is called directly, without input, and the assertion expects
            // exactly one increment of the matching counter.
            Pickup(stat).StartInteraction(player);

            Assert.Equal(before + 1, Value());
        }

        [Fact]
        public void AnInactivePickupIsSavedAsMinusOneStaysInactiveOnLoadAndGrantsItsStatWhenPickedLater()
        {
            var save = SaveFixture.NewSaveManager();
            var player = PlayerFixture.Spawn(Vector3.zero);
            var orb = Pickup(PickableObject.Stat.Mana);
            // The pickup is deactivated before LoadOrCreate, which then records -1 for it, as the
            // next assertion shows.
            orb.gameObject.SetActive(false);

            orb.LoadOrCreate(save.context);
            Assert.Equal(-1, save.context.gameData.GetInt("Pickup1"));

            // The pickup is reactivated before Load, so the check that follows shows Load itself
            // deactivates a pickup saved as -1.
            orb.gameObject.SetActive(true);
            orb.Load(save.context);
            Assert.False(orb.gameObject.activeSelf);

            int globes = GameController.instance.Progression.LightGlobes;
            // The pickup is activated again and interacted with directly: the -1 entry does not
            // block the grant, and Mana adds one light globe.
            orb.gameObject.SetActive(true);
            orb.StartInteraction(player);
            Assert.Equal(globes + 1, GameController.instance.Progression.LightGlobes);
        }

        [Theory]
        [InlineData("Player", true)]
        [InlineData("Enemy", false)]
        public void ABarrelBreaksWhenItsTagEntersAndRevealsItsItem(string tag, bool breaks)
        {
            DestructibleItem barrel = null;
            Rigidbody piece = null;
            // One second of mono audio at 44100 Hz; InteractFixture.Playing looks for this clip to
            // tell whether the crash sound played.
            AudioClip crash = AudioClip.Create("crash", 44100, 1, 44100, false);
            Engine.Build(() =>
            {
                var tag2D = InteractFixture.Audio();
                barrel = InteractFixture.Trigger<DestructibleItem>(new Vector3(0f, 0f, 5f), Vector3.one);
                // Only Player breaks the barrel; the Enemy case shows that a non-matching tag
                // leaves everything as built.
                barrel.tagToDetect = "Player";
                barrel.trigger = barrel.GetComponent<Collider>();
                barrel.item = new GameObject("Intact");
                barrel.itemDestroyed = new GameObject("Debris");
                piece = new GameObject("Stave").AddComponent<Rigidbody>();
                piece.transform.SetParent(barrel.itemDestroyed.transform);
                // The debris stave starts kinematic with its collider off, and breaking the barrel
                // is expected to make it dynamic and collidable.
                piece.isKinematic = true;
                piece.gameObject.AddComponent<BoxCollider>().enabled = false;
                var debris = barrel.itemDestroyed.AddComponent<DisableRigidbodyIfSleeping>();
                debris.rigidBodies = new[] { piece };
                // Sleep threshold for the debris sleeper; two steps after the break the stave is
                // expected to be kinematic with its collider off again.
                debris.sleepingTresholds = 0.01f;
                // Sets the barrel's objectsToDisable field by name through the fixture and hands
                // it the debris sleeper.
                PlayerFixture.Set(barrel, "objectsToDisable", new[] { debris });
                // The debris starts hidden, so it appears only if the barrel breaks.
                barrel.itemDestroyed.SetActive(false);
                barrel.hiddenItem = new GameObject("Key");
                barrel.hiddenItem.SetActive(false);
                barrel.hiddenParticleHint = new GameObject("Hint").AddComponent<ParticleSystem>();
                barrel.particle = new GameObject("Splinters").AddComponent<ParticleSystem>();
                var splinters = barrel.particle.main;
                splinters.playOnAwake = false;
                barrel.sfx = barrel.gameObject.AddComponent<CullableAudioSource>();
                barrel.sfx.cue = tag2D;
                barrel.sfx.clip = crash;
            });
            Step(1);
            // Before anything enters, the hint particles for the hidden item are already playing.
            Assert.True(barrel.hiddenParticleHint.isPlaying);

            // A body with the theory's tag is placed at the barrel's centre, (0, 0, 5).
            InteractFixture.Body(tag, new Vector3(0f, 0f, 5f));
            Step(1);

            // Each check flips with breaks: a break swaps the intact object for the debris, shows
            // the hidden item, stops the hint, plays the splinters and the crash, and frees the
            // stave; a non-matching tag leaves all of these as built.
            Assert.Equal(!breaks, barrel.item.activeSelf);
            Assert.Equal(breaks, barrel.itemDestroyed.activeSelf);
            Assert.Equal(breaks, barrel.hiddenItem.activeSelf);
            Assert.Equal(!breaks, barrel.hiddenParticleHint.isPlaying);
            Assert.Equal(breaks, barrel.particle.isPlaying);
            Assert.Equal(breaks, InteractFixture.Playing(crash));
            Assert.Equal(!breaks, piece.isKinematic);
            Assert.Equal(breaks, piece.GetComponent<Collider>().enabled);

            // This holds in both cases: the stave ends kinematic with its collider off, either
            // because it was never freed or because it was returned to that state after the break.
            Step(2);
            Assert.True(piece.isKinematic);
            Assert.False(piece.GetComponent<Collider>().enabled);
        }

        [Fact]
        public void RandomDelayStartsEachCopyAtItsOwnPointAndLoops()
        {
            // A two-second clip, which the loop check below outlasts.
            var clip = new AnimationClip { name = "Sway", length = 2f };
            RandomDelay[] props = new RandomDelay[2];
            var creak = AudioClip.Create("creak", 44100, 1, 44100, false);
            Engine.Build(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    props[i] = Make<RandomDelay>("Lamp" + i);
                    props[i].gameObject.AddComponent<Animation>().clip = clip;
                    props[i].gameObject.AddComponent<AudioSource>();
                    // Both copies ask for a random start, so their clip times after the first step
                    // are expected to differ.
                    props[i].randomDelay = true;
                    props[i].speed = 2f;
                    props[i].wrapModeAnimation = WrapMode.Loop;
                    props[i].audioClip = creak;
                }
            });
            Step(1);
            var a = props[0].GetComponent<Animation>()["Sway"];
            var b = props[1].GetComponent<Animation>()["Sway"];
            // Times are compared to two decimal places; equal times would mean both copies started
            // at the same point.
            Assert.NotEqual(a.time, b.time, 2);
            Assert.Equal(2f, a.speed);

            // Three seconds at speed 2 covers six seconds of the two-second clip, three lengths,
            // so a clip still playing shows the Loop wrap mode took effect.
            StepSeconds(3f);
            Assert.True(props[0].GetComponent<Animation>().IsPlaying("Sway"));
            // playEffect is expected to play the creak clip on the prop's AudioSource within one
            // step.
            props[0].playEffect();
            Step(1);
            Assert.True(props[0].GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void SpentParticlesGoBackToTheirPool()
        {
            // A registered prefab of non-looping sparks with a 0.5 s duration and lifetime, and
            // the component that removes spent particles.
            Engine.RegisterPrefab("Fx/Sparks", () =>
            {
                var go = new GameObject("Sparks");
                var sparks = go.AddComponent<ParticleSystem>();
                var main = sparks.main;
                main.loop = false;
                main.duration = 0.5f;
                main.startLifetime = 0.5f;
                go.AddComponent<KillParticlesWhenFished>();
                return go;
            });
            var prefab = Resources.Load<GameObject>("Fx/Sparks");
            Engine.Build(() =>
            {
                var entry = ScriptableObject.CreateInstance<ObjectPoolEntry>();
                entry.prefab = prefab;
                // One preloaded instance; the final Assert.Same expects that same object to be
                // handed out again once it has been returned.
                entry.preloadCount = 1;
                // Sets the pool system's collection field by name to the single entry.
                PlayerFixture.Set(Make<ObjectPoolSystem>(), "collection", new[] { entry });
            });
            Step(1);

            var sparks = ObjectPoolSystem.InstantiateGameObject(prefab, Vector3.zero, Quaternion.identity);
            // 30 steps in, the sparks are expected to still be alive.
            Step(30);
            Assert.True(sparks.activeSelf);
            // A further second passes both the half-second duration and the lifetime, so the spent
            // sparks are deactivated.
            StepSeconds(1f);
            Assert.False(sparks.activeSelf);
            // The next request for the prefab returns the very same object, showing it went back
            // to the pool.
            Assert.Same(sparks, ObjectPoolSystem.InstantiateGameObject(prefab, Vector3.zero, Quaternion.identity));
        }
    }
}
