/*
 * Plays soundClip through the nearest UIPlaySound at or above this object, on submit for OnPress
 * or on pointer click for OnClick, so only one input path makes a sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPlaySoundEvent : MonoBehaviour, ISubmitHandler, IPointerClickHandler {

	public enum EventType { OnPress, OnClick };
	public AudioClip soundClip;

	public EventType eventType;

    private UIPlaySound playSound;

    private void Start() {
        // Cached once; GetComponentInParent also checks this object.
        playSound = GetComponentInParent<UIPlaySound>();
    }

	public void PlaySoundOnClick() {
        playSound.PlaySound(soundClip, 1f);
	}

	public void OnSubmit(BaseEventData eventData) {
		if (eventType == EventType.OnPress) {
			PlaySoundOnClick();
		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		if (eventType == EventType.OnClick) {
			PlaySoundOnClick();
		}
	}
}
