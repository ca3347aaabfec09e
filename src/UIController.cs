/*
 * Runs the in-game UI as a stack of panels. Opening the first panel hides the HUD and pauses the
 * game, and opening another hides the one below. Closing the last one resumes play and restores
 * the HUD. The inventory panel opens on an event and the pause menu on the Pause button; the
 * end-cycle and game-over panels are pushed directly without pausing or hiding the HUD. After game
 * over or quit, disableShowPanels blocks new panels until OnGameRestart clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using BeautifyEffect;

public class UIController : MonoBehaviour {

    private static UIController s_instance = null;
    public static UIController current {
        get {
            return s_instance; 
        }
    }

    public CharacterHud hud;
    public GameObject changeWeapon;
    public GameObject pauseMenuPanel;
    public GameObject gameOverPanel;
    public GameObject endCyclePanel;
    public UIActionToast actionToast;
    public ControllerGlyphMap glyphMap;
    public GameObject tutorialPopup;

    /// <summary>
    /// Set by ShowGameOver and QuitGame and cleared by OnGameRestart; while it is true, OpenPanel,
    /// ShowEndCycle and ShowGameOver do nothing.
    /// </summary>
    public bool disableShowPanels {
        get;
        private set;
    }

    /// <summary>
    /// Holds the open panels with the visible one on top; whether it is empty decides if opening
    /// pauses and closing resumes.
    /// </summary>
    private Stack<GameObject> panelStack;
    private Camera mainCamera;

    void Awake()
    {
        EventDispatcher.AddListener(GameEvent.OpenInventory, ShowInventory);
        EventDispatcher.AddListener(GameEvent.PlayerDeath, OnPlayerDead);
        s_instance = this;
        panelStack = new Stack<GameObject>(10);
        disableShowPanels = false;
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveListener(GameEvent.OpenInventory, ShowInventory);
        EventDispatcher.RemoveListener(GameEvent.PlayerDeath, OnPlayerDead);
    }

    void Start()
    {
        changeWeapon.SetActive(false);        
        pauseMenuPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        mainCamera = Camera.main;
    }

    public void OnPlayerDead()
    {
        hud.HideHUD();
    }

    /// <summary>
    /// Opens only from an empty stack, so the inventory event is ignored while any panel is open.
    /// </summary>
    public void ShowInventory()
    {
        if(panelStack.Count > 0)
            return;

        OpenPanel(changeWeapon);
    }

    /// <summary>
    /// Pushes the panel without calling Pause or hiding the HUD, yet CloseTopPanel still resumes
    /// and shows the HUD when this was the only panel.
    /// </summary>
    public void ShowEndCycle()
    {
        if(panelStack.Count > 0 || disableShowPanels)
            return;

        panelStack.Push(endCyclePanel);
        endCyclePanel.SetActive(true);
        endCyclePanel.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Works like ShowEndCycle but also sets disableShowPanels, so no further panel opens until
    /// OnGameRestart.
    /// </summary>
    public void ShowGameOver()
    {
        if(panelStack.Count > 0 || disableShowPanels)
            return;

        panelStack.Push(gameOverPanel);
        gameOverPanel.SetActive(true);
        gameOverPanel.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
        disableShowPanels = true;
    }

    public void HideEndCycle()
    {
        CloseTopPanel();
    }

    public void ShowHUD(bool show)
    {
        if(show)
            hud.ShowHUD();
        else
            hud.HideHUD();
    }

    public void ReturnToMainMenu()
    {
        LoadingManager.LoadLevel(GameConstants.LVL_MAINMENU, true);

        // Disable canvas
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Needs an empty stack and an unpaused game, so a Pause press never stacks a second menu over
    /// an open panel.
    /// </summary>
    void LateUpdate()
    {
        if(panelStack.Count == 0 
            && !GameService.isPaused 
            && GameService.controllerManager.GetButtonDown("Pause"))
        {
            OpenPanel(pauseMenuPanel);
        }
    }

    void OpenPanel(GameObject panel)
    {
        if(disableShowPanels)
            return;

        // Only the first panel pauses the game. Later ones just hide the current top, and
        // CloseTopPanel does not reactivate that panel when it pops.
        if(panelStack.Count == 0)
        {
            hud.HideHUD();
            Pause();
        }
        else
        {
            panelStack.Peek().SetActive(false);
        }

        panelStack.Push(panel);
        panel.SetActive(true);
        panel.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Popping the last panel resumes the game and shows the HUD; on an empty stack this does
    /// nothing.
    /// </summary>
    public void CloseTopPanel()
    {
        if(panelStack.Count > 0)
        {
            GameObject top = panelStack.Pop();
            top.SetActive(false);
            if(panelStack.Count == 0)
            {
                Resume();
                hud.ShowHUD();
            }
        }

    }

    public void HidePanels()
    {
        if(panelStack.Count > 0)
        {
            panelStack.Peek().SetActive(false);
        }
    }

    public void Pause()
    {
        GameService.SetPause(true);
        ControllerManager.EnableDefaultMap(false);
        AudioManager.DisableGameSounds();
        BlurEffect(true);
    }

    public void Resume()
    {
        GameService.SetPause(false);
        ControllerManager.EnableDefaultMap(true);
        AudioManager.EnableGameSounds();
        EventSystem.current.SetSelectedGameObject(null);
        if(GameService.controllerManager != null)
        {
            GameService.controllerManager.ResetInput();
        }
        BlurEffect(false);
    }


    public void ResumeGame()
    {
        CloseTopPanel();
    }

    /// <summary>
    /// Hides and locks panels and hides the canvas, then pops the top panel (resuming if it was the
    /// last) before handing off to the game controller.
    /// </summary>
    public void QuitGame()
    {
        HidePanels();
        disableShowPanels = true;
        GetComponent<Canvas>().enabled = false;
        UIController.current.CloseTopPanel();
        GameController.instance.BackToMainMenu();
    }

    /// <summary>
    /// Clears the game-over lock, then pops the top panel, which resumes play when it was the only
    /// one.
    /// </summary>
    public void OnGameRestart()
    {
        disableShowPanels = false;
        CloseTopPanel();
    }

    public void GrayEffect(bool enableEffect)
    {
        if(mainCamera != null)
        {
            var grayEffect = mainCamera.GetComponent<Grayscale>();
            
            if(grayEffect != null)
                grayEffect.enabled = enableEffect;
        }
    }

    public void BlurEffect(bool enableEffect)
    {
        if(mainCamera != null)
        {
            var blurEffect = mainCamera.GetComponent<BlurOptimized>();
            
            if(blurEffect != null)
                blurEffect.enabled = enableEffect;
        }
    }
}
