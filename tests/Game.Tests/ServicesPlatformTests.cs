/*
 * Tests for the platform services booted without Steam. Trophies and stats go through their null
 * providers, and TrophyManager keeps a cache that Unlocked reads. The achievement tests build a
 * new-game level with NewGame, change level, progression and save values, and let
 * GameAchievements.CheckUnlockedAchievements grant the trophies those values earn. The final test
 * drives BossBattleFinal through its scene calls and frames up to KILL_FINAL_BOSS. The GameStats
 * test compares against values read first, so its assertions hold whatever the counters started
 * at.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ServicesPlatformTests : ServicesBase
    {
        [Fact]
        public void WithoutSteamTheTrophyCacheKeepsUnlocksUntilASyncAndStatsSyncOffline()
        {
            Boot();
            TrophyManager trophies = GameService.trophyManager;
            StatsManager stats = GameService.statsManager;
            // Boot without Steam leaves both managers on their null providers.
            Assert.IsType<NullTrophyProvider>(trophies.trophyProvider);
            Assert.IsType<NullStatProviderImpl>(stats.statProvider);

            // The static entry point goes through GameService.trophyManager, and the cache answers
            // by enum and by name string alike.
            GameAchievements.UnlockTrophy(TrophyIDS.ONE_TIME_SAVE);
            Assert.Equal(new[] { TrophyIDS.ONE_TIME_SAVE }, Unlocked());
            Assert.True(trophies.IsTrophyUnlocked("ONE_TIME_SAVE"));

            trophies.ResetAchievements(); // clears the provider only
            Assert.True(trophies.IsTrophyUnlocked(TrophyIDS.ONE_TIME_SAVE));
            trophies.OnTrophiesReceived(); // the cache is read back from the provider, which holds none
            Assert.Empty(Unlocked());
            // Reading back from the provider succeeds, so the trophies count as valid even though
            // they are now empty.
            Assert.True(trophies.AreTrophiesValid);

            // Stat ids 0 and 1 take an int and a float. The sync that follows only has to leave
            // statsValid true.
            stats.UpdateStat(0, 3);
            stats.UpdateStat(1, 2.5f);
            stats.OnStatsReceived();
            Assert.True(stats.statsValid);
        }

        [Fact]
        public void AStatusCallbackUpdatesTheCacheAndIsPassedOn()
        {
            Boot();
            var heard = new List<(string, bool)>();
            GameService.trophyManager.achivementChanged.AddListener((name, status) => heard.Add((name, status)));

            // Each status callback sets or clears the cached unlock and is passed on to
            // achivementChanged once, in call order.
            GameService.trophyManager.OnTrophyStatusChanged("KILL_THE_KING", true);
            Assert.Equal(new[] { TrophyIDS.KILL_THE_KING }, Unlocked());
            GameService.trophyManager.OnTrophyStatusChanged("KILL_THE_KING", false);
            Assert.Empty(Unlocked());
            Assert.Equal(new[] { ("KILL_THE_KING", true), ("KILL_THE_KING", false) }, heard);
        }

        [Fact]
        public void ASyncThatFailsIsLoggedAndLeavesTheDataInvalid()
        {
            Boot();
            // With both providers null, the receive callbacks are expected to log and leave the
            // data invalid. A throw would fail this test.
            GameService.statsManager.statProvider = null;
            GameService.trophyManager.trophyProvider = null;

            GameService.statsManager.OnStatsReceived();
            GameService.trophyManager.OnTrophiesReceived();

            Assert.False(GameService.statsManager.statsValid);
            Assert.False(GameService.trophyManager.AreTrophiesValid);
            Assert.Contains(Engine.LogLines, l => l.Contains("Steam exception while initializing stats"));
            Assert.Contains(Engine.LogLines, l => l.Contains("Steam exception while initializing achievements"));
        }

        [Fact]
        public void WithoutATrophyManagerAnUnlockIsIgnored()
        {
            // No Boot here, so no trophy manager exists. The test passes as long as the unlock
            // does not throw.
            Assert.True(GameService.trophyManager == null);
            GameAchievements.UnlockTrophy(TrophyIDS.ONE_TIME_DEAD);
        }

        [Fact]
        public void GameStatsCountPerKeyAndRefuseAnUnknownKey()
        {
            // Baselines, so the increments below are checked as deltas.
            int deaths = GameStats.Get(GameStats.DEADS);
            float hand = GameStats.GetFloat(GameStats.SECONDS_HAND_BY_HAND);

            GameStats.Inc(GameStats.StatType.Death, 1);
            GameStats.Inc(GameStats.StatType.Handbyhand, 0.5f);
            Assert.Equal(deaths + 1, GameStats.Get(GameStats.DEADS));
            Assert.Equal(hand + 0.5f, GameStats.GetFloat(GameStats.SECONDS_HAND_BY_HAND));

            // 99 is not a valid stat key. SECONDS_HAND_BY_HAND holds a float, and the int Get has
            // no entry for it, so both calls throw KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => GameStats.Inc(99, 1));
            Assert.Throws<KeyNotFoundException>(() => GameStats.Get(GameStats.SECONDS_HAND_BY_HAND));
        }
    }

    public class ServicesAchievementTests : ServicesBase
    {
        /// <summary>
        /// Level flags that NewGame declares as false.
        /// </summary>
        static readonly string[] Flags = { "Echo1", "Echo2", "Echo3", "Echo4", "BookRead_1", "BookRead_2", "BookRead_3", "BookRead_4", "BookRead_5", "BookRead_6", "BookRead_7", "FINAL_BOSS" };
        /// <summary>
        /// Level counters that NewGame declares as 0.
        /// </summary>
        static readonly string[] Counts = { "Fragment", "DialoghiStrega", "DialoghiImpiccato", "DialoghiSacerdotessa", "DialoghiPorta", "DialoghiRe", "DialoghiHunter", "DialoghiBlackSmith", "COSTA_MINIBOSS_CIMITERO", "DUNGEON1_MINIBOSS", "DUNGEON2_MINIBOSS", "DUNGEON3_MINIBOSS", "CRIPTARE_KING", "MONTAGNE_GIGANTE", "FORESTA_GIGANTE", "CITTA_GIGANTE" };
        /// <summary>
        /// Progression variables that NewGame sets to 0, unlike the flags and counters, which go to
        /// the level.
        /// </summary>
        static readonly string[] Steles = { "STELE_CRITICAL", "STELE_STUN", "STELE_DOWN", "STELE_BLEEDING", "STELE_VORPAL" };

        // The boot services and a level whose variables (level and global) are declared at a new game's values.
        static LevelManager NewGame()
        {
            Boot();
            var variables = new VariantDict();
            foreach (string key in Flags) variables.Set(key, false);
            foreach (string key in Counts) variables.Set(key, 0);
            // The level is built over the flags and counters. The steles are then set on its
            // progression variables instead.
            LevelManager level = SaveFixture.Level(variables);
            foreach (string key in Steles) level.Progression.variables.Set(key, 0);
            return level;
        }

        [Fact]
        public void ThePollGrantsTheTrophiesThatTheVariablesEarn()
        {
            LevelManager level = NewGame();
            // A poll on new-game values must grant nothing.
            GameAchievements.CheckUnlockedAchievements();
            Assert.Empty(Unlocked());

            // The values set below, across progression, level variables and the save's gameData,
            // earn the seven trophies in the expected list. That list is in enum order because
            // Unlocked walks the enum.
            level.Progression.variables.Set("CYCLE_COUNT", 1);
            foreach (string key in Steles) level.Progression.variables.Set(key, 1);
            for (int i = 1; i <= 4; i++) level.GetLevelVariable("Echo" + i).BoolValue = true;
            level.GetLevelVariable("Fragment").IntValue = 100;
            level.Progression.DiamondKey = level.Progression.PolygonKey = level.Progression.SquareKey = true;
            foreach (string wall in new[] { "SEGRETECITTA_MURO", "PALUDE_MURO", "DESERTOMURO" })
            {
                // These three wall entries are written to the save context's gameData, not to
                // level variables.
                GameService.saveManager.context.gameData.SetBool("PASSAGGIO_SEGRETO_" + wall, false);
            }
            level.GetLevelVariable("COSTA_MINIBOSS_CIMITERO").IntValue = SaveMiniBoss.BOSS_KILLED;
            GameAchievements.CheckUnlockedAchievements();

            Assert.Equal(new[]
            {
                TrophyIDS.ONE_TIME_DEAD, TrophyIDS.PROG_ALL_POWERS, TrophyIDS.PROG_ALL_ECHOES, TrophyIDS.PROG_ALL_FRAGS,
                TrophyIDS.PROG_ALL_SECRETS_AREA, TrophyIDS.PROG_ALL_KEYS, TrophyIDS.KILL_BOSS_CEMETERY
            }, Unlocked());
        }

        /// <summary>
        /// Each pair sits on either side of a threshold. 99 fragments earn nothing and 100 earn
        /// PROG_ALL_FRAGS. CRIPTARE_KING earns KILL_THE_KING at BOSS_KILLED and nothing at
        /// BOSS_ACTIVE.
        /// </summary>
        [Theory]
        [InlineData("Fragment", 99, null)]
        [InlineData("Fragment", 100, TrophyIDS.PROG_ALL_FRAGS)]
        [InlineData("CRIPTARE_KING", SaveMiniBoss.BOSS_ACTIVE, null)]
        [InlineData("CRIPTARE_KING", SaveMiniBoss.BOSS_KILLED, TrophyIDS.KILL_THE_KING)]
        public void ACountEarnsItsTrophyAtItsThresholdOnly(string key, int value, TrophyIDS? earned)
        {
            LevelManager level = NewGame();
            level.GetLevelVariable(key).IntValue = value;
            GameAchievements.CheckUnlockedAchievements();
            // A null earned value means no trophy at all is expected.
            Assert.Equal(earned.HasValue ? new[] { earned.Value } : new TrophyIDS[0], Unlocked());
        }
        [Fact]
        public void KillingTheFinalBossGrantsItsTrophy()
        {
            Boot();
            // The player spawns at the origin, and the boss is placed 30 units away with a 3-unit
            // trigger sphere, so the player starts outside its reach.
            Teseo player = PlayerFixture.Spawn(Vector3.zero);
            // Both boss-fight variables start false, as the level would declare them.
            GameController.instance.GetLevelVariables().Set("FINAL_BOSS", false);
            GameController.instance.GetLevelVariables().Set("Bell", false);
            BossBattleFinal boss = null;
            Engine.Build(() =>
            {
                var go = new GameObject("FinalBoss");
                go.transform.position = new Vector3(0f, 0f, 30f);
                go.AddComponent<Animator>();
                go.AddComponent<AudioSource>();
                var reach = go.AddComponent<SphereCollider>();
                reach.isTrigger = true;
                reach.radius = 3f;
                boss = go.AddComponent<BossBattleFinal>();
                boss.bossBattleVar = "FINAL_BOSS";
                boss.Phase = 3;
                boss.bossAmbience = Make<AudioSource>("BossMusic");
                boss.bossAmbience.gameObject.AddComponent<FadeInOutAudioSource>();
                boss.glyphManager = Make<GlyphFinalBattle>();
                boss.endBattle = Make<Interactor>("EndBattle");
                boss.earthQuake = Make<Interactor>("EarthQuake");
            });
            // One frame lets the built components start before the fight is begun.
            Step();

            boss.StartBossFight(); // scene-wired, as the hits below
            // The three hits set FINAL_BOSS but grant nothing while the player stands outside the
            // trigger.
            for (int i = 0; i < 3; i++) boss.TakeDamage();
            Assert.True(GameController.instance.GetLevelVariable("FINAL_BOSS").BoolValue);
            Assert.Empty(Unlocked());

            player.transform.position = boss.transform.position; // the last hit counts once the player is in its reach
            // Two frames after the player is moved into the trigger, the trophy is expected and
            // FINAL_BOSS is expected back at false.
            Step(2);
            Assert.Equal(new[] { TrophyIDS.KILL_FINAL_BOSS }, Unlocked());
            Assert.False(GameController.instance.GetLevelVariable("FINAL_BOSS").BoolValue);
        }
    }
}
