using UnityEngine;

/// <summary>
/// Pooled arrow: flies from Init along a ballistic path (gravity pulls it down by gravity·t²/2)
/// and sends TakeDamage to the first collider it meets on a hit layer. Any other solid collider
/// stops it without damage; the sender's own colliders and triggers are passed through. It goes
/// back to the pool on impact or after maxLifeTime seconds.
/// </summary>
public class vProjectile : MonoBehaviour
{
    public Damage damage;
    public float projectileSpeed = 40f;
    public float gravity = 9.8f;
    /// <summary>
    /// Radius of the swept sphere; zero sweeps a ray.
    /// </summary>
    public float radius = 0f;
    public float maxLifeTime = 5f;

    const int MaxPassThrough = 8;
    const float Skin = 0.01f;
    // Every layer but Ignore Raycast.
    const int SolidLayers = ~(1 << 2);

    Vector3 velocity;
    HitProperties hitProperties;
    Transform sender;
    float lifeTime;
    bool flying;

    public void Init(Vector3 velocity)
    {
        this.velocity = velocity;
        lifeTime = 0f;
        flying = true;

        if (velocity.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(velocity);
        }
    }

    public void SetHitProperties(HitProperties hitProperties)
    {
        this.hitProperties = hitProperties;
    }

    public void SetSender(Transform sender)
    {
        this.sender = sender;
    }

    void OnDisable()
    {
        flying = false;
    }

    void Update()
    {
        if (!flying)
        {
            return;
        }

        float dt = Time.deltaTime;
        if (dt <= 0f)
        {
            return;
        }

        lifeTime += dt;
        if (lifeTime > maxLifeTime)
        {
            Release();
            return;
        }

        Vector3 start = transform.position;
        Vector3 step = velocity * dt + Vector3.down * (0.5f * gravity * dt * dt);
        velocity += Vector3.down * (gravity * dt);

        RaycastHit hit;
        if (Sweep(start, step, out hit))
        {
            transform.position = hit.point;
            OnHit(hit);
            return;
        }

        transform.position = start + step;
        if (velocity.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(velocity);
        }
    }

    /// <summary>
    /// First solid collider along the step that is not part of the sender.
    /// </summary>
    bool Sweep(Vector3 start, Vector3 step, out RaycastHit hit)
    {
        float remaining = step.magnitude;
        hit = new RaycastHit();
        if (remaining <= 0f)
        {
            return false;
        }

        Vector3 direction = step / remaining;
        Vector3 origin = start;

        for (int i = 0; i < MaxPassThrough && remaining > 0f; i++)
        {
            bool found = radius > 0f
                ? Physics.SphereCast(new Ray(origin, direction), radius, out hit, remaining, SolidLayers)
                : Physics.Raycast(origin, direction, out hit, remaining, SolidLayers);

            if (!found)
            {
                return false;
            }

            if (!hit.collider.isTrigger && !IsSender(hit.collider))
            {
                return true;
            }

            float advance = hit.distance + Skin;
            origin += direction * advance;
            remaining -= advance;
        }
        return false;
    }

    bool IsSender(Collider other)
    {
        return sender != null && other.transform.IsChildOf(sender);
    }

    void OnHit(RaycastHit hit)
    {
        flying = false;
        Collider other = hit.collider;

        if (damage != null && hitProperties != null && (hitProperties.hitLayers.value & (1 << other.gameObject.layer)) != 0)
        {
            damage.hitPosition = hit.point;
            other.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
        }

        Release();
    }

    void Release()
    {
        flying = false;
        ObjectPoolSystem.DestroyGameObject(gameObject);
    }
}
