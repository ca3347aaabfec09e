using System;
using BeautifyEffect;
using Host;
using Rewired.UI.ControlMapper;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// The main menu scene (build index 1) over the boot services, as the scene holds it: the event system, the
    /// menu canvas with its UIMainMenuManager, fade and screens (main, options, create game with three slots, load
    /// game, audio, graphics, brightness, language), the camera with its quality and brightness components, the
    /// UI sound player and the control mapper. Also the intro scene (2), marker scenes for the levels and the
    /// "UI/LoadingPage" prefab.
    /// </summary>
    public sealed class MenuFixture
    {
        public SaveManager Save;
        public UIMainMenuManager Manager;
        public Canvas Canvas;
        public Image Fade;
        public UIMainMenu Main;
        public UIMenuScreen Options;
        public UICreateGameScreen Create;
        public UILoadGameScreen Load;
        public UIOptionsAudio Audio;
        public UIOptionsGraphics Graphics;
        public UIOptionsBrightness Brightness;
        public UILanguageMenu Language;
        public ControlMapper Mapper;
        public AudioSource Sound;
        public Beautify Beautify;
        public CameraPerfSettings CameraSettings;
        public Material BrightnessMat;

        // The boot scene's lasting services: SaveManager with its key bytes, ControllerManager, Rewired's manager.
        public static SaveManager Services()
        {
            SaveManager save = null;
            // The services are built in one build step, then one frame runs so they have started
            // before the SaveManager is handed out.
            Engine.Build(() =>
            {
                var services = new GameObject("Services");
                save = services.AddComponent<SaveManager>();
                save.useCloudSave = false;
                // Private fields set by name; the strings must follow any rename in SaveManager.
                BootScene.SetField(save, "cryptoBytes", BootScene.CryptoBytes);
                BootScene.SetField(save, "cryptoKey", BootScene.CryptoKey);
                services.AddComponent<ControllerManager>();
                services.AddComponent<Rewired.InputManager>();
            });
            Engine.Step(1);
            return save;
        }

        // Writes a slot file through SaveManager, as a played game leaves it: mode 1 or 2, then the given values.
        public static void SeedSlot(int slot, int mode, Action<SaveGameData> fill = null)
        {
            SaveManager save = GameService.saveManager;
            // The slot is chosen first, since CreateNewNormal and Save take no slot.
            save.SetCurrentSlot(slot);
            save.CreateNewNormal();
            // The mode is set after CreateNewNormal, so mode 2 survives the normal defaults.
            save.GetSlotData(slot).gameMode = mode;
            // fill sees the freshly created game data and may overwrite any of it before the
            // write.
            fill?.Invoke(save.context.gameData);
            save.Save();
        }

        // The scenes and the prefab that the menu and the intro load: markers for the levels, the loading page.
        public static void RegisterTargets()
        {
            foreach (int level in new[] { GameConstants.LVL_INTRO, GameConstants.LVL_GAME, GameConstants.LVL_NIGHTMARE })
            {
                int l = level;
                Engine.RegisterScene(l, "Level" + l, () => new GameObject("Level" + l));
            }
            Engine.RegisterPrefab("UI/LoadingPage", () =>
            {
                var page = new GameObject("LoadingPage");
                page.AddComponent<LevelLoader>();
                Label(page.transform, "Loading");
                return page;
            });
        }

        // Services (unless already built), targets, then scene 1 loaded and started.
        public static MenuFixture Start()
        {
            // Existing services are kept, so a test that built them and seeded slots first keeps
            // its slots.
            if (GameService.saveManager == null)
            {
                Services();
            }
            RegisterTargets();
            var menu = new MenuFixture { Save = GameService.saveManager };
            // Build runs when the scene loads, not here; the fields fill in only after LoadScene.
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", menu.Build);
            Engine.LoadScene(GameConstants.LVL_MAINMENU);
            return menu;
        }

        void Build()
        {
            var es = new GameObject("EventSystem");
            es.AddComponent<EventSystem>();
            es.AddComponent<StandaloneInputModule>();

            // The tag lets Camera.main find this camera.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();
            camera.AddComponent<AudioListenerSettings>();
            Beautify = camera.AddComponent<Beautify>();
            CameraSettings = camera.AddComponent<CameraPerfSettings>();
            CameraSettings.beautify_component = Beautify;
            CameraSettings.postprocess_component = camera.AddComponent<PostProcessingBehaviour>();
            CameraSettings.B_low = ScriptableObject.CreateInstance<BeautifyProfile>();
            CameraSettings.B_medium = ScriptableObject.CreateInstance<BeautifyProfile>();
            CameraSettings.B_high = ScriptableObject.CreateInstance<BeautifyProfile>();
            // Set by field name; the string must match CameraPerfSettings.
            BootScene.SetField(CameraSettings, "Dof_Target", camera);
            camera.AddComponent<BrightnessContrastGamma>();

            var player = new GameObject("UISound").AddComponent<UIPlaySound>();
            BootScene.SetField(player, "audioSource", Sound = player.gameObject.AddComponent<AudioSource>());
            var sounds = ScriptableObject.CreateInstance<UISounds>();
            // One clip serves all four move directions.
            sounds.up = sounds.down = sounds.left = sounds.right = Clip("move");
            sounds.confirm = Clip("confirm");
            sounds.cancel = Clip("cancel");
            sounds.select = Clip("select");

            Mapper = new GameObject("ControlMapper").AddComponent<ControlMapper>();

            Canvas = new GameObject("Menu").AddComponent<Canvas>();
            Manager = Canvas.gameObject.AddComponent<UIMainMenuManager>();
            var fade = Canvas.gameObject.AddComponent<CanvasFade>();
            fade.image = Fade = HudFixture.Child<Image>(Canvas.transform, "Fade");
            var controls = Canvas.gameObject.AddComponent<ShowControlMapper>();
            controls.menuManager = Manager;
            controls.controlMapper = Mapper;
            Localized(Canvas.transform, "#BTN_CANCEL");

            // Main is built first so the other screens can name it as their back screen; the
            // option pages go back to Options.
            Main = Screen<UIMainMenu>("Main", null, sounds);
            Options = Screen<UIMenuScreen>("Options", Main, sounds);
            Create = Screen<UICreateGameScreen>("Create", Main, sounds);
            Load = Screen<UILoadGameScreen>("Load", Main, sounds);
            Audio = Screen<UIOptionsAudio>("Audio", Options, sounds);
            Graphics = Screen<UIOptionsGraphics>("Graphics", Options, sounds);
            Brightness = Screen<UIOptionsBrightness>("Brightness", Options, sounds);
            Language = Screen<UILanguageMenu>("Language", Options, sounds);
            Manager.firstActiveScreen = Main;

            // Column returns its first item, so "New game" takes the first focus.
            Main.firstElementWithFocus = Column(
                Button(Main.transform, "New game", () => Manager.ActivateScreen(Create)),
                Main.btnLoadGame = Button(Main.transform, "Load game", () => Manager.ActivateScreen(Load)),
                Button(Main.transform, "Options", () => Manager.ActivateScreen(Options)),
                Button(Main.transform, "Quit", Manager.QuitTheGame));

            Options.firstElementWithFocus = Column(
                Button(Options.transform, "Audio", () => Manager.ActivateScreen(Audio)),
                Button(Options.transform, "Graphics", () => Manager.ActivateScreen(Graphics)),
                Button(Options.transform, "Brightness", () => Manager.ActivateScreen(Brightness)),
                Button(Options.transform, "Language", () => Manager.ActivateScreen(Language)),
                Button(Options.transform, "Controls", controls.ShowControlMenu));

            BuildCreate();
            Load.slots = Slots(Load.transform);
            Load.firstElementWithFocus = Load.slots[0];

            // Volume runs from 0 to 100, brightness from 0 to 1.
            Audio.audioVolume = Slider(Audio.transform, "Volume", 0f, 100f);
            Audio.firstElementWithFocus = Audio.audioVolume;
            Brightness.brightness = Slider(Brightness.transform, "Brightness", 0f, 1f);
            Brightness.firstElementWithFocus = Brightness.brightness;
            Brightness.testBrightnessMat = BrightnessMat = new Material(Shader.Find("Standard"));
            Graphics.firstElementWithFocus = Column(
                Graphics.resolutions = Spinner(Graphics.transform, "Resolution"),
                Graphics.fullScreen = Spinner(Graphics.transform, "Fullscreen"),
                Graphics.quality = Spinner(Graphics.transform, "Quality"));
            Language.firstElementWithFocus = Language.language = Spinner(Language.transform, "Language");
        }

        void BuildCreate()
        {
            Create.helpBox = Label(Create.transform, "Choose a slot");
            Create.slotGroup = HudFixture.Child<CanvasGroup>(Create.transform, "Slots");
            Create.slots = Slots(Create.slotGroup.transform);
            Create.firstElementWithFocus = Create.slots[0];

            Create.newGameMenu = new GameObject("NewGame");
            Create.newGameMenu.transform.SetParent(Create.transform, false);
            // The new-game choice and the confirm prompt start hidden inside the create screen.
            Create.newGameMenu.SetActive(false);
            Column(
                Create.createNormalMode = Button(Create.newGameMenu.transform, "Normal", Create.CreateGame_NewNormalMode),
                Create.createNightmareMode = Button(Create.newGameMenu.transform, "Nightmare", Create.CreateGame_NewNightmareMode));
            Create.nightmareDisabledeHelp = Label(Create.newGameMenu.transform, "Finish a game to unlock");
            Create.nightmareSelectHelp = Label(Create.transform, "Choose a finished game");

            Create.confirmMenu = new GameObject("Confirm");
            Create.confirmMenu.transform.SetParent(Create.transform, false);
            Create.confirmMenu.SetActive(false);
            Label(Create.confirmMenu.transform, "Overwrite?");
            Column(
                Button(Create.confirmMenu.transform, "Yes", Create.DeleteSlot_Confirm),
                Create.defaultConfirmButton = Button(Create.confirmMenu.transform, "No", Create.DeleteSlot_Cancel));
        }

        T Screen<T>(string name, UIMenuScreen back, UISounds sounds) where T : UIMenuScreen
        {
            var screen = HudFixture.Child<T>(Canvas.transform, name);
            // Each screen gets a CanvasGroup and starts inactive; the manager opens
            // firstActiveScreen.
            screen.gameObject.AddComponent<CanvasGroup>();
            screen.back = back;
            screen.sounds = sounds;
            screen.gameObject.SetActive(false);
            return screen;
        }

        // Three slot cards, linked left and right in a ring, each with its empty placeholder and its info card.
        static UISaveSlot[] Slots(Transform parent)
        {
            var slots = new UISaveSlot[3];
            for (int i = 0; i < 3; i++)
            {
                var slot = slots[i] = HudFixture.Child<UISaveSlot>(parent, "Slot" + i);
                slot.emptySlot = HudFixture.Child<RectTransform>(slot.transform, "Empty");
                Localized(slot.emptySlot, "#EMPTY");
                var info = slot.slotInfo = HudFixture.Child<RectTransform>(slot.transform, "Info");
                slot.mode = Label(info, "");
                slot.playTime = Label(info, "");
                slot.numFragments = Label(info, "");
                slot.checkpointImage = HudFixture.Child<RawImage>(info, "Checkpoint");
                slot.diamondKey = HudFixture.Child<Image>(info, "Diamond");
                slot.squareKey = HudFixture.Child<Image>(info, "Square");
                slot.polygonKey = HudFixture.Child<Image>(info, "Polygon");
                // One echo image per entry of GameConstants.ECHOES.
                slot.echoes = new Graphic[GameConstants.ECHOES.Length];
                for (int e = 0; e < slot.echoes.Length; e++)
                {
                    slot.echoes[e] = HudFixture.Child<Image>(info, "Echo" + e);
                }
                slot.permadeath = HudFixture.Child<Image>(info, "Permadeath");
                Label(slot.permadeath.transform, "Permadeath");
                slot.border = HudFixture.Child<Image>(slot.transform, "Border");
                slot.missingPowerColor = Color.gray;
            }
            for (int i = 0; i < 3; i++)
            {
                // The ring wraps: slot 0 goes left to 2 and right to 1; slot 2 goes right to 0.
                slots[i].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = slots[(i + 2) % 3], selectOnRight = slots[(i + 1) % 3] };
            }
            return slots;
        }

        static UICustomSlider Slider(Transform parent, string label, float min, float max)
        {
            var slider = HudFixture.Child<UICustomSlider>(parent, label);
            slider.minValue = min;
            slider.maxValue = max;
            Label(slider.transform, label);
            return slider;
        }

        static UISpinner Spinner(Transform parent, string label)
        {
            var spinner = HudFixture.Child<UISpinner>(parent, label);
            Label(spinner.transform, label);
            // Set by field name; the second label shows the spinner's value.
            BootScene.SetField(spinner, "m_TextValue", Label(spinner.transform, ""));
            return spinner;
        }

        static Button Button(Transform parent, string label, UnityEngine.Events.UnityAction onClick)
        {
            var button = HudFixture.Child<Button>(parent, label);
            button.onClick.AddListener(onClick);
            // Every button plays a sound on moves in any direction.
            button.gameObject.AddComponent<UIPlaySoundOnMove>().eventMask = UIPlaySoundOnMove.MoveMask.All;
            Label(button.transform, label);
            return button;
        }

        // Lays the selectables out top to bottom with vertical navigation; returns the first.
        static Selectable Column(params Selectable[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                // Vertical navigation finds neighbours by position, so the 40-unit downward
                // spacing gives the up/down order.
                items[i].transform.localPosition = new Vector3(0f, -40f * i, 0f);
                items[i].navigation = new Navigation { mode = Navigation.Mode.Vertical };
            }
            // At least one item is needed; an empty call throws here.
            return items[0];
        }

        // One press of a button action, then the frame it is released.
        public static void Tap(string action)
        {
            InputDevice.Press(action);
            Engine.Step(2);
        }

        // One push of a UI axis (+1 right or up, -1 left or down), then back to rest.
        public static void Push(string axis, float value)
        {
            InputDevice.SetAxis(axis, value);
            Engine.Step(1);
            InputDevice.SetAxis(axis, 0f);
            Engine.Step(1);
        }

        public static Text Label(Transform parent, string text)
        {
            var label = HudFixture.Child<Text>(parent, "Text");
            label.text = text;
            return label;
        }

        static void Localized(Transform parent, string key)
        {
            Label(parent, "").gameObject.AddComponent<UILocalizeText>().key = key;
        }

        static AudioClip Clip(string name)
        {
            // 4410 mono samples at 44100 Hz make a clip of 0.1 s.
            return AudioClip.Create(name, 4410, 1, 44100, false);
        }

        // ---- the intro scene (2) ----

        public UniversalMediaPlayer Media;

        // Registers scene 2 as the intro: the video (lengthMs long) with one subtitle from 1 s to 3 s, the skip prompt on UISubmit.
        public static MenuFixture RegisterIntro(long lengthMs)
        {
            // A fixture of its own, in which only Media is filled in, once the scene loads.
            var intro = new MenuFixture();
            Engine.RegisterScene(GameConstants.LVL_INTRO, "Intro", () =>
            {
                var canvas = new GameObject("Intro").AddComponent<Canvas>();
                var screen = HudFixture.Child<RawImage>(canvas.transform, "Screen");
                intro.Media = HudFixture.Child<UniversalMediaPlayer>(canvas.transform, "Media");
                // The length is in milliseconds; the skip prompt shows after 2 s, the subtitle
                // from 1 s to 3 s.
                intro.Media.Length = lengthMs;
                intro.Media.RenderingObjects = new[] { screen.gameObject };
                var video = intro.Media.gameObject.AddComponent<UIVideoPlayer>();
                video.mediaPlayer = intro.Media;
                video.skipActionId = "UISubmit";
                video.skipBtnShowTime = 2f;
                video.skipButton = HudFixture.Child<UIGameActionIcon>(canvas.transform, "Skip");
                Label(video.skipButton.transform, "Skip");
                video.subtitleRect = new GameObject("Subtitles");
                video.subtitleRect.transform.SetParent(canvas.transform, false);
                video.subtitleText = Label(video.subtitleRect.transform, "");
                video.subTitles = ScriptableObject.CreateInstance<UISubtitleList>();
                video.subTitles.subList = new[] { new Subtitle { SubtitleId = "#TUT_LUCE_FIND", timeStart = 1f, timeEnd = 3f } };
                var player = canvas.gameObject.AddComponent<UIIntro>();
                player.videoPlayer = video;
                player.canvas = canvas;
            });
            return intro;
        }
    }
}
