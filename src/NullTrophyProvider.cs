/*
 * Trophy provider that keeps no state: every trophy reads as locked, and unlock, reset and sync
 * requests do nothing.
 */
using UnityEngine;

public class NullTrophyProvider : ITrophyProvider
{
    public NullTrophyProvider() { }

    ///
    /// Implements ITrophyProvider.UnlockTrophy
    ///
    public void UnlockTrophy(string trophy, bool unlocked) { }

    ///
    /// Implements ITrophyProvider.IsTrophyUnlocked
    ///
    public bool IsTrophyUnlocked(string trophy)
    {
        // Always false, so no trophy ever counts as unlocked.
        return false;
    }

    ///
    /// Implements ITrophyProvider.RequestTrophies
    ///
    public void RequestTrophies() { }

    ///
    /// Implements ITrophyProvider.SynchronizeTrophies
    ///
    public void SynchronizeTrophies() { }

    /// Implements ITrophyProvider.ResetTrophy
    ///
    public void ResetTrophy(string trophy) { }
}
