// Stand-in for Steamworks.NET's value types: AppId_t, CGameID, CSteamID, EResult and the user-stats callback structs.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultNoConnection = 3,
        k_EResultInvalidParam = 8,
        k_EResultFileNotFound = 9,
        k_EResultLimitExceeded = 25
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
        public static explicit operator uint(AppId_t that) { return that.m_AppId; }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(ulong GameID)
        {
            m_GameID = GameID;
        }

        // An app's game id holds the app id in its low 24 bits (type "app" is 0).
        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId & 0xFFFFFFUL;
        }

        public static explicit operator CGameID(ulong value) { return new CGameID(value); }
        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        /// <summary>
        /// Any nonzero id counts as valid here, whereas Steamworks.NET's IsValid also checks the
        /// account type and universe packed into the id.
        /// </summary>
        public bool IsValid()
        {
            return m_SteamID != 0;
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }
}
