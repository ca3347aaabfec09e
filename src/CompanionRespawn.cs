/*
 * Respawn point for the companion: Show lights particles and enables interaction, and
 * RespawnCompanion moves Arianna.current here, then disables both.
 */
using UnityEngine;

public class CompanionRespawn : MonoBehaviour
{
	public	Transform		respawnPosition;
	public	ParticleSystem	respawnParticles;
	public	Interactable	interactable;

	void Start()
	{
		respawnParticles.Stop();
		interactable.DisableInteraction();
	}

	public void Show()
	{
		respawnParticles.Play();
		interactable.EnableInteraction();
	}

	public void RespawnCompanion()
	{
		respawnParticles.Stop();
		Arianna.current.OnRespawn( respawnPosition.position, respawnPosition.rotation );
		interactable.DisableInteraction();
	}
}
