/*
 * Stat provider that stores nothing, reads every stat as zero and ignores every request.
 */
using UnityEngine;

public class NullStatProviderImpl : IStatProvider
{
    public NullStatProviderImpl() { }

    ///
    /// Implements IStatProvider.GetIntStat
    ///
    public int GetIntStat(string statName)
    {
        // Any name, known or not, reads as 0.
        return 0;
    }

    ///
    /// Implements IStatProvider.GetFloatStat
    ///
    public float GetFloatStat(string statName)
    {
        return 0.0f;
    }

    ///
    /// Implements IStatProvider.SetIntStat
    ///
    public void SetIntStat(string statName, int value) { }

    ///
    /// Implements IStatProvider.SetFloatStat
    ///
    public void SetFloatStat(string statName, float value) { }

    ///
    /// Implements IStatProvider.RequestStats
    ///
    public void RequestStats() { }
}
