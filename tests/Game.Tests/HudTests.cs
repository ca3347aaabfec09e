/*
 * Drives the HUD and UI controller through simulated frames. Each test builds objects inside
 * Engine.Build, advances time with Step or StepSeconds, and feeds input through InputDevice and
 * MenuFixture. It then checks the text ScreenReader reports or the state of the components.
 * HudTestBase ends every test by checking the game's log, so a test whose own assertions pass
 * still fails if an exception was logged. HudCharacterTests assemble a player and a lone
 * CharacterHud by hand. HudControllerTests mostly start a whole level through StartLevel.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>HUD tests fail on any exception the game logged.</summary>
    public abstract class HudTestBase : TestBase
    {
        public override void Dispose()
        {
            // ToList captures the exception lines logged so far, before any teardown. Assert.Empty
            // comes last so that a failing assertion cannot skip the unpause or the base disposal.
            var exceptions = Engine.LogLines.Where(l => l.StartsWith("[Exception]")).ToList();
            // Clears any pause a test left on, such as an open pause menu, the inventory, or the
            // SetPause(true) calls in the widget tests, so the next test does not start at a time
            // scale of 0.
            GameService.SetPause(false);
            base.Dispose();
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// Read again on every access, so an assertion made after a Step sees that frame's text.
        /// Lines turns "Read\nEmpty\nEmpty" into just ["Read"].
        /// </summary>
        protected static string Screen => ScreenReader.Read();

        // The screen without the HUD's empty hand cards.
        protected static string[] Lines => Screen.Split('\n').Where(l => l != "Empty").ToArray();

        // A level started with the HUD tests' canvas (HudFixture.Complete), over the boot services.
        protected static LevelFixture.Level StartLevel()
        {
            // The boot services are built first, so the level started on the next line can find
            // them.
            LevelFixture.Services();
            return LevelFixture.Start(HudFixture.Complete);
        }
    }

    /// <summary>CharacterHud: stamina, oil, the weapons in hand, the interact and pickup prompts.</summary>
    public class HudCharacterTests : HudTestBase
    {
        // The player standing ready, then the event hub, the HUD and the event system.
        static (Teseo, CharacterHud) PlayerWithHud()
        {
            // The player stands at the origin, so items placed at z 0.6 below are directly ahead
            // of it.
            var player = PlayerFixture.Spawn(Vector3.zero);
            CharacterHud hud = null;
            Engine.Build(() =>
            {
                // The EventDispatcher lets the respawn test reach the HUD through
                // EventDispatcher.Notify. The EventSystem backs the UI.
                new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
                hud = HudFixture.Hud();
                new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            });
            // One frame lets the freshly built components start before the caller inspects or
            // drives them.
            Step(1);
            return (player, hud);
        }

        /// <summary>
        /// Uses the localisation keys themselves as the weapon name and pickup message. The HUD is
        /// expected to turn them into display text, for example "#WEAPON_GREATSWORD" becomes
        /// "Greatsword" and "#PICK_UP" becomes "Pick up".
        /// </summary>
        static vCollectableMelee Weapon(string key, vMeleeWeapon.WeaponClass weaponClass, Vector3 at)
        {
            var weapon = PlayerFixture.Weapon(key, weaponClass, at);
            weapon.meleeWeapon.weaponName = key;
            weapon.message = "#PICK_UP";
            return weapon;
        }

        [Fact]
        public void TheHudOffersTheWeaponAheadThenShowsItInBothHandsAndMirrorsStamina()
        {
            var (player, hud) = PlayerWithHud();
            // The weapon lies 0.6 units ahead of the player. After three frames the screen reads
            // the prompt, the weapon name, and then both hand cards, which are still empty.
            Weapon("#WEAPON_GREATSWORD", vMeleeWeapon.WeaponClass.TwoHandSword, new Vector3(0f, 0f, 0.6f));
            Step(3);
            Assert.Equal("Pick up\nGreatsword\nEmpty\nEmpty", Screen);

            // Picking up a two-handed sword fills both hand cards with it. The left card's
            // CanvasGroup is then expected at alpha 0.5.
            InputDevice.Press("PickObject");
            player.currentStamina = 25f;
            Step(2);
            Assert.Equal("Greatsword\nGreatsword", Screen);
            Assert.Equal(0.5f, hud.leftHand.GetComponent<CanvasGroup>().alpha);
            // The stamina is set to 25 before the two frames. The bar's fill is checked within a
            // narrow band from 0.25 to 0.27 rather than exactly, which leaves room for the value
            // to still be easing.
            Assert.InRange(hud.staminaSlider.Find("Fill").GetComponent<Image>().fillAmount, 0.25f, 0.27f);
        }

        [Fact]
        public void APuddleFillsTheRefillRingAndTheLanternOutTakesTheLeftCardWithItsOil()
        {
            var (player, hud) = PlayerWithHud();
            var lantern = PlayerFixture.Lantern(Vector3.zero);
            // A named sprite instance, so that Assert.Same further down can tell the lantern's
            // icon apart from any other.
            lantern.icon = new Sprite { name = "LanternIcon" };
            Engine.Build(() =>
            {
                // The trigger box is 2 units wide, centred 0.5 ahead and 1 unit up, so the player
                // at the origin stands inside it. The OilPuddle tag and component make it a refill
                // point.
                var puddle = InteractFixture.Trigger<Interactable>(new Vector3(0f, 1f, 0.5f), new Vector3(2f, 2f, 2f));
                puddle.gameObject.tag = "OilPuddle";
                puddle.interactObject = puddle.gameObject.AddComponent<OilPuddle>();
            });
            Step(1);
            // The lantern starts at 40 oil, so a refill ring later reading between 0.5 and 0.7
            // shows that oil was actually added.
            lantern.oil = 40f;
            PlayerFixture.Equip(player, null, lantern: lantern);
            Step(2);
            InputDevice.Press("Interact");
            StepSeconds(2f);
            Assert.True(hud.oilRefill.enabled);
            // The ring must match the lantern's own normalizedOil to 2 decimal places, meaning the
            // ring mirrors the lantern rather than keeping its own count.
            Assert.Equal(lantern.normalizedOil, hud.oilRefill.fillAmount, 2);
            Assert.InRange(hud.oilRefill.fillAmount, 0.5f, 0.7f);
            StepSeconds(5f);
            // After 7 seconds in total the refill has ended and the ring is hidden. The lantern
            // slider stays hidden until the lantern is taken in hand below.
            Assert.False(hud.oilRefill.enabled);
            Assert.False(hud.lanternSlider.gameObject.activeSelf);

            StepSeconds(1f);
            InputDevice.Press("Torch");
            Step(2);
            // After the Torch press, the take-torch step is delivered directly with SendMessage.
            // The 60 frames let the hand cards settle.
            player.SendMessage("OnTakeTorch");
            Step(60);
            // With the lantern out, the left card shows the lantern's icon, the right card falls
            // back to "Empty", and the oil slider appears, now near full after the refill.
            Assert.Same(lantern.icon, hud.leftHand.transform.Find("Icon").GetComponent<Image>().sprite);
            Assert.Equal("Empty", hud.rightHand.GetComponentInChildren<Text>().text);
            Assert.True(hud.lanternSlider.gameObject.activeSelf);
            Assert.Equal(lantern.normalizedOil, hud.lanternSlider.value, 3);
            Assert.InRange(hud.lanternSlider.value, 0.98f, 0.995f);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheInteractPromptShowsTheNearestReactionsTextAndGlyphUnlessItActsByItself(bool autoAction)
        {
            var (_, hud) = PlayerWithHud();
            Engine.Build(() =>
            {
                // The trigger is 3 units wide, centred 0.6 ahead, so the player is inside it. Its
                // interaction opens a dialog built by HudFixture.Popup.
                var stone = InteractFixture.Trigger<Interactable>(new Vector3(0f, 1f, 0.6f), new Vector3(3f, 3f, 3f));
                stone.message = "#INTERACT_READ";
                stone.autoAction = autoAction;
                var dialog = stone.gameObject.AddComponent<ShowUIDialogInteractor>();
                dialog.dialog = HudFixture.Popup(null);
                stone.interactObject = dialog;
            });
            Step(3);
            Assert.Equal(!autoAction, hud.interactAction.gameObject.activeSelf);
            // An auto-acting interactable gets no prompt at all, so its text and glyph are only
            // checked in the manual case. With no joystick connected, the manual case shows the
            // keyboard glyph "F".
            if (autoAction) return;
            Assert.Equal(new[] { "Read" }, Lines);
            Assert.Equal("F", hud.interactAction.button.sprite.name);
        }

        [Fact]
        public void HideHudHidesItAndShowHudOrRespawnBringsItBackOnlyWhileThePlayerLives()
        {
            var (player, hud) = PlayerWithHud();
            // HideHUD takes effect at once, without a frame step. ShowHUD is then expected to
            // leave the screen blank because health is 0.
            hud.HideHUD();
            Assert.Equal("", Screen);
            player.currentHealth = 0;
            hud.ShowHUD();
            Assert.Equal("", Screen);

            player.currentHealth = player.maxHealth;
            // With health restored, the Respawn event alone brings the HUD back within the same
            // call, showing its two empty hand cards.
            EventDispatcher.Notify(GameEvent.Respawn);
            Assert.Equal("Empty\nEmpty", Screen);
        }
    }
}

namespace Game.Tests
{
    /// <summary>UIController: the pause panel and its stack, the inventory, game over, end of cycle, quitting.</summary>
    public class HudControllerTests : HudTestBase
    {
        /// <summary>
        /// Pausing sets the time scale to 0, pauses audio and enables the camera blur. The menu
        /// marks the selected entry with "&gt; ". Tapping Pause again must undo each of these and
        /// show the HUD at full alpha.
        /// </summary>
        [Fact]
        public void PauseStopsTheGameBehindItsMenuAndPauseAgainResumes()
        {
            var level = StartLevel();
            MenuFixture.Tap("Pause");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(AudioListener.pause);
            Assert.True(level.camera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled);
            Assert.Equal("> Resume\nQuit", Screen);

            MenuFixture.Tap("Pause");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(AudioListener.pause);
            Assert.False(level.ui.pauseMenuPanel.activeSelf);
            Assert.Equal(1f, level.ui.hud.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void TheInventoryOpensOnItsEventOverTheHudAndClosesIntoPlay()
        {
            // Builds the canvas by hand: a UIController with its HUD, an Inventory panel carrying
            // a label, and empty Pause and GameOver panels.
            var player = PlayerFixture.Spawn(Vector3.zero);
            UIController ui = null;
            Engine.Build(() =>
            {
                new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
                ui = HudFixture.Child<UIController>(null, "Canvas");
                ui.gameObject.AddComponent<Canvas>();
                ui.hud = HudFixture.Hud(ui.transform);
                // SetParent with worldPositionStays set to false keeps each panel's local layout
                // under the canvas.
                GameObject Panel(string name)
                {
                    var panel = new GameObject(name);
                    panel.transform.SetParent(ui.transform, false);
                    return panel;
                }
                ui.changeWeapon = Panel("Inventory");
                HudFixture.Label(ui.changeWeapon.transform, "Inventory");
                ui.pauseMenuPanel = Panel("Pause");
                ui.gameOverPanel = Panel("GameOver");
                new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            });
            Step(1);
            // PickObject with no weapon in reach is expected to open the inventory and pause the
            // game.
            InputDevice.Press("PickObject");
            Step(2);
            Assert.Equal("Inventory", Screen);
            Assert.True(GameService.isPaused);

            // While the inventory is open, neither the Pause tap nor ShowEndCycle may bring up
            // another panel over it.
            MenuFixture.Tap("Pause");
            Assert.False(ui.pauseMenuPanel.activeSelf);
            ui.ShowEndCycle();
            Assert.Equal("Inventory", Screen);

            // Closing the top panel returns to play: the screen shows the HUD's hand cards and the
            // game is no longer paused.
            ui.CloseTopPanel();
            Assert.Equal("Empty\nEmpty", Screen);
            Assert.False(GameService.isPaused);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QuitFromThePauseMenuOrReturnToMenuLeavesForTheMainMenu(bool quit)
        {
            var level = StartLevel();
            // Both a loading page and a main menu scene at GameConstants.LVL_MAINMENU are
            // registered, so the return has a page to show and a scene to load.
            LevelFixture.LoadingPage();
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", () => new GameObject("MainMenu"));
            if (quit)
            {
                MenuFixture.Tap("Pause");
                // Pushing UIVertical down by one moves the marker from Resume to Quit before the
                // submit.
                MenuFixture.Push("UIVertical", -1f);
                Assert.Equal("Resume\n> Quit", Screen);
                MenuFixture.Tap("UISubmit");
            }
            else
            {
                level.ui.ReturnToMainMenu();
            }
            // Straight after leaving, only the loading page's text may remain on screen.
            Assert.Equal("", Screen.Replace("Loading", "").Trim());
            StepSeconds(2f);
            Assert.Equal(GameConstants.LVL_MAINMENU, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            // The quit path left the game paused at a time scale of 0, so reaching the menu must
            // also restore it to 1.
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
