/*
 * Runs a level's setup, saving, loading and respawning on top of GameController. InitFSM caches
 * the saveable, pickable and respawnable objects, either from the world streamer's sectors or by
 * searching the scene. It then restores save data or a checkpoint, places the player and
 * companion, streams the start chunk, and only then hides the loading screen and re-enables input.
 * currentRespawnPoint is the shared state that ties together checkpoint saving and loading,
 * teleporting and RespawnCoroutine. Most Show methods display a tutorial toast only while a given
 * ActionFlags bit is clear or a runtime variable is false.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : GameController
{
	[SerializeField]
	private WeaponHolder weaponHolder;
	[SerializeField]
	private AIDirector aiDirector;
	public DeadSystem deadSystem;
	Teseo player;
	[Header("Debug")]
	public bool disableStartRespawn;
	public bool forceSector;
	public WorldSector startSector;
	public Transform bossBattles;
	RespawnPoint defaultCheckpoint;
	List<RespawnPoint> respawnPoints;
	RespawnPoint currentRespawnPoint;
	List<IRespawnHandler> respawnables;
	List<PickableObject> pickables;
	List<SaveObject> saveObjects;
	List<SaveWeapon> saveWeapons;
	public int saveLoadSlot = -1;

	protected override void OnAwake()
	{
		// Created once here. CacheRespawables later appends to it. The capacity of 256 is only a
		// starting size.
		respawnables = new List<IRespawnHandler>(256);
		currentRespawnPoint = null;
	}

	public override void RestartLevel()
	{
		// Starts the fade before the respawn coroutine. RespawnCoroutine calls FadeOut at its end,
		// so the two calls bracket the move to the checkpoint.
		fadeComponent.FadeIn();
		StartCoroutine(Restart());
	}

	IEnumerator Restart()
	{
		// Passes false, so the companion is only revived directly if it is lifeless. Otherwise it
		// goes down the dead-companion path in RespawnCoroutine.
		yield return StartCoroutine(RespawnCoroutine(false));
		if(UIController.current != null)
			UIController.current.OnGameRestart();
	}
				
	protected override IEnumerator InitFSM()
	{
		AudioManager.DisableGameSounds();
		player = Teseo.current;
		// Player input stays off until the player has been placed and the start chunk has loaded.
		// It is re-enabled near the end of this method.
		player.GetComponent<vThirdPersonInput>().enabled = false;
		yield return null;

		// Both caches must exist before loading. InternalLoadLevelData walks saveWeapons,
		// saveObjects and pickables, and LoadCheckpoint searches respawnPoints. If respawnPoints
		// were still null, currentRespawnPoint would stay null.
		CacheSaveables();
		CacheRespawables();

		//give time to initialize every component
		yield return new WaitForEndOfFrame();
		SaveDataContext saveData = GameService.saveManager.context;
		// A valid context restores all saved state, including the checkpoint. Otherwise
		// LoadCheckpoint alone picks the checkpoint, falling back to defaultCheckpoint when the
		// context lacks a "Checkpoint" key.
		if (!GameService.saveDisabled && SaveManager.IsContexValid(saveData))
		{
			InternalLoadLevelData(saveData);
			InitPlayerAndCompanion();
		}
		else
		{
			LoadCheckpoint(saveData);
			InitPlayerAndCompanion();
		}

		yield return new WaitForEndOfFrame();
		// Must follow checkpoint selection, because LoadStartChunk picks the sector from
		// currentRespawnPoint.
		yield return StartCoroutine(LoadStartChunk());

		AIDirector.OnRespawn();
		yield return new WaitForEndOfFrame();

		LoadingManager.HideLoadingScreen();
		AudioManager.EnableGameSounds();

		// Runs only after the player has been moved to the checkpoint and the world chunk has
		// loaded.
		Camera.main.GetComponent<v3rdPersonCamera>().Teleport();
		if (fadeComponent != null)
			fadeComponent.FadeOut();

		player.GetComponent<vThirdPersonInput>().enabled = true;
		player.OnLevelInitialized();
		StartCoroutine(CheckAchievements());
	}

	IEnumerator LoadStartChunk()
	{
		// Without a streamer the coroutine ends at once, and startSector keeps whatever value it
		// already had.
		if (GameService.worldStreamer == null) yield break;

		// Overwrites the startSector field with the chunk that holds the current respawn point.
		startSector = GameService.worldStreamer.GetCurrentChunk(currentRespawnPoint);

		GameService.worldStreamer.LoadInitialChunk(startSector);
		while (GameService.worldStreamer.IsLoading)
			yield return null;
	}

	void CacheSaveables()
	{

		saveObjects = new List<SaveObject>(256);
		saveWeapons = new List<SaveWeapon>(64);
		pickables = new List<PickableObject>(200);

		// Resources.FindObjectsOfTypeAll also returns inactive objects and assets that are not in
		// a scene. The scene.IsValid check keeps only scene instances.
		SaveWeapon[] saves = Resources.FindObjectsOfTypeAll<SaveWeapon>();
		for (int i = 0; i < saves.Length; i++)
		{
			if (!saves[i].gameObject.scene.IsValid()) continue;
			saveWeapons.Add(saves[i]);
		}


		// With a streamer, saveables and pickables come from each sector's own lists rather than a
		// scene search.
		if (GameService.worldStreamer != null)
		{
			List<WorldChunk> sectorsToSave = GameService.worldStreamer.sectors;
			foreach (WorldChunk chunk in sectorsToSave)
			{
				for (int i = 0; i < chunk.sector.saveables.Count; i++)
					saveObjects.Add(chunk.sector.saveables[i]);
				for (int i = 0; i < chunk.sector.pickables.Count; i++)
					pickables.Add(chunk.sector.pickables[i]);
			}
		}
		else
		{
			SaveObject[] objects = Resources.FindObjectsOfTypeAll<SaveObject>();
			for (int i = 0; i < objects.Length; i++)
			{
				if (!objects[i].gameObject.scene.IsValid()) continue;
				saveObjects.Add(objects[i]);
			}
			PickableObject[] recoverables = Resources.FindObjectsOfTypeAll<PickableObject>();
			foreach (PickableObject obj in recoverables)
				if (obj.gameObject.scene.IsValid()) pickables.Add(obj);
		}

		if (bossBattles != null)
		{
			// Enumerating a Transform yields only its direct children, so SaveMiniBoss components
			// must sit one level below bossBattles.
			foreach (Transform t in bossBattles)
			{
				SaveMiniBoss m = t.GetComponent<SaveMiniBoss>();
				if (m != null)
					saveObjects.Add(m);
			}
		}
	}

	public void EndDemo()
	{
		SceneManager.LoadSceneAsync(GameConstants.LVL_MAINMENU);
	}

	/// <summary>
	/// Writes runtime data, level variables and the checkpoint first, then the inventory and
	/// weapons, unless disableWeaponSave is set. Scene saveables and pickables come last.
	/// </summary>
	protected override void InternalSaveLevelData(SaveDataContext context)
	{
		runtimeData.Save(context);
		levelVariables.Save(context);
		SaveCheckpoint(context);

		if (!disableWeaponSave)
			player.meleeManager.InternalSaveInventory(context.gameData);

		if (!disableWeaponSave)
			foreach (SaveWeapon obj in saveWeapons)
				obj.Save(context);

		foreach (SaveObject obj in saveObjects)
			obj.Save(context);

		for (int i = 0; i < pickables.Count; i++)
			pickables[i].Save(context);
	}

	protected override void InternalLoadLevelData(SaveDataContext context)
	{
		runtimeData.Load(context);
		levelVariables.Load(context);
		// The index cache is rebuilt right after loading, and ResetVariables then overrides
		// selected loaded values. That order ensures those values never come from the save.
		levelVariables.BuildIndexCache();
		// Reset variables not stored in save
		ResetVariables();

		LoadCheckpoint(context);

		//FIND AND ASSIGN COLLECTABLE MELEE
		Dictionary<string, vCollectableMelee> wps = new Dictionary<string, vCollectableMelee>(saveWeapons.Count);
		for (int i = 0; i < saveWeapons.Count; i++)
			wps.Add(saveWeapons[i].name, saveWeapons[i].melee);

		vMeleeManager mm = player.GetComponent<vMeleeManager>();

		// Runs before RestoreInventory. The inventory then receives the melee objects looked up by
		// the names stored in InventoryData.
		for (int i = 0; i < saveWeapons.Count; i++)
			saveWeapons[i].LoadOrCreate(context);

		// Fills two hand slots, two back slots and the lamp. An empty name yields a null slot
		// through FindOrInstantiateWeapon.
		InventoryData state = context.gameData.GetObject("Inventory", null) as InventoryData;
		if (state != null)
			mm.RestoreInventory(
				FindOrInstantiateWeapon(wps, state.hands[0]),
				FindOrInstantiateWeapon(wps, state.hands[1]),
				FindOrInstantiateWeapon(wps, state.back[0]),
				FindOrInstantiateWeapon(wps, state.back[1]),
				FindOrInstantiateWeapon(wps, state.lamp));

		foreach (SaveObject obj in saveObjects)
			obj.LoadOrCreate(context);

		for (int i = 0; i < pickables.Count; i++)
			pickables[i].LoadOrCreate(context);

	}

	private void InitPlayerAndCompanion()
	{
		player.ResetOnSave();
		// The branches are checked in order, so a jailed companion takes precedence over lifeless,
		// and lifeless over RespawnArianna. Only the final branch resets the companion normally.
		if (runtimeData.AriannaState == GameConstants.ARIANNA_JAILED)
			player.companion.SetInJail(null);
		else if (runtimeData.AriannaState == GameConstants.ARIANNA_LIFELESS)
			player.companion.lifeless = true;
		else if (runtimeData.RespawnArianna)
		{
			// Copies Progression.RespawnArianna into the "AriannaIsDead" variable before the
			// companion starts dead at its saved position.
			GameController.instance.Progression.variables.Set("AriannaIsDead", GameController.instance.Progression.RespawnArianna);
			player.companion.StartDead(runtimeData.AriannaPosition);
			deadSystem.SetAriannaRespawnAndShowBubble(true);
		}
		else
			player.companion.ResetOnSave();

		TeleportToCheckpoint();
	}

	void ResetVariables()
	{
		// Clears bit 64 and the bits in 10240 (2048 + 8192) and keeps all others. For example,
		// 10368 (128 + 2048 + 8192) becomes 128. ShowFindJail tests bit 64, ShowFindSunray tests
		// bit 2048 and ShowFindAriannaDead clears bit 8192, so those toasts can appear again after
		// a load.
		int flags = levelVariables.GetInt("ActionFlags");
		flags &= ~64;
		flags &= ~10240;
		levelVariables.Set("ActionFlags", flags);
		levelVariables.Set("BossBattle", false);
		levelVariables.Set("SaveInProgress", false);
		//Dungeon Cave 2
		levelVariables.Set("Pulsante1Cave2", false);
		levelVariables.Set("Pulsante2Cave2", false);
		//Bonfires
		levelVariables.Set("BonfireInProgress", false);
		//DungeonFuoco
		levelVariables.Set("Catena1DungeonFuoco", false);
		levelVariables.Set("Catena2DungeonFuoco", false);
		levelVariables.Set("AriannaOnElevator1", false);
		levelVariables.Set("AriannaOnElevator2", false);
		levelVariables.Set("Bell", true);

		//Tutorials
		runtimeData.variables.Set("ACT_RespawnCompanion", false);
		runtimeData.variables.Set("ACT_ReviveCompanion", false);
		runtimeData.variables.Set("ACT_FindCompanion", false);
		runtimeData.variables.Set("ACT_FindCompanionDead", false);
	}

	vCollectableMelee FindOrInstantiateWeapon(Dictionary<string, vCollectableMelee> collection, string prefabName)
	{
		// Only looks the weapon up by name. It returns null for an empty name or an unknown name,
		// logging an error in the second case. A found weapon whose GameObject is inactive is
		// activated before being returned.
		if (string.IsNullOrEmpty(prefabName))
			return null;

		vCollectableMelee weapon = null;
		if (!collection.TryGetValue(prefabName, out weapon))
			dbg.LogError("Weapon not found: " + prefabName);
		
		if(weapon != null && !weapon.gameObject.activeSelf)
			weapon.gameObject.SetActive(true);
		
		return weapon;
	}

	public void Respawn(bool respawnCompanion = false)
	{
	}

	public void RespawnEnemies()
	{
		StartCoroutine(RespawnEnemiesCoro());
	}

	public void SaveCheckpoint(SaveDataContext context)
	{
		// Writes nothing when no respawn point is set. Both the numeric id and the string uniqueID
		// are stored, but LoadCheckpoint reads only the integer "Checkpoint".
		if (currentRespawnPoint != null)
		{
			context.gameData.SetInt("Checkpoint", currentRespawnPoint.GetUniqueID());
			context.gameData.SetString("CheckpointID", currentRespawnPoint.uniqueID);
		}
	}

	public List<RespawnPoint> allRespawnPoints
	{
		get { return respawnPoints; }
	}

	public void OnTeseoDead()
	{
		deadSystem.SetAriannaRespawnAndShowBubble(false);
	}

	/// <summary>
	/// Trace: with respawnPoints null the result stays null. With no context or no key it uses
	/// defaultCheckpoint. With a saved id such as 42 that no point returns, it logs an error and
	/// uses defaultCheckpoint.
	/// </summary>
	public void LoadCheckpoint(SaveDataContext context)
	{
		currentRespawnPoint = null;
		int checkpoint = 0;
		if (respawnPoints != null)
		{
			if (context != null && context.gameData.HasKey("Checkpoint"))
			{
				checkpoint = context.gameData.GetInt("Checkpoint", 0);
				for (int i = 0; i < respawnPoints.Count; i++)
				{
					int id = respawnPoints[i].GetUniqueID();
					if (id == checkpoint)
					{
						currentRespawnPoint = respawnPoints[i];
						break;
					}
				}
				if (currentRespawnPoint == null)
				{
					dbg.LogErrorFormat("RespawnPoint with id: {0} not found.", checkpoint);
					currentRespawnPoint = defaultCheckpoint;
				}
			}
			else
				currentRespawnPoint = defaultCheckpoint;
		}
	}

	public void SetCheckpoint(RespawnPoint checkpoint)
	{
		currentRespawnPoint = checkpoint;
		// Keeps the ARIANNA_RADAR global in step with the new checkpoint. A null checkpoint throws
		// here.
		GetGlobalVariable("ARIANNA_RADAR").BoolValue = checkpoint.enableAriannaRadar;
	}

	public bool IsAriannaRadarEnabled
	{
		get
		{
			return GetGlobalVariable("ARIANNA_RADAR").BoolValue;
		}
	}
	
	public bool IsJailInCurrentRegion()
	{
		// Returns true only when a streamer exists, its currentSector is set, and that sector is
		// the chunk holding currentRespawnPoint. currentRespawnPoint must not be null.
		if (GameService.worldStreamer != null)
		{
			WorldStreaming streamer = GameService.worldStreamer;
			JailLink link = currentRespawnPoint.GetComponent<JailLink>();
			WorldSector sector = streamer.currentSector;
			if (sector != null)
			{
				WorldSector current = streamer.GetCurrentChunk(currentRespawnPoint);
				return current == sector;
			}
		}
		return false;
	}

	public override Transform GetCheckpoint()
	{
		Transform checkpoint;
		// Falls back to defaultCheckpoint, and returns null only when neither is set.
		if (currentRespawnPoint != null)
			checkpoint = currentRespawnPoint.transform;
		else if (defaultCheckpoint != null)
			checkpoint = defaultCheckpoint.transform;
		else
			return null;
		return checkpoint;
	}

	public void TeleportToCheckpoint()
	{
		Transform checkpoint = GetCheckpoint();
		if (checkpoint != null)
		{
			// The player is found by the "Player" tag rather than the cached field. The checkpoint
			// must have children named "player" and "arianna", otherwise reading their positions
			// throws.
			Teseo player = GameObject.FindGameObjectWithTag("Player").GetComponent<Teseo>();
			Transform playerpos = checkpoint.Find("player");
			Transform ariannapos = checkpoint.Find("arianna");
			player.transform.position = playerpos.position;
			player.transform.rotation = playerpos.rotation;
			
			// When RespawnArianna is set, the companion is left where InitPlayerAndCompanion
			// placed it with StartDead.
			if (!runtimeData.RespawnArianna)
			{
				if (player.companion.inJail || player.companion.lifeless)
					player.companion.OnRespawn(ariannapos.position, ariannapos.rotation);
				else
				{
					player.companion.cachedTransform.position = ariannapos.position;
					player.companion.cachedTransform.rotation = ariannapos.rotation;
					// Warp moves the NavMeshAgent itself, so the agent and transform agree on the
					// new position.
					player.companion.agent.Warp(ariannapos.position);
				}
			}

			GetGlobalVariable("ARIANNA_RADAR").BoolValue = checkpoint.GetComponent<RespawnPoint>().enableAriannaRadar;
		}
	}

	void CacheRespawables()
	{
		if (GameService.worldStreamer != null)
		{
			List<WorldChunk> sectors = GameService.worldStreamer.sectors;
			respawnPoints = new List<RespawnPoint>(32);
			foreach (WorldChunk chunk in sectors)
			{
				respawnables.Add(DementorSpawnerAroundObject.instance);
				for (int i = 0; i < chunk.sector.respawnables.Count; i++)
					respawnables.Add(chunk.sector.respawnables[i]);
				for (int i = 0; i < chunk.sector.checkpoints.Count; i++)
				{
					respawnPoints.Add(chunk.sector.checkpoints[i]);
					// A checkpoint named "Default" becomes the fallback. If several have that
					// name, the last one visited wins.
					if (chunk.sector.checkpoints[i].name == "Default")
						defaultCheckpoint = chunk.sector.checkpoints[i];
				}
			}
		}
		else
		{
			Respawnable[] objs = FindObjectsOfType<Respawnable>();
			foreach (var sav in objs) respawnables.Add(sav);
			// Without a streamer, checkpoints are objects tagged "Respawn" that carry a
			// RespawnPoint component.
			var checkpoints = GameObject.FindGameObjectsWithTag("Respawn");
			respawnPoints = new List<RespawnPoint>(checkpoints.Length);
			for (int i = 0; i < checkpoints.Length; i++)
			{
				if (checkpoints[i].name == "Default")
					defaultCheckpoint = checkpoints[i].GetComponent<RespawnPoint>();
				respawnPoints.Add(checkpoints[i].GetComponent<RespawnPoint>());
			}
		}
	}

	IEnumerator RespawnRespawnablesCoro()
	{
		yield return new WaitForEndOfFrame();
		foreach (IRespawnHandler save in respawnables)
		{
			// Null entries are skipped. Every other handler gets OnRespawn after the end of the
			// current frame.
			if (save != null)
				save.OnRespawn();
		}
	}

	IEnumerator RespawnEnemiesCoro()
	{
		yield return new WaitForEndOfFrame();
		AIDirector.RespawnAllEnemies();
		AIDirector.OnRespawn();
	}

	public void BringBackArianna()
	{
		player.blackMedallion.EmptyMedalliom();
		Arianna companion = Arianna.current;
		companion.cachedTransform.position = player.transform.position;
		deadSystem.SetAriannaRespawnAndShowBubble(true);
	}

	public IEnumerator RespawnCoroutine(bool respawnCompanion)
	{
		//Activate sector 
		Transform checkpoint = GetCheckpoint();
		// Passing true lets an inactive parent WorldSector be found. That sector is loaded and
		// waited on before anything moves, and GetCheckpoint must not return null.
		WorldSector sector = checkpoint.transform.GetComponentInParent<WorldSector>(true);
		if (sector != null && GameService.worldStreamer != null)
		{
			GameService.worldStreamer.LoadSector(sector);
			while (GameService.worldStreamer.IsLoading)
				yield return null;
		}

		v3rdPersonCamera cam = Camera.main.GetComponent<v3rdPersonCamera>();

		yield return new WaitForEndOfFrame();
		Teseo player = Teseo.current;
		Transform playertransform = checkpoint.Find("player");
		Transform ariannapos = checkpoint.Find("arianna");
		GetGlobalVariable("ARIANNA_RADAR").BoolValue = checkpoint.GetComponent<RespawnPoint>().enableAriannaRadar;
		player.OnRespawn(playertransform.position, playertransform.rotation);
		// A jailed companion only triggers the find-jail tutorial. A lifeless companion, or any
		// companion when respawnCompanion is true, is revived at the "arianna" point. Otherwise it
		// is marked dead and the respawn-companion tutorial is shown.
		if (!player.companion.inJail)
		{
			if (player.companion.lifeless || respawnCompanion)
				player.companion.OnRespawn(ariannapos.position, ariannapos.rotation);
			else
			{
				GameController.instance.Progression.variables.Set("AriannaIsDead", GameController.instance.Progression.RespawnArianna);
				deadSystem.SetAriannaRespawnAndShowBubble(true);
				ShowRespawnCompanion();
			}
		}
		else
		{
			ShowFindJailAfterDead();
		}

		cam.Teleport();
		// Enemies respawn first, then the other respawnables. The fade-out and the Respawn event
		// happen only after both coroutines finish.
		yield return StartCoroutine(RespawnEnemiesCoro());
		yield return StartCoroutine(RespawnRespawnablesCoro());
		if (fadeComponent != null)
			fadeComponent.FadeOut();
		EventDispatcher.Notify(GameEvent.Respawn);
	}

	public void ShowCarry()
	{

		// Shows only while bit 128 is clear. For example, ActionFlags 130 has bit 128 set, so no
		// toast appears.
		if ((levelVariables.GetInt("ActionFlags") & 128) == 0)
		{
			UIActionToast actionToast = UIController.current.actionToast;
			string actiontext = Localizations.GetText("#TUT_LUCE_CARRY");
			actionToast.Show(PlayerAction.ACT_Carry, actiontext, TutorialAction.GetActionForTutorial(PlayerAction.ACT_Carry), 0);
		}
	}

	public void ShowFindSunray()
	{
		if ((levelVariables.GetInt("ActionFlags") & 2048) == 0)
		{
			UIActionToast actionToast = UIController.current.actionToast;
			string actiontext = Localizations.GetText("#TUT_SEARCH_SUNRAY");
			actionToast.Show(PlayerAction.ACT_SearchSun, actiontext, TutorialAction.GetActionForTutorial(PlayerAction.ACT_SearchSun), 0);
		}
	}

	public void ShowFindAriannaDead(float displayTime)
	{
		if (!runtimeData.variables.Get("ACT_FindCompanionDead"))
		{
			UIActionToast actionToast = UIController.current.actionToast;
			//Reset action
			int flags = levelVariables.GetInt("ActionFlags");
			// Clears bit 8192 before showing. Setting ACT_FindCompanionDead then stops repeats
			// until ResetVariables clears it on the next load.
			flags &= ~8192;
			levelVariables.Set("ActionFlags", flags);
			string actiontext = Localizations.GetText("#TUT_FIND_LUCE_DEAD");
			actionToast.Show(PlayerAction.ACT_SearchDead, actiontext, TutorialAction.GetActionForTutorial(PlayerAction.ACT_SearchDead), 0);
			runtimeData.variables.Set("ACT_FindCompanionDead", true);
		}
	}

	public void ShowFindJail()
	{
		if ((levelVariables.GetInt("ActionFlags") & 64) == 0)
		{
			UIActionToast actionToast = UIController.current.actionToast;
			string actiontext = Localizations.GetText("#TUT_LUCE_FIND");
			actionToast.Show(PlayerAction.ACT_Search, actiontext, TutorialAction.GetActionForTutorial(PlayerAction.ACT_Search), 0);
		}
	}

	public void ShowReviveArianna(float displayTime)
	{
		if (!runtimeData.variables.Get("ACT_ReviveCompanion"))
		{
			UIActionToast actionToast = UIController.current.actionToast;
			string actiontext = Localizations.GetText("#TUT_REVIVE_ARIANNA");

			actionToast.Show(PlayerAction.ACT_None, actiontext, null, displayTime);
			runtimeData.variables.Set("ACT_ReviveCompanion", true);
		}
	}

	public void ShowFindJailAfterDead()
	{
		if (!runtimeData.variables.Get("ACT_FindCompanion"))
		{
			//Reset action
			int flags = levelVariables.GetInt("ActionFlags");
			// Clears bit 64, the same bit ShowFindJail tests, so that toast can also appear again.
			flags &= ~64;
			levelVariables.Set("ActionFlags", flags);

			UIActionToast actionToast = UIController.current.actionToast;
			string actiontext = Localizations.GetText("#TUT_LUCE_FIND");
			actionToast.Show(PlayerAction.ACT_Search, actiontext, TutorialAction.GetActionForTutorial(PlayerAction.ACT_Search), 0);
			runtimeData.variables.Set("ACT_FindCompanion", true);
		}
	}

	public void ShowRespawnCompanion()
	{
		if (!runtimeData.variables.Get("ACT_RespawnCompanion"))
		{
			// Activates a child named "Tutorial" under the current respawn point. The variable is
			// set only when that child exists, so a later respawn at a point that has one can
			// still show it.
			Transform tutorial = currentRespawnPoint.transform.Find("Tutorial");
			if (tutorial != null)
			{
				tutorial.gameObject.SetActive(true);
				runtimeData.variables.Set("ACT_RespawnCompanion", true);
			}
		}
	}

	public void ShowRadarDisabled(float displayTime)
	{
		UIActionToast actionToast = UIController.current.actionToast;
		string actiontext = Localizations.GetText("#TUT_RADAR_DISABLED");
		actionToast.Show(PlayerAction.ACT_None, actiontext, null, displayTime);
	}

	public void ShowRadardDisabledSunrayFarAway(float displayTime)
	{
		UIActionToast actionToast = UIController.current.actionToast;
		string actiontext = Localizations.GetText("#TUT_RADAR_SUN_DISABLED");
		actionToast.Show(PlayerAction.ACT_None, actiontext, null, displayTime);
	}

	public void ShowRadarDisabledJailFarAway(float displayTime)
	{
		UIActionToast actionToast = UIController.current.actionToast;
		string actiontext = Localizations.GetText("#TUT_JAIL_FARAWAY");
		actionToast.Show(PlayerAction.ACT_None, actiontext, null, displayTime);
	}

	public void ShowQuickSwitchHelp(float displayTime)
	{
		if (!runtimeData.variables.Get("ACT_QuickSwitch"))
		{
			UIActionToast actionToast = UIController.current.actionToast;
			string actiontext = Localizations.GetText("#TUT_QUICK_SWITCH");
			actionToast.Show(PlayerAction.ACT_None, actiontext, TutorialAction.GetActionForTutorial(PlayerAction.ACT_QuickSwitch), displayTime);
			runtimeData.variables.Set("ACT_QuickSwitch", true);
		}
	}

	public bool IsSamePlayerLocation(Invector.vCharacter other)
	{
		return true;
	}

	IEnumerator CheckAchievements()
	{
		while (enabled)
		{
			// Waits in unscaled real time, so pausing does not stop the check. The enabled test
			// runs before each wait, and the loop ends once the component is disabled.
			yield return new WaitForSecondsRealtime(0.25f);
			GameAchievements.CheckUnlockedAchievements();
		}
	}
}
