using UnityEngine;

/// <summary>
/// A pooled area spell that waits activationDelay seconds and plays its sound, then deals damage to
/// every collider on layer within radius, once every damageFrequence seconds, for duration seconds.
/// After that it returns to the pool or just deactivates. OnPoolAwake resets the timers and
/// particles on each reuse, and Start calls it so an instance placed in the scene also works.
/// </summary>
public class SpellDamage : PoolBehavior {
    public LayerMask layer;
    public float activationDelay;
    public float duration;
    public float radius;
    public float damageFrequence;
    public Damage damage;
    [HideInInspector]
    public Transform sender;
    public ParticleSystem particles;
    public PoolComplexEffect poolEffect;
    public bool destroyWhenEnd = true;

    float damageTimer;
    float timer;
    float delay;


    void Start()
    {
        OnPoolAwake();
    }

    public override void OnPoolAwake()
    {
        // A damage timer of 0 makes the first tick happen on the first frame after the delay ends.
        damageTimer = 0;
        delay = activationDelay;
        timer = duration;
        // -1 until the first tick; every tick fetches its own ID.
        damage.attackID = -1;
        particles.Stop();
        particles.time = 0f;
        particles.Play(true);

        if (poolEffect)
        {
            poolEffect.OnPoolAwake();
        }
    }

    public override void OnPoolRelease()
    {
        particles.Stop();

        if (poolEffect)
        {
            poolEffect.OnPoolAwake();
        }
    }

    void Update()
    {
        // The sound plays only on the frame the delay crosses zero, so with activationDelay at 0
        // or below it is not started here.
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            if (delay <= 0f)
            {
                GetComponent<AudioSource>().Play();
            }
        }
        else if (timer > 0f)
        {
            timer -= Time.deltaTime;
            damageTimer -= Time.deltaTime;

            // Ticks happen at the start of the active window and then every damageFrequence
            // seconds while the timer is still running.
            if (damageTimer <= 0f)
            {
                damageTimer = damageFrequence;
                DealDamage();
            }
            
            if(timer <= 0f)
            {
                if (destroyWhenEnd)
                {
                    ObjectPoolSystem.DestroyGameObject(gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    void DealDamage()
    {
        // A new ID per tick: targets skip a repeated ID, so one ID per cast would hurt only once.
        damage.attackID = AttackIDProvider.GetAttackID();

        // Trigger colliders are ignored. Every collider found in one tick receives the same attack
        // ID, and its hit position is the center of that collider's bounds.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius, layer ,QueryTriggerInteraction.Ignore);
        foreach (var hitCollider in hitColliders)
        {
            damage.hitPosition = hitCollider.bounds.center;
            damage.fromSpell = true;
            // A collider without a TakeDamage receiver is skipped without an error.
            hitCollider.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
        }
    }
}
