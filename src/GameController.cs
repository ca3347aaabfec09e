/*
 * Abstract base for each scene's level controller, reachable through a static instance that Awake
 * sets and OnDestroy clears only if it still points to this object. Awake clones the
 * progressionData asset into runtimeData so that play changes stay off the asset, and Update adds
 * frame time to its PlayTime. Subclasses supply OnAwake, InitFSM, restart, checkpoint and the
 * save/load hooks. SaveGame runs the save hook and then writes to storage unless saving is
 * disabled. Cinematics nest through a list of InteractObjects: the first one pauses enemies, and
 * enemies are released when the last one ends.
 */
using System;
using Invector;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;


public abstract class GameController : MonoBehaviour, ILevelManager
{
    private static GameController _instance;
    public static GameController instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Returns null when no controller exists or when the current one is not a T.
    /// </summary>
    public static T GetInstance<T>() where T : GameController
    {
        return _instance as T;
    }

    [SerializeField]
    protected AudioMixer audioMixer;

    [SerializeField]
    protected VariantDict levelVariables;

    [SerializeField]
    protected ProgressionData progressionData;

    public Canvas canvas;
    public CanvasFade fadeComponent;

    [SerializeField]
    private bool SaveOnApplicationQuit = true;
    [SerializeField]
    private bool SaveOnApplicationLoseFocus;
    [SerializeField]
    private bool ResetTimerWhenRespawnLifeless;

    protected ProgressionData runtimeData;
    private List<InteractObject> cinematicStack;

    public bool disableWeaponSave = false;

    private void Awake()
    {
        runtimeData = Instantiate(progressionData);
        // These flags stop the runtime copy from being saved as an asset in the editor or in a
        // build.
        runtimeData.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        cinematicStack = new List<InteractObject>(8);
        OnAwake();
        // _instance is assigned only after OnAwake, so subclass OnAwake code cannot reach this
        // controller through instance.
        _instance = this;
    }

    private void Start()
    {
        // Only when LoadingManager has no loader does the controller start InitLevel itself.
        if (Application.isPlaying && !LoadingManager.hasLoader)
        {
            StartCoroutine(InitLevelInEditor());
        }

        if(fadeComponent != null)
        {
            fadeComponent.SetBlack();
        }
        // Settings to Game
        GameSettings.ApplyVolumeSettings();
        GameService.SetAppStarted();
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = -1;

    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    protected abstract void OnAwake();

    private IEnumerator InitLevelInEditor()
    {
        ControllerGlyphMap.LoadInstance();
        InitLevel();
        yield return null;
    }

    public virtual void InitLevel()
    {
        StartCoroutine(InitFSM());
    }

    public VariantValue GetLevelVariable(string variable)
    {
        return levelVariables[variable];
    }

    public VariantDict GetLevelVariables()
    {
        return levelVariables;
    }

    public VariantDict GetGlobalVariables()
    {
        return runtimeData.variables;
    }

    /// <summary>
    /// Globals come from the runtime progression copy, the same dictionary that
    /// Progression.variables exposes.
    /// </summary>
    public VariantValue GetGlobalVariable(string variable)
    {
        return runtimeData.variables[variable];
    }
    public ProgressionData Progression
    {
        get
        {
            return runtimeData;
        }
    }

    public bool ResetLifelessTimerOnRespawn
    {
        get
        {
            return ResetTimerWhenRespawnLifeless;
        }
    }

    public abstract void RestartLevel();

    public abstract Transform GetCheckpoint();

    public double PlayTime
    {
        get
        {
            return runtimeData.PlayTime;
        }
    }

    public void StartCinematic(bool resetPlayer, bool resetCompanion, InteractObject interactObject)
    {
        GameObject go = GameObject.FindGameObjectWithTag("Player");
        if (go != null)
        {
            vCharacter player = go.GetComponent<vCharacter>();
            // The player and companion are each switched only if they are not already cinematic,
            // and the companion also has to be active.
            if (!player.cinematic)
            {
                player.StartCinematic(resetPlayer);
            }
        }

        go = GameObject.FindGameObjectWithTag("CompanionAI");
        if (go != null)
        {
            vCharacter companion = go.GetComponent<vCharacter>();
            if (!companion.cinematic && companion.gameObject.activeSelf)
            {
                companion.StartCinematic(resetCompanion);
            }
        }
        // Enemies and dementors are handled only when the stack is empty, so two overlapping
        // cinematics pause enemies once.
        if (cinematicStack.Count == 0)
        {
            GameObject[] goArray = GameObject.FindGameObjectsWithTag("Enemy");
            for (int i = 0; i < goArray.Length; ++i)
            {
                goArray[i].GetComponent<AgentAI>().StartCinematic(true);
            }

			if (DementorSpawnerAroundObject.instance != null) {
				DementorSpawnerAroundObject.instance.VanishAllDementors ();
			}
        }
        // An object already in the stack is not added twice, so one EndCinematic call removes it.
        if (!cinematicStack.Contains(interactObject))
        {
            cinematicStack.Add(interactObject);
        }
    }

    public void EndCinematic(InteractObject interactObject)
    {
        // Remove returns false for an object that never started, so an unmatched EndCinematic does
        // nothing; everything is released only when the last entry leaves.
        if (cinematicStack.Remove(interactObject) && cinematicStack.Count == 0)
        {
            GameObject go = GameObject.FindGameObjectWithTag("Player");
            if (go != null)
            {
                go.GetComponent<vCharacter>().EndCinematic();
            }

            go = GameObject.FindGameObjectWithTag("CompanionAI");
            if (go != null && go.activeSelf)
            {
                go.GetComponent<vCharacter>().EndCinematic();
            }
            GameObject[] goArray = GameObject.FindGameObjectsWithTag("Enemy");
            for (int i = 0; i < goArray.Length; ++i)
            {
                goArray[i].GetComponent<AgentAI>().StartCinematic(false);
            }
        }
    }

    #region Save/Load

    public void SaveGame()
    {
        if (GameService.saveDisabled == false)
        {
            InternalSaveLevelData(GameService.saveManager.context);
            GameService.saveManager.Save();
        }
    }

    private void Update()
    {
        // PlayTime advances by scaled deltaTime, so it stops while GameService.SetPause holds
        // timeScale at 0.
        runtimeData.PlayTime += Time.deltaTime;
    }

    public void BackToMainMenu()
    {
        SaveGame();
        GameService.SetAppClosed();
        // Both auto-save flags are cleared so the focus, pause and quit handlers do not save again
        // during the switch to the menu.
        SaveOnApplicationLoseFocus = false;
        SaveOnApplicationQuit = false;
        LevelLoader loader = LoadingManager.LoadLevel(GameConstants.LVL_MAINMENU, false);
        loader.hideWhenFinished = true;
        this.gameObject.SetActive(false);
    }

    private void OnApplicationFocus(bool pause)
    {
        // Unity passes true here when focus is gained, so the save happens on the false branch,
        // when focus is lost.
        if (pause)
        {
        }
        else
        {
            if (SaveOnApplicationLoseFocus)
            {
                SaveGame();
            }
        }
    }
    
    private void OnApplicationPause(bool pause)
    {
        // Saves when the app is paused, under the same flag as focus loss.
        if (pause && SaveOnApplicationLoseFocus)
        {
            SaveGame();
        }
    }
    
    private void OnApplicationQuit()
    {
        // When canQuitApp is false the quit is cancelled; otherwise the game saves once and then
        // disables saving, so later save calls during shutdown do nothing.
        if (GameService.canQuitApp)
        {
            GameService.quitting = true;
            if (SaveOnApplicationQuit)
            {
                SaveGame();
                GameService.saveDisabled = true;
            }
        }
        else
        {
            Application.CancelQuit();
        }
    }

    #endregion Save/Load

    protected abstract void InternalLoadLevelData(SaveDataContext context);
    protected abstract void InternalSaveLevelData(SaveDataContext context);

    protected abstract IEnumerator InitFSM();
}
