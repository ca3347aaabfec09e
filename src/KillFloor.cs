/*
 * Kills characters that fall into the trigger. A vCharacter tagged Player or Enemy gets zero
 * health, is marked as killed by the floor and has its health checked. The player also loses the
 * third-person camera at once, and its body is frozen after waitBeforeKill seconds. An enemy's
 * body becomes kinematic immediately.
 */
using UnityEngine;
using System.Collections;
using Invector;

public class KillFloor : MonoBehaviour
{
	public float waitBeforeKill = 2;

	void OnTriggerEnter(Collider other)
	{
		// The vCharacter must sit on the same object as the entering collider.
		vCharacter character = other.GetComponent<vCharacter>();
		if(character != null)
		{
			if(character.CompareTag("Player"))
			{
				KillPlayer(character);
			}
			else if(character.CompareTag("Enemy"))
			{
				KillEnemy(character);
			}
		}
	}
	
	void KillPlayer(vCharacter player)
	{
		player.currentHealth = 0;
		player.killedByFloor = true;
		player.CheckHealth();
		
		// The camera stops following at once, so it stays put while the player keeps falling.
		Camera.main.GetComponent<v3rdPersonCamera>().enabled = false;
		
		StartCoroutine(KillLate(player));
	}
	
	void KillEnemy(vCharacter enemy)
	{
        enemy.currentHealth = 0;
        enemy.killedByFloor = true;
        enemy.CheckHealth();

        enemy.GetComponent<Rigidbody>().isKinematic = true;
	}
	
	IEnumerator KillLate(vCharacter player)
	{
		// Real time is not scaled by Time.timeScale, so the delay still passes when the game is
		// slowed.
		yield return new WaitForSecondsRealtime(waitBeforeKill);
		// Freeze the character's body in place
		Rigidbody rigidBody = player.GetComponent<Rigidbody>();
		rigidBody.isKinematic = true;
		rigidBody.constraints = RigidbodyConstraints.FreezeAll;
	}
}
