/*
 * Turns every behaviour in activateList on when a collider that passes the tags check enters the
 * trigger, and turns them all off when such a collider leaves.
 */
using UnityEngine;

public class ActivateBehaviorTrigger : MonoBehaviour {
    public Behaviour[] activateList;
    public TagsCollection tags;

    // The name say all
    void OnTriggerEnter(Collider collider)
    {
        if (tags.IsTagInList(collider.gameObject))
        {
            for (int i = 0; i < activateList.Length; i++)
            {
                activateList[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// No count of colliders is kept, so one matching exit disables everything even while another
    /// match is still inside.
    /// </summary>
    void OnTriggerExit(Collider collider)
    {
        if (tags.IsTagInList(collider.gameObject))
        {
            for (int i = 0; i < activateList.Length; i++)
            {
                activateList[i].enabled = false;
            }
        }
    }
}
