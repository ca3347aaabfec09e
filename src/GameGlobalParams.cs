/*
 * Global gameplay limits and starting values, loaded once at startup from the Resources asset
 * GlobalParams.
 */
using UnityEngine;

public class GameGlobalParams : ScriptableObject
{
    private static GameGlobalParams _instance;

    public int MAX_PLAYER_HP_SLOTS = 20;
    public int MAX_PLAYER_RUNES = 20;
    public int MAX_PLAYER_SCROLLS = 20;


    public int START_PLAYER_HP = 1;
    public float START_PLAYER_STAMINA = 100f;

    public int MEDALLION_START_SLOTS = 3;
    public int MEDALLION_MAX_SLOTS = 5;


    [RuntimeInitializeOnLoadMethod]
    private static void LoadInstance()
    {
        if (_instance == null)
        {
            _instance = Resources.Load<GameGlobalParams>("GlobalParams");
        }

    }

    /// <summary>
    /// Returns the instance set by the startup load; this getter does not load anything itself.
    /// </summary>
    public static GameGlobalParams current
    {
        get
        {
            return _instance;
        }
    }
}
