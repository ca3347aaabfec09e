/*
 * Runs the new-game screen, where picking a slot opens the mode menu if the slot is empty, or asks
 * to confirm an overwrite first. Normal mode creates the game straight in that slot. Nightmare
 * mode switches to a second slot-selection pass, where only completed normal-mode slots stay
 * enabled and the clicked slot becomes the source. selectedSaveSlot, nightmareSourceSlot and
 * currentState carry the choice across these steps. StartNewGame then copies the slot's mode,
 * fades, loads the intro and deactivates the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class UICreateGameScreen : UIMenuScreen, ISaveSlotSelectHandler
{
    /// <summary>
    /// Decides what a slot click means: choosing the target slot, or choosing the source slot for
    /// nightmare mode.
    /// </summary>
    private enum SelectionState
    {
        SlotSelection,
        NightmareSlotSelection,
    }

    private SaveManager saveManager;

    /// <summary>
    /// Blocks the whole slot list while a menu is open, separately from each slot's own
    /// interactable flag.
    /// </summary>
    public CanvasGroup slotGroup;
    /// <summary>
    /// The array index is the save slot index given to saveManager; OnBecomeActive reads it up to
    /// NUM_SAVE_SLOTS.
    /// </summary>
    public UISaveSlot[] slots;

    public GameObject newGameMenu;
    public GameObject confirmMenu;

    public Button createNormalMode;
    public Button createNightmareMode;    

    public Button defaultConfirmButton;

    public Text nightmareDisabledeHelp;
    public Text nightmareSelectHelp;

    public Text helpBox;

    // Our slot in the save array that's highlighted.
    private int selectedSaveSlot;
    // The slot we're going to copy data from for nightmare mode.
    private int nightmareSourceSlot;
    private SelectionState currentState;

    protected override void Start()
    {
        base.Start();        
    }

    /// <summary>
    /// Resets all state on every activation and rebinds each slot to its saved data, so the list
    /// shows any deletions made earlier.
    /// </summary>
    protected override void OnBecomeActive()
    {
        saveManager = GameService.saveManager;

        selectedSaveSlot = 0;

        nightmareDisabledeHelp.gameObject.SetActive(false);
        nightmareSelectHelp.gameObject.SetActive(false);
        helpBox.gameObject.SetActive(true);        

        newGameMenu.SetActive(false);
        confirmMenu.SetActive(false);
        // -1 means no nightmare source has been chosen yet.
        nightmareSourceSlot = -1;

        currentState = SelectionState.SlotSelection;

        for (int i = 0; i < GameConstants.NUM_SAVE_SLOTS; i++)
        {
            slots[i].Bind(saveManager.GetSlotData(i));
            // Re-enables every slot, since nightmare source selection disables the ones that don't
            // qualify.
            slots[i].interactable = true;
        }
        EnableSlotInteraction(true);
    }

    /// <summary>
    /// Closes the innermost open layer first (mode menu, then confirm menu, then nightmare
    /// selection) and leaves the screen only when none is open.
    /// </summary>
    protected override void HandleCancelOrBack()
    {
        if (newGameMenu.activeSelf)
        {
            CloseCreateGameInterface();
        }
        else if (confirmMenu.activeSelf)
        {
            CloseConfirmMenu();
        }
        else if (currentState == SelectionState.NightmareSlotSelection)
        {
            CloseNightmareMenu();
        }
        else
        {
            MenuEvent_OnBack();
            OnBack();
        }
    }
    #region slot logic
    public void OnSlotSelected(UISaveSlot slot)
    {
        if (currentState == SelectionState.SlotSelection)
        {
            // In this state the clicked slot is the target, and it is kept for the later create
            // step.
            selectedSaveSlot = Array.IndexOf(slots, slot);

            // An occupied slot is not deleted here; the overwrite prompt only delays the mode
            // choice.
            if (!saveManager.HasDataInSlot(selectedSaveSlot))
            {
                OpenCreateGameInterface();
            }
            else
            {
                ShowConfirmOverwrite();
            }
        }
        else if (currentState == SelectionState.NightmareSlotSelection)
        {
            // selectedSaveSlot still holds the target picked earlier, so this stores only the
            // source.
            nightmareSourceSlot = Array.IndexOf(slots, slot);

            CreateAndStartNewNightmarMode();
        }
    }

    public void ShowConfirmOverwrite()
    {
        EnableSlotInteraction(false);
        confirmMenu.gameObject.SetActive(true);
        SetFocus(defaultConfirmButton.gameObject);
    }

    private void OpenCreateGameInterface()
    {
        EnableSlotInteraction(false);

        helpBox.gameObject.SetActive(false);       
        // The nightmare button is enabled only when saveManager reports completed game slots;
        // otherwise a help text is shown instead.
        if (saveManager.HasCompletedGameSlots())
        {
            createNightmareMode.interactable = true;
            nightmareDisabledeHelp.gameObject.SetActive(false);
        }
        else
        {
            createNightmareMode.interactable = false;
            nightmareDisabledeHelp.gameObject.SetActive(true);
        }
        newGameMenu.gameObject.SetActive(true);
        SetFocus(createNormalMode.gameObject);
    }

    private void CloseCreateGameInterface()
    {
        helpBox.gameObject.SetActive(true);
        nightmareSelectHelp.gameObject.SetActive(false);
        newGameMenu.SetActive(false);

        EnableSlotInteraction(true);
        slots[selectedSaveSlot].Select();
        currentState = SelectionState.SlotSelection;
    }

    private void CloseConfirmMenu()
    {
        helpBox.gameObject.SetActive(true);
        nightmareSelectHelp.gameObject.SetActive(false);
        confirmMenu.SetActive(false);

        EnableSlotInteraction(true);
        slots[selectedSaveSlot].Select();
        currentState = SelectionState.SlotSelection;
    }

    /// <summary>
    /// Cancelling source selection returns to the plain slot list, not to the mode menu, and
    /// restores the slots that CreateGame_NewNightmareMode disabled.
    /// </summary>
    private void CloseNightmareMenu()
    {
        helpBox.gameObject.SetActive(true);
        nightmareSelectHelp.gameObject.SetActive(false);
        nightmareSourceSlot = -1;

        EnableSlotInteraction(true);

        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].interactable = true;
        }
        slots[selectedSaveSlot].Select();
        currentState = SelectionState.SlotSelection;
    }

    private void OpenNightmareMenu(int slotWithFocus)
    {
        newGameMenu.SetActive(false);

        // Turns the slot group back on so the slot list can be used to pick the nightmare source.
        EnableSlotInteraction(true);
        nightmareSelectHelp.gameObject.SetActive(true);
        helpBox.gameObject.SetActive(false);

        SetFocus(slots[slotWithFocus].gameObject);
        currentState = SelectionState.NightmareSlotSelection;
    }

    #endregion

    /// <summary>
    /// Confirming the overwrite deletes nothing yet; the slot is cleared only once a mode is
    /// picked, in CreateGame_NewNormalMode or CreateAndStartNewNightmarMode.
    /// </summary>
    public void DeleteSlot_Confirm()
    {
        confirmMenu.SetActive(false);

        OpenCreateGameInterface();
    }

    public void DeleteSlot_Cancel()
    {
        confirmMenu.SetActive(false);

        EnableSlotInteraction(true);
        SetFocus(slots[selectedSaveSlot].gameObject);
    }

    #region create game logic

    public void CreateGame_NewNormalMode()
    {
        newGameMenu.SetActive(false);

        if (saveManager.HasDataInSlot(selectedSaveSlot))
        {
            saveManager.DeleteSlot(selectedSaveSlot);
        }
        // CreateNewNormal takes no slot argument, so the current slot is set first; StartNewGame
        // later reads its mode from this same slot.
        saveManager.SetCurrentSlot(selectedSaveSlot);
        saveManager.CreateNewNormal();

        StartNewGame();
    }

    /// <summary>
    /// Enables only slots that are completed normal-mode games and focuses the first one. For
    /// example, if only slots 1 and 2 qualify, slot 0 is disabled and focus goes to slot 1.
    /// </summary>
    public void CreateGame_NewNightmareMode()
    {

        saveManager.SetCurrentSlot(selectedSaveSlot);
        int first = -1;

        for (int i = 0; i < slots.Length; i++)
        {
            if (saveManager.IsNormalModeAndCompletedSlot(i))
            {
                slots[i].GetComponent<Selectable>().interactable = true;
                if (first == -1) first = i;
            }
            else
            {
                slots[i].GetComponent<Selectable>().interactable = false;
            }
        }
        OpenNightmareMenu(first);
    }

    /// <summary>
    /// The target slot may be the same as the source slot; only another game in the target is
    /// deleted, since CreateNewNightmare reads the source.
    /// </summary>
    private void CreateAndStartNewNightmarMode()
    {
        // Locks the whole screen so that no further clicks arrive while the new game starts.
        DisableInteraction();

        nightmareSelectHelp.gameObject.SetActive(false);

        saveManager.SetCurrentSlot(selectedSaveSlot);

        if (selectedSaveSlot != nightmareSourceSlot && saveManager.HasDataInSlot(selectedSaveSlot)) // overriding a nightmare game.
        {
            saveManager.DeleteSlot(selectedSaveSlot);
        }
        // The target is already the current slot; only the source index is passed.
        saveManager.CreateNewNightmare(nightmareSourceSlot);

        StartNewGame();
    }
    #endregion

    /// <summary>
    /// Only the group flag changes, so slots disabled one by one for nightmare selection stay
    /// disabled when the group is re-enabled.
    /// </summary>
    private void EnableSlotInteraction(bool interactable)
    {
        slotGroup.interactable = interactable;
    }

    /// <summary>
    /// Must run after the game is created, because the mode is read from the current slot.
    /// </summary>
    public void StartNewGame()
    {
        GetComponent<CanvasGroup>().interactable = false;
        // when we create a new game copy this slots game mode in to our main mode.
        GameService.GameMode = saveManager.CurrentSlotMode();
        StartCoroutine(NewGameCoroutine());
    }

    private IEnumerator NewGameCoroutine()
    {
        // Waits one frame end before fading; the fade is skipped if no CanvasFade is found above
        // this screen.
        yield return new WaitForEndOfFrame();

        var fade = GetComponentInParent<CanvasFade>();
        if (fade != null)
        {
            fade.FadeIn();
            yield return fade.WaitForFade();
        }

        LoadingManager.LoadIntro();

        // The menu canvas is hidden only after the intro load has been requested.
        GetComponentInParent<Canvas>().enabled = false;

        Deactivate();
    }
}
