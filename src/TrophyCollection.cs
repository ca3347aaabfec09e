/*
 * Asset that holds the ordered trophy names. A trophy's index in the list is its slot in the bool
 * array from CreateDefaultAchievements, which starts with every slot false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/TrophyCollection")]
public class TrophyCollection : ScriptableObject {
    public List<string> trophies;

    public string GetTrophy(int trophyIndex)
    {
        return trophies[trophyIndex];
    }

    public int GetTrophyIndex(string trophyName)
    {
        // Returns -1 for a name not in the list.
        return trophies.IndexOf(trophyName);
    }

    public bool[] CreateDefaultAchievements()
    {
        return new bool[trophies.Count];
    }
}
