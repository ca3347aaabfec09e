using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

// Manages the Steamworks API
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The nested providers read it directly, so they assume
	/// a SteamManager exists.
	/// </summary>
	private static SteamManager s_instance;
	private static SteamManager Instance {
		get {
			// AddComponent runs Awake at once, and Awake assigns s_instance. The returned
			// component is therefore the one that becomes the instance.
			if (s_instance == null)
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			
			return s_instance;
		}
	}
	
	/// <summary>
	/// Static so it outlives the object. SteamAPI.Init must succeed at most once per session.
	/// </summary>
	private static bool s_EverInialized;
	
	private bool m_bInitialized;

	
	private List<IDisposable> callbacks;
	
	private CGameID gameID;
	
	private bool statsReceived { get; set; }
	private bool statsRequested { get; set; }
	private bool statsValid { get; set; }
	private bool achivementsValid { get; set; }
	/// <summary>
	/// Set whenever a stat or achievement changes. LateUpdate uploads the changes and clears the
	/// flag.
	/// </summary>
	private bool m_updateStats;
	
	public static bool Initialized { get { return Instance.m_bInitialized; } }
	
	// Our AppID.
	public uint AppID;
	
	/// <summary>
	/// Kept in a field so the delegate handed to native code stays referenced while it is
	/// registered.
	/// </summary>
	SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;
	
	/// <summary>
	/// Reads and writes go to the local stat cache. Writes only mark the stats dirty; the upload
	/// happens in LateUpdate.
	/// </summary>
	public class StatProvider : IStatProvider {
		
		public int GetIntStat(string statName)
		{
			int value = 0;
			SteamUserStats.GetStat(statName, out value);
			return value;
		}
		
		public float GetFloatStat(string statName)
		{
			float value = 0;
			SteamUserStats.GetStat(statName, out value );
			return value;
		}
		
		public void SetIntStat(string statName, int value)
		{
			SteamUserStats.SetStat(statName,value);
			s_instance.m_updateStats = true;
		}
		
		public void SetFloatStat(string statName, float value)
		{
			SteamUserStats.SetStat(statName, value);
			s_instance.m_updateStats = true;
		}
		
		public bool IsInitialized()
		{
			return s_instance.m_bInitialized;
		}
		
		public bool IsAvailable () {
			// return false if steam isnt initialized
			if (!s_instance.m_bInitialized)
				return false;
			
			// we already have steam id
			return SteamUser.GetSteamID ().IsValid ();
		}


		/// <summary>
		/// Sends at most one request until stats arrive. If RequestCurrentStats returns false,
		/// statsRequested stays false and a later call tries again.
		/// </summary>
		public void RequestStats () {
			if (s_instance.m_bInitialized && !s_instance.statsReceived && !s_instance.statsRequested)
				s_instance.statsRequested = SteamUserStats.RequestCurrentStats ();
		}
	}
	
	public class TrophyProvider : ITrophyProvider {
	
		/// <summary>
		/// With unlocked true, the achievement is set only if it reads as locked, so repeated
		/// unlocks don't mark the stats dirty. With false, it is cleared.
		/// </summary>
		public void UnlockTrophy (string trophy, bool unlocked) {
			if (!s_instance.m_bInitialized)
				return;

			if (unlocked) {
				bool alreadyUnlocked;
				// If the achievement can't be read, for example before stats are received, nothing
				// is set.
				if (!SteamUserStats.GetAchievement (trophy, out alreadyUnlocked) || alreadyUnlocked)
					return;

			// this achievement is currently locked, try to unlock it
			if (SteamUserStats.SetAchievement (trophy))
				s_instance.m_updateStats = true;
				
			} else {
				if (SteamUserStats.ClearAchievement (trophy))
					s_instance.m_updateStats = true;
			}
		}

		/// <summary>
		/// Returns false both when the trophy is locked and when its state can't be read.
		/// </summary>
		public bool IsTrophyUnlocked (string trophy) {
			if (!s_instance.m_bInitialized)
				return false;
			
			bool unlocked;
			if (SteamUserStats.GetAchievement (trophy, out unlocked))
				return unlocked;
			
			return false;
		}
		
		/// <summary>
		/// Issues the same request as StatProvider.RequestStats, because one callback delivers both
		/// stats and achievements.
		/// </summary>
		public void RequestTrophies () {
			if (s_instance.m_bInitialized && !s_instance.statsReceived && !s_instance.statsRequested)
				s_instance.statsRequested = SteamUserStats.RequestCurrentStats ();
		}
		
		public void ResetTrophy (string trophy) {
			if (!s_instance.m_bInitialized)
				return;

			SteamUserStats.ClearAchievement (trophy);
			s_instance.m_updateStats = true;
		}
	}

	
	/// <summary>
	/// Target for the warning hook. Messages are received and dropped.
	/// </summary>
	private static void SteamAPIDebugTextHook (int nSeverity, StringBuilder pchDebugText) {
	}

	void Awake () {
		// Only one instace of SteamManager at a time!
		if (s_instance != null) {
			// Only the first instance keeps running; any later one destroys itself.
			Destroy (gameObject);
			return;
		}
		// Assigned before the double-init check, so this object stays the instance even if the
		// exception is thrown.
		s_instance = this;
		
		if (s_EverInialized)
			throw new Exception ("Tried to Initialize the SteamAPI twice in one session!");
		
		// Mark this object as persistant
		DontDestroyOnLoad (gameObject);
		
		// Initialization
		if (!Packsize.Test ())
			dbg.LogError ("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
		
		if (!DllCheck.Test ())
			dbg.LogError ("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
		
		// RestartAppIfNecessary is the first native call, so a missing library shows up here as
		// DllNotFoundException.
		try {
			// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
			// Steam client and also launches this game again if the User owns it.
			if (SteamAPI.RestartAppIfNecessary (new AppId_t (AppID))) {
				Application.Quit ();
				return;
			}
		} catch (DllNotFoundException e) { // We catch this exception here, as it will be the first occurence of it.
			dbg.LogError ("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
			
			Application.Quit ();
			return;
		}
		
		// On failure m_bInitialized stays false and the Steam-dependent members do nothing.
		// s_EverInialized is left unset.
		m_bInitialized = SteamAPI.Init ();
		if (!m_bInitialized) {
			dbg.LogError ("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
			return;
		}

		s_EverInialized = true;
	}

	// This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
	 void OnEnable () {
		// After an assembly reload the statics are reset but this object survives, so the instance
		// is restored here.
		if (s_instance == null)
			s_instance = this;

		if (!m_bInitialized)
			return;

		// Registered only once; the null check stops repeated OnEnable calls from registering it
		// again.
		if (m_SteamAPIWarningMessageHook == null)
		{
			// Set up our callback to recieve warning messages from Steam.
			// You must launch with "-debug_steamapi" in the launch args to recieve warnings.
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}
	 }

	// OnDestroy gets called when the Scene gets changed and on exit.
	void OnDestroy () {
		// Duplicates destroyed in Awake must not clear the instance or shut down the API.
		if (s_instance != this)
			return;
		
		s_instance = null;
		
		if (!m_bInitialized)
			return;
		
		SteamAPI.Shutdown ();
	}
	
	void Start()
	{	
		statsReceived = false;
		statsRequested = false;
		statsValid = false;
		achivementsValid = false;
		
		if (m_bInitialized)
		{
			// Callbacks carry a game ID. This value is compared against it to drop results for
			// other games.
			gameID = new CGameID(SteamUtils.GetAppID());
			
			callbacks = new List<IDisposable>();
			
			callbacks.Add(  Callback<UserStatsStored_t>.Create(OnUserStatsStored));
			callbacks.Add(Callback<UserStatsReceived_t>.Create(OnUserStatsReceived));
			callbacks.Add(Callback<UserAchievementStored_t>.Create(OnAchievementStored));
			
			SteamUserStats.RequestCurrentStats();
		}
		else
		{
			// Set this weird gameID which is Value '0'. Which by their code does makes IsValid=False
			gameID = new CGameID((ulong)0);
		}
	}

	// This should only ever get called right before being destroyed, never again after (unless again from another OnDisable). You should never Disable the Steamworks Manager yourself.
	void OnDisable () {
		// Disposing unregisters the Steam callbacks. The list is then set to null, so a second
		// OnDisable does nothing.
		if (callbacks != null)
		{
			foreach(var c in callbacks)
			{
				c.Dispose();
			}
			
			callbacks.Clear();
			callbacks = null;
		}
	}

	// Runs every frame as long as the GameObject is enabled. Runs on the main thread. Does nothing unless the SteamAPI is initialized.
	void Update () {
		if (!m_bInitialized)
			return;

		// Run Steam client callbacks
		SteamAPI.RunCallbacks ();
	}
	
	void LateUpdate()
	{
		// Store pending stat and achievement changes; retried next frame if storing fails.
		if ( m_updateStats ) {
			// If StoreStats returns false the flag stays set, and the upload is tried again next
			// frame.
			m_updateStats = !SteamUserStats.StoreStats ();
		}
	}
	
	/* Callback handling */
	
	void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (gameID.m_GameID != pCallback.m_nGameID)
			return;

		// On any other result no flags change and the managers are not notified.
		if (pCallback.m_eResult == EResult.k_EResultOK)
		{
			statsValid = true;
			statsReceived = true;
			GameService.statsManager.OnStatsReceived();
			GameService.trophyManager.OnTrophiesReceived();
		}
	}
	
	
	void OnUserStatsStored(UserStatsStored_t	pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them

		if (gameID.m_GameID != pCallback.m_nGameID)
			return;
		
		if (pCallback.m_eResult == EResult.k_EResultOK)
			GameService.statsManager.OnStatsReceived();
		else if(pCallback.m_eResult == EResult.k_EResultInvalidParam)	// One or more stats we set broke a constraint. They've been reverted,
			dbg.LogError ("StoreStats - some failed to validate");			// and we don't set m_bStatsValid to false this time.
		else
			dbg.LogErrorFormat ("StoreStats - failed {0}", pCallback.m_eResult);
	}
	
	void OnAchievementStored(UserAchievementStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		
		if ((ulong)gameID != pCallback.m_nGameID)
			return;
		
		bool status;
		// An achievement without progress reports max 0 and counts as unlocked. For a progress
		// achievement, 3 of 10 gives false and 10 of 10 gives true.
		if ( pCallback.m_nMaxProgress == 0 )
			status = true; // unlocked
		else
			status = pCallback.m_nCurProgress >= pCallback.m_nMaxProgress;

		GameService.trophyManager.OnTrophyStatusChanged(pCallback.m_rgchAchievementName, status);
	}
}
