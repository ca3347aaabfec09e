/*
 * Tests loads that run through a LevelLoader and the loading page. Engine.RegisterScene ties a
 * build index and name to a builder callback that creates the scene's objects when the scene
 * loads, and LevelFixture.LoadingPage is called in each test that loads a scene. Loads are started
 * from StartPage.StartGame, EndLevel.LoadFinalLevel or EndGameLevelManager.EndGame and then
 * followed with StepSeconds. The checks cover the loading flags, which ending is chosen, the
 * trophies, and what the save slot holds afterwards.
 */
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Loading levels behind the loading page, the intro, and the endings.</summary>
    public class LevelLoadingTests : TestBase
    {
        /// <summary>
        /// The build index of the active scene; every scene switch in these tests is checked
        /// through it.
        /// </summary>
        static int ActiveScene => SceneManager.GetActiveScene().buildIndex;

        [Fact]
        public void LevelLoading_ALevelLoadsBehindTheLoadingPageWhichStartsItAndGoesWhenItHasFadedIn()
        {
            LevelFixture.Services();
            LevelFixture.LoadingPage();
            LevelFixture.Level level = null;
            // The level's builder enables its manager, so the level starts once its scene loads.
            // The level is captured for the position checks.
            Engine.RegisterScene(GameConstants.LVL_GAME, "Level", () => level = LevelFixture.Build(l => l.manager.enabled = true));

            var start = Make<StartPage>();
            start.gameScene = GameConstants.LVL_GAME;
            start.startButton = new GameObject("Start");
            // Called twice: the single LevelLoader asserted below means the second call must not
            // start another load.
            start.StartGame();
            start.StartGame();
            LevelLoader loader = Assert.Single(Object.FindObjectsOfType<LevelLoader>());
            Assert.Equal(GameConstants.LVL_GAME, loader.levelToLoad);
            // While loading, the loading flag is set and the controller manager is disabled.
            Assert.True(GameService.loading);
            Assert.False(GameService.controllerManager.enabled);
            Step(1);
            Assert.Contains("Loading", ScreenReader.Read());
            // The loader's own AudioListener is enabled while it is up.
            Assert.True(loader.GetComponent<AudioListener>().enabled);

            // After 0.5 s the level scene is active and the progress bar is full. The loader is
            // still present and the player has not yet been placed on the checkpoint.
            StepSeconds(0.5f);
            Assert.Equal(GameConstants.LVL_GAME, ActiveScene);
            Assert.Equal(1f, loader.loadingProgress.value);
            Assert.NotNull(loader);
            Assert.NotEqual(LevelFixture.DefaultCheckpoint, level.player.transform.position);

            // After 1 s more the player is on the checkpoint, the loader is gone, and input and
            // the loading flag are back.
            StepSeconds(1f);
            Assert.Equal(LevelFixture.DefaultCheckpoint, level.player.transform.position);
            // Compared with == because Unity's overloaded equality reports a destroyed object as
            // null, which Assert.Null would not see.
            Assert.True(loader == null);
            Assert.False(GameService.loading);
            Assert.True(GameService.controllerManager.enabled);
            LevelFixture.NoExceptions();
        }

        /// <summary>
        /// The rows cover three cases. One companion death gives the dead ending and COMPLETE_BAD.
        /// No deaths with every echo gives the all-echoes ending and COMPLETE_FULL. No deaths
        /// without echoes in mode 2 gives the normal ending and COMPLETE_NORMAL, plus
        /// COMPLETE_NIGHTMARE.
        /// </summary>
        [Theory]
        [InlineData(1, false, 1, GameConstants.LVL_FINAL_DEAD, TrophyIDS.COMPLETE_BAD)]
        [InlineData(0, true, 1, GameConstants.LVL_FINAL_ALLECHOES, TrophyIDS.COMPLETE_FULL)]
        [InlineData(0, false, 2, GameConstants.LVL_FINAL, TrophyIDS.COMPLETE_NORMAL)]
        public void LevelLoading_TheEndOfTheLevelSavesAndPicksTheEndingAndItsTrophy(int companionDeaths, bool allEchoes, int mode, int ending, TrophyIDS trophy)
        {
            LevelFixture.Services();
            LevelFixture.LoadingPage();
            // Only the expected ending is registered, so reaching its index proves which one was
            // chosen.
            Engine.RegisterScene(ending, "Ending", () => new GameObject("Ending"));
            var level = LevelFixture.Start();
            level.manager.GetGlobalVariable("ARIANNA_DEAD").IntValue = companionDeaths;
            // Sets every echo variable to the row's value.
            foreach (string echo in GameConstants.ECHOES)
                level.manager.GetLevelVariable(echo).BoolValue = allEchoes;
            // GameMode is global state, so the finally block puts it back to 0 for the tests that
            // follow.
            GameService.GameMode = mode;
            try
            {
                var end = Make<EndLevel>();
                end.LoadFinalLevel();
                // Player input is cut on the call itself.
                Assert.False(level.player.GetComponent<vThirdPersonInput>().enabled);
                StepSeconds(1f);
                // After 1 s the fade is fully white.
                Assert.Equal(Color.white, level.fade.image.color);
                StepSeconds(2f);
                // By 3 s in total the ending scene is active.
                Assert.Equal(ending, ActiveScene);
                Assert.True(GameService.trophyManager.IsTrophyUnlocked(trophy));
                Assert.Equal(mode == 2, GameService.trophyManager.IsTrophyUnlocked(TrophyIDS.COMPLETE_NIGHTMARE));
            }
            finally
            {
                GameService.GameMode = 0;
            }
            // Restart(0) reloads slot 0 in a fresh engine; a Checkpoint key there shows that the
            // level saved before it left.
            Assert.True(SaveFixture.Restart(0).context.gameData.HasKey("Checkpoint"));
        }

        // The ending scene: its EndGameLevelManager (fading out from black) with the credits (a 2000-high list
        // in a 500-high view, 4 s) and the exit button, and the character the player walks in it.
        static EndGameLevelManager Ending()
        {
            var manager = new GameObject("EndGameLevelManager").AddComponent<EndGameLevelManager>();
            // Sets non-public fields by name: progression data, level variables and a mixer.
            PlayerFixture.Set(manager, "progressionData", ScriptableObject.CreateInstance<ProgressionData>());
            PlayerFixture.Set(manager, "levelVariables", new VariantDict());
            PlayerFixture.Set(manager, "audioMixer", new AudioMixer());
            manager.completionTrophy = TrophyIDS.COMPLETE_NORMAL;
            // Fading in takes 1 s and the exit button 1 s. The test's timings below are built on
            // these values and on the 4 s scroll.
            manager.fadeInTime = 1f;
            manager.exitButtonTime = 1f;
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            manager.fadeComponent = canvas.AddComponent<CanvasFade>();
            manager.fadeComponent.image = new GameObject("Fade").AddComponent<Image>();
            manager.fadeComponent.image.transform.SetParent(canvas.transform, false);
            manager.credits = new GameObject("Credits").AddComponent<CanvasGroup>();
            manager.credits.transform.SetParent(canvas.transform, false);
            var scroll = manager.credits.gameObject.AddComponent<ScrollRect>();
            scroll.viewport = new GameObject("Viewport").AddComponent<RectTransform>();
            scroll.viewport.SetParent(manager.credits.transform, false);
            // A 500-high viewport over 2000-high content leaves 1500 units for the scroller to
            // cover.
            scroll.viewport.sizeDelta = new Vector2(800f, 500f);
            scroll.content = new GameObject("Content").AddComponent<RectTransform>();
            scroll.content.SetParent(scroll.viewport, false);
            scroll.content.sizeDelta = new Vector2(800f, 2000f);
            new GameObject("Thanks").AddComponent<Text>().text = "Thanks for playing";
            // The text is found by its name and parented into the scrolled content, where
            // ScreenReader reads it once the credits are visible.
            GameObject.Find("Thanks").transform.SetParent(scroll.content, false);
            manager.scroller = manager.credits.gameObject.AddComponent<UIScrollRectScroller>();
            manager.scroller.rect = scroll;
            manager.scroller.scrollingTime = 4f;
            manager.exitButton = new GameObject("Exit").AddComponent<CanvasGroup>();
            manager.exitButton.transform.SetParent(canvas.transform, false);

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<v3rdPersonCamera>();
            // The walker's vThirdPersonInput is the input the test later finds. It is expected
            // enabled on arrival and disabled by EndGame.
            var walker = new GameObject("Walker") { tag = "Player" };
            walker.AddComponent<CapsuleCollider>();
            walker.AddComponent<Rigidbody>();
            walker.AddComponent<Animator>();
            walker.AddComponent<vThirdPersonInput>();
            walker.AddComponent<CharacterInteraction>();
            walker.AddComponent<AriannaCharacterController>();
            return manager;
        }

        [Fact]
        public void LevelLoading_TheEndingLoadsTheSaveAndEndGameSavesTheCompletedGameRollsTheCreditsAndReturnsToTheMenu()
        {
            LevelFixture.Services();
            LevelFixture.LoadingPage();
            EndGameLevelManager ending = null;
            Engine.RegisterScene(GameConstants.LVL_FINAL, "Ending", () => ending = Ending());
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", () => new GameObject("MainMenu"));
            LevelFixture.Start();
            // 60 s of play before the ending loads; with the 4 s that follow, the ending's
            // PlayTime should land between 60 and 65.
            StepSeconds(60f);
            Make<EndLevel>().LoadFinalLevel();
            StepSeconds(4f);
            Assert.Equal(GameConstants.LVL_FINAL, ActiveScene);
            Assert.InRange(ending.PlayTime, 60.0, 65.0);
            Assert.Null(Object.FindObjectOfType<LevelLoader>());
            Assert.True(Object.FindObjectOfType<vThirdPersonInput>().enabled);
            // The credits stay hidden until EndGame.
            Assert.False(ending.credits.gameObject.activeSelf);

            ending.EndGame();
            Assert.True(GameService.trophyManager.IsTrophyUnlocked(TrophyIDS.COMPLETE_NORMAL));
            Assert.False(Object.FindObjectOfType<vThirdPersonInput>().enabled);
            // After 1 s (fadeInTime) the credits are fully visible and their text can be read.
            StepSeconds(1f);
            Assert.Equal(1f, ending.credits.alpha);
            Assert.Contains("Thanks for playing", ScreenReader.Read());
            // After 3 more s (4 s, the scrolling time) the exit button is active and fading in.
            StepSeconds(3f);
            Assert.True(ending.exitButton.alpha > 0f);
            Assert.True(ending.exitButton.gameObject.activeSelf);
            // After 3 more s the main menu scene is active.
            StepSeconds(3f);
            Assert.Equal(GameConstants.LVL_MAINMENU, ActiveScene);

            SaveManager save = SaveFixture.Restart(0);
            Assert.True(save.context.gameData.GetBool("GameCompleted"));
            // The bounds are the 60 s played and 75 s, each scaled by 1,000,000; the upper bound
            // leaves room for the transitions.
            Assert.InRange(save.context.gameData.GetLong("CompletedTime"), 60 * 1000000L, 75 * 1000000L);
            LevelFixture.NoExceptions();
        }
    }
}
