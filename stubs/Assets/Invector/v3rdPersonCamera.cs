// Stand-in for Invector's v3rdPersonCamera: follows the player at a distance with its current heading; Teleport snaps it behind the player and re-enables it.
using UnityEngine;

public class v3rdPersonCamera : MonoBehaviour
{
    public Transform target;
    public float defaultDistance = 2.5f;
    public float height = 1.4f;

    Transform Target
    {
        get
        {
            if (target == null)
            {
                GameObject player = GameObject.FindWithTag("Player");
                target = player != null ? player.transform : null;
            }
            return target;
        }
    }

    Vector3 Pivot { get { return Target.position + Vector3.up * height; } }

    public void Teleport()
    {
        enabled = true;
        if (Target == null)
        {
            return;
        }
        transform.rotation = Quaternion.LookRotation(Target.forward);
        transform.position = Pivot - transform.forward * defaultDistance;
    }

    void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }
        transform.position = Pivot - transform.forward * defaultDistance;
    }
}
