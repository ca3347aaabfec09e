/*
 * Swaps a bird from its idle object and spline-driven idle motion to its flying object when
 * startFly is called.
 */
using UnityEngine;
using LoadingScreen;

public class BirdController : MonoBehaviour
{
    public GameObject birdIdle;
    public GameObject birdFly;
    public SplineController splineIdle;

    public void startFly()
    {
        birdIdle.SetActive(false);
        splineIdle.enabled = false;
        birdFly.SetActive(true); 
    }
}
