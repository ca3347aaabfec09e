/*
 * Each frame, if the EventSystem has no selection, it restores the last selected object, provided
 * that object is still active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRegainFocus : MonoBehaviour {

    GameObject lastFocusedItem;

    private void Update() {
        if (EventSystem.current.currentSelectedGameObject == null) {
            if (lastFocusedItem != null && lastFocusedItem.activeInHierarchy) {
                EventSystem.current.SetSelectedGameObject(lastFocusedItem);
            }
        }
        else {
            lastFocusedItem = EventSystem.current.currentSelectedGameObject;
        }

    }
}
