/*
 * Drives the HUD of a scene with its own pause flow. Each frame it shows the interact prompt for
 * the character's closest trigger and opens the pause menu on the Pause button. Pausing sets the
 * pause flag, turns off the default controller map and the character's third-person input, hides
 * the HUD, shows the menu and blurs the camera; resuming undoes each step. The instance registers
 * itself as current in Awake and clears it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class UIEndGameHUD : MonoBehaviour {

    public UIContextAction interactAction;
    public UIMenuManager pauseMenu;
    public CanvasGroup hud;
    public GameObject tutorialPopup;

    AriannaCharacterController character;
    CharacterInteraction interactionSystem;

    static UIEndGameHUD _current = null;

    void Awake()
    {
        _current = this;
        ControllerGlyphMap.LoadInstance();
    }

    void OnDestroy()
    {
        _current = null;
    }

    public static UIEndGameHUD current
    {
        get
        {
            return _current;
        }
    }

    // Use this for initialization
    void Start () 
    {                
        // Found once in Start by scene search; if no character exists, Update returns early and
        // neither context actions nor pause handling run.
        interactionSystem = GameObject.FindObjectOfType<CharacterInteraction>();
        character = GameObject.FindObjectOfType<AriannaCharacterController>();
        interactAction.gameObject.SetActive(false);

        ShowHUD();
    }
	
    void Update()
    {
        if(character == null)
            return;

        UpdateContextActions();
        UpdatePause();
    }

    void UpdatePause()
    {
        // Together these checks keep a Pause press from reopening the menu while it is already
        // shown.
        if( !GameService.isPaused 
            && !pauseMenu.isActiveAndEnabled
            && GameService.controllerManager.GetButtonDown("Pause")
            )
        {
            PauseGame();    
        }
    }

    public void PauseGame()
    {
        // Returns early when already paused, so the steps below run at most once per pause.
        if(GameService.isPaused)
            return;

        GameService.SetPause(true);
        ControllerManager.EnableDefaultMap(false);
        character.GetComponent<vThirdPersonInput>().enabled = false;
        
        HideHUD();
        ShowPauseMenu();
    }

    public void ResumeGame()
    {
        if(GameService.isPaused)
        {
            GameService.SetPause(false);
            ControllerManager.EnableDefaultMap(true);
            character.GetComponent<vThirdPersonInput>().enabled = true;
            ShowHUD();
            HidePauseMenu();
        }
    }

    /// <summary>
    /// Does not call ResumeGame, so the pause flag and input state stay as they are when control
    /// passes to BackToMainMenu.
    /// </summary>
    public void QuitGame()
    {
        GetComponent<Canvas>().enabled = false;     
        HidePauseMenu();
        GameController.instance.BackToMainMenu();
    }

    public void ShowHUD()
    {
        hud.alpha = 1;
        hud.gameObject.SetActive(true);
    }

    public void HideHUD()
    {
        hud.alpha = 0;
        hud.gameObject.SetActive(false);
    }

    public void ShowPauseMenu()
    {
        pauseMenu.gameObject.SetActive(true);        
        pauseMenu.Show();
        
        BlurEffect(true);

    }

    public void HidePauseMenu()
    {
        pauseMenu.Hide();
        pauseMenu.gameObject.SetActive(false);     
        
        BlurEffect(false);
    }

    void UpdateContextActions()
    {      
        // During an interaction the prompt is hidden. Otherwise it is hidden when no trigger is
        // near, and set to the closest trigger's action when one is.
        if(interactionSystem.inInteraction)
        {
            interactAction.gameObject.SetActive(false);
        }
        else
        {
            var closestTrigger = interactionSystem.GetClosestTrigger(); 
            if (closestTrigger == null)
            {
                interactAction.gameObject.SetActive(false);
            }
            else
            {
                interactAction.SetAction(closestTrigger);    
            }
            
        } 
    }

    public void GrayEffect(bool enableEffect)
    {
        Camera mainCamera = Camera.main;
        if(mainCamera != null)
        {
            var grayEffect = mainCamera.GetComponent<Grayscale>();
            
            if(grayEffect != null)
                grayEffect.enabled = enableEffect;
        }
    }

    /// <summary>
    /// Looks up Camera.main on each call and does nothing without a camera or a BlurOptimized
    /// component.
    /// </summary>
    public void BlurEffect(bool enableEffect)
    {
        Camera mainCamera = Camera.main;
        if(mainCamera != null)
        {
            var blurEffect = mainCamera.GetComponent<BlurOptimized>();
            
            if(blurEffect != null)
                blurEffect.enabled = enableEffect;
        }
    }
}
