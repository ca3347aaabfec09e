public static class PlatformFactory
{
    /// <summary>
    /// The Steam providers while Steam is running; the null ones otherwise.
    /// </summary>
    public static ITrophyProvider CreateTrophyProvider()
    {
        return SteamRunning() ? (ITrophyProvider)new SteamManager.TrophyProvider() : new NullTrophyProvider();
    }

    public static IStatProvider CreateStatsProvider()
    {
        return SteamRunning() ? (IStatProvider)new SteamManager.StatProvider() : new NullStatProviderImpl();
    }

    static bool SteamRunning()
    {
        return UnityEngine.Object.FindObjectOfType<SteamManager>() != null && SteamManager.Initialized;
    }

}
