using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;

/// <summary>
/// Only slots that hold data can be clicked.
/// </summary>
public class UILoadGameScreen : UIMenuScreen, ISaveSlotSelectHandler
{
    public UISaveSlot[] slots;

    protected override void OnBecomeActive()
    {
        SaveManager saveManager = GameService.saveManager;

        for (int i = 0; i < GameConstants.NUM_SAVE_SLOTS; i++)
        {
            GameDataSlot data = saveManager.GetSlotData(i);
            slots[i].Bind(data);
            slots[i].interactable = saveManager.HasDataInSlot(i);
        }
    }

    public void OnSlotSelected(UISaveSlot slot)
    {
        SaveManager saveManager = GameService.saveManager;

        saveManager.SetCurrentSlot(Array.IndexOf(slots, slot));
        LoadGame();
    }

    public void LoadGame()
    {        
        GetComponent<CanvasGroup>().interactable = false;
        StartCoroutine(LoadGameCoroutine());         
    }

    /// <summary>
    /// Waiting one frame lets the disabled canvas group take effect before the save is loaded.
    /// </summary>
    private IEnumerator LoadGameCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // load the current save slot's data file and create a saveContext we can use.
        // this is also vaild for continued games.
        GameService.saveManager.LoadCurrentSlot();
        
        // set our game mode, this is used for stuff like score multipliers.
        GameService.GameMode = GameService.saveManager.CurrentSlotMode(); 

        yield return null;

        var fade = GetComponentInParent<CanvasFade>();
        if (fade != null)
        {
            fade.FadeIn();
            yield return fade.WaitForFade();
        }
        // now decide to load either a new game or a continued game.
        if (GameService.saveManager.context.gameData.GetBool("FirstPlaying", false))
        {
            LoadingManager.LoadLevel(GameConstants.LVL_INTRO, false);
        }
        else
        {
            if (GameService.GameMode == GameConstants.NORMAL_MODE)
                LoadingManager.LoadLevel(GameConstants.LVL_GAME, false);
            else if (GameService.GameMode == GameConstants.NIGHTMARE_MODE)
                LoadingManager.LoadLevel(GameConstants.LVL_NIGHTMARE, false);
            else
            {
                dbg.LogError("Unknown game mode. Loading normal");
                LoadingManager.LoadLevel(GameConstants.LVL_GAME, false);
            }
        }                        
        GetComponentInParent<Canvas>().enabled = false;
        Deactivate();
    }
}
