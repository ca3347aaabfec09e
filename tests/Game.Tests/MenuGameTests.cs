/*
 * End-to-end tests of the main menu's new-game and load-game screens and of the intro scene,
 * driven as a player would drive them. Tap and Push feed menu input, Step and StepSeconds advance
 * the engine, and ScreenReader.Read returns the visible text, with "> " marking each selected
 * element. Services and SeedSlot run before MenuFixture.Start, so the saved slots already exist
 * when the menu is built. The assertions check the active scene's build index,
 * GameService.GameMode and the slot data read back through menu.Save.
 */
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.MenuFixture;

namespace Game.Tests
{
    public class MenuGameTests : TestBase
    {
        /// <summary>
        /// Seeds a slot as a finished game with a completion time, medallion level 3 and an
        /// inventory holding a lamp and a sword in the first hand. The nightmare test expects the
        /// medallion level to be kept, the lamp to be cleared and the sword to gain a _FOL_ prefix.
        /// </summary>
        static void Completed(SaveGameData data)
        {
            data.SetLong("CompletedTime", 5000000000L);
            data.SetInt("MEDALLION_LEVEL", 3);
            data.SetObject("Inventory", new InventoryData { lamp = "Lantern", hands = new[] { "Sword", "" } });
        }

        [Fact]
        public void ANewGameInAnEmptySlotIsSavedAsNormalAndStartsTheIntro()
        {
            var menu = MenuFixture.Start();
            // New game is selected by default, so the first submit opens it. With no saved slots,
            // all three slots read Empty.
            Tap("UISubmit");
            Assert.Equal("Cancel\nChoose a slot\n> Empty\nEmpty\nEmpty", ScreenReader.Read());

            // Submitting an empty slot shows the mode choice. Nightmare stays disabled because no
            // finished game exists yet.
            Tap("UISubmit");
            Assert.Equal("Cancel\nEmpty\nEmpty\nEmpty\n> Normal\nNightmare\nFinish a game to unlock", ScreenReader.Read());
            Assert.False(menu.Create.createNightmareMode.IsInteractable());
            Tap("UISubmit");
            // After 0.1 s the fade has started but the menu scene is still active, so the scene
            // change waits for the fade. One more second reaches the intro.
            StepSeconds(0.1f);
            Assert.True(menu.Fade.enabled && menu.Fade.color.a > 0f);
            Assert.Equal(GameConstants.LVL_MAINMENU, SceneManager.GetActiveScene().buildIndex);
            StepSeconds(1f);

            Assert.Equal(GameConstants.LVL_INTRO, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(GameConstants.NORMAL_MODE, GameService.GameMode);
            // The new game is written to disk at once, as Slot0.sav in the SaveGame folder under
            // the data directory, together with its mode.
            Assert.True(File.Exists(Path.Combine(dataDir, "SaveGame", "Slot0.sav")));
            Assert.Equal(GameConstants.NORMAL_MODE, menu.Save.GetSlotData(0).gameMode);
        }

        [Fact]
        public void AUsedSlotIsOverwrittenOnlyAfterConfirming()
        {
            Services();
            // Slot 0 holds a normal game with 12 fragments, so submitting it asks before
            // overwriting, and No is selected by default.
            SeedSlot(0, GameConstants.NORMAL_MODE, d => d.SetInt("Fragment", 12));
            var menu = MenuFixture.Start();
            Tap("UISubmit");
            Tap("UISubmit");
            Assert.Contains("Overwrite?\nYes\n> No", ScreenReader.Read());

            // Choosing No keeps the slot's 12 fragments and closes the prompt.
            Tap("UISubmit");
            Assert.Equal(12, menu.Save.GetSlotData(0).header.numberOfFragments);
            Assert.DoesNotContain("Overwrite?", ScreenReader.Read());

            // This reopens the prompt, moves up to Yes, then submits again to pick Normal. Only
            // then is the slot replaced by a new game with 0 fragments.
            Tap("UISubmit");
            Push("UIVertical", 1);
            Tap("UISubmit");
            Tap("UISubmit");
            StepSeconds(1f);

            Assert.Equal(GameConstants.LVL_INTRO, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(0, menu.Save.GetSlotData(0).header.numberOfFragments);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void ANightmareGameStartsFromAFinishedNormalGame(int target)
        {
            Services();
            SeedSlot(0, GameConstants.NORMAL_MODE, Completed);
            var menu = MenuFixture.Start();
            Tap("UISubmit");
            // With target 1, one push right selects the empty slot 1. With target 0, the selection
            // stays on the used slot 0, which first needs Yes on the overwrite prompt.
            for (int i = 0; i < target; i++) Push("UIHorizontal", 1);
            Tap("UISubmit");
            if (target == 0) { Push("UIVertical", 1); Tap("UISubmit"); }
            // Up from Normal selects Nightmare, which is enabled because slot 0 holds a finished
            // game. Submitting it asks for the finished game to start from.
            Push("UIVertical", -1);
            Tap("UISubmit");
            Assert.Contains("Choose a finished game", ScreenReader.Read());
            // Slot 2 is empty, so it cannot be chosen as the source.
            Assert.False(menu.Create.slots[2].IsInteractable());

            Tap("UISubmit");
            StepSeconds(1f);

            Assert.Equal(GameConstants.LVL_INTRO, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(GameConstants.NIGHTMARE_MODE, GameService.GameMode);
            Assert.Equal(GameConstants.NIGHTMARE_MODE, menu.Save.GetSlotData(target).gameMode);
            // The new game's data is built from the finished one: the medallion level stays 3, the
            // lamp is cleared and the sword is renamed _FOL_Sword.
            SaveGameData data = menu.Save.context.gameData;
            Assert.Equal(3, data.GetInt("MEDALLION_LEVEL"));
            var inventory = data.GetObject<InventoryData>("Inventory", null);
            Assert.Equal("", inventory.lamp);
            Assert.Equal("_FOL_Sword", inventory.hands[0]);
        }

        [Fact]
        public void CancelClosesTheInnermostLayerOfTheNewGameScreenFirst()
        {
            Services();
            SeedSlot(0, GameConstants.NORMAL_MODE, Completed);
            var menu = MenuFixture.Start();
            Tap("UISubmit");
            Push("UIHorizontal", 1);
            Tap("UISubmit");
            // Cancelling the mode choice of empty slot 1 goes back to the slot row with slot 1
            // still selected. Slot 0 shows its mode, a play time of 00:00:00 and 0 fragments.
            Tap("UICancel");
            Assert.Equal("Cancel\nChoose a slot\nNormal\n00:00:00\n0\n> Empty\nEmpty", ScreenReader.Read());

            // Opening Nightmare's finished-game choice disables slot 2. Cancelling it makes slot 2
            // interactable again and puts the selection back on an empty slot.
            Tap("UISubmit");
            Push("UIVertical", -1);
            Tap("UISubmit");
            Tap("UICancel");
            Assert.True(menu.Create.slots[2].IsInteractable());
            Assert.Contains("> Empty", ScreenReader.Read());

            // Left to the used slot 0 opens the overwrite prompt. Cancel closes only that prompt.
            Push("UIHorizontal", -1);
            Tap("UISubmit");
            Tap("UICancel");
            Assert.DoesNotContain("Overwrite?", ScreenReader.Read());

            // The last cancel leaves the new-game screen. The main menu now lists Load game
            // because a slot is saved.
            Tap("UICancel");
            Assert.Equal("Cancel\n> New game\nLoad game\nOptions\nQuit", ScreenReader.Read());
        }

        [Fact]
        public void TheLoadScreenShowsEachSavedGameAndLoadsTheChosenOne()
        {
            Services();
            SeedSlot(0, GameConstants.NORMAL_MODE, d =>
            {
                // 3723000000 is shown as 01:02:03, which is 3723 seconds, so one second of
                // PlayTime is 1000000 units.
                d.SetLong("PlayTime", 3723000000L);
                d.SetInt("Fragment", 12);
                d.SetBool("DiamondKey", true);
                d.SetBool("Echo2", true);
                d.SetInt("ARIANNA_DEAD", 1);
            });
            var menu = MenuFixture.Start();
            // Down from New game selects Load game.
            Push("UIVertical", -1);
            Tap("UISubmit");

            // Each line of the selected card carries the marker. ARIANNA_DEAD shows as Permadeath,
            // and slots 1 and 2 are empty.
            Assert.Equal("Cancel\n> Normal\n> 01:02:03\n> 12\n> Permadeath\nEmpty\nEmpty", ScreenReader.Read());
            UISaveSlot card = menu.Load.slots[0];
            // The card shows the mode's DEFAULT checkpoint image, the owned diamond key in white
            // and the missing square key in missingPowerColor. Of the four echoes, only the second
            // is enabled, from Echo2.
            Assert.Same(Resources.Load<Texture>("UI/Saves/Normal/DEFAULT"), card.checkpointImage.texture);
            Assert.Equal(Color.white, card.diamondKey.color);
            Assert.Equal(card.missingPowerColor, card.squareKey.color);
            Assert.Equal(new[] { false, true, false, false }, System.Array.ConvertAll(card.echoes, e => e.enabled));
            Assert.False(menu.Load.slots[1].IsInteractable());

            Tap("UISubmit");
            // Loading opens the game scene within two seconds, in the saved mode.
            StepSeconds(2f);

            Assert.Equal(GameConstants.LVL_GAME, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(GameConstants.NORMAL_MODE, GameService.GameMode);
        }

        [Theory]
        [InlineData(true, GameConstants.NORMAL_MODE, "Normal", GameConstants.LVL_INTRO)]
        [InlineData(false, GameConstants.NIGHTMARE_MODE, "Nightmare", GameConstants.LVL_NIGHTMARE)]
        public void ALoadedGameGoesToTheIntroWhileFirstPlayingElseToTheStartOfItsMode(bool firstPlaying, int mode, string card, int scene)
        {
            Services();
            // Slot 2 is the only saved game. Its card shows the mode's name and that mode's
            // DEFAULT image.
            SeedSlot(2, mode, d => d.SetBool("FirstPlaying", firstPlaying));
            var menu = MenuFixture.Start();
            Push("UIVertical", -1);
            Tap("UISubmit");
            Push("UIHorizontal", 1);
            Assert.Contains("> " + card, ScreenReader.Read());
            Assert.Same(Resources.Load<Texture>("UI/Saves/" + card + "/DEFAULT"), menu.Load.slots[2].checkpointImage.texture);

            Tap("UISubmit");
            StepSeconds(2f);

            // A game that is still first playing reopens the intro. Otherwise a normal game would
            // start in the game scene and a nightmare game starts in LVL_NIGHTMARE.
            Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(mode, GameService.GameMode);
        }

        [Theory]
        [InlineData(GameConstants.NORMAL_MODE, GameConstants.LVL_GAME)]
        [InlineData(GameConstants.NIGHTMARE_MODE, GameConstants.LVL_NIGHTMARE)]
        public void TheIntroShowsItsSubtitlesThenClearsFirstPlayingAndLoadsTheStartOfTheMode(int mode, int scene)
        {
            Services();
            RegisterTargets();
            // The intro gets 4000 here and 60000 in the skip test, where the intro must still be
            // playing when it is skipped.
            RegisterIntro(4000);
            GameService.GameMode = mode;
            GameService.saveManager.context.gameData.SetBool("FirstPlaying", true);
            Engine.LoadScene(GameConstants.LVL_INTRO);

            // The subtitle is showing at two seconds and is gone by 4.5 seconds. By seven seconds
            // the intro has loaded the mode's start scene.
            StepSeconds(2f);
            Assert.Equal("Find her", ScreenReader.Read());
            StepSeconds(2.5f);
            Assert.Equal("", ScreenReader.Read());
            StepSeconds(2.5f);

            Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
            // GetBool defaults to true here, so the assertion also fails if FirstPlaying was
            // removed instead of being set to false.
            Assert.False(GameService.saveManager.context.gameData.GetBool("FirstPlaying", true));
        }

        [Fact]
        public void ASecondPressWhileTheSkipPromptShowsSkipsTheIntro()
        {
            Services();
            RegisterTargets();
            var intro = RegisterIntro(60000);
            GameService.GameMode = GameConstants.NORMAL_MODE;
            Engine.LoadScene(GameConstants.LVL_INTRO);
            Step(5);

            // The first submit only shows the Skip prompt. Once the prompt is gone the subtitle
            // returns, so the next submit again only brings back the prompt while the media keeps
            // playing, and only the submit after that stops it.
            Tap("UISubmit");
            Assert.Equal("Skip", ScreenReader.Read());
            StepSeconds(2.5f);
            Assert.Equal("Find her", ScreenReader.Read());
            Tap("UISubmit");
            Assert.True(intro.Media.IsPlaying);
            Tap("UISubmit");
            Assert.False(intro.Media.IsPlaying);
            // After the skip, the game scene is loaded within 2.5 seconds.
            StepSeconds(2.5f);

            Assert.Equal(GameConstants.LVL_GAME, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
