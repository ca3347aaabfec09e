using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a local cache of unlock states, indexed by trophy position in trophyCollection, and
/// refreshes it from the provider once stats arrive.
/// </summary>
public class TrophyManager : MonoBehaviour
{
	// configured container describing all possible trophies
	public TrophyCollection 		trophyCollection;
	
	// runtime achievement array
	private bool[] m_userAchievements;
	
	// is achievement array initialized
	private bool m_bAchievementsValid;

	// mapping between trophy ids and achievement names
	private Dictionary<TrophyIDS, string> trophyMap;

	public AchievementEvent achivementChanged;
	
	public class AchievementEvent : UnityEngine.Events.UnityEvent<string, bool> {}

	void Awake () {
		// Only one instance at a time
		if (GameService.trophyManager != null)
		{
			Destroy (gameObject);
			return;
		}
		else
		{
			GameService.trophyManager = this;

			// Unlock and Reset use the provider without a null check, so it must be set here
			// first.
			trophyProvider = PlatformFactory.CreateTrophyProvider ();
			achivementChanged = new AchievementEvent ();
			// Starts as defaults. AreTrophiesValid stays false until SyncGameAchievements
			// completes.
			m_userAchievements = trophyCollection.CreateDefaultAchievements();
		}
	}

	/// <summary>
	/// Built lazily, so callers get an array even before Awake has filled it.
	/// </summary>
	public bool[] GetUserAchievements () {
		if (m_userAchievements == null)
			m_userAchievements = trophyCollection.CreateDefaultAchievements();
		
		return m_userAchievements;
	}

	public bool AreTrophiesValid {
		get {return m_bAchievementsValid;}
	}

	public ITrophyProvider trophyProvider { get; set; }

	public void SynchronizeTrophies () {
		if (trophyProvider != null)
			trophyProvider.RequestTrophies ();
	}

	// check if trophy is already unlocked
	public bool IsTrophyUnlocked (TrophyIDS trophyID) {
		return IsTrophyUnlocked ((int)trophyID);
	}

	public bool IsTrophyUnlocked (string trophyID) {
		int trophyIndex = trophyCollection.GetTrophyIndex(trophyID);
		return IsTrophyUnlocked (trophyIndex);
	}

	public bool IsTrophyUnlocked (int trophyIndex) {
		bool[] achievements = GetUserAchievements ();
		return achievements[trophyIndex];
	}

	// attempt to unlock trophy
	public void UnlockTrophy (TrophyIDS trophyID) {
		UnlockTrophy ((int)trophyID);
	}

	public void UnlockTrophy (int trophyIndex) {
		// The cache is updated before the provider call, so IsTrophyUnlocked reports true even
		// when Steam is not initialized.
		m_userAchievements [trophyIndex] = true;
		trophyProvider.UnlockTrophy (trophyCollection.GetTrophy(trophyIndex), true);
	}

	// reset all in game achievements
	public void ResetAchievements () {
		// Only the provider is cleared here. The local cache keeps its values until the next sync
		// or status callback.
		for (int i = 0; i < trophyCollection.trophies.Count; ++i) {
			trophyProvider.ResetTrophy (trophyCollection.trophies [i]);
		}
	}

	public void OnTrophiesReceived () {
		SyncGameAchievements ();
	}
	
	public void OnTrophyStatusChanged (string trophy, bool status) {
		// update local cache
		bool[] achievements = GetUserAchievements();
		// The trophy name must map to an index within the cache.
		achievements [trophyCollection.GetTrophyIndex (trophy)] = status;
		
		// propagate notification if achivement changed
		if (achivementChanged != null)
			achivementChanged.Invoke (trophy, status);
	}

	// check current status of achievements
	// should only be called after initializing interfaces
	private void SyncGameAchievements () {
		// If the provider throws, m_bAchievementsValid is left unchanged and the cache may be
		// partly updated.
		try
		{
			bool[] achievements = GetUserAchievements();
			for (int i = 0; i < achievements.Length; ++i)
			{
				achievements[i] = trophyProvider.IsTrophyUnlocked (trophyCollection.GetTrophy(i));
			}
			
			m_bAchievementsValid = true;
		}
		catch (System.Exception ex)
		{
			dbg.LogException (ex);
			dbg.LogError ("Steam exception while initializing achievements");
		}
	}
}
