/// <summary>
/// Platform user statistics.
/// </summary>
public interface IStatProvider
{
    /// <summary>
    /// Each statistic is addressed by its name string and typed as int or float.
    /// </summary>
    int GetIntStat(string statName);
    float GetFloatStat(string statName);
    void SetIntStat(string statName, int value);
    void SetFloatStat(string statName, float value);
    void RequestStats();
}
