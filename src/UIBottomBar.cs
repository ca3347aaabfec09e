/*
 * Keeps a row of UIControllerIcon buttons showing the glyphs for the current input type. The row
 * refreshes once at Start and again whenever the controller manager reports an input type change.
 * The subscription is added in OnEnable and removed in OnDisable, so a disabled bar receives no
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBottomBar : MonoBehaviour {
    public UIControllerIcon[] buttons;

    // Use this for initialization
    void Start() {
        UpdateImages();
    }

    void OnEnable() {
        if (GameService.controllerManager != null) {
            GameService.controllerManager.onInputTypeChanged += OnInputTypeChanged;
        }
    }

    void OnDisable() {
        if (GameService.controllerManager != null) {
            GameService.controllerManager.onInputTypeChanged -= OnInputTypeChanged;
        }
    }

    void OnInputTypeChanged() {
        // Changes are ignored unless the bar is active in the hierarchy.
        if (isActiveAndEnabled && gameObject.activeInHierarchy) {
            UpdateImages();
        }
    }

    void UpdateImages() {
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].UpdateImage();
        }
    }

}
