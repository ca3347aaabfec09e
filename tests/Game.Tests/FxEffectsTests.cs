/*
 * Drives the effect scripts in a simulated scene and checks what they leave behind: particle
 * positions under the magnets, where the path-line emitters carry the finder's particle system,
 * shader floats and keywords written over time, audio and particle play state, and trap and cape
 * activation. Each test builds its objects inside Engine.Build, advances frames with Step or time
 * with StepSeconds, and asserts at chosen moments. The asserted values therefore rest on the
 * durations and speeds set up front. Emitter makes a stationary emitter, and Particles snapshots
 * its live particles.
 */
using System.Linq;
using LoadingScreen;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Particle magnets, the companion path lines, and the small effect scripts.</summary>
    public class FxEffectsTests : TestBase
    {
        /// <summary>
        /// Start speed is zero and the rate is a fixed 30 per second, so any particle movement a
        /// test sees comes from the script under test and not from emission. Lifetime, looping,
        /// duration, play-on-awake and parent are left to the caller.
        /// </summary>
        static ParticleSystem Emitter(string name, Vector3 at, float lifetime, bool loop = true, float duration = 5f, bool playOnAwake = true, Transform parent = null)
        {
            var ps = Make<ParticleSystem>(name, parent);
            ps.transform.position = at;
            // The module is a struct view, and setting its properties writes straight through to
            // the system, so it never has to be assigned back.
            var main = ps.main;
            main.startSpeed = 0f;
            main.startLifetime = lifetime;
            main.loop = loop;
            main.duration = duration;
            main.playOnAwake = playOnAwake;
            var emission = ps.emission;
            emission.rateOverTime = 30f;
            return ps;
        }

        static ParticleSystem.Particle[] Particles(ParticleSystem ps)
        {
            // The array is sized by the count at the moment of the call, so the snapshot reflects
            // only that frame and later steps don't change it.
            var all = new ParticleSystem.Particle[ps.particleCount];
            ps.GetParticles(all);
            return all;
        }

        [Fact]
        public void TheLifeMagnetPullsTheParticlesToTheMedallionAndCreditsTheLifeOnce()
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // Owning the black medallion is the condition under which the heal below is expected
            // to raise MEDALLION_ENERGY.
            GameController.instance.Progression.BlackMedallion = true;
            MultiParticlesMagnet magnet = null;
            ParticleSystem life = null;
            Engine.Build(() =>
            {
                magnet = Make<MultiParticlesMagnet>("EnemyDeath");
                // The emitter sits 10 m away along z with zero speed and stops emitting after 0.3
                // s. Its particles live 1 s, so the last ones are gone about 1.3 s after the
                // start.
                life = Emitter("Life", new Vector3(0f, 1f, 10f), lifetime: 1f, loop: false, duration: 0.3f, parent: magnet.transform);
                magnet.systems = new[] { life };
                magnet.target = player.transform;
                // 4.6 of enemy life shows up as 4 energy below, so the fraction is dropped.
                magnet.enemyLife = 4.6f;
                magnet.pow = 1f;
            });
            Step();
            // The magnet stays disabled after its first frame until StartEffect is called.
            Assert.False(magnet.enabled);

            magnet.StartEffect();
            // Sixteen frames is about a quarter second. Because the particles don't move on their
            // own, a z below 5 shows the pull toward the player at the origin.
            Step(16);
            Assert.Contains(Particles(life), p => p.position.z < 5f);
            Assert.True(magnet.IsPlaying);

            // After 0.8 s more the emission is over, the effect has stopped playing and the life
            // has been credited.
            StepSeconds(0.8f);
            var energy = GameController.instance.GetGlobalVariable("MEDALLION_ENERGY");
            Assert.Equal(4, energy.IntValue);
            Assert.False(magnet.IsPlaying);
            // A second HealPlayer call leaves the energy at 4, so one effect credits the life
            // once.
            magnet.HealPlayer();
            Assert.Equal(4, energy.IntValue);

            // One more second and the magnet has disabled itself again.
            StepSeconds(1f);
            Assert.False(magnet.enabled);
        }

        [Fact]
        public void AParticleMagnetBringsEachParticleToItsAttractorAsItExpires()
        {
            ParticleSystem fireball = null;
            BoxCollider player = null;
            Engine.Build(() =>
            {
                fireball = Emitter("Fireball", Vector3.zero, lifetime: 2f);
                // The magnet sits beside the emitter and gets its attractor by message, not by
                // field.
                fireball.gameObject.AddComponent<ParticleMagnet>();
                player = Make<BoxCollider>("Player");
                player.transform.position = new Vector3(4f, -1f, 0f);
            });
            // The cast makes the message argument a Collider, the type AssignAttractor receives.
            fireball.SendMessage("AssignAttractor", (Collider)player);

            StepSeconds(1f);
            // At 1 s the oldest particles have used half of their 2 s life. They are expected near
            // x = 2, halfway to the collider at x = 4, with y still near 0.
            var oldest = Particles(fireball).OrderBy(p => p.remainingLifetime).First();
            Assert.Equal(2f, oldest.position.x, 0);
            Assert.Equal(0f, oldest.position.y, 1);
        }

        // The finder with its particle system, sound and the given line emitter; step once so it starts.
        internal static (ParticleSystem, ParticleLines) Finder<T>(System.Action<T> setUp) where T : ParticleLines
        {
            ParticleSystem ps = null;
            T lines = null;
            Engine.Build(() =>
            {
                var finder = Make<AriannaFinder>("AriannaFinder");
                // The later asserts expect the particles to ride 1 m above the path points.
                finder.pathLen = 100f;
                finder.yOffset = 1f;
                // The path emitter doesn't play on awake; ShowPath is what starts it. It is
                // non-looping with a 1 s duration, and the mesh test relies on that duration.
                ps = Emitter("Path", Vector3.zero, lifetime: 0.5f, loop: false, duration: 1f, playOnAwake: false, parent: finder.transform);
                var audio = finder.gameObject.AddComponent<AudioSource>();
                audio.playOnAwake = false;
                // 44100 samples at 44100 Hz make a one-second mono clip.
                audio.clip = AudioClip.Create("path", 44100, 1, 44100, false);
                lines = finder.gameObject.AddComponent<T>();
                // setUp runs after the component is added but before the finder's private fields
                // are wired, so its settings are in place when the finder starts on the following
                // Step.
                setUp(lines);
                // The private fields are set by name, so renaming them in the finder breaks these
                // helpers.
                PlayerFixture.Set(finder, "pSystem", ps);
                PlayerFixture.Set(finder, "audioSource", audio);
                PlayerFixture.Set(finder, "lineEmitter", lines);
            });
            Step();
            return (ps, lines);
        }

        [Fact]
        public void TheFollowerCarriesTheParticlesAlongThePathAboveTheGroundAndEndsTheFinder()
        {
            // The follower starts disabled, and showing a path is what turns it on. At 10 m/s it
            // covers the 20 m path in 2 s.
            var (ps, follower) = Finder<ParticleLinesFollower>(f => { f.speed = 10f; f.maxNodes = 8; f.enabled = false; });

            Assert.True(AriannaFinder.ShowPath(Vector3.zero, new Vector3(0f, 0f, 20f), 10f));
            Step();
            Assert.True(AriannaFinder.IsPathShown());
            Assert.True(ps.isPlaying);
            // While a path is shown, a second request is refused.
            Assert.False(AriannaFinder.ShowPath(Vector3.zero, Vector3.one, 10f));

            // One second at 10 m/s puts the system about 10 m along z, lifted to y = 1 by yOffset.
            StepSeconds(1f);
            Assert.Equal(1f, ps.transform.position.y);
            Assert.Equal(10f, ps.transform.position.z, 0);

            // By 2.2 s the 20 m run is over. The system rests at the end point (0, 1, 20), the
            // follower has turned itself off, and the finder shows no path and has stopped its
            // particles.
            StepSeconds(1.2f);
            Assert.Equal(new Vector3(0f, 1f, 20f), ps.transform.position);
            Assert.False(follower.enabled);
            Assert.False(AriannaFinder.IsPathShown());
            Assert.False(ps.isPlaying);
        }

        [Fact]
        public void TheMeshEmitterShowsTheRibbonForOneCycleAndThenEndsTheFinder()
        {
            var (ps, ribbon) = Finder<ParticleLinesMesh>(m => { m.lineWidth = 0.5f; m.maxVertices = 8; });

            AriannaFinder.ShowPath(Vector3.zero, new Vector3(0f, 0f, 20f), 10f);
            Step(3);
            Assert.True(AriannaFinder.IsPathShown());
            var shape = ps.shape;
            // The ribbon reaches the system as an edge mesh shape.
            Assert.Equal((ParticleSystemShapeType.Mesh, ParticleSystemMeshShapeType.Edge), (shape.shapeType, shape.meshShapeType));
            // Each path point gives a pair of vertices offset by lineWidth to either side in x and
            // raised 1 m: (±0.5, 1, 0) for the start and (±0.5, 1, 20) for the end.
            Assert.Equal(new[] { new Vector3(0.5f, 1f, 0f), new Vector3(-0.5f, 1f, 0f), new Vector3(0.5f, 1f, 20f), new Vector3(-0.5f, 1f, 20f) },
                shape.mesh.vertices.Take(4));
            Assert.True(ps.particleCount > 0);

            // At 1.1 s the system's 1 s duration is over, so the finder has ended. A new path can
            // be shown at once, and it reuses the same ribbon component.
            StepSeconds(1.1f);
            Assert.False(AriannaFinder.IsPathShown());
            Assert.True(AriannaFinder.ShowPath(Vector3.zero, new Vector3(5f, 0f, 0f), 10f));
            Step(2);
            Assert.True(ribbon.enabled && AriannaFinder.IsPathShown());
        }

        [Fact]
        public void AHealPlaysForItsDurationAndIgnoresRepeatsMeanwhile()
        {
            HealEffect heal = null;
            Engine.Build(() =>
            {
                heal = Make<HealEffect>("Heal");
                heal.duration = 1f;
                // The clip lasts five seconds, far longer than the 1 s duration, so the stop at 1
                // s has to come from the effect itself.
                heal.sfx = AudioClip.Create("heal", 44100 * 5, 1, 44100, false);
                heal.particles = Emitter("Sparks", Vector3.zero, 1f, playOnAwake: false, parent: heal.transform);
                heal.gameObject.AddComponent<AudioSource>().playOnAwake = false;
            });
            Step();
            var audio = heal.GetComponent<AudioSource>();

            heal.Activate();
            StepSeconds(0.5f);
            // A repeat at 0.5 s doesn't restart anything: the sound's play position is still past
            // 0.4 s.
            heal.Activate();
            Assert.True(heal.particles.isPlaying && audio.isPlaying);
            Assert.True(audio.time > 0.4f);

            // At 1.1 s in total, both the sound and the particles have stopped.
            StepSeconds(0.6f);
            Assert.False(audio.isPlaying || heal.particles.isPlaying);
        }

        [Fact]
        public void TheAbsorbEffectLoopsItsSoundUntilDeactivatedOrDisabled()
        {
            HpAbsorbeEffect absorb = null;
            Engine.Build(() =>
            {
                absorb = Make<HpAbsorbeEffect>("Absorb");
                // The clip is half a second long, so still playing after 2 s shows that it loops.
                absorb.sfx = AudioClip.Create("absorb", 44100 / 2, 1, 44100, false);
                absorb.particles = Emitter("Sparks", Vector3.zero, 1f, playOnAwake: false, parent: absorb.transform);
                absorb.gameObject.AddComponent<AudioSource>().playOnAwake = false;
            });
            Step();
            var audio = absorb.GetComponent<AudioSource>();

            absorb.Activate();
            StepSeconds(2f);
            Assert.True(audio.isPlaying && absorb.particles.isPlaying);
            absorb.Deactivate();
            Assert.False(audio.isPlaying);

            absorb.Activate();
            Step();
            // Disabling the component silences the sound just as Deactivate does.
            absorb.enabled = false;
            Assert.False(audio.isPlaying);
        }

        [Fact]
        public void FlowerLayersGrowOneAfterAnotherThenShrinkAfterTheDelay()
        {
            GrowingFlower flower = null;
            Engine.Build(() =>
            {
                flower = Make<MeshRenderer>("Flowers").gameObject.AddComponent<GrowingFlower>();
                // The renderer needs a material for the script's shader floats to be written and
                // read back.
                flower.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                // There are two layers, each growing to 0.5 at speed 1, so each takes about half a
                // second.
                flower.end_height = new[] { 0.5f, 0.5f };
                flower.speed = 1f;
                flower.dissolve_speed = 1f;
                flower.dissolve_delay = 1f;
            });
            Step();
            var material = flower.GetComponent<MeshRenderer>().material;

            flower.startEffect();
            StepSeconds(0.4f);
            // At 0.4 s the first layer is near 0.4, and the second hasn't begun.
            Assert.InRange(material.GetFloat("_MaxHeight00"), 0.35f, 0.45f);
            Assert.Equal(0f, material.GetFloat("_MaxHeight01"));

            StepSeconds(0.7f);
            // By 1.1 s both layers have reached 0.5, the second after the first.
            Assert.True(material.GetFloat("_MaxHeight00") >= 0.5f && material.GetFloat("_MaxHeight01") >= 0.5f);

            StepSeconds(1.3f);
            // At 2.4 s, after the 1 s dissolve delay, the second layer shrinks first while the
            // first still holds full height. A second later both are at or below zero.
            Assert.True(material.GetFloat("_MaxHeight00") >= 0.5f && material.GetFloat("_MaxHeight01") < 0.5f);
            StepSeconds(1f);
            Assert.True(material.GetFloat("_MaxHeight00") <= 0f && material.GetFloat("_MaxHeight01") <= 0f);
        }

        [Fact]
        public void GlowSwingsBetweenItsStrengthsOverTime()
        {
            Renderer glow = null;
            Engine.Build(() =>
            {
                glow = Make<MeshRenderer>("Rune");
                glow.sharedMaterial = new Material((Shader)null);
                var g = glow.gameObject.AddComponent<GlowOverTime>();
                // The strength runs from 0 to 2 at speed 1. It is expected at 1 at 0.5 s, at 2 at
                // 1 s and back at 1 at 1.5 s, a swing whose half-period is 1 s.
                g.GlowStartStrenght = 0f;
                g.GlowEndStrenght = 2f;
                g.variationSpeed = 1f;
            });

            StepSeconds(0.5f);
            Assert.Equal(1f, glow.material.GetFloat("_MKGlowTexStrength"), 1);
            StepSeconds(0.5f);
            Assert.Equal(2f, glow.material.GetFloat("_MKGlowTexStrength"), 1);
            StepSeconds(0.5f);
            Assert.Equal(1f, glow.material.GetFloat("_MKGlowTexStrength"), 1);
        }

        [Fact]
        public void TheAnimatedEmitterBakesTheSkinnedPoseIntoItsMesh()
        {
            var body = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right } };
            AnimatedMeshEmitter emitter = null;
            Engine.Build(() =>
            {
                emitter = Make<AnimatedMeshEmitter>("Ghost");
                emitter.meshRenderer = emitter.gameObject.AddComponent<SkinnedMeshRenderer>();
                emitter.meshRenderer.sharedMesh = body;
                emitter.mesh = new Mesh();
            });
            Step();
            // With no bones, the baked pose is the shared mesh's three vertices unchanged, copied
            // into the emitter's own mesh.
            Assert.Equal(body.vertices, emitter.mesh.vertices);
        }

        [Fact]
        public void EyeTrailsTurnOnAndOffSkippingAMissingEye()
        {
            RedEyeGlow eyes = null;
            Engine.Build(() =>
            {
                eyes = Make<RedEyeGlow>("Knight");
                // Only the left eye is assigned. The right one is null, and both calls have to
                // pass over it.
                eyes.LeftEye = Make<TrailRenderer>("LeftEye", eyes.transform);
                eyes.LeftEye.enabled = false;
            });
            Step();

            eyes.EnableTrailEye();
            Assert.True(eyes.LeftEye.enabled);
            eyes.DisableTrailEye();
            Assert.False(eyes.LeftEye.enabled);
        }

        [Fact]
        public void ParticlesFollowTheVisibilityOfTheNearestEffectSettings()
        {
            EffectSettings settings = null;
            ParticleSystem a = null, b = null;
            Engine.Build(() =>
            {
                var root = new GameObject("Spell").transform;
                settings = Make<EffectSettings>("Settings", root);
                var branch = new GameObject("Branch").transform;
                branch.SetParent(root);
                a = Emitter("A", Vector3.zero, 1f, parent: settings.transform);
                b = Emitter("B", Vector3.zero, 1f, parent: settings.transform);
                // The fader sits on a sibling branch, not under the settings. It is expected to
                // find the settings through the hierarchy and switch the particles under them.
                Make<FadeInOutParticles>("Fader", branch);
            });
            Step();
            Assert.True(a.isPlaying && b.isPlaying);

            // Each change of IsVisible stops or restarts both systems within one frame.
            settings.IsVisible = false;
            Step();
            Assert.False(a.isPlaying || b.isPlaying);

            settings.IsVisible = true;
            Step();
            Assert.True(a.isPlaying && b.isPlaying);
        }

        [Theory]
        [InlineData("Player", true)]
        [InlineData("Untagged", false)]
        public void AParticleHitOnATaggedObjectSetsTheTrapThereAndTheEffectGoesAfterwards(string tag, bool trapped)
        {
            checkParticleCollision check = null;
            GameObject target = null;
            Engine.Build(() =>
            {
                check = Make<checkParticleCollision>("Web");
                // Only a hit on an object whose tag is listed here springs the trap; the untagged
                // case leaves it inactive.
                check.tagsToDetect = new[] { "Player" };
                check.trappola = new GameObject("Trap");
                target = new GameObject("Target") { tag = tag };
                target.transform.position = new Vector3(3f, 0f, 3f);
            });
            Step();
            Assert.False(check.trappola.activeSelf);

            // The message stands in for the engine's collision callback.
            check.SendMessage("OnParticleCollision", target);
            Assert.Equal(trapped, check.trappola.activeSelf);
            if (trapped) Assert.Equal(target.transform.position, check.trappola.transform.position);

            // The component still exists at 3.4 s and is gone by 3.6 s, with or without a hit. The
            // == null check uses the engine's destroyed-object comparison.
            StepSeconds(3.4f);
            Assert.False(check == null);
            StepSeconds(0.2f);
            Assert.True(check == null);
        }

        [Fact]
        public void DissolveWaitsItsDelayThenRaisesTheDissolveOnItsOwnMaterials()
        {
            var skin = new Material((Shader)null) { name = "Skin" };
            DissolveCharacter dissolve = null;
            Renderer body = null;
            Engine.Build(() =>
            {
                dissolve = Make<DissolveCharacter>("Enemy");
                dissolve.fadeDelay = 0.5f;
                dissolve.fadeSpeed = 2f;
                body = Make<SkinnedMeshRenderer>("Body", dissolve.transform);
                body.sharedMaterial = skin;
                // The renderer list is private, so it is set by name.
                PlayerFixture.Set(dissolve, "renderers", new System.Collections.Generic.List<Renderer> { body });
            });
            Step();
            var own = body.sharedMaterial;
            // At startup the renderer's material is replaced by a copy. The keyword and the
            // _Dissolve float then change only that copy, and the shared skin asset is never
            // touched.
            Assert.NotSame(skin, own);

            dissolve.StartFading();
            // 0.4 s is still inside the 0.5 s delay.
            StepSeconds(0.4f);
            Assert.False(own.IsKeywordEnabled("DISSOLVE_ON"));

            // At 0.75 s the fade has run 0.25 s at speed 2, giving about 0.5.
            StepSeconds(0.35f);
            Assert.True(own.IsKeywordEnabled("DISSOLVE_ON"));
            Assert.InRange(own.GetFloat("_Dissolve"), 0.35f, 0.65f);

            StepSeconds(0.5f);
            // By 1.25 s, 0.75 s at speed 2 has passed 1.
            Assert.True(own.GetFloat("_Dissolve") >= 1f);
            Assert.False(skin.IsKeywordEnabled("DISSOLVE_ON"));
        }

        [Theory]
        [InlineData(1, true, false)]
        [InlineData(2, false, true)]
        [InlineData(0, false, false)]
        public void ThePlayerWearsTheCapeTheLevelChoosesWhenReset(int cape, bool first, bool second)
        {
            var player = PlayerFixture.Spawn(Vector3.zero);
            // The Cape level variable picks the cape: 1 gives the first, 2 the second, and 0 shows
            // neither.
            GameController.instance.GetLevelVariable("Cape").IntValue = cape;

            player.ResetOnSave();

            Assert.Equal((first, second), (player.capes.cape1.activeSelf, player.capes.cape2.activeSelf));
        }

        [Theory]
        [InlineData(0f, 1.414f, 1.414f)]
        [InlineData(90f, 2f, 0f)]
        public void TheHeadLooksTowardTheTargetWithinItsAngleLimits(float yaw, float x, float z)
        {
            // The component is built with new and driven by hand. Each frame is stepped and then
            // OnAnimatorIK is called, and the result is read from the look-at position and weight
            // the animator recorded.
            var look = new LookAtTarget();
            PlayerFixture.Set(look, "lookAtDistance", 2f);
            PlayerFixture.Set(look, "lookAtTargetWeight", 1f);
            // The 45° limit is the one the sideways clamp reaches in the first case.
            PlayerFixture.Set(look, "minAngle", new Vector2(-30f, -45f));
            PlayerFixture.Set(look, "maxAngle", new Vector2(30f, 45f));
            var body = Make<Animator>("Body");
            body.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            var head = new GameObject("Head").transform;
            head.SetParent(body.transform, false);
            head.localPosition = new Vector3(0f, 1.6f, 0f);
            var target = new GameObject("Target").transform;
            target.position = new Vector3(10f, 1.6f, 0f);

            look.SetLookAtTarget(target);
            // At yaw 0 the body faces +z and the target lies 90° to the side, so the look is
            // clamped to 45°: 2 m out gives (1.414, 1.6, 1.414). At yaw 90 the target is straight
            // ahead, giving (2, 1.6, 0). By 3 s the weight has risen to about 1.
            for (int i = 0; i < 180; i++) // 3 s of frames
            {
                Step();
                look.OnAnimatorIK(body);
            }

            var at = (Vector3)PlayerFixture.Get(body, "m_lookAtPosition");
            Assert.Equal(x, at.x, 2);
            Assert.Equal(1.6f, at.y, 2);
            Assert.Equal(z, at.z, 2);
            Assert.InRange((float)PlayerFixture.Get(body, "m_lookAtWeight"), 0.99f, 1f);
        }

        [Fact]
        public void ABirdTakesOffHidingTheIdleBirdAndItsSpline()
        {
            BirdController bird = null;
            Engine.Build(() =>
            {
                bird = Make<BirdController>("Bird");
                bird.birdIdle = new GameObject("Idle");
                bird.splineIdle = bird.birdIdle.AddComponent<SplineController>();
                bird.birdFly = new GameObject("Fly");
                bird.birdFly.SetActive(false);
            });
            Step();

            bird.startFly();
            // startFly does all three at once: it hides the idle bird, disables its spline and
            // shows the flying bird.
            Assert.Equal((false, false, true), (bird.birdIdle.activeSelf, bird.splineIdle.enabled, bird.birdFly.activeSelf));
        }
    }
}
