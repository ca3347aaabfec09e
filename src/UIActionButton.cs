/*
 * Turns an input action into a button. While enabled, it polls the controller manager every frame
 * and raises onClick when that action's button goes down, and it keeps the attached Image showing
 * the glyph sprite mapped to the action. Each OnEnable opens a lockout of waitBeforeInputValid
 * seconds, and presses during that time are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIActionButton : MonoBehaviour {

    public UnityEvent onClick;

    public string inputAction;
    public float waitBeforeInputValid = 0.1f;

    Image image;
    bool inputEnabled;
    float timer;

    // Use this for initialization
    void Start() {
        image = GetComponent<Image>();
        UpdateButton();
    }

    void OnEnable() {
        // A wait of zero or less enables input at once. Otherwise Update counts the timer down;
        // for example, 0.1 s at 60 fps takes about six frames.
        inputEnabled = waitBeforeInputValid <= 0.0f;
        timer = waitBeforeInputValid;
        UpdateButton();
    }

    // Update is called once per frame
    void Update() {
        if (timer > 0.0f) {
            timer -= Time.deltaTime;
            inputEnabled = timer <= 0.0f;
        }
        UpdateButton();

        if (inputEnabled && GameService.controllerManager != null && GameService.controllerManager.GetButtonDown(inputAction)) {
            NotifyListeners();
        }
    }

    void NotifyListeners() {
        if (onClick != null) {
            onClick.Invoke();
        }

    }

    public void UpdateButton() {
        if (image != null) {
            Sprite img = ControllerGlyphMap.GetInputActionSprite(inputAction);
            // The sprite is reassigned only when the mapped glyph differs, so calling this every
            // frame from Update leaves an unchanged image alone. A null glyph keeps the current
            // sprite.
            if (img != null && image.sprite != img) {
                image.sprite = img;
            }
        }
    }
}
