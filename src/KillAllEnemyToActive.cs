/*
 * Turns on every object in items once each enemy in enemyList is dead. Awake disables the
 * component, so something must enable it. Update then checks each frame and disables the component
 * again after activating the items.
 */
using Invector;
using UnityEngine;

// this trap is active when all the enemyList is dead
public class KillAllEnemyToActive : MonoBehaviour {

    public GameObject[] items;
    public vCharacter[] enemyList;
	
    void Awake()
    {
        this.enabled = false;
    }
	void Update () {
		if (CheckAllEnemisDead())
        {
            ActiveAllTheDoors();
            this.enabled = false;
        }
	}

    bool CheckAllEnemisDead()
    {
        // The check starts true, so a null or empty enemy list counts as all dead.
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

    public void ActiveAllTheDoors()
    {
        foreach (GameObject item in items)
        {
            item.SetActive(true);
        }
    }
}
