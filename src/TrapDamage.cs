/*
 * A pooled damage-over-time effect attached to one character. Init resets the counters and
 * registers the effect with the character. Each LateUpdate moves the effect to the character's
 * capsule centre, builds up damageRate times deltaTime and deals whole points once at least one
 * has built up. When the duration runs out or the target dies, the effect asks the target to
 * remove it. OnRemove stops the sound and particles and returns the object to the pool.
 */
using UnityEngine;
using Invector;

public class TrapDamage : MonoBehaviour
{
	public int trapID { get; set; }
	public vCharacter target { get; set; }

	public AudioSource sfx;
	public ParticleSystem particles;
	public GameObject trap;

	private float damageRate;
	private float accumDamage;
	private float time;
	private float duration;
	private Transform cachedTransform;
	private bool isCompanion;

	public void Init(int trap, float rate, float damageTime, vCharacter character)
	{
		trapID = trap;
		damageRate = rate;
		accumDamage = 0.0f;
		time = 0.0f;
		duration = damageTime;
		cachedTransform = transform;
		// This reset is overwritten by the first LateUpdate while the target is alive.
		cachedTransform.position = Vector3.zero;
		cachedTransform.rotation = Quaternion.identity;
		target = character;
		character.AddTrapDamage(this);
		// Companions take damage through a different path below.
		isCompanion = target.CompareTag("CompanionAI");
	}

	public void OnRemove()
	{
		if (particles != null)
		{
			particles.Stop();
		}
		if (sfx != null)
		{
			sfx.Stop();
		}
		ObjectPoolSystem.DestroyGameObject(gameObject, 0);
	}

	public void LateUpdate()
	{
		if (target != null && !target.IsDead())
		{
			cachedTransform.position = target.capsuleCollider.bounds.center;
			
			// Example: rate 2.5 at 60 fps adds about 0.042 per frame, reaching 1 after about 24
			// frames.
			accumDamage += damageRate * Time.deltaTime;
			time += Time.deltaTime;
			if (accumDamage >= 1.0f)
			{
				// play the sfx and particles
				if (sfx != null)
				{
					sfx.Play();
				}
				if (particles != null)
				{
					particles.Play();
				}
				
				float floorDamage = Mathf.Floor(accumDamage);
				if (!isCompanion)
				{
					// Only whole points are dealt and the fraction is carried over, so a rate of
					// 2.5 over 2 seconds deals 5 points in total.
					accumDamage -= floorDamage;
					target.ReduceHealth((int) floorDamage);
				}
				else
				{
					// For companions, damage goes through Arianna.ContinuousDamage along with the
					// trap object.
					target.GetComponent<Arianna>().ContinuousDamage(trap, (int) floorDamage);
				}
			}
			
			// A duration of zero or less keeps the effect until the target dies.
			if (duration > 0.0f)
			{
				if (time >= duration)
				{
					target.RemoveDamage(this);
				}
			}
		}
		else
		{
			target.RemoveDamage(this);
		}
	}
}
