using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A class inheriting from this is a manager that keeps track of UIScreens and makes sure they do the correct
/// state of things when we move front and back between views in the menu.
/// </summary>
public class UIMenuManager : MonoBehaviour
{    
    public UIMenuScreen firstActiveScreen; // the first screen to show when someone shows this menu.       
    public bool interactable { get; set; }
    protected UIMenuScreen activeScreen; // current active screen.
    protected bool inTransition;
    private bool hide;
    
	/// <summary>
	/// Empty on purpose; screen setup happens in Show.
	/// </summary>
	public void OnEnable() 
	{
        
	}
    
    /// <summary>
    /// Make the menu appear, with its first screen selected.
    /// </summary>
    public void Show()
    {
        inTransition = false;
        interactable = true;
        hide = false;

        // because of how transition and activations are defers when someone calls enable (weird method call order) we need this.
        activeScreen = null; // should not be possible to have an item active at this point!
        ActivateScreen(firstActiveScreen); // always set default screen.
    }

    /// <summary>
    /// hide the menu.
    /// </summary>
    public void Hide()
    {
        // During a transition the hide is only noted. SwitchCoroutine carries it out when the
        // transition ends.
        if (inTransition)
        {
            hide = true;
        }
        else
        {
            inTransition = false;
            hide = false;

            if (activeScreen != null)
            {
                activeScreen.Deactivate(); // disables all elements, so no need to do the setup of the selected item in inactive anymore.
                activeScreen = null;
            }
        }        
    }

    /// <summary>
    /// Gets the current active screen
    /// </summary>
    public UIMenuScreen ActiveScreen { get {  return activeScreen; } }

    /// <summary>
    /// Rejected with an error while a transition is pending. Focus is given right away, unlike
    /// SwitchScreen.
    /// </summary>
    public void ActivateScreen(UIMenuScreen screen)
    {
        if (inTransition)
        {
            dbg.LogError("UIManager transition pending. Cannot activate screen " + screen.name);
            return;
        }

        if (activeScreen == screen) { return; } // if this is our current screen, don't do the transition event. (We're already there.)
        
        if (activeScreen != null)
        {
            activeScreen.Deactivate(); // disables all elements, so no need to do the setup of the selected item in inactive anymore.
        }

        screen.Activate();
        activeScreen = screen;

        activeScreen.GainFocus(); // select the selected element now.
    }

    /// <summary>
    /// Focus is given in a coroutine so it waits until the EventSystem has finished its current
    /// selection.
    /// </summary>
    public void SwitchScreen(UIMenuScreen currentScreen, UIMenuScreen wantedScreen)
    {       
        if (inTransition)
        {
            return; // ignore switches while a transition is pending.
        }

        if (currentScreen == wantedScreen) { return; } // if this is our current screen, don't do the transition event. (We're already there.)

        currentScreen.Deactivate();
        wantedScreen.Activate();             
        activeScreen = wantedScreen;   
     
        // deal with focus.
        StartCoroutine(GainFocusCoroutine()); 
    }

    // currently useless to do a transition.
    private IEnumerator SwitchCoroutine(UIMenuScreen currentScreen, UIMenuScreen wantedScreen)
    {
        inTransition = true;

        currentScreen.Deactivate();
        activeScreen = null; // should not be possible to have an item active at this point!

        yield return null;

        wantedScreen.Activate(); // when this is done we should become active.
        activeScreen = wantedScreen;

        yield return StartCoroutine(GainFocusCoroutine());

        inTransition = false;

        if (hide)
        {
            Hide();
        }          
    }

    /// <summary>
    /// Waits while the EventSystem is selecting, since SetSelectedGameObject is ignored during a
    /// selection.
    /// </summary>
    protected IEnumerator GainFocusCoroutine()
    {
        while (EventSystem.current.alreadySelecting)
        {
            yield return null;
        }
        if (activeScreen != null)
        {
            activeScreen.GainFocus();
        }            
    }
}
