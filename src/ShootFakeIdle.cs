/*
 * Plays the assigned timeline only when it is not already playing and the named level variable is
 * true.
 */
using UnityEngine;

public class ShootFakeIdle : MonoBehaviour
{
    public Interactor timeline;
    public string levelVar;
    private bool checkBool;

    public void shootFake()
    {
        checkBool = GameController.instance.GetLevelVariable(levelVar).BoolValue ;
        if (timeline != null && !timeline.isPlaying && checkBool)
            timeline.Play();
    }
    
}
