/*
 * Switches the two eye trail renderers on or off together, skipping either one that is unassigned.
 */
using UnityEngine;

public class RedEyeGlow : MonoBehaviour
{
    public TrailRenderer LeftEye;
    public TrailRenderer RightEye;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void EnableTrailEye()
    {
        if(LeftEye != null)
        {
            LeftEye.enabled = true;
        }
        if (RightEye != null)
        {
            RightEye.enabled = true;
        }
    }

    public void DisableTrailEye()
    {
        if (LeftEye != null)
        {
            LeftEye.enabled = false;
        }
        if (RightEye != null)
        {
            RightEye.enabled = false;
        }
    }
}
