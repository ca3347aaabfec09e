/*
 * Turns the statue object by rotationValue degrees around Y over time seconds through iTween, or
 * snaps its rotation back to that of originalPosition.
 */
using UnityEngine;

public class dragonStatue : MonoBehaviour
{

    public GameObject dragonState;
    public Transform originalPosition;
    Vector3 rotation;
    public int rotationValue = 30;
    public float time = 1;


    void Start()
    {
        // Built once here, so later changes to rotationValue have no effect.
        rotation = new Vector3(0, rotationValue, 0);
    }
    void RotateStatue()
    {
        iTween.RotateAdd(dragonState, rotation, time);
    }

    void ResetPosition()
    {
        dragonState.transform.rotation = originalPosition.rotation;
    }
}
