/*
 * Trip rope that knocks down a listed character crossing it fast enough, close to the rope's
 * forward axis. On entry it checks the character's speed and the angle of its heading. It then
 * sends a zero-value hit with knockdown 100, whose direction depends on facing, and plays an
 * optional interactor. The triggered flag blocks repeat hits until something leaves the trigger.
 */
using UnityEngine;

public class RopeTrap : AbstractTrap {

    bool triggered;
    public float maxActivationAngle;
    public BoxCollider ropeCollider;
    public Interactor interactor;

    public float minSpeed = 0.6f;

	void OnTriggerEnter(Collider other)
    {
        if (!triggered && tagsCollection.IsTagInList(other.gameObject))
        {
            Invector.vCharacter characterHandler = other.gameObject.GetComponent<Invector.vCharacter>();

            if (ignoreTriggerOnDashRoll && (characterHandler.rolling || characterHandler.dashing))
            {
                return;
            }

            float speed = characterHandler.animator.velocity.magnitude;
            // With minSpeed 0.6, a character moving at 0.5 passes without tripping.
            if(Mathf.Abs(speed) < minSpeed)
            {
                return;
            }

            Vector3 dir = characterHandler.cachedTransform.forward;
            // On walk backwards
            if(speed < 0)
            {
                dir = -dir;
            }

            float dot = Vector3.Dot(other.transform.forward, dir);
            float angle = Mathf.Abs(Vector3.Angle(transform.forward, dir));

            // Motion along either direction of the trap's forward is accepted. With
            // maxActivationAngle 30, angles of 20 and 165 pass, and 90 does not.
            if( angle < maxActivationAngle || (180 - angle) < maxActivationAngle)
            {
                TriggerTrap(other.gameObject, dot);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Any collider leaving re-arms the trap, not only a listed one.
        triggered = false;
    }

    void TriggerTrap(GameObject other, float direction)
    {
        damage.attackAbilities.knockdown = 100;
        // The hit direction is 1 when the other object's forward is within 90 degrees of the
        // heading, and -1 otherwise.
        int hitDirection = direction > 0 ? 1 : -1;
        InflictDamage(0, other.GetComponent<Invector.vCharacter>(), transform.position, hitDirection);
        triggered = true;

        if (interactor != null)
        {
            interactor.Play();
        }
    }
}
