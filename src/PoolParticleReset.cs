/*
 * Restarts a particle system when taken from the pool and stops it when released.
 */
using UnityEngine;

public class PoolParticleReset : PoolBehavior
{
    public ParticleSystem particleSystem;
    public override void OnPoolAwake()
    {
        particleSystem.Play();
    }

    public override void OnPoolRelease()
    {
        particleSystem.Stop();
    }
}
