/*
 * Empty abstract base shared by room behaviour components; it adds nothing to MonoBehaviour.
 */
using UnityEngine;

public abstract class RoomLogic : MonoBehaviour
{
    protected RoomLogic()
    {
    }
}
