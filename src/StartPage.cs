/*
 * Each frame, polls the first Rewired player's Start button and refreshes the button's controller
 * icon. On release it plays the button's click sound and loads the game scene. StartGame can also
 * be called directly: it ignores calls while a load is running, then stops the polling coroutine
 * and hides this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class StartPage : MonoBehaviour {

    public int gameScene;
    public GameObject startButton;

    UIControllerIcon controllerAction;


    // Use this for initialization
    IEnumerator Start () 
    {
        controllerAction = startButton.GetComponentInChildren<UIControllerIcon>();
        while (true)
        {
            if (ReInput.isReady && ReInput.players.GetPlayer(0).GetButtonUp("Start"))
            {
                startButton.SendMessage("PlaySoundOnClick", SendMessageOptions.DontRequireReceiver);
                StartGame();               
            }

            controllerAction.UpdateImage();

            yield return null;
        }
	}
	
	public void StartGame()
    {
        if(LoadingManager.isLoading)
            return;

        LoadingManager.LoadLevel(gameScene, false);

        StopAllCoroutines();
        gameObject.SetActive(false);

    }
}
