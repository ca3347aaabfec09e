/*
 * Keeps a bitmask of the layers of colliders inside the trigger. When the tags match (all or any,
 * by allTagsInside), it schedules one pooled spawn of gameObjectTarget under Origin after
 * delayLoop.
 */
using UnityEngine;

public class InstantiateGameObject : MonoBehaviour {

	public GameObject gameObjectTarget;
	public Transform Origin;
	public TagsCollection tags;
	public bool onlyOnce;
	public float delayLoop;
	
	public bool allTagsInside;
	int layerMask;

	void OnTriggerStay(Collider other)
	{
		if (!isActiveAndEnabled)
			return;

		// Sets this layer's bit; layer 8 adds 256.
		layerMask = layerMask | (1 << other.gameObject.layer);
		CheckAction();
	}

	void OnTriggerEnter( Collider other )
	{
		if (!isActiveAndEnabled)
			return;

		layerMask = layerMask | (1 << other.gameObject.layer);
		CheckAction();

	}

	void OnTriggerExit( Collider other )
	{
		if (!isActiveAndEnabled)
			return;

		// Clears the bit for the whole layer, not for one collider.
		layerMask = layerMask & ~(1 << other.gameObject.layer);
	}
		
	void CheckAction()
	{
		bool actionOnEnter = false;
		if (allTagsInside)
		{
			actionOnEnter = tags.AllLayersSet(layerMask);
		} else {
			actionOnEnter = tags.AnyLayerSet(layerMask);
		}

		// The IsInvoking check allows only one pending spawn at a time.
		if (actionOnEnter && !IsInvoking("Activate"))
		{
			Invoke ("Activate", delayLoop);
		}
	}

	void Activate() {
		ObjectPoolSystem.InstantiateGameObject(gameObjectTarget, Vector3.zero, Quaternion.identity, Origin);
		if (onlyOnce)
		{
			enabled = false;
			GetComponent<Collider> ().enabled = false;
			this.CancelInvoke("Activate");
		}
	}
}
