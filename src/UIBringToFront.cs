/*
 * Each enable makes this the last sibling, so it draws above its siblings.
 */
using UnityEngine;

public class UIBringToFront : MonoBehaviour {

    private void OnEnable() {
        transform.SetAsLastSibling();
    }
}
