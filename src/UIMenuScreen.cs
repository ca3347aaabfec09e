using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A class inheriting from this should be the base for any screen in the mainmenu. It handles popups as well
/// </summary>
public class UIMenuScreen : MonoBehaviour
{
    public UIMenuScreen back;
    public bool handleBack = true;

    public Selectable firstElementWithFocus;

    public bool storeFocusOnExit = true; // should the menu remember its last focused item in a list of children?
    private GameObject lastElementWithFocus;

    public UISounds sounds;

    protected CanvasGroup canvasGroup;
    private bool storeElementWithFocus;
    protected UIMenuManager menuManager;
    private ControllerManager controllerManager;

    // disable sound when we're transitioning and stuff. This seems to fix it all.
    private bool disableSounds;

    protected virtual void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        menuManager = GetComponentInParent<UIMenuManager>();
        controllerManager = GameService.controllerManager;
        lastElementWithFocus = null;

    }

    /// <summary>
    /// Prevents anything from happening in this menu screen.
    /// </summary>
    public void DisableInteraction()
    {
        GetComponent<CanvasGroup>().interactable = false;
    }

    /// <summary>
    /// Allows interaction with this menu screen again.
    /// </summary>
    public void EnableInteraction()
    {
        GetComponent<CanvasGroup>().interactable = true;
    }

    /// <summary>
    /// Used to activate this menu.
    /// </summary>
    public void Activate()
    {
        gameObject.SetActive(true);
        
        // Copied on each activation, because OnBack clears the copy so a screen left by going back
        // forgets its focus.
        storeElementWithFocus = storeFocusOnExit;

        // remove focus from sub items.
        GetComponent<CanvasGroup>().interactable = false;

        disableSounds = true;

        OnBecomeActive();            
    }

    /// <summary>
    /// Sounds are muted while the selection is set, so that restoring focus makes no navigation
    /// sound.
    /// </summary>
    public void GainFocus()
    {
        GetComponent<CanvasGroup>().interactable = true;
        disableSounds = true;

        // apply the last selected item here on top!
        if (lastElementWithFocus != null)
        {
            EventSystem.current.SetSelectedGameObject(lastElementWithFocus);
        }
        else if (firstElementWithFocus != null)
        {
            firstElementWithFocus.Select();         
        }
        disableSounds = false;
    }

    /// <summary>
    /// Disables and removes focus from children.
    /// </summary>
    public void Deactivate()
    {      
        canvasGroup.interactable = false;

        // The selection is read before it is cleared below.
        if (storeElementWithFocus)
        {
            lastElementWithFocus = EventSystem.current.currentSelectedGameObject;
        }
        else
        {
            lastElementWithFocus = null;
             
        }

        // in case knappen råkar ha focus genom att musen hovrar över den.
        disableSounds = true;
        EventSystem.current.SetSelectedGameObject(null);

        OnBecomeInactive();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Here until we can restructure this, because of Prologue image dialogue...
    /// </summary>
    private void Update()
    {
       OnUpdate(); 
    }

    /// <summary>
    /// Only acts while this screen, the manager and UICancel all allow it, so hidden screens ignore
    /// input.
    /// </summary>
    protected virtual void OnUpdate()
    {
        HandleApplyChanges();
        if (handleBack && canvasGroup.interactable && menuManager.interactable && controllerManager.GetButtonDown("UICancel"))
        {
            HandleCancelOrBack();
        }
    }

    public void OnBack()
    {
        if (back != null)
        {
            storeElementWithFocus = false;
            menuManager.SwitchScreen(this, back);
        }
    }

    /// <summary>
    /// A selection cannot be changed while the EventSystem is already selecting. In that case it is
    /// done at the end of the frame.
    /// </summary>
    public void SetFocus(GameObject objectWithFocus)
    {
        if (EventSystem.current != null)
        {
            if (EventSystem.current.alreadySelecting)
            {
                StartCoroutine(SetFocusLater(objectWithFocus));
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(objectWithFocus);
            }
        }
    }

    /// <summary>
    /// Handle activation, it's possible that becoming active doesn't give us focus, so we override this maybe
    /// Or could be used for updates when we become aactive.
    /// </summary>
    protected virtual void OnBecomeActive()
    {
    }

    protected virtual void OnBecomeInactive()
    {
    }
            

    #region inputs

    protected virtual void HandleCancelOrBack()
    {
        MenuEvent_OnBack();
        OnBack();
    }

    protected virtual void HandleApplyChanges()
    {
    }

    #endregion

    private IEnumerator SetFocusLater(GameObject objectWithFocus)
    {
        yield return new WaitForEndOfFrame();

        EventSystem.current.SetSelectedGameObject(objectWithFocus);
    }
    
    /// <summary>
    /// Maps stick or d-pad directions to navigation sounds: positive horizontal is right and
    /// positive vertical is down. It is not called anywhere shown.
    /// </summary>
    void AudioEvents()
    {
        ControllerManager controller = GameService.controllerManager;
        if (controller != null)
        {
            if (controller.GetButtonDown("UIHorizontal"))
            {
                MenuEvent_OnRight();
            }
            else if (controller.GetNegativeButtonDown("UIHorizontal"))
            {
                MenuEvent_OnLeft();
            }
            else if (controller.GetButtonDown("UIVertical"))
            {
                MenuEvent_OnDown();
            }
            else if (controller.GetNegativeButtonDown("UIVertical"))
            {
                MenuEvent_OnUp();
            }
        }
    }

    #region audio events

    public void MenuEvent_OnBack()
    {
        if (!disableSounds)    
            UIPlaySound.Play(sounds.cancel, 1.0f);
    }    

    public void MenuEvent_OnConfirm()
    {
        if (!disableSounds)        
            UIPlaySound.Play(sounds.confirm, 1.0f);
    }

    public void MenuEvent_OnUp()
    {
        if (!disableSounds)        
            UIPlaySound.Play(sounds.up, 1.0f);
    }

    public void MenuEvent_OnDown()
    {
        if (!disableSounds)        
            UIPlaySound.Play(sounds.down, 1.0f);
    }

    public void MenuEvent_OnLeft()
    {
        if (!disableSounds)        
            UIPlaySound.Play(sounds.left, 1.0f);
    }

    public void MenuEvent_OnRight()
    {
         if (!disableSounds)   
            UIPlaySound.Play(sounds.right, 1.0f);
    }

    public void MenuEvent_OnSelect()
    {
        if (!disableSounds)        
            UIPlaySound.Play(sounds.select, 1.0f);
    }

    #endregion
}
