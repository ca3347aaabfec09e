/*
 * Test harness that spawns numEnemies copies of a prefab in Awake. It lays them out on a flat grid
 * with numRow enemies per row and dist between them, and redoes the layout on the next Update
 * whenever reposition is set.
 */
using UnityEngine;

public class Test_AI : MonoBehaviour {

    public GameObject prefab;
    public int numEnemies;
    public int numRow;
    public float dist;
    public bool reposition;

    GameObject[] enemies;
    AIDirector aiDirector;

    // Use this for initialization
    void Awake () {
        enemies = new GameObject[numEnemies];

        for(int i = 0; i < numEnemies; i++)
        {
            enemies[i] = GameObject.Instantiate(prefab);
        }

        reposition = true;
	}
	
	// Update is called once per frame
	void Update () {
        if(reposition)
        {
            MakeGrid();
            reposition = false;
        }
	}

    private void MakeGrid()
    {
        for (int i = 0; i < enemies.Length; i++)
        {
            // With numRow 4, enemy 6 goes to row 1, column 2, at (2·dist, 0, dist).
            int row = i / numRow;
            int column = i % numRow;

            enemies[i].transform.position = new Vector3(dist * column, 0, dist * row);
        }
    }

}
