/*
 * Pause screen whose back action resumes play through UIController.current, or through
 * UIEndGameHUD.current if the first is missing.
 */
using UnityEngine;

public class UIPauseMenu : UIMenuScreen
{    
    protected override void HandleCancelOrBack()
    {
        MenuEvent_OnBack();
        if (UIController.current != null)
        {
            UIController.current.ResumeGame();
        }
        else if (UIEndGameHUD.current != null)
        {
            UIEndGameHUD.current.ResumeGame();
        }
    }

    // pause menu cancel has precedence
    protected override void OnUpdate()
    {
        // Replaces the base OnUpdate entirely, so only the Pause button is polled here, not
        // UICancel or HandleApplyChanges.
        if (handleBack && canvasGroup.interactable && menuManager.interactable && GameService.controllerManager.GetButtonDown("Pause")) // use pause here.
        {
            HandleCancelOrBack();
        }
    }
}
