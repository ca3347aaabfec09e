/*
 * Checks the dialogs opened by an interaction or a direct call: a stone's text popup, the amulet
 * help, an NPC's timed lines, a modal choice and the end scene's own pause menu. The first three
 * tests put an Interactable ahead of the player with Ahead, press Interact, then read the HUD
 * lines and the player's lock and cinematic flags. Closing a dialog is expected to end the
 * interaction and bring the Read prompt back. The modal and end-scene tests build their own
 * EventSystem and ControllerManager rather than starting a level, so focus and submit still work.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Popups read at a stone, the amulet help, a talking NPC, the modal choice.</summary>
    public class HudDialogTests : HudTestBase
    {
        // An Interactable ahead of the player at the level's checkpoint, its reaction T set up by configure.
        static T Ahead<T>(System.Action<T> configure) where T : InteractObject
        {
            // The reaction is captured inside the Build callback so the helper can return it once
            // the scene is built.
            T reaction = null;
            Engine.Build(() =>
            {
                // The trigger sits 0.6 ahead of and 1 above the checkpoint, with a 3-unit box. A
                // player standing at the checkpoint is therefore already inside it.
                var spot = InteractFixture.Trigger<Interactable>(LevelFixture.DefaultCheckpoint + new Vector3(0f, 1f, 0.6f), new Vector3(3f, 3f, 3f));
                spot.message = "#INTERACT_READ";
                reaction = spot.gameObject.AddComponent<T>();
                // Linking interactObject is what makes pressing Interact run the component T.
                spot.interactObject = reaction;
                configure(reaction);
            });
            // Three steps let the trigger register the player. The Read prompt confirms this
            // before any caller presses Interact.
            Step(3);
            Assert.Equal(new[] { "Read" }, Lines);
            return reaction;
        }

        [Fact]
        public void ReadingAStoneShowsItsTextLocksThePlayerAndClosingItEndsTheReading()
        {
            var level = StartLevel();
            // StoneRead starts false, so the final assertion proves that closing the dialog set
            // it.
            GameController.instance.GetLevelVariables().Set("StoneRead", false);
            GameObject rune = null, reward = null;
            var stone = Ahead<ShowUIDialogInteractor>(d =>
            {
                d.text = "#TUT_SEARCH_SUNRAY";
                d.fontSize = 40;
                d.levelManagerVar = "StoneRead";
                // The rune and the reward are kept to check that closing the dialog turns the rune
                // off and the inactive reward on.
                rune = d.rune = new GameObject("Rune");
                reward = d.gameObjectToActivate = new GameObject("Reward");
                reward.SetActive(false);
            });
            InputDevice.Press("Interact");
            Step(3);
            // The key #TUT_SEARCH_SUNRAY appears as its localized line, with Close focused below
            // it. The fontSize of 40 reaches the popup's text.
            Assert.Equal(new[] { "Search for a ray of sun", "> Close" }, Lines);
            Assert.Equal(40f, level.ui.tutorialPopup.GetComponentInChildren<TMPro.TextMeshProUGUI>().fontSize);
            // Reading locks the player's movement until the popup is closed.
            Assert.True(level.player.lockMovement);

            // Submitting the focused Close ends the reading. The prompt returns, movement unlocks,
            // the interaction clears and the variable named by levelManagerVar becomes true.
            MenuFixture.Tap("UISubmit");
            Step(1);
            Assert.Equal(new[] { "Read" }, Lines);
            Assert.False(level.player.lockMovement);
            Assert.False(stone.GetComponent<Interactable>().inInteraction);
            Assert.False(rune.activeSelf);
            Assert.True(reward.activeSelf);
            Assert.True(GameController.instance.GetLevelVariable("StoneRead").BoolValue);
        }

        [Fact]
        public void TheAmuletHelpNamesTheGlyphsOfHealAndBoostAndRenamesThemWhenAPadIsTakenUp()
        {
            StartLevel();
            // The help text fills in the heal and boost glyphs from the current device's bindings.
            Ahead<ShowAmuletActionsDialog>(d => d.text = "#TUT_AMULET");
            InputDevice.Press("Interact");
            Step(3);
            // With a keyboard the text names keys. Two steps after a joystick connects, the same
            // line names pad buttons instead.
            Assert.Equal("Heal with R, boost with X", Lines[0]);

            InputDevice.JoystickConnected = true;
            Step(2);
            Assert.Equal("Heal with D-Pad Up, boost with D-Pad Left", Lines[0]);
        }

        [Fact]
        public void ANpcSaysItsLinesInACinematicEachClosingByItselfOrByItsButton()
        {
            var level = StartLevel();
            UIAutoCloseDialog dialog = null;
            Engine.Build(() =>
            {
                // The NPC dialog is built under the HUD canvas with a focus component aimed at its
                // close button. It stays inactive until the NPC opens it.
                dialog = HudFixture.Child<UIAutoCloseDialog>(level.ui.transform, "NpcDialog");
                dialog.message = HudFixture.Label(dialog.transform, "");
                var focus = dialog.gameObject.AddComponent<UISetFocusOnEnable>();
                dialog.closeButton = HudFixture.Button(dialog.transform, "Close", dialog.OnClose).gameObject;
                focus.elementWithFocus = dialog.closeButton;
                dialog.gameObject.SetActive(false);
            });
            var npc = Ahead<NPCDialog>(n =>
            {
                n.dialog = dialog;
                // The first phrase shows its close button after 1 s and closes itself at 3 s. The
                // second waits 0.5 s before showing and has no autoSkipTime, so it stays open
                // until submitted.
                n.sentences = new[]
                {
                    new DialogPhrase { message = "#TUT_LUCE_FIND", closeButtonDelay = 1f, autoSkipTime = 3f },
                    new DialogPhrase { message = "#TUT_JAIL_FARAWAY", showDelay = 0.5f }
                };
            });
            InputDevice.Press("Interact");
            Step(2);
            Assert.Equal(new[] { "Find her" }, Lines);
            // Talking puts the player in cinematic mode until the last phrase is closed.
            Assert.True(level.player.cinematic);
            StepSeconds(1f);
            Assert.Equal(new[] { "Find her", "> Close" }, Lines);
            // At 3 s the first phrase has closed itself and no lines are left. 0.6 s more passes
            // the second phrase's 0.5 s showDelay.
            StepSeconds(2f);
            Assert.Empty(Lines);
            StepSeconds(0.6f);
            Assert.Equal(new[] { "She has been taken far away", "> Close" }, Lines);
            StepSeconds(5f);
            // Five seconds on, the second phrase is still open, since nothing closes it but the
            // button.
            Assert.True(dialog.isOpen);

            // Closing the last phrase ends the talk: the Read prompt returns and the cinematic and
            // interaction flags are cleared.
            MenuFixture.Tap("UISubmit");
            Step(2);
            Assert.Equal(new[] { "Read" }, Lines);
            Assert.False(level.player.cinematic);
            Assert.False(npc.GetComponent<Interactable>().inInteraction);
        }
    }

    /// <summary>UIModalDialog: one, two or three choices, the yes button focused, each closing the dialog.</summary>
    public class HudModalTests : HudTestBase
    {
        /// <summary>
        /// Each row gives the number of actions passed to Choice and the expected screen. One
        /// action shows only Yes, two add No and three add Cancel.
        /// </summary>
        [Theory]
        [InlineData(1, "Sure?\n> Yes")]
        [InlineData(2, "Sure?\n> Yes\nNo")]
        [InlineData(3, "Sure?\n> Yes\nNo\nCancel")]
        public void AChoiceShowsItsButtonsWithYesFocusedAndTheChosenActionRunsAndCloses(int actions, string screen)
        {
            UIModalDialog modal = null;
            Engine.Build(() =>
            {
                // With no level, an EventSystem with an input module and a ControllerManager are
                // built here so that submit reaches the focused button.
                new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>().gameObject.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
                new GameObject("Services").AddComponent<ControllerManager>();
                modal = HudFixture.Child<UIModalDialog>(null, "Modal");
                modal.message = HudFixture.Label(modal.transform, "");
                // The buttons' own callbacks do nothing, so any recorded choice can only come from
                // the actions given to Choice.
                modal.yesButton = HudFixture.Button(modal.transform, "Yes", () => { });
                modal.noButton = HudFixture.Button(modal.transform, "No", () => { });
                modal.cancelButton = HudFixture.Button(modal.transform, "Cancel", () => { });
                modal.focusHelper = modal.gameObject.AddComponent<UISetFocusOnEnable>();
                modal.gameObject.SetActive(false);
            });
            Step(1);
            string chosen = null;
            // Choose returns an action that records its name, so the assertion can tell which
            // action submit ran.
            UnityEngine.Events.UnityAction Choose(string name) => () => chosen = name;
            // With a single action its name is ok, and it is expected on Yes.
            if (actions == 1) modal.Choice("Sure?", Choose("ok"));
            if (actions == 2) modal.Choice("Sure?", Choose("yes"), Choose("no"));
            if (actions == 3) modal.Choice("Sure?", Choose("yes"), Choose("no"), Choose("cancel"));
            Step(1);
            Assert.Equal(screen, Screen);

            // Submit presses the focused Yes, which runs the first action and hides the modal.
            MenuFixture.Tap("UISubmit");
            Assert.Equal(actions == 1 ? "ok" : "yes", chosen);
            Assert.False(modal.gameObject.activeSelf);
        }
    }
}

namespace Game.Tests
{
    /// <summary>UIEndGameHUD: the end scene's prompt and its own pause, resume and quit.</summary>
    public class HudEndGameTests : HudTestBase
    {
        // The end scene: ground, the companion walked by the player (AriannaCharacterController with its input and
        // interaction), its level controller (left off, as while loading) and the HUD canvas with the interact
        // prompt, the HUD group, the pause menu (UIPauseMenu: Resume, Quit) and a reading stone ahead.
        static (UIEndGameHUD, AriannaCharacterController) EndScene()
        {
            UIEndGameHUD hud = null;
            AriannaCharacterController walker = null;
            Engine.Build(() =>
            {
                new GameObject("Services").AddComponent<ControllerManager>();
                new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>().gameObject.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
                new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
                // The camera blur starts off so the pause test can see pausing turn it on.
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
                var level = new GameObject("EndLevel").AddComponent<EndGameLevelManager>();
                // The end level manager is left disabled, and its progressionData is given a fresh
                // ProgressionData through PlayerFixture.Set.
                level.enabled = false;
                PlayerFixture.Set(level, "progressionData", ScriptableObject.CreateInstance<ProgressionData>());

                var body = new GameObject("Arianna") { tag = "Player" };
                body.transform.position = new Vector3(0f, 0.5f, 0f);
                var capsule = body.AddComponent<CapsuleCollider>();
                capsule.center = new Vector3(0f, 0.8f, 0f);
                capsule.height = 1.6f;
                capsule.radius = 0.25f;
                body.AddComponent<Rigidbody>();
                body.AddComponent<Animator>().runtimeAnimatorController = CompanionFixture.Controller();
                body.AddComponent<vThirdPersonInput>();
                body.AddComponent<CharacterInteraction>();
                walker = body.AddComponent<AriannaCharacterController>();
                walker.maxHealth = 1;

                // The stone sits 0.6 ahead of the walker with a 3-unit trigger, so the Read prompt
                // shows without any walking.
                var stone = InteractFixture.Trigger<Interactable>(new Vector3(0f, 1.5f, 0.6f), new Vector3(3f, 3f, 3f));
                stone.message = "#INTERACT_READ";
                var reading = stone.gameObject.AddComponent<ShowUIDialogInteractor>();
                reading.text = "#TUT_SEARCH_SUNRAY";
                stone.interactObject = reading;

                hud = HudFixture.Child<UIEndGameHUD>(null, "Canvas");
                hud.gameObject.AddComponent<Canvas>();
                hud.hud = HudFixture.Child<CanvasGroup>(hud.transform, "HUD");
                hud.interactAction = HudFixture.Child<UIContextAction>(hud.hud.transform, "Interact");
                hud.interactAction.button = HudFixture.Child<Image>(hud.interactAction.transform, "Glyph");
                hud.interactAction.message = HudFixture.Label(hud.interactAction.transform, "");
                hud.tutorialPopup = HudFixture.Popup(hud.transform);
                hud.pauseMenu = HudFixture.Child<UIMenuManager>(hud.transform, "Pause");
                var screen = HudFixture.Child<UIPauseMenu>(hud.pauseMenu.transform, "PauseScreen");
                screen.gameObject.AddComponent<CanvasGroup>();
                screen.sounds = ScriptableObject.CreateInstance<UISounds>();
                // Resume is focused first. Quit sits 40 below it, so one downward push moves focus
                // onto Quit.
                screen.firstElementWithFocus = HudFixture.Button(screen.transform, "Resume", hud.ResumeGame);
                HudFixture.Button(screen.transform, "Quit", hud.QuitGame).transform.localPosition = new Vector3(0f, -40f, 0f);
                hud.pauseMenu.firstActiveScreen = screen;
                // The pause menu starts inactive, and Pause input opens it.
                hud.pauseMenu.gameObject.SetActive(false);
            });
            // Three steps let the stone's trigger pick up the walker before Screen is read.
            Step(3);
            return (hud, walker);
        }

        [Fact]
        public void TheEndScenePromptsAtAStoneAndPausePausesAndResumesTheWalk()
        {
            var (hud, walker) = EndScene();
            Assert.Equal("Read", Screen);

            // Pausing shows the menu with Resume focused and sets the pause flag. It also disables
            // the walker's input and turns the camera blur on, and a second Pause restores the
            // prompt, the flag and the input.
            MenuFixture.Tap("Pause");
            Assert.Equal("> Resume\nQuit", Screen);
            Assert.True(GameService.isPaused);
            Assert.False(walker.GetComponent<vThirdPersonInput>().enabled);
            Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled);

            MenuFixture.Tap("Pause");
            Assert.Equal("Read", Screen);
            Assert.False(GameService.isPaused);
            Assert.True(walker.GetComponent<vThirdPersonInput>().enabled);

            // After resuming, the stone still answers: Interact opens its text with Close focused.
            Step(3);
            InputDevice.Press("Interact");
            Step(3);
            Assert.Equal("Search for a ray of sun\n> Close", Screen);
        }

        [Fact]
        public void QuitInTheEndScenePauseMenuLeavesForTheMainMenu()
        {
            var (hud, _) = EndScene();
            LevelFixture.LoadingPage();
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", () => new GameObject("MainMenu"));
            MenuFixture.Tap("Pause");
            // A push of -1 moves focus down to Quit. Submitting disables the canvas at once, and 2
            // s later the main menu scene is active and unpaused.
            MenuFixture.Push("UIVertical", -1f);
            MenuFixture.Tap("UISubmit");
            Assert.False(hud.GetComponent<Canvas>().enabled);
            StepSeconds(2f);
            Assert.Equal(GameConstants.LVL_MAINMENU, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.False(GameService.isPaused);
        }
    }
}
