/*
 * Blinks the colour of the first count targets between normalColor and blinkColor by evaluating
 * blinkCurve at a phase from 0 to 1. The phase advances in unscaled time divided by blinkPeriod.
 * The component starts disabled in Awake and is switched with TurnOn and TurnOff. Disabling
 * restores normalColor on every target, not only the first count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBlinkColor : MonoBehaviour {
    public Graphic[] targets;
    [Range(0.1f, 5.0f)]
    public float blinkPeriod;
    public Color blinkColor;
    public Color normalColor;
    public bool loop = true;
    public AnimationCurve blinkCurve;

    float blinkTime;
    int _count = 0;

    public void TurnOn() {
        enabled = true;
    }

    public void TurnOff() {
        enabled = false;
    }

    public int count { 
        get {
            return _count;
        }
        set {
            _count = value;
        }
    }

    void Awake() {
        enabled = false;
        // Awake reads targets.Length, so targets must be assigned; count defaults to all of them.
        _count = targets.Length;
    }

    void Update() {
        if (targets == null || targets.Length == 0) {
            return;
        }
        
        // For example, a blinkPeriod of 0.5 adds 2 per second, giving one cycle every 0.5 s.
        // Looping subtracts 1 and keeps the overshoot.
        blinkTime += Time.unscaledDeltaTime / blinkPeriod;
        if (blinkTime > 1.0f) {
            if (loop) {
                blinkTime --;
            }
            else {
                // When not looping, this last frame still evaluates the curve just past 1 before
                // OnDisable resets the colours.
                enabled = false;
            }
        }
        float val = blinkCurve.Evaluate(blinkTime);

        for (int i = 0, imax = Mathf.Min(_count, targets.Length); i < imax; i++) {
            targets[i].color = Color.Lerp(normalColor, blinkColor, val);
        }
    }

    void OnDisable() {
        if (targets != null) {
            for (int i = 0; i < targets.Length; i++) {
                targets[i].color = normalColor;
            }
        }
    }

    void OnEnable(){
        blinkTime = 0.0f;
    }
}
