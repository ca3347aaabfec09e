/*
 * Shows the glyph for one of a fixed set of UI input actions in an Image, using the enum member's
 * name as the ControllerGlyphMap key. It refreshes at Start and on input type changes while
 * enabled; the subscription follows OnEnable and OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControllerIcon : MonoBehaviour {
    public Image image;
    public UIInputAction uiInputAction;

    // Use this for initialization
    void Start() {
        UpdateImage();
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
        if (isActiveAndEnabled && gameObject.activeInHierarchy) {
            UpdateImage();
        }
    }

    public void UpdateImage() {
        if (image != null) {
            // For example, UIInputAction.UICancel looks up "UICancel".
            var img = ControllerGlyphMap.GetInputActionSprite(uiInputAction.ToString());

            if (img != null) {
                image.sprite = img;
            }
        }
    }

    /// <summary>
    /// Member names act as lookup keys through ToString, so renaming a member changes which glyph
    /// it finds.
    /// </summary>
    public enum UIInputAction {
        UISubmit,
        UICancel,
        UIButtonX,
        UIButtonY,
        UIHelp
    }

}
