using System.Collections.Generic;
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level's small scene scripts: trigger volumes, start-time helpers, calls from scene events and state behaviours.</summary>
    public class LevelUtilityTests : TestBase
    {
        /// <summary>
        /// Fifty units along x, well outside the 4-unit volumes at the origin and at x 10 and the
        /// 2-unit portals at x 0 and 10.
        /// </summary>
        static readonly Vector3 Away = new Vector3(50f, 0f, 0f);

        // A player-tagged body (layer Player) standing away from every volume.
        static GameObject Walker()
        {
            GameObject body = null;
            // The body is built inside Engine.Build and captured, so the caller gets it back after
            // setup.
            Engine.Build(() => body = InteractFixture.Body("Player", Away));
            return body;
        }

        /// <summary>
        /// Creates a 4-unit trigger of type T at the origin and runs set on it in the same Build
        /// call, so the component's fields are filled in when it is created.
        /// </summary>
        static T Volume<T>(System.Action<T> set) where T : Component
        {
            T volume = null;
            Engine.Build(() =>
            {
                volume = InteractFixture.Trigger<T>(Vector3.zero, new Vector3(4f, 4f, 4f));
                set(volume);
            });
            return volume;
        }

        /// <summary>
        /// A bare object with its active state set; targets start in the opposite state to the one
        /// the script under test should give them.
        /// </summary>
        static GameObject Thing(string name, bool active)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            return go;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LevelUtility_ActivateGameObjectShowsItsTargetWhileThePlayerIsInside(bool onlyOnce)
        {
            GameObject bridge = null;
            var volume = Volume<ActivateGameObject>(a =>
            {
                a.tags = InteractFixture.Tags("Player");
                a.onlyOnce = onlyOnce;
                a.gameObjectTarget = bridge = Thing("Bridge", false);
            });
            GameObject player = Walker();
            // Two steps with the player still at Away leave the bridge hidden.
            Step(2);
            Assert.False(bridge.activeSelf);

            // Moving into the volume shows the bridge within three steps.
            player.transform.position = Vector3.zero;
            Step(3);
            Assert.True(bridge.activeSelf);

            // On leaving, without onlyOnce the bridge hides again and the volume's collider stays
            // enabled; with onlyOnce the bridge stays shown and the collider is switched off.
            player.transform.position = Away;
            Step(3);
            Assert.Equal(onlyOnce, bridge.activeSelf);
            Assert.Equal(!onlyOnce, volume.GetComponent<Collider>().enabled);
        }

        [Fact]
        public void LevelUtility_ADelayedActivateGameObjectLeftBeforeItsDelayKeepsItsTargetHidden()
        {
            GameObject bridge = null;
            Volume<ActivateGameObject>(a =>
            {
                a.tags = InteractFixture.Tags("Player");
                a.onlyOnce = true;
                // A half-second delay; the player leaves after five steps, which the test treats
                // as inside the delay, and one second later the bridge is still hidden.
                a.delayLoop = 0.5f;
                a.gameObjectTarget = bridge = Thing("Bridge", false);
            });
            GameObject player = Walker();
            player.transform.position = Vector3.zero;
            Step(5);
            player.transform.position = Away;
            StepSeconds(1f);
            Assert.False(bridge.activeSelf);
        }

        [Fact]
        public void LevelUtility_InstantiateGameObjectSpawnsItsPrefabUnderItsOriginOnceAfterItsDelay()
        {
            Transform origin = null;
            Volume<InstantiateGameObject>(i =>
            {
                i.tags = InteractFixture.Tags("Player");
                i.onlyOnce = true;
                // Spawns after half a second: nothing is under origin after two steps, and exactly
                // one clone is there after another second.
                i.delayLoop = 0.5f;
                i.gameObjectTarget = new GameObject("Spark");
                // Origin is the parent the clone is placed under, which the child checks read.
                i.Origin = origin = new GameObject("Origin").transform;
            });
            GameObject player = Walker();
            player.transform.position = Vector3.zero;
            Step(2);
            Assert.Equal(0, origin.childCount);
            StepSeconds(1f);
            Assert.Equal(1, origin.childCount);
            // Unity names an instantiated copy after its source with the suffix (Clone).
            Assert.Equal("Spark(Clone)", origin.GetChild(0).name);
        }

        [Fact]
        public void LevelUtility_ATriggerDelegateHandsItsVolumeToADisableObjectThatHidesItsItemsWhileAnythingIsInside()
        {
            GameObject wall = null;
            DisableObject hider = null;
            Engine.Build(() =>
            {
                hider = new GameObject("Hider").AddComponent<DisableObject>();
                hider.items = new[] { wall = Thing("Wall", true) };
            });
            // The delegate volume has no tag filter set and points at the hider, which hides the
            // wall while the player is inside and shows it again after the player leaves.
            Volume<TriggerDelegate>(d => d.target = hider.gameObject);
            GameObject player = Walker();
            player.transform.position = Vector3.zero;
            Step(2);
            Assert.False(wall.activeSelf);
            player.transform.position = Away;
            Step(2);
            Assert.True(wall.activeSelf);
        }

        [Fact]
        public void LevelUtility_TriggersEventForwardHandsTheColliderToItsListeners()
        {
            var entered = new List<Collider>();
            var exited = new List<Collider>();
            Volume<TriggersEventForward>(f =>
            {
                // Method groups as listeners, so each list records every collider passed to its
                // event.
                f.onEnter.AddListener(entered.Add);
                f.onExit.AddListener(exited.Add);
            });
            GameObject player = Walker();
            player.transform.position = Vector3.zero;
            Step(2);
            player.transform.position = Away;
            Step(2);
            // Exactly one entry in each list: the player's collider, once on entry and once on
            // exit.
            Assert.Equal(new[] { player.GetComponent<Collider>() }, entered);
            Assert.Equal(new[] { player.GetComponent<Collider>() }, exited);
        }

        /// <summary>
        /// A legacy Animation with one-second clips added under their own names, so IsPlaying and
        /// the indexer can look them up by name.
        /// </summary>
        static Animation Clips(string name, params string[] clips)
        {
            var animation = new GameObject(name).AddComponent<Animation>();
            foreach (string clip in clips)
                animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
            return animation;
        }

        // A TriggerAutoAnimation bursting one of its flames at random when the player comes, fading it half a second later.
        static Animation[] AutoFlames(Vector3 position, int count)
        {
            Animation[] flames = null;
            Engine.Build(() =>
            {
                var auto = InteractFixture.Trigger<TriggerAutoAnimation>(position, new Vector3(4f, 4f, 4f));
                // Every flame is a candidate; AutoFlames returns the same array so the test can
                // see which one bursts.
                auto.animationComponent = flames = new Animation[count];
                for (int i = 0; i < count; i++)
                    flames[i] = Clips("Flame" + i, "Burst", "Fade");
                auto.animationClipName = "Burst";
                auto.animationClipNameEnd = "Fade";
                // The Fade clip is expected half a second after the player leaves; the tests check
                // it after 0.6 s.
                auto.delayBeforeEnd = 0.5f;
                auto.tags = InteractFixture.Tags("Player");
                // AudioSource on the trigger object for the script to use, as with the
                // TriggerAnimation volume.
                auto.gameObject.AddComponent<AudioSource>();
            });
            return flames;
        }

        [Fact]
        public void LevelUtility_TriggerAnimationsPlayTheirClipsWhenThePlayerComesAndGoes()
        {
            Animation gate = null;
            Volume<TriggerAnimation>(t =>
            {
                t.animationComponent = new[] { gate = Clips("Gate", "Raise", "Lower") };
                t.animationClipName = "Raise";
                t.animationClipNameEnd = "Lower";
                // Raise waits half a second after entry: it is not playing after two steps, and it
                // is playing after 0.6 s, at speed 2.
                t.delayBeforeStart = 0.5f;
                t.speed = 2f;
                t.tags = InteractFixture.Tags("Player");
                // Rumble clip for activation, with an AudioSource added alongside for it.
                t.activate = AudioClip.Create("Rumble", 44100, 1, 44100, false);
                t.gameObject.AddComponent<AudioSource>();
            });
            Animation[] flames = AutoFlames(new Vector3(10f, 0f, 0f), 3);
            GameObject player = Walker();

            player.transform.position = Vector3.zero;
            Step(2);
            Assert.False(gate.IsPlaying("Raise"));
            StepSeconds(0.6f);
            Assert.True(gate.IsPlaying("Raise"));
            Assert.Equal(2f, gate["Raise"].speed);
            // Leaving the volume plays the end clip, Lower, within 0.6 s.
            player.transform.position = Away;
            StepSeconds(0.6f);
            Assert.True(gate.IsPlaying("Lower"));

            // Moves the player into the auto-flame volume at x 10, far from the gate's volume.
            player.transform.position = new Vector3(10f, 0f, 0f);
            var burst = new HashSet<Animation>();
            // Over 300 steps each of the three flames is expected to burst at some point, through
            // repeated random picks.
            for (int i = 0; i < 300; i++)
            {
                Step(1);
                burst.UnionWith(System.Array.FindAll(flames, f => f.IsPlaying("Burst")));
            }
            Assert.Equal(flames.Length, burst.Count);
            // At the end only one flame is bursting, and the exit fade is checked on that one.
            Animation flame = Assert.Single(flames, f => f.IsPlaying("Burst"));
            player.transform.position = Away;
            StepSeconds(0.6f);
            Assert.True(flame.IsPlaying("Fade"));
        }

        [Fact]
        public void LevelUtility_EnteringAgainWhileTheOnlyAutoAnimationPlaysLeavesItPlaying()
        {
            // With a single flame, the random pick has only one possible choice.
            Animation flame = AutoFlames(Vector3.zero, 1)[0];
            GameObject player = Walker();
            player.transform.position = Vector3.zero;
            Step(2);
            Assert.True(flame.IsPlaying("Burst"));

            // One step outside, then straight back in while Burst is still playing.
            player.transform.position = Away;
            Step(1);
            player.transform.position = Vector3.zero;
            // The step runs on a worker task with a five-second limit, so a re-entry that never
            // returns fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => Step(1)).Wait(5000));
            Assert.True(flame.IsPlaying("Burst"));
        }

        /// <summary>
        /// A Teleport with a 2-unit trigger, a WayPoint holding waypoint_on and waypoint_off
        /// markers, an effect particle system and a humming sfx source, and a Portal child; on sets
        /// TeleportOn. The test later looks these children up by name with Find.
        /// </summary>
        static Teleport Portal(string name, Vector3 position, bool on)
        {
            var go = new GameObject(name) { tag = "Teleport" };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2f, 2f, 2f);
            var teleport = go.AddComponent<Teleport>();
            teleport.tags = InteractFixture.Tags("Player");
            teleport.TeleportOn = on;
            teleport.WayPoint = new GameObject("WayPoint");
            teleport.WayPoint.transform.SetParent(go.transform, false);
            foreach (string child in new[] { "waypoint_on", "waypoint_off" })
                new GameObject(child).transform.SetParent(teleport.WayPoint.transform, false);
            new GameObject("effect").AddComponent<ParticleSystem>().transform.SetParent(teleport.WayPoint.transform, false);
            var sfx = new GameObject("sfx").AddComponent<AudioSource>();
            sfx.clip = AudioClip.Create("Hum", 44100, 1, 44100, false);
            sfx.transform.SetParent(teleport.WayPoint.transform, false);
            teleport.Portal = new GameObject("Portal");
            teleport.Portal.transform.SetParent(go.transform, false);
            return teleport;
        }

        [Fact]
        public void LevelUtility_ReachingATeleportTurnsItOnAndEveryOtherOff()
        {
            Teleport first = null, second = null;
            Engine.Build(() =>
            {
                first = Portal("First", new Vector3(0f, 0f, 0f), true);
                second = Portal("Second", new Vector3(10f, 0f, 0f), false);
            });
            GameObject player = Walker();
            // After one step the initial flags show: the first portal is visible, the second is
            // hidden, and its waypoint_off marker is active.
            Step(1);
            Assert.True(first.Portal.activeSelf);
            Assert.False(second.Portal.activeSelf);
            Assert.True(second.WayPoint.transform.Find("waypoint_off").gameObject.activeSelf);

            // Reaching the second portal turns it on and plays its effect and sound, and turns the
            // first off and hides its waypoint_on marker.
            player.transform.position = new Vector3(10f, 0f, 0f);
            Step(2);
            Assert.True(second.TeleportOn && second.Portal.activeSelf);
            Assert.True(second.WayPoint.transform.Find("effect").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(second.WayPoint.transform.Find("sfx").GetComponent<AudioSource>().isPlaying);
            Assert.False(first.TeleportOn || first.Portal.activeSelf);
            Assert.False(first.WayPoint.transform.Find("waypoint_on").gameObject.activeSelf);
        }

        [Fact]
        public void LevelUtility_StartTimeHelpersHideTheirMeshSwitchOffLaterAndFollowTheirObjectsActivation()
        {
            MeshRenderer mesh = null;
            DeactiveGameObject smoke = null;
            ActivateScriptOnEnable switcher = null;
            Light lamp = null;
            Engine.Build(() =>
            {
                mesh = new GameObject("Marker").AddComponent<MeshRenderer>();
                // Autohide is expected to disable the marker's MeshRenderer within the first step.
                mesh.gameObject.AddComponent<Autohide>();
                smoke = new GameObject("Smoke").AddComponent<DeactiveGameObject>();
                // One second before the smoke object deactivates itself; it is still active after
                // the first step.
                smoke.delay = 1f;
                lamp = new GameObject("Lamp").AddComponent<Light>();
                lamp.enabled = false;
                switcher = new GameObject("Switcher").AddComponent<ActivateScriptOnEnable>();
                // A disabled WavesManager on the lamp object is the script the switcher toggles;
                // the scripts array holds MonoBehaviours.
                switcher.scripts = new MonoBehaviour[] { lamp.gameObject.AddComponent<WavesManager>() };
                switcher.scripts[0].enabled = false;
                // The switcher starts inactive, so the test's own SetActive calls decide when it
                // acts.
                switcher.gameObject.SetActive(false);
            });
            Step(1);
            Assert.False(mesh.enabled);
            Assert.True(smoke.gameObject.activeSelf);
            StepSeconds(1f);
            Assert.False(smoke.gameObject.activeSelf);

            // No step is taken: activating and deactivating the switcher flips the script's
            // enabled flag at once.
            switcher.gameObject.SetActive(true);
            Assert.True(switcher.scripts[0].enabled);
            switcher.gameObject.SetActive(false);
            Assert.False(switcher.scripts[0].enabled);
        }

        [Fact]
        public void LevelUtility_ClearingTheRoomReopensItsDoorsAndShowsWhatItHid()
        {
            // Both scripts below watch the same two enemies.
            Enemy[] enemies = { EnemyFixture.Build(new Vector3(5f, 0f, 5f)), EnemyFixture.Build(new Vector3(-5f, 0f, 5f)) };
            KillAllEnemyToExit room = null;
            KillAllEnemyToActive reward = null;
            Door door = null;
            GameObject barrier = null, exit = null, chest = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Door");
                go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
                {
                    states = { new AnimatorStateDefinition { name = "Close" }, new AnimatorStateDefinition { name = "Open" } }
                };
                door = go.AddComponent<Door>();
                // The door starts open, so the check after Activate shows the room closing it.
                door.isOpen = true;
                room = new GameObject("Room").AddComponent<KillAllEnemyToExit>();
                room.doors = new[] { door };
                room.toDeactivate = new[] { barrier = Thing("Way back", true) };
                room.toActivate = new[] { exit = Thing("Way out", false) };
                room.enemyList = enemies;
                reward = new GameObject("Reward").AddComponent<KillAllEnemyToActive>();
                reward.items = new[] { chest = Thing("Chest", false) };
                reward.enemyList = enemies;
            });
            Step(1);
            // Activate closes the door and hides the way back, and the reward script is enabled by
            // hand.
            room.Activate();
            reward.enabled = true;
            Step(2);
            Assert.False(door.isOpen);
            Assert.False(barrier.activeSelf);
            Assert.True(room.activated);

            // Killing one of the two enemies leaves the door closed and the exit and chest hidden.
            enemies[0].currentHealth = 0;
            Step(2);
            Assert.False(door.isOpen || exit.activeSelf || chest.activeSelf);

            // Once the second enemy is dead the door opens, the exit and chest appear, the reward
            // script disables itself, and the room is no longer activated.
            enemies[1].currentHealth = 0;
            Step(2);
            Assert.True(door.isOpen);
            Assert.True(exit.activeSelf);
            Assert.True(chest.activeSelf);
            Assert.False(reward.enabled);
            Assert.False(room.activated);
        }

        [Fact]
        public void LevelUtility_WavesPlayOneAfterAnotherWhileTheirLevelVariableIsSet()
        {
            var variables = new VariantDict();
            // Tide starts false, and the waves stay idle after two steps.
            variables.Set("Tide", false);
            SaveFixture.Level(variables);
            WavesManager waves = null;
            Engine.Build(() =>
            {
                waves = new GameObject("Waves").AddComponent<WavesManager>();
                waves.LevelVar = "Tide";
                // One second between waves: Wave0 plays within two steps of StartPlayWaves, and
                // Wave1 a second later.
                waves.delay = 1f;
                waves.waves = new[] { Wave("Wave0"), Wave("Wave1") };
            });
            Step(2);
            Assert.False(waves.waves[0].isPlaying);

            // StartPlayWaves sets Tide to true at once, before any step; StopPlayWaves sets it
            // back to false.
            waves.StartPlayWaves();
            Assert.True(variables.Get("Tide"));
            Step(2);
            Assert.True(waves.waves[0].isPlaying);
            Assert.False(waves.waves[1].isPlaying);
            StepSeconds(1f);
            Assert.True(waves.waves[1].isPlaying);

            waves.StopPlayWaves();
            Assert.False(variables.Get("Tide"));
        }

        /// <summary>
        /// A three-second one-shot particle system that stays idle until the manager plays it.
        /// </summary>
        static ParticleSystem Wave(string name)
        {
            var wave = new GameObject(name).AddComponent<ParticleSystem>();
            var main = wave.main;
            main.duration = 3f;
            main.loop = false;
            main.playOnAwake = false;
            return wave;
        }

        [Fact]
        public void LevelUtility_TheElevatorCarriesTheCompanionWithoutHerAgentAndRecordsWhereItStopped()
        {
            LevelFixture.Services();
            // The level starts with ElevatorDown false, so ElevatorIsDown must be what sets it.
            var level = LevelFixture.Start(l => l.manager.GetLevelVariables().Set("ElevatorDown", false));
            Elevator2Position elevator = null;
            Engine.Build(() =>
            {
                elevator = new GameObject("Elevator").AddComponent<Elevator2Position>();
                elevator.arianna = level.companion;
                elevator.teseo = level.player.gameObject;
                elevator.varName = "ElevatorDown";
            });
            Step(1);
            // Both riders are parented to the elevator, keeping their world positions, so the test
            // can check which call unparents whom.
            level.companion.transform.SetParent(elevator.transform, true);
            level.player.transform.SetParent(elevator.transform, true);

            // startElevator turns the companion's navigation agent off; stopElevator turns it back
            // on and unparents her.
            elevator.startElevator();
            Assert.False(level.companion.agent.enabled);
            elevator.stopElevator();
            Assert.True(level.companion.agent.enabled);
            Assert.Null(level.companion.transform.parent);

            // ElevatorIsDown records true in the level variable and unparents the player;
            // ElevatorIsUp records false.
            elevator.ElevatorIsDown();
            Assert.True(level.manager.GetLevelVariable("ElevatorDown").BoolValue);
            Assert.Null(level.player.transform.parent);
            elevator.ElevatorIsUp();
            Assert.False(level.manager.GetLevelVariable("ElevatorDown").BoolValue);
        }

        [Fact]
        public void LevelUtility_SceneCallsResetTheBoatsRaiseTheAnimatorTriggersAndPlayTheDeathTimelineOnce()
        {
            BoatCinematicReset boats = null;
            CinematicManager cinematic = null;
            PlaySequenceAnimation sequence = null;
            OnDeadEvent onDead = null;
            GameObject torch = null;
            Engine.Build(() =>
            {
                boats = new GameObject("Boats").AddComponent<BoatCinematicReset>();
                // The outbound boat starts hidden and the return boat shown; Reset swaps both.
                boats.boatAndata = Thing("Outbound", false);
                boats.boatRitorno = Thing("Return", true);
                var animator = new GameObject("Stage").AddComponent<Animator>();
                cinematic = animator.gameObject.AddComponent<CinematicManager>();
                cinematic.animator = animator;
                sequence = animator.gameObject.AddComponent<PlaySequenceAnimation>();
                sequence.animator = animator;
                sequence.stateName = "OpenGate";
                onDead = new GameObject("Boss").AddComponent<OnDeadEvent>();
                onDead.timelineToPlay = new GameObject("Collapse").AddComponent<Interactor>();
                onDead.timelineToPlay.activations.Add(new EnableGameObject { target = torch = Thing("Torch", true), active = false, duration = 2f });
            });
            Step(1);
            boats.Reset();
            Assert.True(boats.boatAndata.activeSelf);
            Assert.False(boats.boatRitorno.activeSelf);

            cinematic.TransitionLoopTrue();
            cinematic.NextAnimation();
            sequence.StartAnimationSequence();
            // All three animator parameters, one from each call, are expected to read true; the
            // name is the failure message.
            foreach (string trigger in new[] { "TransitionLoopCinematic", "NextAnimation", "OpenGate" })
                Assert.True(cinematic.animator.GetBool(trigger), trigger);

            // The first PlayTimeline runs the Collapse Interactor, whose activation hides the
            // torch; after the torch is shown again, a second call leaves it shown, so the
            // timeline plays only once.
            onDead.PlayTimeline();
            Step(2);
            Assert.False(torch.activeSelf);
            torch.SetActive(true);
            onDead.PlayTimeline();
            Step(2);
            Assert.True(torch.activeSelf);
        }

        [Fact]
        public void LevelUtility_TheTitleBannerFadesItsTextInHoldsItAndFadesOut()
        {
            CinematicTitleBanner banner = null;
            Engine.Build(() =>
            {
                banner = new GameObject("Banner").AddComponent<CinematicTitleBanner>();
                // Show is expected to pass the localized text for this key to ScreenReader.
                banner.textToShow = "#TUT_AMULET";
                banner.titleCinematic = new GameObject("Title");
                banner.titleCinematic.AddComponent<CanvasGroup>().alpha = 0f;
                new GameObject("Text").AddComponent<Text>().transform.SetParent(banner.titleCinematic.transform, false);
                banner.titleCinematic.SetActive(false);
                // No start delay, one-second fades and a two-second hold: the assertions expect
                // full alpha at 1.5 s and 2.5 s and the title inactive by 4.5 s, which fits
                // fade-in to 1 s, hold to 3 s and fade-out to 4 s.
                banner.startDelay = 0f;
                banner.fadeTime = 1f;
                banner.duration = 2f;
            });
            banner.Show();
            Assert.Equal(Localizations.GetText("#TUT_AMULET"), ScreenReader.Read());
            CanvasGroup group = banner.titleCinematic.GetComponent<CanvasGroup>();
            StepSeconds(1.5f);
            Assert.Equal(1f, group.alpha);
            StepSeconds(1f);
            Assert.Equal(1f, group.alpha);
            StepSeconds(2f);
            Assert.False(banner.titleCinematic.activeSelf);
        }

        [Fact]
        public void LevelUtility_StateBehavioursSetTheirBoolAndLayerWeightOnEnterAndExit()
        {
            Animator animator = null;
            Engine.Build(() =>
            {
                var swim = ScriptableObject.CreateInstance<SetAnimatorBool>();
                swim.paramName = "Swimming";
                swim.value = true;
                // Swimming is set to true when the Swim state is entered.
                swim.onEnter = true;
                var weight = ScriptableObject.CreateInstance<SetLayerWeight>();
                weight.layer = "UpperBody";
                // UpperBody is set to 0.75 by the Swim state's second behaviour.
                weight.layerWeight = 0.75f;
                var controller = new RuntimeAnimatorController();
                controller.layers.Add(new AnimatorLayerDefinition { name = "Base Layer" });
                // UpperBody is layer index 1, with a default weight of 1, which GetLayerWeight(1)
                // reads.
                controller.layers.Add(new AnimatorLayerDefinition { name = "UpperBody", defaultWeight = 1f });
                controller.states.Add(new AnimatorStateDefinition { name = "Idle", loop = true });
                controller.states.Add(new AnimatorStateDefinition { name = "Swim", loop = true, behaviours = { swim, weight } });
                animator = new GameObject("Diver").AddComponent<Animator>();
                animator.runtimeAnimatorController = controller;
            });
            Step(1);
            animator.Play("Swim");
            Step(1);
            Assert.True(animator.GetBool("Swimming"));
            Assert.Equal(0.75f, animator.GetLayerWeight(1));
            animator.Play("Idle");
            Step(1);
            // Back in Idle the UpperBody weight reads 0, not its default of 1, and Swimming stays
            // true because nothing clears it on leaving Swim.
            Assert.Equal(0f, animator.GetLayerWeight(1));
            Assert.True(animator.GetBool("Swimming"));
        }

        [Fact]
        public void LevelUtility_APathWalkerMovesItsTargetAlongThePathAtItsSpeed()
        {
            var target = new GameObject("Cart").transform;
            var walker = new PathWalker { speed = 2f, target = target };
            // The path ends at z 4, further than the cart moves in this test.
            walker.SetPathToNavmeshPoint(new Vector3(0f, 0f, 4f));
            walker.Resume();
            // Sixty Walk calls with a step after each, at speed 2, leave the cart at z 2, half the
            // path, so the test counts sixty steps as one second.
            for (int i = 0; i < 60; i++)
            {
                walker.Walk();
                Step(1);
            }
            Assert.Equal(2f, target.position.z, 3);
            // After Stop, a further Walk call leaves the cart where it was.
            walker.Stop();
            walker.Walk();
            Assert.Equal(2f, target.position.z, 3);
        }
    }
}
