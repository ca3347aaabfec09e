using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// The in-game HUD as the level canvas holds it: CharacterHud on a CanvasGroup with its stamina bar ("Fill"
    /// child), 24 hearts (UIPlayerHP with UIBlinkColor), the oil slider and refill ring, the interact and pickup
    /// prompts (glyph, message; the pickup one with its weapon card) and the two hand cards (name, icon, ability
    /// icon; the left one on its own CanvasGroup, dimmed to 0.5 for a two-handed weapon).
    /// </summary>
    public static class HudFixture
    {
        public static readonly Color Full = Color.red, Empty = Color.gray;

        // A HUD under parent (call inside Engine.Build, beside the player it mirrors).
        public static CharacterHud Hud(Transform parent = null)
        {
            var hud = Child<CharacterHud>(parent, "HUD");
            hud.gameObject.AddComponent<CanvasGroup>();
            Fill(hud);
            return hud;
        }

        static void Fill(CharacterHud hud)
        {
            Transform t = hud.transform;
            hud.staminaSlider = Child<RectTransform>(t, "Stamina");
            hud.staminaSlider.sizeDelta = new Vector2(300f, 20f);
            Child<Image>(hud.staminaSlider, "Fill");
            hud.playerHp = Hearts(t, 24);
            hud.lanternSlider = Child<Slider>(t, "Oil");
            hud.oilRefill = Child<Image>(t, "OilRefill");
            hud.interactAction = Prompt<UIContextAction>(t, "Interact");
            hud.equipWeaponAction = Prompt<UIContextWeaponAction>(t, "Pickup");
            PlayerFixture.Set(hud.equipWeaponAction, "m_info", WeaponCard(hud.equipWeaponAction.transform, "Card"));
            hud.leftHand = WeaponCard(t, "LeftHand");
            hud.leftHand.gameObject.AddComponent<CanvasGroup>();
            hud.rightHand = WeaponCard(t, "RightHand");
            hud.twoHandedLeftSlotAlpha = 0.5f;
        }

        // Hearts: count containers, each with its heart image, blinking while bleeding.
        public static UIPlayerHP Hearts(Transform parent, int count)
        {
            var hp = Child<UIPlayerHP>(parent, "Hearts");
            hp.fullColor = Full;
            hp.emptyColor = Empty;
            hp.slots_container = new GameObject[count];
            hp.slots = new Image[count];
            for (int i = 0; i < count; i++)
            {
                hp.slots_container[i] = new GameObject("Heart" + i);
                hp.slots_container[i].transform.SetParent(hp.transform, false);
                hp.slots[i] = Child<Image>(hp.slots_container[i].transform, "Image");
            }
            hp.blinkColor = Blink(hp.gameObject, hp.slots);
            return hp;
        }

        // A UIBlinkColor over targets: white to red along a linear curve, 0.5 s a blink.
        public static UIBlinkColor Blink(GameObject on, Graphic[] targets)
        {
            var blink = on.AddComponent<UIBlinkColor>();
            blink.targets = targets;
            blink.blinkPeriod = 0.5f;
            blink.normalColor = Color.white;
            blink.blinkColor = Color.red;
            blink.blinkCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            return blink;
        }

        // A weapon card: name, icon and ability icon.
        public static UIWeaponInfo WeaponCard(Transform parent, string name)
        {
            var card = Child<RectTransform>(parent, name).gameObject.AddComponent<UIWeaponInfo>();
            PlayerFixture.Set(card, "weaponName", Child<Text>(card.transform, "Name"));
            PlayerFixture.Set(card, "weaponIcon", Child<Image>(card.transform, "Icon"));
            PlayerFixture.Set(card, "specialIcon", Child<Image>(card.transform, "Ability"));
            return card;
        }

        static T Prompt<T>(Transform parent, string name) where T : UIContextAction
        {
            var prompt = Child<T>(parent, name);
            prompt.button = Child<Image>(prompt.transform, "Glyph");
            prompt.message = Child<Text>(prompt.transform, "Message");
            return prompt;
        }

        // The rest of the level's canvas the HUD tests read (run inside LevelFixture.Build's extra): the event system's
        // input module; blur and grayscale on the camera, off; the pause panel as a UIMenuManager with its
        // UIPauseMenu screen (Resume, Quit; cancel sound through the canvas's UIPlaySound); the inventory panel's
        // title; the tutorial popup (Popup); the companion's heart monitor,
        // which the game-over panel also hides; the game-over panel's developer message and its labelled controls
        // (Main menu, Continue) wired to UIPermaDeath.
        public static void Complete(LevelFixture.Level level)
        {
            UIController ui = level.ui;
            Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>().gameObject.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            level.camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
            level.camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = false;
            ui.gameObject.AddComponent<UIPlaySound>();

            var menu = ui.pauseMenuPanel.AddComponent<UIMenuManager>();
            var screen = Child<UIPauseMenu>(menu.transform, "PauseScreen");
            screen.gameObject.AddComponent<CanvasGroup>();
            screen.sounds = ScriptableObject.CreateInstance<UISounds>();
            screen.sounds.cancel = AudioClip.Create("Cancel", 4410, 1, 44100, false);
            screen.firstElementWithFocus = Button(screen.transform, "Resume", ui.ResumeGame);
            Button(screen.transform, "Quit", ui.QuitGame).transform.localPosition = new Vector3(0f, -40f, 0f);
            menu.firstActiveScreen = screen;
            screen.gameObject.SetActive(false);

            Label(ui.changeWeapon.transform, "Inventory");

            ui.tutorialPopup = Popup(ui.transform);
            level.gameOver.ariannaHUD = CompanionHud(ui.transform);
            UIPermaDeath gameOver = level.gameOver;
            Label(gameOver.developerMessage.transform, "Thanks for playing");
            Transform controls = gameOver.controls.transform;
            Label(controls.GetChild(0), "Main menu");
            controls.GetChild(0).GetComponent<Button>().onClick.AddListener(gameOver.ReturnToMainMenu);
            Label(controls.GetChild(1), "Continue");
            controls.GetChild(1).GetComponent<Button>().onClick.AddListener(gameOver.Continue);
            controls.GetChild(1).localPosition = new Vector3(0f, -40f, 0f);
        }

        // The companion's heart monitor: UIAriannaHUD over a UIAriannaHeartRate (graph, monitor; 60, 90 and 120
        // beats a minute above half, above a fifth and below a fifth of her lifeless time).
        public static UIAriannaHUD CompanionHud(Transform parent)
        {
            var hud = Child<UIAriannaHUD>(parent, "AriannaHUD");
            var rate = hud.heartRate = Child<UIAriannaHeartRate>(hud.transform, "HeartRate");
            rate.rawImage = Child<RawImage>(rate.transform, "Graph");
            rate.rateMonitor = Child<SWP_HeartRateMonitor>(rate.transform, "Monitor");
            rate.TextureWidth = 64;
            rate.TextureHeight = 32;
            rate.normalBPM = 60;
            rate.badBPM = 90;
            rate.critialBPM = 120;
            rate.badTimeThreshold = 0.5f;
            rate.criticalTimeThreshold = 0.2f;
            return hud;
        }

        // A tutorial popup, hidden: UISimpleDialog over a TextMeshPro text and a Close button that takes the focus
        // while it is open (UISetFocusOnEnable) and closes it.
        public static GameObject Popup(Transform parent)
        {
            var popup = Child<UISimpleDialog>(parent, "TutorialPopup").gameObject;
            Child<TMPro.TextMeshProUGUI>(popup.transform, "Text");
            var focus = popup.AddComponent<UISetFocusOnEnable>();
            focus.elementWithFocus = Button(popup.transform, "Close", focus.Close).gameObject;
            popup.SetActive(false);
            return popup;
        }

        public static Button Button(Transform parent, string label, UnityEngine.Events.UnityAction onClick)
        {
            var button = Child<Button>(parent, label);
            button.onClick.AddListener(onClick);
            Label(button.transform, label);
            return button;
        }

        public static Text Label(Transform parent, string text)
        {
            var label = Child<Text>(parent, "Label");
            label.text = text;
            return label;
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
