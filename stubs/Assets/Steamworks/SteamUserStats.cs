// Stand-in for Steamworks.NET's SteamUserStats: stats and achievements kept in memory, results delivered as callbacks by RunCallbacks.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
        static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        static readonly List<string> unlockedSinceStore = new List<string>();
        static bool received;

        static ulong GameID { get { return new CGameID(SteamUtils.GetAppID()).m_GameID; } }

        // Stats are readable once the UserStatsReceived_t of a request has been delivered.
        public static bool RequestCurrentStats()
        {
            // Nothing is fetched: an OK reply is queued at once, whereas Steam's reply comes later
            // and can report a failure.
            CallbackDispatcher.Enqueue(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        // Called by RunCallbacks as it delivers a UserStatsReceived_t.
        internal static void MarkReceived()
        {
            received = true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!received || pchName == null) { return false; }
            // A name never set reads as 0 and still returns true, whereas Steamworks returns false
            // for a stat the app does not define.
            intStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            if (!received || pchName == null) { return false; }
            floatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!received || pchName == null) { return false; }
            intStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (!received || pchName == null) { return false; }
            floatStats[pchName] = fData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!received || pchName == null) { return false; }
            achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            // Any name is accepted, whereas Steamworks refuses an achievement the app does not
            // define.
            if (!received || pchName == null) { return false; }
            bool was;
            achievements.TryGetValue(pchName, out was);
            achievements[pchName] = true;
            if (!was && !unlockedSinceStore.Contains(pchName))
            {
                unlockedSinceStore.Add(pchName);
            }
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!received || pchName == null) { return false; }
            achievements[pchName] = false;
            unlockedSinceStore.Remove(pchName);
            return true;
        }

        // Queues UserStatsStored_t and one UserAchievementStored_t per achievement unlocked since the last store.
        public static bool StoreStats()
        {
            if (!received) { return false; }
            CallbackDispatcher.Enqueue(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            foreach (string name in unlockedSinceStore)
            {
                CallbackDispatcher.Enqueue(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
            }
            unlockedSinceStore.Clear();
            return true;
        }
    }
}
