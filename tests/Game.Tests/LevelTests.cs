/*
 * Covers the level manager's start, its checkpoints, its save and reload, restoring the
 * companion's state, nested cinematics, and the saves made on quit, pause, focus loss and the
 * return to the menu. Save round trips follow one pattern. A test plays, calls SaveGame or
 * activates a checkpoint, then calls SaveFixture.Restart(0) to reload slot 0 in a fresh engine and
 * LevelFixture.BootObjects to recreate the boot objects. It then starts the level again and
 * asserts what the load restored. StartWithHall adds the second checkpoint that the tests activate
 * or save.
 */
using Game.Tests.Fixtures;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level's start, its checkpoints, its save and load, cinematics and the saves on quit, pause and focus.</summary>
    public class LevelTests : TestBase
    {
        static readonly Vector3 Hall = new Vector3(30f, 0f, 0f);

        /// <summary>
        /// Set by StartWithHall each time a level is built.
        /// </summary>
        RespawnPoint hall;

        // The level with a second checkpoint "Hall" at (30, 0, 0).
        LevelFixture.Level StartWithHall(System.Action<LevelFixture.Level> extra = null)
        {
            return LevelFixture.Start(l =>
            {
                hall = LevelFixture.Checkpoint("Hall", Hall);
                // Runs inside the same build callback after the checkpoint, so a test's extra
                // objects also exist before the level starts.
                extra?.Invoke(l);
            });
        }

        [Fact]
        public void Level_ANewGameStartsAtTheDefaultCheckpointAndFadesIn()
        {
            LevelFixture.Services();
            // Built and then enabled by hand, so the start is watched from its first frames.
            var level = LevelFixture.Build();
            level.manager.enabled = true;
            Step(2);
            // Two frames in, input is still off and the fade is fully opaque.
            Assert.False(level.player.GetComponent<vThirdPersonInput>().enabled);
            Assert.Equal(1f, level.fade.image.color.a);

            // After 2 s the companion follows one unit behind the player, and the camera sits at
            // the checkpoint plus (0, 1.4, -2.5).
            StepSeconds(2f);
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.player.transform.position);
            Assert.Equal(LevelFixture.DefaultCheckpoint + Vector3.back, level.companion.transform.position);
            Assert.True(level.companion.IsState(AriannaState.Follow));
            Assert.False(level.fade.image.enabled);
            Assert.True(level.player.GetComponent<vThirdPersonInput>().enabled);
            Assert.Equal(LevelFixture.DefaultCheckpoint + new Vector3(0f, 1.4f, -2.5f), level.camera.transform.position);
            LevelFixture.NoExceptions();
        }

        [Fact]
        public void Level_ACheckpointSavesTheGameResetsThePlayerAndRespawnsTheEnemiesAndTheSlotStartsThere()
        {
            LevelFixture.Services();
            Enemy enemy = null;
            var level = StartWithHall(l => enemy = EnemyFixture.Build(new Vector3(60f, 0f, 60f)));
            // Wounded player and dead enemy, both of which the checkpoint must reset.
            level.player.currentHealth = 5;
            enemy.currentHealth = 0;
            Step(5);
            Assert.True(enemy.isDead);

            // Set before activation; activating the checkpoint enables the radar on the manager.
            hall.enableAriannaRadar = true;
            hall.ActivateRespawnPoint();
            Step(2);
            Assert.Equal(level.player.maxHealth, level.player.currentHealth);
            Assert.False(enemy.isDead);
            Assert.True(level.manager.IsAriannaRadarEnabled);
            Assert.True(GameService.trophyManager.IsTrophyUnlocked(TrophyIDS.ONE_TIME_SAVE));

            // The reload starts at Hall, with the companion at Hall plus Vector3.back, which is
            // (30, 0, -1).
            SaveFixture.Restart(0);
            LevelFixture.BootObjects();
            level = StartWithHall();
            Assert.Equal(Hall, level.player.transform.position);
            Assert.Equal(Hall + Vector3.back, level.companion.transform.position);
        }

        /// <summary>
        /// One row saves without respawning enemies and the other respawns them without saving.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void Level_ACheckpointSavesAndRespawnsOnlyAsItsFlagsSay(bool save, bool respawnEnemies)
        {
            LevelFixture.Services();
            Enemy enemy = null;
            StartWithHall(l => enemy = EnemyFixture.Build(new Vector3(60f, 0f, 60f)));
            enemy.currentHealth = 0;
            Step(5);
            hall.saveGameOnActivate = save;
            hall.respawnEnemiesOnActivate = respawnEnemies;
            hall.ActivateRespawnPoint();
            Step(2);
            Assert.Equal(!respawnEnemies, enemy.isDead);

            // A Checkpoint key in the reloaded slot shows that a save happened.
            Assert.Equal(save, SaveFixture.Restart(0).context.gameData.HasKey("Checkpoint"));
        }

        [Fact]
        public void Level_AnUnknownSavedCheckpointFallsBackToDefaultAndSavesOffKeepTheSceneVariables()
        {
            LevelFixture.Services();
            // Hall becomes the saved checkpoint; the reload below builds no Hall.
            StartWithHall().manager.SetCheckpoint(hall);
            GameController.instance.GetLevelVariable("Fragment").IntValue = 7;
            GameController.instance.SaveGame();

            SaveFixture.Restart(0);
            LevelFixture.BootObjects();
            Assert.Equal(LevelFixture.DefaultCheckpoint, LevelFixture.Start().player.transform.position);
            // The missing checkpoint is logged by its id, Animator.StringToHash of its name, and
            // the level falls back to the default.
            Assert.Contains(Engine.LogLines, l => l.Contains("RespawnPoint with id: " + Animator.StringToHash("Hall") + " not found."));

            // With saves disabled on the reloaded slot, the saved Fragment value of 7 is not
            // applied and reads 0, while the player is expected at Hall.
            SaveFixture.Restart(0).disableSaves = true;
            LevelFixture.BootObjects();
            var level = StartWithHall();
            Assert.Equal(0, level.manager.GetLevelVariable("Fragment").IntValue);
            Assert.Equal(Hall, level.player.transform.position);
        }

        /// <summary>
        /// The three saved companion states the theory below starts from.
        /// </summary>
        public enum Companion { Jailed, Lifeless, Dead }

        [Theory]
        [InlineData(Companion.Jailed)]
        [InlineData(Companion.Lifeless)]
        [InlineData(Companion.Dead)]
        public void Level_TheCompanionStartsInHerSavedState(Companion state)
        {
            LevelFixture.Services();
            var level = LevelFixture.Start();
            var progression = level.manager.Progression;
            // Jailed and Lifeless map to their constants. Dead stores 0 and relies on
            // RespawnArianna being true.
            progression.AriannaState = state == Companion.Jailed ? GameConstants.ARIANNA_JAILED : state == Companion.Lifeless ? GameConstants.ARIANNA_LIFELESS : 0;
            progression.RespawnArianna = state == Companion.Dead;
            progression.AriannaPosition = new Vector3(4f, 0f, 4f);
            level.manager.SaveGame();

            SaveFixture.Restart(0);
            LevelFixture.BootObjects();
            level = LevelFixture.Start();
            Arianna companion = level.companion;
            Assert.Equal(state == Companion.Jailed, companion.InJail);
            Assert.Equal(state == Companion.Lifeless, companion.IsState(AriannaState.Lifeless));
            Assert.Equal(state == Companion.Dead, companion.isDead);
            // A dead companion starts deactivated, with her respawn marker at the saved position
            // and its particles playing.
            Assert.Equal(state != Companion.Dead, companion.gameObject.activeSelf);
            if (state == Companion.Dead)
            {
                Assert.Equal(new Vector3(4f, 0f, 4f), level.dead.ariannaRespawn.transform.position);
                Assert.True(level.dead.ariannaRespawn.respawnParticles.isPlaying);
                Assert.True(level.manager.GetGlobalVariable("AriannaIsDead").BoolValue);
            }
        }

        [Fact]
        public void Level_SaveGameWritesProgressionVariablesCheckpointInventoryWeaponsObjectsAndPickablesForTheNextStart()
        {
            LevelFixture.Services();
            SaveWeapon sword = null, axe = null;
            SaveGameObjectActive gate = null;
            PickableObject fragment = null;
            // Shared by both starts so the reloaded level has the same objects under the same save
            // keys.
            System.Action<LevelFixture.Level> objects = l =>
            {
                sword = Saved(PlayerFixture.Weapon("Sword", vMeleeWeapon.WeaponClass.Sword, new Vector3(1f, 0f, 1f)), "Sword1");
                axe = Saved(PlayerFixture.Weapon("Axe", vMeleeWeapon.WeaponClass.Sword, new Vector3(-1f, 0f, 1f)), "Axe1");
                gate = new GameObject("Gate").AddComponent<SaveGameObjectActive>();
                gate.key = "Gate1";
                fragment = new GameObject("Fragment").AddComponent<PickableObject>();
                fragment.gameObject.AddComponent<Interactor>();
                fragment.key = "Fragment3";
                fragment.stat = PickableObject.Stat.Fragment;
            };
            var level = StartWithHall(objects);
            PlayerFixture.Equip(level.player, sword.melee);
            axe.transform.position = new Vector3(3f, 0f, 3f);
            gate.gameObject.SetActive(false);
            // Starting and ending the interaction picks the fragment up, which the reload shows as
            // an inactive fragment and a Fragment count of 1.
            fragment.StartInteraction(level.player);
            fragment.EndInteraction();
            level.manager.GetGlobalVariable("STELE_STUN").IntValue = 2;
            level.manager.SetCheckpoint(hall);
            // Everything above is changed before this single save: equipped weapon, dropped axe,
            // closed gate, picked fragment, a global variable and the checkpoint.
            level.manager.SaveGame();

            SaveFixture.Restart(0);
            LevelFixture.BootObjects();
            level = StartWithHall(objects);
            Assert.Equal(Hall, level.player.transform.position);
            Assert.Same(sword.melee, level.player.meleeManager.RightHandWeapon);
            Assert.Equal(new Vector3(3f, 0f, 3f), axe.transform.position);
            Assert.False(gate.gameObject.activeSelf);
            Assert.False(fragment.gameObject.activeSelf);
            Assert.Equal(1, level.manager.GetLevelVariable("Fragment").IntValue);
            Assert.Equal(2, level.manager.GetGlobalVariable("STELE_STUN").IntValue);
            LevelFixture.NoExceptions();
        }

        /// <summary>
        /// Links the saver and the weapon both ways, setting each one's reference to the other.
        /// </summary>
        static SaveWeapon Saved(vCollectableMelee melee, string key)
        {
            var save = melee.gameObject.AddComponent<SaveWeapon>();
            save.key = key;
            save.melee = melee;
            melee.saveObject = save;
            return save;
        }

        [Fact]
        public void Level_TheLoadClearsTheVariablesASaveMustNotCarry()
        {
            LevelFixture.Services();
            var level = LevelFixture.Start();
            VariantDict variables = level.manager.GetLevelVariables();
            // Of the four bits saved (1, 64, 2048, 8192) only 1 is expected after the reload.
            variables.Set("ActionFlags", 64 | 2048 | 8192 | 1);
            variables.Set("BossBattle", true);
            // Bell saved as false reads true after the reload, BossBattle reads false, and
            // ACT_FindCompanion is cleared.
            variables.Set("Bell", false);
            level.manager.GetGlobalVariables().Set("ACT_FindCompanion", true);
            level.manager.SaveGame();

            SaveFixture.Restart(0);
            LevelFixture.BootObjects();
            level = LevelFixture.Start();
            Assert.Equal(1, level.manager.GetLevelVariable("ActionFlags").IntValue);
            Assert.False(level.manager.GetLevelVariable("BossBattle").BoolValue);
            Assert.True(level.manager.GetLevelVariable("Bell").BoolValue);
            Assert.False(level.manager.GetGlobalVariable("ACT_FindCompanion").BoolValue);
        }

        [Fact]
        public void Level_NestedCinematicsFreezePlayerCompanionAndEnemiesUntilTheLastOneEnds()
        {
            LevelFixture.Services();
            Enemy enemy = null;
            var level = LevelFixture.Start(l => enemy = EnemyFixture.Build(new Vector3(60f, 0f, 60f)));
            InteractObject first = Make<Interactor>("First"), second = Make<Interactor>("Second");
            // Frozen only while all three are in a cinematic.
            bool Frozen() => level.player.cinematic && level.companion.cinematic && enemy.cinematic;

            // The first cinematic passes true for both flags and the second false.
            level.manager.StartCinematic(true, true, first);
            level.manager.StartCinematic(false, false, second);
            Assert.True(Frozen());
            // The player is immune during the cinematics.
            Assert.True(level.player.immunity);

            level.manager.EndCinematic(first);
            // Ending the first one twice must not count as ending the second; all stay frozen.
            level.manager.EndCinematic(first);
            Assert.True(Frozen());

            // Only when the last open cinematic ends do all unfreeze and the companion return to
            // following.
            level.manager.EndCinematic(second);
            Assert.False(level.player.cinematic || level.companion.cinematic || enemy.cinematic);
            Assert.True(level.companion.IsState(AriannaState.Follow));
        }

        // Whether the level's save reached the slot file (a level save writes its checkpoint); restarts the engine.
        static bool SlotSaved() => SaveFixture.Restart(0).context.gameData.HasKey("Checkpoint");

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Level_QuittingSavesAndEndsOnlyWhenTheAppMayQuit(bool canQuit)
        {
            LevelFixture.Services();
            LevelFixture.Start();
            // Static flags; the finally block restores them so later tests can quit and save.
            GameService.canQuitApp = canQuit;
            try
            {
                Application.Quit();
                Step(1);
                // When quitting is not allowed, the engine keeps running and saves stay enabled.
                Assert.Equal(!canQuit, Engine.Running);
                Assert.Equal(canQuit, GameService.saveDisabled);
            }
            finally
            {
                GameService.canQuitApp = true;
                GameService.quitting = false;
            }
            // Checked after the finally block, because SlotSaved restarts the engine.
            Assert.Equal(canQuit, SlotSaved());
        }

        /// <summary>
        /// Each row saves only when the level's flag is set, whether the trigger is a pause or a
        /// loss of focus.
        /// </summary>
        [Theory]
        [InlineData(true, false, true)]
        [InlineData(true, true, true)]
        [InlineData(false, false, false)]
        [InlineData(false, true, false)]
        public void Level_LosingFocusOrPausingSavesWhenTheLevelSaysSo(bool saveOnLoseFocus, bool pause, bool saved)
        {
            LevelFixture.Services();
            // Sets the level manager's non-public flag by name before the level starts.
            LevelFixture.Start(l => PlayerFixture.Set(l.manager, "SaveOnApplicationLoseFocus", saveOnLoseFocus));
            if (pause) Engine.SendApplicationPause(true);
            else Engine.SendApplicationFocus(false);
            Assert.Equal(saved, SlotSaved());
        }

        [Fact]
        public void Level_BackToMainMenuSavesMarksACleanCloseAndLoadsTheMenuBehindTheLoadingPage()
        {
            LevelFixture.Services();
            LevelFixture.LoadingPage();
            // Build index 1 is the menu scene for this test.
            Engine.RegisterScene(1, "MainMenu", () => new GameObject("MainMenu"));
            var level = LevelFixture.Start();
            // Starting the level sets FOL_Started to 1; going back to the menu sets it to 0.
            Assert.Equal(1, PlayerPrefs.GetInt("FOL_Started"));

            level.manager.BackToMainMenu();
            // The manager deactivates itself at once and loading begins.
            Assert.False(level.manager.gameObject.activeSelf);
            Assert.True(GameService.loading);
            StepSeconds(1.5f);
            // After 1.5 s the menu is active, the loader is gone and the loading flag is cleared.
            Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.Null(Object.FindObjectOfType<LevelLoader>());
            Assert.False(GameService.loading);
            Assert.Equal(0, PlayerPrefs.GetInt("FOL_Started"));
            Assert.True(SlotSaved());
        }
    }
}
