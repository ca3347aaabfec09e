public static class PlatformFactory
{
    /// <summary>
    /// Always returns the Steam providers; the null ones are not chosen here.
    /// </summary>
    public static ITrophyProvider CreateTrophyProvider()
    {
        return new SteamManager.TrophyProvider();
    }

    public static IStatProvider CreateStatsProvider()
    {
        return new SteamManager.StatProvider();
    }

}
