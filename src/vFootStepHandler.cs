/*
 * Stores which material index a footstep uses and whether it is matched by material name or
 * texture name. FootStepObject pairs the sending transform with a name.
 */
using UnityEngine;

public class vFootStepHandler : MonoBehaviour
{
    [Tooltip("Use this to select a specific material or texture if your mesh has multiple materials, the footstep will play only the selected index.")]
    [SerializeField]
    private int materialIndex = 0;
    public StepHandleType stepHandleType;
    public enum StepHandleType
    {
        materialName, textureName
    }

    /// <summary>
    /// Read-only access to the serialized materialIndex.
    /// </summary>
    public int material_ID
    {
        get
        {
            return materialIndex;
        }
    }
}

public struct FootStepObject
{
    public string name;
    public Transform sender;
    public FootStepObject(Transform sender, string name = "")
    {
        this.name = name;
        this.sender = sender;
    }
}
