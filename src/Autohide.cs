/*
 * Hides a mesh at start, using this object's own MeshRenderer when no mesh is assigned.
 */
using UnityEngine;

public class Autohide : MonoBehaviour
{
    public MeshRenderer meshToHide;

    void Start()
    {
        if (meshToHide == null)
            meshToHide = GetComponent<MeshRenderer>();

        meshToHide.enabled = false;
    }
}
