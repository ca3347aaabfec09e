/*
 * Boot-scene entry point: its coroutine Start sets the cursor, uncaps the frame rate under vsync,
 * waits for the end of a frame, requests stats and trophy sync, then hands control to
 * FirstSceneController.InitFlow.
 */
using UnityEngine;
using System.Collections;

public class FirstSceneLoader : MonoBehaviour
{
    public FirstSceneController sceneController;

    IEnumerator Start()
	{
        GameSettings.ShowHideCursor();

        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 1;

        // scene inizializers
        // operazioni sulla base degli OS
        yield return new WaitForEndOfFrame();
        InitPlatform();
        

        GameService.statsManager.RequestStats();
        GameService.trophyManager.SynchronizeTrophies();
        
        sceneController.InitFlow();
    }

    void InitPlatform()
    {
		
		
    }
}
