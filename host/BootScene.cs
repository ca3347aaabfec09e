/*
 * Builds the boot scene's objects in code. It creates an optional SteamManager and a Services
 * object carrying the save, stats, trophy, controller and event managers. It adds an EventSystem
 * and a Canvas holding two splash screens and hidden loading and load-error panels. The
 * FirstSceneController is wired to all of these and told which level to load next. A
 * FirstSceneLoader is created last and pointed at that controller. Small helpers each create a
 * named child under a parent transform, and SetField fills SaveManager's non-public fields by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The objects of the game's boot scene (build index 0), with the fewest objects that let them
    /// run: the services, the splash screens, the load error and loading panels, and the loader.
    /// </summary>
    public static class BootScene
    {
        // The save files' AES password and salt, which the scene hands to SaveManager.
        public static readonly byte[] CryptoBytes = System.Text.Encoding.ASCII.GetBytes("boot-scene-save-password");
        public static readonly byte[] CryptoKey = System.Text.Encoding.ASCII.GetBytes("boot-scene-salt");

        /// <summary>
        /// Builds scene 0. withSteam puts SteamManager in the scene, as the game has it.
        /// </summary>
        public static FirstSceneController Build(bool withSteam)
        {
            // The same flag also switches on cloud saving below, so cloud saves exist only in the
            // Steam build of the scene.
            if (withSteam)
            {
                new GameObject("SteamManager").AddComponent<SteamManager>();
            }

            var services = new GameObject("Services");
            var save = services.AddComponent<SaveManager>();
            save.useCloudSave = withSteam;
            // These fields are reached by reflection, so renaming them in SaveManager breaks this
            // call at run time rather than at compile time.
            SetField(save, "cryptoBytes", CryptoBytes);
            SetField(save, "cryptoKey", CryptoKey);

            var stats = ScriptableObject.CreateInstance<StatsCollection>();
            // The collection gets one integer statistic per name, in this order.
            foreach (string name in new[] { "DEADS", "KILLS", "ROLLS", "DASH" })
            {
                stats.stats.Add(new Statistic { name = name, type = Statistic.Type.INT });
            }
            services.AddComponent<StatsManager>().statsCollection = stats;

            var trophies = ScriptableObject.CreateInstance<TrophyCollection>();
            // Every name of TrophyIDS becomes a trophy, so adding an enum member adds a trophy
            // here with no other change.
            trophies.trophies = new List<string>(Enum.GetNames(typeof(TrophyIDS)));
            services.AddComponent<TrophyManager>().trophyCollection = trophies;

            services.AddComponent<ControllerManager>();
            services.AddComponent<EventDispatcher>();
            // The input module is what lets the error panel's buttons be selected and clicked.
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var controller = new GameObject("FirstSceneController").AddComponent<FirstSceneController>();
            controller.sceneToLoad = GameConstants.LVL_MAINMENU;
            // The Publisher splash comes first in the array.
            controller.splashList = new[]
            {
                Splash(canvas.transform, "Publisher"),
                Splash(canvas.transform, "Studio")
            };

            // Panel returns its CanvasGroup on an object that is already inactive, so both panels
            // start hidden.
            controller.loadingCanvasGroup = Panel(canvas.transform, "Loading", "Loading...");
            controller.errorCanvasGroup = Panel(canvas.transform, "LoadError", "The saved games could not be read.");
            Button retry = MakeButton(controller.errorCanvasGroup.transform, "Retry", controller.LoadError_Retry);
            Button cont = MakeButton(controller.errorCanvasGroup.transform, "Continue", controller.LoadError_Continue);
            // Explicit navigation links Retry down to Continue and Continue back up, so
            // directional input moves only between these two buttons.
            retry.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = cont };
            cont.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = retry };
            // Retry takes focus each time the error panel is enabled.
            controller.errorCanvasGroup.gameObject.AddComponent<UISetFocusOnEnable>().elementWithFocus = retry.gameObject;

            var loader = new GameObject("FirstSceneLoader").AddComponent<FirstSceneLoader>();
            loader.sceneController = controller;
            return controller;
        }

        /// <summary>
        /// Each splash fades its own CanvasGroup, with fade-in and fade-out of 0.5 each and a
        /// duration of 1.
        /// </summary>
        static SplashScreen Splash(Transform parent, string text)
        {
            var go = new GameObject("Splash " + text);
            go.transform.SetParent(parent, false);
            var splash = go.AddComponent<SplashScreen>();
            splash.groupToFade = go.AddComponent<CanvasGroup>();
            splash.duration = 1f;
            splash.fadeinTime = 0.5f;
            splash.fadeoutTime = 0.5f;
            AddText(go.transform, text);
            return splash;
        }

        /// <summary>
        /// The object is deactivated before the CanvasGroup is added.
        /// </summary>
        static CanvasGroup Panel(Transform parent, string name, string text)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            AddText(go.transform, text);
            go.SetActive(false);
            return go.AddComponent<CanvasGroup>();
        }

        /// <summary>
        /// The label is both the object's name and the text shown on it.
        /// </summary>
        static Button MakeButton(Transform parent, string label, UnityEngine.Events.UnityAction onClick)
        {
            var go = new GameObject(label);
            go.transform.SetParent(parent, false);
            var button = go.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            AddText(go.transform, label);
            return button;
        }

        static void AddText(Transform parent, string text)
        {
            var go = new GameObject("Text");
            go.transform.SetParent(parent, false);
            go.AddComponent<Text>().text = text;
        }

        /// <summary>
        /// Works on any instance field, public or not. When no field has that name, GetField
        /// returns null and the call throws a NullReferenceException.
        /// </summary>
        public static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
