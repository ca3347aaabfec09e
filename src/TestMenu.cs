/*
 * Debug buttons that show or hide the path between the player and Arianna, and send Arianna to
 * jail or free her.
 */
using UnityEngine;

public class TestMenu : MonoBehaviour {

    public Teseo player;
    public Arianna arianna;
    public Enemy enemy;

    public AI.AIPattern overridePattern;

    void OnGUI()
    {
        if(GUILayout.Button("Show Path"))
        {
            AriannaFinder.ShowPath(player.transform.position, arianna.transform.position, 1);
        }

        if(GUILayout.Button("Hide Path"))
        {
            AriannaFinder.HidePath();
        }

        if (GUILayout.Button("In Jail"))
        {
            // In Jail works through Arianna's death handler, not a separate jail call.
            arianna.OnDead();
        }

        if (GUILayout.Button("Out Jail"))
        {
            arianna.GetComponent<Arianna>().FreeFromJail();
        }
    }

}
