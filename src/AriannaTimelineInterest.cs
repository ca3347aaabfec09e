using UnityEngine;

/** An object in the 3D world that triggers a timeline when arianna is near.
 */
public class AriannaTimelineInterest : AriannaInterestObject {
	// Data
	private Interactor timeline;

	// Timeline behaviour
	protected override void Start() {
		timeline = GetComponent<Interactor>();
		base.Start();
	}

	public override void StartInteract(Arianna arianna) {
		// A timeline already playing is left running, and interaction is disabled either way.
		if (!timeline.isPlaying) {
			timeline.Play();
		}
		DisableInteraction();
	}
}
