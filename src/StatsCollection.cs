/*
 * Asset that lists stat definitions; CreateUserStatsDefault builds a zeroed per-user copy of them.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class StatsCollection : ScriptableObject
{
    public List<Statistic> stats;

    public UserStatistics CreateUserStatsDefault()
    {
        return new UserStatistics(stats);
    }
}
