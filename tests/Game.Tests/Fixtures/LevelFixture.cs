using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// A level as its scene holds it: the player (PlayerFixture) with its LevelManager, DeadSystem and companion
    /// respawn marker, the companion (CompanionFixture), the "Default" checkpoint, the AIDirector, a main camera with
    /// v3rdPersonCamera, a jail linked to the checkpoint, and the in-game UI the level code calls (UIController with
    /// its CanvasFade, the HUD from HudFixture, action toast, end-cycle and game-over panels (the latter without its
    /// UIAriannaHUD), pause and weapon panels, chunk loader); over the boot services (SaveManager from SaveFixture,
    /// TrophyManager, EventDispatcher, ControllerManager, EventSystem).
    /// </summary>
    public static class LevelFixture
    {
        // What Build made, for the tests to drive and read (the UI is under a "Canvas").
        public sealed class Level
        {
            public LevelManager manager;
            public Teseo player;
            public Arianna companion;
            public RespawnPoint checkpoint;
            public Transform jail;
            public DeadSystem dead;
            public UIController ui;
            public CanvasFade fade;
            public UIEndCycle endCycle;
            public UIPermaDeath gameOver;
            public UIActionToast toast;
            public AIDirector director;
            public v3rdPersonCamera camera;
        }

        // Where Build puts the "Default" checkpoint; the player is built at the origin, the companion 2 m behind him.
        public static readonly Vector3 DefaultCheckpoint = new Vector3(10f, 0f, 0f);

        // The boot services a level reaches: a SaveManager in slot with an empty normal game (SaveFixture), then
        // BootObjects: the TrophyManager over every TrophyIDS, the EventDispatcher, the ControllerManager, the EventSystem.
        public static SaveManager Services(int slot = 0)
        {
            SaveManager save = SaveFixture.NewNormalGame(slot);
            BootObjects();
            return save;
        }

        // The other boot services (e.g. after SaveFixture.Restart), on one object that ControllerManager keeps across loads.
        public static void BootObjects()
        {
            Engine.Build(() =>
            {
                var services = new GameObject("BootServices");
                var trophies = ScriptableObject.CreateInstance<TrophyCollection>();
                trophies.trophies = new System.Collections.Generic.List<string>(System.Enum.GetNames(typeof(TrophyIDS)));
                services.AddComponent<TrophyManager>().trophyCollection = trophies;
                services.AddComponent<EventDispatcher>();
                services.AddComponent<ControllerManager>();
                services.AddComponent<EventSystem>();
            });
        }

        // The level's objects, awake but not started (LevelManager disabled, as PlayerFixture leaves it); extra
        // runs inside the same build, before anything wakes. Call inside a scene builder or on its own.
        public static Level Build(System.Action<Level> extra = null)
        {
            var level = new Level();
            Engine.Build(() =>
            {
                level.player = PlayerFixture.Build(Vector3.zero, withCompanion: false);
                level.companion = CompanionFixture.Build(level.player, new Vector3(0f, 0f, -2f));
                level.manager = Object.FindObjectOfType<LevelManager>();
                level.dead = level.manager.deadSystem;
                level.camera = Camera.main.gameObject.AddComponent<v3rdPersonCamera>();
                level.checkpoint = Checkpoint("Default", DefaultCheckpoint);
                level.jail = Jail(new Vector3(20f, 0f, 20f));
                level.checkpoint.gameObject.AddComponent<JailLink>().nearestJail = level.jail;
                level.director = new GameObject("AIDirector").AddComponent<AIDirector>();
                Variables(level.manager);
                Ui(level);
                extra?.Invoke(level);
            });
            return level;
        }

        // Build, then start the level as InitLevelInEditor does (LevelManager enabled with no loader) and run
        // until the fade-in has ended (2 s).
        public static Level Start(System.Action<Level> extra = null)
        {
            Level level = Build(extra);
            level.manager.enabled = true;
            Engine.Step(120);
            return level;
        }

        // Registers the "UI/LoadingPage" prefab: its LevelLoader (at least 1 s on screen) with a progress Slider and a
        // spinning Image, and a "Loading" text.
        public static void LoadingPage()
        {
            Engine.RegisterPrefab("UI/LoadingPage", () =>
            {
                var page = new GameObject("LoadingPage");
                page.AddComponent<Canvas>();
                page.AddComponent<AudioListener>();
                var loader = page.AddComponent<LevelLoader>();
                loader.minTimeOnScreen = 1f;
                loader.spinSpeed = 5f;
                loader.loadingProgress = HudFixture.Child<Slider>(page.transform, "Progress");
                loader.loadingIndicator = HudFixture.Child<Image>(page.transform, "Spinner");
                HudFixture.Child<Text>(page.transform, "Text").text = "Loading";
                return page;
            });
        }

        // A checkpoint (tag Respawn) named and keyed id at position, children "player" there and "arianna" 1 m behind.
        public static RespawnPoint Checkpoint(string id, Vector3 position)
        {
            var go = new GameObject(id) { tag = "Respawn" };
            go.transform.position = position;
            var point = go.AddComponent<RespawnPoint>();
            point.uniqueID = id;
            new GameObject("player").transform.SetParent(go.transform, false);
            var arianna = new GameObject("arianna").transform;
            arianna.SetParent(go.transform, false);
            arianna.localPosition = new Vector3(0f, 0f, -1f);
            return point;
        }

        // A jail at position: children "Cage/jailTransform" (where she is held) and "jailOut" 2 m in front.
        public static Transform Jail(Vector3 position)
        {
            var jail = new GameObject("Jail").transform;
            jail.position = position;
            var cage = new GameObject("Cage").transform;
            cage.SetParent(jail, false);
            new GameObject("jailTransform").transform.SetParent(cage, false);
            var exit = new GameObject("jailOut").transform;
            exit.SetParent(jail, false);
            exit.localPosition = new Vector3(0f, 0f, 2f);
            return jail;
        }

        // Fails the test when the game logged an exception since the engine's reset.
        public static void NoExceptions()
        {
            Xunit.Assert.DoesNotContain(Engine.LogLines, l => l.StartsWith("[Exception]"));
        }

        // The player's death as the game runs it: health to zero, then the end of the death animation (2 s).
        public static void Kill(Teseo player)
        {
            player.currentHealth = 0;
            player.CheckHealth();
            Engine.Step(1);
            player.animator.Play("Dead");
            Engine.Step(130);
        }

        // The variables the level reads by index (which fails on a missing key): the progression globals (counters,
        // runes, radar, one ACT_* flag per PlayerAction) and the level variables of the trophy checks and endings,
        // all zero or false unless PlayerFixture set them.
        static void Variables(LevelManager manager)
        {
            var globals = ((ProgressionData)PlayerFixture.Get(manager, "progressionData")).variables;
            foreach (string key in new[] { "CYCLE_COUNT", "ARIANNA_DEAD", "STELE_CRITICAL", "STELE_STUN", "STELE_DOWN", "STELE_BLEEDING", "STELE_VORPAL" })
                globals.Set(key, 0);
            globals.Set("ARIANNA_RADAR", false);
            foreach (string action in System.Enum.GetNames(typeof(PlayerAction)))
                if (action != "ACT_None" && !globals.Keys.Contains(action)) globals.Set(action, false);
            VariantDict locals = manager.GetLevelVariables();
            foreach (string key in new[] { "Fragment", "DialoghiStrega", "DialoghiImpiccato", "DialoghiSacerdotessa", "DialoghiPorta", "DialoghiRe", "DialoghiHunter", "DialoghiBlackSmith",
                "COSTA_MINIBOSS_CIMITERO", "DUNGEON1_MINIBOSS", "DUNGEON2_MINIBOSS", "DUNGEON3_MINIBOSS", "CRIPTARE_KING", "MONTAGNE_GIGANTE", "FORESTA_GIGANTE", "CITTA_GIGANTE" })
                locals.Set(key, 0);
            foreach (string key in new[] { "Echo1", "Echo2", "Echo3", "Echo4", "BookRead_1", "BookRead_2", "BookRead_3", "BookRead_4", "BookRead_5", "BookRead_6", "BookRead_7", "FINAL_BOSS" })
                locals.Set(key, false);
        }

        static void Ui(Level level)
        {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            var fadeImage = HudFixture.Child<Image>(canvas.transform, "Fade");
            level.fade = canvas.AddComponent<CanvasFade>();
            level.fade.image = fadeImage;
            level.fade.fadeInTime = 0.5f;
            level.manager.canvas = canvas.GetComponent<Canvas>();
            level.manager.fadeComponent = level.fade;

            level.ui = canvas.AddComponent<UIController>();
            level.ui.hud = HudFixture.Hud(canvas.transform);
            level.ui.changeWeapon = new GameObject("ChangeWeapon");
            level.ui.changeWeapon.transform.SetParent(canvas.transform, false);
            level.ui.pauseMenuPanel = new GameObject("Pause");
            level.ui.pauseMenuPanel.transform.SetParent(canvas.transform, false);

            level.toast = HudFixture.Child<UIActionToast>(canvas.transform, "ActionToast");
            PlayerFixture.Set(level.toast, "icon", HudFixture.Child<UIGameActionIcon>(level.toast.transform, "Icon"));
            PlayerFixture.Set(level.toast, "message", HudFixture.Child<Text>(level.toast.transform, "Message"));
            level.toast.gameObject.SetActive(false);
            level.ui.actionToast = level.toast;

            level.endCycle = HudFixture.Child<UIEndCycle>(canvas.transform, "EndCycle");
            level.endCycle.rateMonitor = HudFixture.Child<SWP_HeartRateMonitor>(level.endCycle.transform, "Monitor");
            level.endCycle.rawImage = HudFixture.Child<RawImage>(level.endCycle.transform, "Graph");
            level.endCycle.cycleText = HudFixture.Child<Text>(level.endCycle.transform, "Cycle");
            level.endCycle.cycleText.text = "Cycle";
            level.endCycle.TextureWidth = 64;
            level.endCycle.TextureHeight = 32;
            level.endCycle.timeBeforeBip = 0.5f;
            level.endCycle.timeBeforeCycleCount = 0.5f;
            level.endCycle.timeBeforeFadeCycle = 0.5f;
            level.endCycle.timeFadeCycle = 0.5f;
            level.endCycle.gameObject.SetActive(false);
            level.ui.endCyclePanel = level.endCycle.gameObject;
            level.dead.uiTeseoDead = level.endCycle;

            level.gameOver = HudFixture.Child<UIPermaDeath>(canvas.transform, "GameOver");
            level.gameOver.timeBeforeRestart = 1f;
            level.gameOver.timeBeforeRestart2 = 1f;
            level.gameOver.background = new GameObject("Background");
            level.gameOver.gameOverText = HudFixture.Child<Text>(level.gameOver.transform, "GameOverText").gameObject;
            level.gameOver.gameOverText.GetComponent<Text>().text = "Game over";
            level.gameOver.developerMessage = new GameObject("DeveloperMessage");
            level.gameOver.controls = new GameObject("Controls");
            foreach (var g in new[] { level.gameOver.background, level.gameOver.developerMessage, level.gameOver.controls })
                g.transform.SetParent(level.gameOver.transform, false);
            HudFixture.Child<Button>(level.gameOver.controls.transform, "MainMenu");
            HudFixture.Child<Button>(level.gameOver.controls.transform, "Continue");
            level.ui.gameOverPanel = level.gameOver.gameObject;

            var chunkLoader = new GameObject("ChunkLoader").transform;
            chunkLoader.SetParent(canvas.transform, false);
            HudFixture.Child<Text>(chunkLoader, "Loader").text = "Loading";
            var tooltip = HudFixture.Child<RandomTooltip>(chunkLoader, "Tooltip");
            tooltip.tooltips = new[] { HudFixture.Child<Text>(tooltip.transform, "Tip").gameObject };
            tooltip.tooltips[0].GetComponent<Text>().text = "A tip";
            chunkLoader.Find("Loader").gameObject.SetActive(false);
            tooltip.gameObject.SetActive(false);

            level.dead.crowDeadIN = Crow("CrowDeadIn");
            level.dead.crowDeadOUT = Crow("CrowDeadOut");
            level.dead.crowRespawnOUT = Crow("CrowRespawnOut");
            level.dead.crowWaitBeforeLeave = 0.5f;
        }

        // A crow sequence: an empty Interactor under its own parent (DeadSystem moves the parent).
        static Interactor Crow(string name)
        {
            return HudFixture.Child<Interactor>(new GameObject(name).transform, "Sequence");
        }
    }
}
