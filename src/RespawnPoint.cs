/*
 * Makes this point the level checkpoint, then saves the game if asked, resets Teseo.current and
 * respawns enemies if asked, in that order.
 */
using UnityEngine;
using UnityEngine.Events;

public class RespawnPoint : MonoBehaviour
{
    public bool enableAriannaRadar;
    public bool respawnEnemiesOnActivate = true;
    public bool saveGameOnActivate = true;
    public string uniqueID;
	
    public int GetUniqueID() 
    {
        // Hashes uniqueID to an int, so equal strings always give equal IDs.
        return Animator.StringToHash(uniqueID);
    }

	public void ActivateRespawnPoint()
	{
		GameAchievements.UnlockTrophy(TrophyIDS.ONE_TIME_SAVE);
		var levelManager = GameController.GetInstance<LevelManager>();
		levelManager.SetCheckpoint(this);

		if (saveGameOnActivate)
		{
			levelManager.SaveGame();
		}
		
		Teseo.current.ResetOnSave();

		if (respawnEnemiesOnActivate)
		{
            levelManager.RespawnEnemies();
		}
	}
}
