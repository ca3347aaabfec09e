/*
 * Tests of the options screens reached from the main menu: audio, graphics, brightness, language
 * and the control mapper. Each test opens an entry through OpenOption and changes values with
 * horizontal pushes. It then checks that the change is previewed live, applied and written to
 * PlayerPrefs only on submit, and undone on cancel. After submit or cancel, focus returns to the
 * entry in the options list that opened the screen.
 */
using Rewired.UI.ControlMapper;
using StandIn;
using UnityEngine;
using Xunit;
using static Game.Tests.MenuFixture;

namespace Game.Tests
{
    public class MenuOptionsTests : TestBase
    {
        // From the main menu to the options entry at the given row (0 audio, 1 graphics, 2 brightness, 3 language, 4 controls).
        static MenuFixture OpenOption(int row)
        {
            var menu = MenuFixture.Start();
            // With no saved game the menu has no Load game entry, so one step down from New game
            // reaches Options.
            Push("UIVertical", -1);
            Tap("UISubmit");
            for (int i = 0; i < row; i++) Push("UIVertical", -1);
            Tap("UISubmit");
            return menu;
        }

        [Fact]
        public void TheVolumeIsHeardWhileChangedAndSavedOnSubmit()
        {
            var menu = OpenOption(0);
            // Two left pushes bring the level to 80. It is heard at once as AudioListener.volume
            // 0.8 and is stored on submit as the integer 80.
            Push("UIHorizontal", -1);
            Push("UIHorizontal", -1);
            Assert.Equal(0.8f, AudioListener.volume, 3);

            Tap("UISubmit");

            Assert.Equal(80, PlayerPrefs.GetInt("Settings.Volume"));
            Assert.Equal(0.8f, AudioListener.volume, 3);
            Assert.Contains("> Audio", ScreenReader.Read());
        }

        [Fact]
        public void AnOptionsScreenOpenedASecondTimeStaysOpenUntilItsOwnSubmit()
        {
            // The first submit closes audio, and the second reopens it from the Audio entry. That
            // reopening submit must not close the screen again; only the third submit does.
            OpenOption(0);
            Tap("UISubmit");
            Assert.Contains("> Audio", ScreenReader.Read());

            Tap("UISubmit");
            Assert.DoesNotContain("> Audio", ScreenReader.Read());

            Tap("UISubmit");
            Assert.Contains("> Audio", ScreenReader.Read());
        }

        [Fact]
        public void TheGraphicsSettingsAreAppliedAndSavedOnSubmit()
        {
            var menu = OpenOption(1);
            Assert.Equal("Cancel\n> Resolution\n> 1920 x 1080\nFullscreen\nOff\nQuality\nHigh", ScreenReader.Read());
            // Left lowers the resolution to 1600 x 900. Down then right turns Fullscreen on, and
            // down then left drops Quality from High to Normal.
            Push("UIHorizontal", -1);
            Push("UIVertical", -1);
            Push("UIHorizontal", 1);
            Push("UIVertical", -1);
            Push("UIHorizontal", -1);
            Assert.Equal("Cancel\nResolution\n1600 x 900\nFullscreen\nOn\n> Quality\n> Normal", ScreenReader.Read());
            // The width is still 1920, so nothing is applied before submit.
            Assert.Equal(1920, Screen.width);

            Tap("UISubmit");

            Assert.Equal(1600, Screen.width);
            Assert.True(Screen.fullScreen);
            // Quality Normal is level 1 and selects the B_medium Beautify profile. The resolution
            // height is stored under the ScreenManager key.
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Same(menu.CameraSettings.B_medium, menu.Beautify.profile);
            Assert.Equal(900, PlayerPrefs.GetInt("ScreenManager Resolution Height"));
            Assert.Equal(1, PlayerPrefs.GetInt("Settings.Quality"));
            Assert.Contains("> Graphics", ScreenReader.Read());
        }

        [Fact]
        public void TheBrightnessIsSeenWhileChangedAndSavedOnSubmit()
        {
            var menu = OpenOption(2);
            // One right push raises Beautify brightness to 1.11 at once. Submit also stores the
            // value and writes it to the brightness material's _Brightness.
            Push("UIHorizontal", 1);
            Assert.Equal(1.11f, menu.Beautify.brightness, 3);

            Tap("UISubmit");

            Assert.Equal(1.11f, PlayerPrefs.GetFloat("Settings.Brightness"), 3);
            Assert.Equal(1.11f, menu.BrightnessMat.GetFloat("_Brightness"), 3);
            Assert.Contains("> Brightness", ScreenReader.Read());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public void CancelUndoesThePreviewAndSavesNothing(int row)
        {
            var menu = OpenOption(row);
            // Live reads the value the opened row previews: the listener volume for audio, or
            // Beautify brightness for brightness.
            float Live() => row == 0 ? AudioListener.volume : menu.Beautify.brightness;
            float before = Live();
            Push("UIHorizontal", -1);
            Assert.NotEqual(before, Live());

            // Cancel restores the value from before the push and writes no PlayerPrefs key.
            Tap("UICancel");

            Assert.Equal(before, Live());
            Assert.False(PlayerPrefs.HasKey(row == 0 ? "Settings.Volume" : "Settings.Brightness"));
            Assert.Contains(row == 0 ? "> Audio" : "> Brightness", ScreenReader.Read());
        }

        [Fact]
        public void LeftAndRightStopAtTheEndsAndUpAndDownLeaveTheControl()
        {
            var menu = OpenOption(1);
            Push("UIHorizontal", 1);
            Assert.Contains("> 1920 x 1080", ScreenReader.Read());
            // Twelve left pushes run past the end of the list, but the selection stops at the
            // lowest resolution, 1024 x 768. Right from the start also stays on 1920 x 1080.
            for (int i = 0; i < 12; i++) Push("UIHorizontal", -1);
            Assert.Contains("> 1024 x 768", ScreenReader.Read());

            // Vertical input moves focus off the resolution control to Fullscreen instead of
            // changing the value.
            Push("UIVertical", -1);
            Assert.Contains("> Fullscreen", ScreenReader.Read());
            // Cancel, up from Graphics to Audio, then open it. A right push there leaves the
            // volume at its top, 100 on the slider and 1 on the listener.
            Tap("UICancel");
            Push("UIVertical", 1);
            Tap("UISubmit");
            Push("UIHorizontal", 1);

            Assert.Equal(1f, AudioListener.volume);
            Assert.Equal(100f, menu.Audio.audioVolume.value);
        }

        [Fact]
        public void AChosenLanguageIsSavedAndEveryTextShowsIt()
        {
            var menu = OpenOption(3);
            Assert.Equal("Cancel\n> Language\n> English", ScreenReader.Read());
            // Right moves from English to Italiano.
            Push("UIHorizontal", 1);
            Assert.Contains("> Italiano", ScreenReader.Read());

            Tap("UISubmit");

            Assert.Equal("IT", Localizations.CurrentLanguage().iso);
            Assert.Equal("IT", PlayerPrefs.GetString("Settings.Language"));
            // After submit, Cancel reads Annulla and the slots read Vuoto. Labels such as Audio
            // and Choose a slot read the same in both languages.
            Assert.Equal("Annulla\nAudio\nGraphics\nBrightness\n> Language\nControls", ScreenReader.Read());
            // Cancel returns to Options in the main menu, and up from there reaches New game.
            Tap("UICancel");
            Push("UIVertical", 1);
            Tap("UISubmit");
            Assert.Equal("Annulla\nChoose a slot\n> Vuoto\nVuoto\nVuoto", ScreenReader.Read());
        }

        [Fact]
        public void CancelKeepsTheLanguage()
        {
            OpenOption(3);
            Push("UIHorizontal", 1);

            // Cancel keeps EN and stores no language.
            Tap("UICancel");

            Assert.Equal("EN", Localizations.CurrentLanguage().iso);
            Assert.False(PlayerPrefs.HasKey("Settings.Language"));
            Assert.Contains("Cancel", ScreenReader.Read());
        }

        [Fact]
        public void TheControlMapperOpensInTheCurrentLanguageAndGivesTheFocusBack()
        {
            // The language is saved before the menu starts. The mapper then opens with the
            // matching IT language data, and no menu text is read while it is open.
            PlayerPrefs.SetString("Settings.Language", "IT");
            var menu = OpenOption(4);
            Assert.True(menu.Mapper.isOpen);
            Assert.Same(Resources.Load<LanguageData>("ControlMapper/Languages/IT"), menu.Mapper.language);
            Assert.Equal("", ScreenReader.Read());

            // Cancel closes the mapper and gives focus back to Controls, in the language chosen at
            // start.
            Tap("UICancel");

            Assert.False(menu.Mapper.isOpen);
            Assert.Equal("Annulla\nAudio\nGraphics\nBrightness\nLanguage\n> Controls", ScreenReader.Read());
        }
    }
}
