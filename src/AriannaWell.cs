using UnityEngine;

/** A well object that, when approached, resets Arianna automatically and
	tells her to sit.
 */
public class AriannaWell : AriannaInterestObject {
	public float wellRadius;
	[SerializeField] private MatchTargetHelper matchTarget;

	// Properties
	public override Vector3 GetNearestAnchor(Arianna arianna) {
		Vector3 result = cachedTransform.position;
		return result;
	}

	public override void StartInteract(Arianna arianna) {
		// Prepare the match target
		ComputeMatchTarget(arianna);

		// Prepare SitDown animation state for match target
		SitDown sitDownBehaviour = arianna.animator.GetBehaviour<SitDown>();
		// Set before SitDown so the animation state uses this match target.
		sitDownBehaviour.matchTarget = matchTarget;

		// Make Arianna sit down
		arianna.SitDown();
	}

	public MatchTargetHelper bodyTarget {
		get { return matchTarget; }
	}

	// Utils
	private void ComputeMatchTarget(Arianna arianna) {
		Vector3 direction = arianna.cachedTransform.position - transform.position;
		// Flattened so the target stays upright and lands on the rim in the horizontal plane.
		direction.y = 0;

		Transform targetTransform = matchTarget.transform;

		Quaternion rotation = Quaternion.LookRotation(direction, Vector3.up);
		// With Arianna 3 right and 4 ahead of the well and wellRadius 1, the offset is (0.6, 0,
		// 0.8).
		Vector3 offset = (rotation * Vector3.forward * wellRadius);

		Vector3 targetLocalPosition = matchTarget.cachedTransform.localPosition;
		// Only x and z are replaced, and the target keeps its own height.
		targetLocalPosition.x = offset.x;
		targetLocalPosition.z = offset.z;

		matchTarget.cachedTransform.localPosition = targetLocalPosition;
		matchTarget.cachedTransform.rotation = rotation;
	}
}
