/*
 * Once the player enters the trigger, their movement is locked, the trigger is widened and they
 * turn toward Arianna. Starting the interaction makes her stand up and giggle, then waits for the
 * player to stop and for her to come within distanceToStartMove before ending and starting
 * handByHandAction. Ending unlocks movement and deactivates this object.
 */
using System.Collections;
using UnityEngine;

/** When the player is at close range, looks at Arianna and
    makes her stand up, then waits for her to come close and starts hand-by-hand.
 */
public class CallAriannaInteractor : InteractObject {
	public float distanceToStartMove = 3.0f;
	public TutorialAction handByHandAction;
	public float rotateSpeed;
		
	Teseo thePlayer;

	// InteractObject
	protected override void OnStartInteraction(Invector.vCharacter player) {
		thePlayer = player as Teseo;
		thePlayer.companion.SitUp();
		thePlayer.companion.sounds.PlayGiggle();
		StartCoroutine(InteractCoroutine());
	}

	protected override void OnEndInteraction() {
		if (thePlayer != null) {
			thePlayer.lockMovement = false;
		}
		gameObject.SetActive(false);
	}

	// Logic
	IEnumerator InteractCoroutine() {
		// Wait for deceleration
		while (thePlayer.speed > 0) {
			yield return null;
		}

		Vector3 direction = thePlayer.companion.cachedTransform.position - thePlayer.cachedTransform.position;
		direction.Normalize();

		Arianna arianna = thePlayer.companion;
		// Polled once per frame; with the default 3.0, the hand-by-hand step starts once
		// companionDistance is 3 or less.
		while (arianna.companionDistance > distanceToStartMove) {
			yield return null;
		}

		EndInteraction();

		GameController.instance.GetLevelVariable("AriannaCall").BoolValue = false;
		handByHandAction.StartInteraction(thePlayer);
	}

	IEnumerator RotateTowardArianna() {
		Vector3 direction = thePlayer.companion.cachedTransform.position - thePlayer.cachedTransform.position;
		Quaternion rot = Quaternion.LookRotation(direction);
		// A dot of 0.995 or more means the two rotations nearly match.
		while (Quaternion.Dot(thePlayer.cachedTransform.rotation, rot) < 0.995f) {
			// Each frame moves rotateSpeed * deltaTime of the remaining angle, so the turn eases
			// out (speed 5 at 60 fps covers about 8% per frame).
			thePlayer.cachedTransform.rotation = Quaternion.Slerp(thePlayer.cachedTransform.rotation, rot, rotateSpeed * Time.deltaTime);
			yield return null;	
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			thePlayer = other.GetComponent<Teseo>();
			thePlayer.lockMovement = true;
			GetComponent<SphereCollider>().radius *= 1.5f;	// Broaden interaction collider so that Arianna arrives
			StartCoroutine(RotateTowardArianna());
		}
	}
}
