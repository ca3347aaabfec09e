/*
 * Finds the sprite to show for an input action on the device a Rewired player last used. One map
 * asset is kept in a static field, loaded at startup and again on access while still unset. It
 * holds glyph sets for known joystick models by hardware GUID, a fallback joystick set, and
 * keyboard and mouse sets. GetInputActionSprite picks the controller, finds the element bound to
 * the action and reads the sprite keyed by that element's identifier name.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/UI/GlyphMap")]
public class ControllerGlyphMap : ScriptableObject
{
    [SerializeField]
    ControllerGlyphs[] joysticks;
    [SerializeField]
    ControllerGlyphs defaultJoystick;
    [SerializeField]
    ControllerGlyphs keyboard;
    [SerializeField]
    ControllerGlyphs mouse;



    private static ControllerGlyphMap _glyphMapInstance;

    /// <summary>
    /// If the startup load found nothing, each access while the field is null tries the load again.
    /// </summary>
    public static ControllerGlyphMap glyphMap
    {
        get
        {
            if (_glyphMapInstance == null)
            {
                LoadInstance();
            }

            return _glyphMapInstance;
        }
    }

    [RuntimeInitializeOnLoadMethod]
    public static void LoadInstance()
    {
        // A map already loaded in memory takes precedence over the Resources asset.
        _glyphMapInstance = FindObjectOfType<ControllerGlyphMap>();

        if (_glyphMapInstance == null)
        {
            _glyphMapInstance = Resources.Load<ControllerGlyphMap>("ControllerGlyphs/ControllerGlyphsMap");
        }
    }

    public ControllerGlyphs GetKeyboard()
    {
        return keyboard;
    }


    public static Sprite GetInputActionSprite(string actionName, int playerindex = 0)
    {
        // Rewired has no player data until it finishes initializing, so no sprite can be found
        // before then.
        if (!Rewired.ReInput.isReady)
        {
            return null;
        }

        Rewired.Player player = Rewired.ReInput.players.GetPlayer(playerindex);
        Rewired.Controller controller = player.controllers.GetLastActiveController();

        int nC = player.controllers.joystickCount;

        // With no joystick connected, keyboard glyphs are shown. With joysticks connected but none
        // used yet, the first joystick is shown.
        if (nC == 0)
        {
            controller = player.controllers.Keyboard;
        }
        else  if(nC > 0 && controller == null)
        {
            controller = player.controllers.Joysticks[0];
        }



        // Joystick glyphs depend on the device model; keyboard and mouse share the path below.
        if (controller.type == Rewired.ControllerType.Joystick)
        {
            ControllerGlyphs glyphMap = ControllerGlyphMap.glyphMap.FindControllerEntry(controller);
            if (glyphMap == null)
            {
                dbg.LogErrorFormat("Entry not found {0}", controller.name);
                return null;
            }

            Rewired.ActionElementMap map = player.controllers.maps.GetFirstElementMapWithAction(controller, actionName, false);

            if (map == null)
            {
                dbg.LogErrorFormat("Map not found for action {0} and controller {1}", actionName, controller.name);
                return null;
            }

            return glyphMap.glyphs[map.elementIdentifierName];
        }
        else
        {
            // For a non-joystick controller the keyboard binding wins; the mouse binding is used
            // only when the action has no keyboard binding.
            Rewired.ActionElementMap map = player.controllers.maps.GetFirstElementMapWithAction(Rewired.ControllerType.Keyboard, actionName, false);

            if (map != null)
            {
                return ControllerGlyphMap.glyphMap.keyboard.glyphs[map.elementIdentifierName];
            }

            map = player.controllers.maps.GetFirstElementMapWithAction(Rewired.ControllerType.Mouse, actionName, false);
            if (map == null)
            {
                return null;
            }
            return ControllerGlyphMap.glyphMap.mouse.glyphs[map.elementIdentifierName];
        }

        
    }

    public ControllerGlyphs FindControllerEntry(Rewired.Controller controller)
    {
        // Entries match on the hardware type GUID string, so all units of one model share an
        // entry, and unknown models get defaultJoystick.
        string guid = (controller as Rewired.Joystick).hardwareTypeGuid.ToString();

        for (int i = 0; i < joysticks.Length; i++)
        {
            if (joysticks[i].guid == guid)
            {
                return joysticks[i];
            }
        }

        return defaultJoystick;
    }

}
