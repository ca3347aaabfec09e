/*
 * Ends the last playable level: input is disabled, the game is saved, the screen fades to white,
 * and after one more second an ending scene is chosen. A positive ARIANNA_DEAD global selects the
 * bad ending. Otherwise the full ending loads when every level variable named in
 * GameConstants.ECHOES is true, and the normal ending loads when any is not. Each branch unlocks
 * its own completion trophy, plus the nightmare trophy in that mode.
 */
using System.Collections;
using UnityEngine;

public class EndLevel : MonoBehaviour
{
    public void LoadFinalLevel()
    {
        Teseo.current.GetComponent<vThirdPersonInput>().enabled = false;
        StartCoroutine(LoadNextLevel());
    }

    IEnumerator LoadNextLevel()
    {
        // salva il livello
        GameController.instance.SaveGame();

        CanvasFade fadeComponent = UIController.current.GetComponent<CanvasFade>();
        
        // fade to White
        if (fadeComponent != null)
        {
            fadeComponent.FadeInToWhite();
            yield return fadeComponent.WaitForFade();
        }
        
        yield return new WaitForSeconds(1f);

        // carica il prossimo livello
        int ariannDead = GameController.instance.GetGlobalVariable("ARIANNA_DEAD").IntValue;
        bool allEchoes = true;
        // allEchoes starts true and is ANDed with each flag, so a single false echo gives the
        // normal ending, and an empty ECHOES list leaves it true.
        for (int i = 0; i < GameConstants.ECHOES.Length; ++i)
        {
            allEchoes &= GameController.instance.GetLevelVariable(GameConstants.ECHOES[i]).BoolValue;
        }


        // This trophy is added alongside the ending's own.
        if (GameService.GameMode == GameConstants.NIGHTMARE_MODE)
        {
            GameAchievements.UnlockTrophy(TrophyIDS.COMPLETE_NIGHTMARE);
        }

        if (ariannDead > 0)
        {
            GameAchievements.UnlockTrophy(TrophyIDS.COMPLETE_BAD);
            LoadingManager.LoadLevel(GameConstants.LVL_FINAL_DEAD, false);
            
        }
        else
        {
            if (allEchoes)
            {
                GameAchievements.UnlockTrophy(TrophyIDS.COMPLETE_FULL);
                LoadingManager.LoadLevel(GameConstants.LVL_FINAL_ALLECHOES, false);
               
            }
            else
            {
                GameAchievements.UnlockTrophy(TrophyIDS.COMPLETE_NORMAL);
                LoadingManager.LoadLevel(GameConstants.LVL_FINAL, false);
            }
        }
    }
}
