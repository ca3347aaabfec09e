using UnityEngine;

/** An interactible object.
 */
public abstract class InteractObject : MonoBehaviour {
	protected bool terminateInteraction;
	
	protected virtual void Awake() {
		enabled = false;  // to be activated only if this is the interactible object closest to the player
	}

	/// <summary>
	/// Reads true when disabled or once EndInteraction has run.
	/// </summary>
	public bool terminated { get { return !enabled || terminateInteraction; } }

	public virtual float NormalizedInteractionTime() {
		return 0;
	}

	public void StartInteraction(Invector.vCharacter player) {
		// Cleared before enabling, so terminated is false while OnStartInteraction runs.
		terminateInteraction = false;
		enabled = true;
		OnStartInteraction(player);
	}
	
	public void EndInteraction() {
		// Disabled first, so a subclass's OnDisable still sees the interaction running.
		enabled = false;
		terminateInteraction = true;
		OnEndInteraction();
	}

    public virtual bool CanInteract(Invector.vCharacter player) { return true; }
	protected abstract void OnStartInteraction(Invector.vCharacter player);
	protected abstract void OnEndInteraction();
}
