/*
 * Loads world chunks one sector at a time and registers itself as the game's world streamer while
 * enabled. LoadSector with a context fades the screen, turns off the controller manager, runs the
 * shared loader, fades back and notifies the player. LoadSector with a sector runs the loader with
 * no pause after the fade. The loader shifts the previous, current and next chunk, loads the new
 * chunk and unloads the old one after saving its objects. It waits for loading while showing a
 * loader and tooltip, then registers the new chunk's lights and audio sources for culling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Invector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WorldStreaming : MonoBehaviour {
    public List<WorldChunk> sectors;
    /// <summary>
    /// These track the last, active and loading chunk; the loader shifts them only when the sector
    /// changes.
    /// </summary>
    private WorldChunk prevChunck;
    private WorldChunk currentChunk;
    private WorldChunk nextChunk;

    /// <summary>
    /// True from the start of a load until DeferredLoadChunk finishes; IsLoading and WaitForLoadEnd
    /// read it.
    /// </summary>
    private bool busy = false;
    public float showLoadingTime = 3;
    public float showTooltipTime = 5;
    public float minShowTime = 2;

    #region Init Streaming
    private void OnEnable()
    {
        // All three chunks are cleared, so the first load after enabling counts as a new level.
        GameService.worldStreamer = this;
        prevChunck = null;
        currentChunk = null;
        nextChunk = null;
    }

    private void OnDisable()
    {
        GameService.worldStreamer = null;
    }

    #endregion Init Streaming

    #region Loading Coroutines
    public bool IsLoading { get { return busy; } }
    public WorldChunk loadingChunk { get { return nextChunk; } }
    public WorldSector currentSector { get {
            if (currentChunk != null)
            {
                return currentChunk.sector;
            }
            return null;
        } }

    /// <summary>
    /// Returns the sector of the first chunk whose checkpoints include the respawn point.
    /// </summary>
    public WorldSector GetCurrentChunk(RespawnPoint respawn)
    {
        WorldChunk chunk = null;
        for (int i = 0; i < sectors.Count; i++)
        {
            if (sectors[i].sector.checkpoints.IndexOf(respawn) != -1)
            {
                chunk = sectors[i];
                break;
            }
        }

        return chunk.sector;
    }

    /// <summary>
    /// Deactivates every active sector other than the target, then loads the target.
    /// </summary>
    public void LoadInitialChunk(WorldSector sector)
    {
        for (int i = 0; i < sectors.Count; i++)
        {
            if (sectors[i].sector != sector && sectors[i].gameObject.activeSelf)
            {
                sectors[i].sector.SetInactive();
            }
        }

        LoadSector(sector);
    }

    private WorldChunk FindChunk(WorldSector sector)
    {
        // Linear search that returns the first chunk for the sector, or null.
        foreach(WorldChunk chunk in sectors)
        {
            if(chunk.sector == sector)
            {
                return chunk;
            }
        }
        return null;
    }

    public void LoadSector(LoadChunkContext context)
    {
        StartCoroutine(LoadCoroutine(context));
    }

    public void LoadSector(WorldSector sector)
    {
        WorldChunk chunk = FindChunk(sector);
        // Set before the coroutine starts, so loadingChunk already reports the target.
        nextChunk = chunk;
        LoadChunkContext context = new LoadChunkContext();
        context.sector = sector;
        context.afterFadeTime = 0;

        busy = true;
        StartCoroutine(DeferredLoadChunk(context));
    }

    private IEnumerator LoadCoroutine(LoadChunkContext context)
    {
        WorldChunk chunk = FindChunk(context.sector);
        nextChunk = chunk;
        nextChunk.activateScene = false;

        busy = true;

        // FadeIn starts before the loader runs; the loader waits for this fade before its optional
        // delay.
        CanvasFade fade = UIController.current.GetComponent<CanvasFade>();
        fade.FadeIn();

        // Input stays off through the load and the fade out.
        GameService.controllerManager.enabled = false;
        yield return DeferredLoadChunk(context);

        fade.FadeOut();
        yield return fade.WaitForFade();

        GameService.controllerManager.enabled = true;

        // Runs after controls return; the optional postLoad interaction then starts with the
        // current player.
        Teseo.current.OnSectorLoaded();

        if (context.postLoad != null)
        {
            context.postLoad.StartInteraction(Teseo.current);
        }
    }

    private IEnumerator DeferredLoadChunk(LoadChunkContext context)
    {
        CanvasFade fade = UIController.current.GetComponent<CanvasFade>();
        WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();

        bool unloadResources = false;

        // A new level loads only when there is no current chunk or the target sector differs.
        // Reloading the current sector skips loading, unloading and registration, and only waits
        // for the fade and the delay.
        bool loadLevel = currentChunk == null || context.sector != currentChunk.sector;

        if (loadLevel)
        {
            // Clear cache
            if (prevChunck != null && nextChunk != prevChunck)
            {
                // From chunk B with previous A to chunk C, this is true because C is not A. Going
                // back from B to A leaves it false, because A is the previous chunk.
                unloadResources = true;
            }

            // The shift happens before the first yield, so currentSector reports the new sector
            // for the rest of the load.
            prevChunck = currentChunk;
            currentChunk = nextChunk;
        }

        yield return waitEndOfFrame;

        if (loadLevel)
        {
            // Clear initial culling results
            LightsourceManager.instance.ResetLightCulling();
            AudioManager.ResetCulling();
        }

        if (unloadResources)
        {
            // Clear unnecessary assets
            Resources.UnloadUnusedAssets();
        }

        yield return waitEndOfFrame;

        if (loadLevel)
        {
            // Loading of the new chunk starts while the fade may still be running, so the two
            // overlap.
            nextChunk.Load();
        }
        yield return fade.WaitForFade();

        yield return waitEndOfFrame;

        // Delay
        if (context.afterFadeTime > 0)
        {
            // afterFadeTime 1 holds the screen one extra second.
            yield return new WaitForSeconds(context.afterFadeTime);
        }

        if(loadLevel)
        {
            // Unload prev chunk
            if (prevChunck != null)
            {
                prevChunck.Unload();
            }
            yield return waitEndOfFrame;

            // Clear current in-scene objects
            if (prevChunck != null)
            {
                // Saved while still active: an inactive sector skips its save.
                prevChunck.sector.UpdateSaveObjectsAndPickables();
                prevChunck.sector.SetInactive();
            }

            // Waits until the new chunk reports it has finished loading.
            yield return WaitLoadCompleted();

            yield return waitEndOfFrame;

            // Load new sector objects
            nextChunk.sector.SetActive();
            // The sector is activated only after loading completes, and its saved objects and
            // pickups are restored after activation.
            nextChunk.sector.RestoreSaveObjectsAndPickables();

            yield return waitEndOfFrame;

            // Register stuff
            WorldChunkData loadedData = GetChunkData(nextChunk);
            // A chunk scene without a WorldChunkData root registers nothing, but culling still
            // starts.
            if (loadedData != null)
            {
                LightsourceManager.instance.RegisterLightSources(loadedData.lights);
                AudioManager.RegisterSectorSources(loadedData.sources);
            }
            LightsourceManager.instance.InitLightCulling();
            AudioManager.InitCulling();
        }

        // Also reached when the sector did not change, which ends the busy state.
        busy = false;
    }

    private IEnumerator WaitLoadCompleted()
    {
        // Expects a ChunkLoader child under the UI root, with Loader and Tooltip children.
        Transform chunkLoader = UIController.current.transform.Find("ChunkLoader");

        float showLoading = showLoadingTime;
        float showTooltip = showTooltipTime;

        float loadingTime = 0;
        float tooltipWait = 0;

        bool loadingShown = false;
        bool tooltipShown = false;

        // With the defaults 3, 5 and 2, the loader shows after 3 seconds. If loading passes 5
        // seconds, the tooltip appears on a later frame, because the checks are else-if. The
        // tooltip then stays at least 2 more seconds, until about 7 seconds, even if loading ends
        // sooner.
        while (currentChunk.isLoading)
        {
            loadingTime += Time.deltaTime;

            if(loadingTime > showLoading && !loadingShown)
            {
                loadingShown = true;
                chunkLoader.Find("Loader").gameObject.SetActive(true);
            }
            else if(loadingTime > showTooltip && !tooltipShown)
            {
                chunkLoader.Find("Tooltip").gameObject.GetComponent<RandomTooltip>().RandomizeTooltip();
                chunkLoader.Find("Tooltip").gameObject.SetActive(true);
                tooltipShown = true;
                tooltipWait = loadingTime + minShowTime;
            }

            yield return null;
        }

        // wait minimum show time
        while(loadingTime < tooltipWait)
        {
            loadingTime += Time.deltaTime;
            yield return null;
        }

        // Both are hidden even if neither was shown.
        chunkLoader.Find("Loader").gameObject.SetActive(false);
        chunkLoader.Find("Tooltip").gameObject.SetActive(false);
    }

    private WorldChunkData GetChunkData(WorldChunk chunk)
    {
        WorldChunkData data = null;

        Scene chunkScene = chunk.GetLoadedScene();
        if (chunkScene.IsValid())
        {
            GameObject[] rootObjects = chunkScene.GetRootGameObjects();
            // Stops at the first root object that carries WorldChunkData; an invalid scene returns
            // null.
            for(int i = 0; i < chunkScene.rootCount && data == null; i++)
            {
                data = rootObjects[i].GetComponent<WorldChunkData>();
            }
        }

        return data;
    }
    #endregion


    /// <summary>
    /// Yield instruction that holds a coroutine while the streamer is busy, as in yield return new
    /// WaitForLoadEnd(streamer).
    /// </summary>
    public class WaitForLoadEnd : CustomYieldInstruction
    {
        private WorldStreaming streaming;

        public WaitForLoadEnd(WorldStreaming parent)
        {
            streaming = parent;
        }

        public override bool keepWaiting
        {
            get
            {
                return streaming.busy;
            }
        }
    }

    /// <summary>
    /// Load settings: the target sector, the seconds to wait after the fade, and an interaction
    /// that only the faded load path starts once it finishes.
    /// </summary>
    public struct LoadChunkContext
    {
        public float afterFadeTime;
        public WorldSector sector;
        public Interactor postLoad;
    }
}
