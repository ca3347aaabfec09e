/*
 * Drives the boss fights and the scripts around them through the test engine. Each test builds its
 * scene inside Engine.Build, advances it frame by frame with Step or by time with StepSeconds, and
 * then checks level variables, animator parameters, object activity and whether interactors are
 * playing. The static helpers give every test the same parts: timed interactors, loadable prefabs,
 * a boss object with its colliders and audio, and the final boss fully wired. Level variables live
 * on GameController.instance, so each test sets the ones it reads before it acts.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EnemyBossTests : EnemyTestBase
    {
        // An interactor whose timeline lasts the given seconds (isPlaying meanwhile).
        static Interactor Act(string name, float seconds, Transform parent = null)
        {
            var go = new GameObject(name);
            // worldPositionStays false keeps the child's local transform at identity under the
            // parent, instead of moving it to keep its world pose.
            if (parent != null) go.transform.SetParent(parent, false);
            var act = go.AddComponent<Interactor>();
            // The activation has no target here; the respawn test points it at an object later so
            // that the playing can be seen.
            act.activations = new List<EnableGameObject> { new EnableGameObject { duration = seconds } };
            return act;
        }

        static GameObject Prefab(string name)
        {
            // The factory is registered under the same path Resources.Load asks for, so the load
            // returns an object built by it.
            Engine.RegisterPrefab("Boss/" + name, () => new GameObject(name));
            return Resources.Load<GameObject>("Boss/" + name);
        }

        /// <summary>
        /// Only instantiated copies match. For example, Count("Meteor") finds "Meteor(Clone)"
        /// objects but not the loaded "Meteor" object itself.
        /// </summary>
        static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");

        // The player at the origin inside the boss area, the level variables a boss fight sets and the event hub.
        static Teseo Arena(params string[] levelVariables)
        {
            var player = Player();
            Engine.Build(() =>
            {
                // The check keeps a second dispatcher from being added when a scene already has
                // one.
                if (Object.FindObjectOfType<EventDispatcher>() == null) new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
            });
            // Each named variable starts false, so a test can show that the fight turns it true
            // and later false again.
            foreach (string v in levelVariables) GameController.instance.GetLevelVariables().Set(v, false);
            return player;
        }

        /// <summary>
        /// The boss sits at the origin beside the player. The trigger sphere's radius therefore
        /// decides whether the player starts inside it.
        /// </summary>
        static T Boss<T>(float radius) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            go.AddComponent<Animator>();
            go.AddComponent<AudioSource>();
            return go.AddComponent<T>();
        }

        static AudioSource Ambience()
        {
            var ambience = new GameObject("Ambience").AddComponent<AudioSource>();
            ambience.gameObject.AddComponent<FadeInOutAudioSource>().fadeTime = 0.5f;
            return ambience;
        }

        /// <summary>
        /// Each element gets an unlit and a lit glyph object and a five-second trigger interactor
        /// parented under the glyphs. Any minion left null gives an empty phase list.
        /// </summary>
        static GlyphFinalBattle Glyphs(BossBattleFinal boss, GameObject fireMinion = null, GameObject waterMinion = null, GameObject lightningMinion = null, GameObject lightningMinion2 = null)
        {
            var glyphs = new GameObject("Glyphs").AddComponent<GlyphFinalBattle>();
            GameObject Obj(string n) => new GameObject(n);
            GameObject Trigger(string n)
            {
                var t = Act(n, 5f, glyphs.transform).gameObject;
                t.AddComponent<SphereCollider>().isTrigger = true;
                t.AddComponent<AriannaTimelineInterest>();
                return t;
            }
            // An empty array, not a null entry, stands for a phase without minions.
            GameObject[] One(GameObject g) => g != null ? new[] { g } : new GameObject[0];
            glyphs.GlifoFuocoSpento = Obj("FireOff"); glyphs.GlifoFuocoAcceso = Obj("FireOn"); glyphs.ariannaTriggerFuoco = Trigger("FireTrigger");
            glyphs.GlifoAcquaSpento = Obj("WaterOff"); glyphs.GlifoAcquaAcceso = Obj("WaterOn"); glyphs.ariannaTriggerAcqua = Trigger("WaterTrigger");
            glyphs.GlifoElettroSpento = Obj("LightningOff"); glyphs.GlifoElettroAcceso = Obj("LightningOn"); glyphs.ariannaTriggerElettro = Trigger("LightningTrigger");
            glyphs.FminionPhase1 = One(fireMinion);
            glyphs.AminionPhase1 = One(waterMinion);
            glyphs.EminionPhase1 = One(lightningMinion);
            glyphs.EminionPhase2 = One(lightningMinion2);
            glyphs.boss = boss;
            return glyphs;
        }

        /// <summary>
        /// With two shots per volley and 0.1 s before and after each shot, a volley's waits add up
        /// to 0.4 s. That is inside the one-second steps the tests take before they count
        /// projectiles.
        /// </summary>
        static BossBattleFinal FinalBoss(float radius = 5f)
        {
            BossBattleFinal boss = null;
            Engine.Build(() =>
            {
                boss = Boss<BossBattleFinal>(radius);
                boss.bossAmbience = Ambience();
                boss.respawnInteractor = Act("Reappear", 1f);
                boss.endBattle = Act("Defeat", 1f);
                boss.glyphManager = Glyphs(boss);
                boss.animationDamage = "Hurt";
                boss.animationPhase1 = "Lightning";
                boss.animationPhase2 = "Meteor";
                boss.animationPhase3 = "Ice";
                boss.QuantityPhase1 = 2;
                boss.spawnPointsPhase1 = new[] { Act("Strike", 0.2f) };
                boss.waitBeforeShootPhase1 = boss.waitAfterShootPhase1 = 0.1f;
                boss.pauseAfterPhase1 = 0.3f;
                boss.spawnTornado = Act("TornadoRise", 0.5f);
                boss.QuantityPhase2 = 2;
                boss.OriginPhase2 = new GameObject("MeteorOrigin");
                boss.ProjectilePhase2 = Prefab("Meteor");
                boss.waitBeforeShootPhase2 = boss.waitAfterShootPhase2 = 0.1f;
                boss.pauseAfterPhase2 = 0.5f;
                // The tornado's object and particle children are its own. delayBeforeDeactivate is
                // 0.5 s, and the first test expects the tornado to be inactive within one second
                // of phase 3.
                var tornado = new GameObject("Tornado").AddComponent<Tornado>();
                tornado.objects = new GameObject("Funnel");
                tornado.particle = new GameObject("Dust");
                tornado.particle.AddComponent<ParticleSystem>();
                tornado.delayBeforeDeactivate = 0.5f;
                boss.tornado = new[] { tornado.gameObject };
                boss.earthQuake = Act("Quake", 0.5f);
                boss.QuantityPhase3 = 2;
                boss.spawnPointsPhase3 = new[] { new GameObject("BombPoint").transform };
                boss.iceBomb = Prefab("IceBomb");
                boss.QuantityPhase3Projectile = 2;
                boss.OriginPhase3Projectile = new GameObject("IceOrigin");
                boss.ProjectilePhase3 = Prefab("IceShot");
                boss.waitBeforeShootPhase3 = boss.waitAfterShootPhase3 = 0.1f;
                boss.pauseAfterPhase3 = 0.3f;
            });
            return boss;
        }

        static void Hit(BossBattleFinal boss, int times)
        {
            // Damage is applied by calling TakeDamage directly, with no collision involved. Three
            // calls end a phase in these tests.
            for (int i = 0; i < times; i++) boss.TakeDamage();
        }

        [Fact]
        public void TheFinalBossFightsThreePhasesOfThreeHitsEachAndFallsOnTheNinth()
        {
            Arena("BossBattle", "Bell");
            var boss = FinalBoss();
            // One frame runs before the fight starts, so the components built above have gone
            // through their first update.
            Step(1);
            boss.StartBossFight();
            // Starting the fight is expected to set BossBattle true and to stop dementor spawning.
            Assert.True(GameController.instance.GetLevelVariable("BossBattle").BoolValue);
            Assert.False(GameController.instance.Progression.CanSpawnDementor);

            Step(10);
            // Ten frames into phase 1, the Lightning animator flag is set and the single Strike
            // interactor is playing.
            Assert.True(boss.GetComponent<Animator>().GetBool("Lightning"));
            Assert.True(boss.spawnPointsPhase1[0].isPlaying);

            // Three hits and two frames move the boss to phase 2, which starts by raising the
            // tornado.
            Hit(boss, 3);
            Step(2);
            Assert.Equal(2, boss.Phase);
            Assert.True(boss.spawnTornado.isPlaying);
            StepSeconds(1f);
            // QuantityPhase2 is 2, so exactly two meteor copies are expected after one second.
            Assert.Equal(2, Count("Meteor"));

            Hit(boss, 3);
            Step(2);
            Assert.Equal(3, boss.Phase);
            Assert.True(boss.earthQuake.isPlaying);
            StepSeconds(1f);
            Assert.False(boss.tornado[0].activeSelf);
            // Up to three ice bombs are accepted against a QuantityPhase3 of 2, while exactly two
            // ice shots are required.
            Assert.InRange(Count("IceBomb"), 2, 3);
            Assert.Equal(2, Count("IceShot"));

            // The ninth hit ends the fight: the level variable is cleared, the defeat interactor
            // plays, the trigger is disabled and the quake stops.
            Hit(boss, 3);
            Step(2);
            Assert.False(GameController.instance.GetLevelVariable("BossBattle").BoolValue);
            Assert.True(boss.endBattle.isPlaying);
            Assert.False(boss.GetComponent<SphereCollider>().enabled);
            Assert.False(boss.battle);
            Assert.False(boss.earthQuake.isPlaying);
            NoExceptions();
        }

        [Fact]
        public void ThePlayersDeathResetsTheFinalBossAndHisRespawnReplaysItsReturn()
        {
            BossBattleFinal boss = null;
            var returned = new GameObject("BossReturned");
            returned.SetActive(false);
            LevelFixture.Services();
            // The level is started with the variables and the boss set up inside its build
            // callback. The sphere's radius here is 15 instead of the default 5.
            var level = LevelFixture.Start(l =>
            {
                l.manager.GetLevelVariables().Set("BossBattle", false);
                l.manager.GetLevelVariables().Set("Bell", false);
                boss = FinalBoss(15f);
                // "BossReturned" starts inactive, so its becoming active shows that the Reappear
                // interactor has played.
                boss.respawnInteractor.activations[0].target = returned;
            });
            boss.StartBossFight();
            Step(2);
            Hit(boss, 3);
            Step(2);
            Hit(boss, 3);
            StepSeconds(0.55f); // the quake is over and the ice shots are due
            // One hit in phase 3 makes Damage nonzero, so the reset below really has to clear it.
            Hit(boss, 1);
            Assert.Equal(3, boss.Phase);

            // The player's death is expected to bring the boss back to phase 1 with zero damage,
            // end the battle, allow dementors again and clear BossBattle. The return has not yet
            // played at this point.
            LevelFixture.Kill(level.player);
            Assert.Equal(1, boss.Phase);
            Assert.Equal(0, boss.Damage);
            Assert.False(boss.battle);
            Assert.True(GameController.instance.Progression.CanSpawnDementor);
            Assert.False(GameController.instance.GetLevelVariable("BossBattle").BoolValue);
            Assert.False(returned.activeSelf);

            // Five seconds is long enough for the one-second Reappear interactor to have enabled
            // its target.
            StepSeconds(5f);
            Assert.True(returned.activeSelf);

            // The retry's third phase fires its ice shots again.
            boss.StartBossFight();
            // The retry needs no extra frame before the hits; the count of exactly two ice shots
            // shows that phase 3 fires again.
            Hit(boss, 3);
            Step(2);
            Hit(boss, 3);
            StepSeconds(1f);
            Assert.Equal(2, Count("IceShot"));
            NoExceptions();
        }

        [Fact]
        public void EachGlyphLightsInThePhasesOrderKillingTheLastMinionsAndWakingTheNext()
        {
            Arena("BossBattle", "Bell");
            var fire = EnemyFixture.Build(new Vector3(5f, 0f, 5f));
            var water = EnemyFixture.Build(new Vector3(-5f, 0f, 5f));
            var lightning = EnemyFixture.Build(new Vector3(5f, 0f, -5f));
            var lightning2 = EnemyFixture.Build(new Vector3(-5f, 0f, -5f));
            BossBattleFinal boss = null;
            GlyphFinalBattle glyphs = null;
            Engine.Build(() =>
            {
                boss = Boss<BossBattleFinal>(1f);
                glyphs = Glyphs(boss, fire.gameObject, water.gameObject, lightning.gameObject, lightning2.gameObject);
            });
            // ResetEnemy and then StartBattle set Bell true. Each ActiveGlyph call then lights the
            // next glyph in the order fire, water, lightning.
            Step(2);
            glyphs.ResetEnemy();
            glyphs.StartBattle();
            Assert.True(GameController.instance.GetLevelVariable("Bell").BoolValue);

            // The first glyph lights the fire glyph and its trigger, wakes the fire minion and
            // clears Bell.
            glyphs.ActiveGlyph();
            Assert.True(glyphs.GlifoFuocoAcceso.activeSelf);
            Assert.True(glyphs.ariannaTriggerFuoco.activeSelf);
            Assert.True(fire.gameObject.activeSelf);
            Assert.False(GameController.instance.GetLevelVariable("Bell").BoolValue);

            // Lighting the next glyph puts out the previous one and brings that glyph's minion to
            // zero health.
            glyphs.ActiveGlyph();
            Assert.False(glyphs.GlifoFuocoAcceso.activeSelf);
            Assert.True(glyphs.GlifoAcquaAcceso.activeSelf);
            Assert.Equal(0, fire.currentHealth);
            Assert.True(water.gameObject.activeSelf);

            glyphs.ActiveGlyph();
            Assert.True(glyphs.GlifoElettroAcceso.activeSelf);
            Assert.Equal(0, water.currentHealth);
            Assert.True(lightning.gameObject.activeSelf);

            // In phase 2 another call keeps the lightning glyph lit, kills the phase-1 lightning
            // minion and wakes the phase-2 one.
            boss.Phase = 2;
            glyphs.ActiveGlyph();
            Assert.True(glyphs.GlifoElettroAcceso.activeSelf);
            Assert.Equal(0, lightning.currentHealth);
            Assert.True(lightning2.gameObject.activeSelf);
        }

        [Fact]
        public void TheTempleBossVolleysFireAfterOneKillRaisesSentinelsAfterTwoAndFallsAfterThree()
        {
            Arena("BossBattle");
            BossBattleTemple boss = null;
            Engine.Build(() =>
            {
                boss = Boss<BossBattleTemple>(5f);
                boss.bossAmbience = Ambience();
                boss.endBattle = Act("Defeat", 1f);
                boss.OriginPhase2 = new[] { Act("FireRing", 0.2f) };
                boss.QuantityPhase2 = 1;
                boss.waitBeforeShootPhase2 = boss.waitAfterShootPhase2 = boss.pauseAfterPhase2 = 0.1f;
                boss.sentinels = new[] { new GameObject("Sentinel") };
                boss.sentinelsExplosion = new[] { new GameObject("Blast") };
                boss.sentinels[0].SetActive(false);
                boss.sentinelsExplosion[0].SetActive(false);
            });
            // IncreaseCounter counts kills. At 0 no volley fires, at 1 the fire ring plays, at 2
            // the sentinels appear, and at 3 they explode and the fight ends.
            Step(1);
            boss.StartBossFight();
            Step(10);
            Assert.False(boss.OriginPhase2[0].isPlaying);

            boss.IncreaseCounter();
            Step(10);
            Assert.True(boss.OriginPhase2[0].isPlaying);

            boss.IncreaseCounter();
            Step(2);
            Assert.True(boss.sentinels[0].activeSelf);

            boss.IncreaseCounter();
            Step(2);
            Assert.False(boss.sentinels[0].activeSelf);
            Assert.True(boss.sentinelsExplosion[0].activeSelf);
            Assert.True(boss.endBattle.isPlaying);
            Assert.False(GameController.instance.GetLevelVariable("BossBattle").BoolValue);
        }

        [Fact]
        public void TheCallMinionStateStartsPhaseTwoThenRevivesTheMinionsOnceAllAreDownUpToMaxRound()
        {
            Arena();
            GameController.instance.GetLevelVariables().Set("Boss3_minion", 0);
            var minions = new[] { EnemyFixture.Build(new Vector3(4f, 0f, 4f)), EnemyFixture.Build(new Vector3(-4f, 0f, 4f)) };
            BossBattle3 boss = null;
            Engine.Build(() =>
            {
                var go = new GameObject("Boss3");
                var controller = new RuntimeAnimatorController();
                // Idle is listed first, so it is the default state. CallMinion lasts 0.5 s,
                // carries the behaviour and returns to Idle by exit time.
                controller.states.Add(new AnimatorStateDefinition { name = "Idle", loop = true });
                controller.states.Add(new AnimatorStateDefinition { name = "CallMinion", length = 0.5f, next = "Idle", behaviours = { ScriptableObject.CreateInstance<CallMinionBehaviour>() } });
                var animator = go.AddComponent<Animator>();
                animator.runtimeAnimatorController = controller;
                boss = go.AddComponent<BossBattle3>();
                boss.animator = animator;
                boss.minionCount = 2;
                boss.maxRound = 2;
                boss.startPhase2 = Act("Phase2", 1f);
                boss.minions = minions;
            });
            EnemyFixture.StartDirector();
            var round = GameController.instance.GetLevelVariable("Boss3_minion");
            // Each call plays CallMinion and then runs 40 frames, so the behaviour reacts before
            // the next assertion.
            void Call() { boss.animator.Play("CallMinion"); Step(40); }

            // The first call starts phase 2, raises the round variable from 0 to 2 and copies
            // maxRound 2 into the animator.
            Call();
            Assert.True(boss.startPhase2.isPlaying);
            Assert.Equal(2, round.IntValue);
            Assert.Equal(2, boss.animator.GetInteger("maxRound"));

            // With the round already at 2, a call made after the minions are killed leaves them
            // dead.
            boss.KillAllMinion();
            Call();
            Assert.All(minions, m => Assert.True(m.isDead));

            // With the round reset to 0, the call revives the minions at full health (100) and
            // sets the round back to 2.
            round.IntValue = 0;
            Call();
            Assert.All(minions, m => Assert.Equal(100, m.currentHealth));
            Assert.Equal(2, round.IntValue);

            // The same reset after a second kill is expected to leave the minions dead and the
            // round at 0.
            boss.KillAllMinion();
            round.IntValue = 0;
            Call();
            Assert.All(minions, m => Assert.True(m.isDead));
            Assert.Equal(0, round.IntValue);
        }

        [Fact]
        public void TheBarrierPlaysTheThirdPhaseThenTheBackupAndNothingWhileBothPlay()
        {
            BossBattle2 boss = null;
            Engine.Build(() =>
            {
                boss = new GameObject("Boss2").AddComponent<BossBattle2>();
                boss.interactorThirdPhase = Act("ThirdPhase", 1f);
                boss.backup = Act("Backup", 1f);
            });
            Step(1);
            // The first call plays the third phase and the second call plays the backup. The call
            // between the two steps is expected to start neither again, and after 75 frames both
            // have ended.
            boss.barrierPlay();
            Assert.True(boss.interactorThirdPhase.isPlaying);
            Assert.False(boss.backup.isPlaying);
            boss.barrierPlay();
            Assert.True(boss.backup.isPlaying);
            Step(30);
            boss.barrierPlay();
            Step(45);
            Assert.False(boss.interactorThirdPhase.isPlaying);
            Assert.False(boss.backup.isPlaying);
        }

        [Theory]
        [InlineData(2, false)]
        [InlineData(3, true)]
        public void TheMiniBossDropsOnlyOnceTheThirdGiantIsDown(int giants, bool dropped)
        {
            Arena();
            // With two giants down the mini-boss stays inactive; with three, CheckGiant activates
            // it.
            GameController.instance.GetLevelVariables().Set("LastGiant", giants);
            var drop = new GameObject("Drop").AddComponent<DropMiniBoss>();
            drop.toActivate = new GameObject("MiniBoss");
            drop.toActivate.SetActive(false);

            drop.CheckGiant();

            Assert.Equal(dropped, drop.toActivate.activeSelf);
        }

        [Fact]
        public void AnAlarmWakesTheEnemiesOneByOneWideningTheirSight()
        {
            Arena();
            var near = EnemyFixture.Build(new Vector3(0f, 0f, 15f));
            var far = EnemyFixture.Build(new Vector3(3f, 0f, 15f));
            AwakeEnemy alarm = null;
            Engine.Build(() =>
            {
                alarm = new GameObject("Alarm").AddComponent<AwakeEnemy>();
                alarm.Enemies = new[] { near, far };
            });
            EnemyFixture.StartDirector();
            Step(10);
            // Both enemies are 15 m from the player, past the 10 m sight the far one still has
            // below, so neither detects the player at first.
            Assert.False(near.context.playerDetected);

            // The alarm wakes the first enemy at once, setting CanSeeTarget and 20 m of sight. It
            // reaches the second enemy within 0.6 s.
            alarm.AwakeEnemies();
            Assert.True(near.animator.GetBool("CanSeeTarget"));
            Assert.Equal(20f, near.maxDetectDistance);
            Assert.Equal(10f, far.maxDetectDistance);
            StepSeconds(0.6f);
            Assert.Equal(20f, far.maxDetectDistance);
            Assert.True(near.context.playerDetected);
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void TempleFireOnTheTaggedBodyPressesTheButtonOnceButNotWhileThePlayerIsDead(bool playerDied, bool pressed)
        {
            FuocoTempio fire = null;
            Engine.Build(() =>
            {
                new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
                fire = new GameObject("TempleFire").AddComponent<FuocoTempio>();
                fire.tagToDetect = "Torch";
                fire.buttonInteractor = Act("Button", 1f);
            });
            Step(1);
            var torch = new GameObject("Brazier") { tag = "Torch" };
            var other = new GameObject("Rock");
            if (playerDied) EventDispatcher.Notify(GameEvent.PlayerDeath);

            // An untagged object never presses the button. The torch presses it unless a
            // PlayerDeath has come with no Respawn after it.
            fire.SendMessage("OnParticleCollision", other);
            Assert.False(fire.buttonInteractor.isPlaying);
            fire.SendMessage("OnParticleCollision", torch);
            Assert.Equal(pressed, fire.buttonInteractor.isPlaying);
            if (playerDied)
            {
                EventDispatcher.Notify(GameEvent.Respawn);
                fire.SendMessage("OnParticleCollision", torch);
                Assert.True(fire.buttonInteractor.isPlaying);
            }
            // After 70 frames the one-second button has finished, and a further torch hit is
            // expected not to press it again.
            Step(70);
            fire.SendMessage("OnParticleCollision", torch);
            Assert.False(fire.buttonInteractor.isPlaying);
        }

        [Theory]
        [InlineData(0f, -1)]
        [InlineData(180f, 1)]
        public void AForceFieldKnocksDownAnEnemyThatRunsIntoIt(float facing, int knockdown)
        {
            Arena();
            // Yaw 0 faces +z, toward the field at z 20.5, and gives Knockdown -1. Yaw 180 turns
            // the enemy's back to the field and gives 1.
            var enemy = EnemyFixture.Build(new Vector3(0f, 0f, 20f), configure: e => e.transform.rotation = Quaternion.Euler(0f, facing, 0f));
            EnemyFixture.StartDirector();
            Engine.Build(() =>
            {
                var go = new GameObject("ForceField");
                go.transform.position = new Vector3(0f, 1f, 20.5f);
                // The box spans z 20.25 to 20.75 and x from -2 to 2. Within three frames it is
                // expected to stun the enemy standing at z 20.
                go.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 0.5f);
                var field = go.AddComponent<ForceField>();
                field.tags = InteractFixture.Tags("Enemy");
                field.duration = 0.5f;
                field.colorCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                field.forceFieldRenderer = go.AddComponent<MeshRenderer>();
                field.forceFieldRenderer.material = new Material((Shader)null);
            });
            Step(3);

            Assert.Equal(knockdown, enemy.animator.GetInteger("Knockdown"));
            Assert.True(enemy.stunned);
            NoExceptions();
        }
    }
}
