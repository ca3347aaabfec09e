/*
 * Room logic that shuts the exits until the enemies are dead. Activate closes the doors and hides
 * the toDeactivate objects, but only when not already activated and only while some enemy is
 * alive. Update opens the doors and shows the toActivate objects on each frame in which every
 * enemy is dead, and clears activated.
 */
using Invector;
using UnityEngine;

// this trap is active when all the enemyList is dead
public class KillAllEnemyToExit : RoomLogic {

    public Door[] doors;
    public GameObject[] toActivate;
    public GameObject[] toDeactivate;
    public vCharacter[] enemyList;
    public bool activated;
	
	void Awake () {
        activated = false;
	}
		
	void Update () {
        if(CheckAllEnemisDead())
        {
            OpenAllTheDoors();
            activated = false;
        }
	}

    #region Methods

    bool CheckAllEnemisDead()
    {
        // An empty or null list counts as all dead, so with no enemies Activate never closes
        // anything.
        bool isEnemyDead = true;
        if (enemyList != null)
        {
            foreach (vCharacter enemy in enemyList)
            {
                isEnemyDead &= enemy.IsDead();
            }
        }
        return isEnemyDead;
    }

    public void Activate()
    {
        // The activated flag keeps repeated calls from closing the doors and hiding objects again.
        if(!activated && !CheckAllEnemisDead())
        {
            activated = true;
            CloseAllDoors();
        }
    }

    public void Deactivate()
    {
        // Only clears the flag; doors and objects keep their current state.
        activated = false;
    }

    public void CloseAllDoors()
    {
        if (doors != null)
        {
            foreach (Door door in doors)
            {
                door.Close(false);
            }
        }

        if (toDeactivate != null)
        {
            foreach (GameObject item in toDeactivate)
            {
                item.SetActive(false);
            }
        }
    }

    public void OpenAllTheDoors()
    {
        if (doors != null)
        {
            foreach (Door door in doors)
            {
                door.Open();
            }
        }

        if (toActivate != null)
        {
            foreach (GameObject item in toActivate)
            {
                item.SetActive(true);
            }
        }
    }
    #endregion Methods
}
