/*
 * Drives the level's death paths and checks their state at set times. Each test sets up services,
 * starts a level through LevelFixture, and then causes a death in one of three ways:
 * LevelFixture.Kill, a KillFloor trigger, or zeroing a character's health and calling CheckHealth.
 * Step advances frames and StepSeconds advances simulated time, and the asserts between them read
 * the level's global variables, the progression record, the text ScreenReader reads off the
 * screen, and the trophy state. Most tests close with LevelFixture.NoExceptions, so an error
 * logged anywhere in the sequence also fails them.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's death and the level's restart, the kill floor, and the companion's death and permadeath.</summary>
    public class LevelDeathTests : TestBase
    {
        [Fact]
        public void LevelDeath_ThePlayersDeathCountsACycleShowsItAndRestartsEverythingAtTheCheckpoint()
        {
            // Every test calls this before any level object is built.
            LevelFixture.Services();
            Enemy enemy = null;
            DementorSpawnGroup group = null;
            // The callback runs while the level is being built, so the enemy and spawn group exist
            // before it starts. The locals capture them for the asserts after the restart.
            var level = LevelFixture.Start(l =>
            {
                enemy = EnemyFixture.Build(new Vector3(60f, 0f, 60f));
                group = new GameObject("SpawnGroup").AddComponent<DementorSpawnGroup>();
                // With no spawn points the group has nothing to spawn; only its enabled flag
                // matters here.
                group.spawnPoints = new Transform[0];
            });
            int respawns = 0;
            // Counts Respawn events so the test can require exactly one from the restart.
            EventDispatcher.AddListener(GameEvent.Respawn, () => respawns++);
            // Sets up state the restart must undo. The enemy dies during the frames below and
            // should be alive again afterwards, and the group is enabled now and should be
            // disabled after.
            enemy.currentHealth = 0;
            group.enabled = true;
            // Moved off the checkpoint so the later position check proves that the restart moved
            // the player.
            level.player.transform.position = new Vector3(3f, 0f, 3f);
            Step(5);

            // Hiding the HUD (alpha 0) is expected on the same call, before any time passes.
            LevelFixture.Kill(level.player);
            Assert.Equal(0f, level.ui.hud.GetComponent<CanvasGroup>().alpha);
            // After 3 s CYCLE_COUNT has gone from 0 to 1, "Cycle 1" is on screen, the companion is
            // deactivated and her respawn particles are playing.
            StepSeconds(3f);
            Assert.Equal(1, level.manager.GetGlobalVariable("CYCLE_COUNT").IntValue);
            Assert.Contains("Cycle 1", ScreenReader.Read());
            Assert.False(level.companion.gameObject.activeSelf);
            Assert.True(level.dead.ariannaRespawn.respawnParticles.isPlaying);

            // After 3 more s (6 s in total) the restart has finished: the player is back at full
            // health on the checkpoint, the enemy is alive, the group is off, and one Respawn
            // event was raised.
            StepSeconds(3f);
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.player.transform.position);
            Assert.Equal(level.player.maxHealth, level.player.currentHealth);
            Assert.False(level.player.isDead);
            Assert.False(enemy.isDead);
            Assert.False(group.enabled);
            Assert.Equal(1, respawns);
            // The crow respawn effect is moved by its parent, which should now sit on the
            // checkpoint.
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.dead.crowRespawnOUT.transform.parent.position);
            Assert.False(level.fade.image.enabled);
            Assert.Equal(1f, level.ui.hud.GetComponent<CanvasGroup>().alpha);
            // Time scale is expected back at 1 once the restart is done.
            Assert.Equal(1f, Time.timeScale);
            // The first death unlocks ONE_TIME_DEAD.
            Assert.True(GameService.trophyManager.IsTrophyUnlocked(TrophyIDS.ONE_TIME_DEAD));
            LevelFixture.NoExceptions();
        }

        // A kill floor: a 4x1x4 trigger box at position.
        static KillFloor Floor(Vector3 position)
        {
            // The floor is created inside Engine.Build's callback and captured there so it can be
            // returned.
            KillFloor floor = null;
            Engine.Build(() => floor = InteractFixture.Trigger<KillFloor>(position, new Vector3(4f, 1f, 4f)));
            return floor;
        }

        /// <summary>
        /// A kill-floor death runs a camera-off, fade-in death path that differs from Kill. The
        /// second half checks that an ordinary death afterwards still places its crow effect.
        /// </summary>
        [Fact]
        public void LevelDeath_TheKillFloorKillsThePlayerBehindAFadeAndTheNextDeathHasItsCrowsAgain()
        {
            LevelFixture.Services();
            var level = LevelFixture.Start();
            // The floor and the player share the same spot 20 units down, so the player starts
            // inside the trigger.
            Floor(new Vector3(0f, -20f, 0f));
            level.player.transform.position = new Vector3(0f, -20f, 0f);
            Step(2);
            Assert.True(level.player.isDead);
            // On a kill-floor death the camera is disabled.
            Assert.False(level.camera.enabled);
            // Forces the Dead state, which starts the timed death sequence; 2.2 s later the fade
            // is showing and the body is kinematic.
            level.player.animator.Play("Dead");
            StepSeconds(2.2f);
            Assert.True(level.fade.image.enabled);
            Assert.True(level.player.GetComponent<Rigidbody>().isKinematic);
            // After 4 more s the player is back at the checkpoint, CYCLE_COUNT is 1, and the
            // camera and physics are restored.
            StepSeconds(4f);
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.player.transform.position);
            Assert.Equal(1, level.manager.GetGlobalVariable("CYCLE_COUNT").IntValue);
            Assert.True(level.camera.enabled);
            Assert.False(level.player.GetComponent<Rigidbody>().isKinematic);
            // The kill-floor death leaves the crowDeadIN effect's parent at the origin. The Kill
            // below must still move it to the checkpoint, and its cycle text reads 2.
            Assert.Equal(Vector3.zero, level.dead.crowDeadIN.transform.parent.position);

            LevelFixture.Kill(level.player);
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.dead.crowDeadIN.transform.parent.position);
            StepSeconds(3f);
            Assert.Contains("Cycle 2", ScreenReader.Read());
            LevelFixture.NoExceptions();
        }

        [Fact]
        public void LevelDeath_TheKillFloorKillsAnEnemyAndHoldsItsBody()
        {
            LevelFixture.Services();
            Enemy enemy = null;
            LevelFixture.Start(l => enemy = EnemyFixture.Build(new Vector3(60f, 0f, 60f)));
            // The floor is placed on the enemy's spawn point, so the enemy is inside it from the
            // start.
            Floor(new Vector3(60f, 0f, 60f));
            Step(2);
            Assert.True(enemy.isDead);
            // Kinematic after death, so physics no longer moves the body.
            Assert.True(enemy.GetComponent<Rigidbody>().isKinematic);
        }

        [Fact]
        public void LevelDeath_TheCompanionsDeathShowsTheButterfliesThenHerRespawnMarkerAndTheReviveHint()
        {
            LevelFixture.Services();
            var level = LevelFixture.Start();
            Arianna companion = level.companion;
            // Zero health plus CheckHealth triggers the death directly, without a damage event.
            companion.currentHealth = 0;
            companion.CheckHealth();
            Step(1);
            companion.animator.Play("Dead");
            // 2.2 s after Dead: the butterfly container and the respawn light are shown and
            // AriannaIsDead is set.
            StepSeconds(2.2f);
            Assert.True(level.dead.bufferfliedsDeadContainer.activeSelf);
            Assert.True(level.dead.ariannaRespawnLight.activeSelf);
            Assert.True(level.manager.GetGlobalVariable("AriannaIsDead").BoolValue);

            // After 2 more s the butterflies are gone and the companion is deactivated. Her
            // respawn marker sits one unit behind the checkpoint (Vector3.back is (0, 0, -1)), and
            // the revive hint is on screen.
            StepSeconds(2f);
            Assert.False(level.dead.bufferfliedsDeadContainer.activeSelf);
            Assert.False(companion.gameObject.activeSelf);
            Assert.True(level.dead.ariannaRespawn.respawnParticles.isPlaying);
            Assert.Equal(LevelFixture.DefaultCheckpoint + Vector3.back, level.dead.ariannaRespawn.transform.position);
            Assert.Contains(Localizations.GetText("#TUT_REVIVE_ARIANNA"), ScreenReader.Read());

            // Called directly here; it reactivates the companion and clears AriannaIsDead.
            level.dead.ariannaRespawn.RespawnCompanion();
            Assert.True(companion.gameObject.activeSelf);
            Assert.False(companion.isDead);
            Assert.False(level.manager.GetGlobalVariable("AriannaIsDead").BoolValue);
            LevelFixture.NoExceptions();
        }

        [Fact]
        public void LevelDeath_TheCompanionsDeathRecordsThePendingRespawnItSets()
        {
            LevelFixture.Services();
            var level = LevelFixture.Start();
            // False before the death, so the true value later can only come from the death
            // sequence.
            Assert.False(level.manager.Progression.RespawnArianna);
            // A single hit of value 1 is expected to be enough for the companion to die in this
            // level.
            level.companion.TakeDamage(new Damage { value = 1, attackID = 1 });
            Step(1);
            level.companion.animator.Play("Dead"); // the controller's transition on the Dead parameter
            StepSeconds(2.2f);
            Assert.True(level.manager.Progression.RespawnArianna);
            Assert.True(level.manager.GetGlobalVariable("AriannaIsDead").BoolValue);
        }

        [Fact]
        public void LevelDeath_TheLifelessCompanionsDeathIsPermanentAndShowsTheGameOver()
        {
            LevelFixture.Services();
            var level = LevelFixture.Start();
            // Marking her lifeless before the death makes this death permanent rather than pending
            // a respawn.
            level.companion.SetLifeless();
            level.companion.currentHealth = 0;
            level.companion.CheckHealth();
            Step(1);
            // A permanent death counts in ARIANNA_DEAD, leaves RespawnArianna false, makes the
            // player immune and shows "Game over" in the same frame.
            Assert.Equal(1, level.manager.GetGlobalVariable("ARIANNA_DEAD").IntValue);
            Assert.False(level.manager.Progression.RespawnArianna);
            Assert.True(level.player.immunity);
            Assert.Contains("Game over", ScreenReader.Read());

            // After 1.2 s the game-over controls are shown, the game is paused, and the controls'
            // second child (index 1) holds the event system's selection.
            StepSeconds(1.2f);
            Assert.True(level.gameOver.controls.activeSelf);
            Assert.Same(level.gameOver.controls.transform.GetChild(1).gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            Assert.True(GameService.isPaused);
            LevelFixture.NoExceptions();
        }
    
        /// <summary>
        /// One row restarts with a lifeless companion and the other with a jailed one.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LevelDeath_ARestartRevivesALifelessCompanionAtTheCheckpointAndLeavesAJailedOneWithTheFindHint(bool lifeless)
        {
            LevelFixture.Services();
            var level = LevelFixture.Start();
            if (lifeless) level.companion.SetLifeless();
            else level.companion.SetInJail(level.jail);
            // One second lets the state change settle before the companion is moved.
            StepSeconds(1f);
            // Moved away from the checkpoint so the lifeless case proves that the restart placed
            // her again.
            level.companion.transform.position = new Vector3(-5f, 0f, -5f);

            level.manager.RestartLevel();
            StepSeconds(2f);
            // The jail state survives the restart, and being lifeless does not put her in jail.
            Assert.Equal(!lifeless, level.companion.InJail);
            if (lifeless)
            {
                // A lifeless companion returns one unit behind the checkpoint and stays lifeless.
                Assert.Equal(LevelFixture.DefaultCheckpoint + Vector3.back, level.companion.transform.position);
                Assert.True(level.companion.IsState(AriannaState.Lifeless));
            }
            else
            {
                // A jailed companion stays where she is, and the hint to find her is shown.
                Assert.Contains(Localizations.GetText("#TUT_LUCE_FIND"), ScreenReader.Read());
            }
            LevelFixture.NoExceptions();
        }
    }
}
