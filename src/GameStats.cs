/*
 * Process-wide counters for gameplay statistics, keyed by the integer constants and created at
 * zero by the static constructor. Integer counters and the single float counter live in separate
 * dictionaries, and Inc picks one by the type of its value argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameStats
{
    public const int DEADS = 1;
    public const int KILLS = 2;
    public const int ROLLS = 3;
    public const int DASH = 4;
    public const int KILLEDBY_ENEMY = 5;
    public const int KILLEDBY_TRAP = 6;
    public const int KILLEDBY_SPELL = 7;
    public const int SECONDS_HAND_BY_HAND = 8;

    public static class StatType
    {
        /// <summary>
        /// StatType gives other names to the same IDs, so both names refer to one counter.
        /// </summary>
        public const int Death = DEADS;
        public const int TrapDeath = KILLEDBY_TRAP;
        public const int SpellDeath = KILLEDBY_SPELL;
        public const int NormalDeath = KILLEDBY_ENEMY;
        public const int Dash = DASH;
        public const int Roll = ROLLS;
        public const int Handbyhand = SECONDS_HAND_BY_HAND;
    }

    static GameStats()
    {
        // The indexer throws KeyNotFoundException for any ID missing from these tables, on Get as
        // well as on Inc.
        intCounters = new Dictionary<int, int>
        {
            { DEADS, 0 },
            { KILLS, 0 },
            { ROLLS, 0 },
            { DASH, 0 },
            { KILLEDBY_ENEMY, 0 },
            { KILLEDBY_TRAP, 0 },
            { KILLEDBY_SPELL, 0 }
        };

        floatCounters = new Dictionary<int, float>
        {
            { SECONDS_HAND_BY_HAND, 0 }
        };
    }

    public static int Get(int counter)
    {
        return intCounters[counter];
    }

    public static float GetFloat(int counter)
    {
        return floatCounters[counter];
    }

    public static void Inc(int counter, int value)
    {
        intCounters[counter] += value;
    }

    /// <summary>
    /// Inc(SECONDS_HAND_BY_HAND, 1) picks the int overload and looks that ID up in the int
    /// dictionary, which throws; a float such as 1f is needed to reach this overload.
    /// </summary>
    public static void Inc(int counter, float value)
    {
        floatCounters[counter] += value;
    }

    struct Event
    {
        public int eventType;
        public Vector3 Position;
    }

    struct EventAggregate
    {
        public int eventType;
        public int count;
        public Vector3 Position;
    }

    private static Dictionary<int, int> intCounters;
    private static Dictionary<int, float> floatCounters;
};
