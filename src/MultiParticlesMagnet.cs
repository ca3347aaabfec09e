/*
 * After a delay, pulls the live particles of several particle systems toward a target and heals
 * the player when they arrive. Start sizes one shared buffer to the largest maxParticles and finds
 * the smallest start delay. StartEffect enables the component and restarts the countdown. Update
 * then reads, moves and writes back the particles of each live system every frame. The component
 * switches itself off when no system is alive or target is null. The healed flag limits the
 * enemyLife gain to one per StartEffect.
 */
using UnityEngine;

public class MultiParticlesMagnet : MonoBehaviour
{
    public ParticleSystem[] systems;
    public float enemyLife;
    public float killDistance = 0.2f;
    private ParticleSystem.Particle[] particles = null;
    private float attracTimer = 0.0f;
    public float attractDelay = 0.1f;
    private float minDelay;
    public Transform target;
    public float speed;
    public float pow;
    private bool healed;

    public void StartEffect()
    {
        enabled = true;
        attracTimer = minDelay + attractDelay;
        healed = false;
    }

    public void DisableEffect()
    {
        enabled = false;
        target = null;
    }

    public bool IsPlaying { get { return enabled && !healed; } }

    public void HealPlayer()
    {
        if (!healed)
        {
            Teseo.current.AbsorbeEnemyLife(enemyLife);
            healed = true;
        }
    }

    void Awake()
    {
        // Starts disabled so Update does nothing until StartEffect is called.
        enabled = false;
        attracTimer = 0f;
    }

    // Use this for initialization
    void Start ()
    {
        int maxParticles = 0;
        minDelay = float.MaxValue;
        for(int i = 0; i < systems.Length; i++)
        {
            maxParticles = Mathf.Max(maxParticles, systems[i].main.maxParticles);
            // Uses the constant start delay; delays of 0.3 and 0.5 with attractDelay 0.1 give a
            // countdown of 0.4 seconds.
            minDelay = Mathf.Min(minDelay, systems[i].main.startDelay.constant);
        }
        // One buffer serves all systems, sized to the largest maxParticles so it can hold any of
        // them.
        particles = new ParticleSystem.Particle[maxParticles];
        attracTimer = minDelay + attractDelay;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(attracTimer > 0.0f)
        {
            attracTimer -= Time.deltaTime;
        }
        else if(target != null)
        {
            bool useMagnetism = false;
            // Get position of all particle and move them
            for (int i = 0; i < systems.Length; i ++)
            {
                if(systems[i].particleCount > 0 && systems[i].IsAlive())
                {
                    int num= systems[i].GetParticles(particles);
                    Attract(num);
                    systems[i].SetParticles(particles, num);
                    useMagnetism = true;
                }
            }
            // Once no system has live particles, the component switches itself off.
            enabled = useMagnetism;
        }
        else
        {
            enabled = false;
        }
    }

    private void Attract(int length)
    {
        Vector3 destiny = target.position;
        float k2 = killDistance * killDistance;
        bool closeEnought = false;
        for (int i = 0; i < length; ++i)
        {
            Vector3 pos = particles[i].position;
            // Squared distances are compared, so no square root is needed per particle.
            float v2 = Vector3.SqrMagnitude(pos - destiny);
            if (v2 > k2)
            {
                // k is the share of life used, so startLifetime 2 with remainingLifetime 0.5 gives
                // 0.75. pow then shapes it, and Lerp moves the particle that share of the way
                // toward the target each frame.
                float k = Mathf.Clamp01(1.0f - particles[i].remainingLifetime / particles[i].startLifetime);
                // Any particle past 80% of its life marks the effect as close enough, and the flag
                // stays set for the rest of the loop.
                closeEnought |= k > 0.8f;
                k = Mathf.Pow(k, pow);
                particles[i].position = Vector3.Lerp(particles[i].position, destiny, k);
                
            }
            else
            {
                // A particle inside killDistance is removed by zeroing its remaining life.
                particles[i].remainingLifetime = 0;
                closeEnought = true;
            }
            if (closeEnought && !healed && target != null)
            {
                HealPlayer();
            }
        }
    }
}
