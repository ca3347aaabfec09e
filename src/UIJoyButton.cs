/*
 * Turns a controller action into a click: a down then an up while the object is active sets
 * IsClicked only for the Update call that sees the release.
 */
using UnityEngine;

public class UIJoyButton {
	public GameObject gameObject;

	public bool IsClicked {
		get {
			return _clicked;
		}
	}
	
	public UIJoyButton() {
		_pressed = false;
		_clicked = false;
	}

	public void Update(string action, ControllerManager controller) {
		_clicked = false;
		if (gameObject.activeSelf) {
			if (controller.GetButtonDown(action)) {
				_pressed = true;
			}
			if (controller.GetButtonUp(action)) {
				if (_pressed) {
					_clicked = true;
				}
				_pressed = false;
			}
		}
	}

	/// <summary>
	/// Resets state so a press held across toggling never counts as a click.
	/// </summary>
	public void Enabled(bool enable) {
		gameObject.SetActive(enable);
		_pressed = false;
		_clicked = false;
	}

	private bool _pressed;
	private bool _clicked;
}
