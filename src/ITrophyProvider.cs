/// <summary>
/// Platform achievements.
/// </summary>
public interface ITrophyProvider
{
    /// <summary>
    /// Each trophy is identified by its name string.
    /// </summary>
    void UnlockTrophy(string trophy, bool unlocked);
    bool IsTrophyUnlocked(string trophy);
    void RequestTrophies();
    void ResetTrophy(string trophy);
}
