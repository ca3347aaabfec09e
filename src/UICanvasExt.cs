/*
 * Keeps the CanvasScaler matching width or height by screen aspect, in edit mode too, and
 * recomputes only when the screen size changes.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UICanvasExt : MonoBehaviour {
	public CanvasScaler scaler;

	private int lastWidth;
	private int lastHeight;

	private void OnEnable() {
		UpdateScaler();
	}

	private void UpdateScaler() {
		float screenAspect = (float)Screen.width / (float)Screen.height;
		float refAspect = scaler.referenceResolution.y / scaler.referenceResolution.x;
		// A screen narrower than the reference matches width (0), otherwise height (1): a
		// 1920x1080 reference on 4:3 gives 1.33×0.5625=0.75, so width.
		if (screenAspect * refAspect < 1.0f) {
			scaler.matchWidthOrHeight = 0.0f;
		}
		else {
			scaler.matchWidthOrHeight = 1.0f;
		}
		lastWidth = Screen.width;
		lastHeight = Screen.height;
	}

	private void Update() {
		if (lastWidth != Screen.width || lastHeight != Screen.height) {
			UpdateScaler();
		}
	}
}
