/*
 * When enabled, waits until the end of the frame, remembers the EventSystem's current selection,
 * and then selects elementWithFocus. When disabled, it restores that remembered selection if it
 * had moved focus.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class UISetFocusOnEnable : MonoBehaviour {
    public GameObject elementWithFocus;
    GameObject lastSelectedGameObject = null;

    void OnEnable() {
        StartCoroutine(LateFocusUpdate());
    }

    void OnDestroy() {
        elementWithFocus = null;
    }

    void OnDisable() {
        // If elementWithFocus was already selected when focus was set, the remembered object
        // equals it and nothing is restored.
        if (elementWithFocus != null && lastSelectedGameObject != elementWithFocus && EventSystem.current != null) {
            EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
        }
    }

    IEnumerator LateFocusUpdate() {
        // The selection change happens only after the frame in which this object was enabled has
        // finished rendering.
        yield return new WaitForEndOfFrame();
        SetFocus();
    }

    public void SetFocus() {
        // Unlike OnDisable, this assumes EventSystem.current exists.
        lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        if (elementWithFocus != null && lastSelectedGameObject != elementWithFocus) {
            EventSystem.current.SetSelectedGameObject(elementWithFocus);
        }
    }

    public void Close() {
        gameObject.SetActive(false);
    }

}
