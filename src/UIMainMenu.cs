using UnityEngine.UI;

public class UIMainMenu : UIMenuScreen
{
    public Button btnLoadGame;

    protected override void OnBecomeActive()
    {            
        // The load button is hidden when no slot holds a valid save.
        btnLoadGame.gameObject.SetActive(GameService.saveManager.AnyValidSlot()); // set active if at least some save slot has data.
    }
}
