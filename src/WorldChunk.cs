/*
 * Tracks one additively loaded scene through the Unloaded, Loading and Loaded states. Load starts
 * an async load from the Scene/ folder unless a scene with that name is already loaded. Update
 * moves the chunk from Loading to Loaded once that load is done. Unload requests an async unload
 * and marks the chunk Unloaded at once.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class WorldChunk : MonoBehaviour {
	public enum ChunkState
	{
		Loading,
		Loaded,
		Unloaded
	};

	public string scenePath;
	public bool activateScene;

	public WorldSector sector;

	private ChunkState chunkState;
	private AsyncOperation asyncOperation;

	void OnEnable()
	{
		// Every enable resets the state, so a re-enabled chunk counts as unloaded.
		chunkState = ChunkState.Unloaded;
	}

	public bool isLoaded { get { return chunkState == WorldChunk.ChunkState.Loaded; } }
	public bool notLoaded { get { return chunkState == WorldChunk.ChunkState.Unloaded; } }
	public bool isLoading { get { return chunkState == WorldChunk.ChunkState.Loading; } }

	public Bounds bounds { get { return sector.bounds; } }
	
	public void Load()
	{
		if (chunkState == ChunkState.Unloaded)
		{
			chunkState = ChunkState.Loading;
			
			if (!SceneManager.GetSceneByName(scenePath).isLoaded)
			{
				asyncOperation = SceneManager.LoadSceneAsync("Scene/" + scenePath, LoadSceneMode.Additive);
				
				if (asyncOperation != null)
				{
					asyncOperation.allowSceneActivation = activateScene;
				}
				else
				{
					// If no load operation is returned, the chunk is marked Loaded at once instead
					// of waiting in Loading.
					chunkState = ChunkState.Loaded;
				}
			}
			else
			{
				asyncOperation = null;
				chunkState = ChunkState.Loaded;
			}
		}
	}


	public void Unload()
	{
		if (chunkState == ChunkState.Loaded || chunkState == ChunkState.Loading)
		{
			if (SceneManager.GetSceneByName(scenePath).isLoaded)
			{
				SceneManager.UnloadSceneAsync(scenePath);
			}
			
			chunkState = ChunkState.Unloaded;
		}
	}

	public void ActivateScene()
	{
		if (asyncOperation != null)
		{
			asyncOperation.allowSceneActivation = true;
		}
	}

	public Scene GetLoadedScene()
	{
		return SceneManager.GetSceneByName(scenePath);
	}

	private void _ActivateScene()
	{
		// While activation is held back, Unity stops load progress near 0.9, so this releases
		// activation once that point is reached.
		if (asyncOperation != null && !asyncOperation.allowSceneActivation && asyncOperation.progress >= 0.899f)
		{
			asyncOperation.allowSceneActivation = true;
		}
	}

	public void Update()
	{
		switch (chunkState)
		{
			case ChunkState.Loading:
			{	
				_ActivateScene();

				if (asyncOperation != null)
				{
					// Clearing the finished operation sends the next frame's Update to the else
					// branch, so Loaded is set one frame after isDone.
					if (asyncOperation.isDone)
						asyncOperation = null;
				}
				else
				{
					chunkState = ChunkState.Loaded;
				}
			}
			break;
		}
	}
}
