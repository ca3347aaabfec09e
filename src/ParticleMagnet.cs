/*
 * Pulls the live particles of its ParticleSystem toward a point one unit above an attractor given
 * through AssignAttractor, which must be called before the system plays.
 */
using UnityEngine;

public class ParticleMagnet : MonoBehaviour
{
    // particles var
    public int maxParticles;

    private Transform _attractorTransform;
    private ParticleSystem _particleSystem;
    private ParticleSystem.Particle[] _particles;

    public void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        _particles = new ParticleSystem.Particle[_particleSystem.main.maxParticles];
    }

    public void AssignAttractor(Collider other)
    {
        _attractorTransform = other.transform;
    }

    // the particles are attracted by the attractor (usually the player)

    public void LateUpdate()
    {
        if (_particleSystem.isPlaying)
        {
            var count = _particleSystem.GetParticles(_particles);

            var position = _attractorTransform.position;
            position.y = position.y + 1;

            for (int i = 0; i < count; i++)
            {
                // Each frame a particle covers deltaTime/remainingLifetime of its remaining gap, a
                // rate that would close the gap as the particle dies; for example, a gap of 10
                // with lifetime 2 and deltaTime 0.02 moves it 0.1.
                _particles[i].position += (position - _particles[i].position) / _particles[i].remainingLifetime * Time.deltaTime;
            }

            _particleSystem.SetParticles(_particles, count);
        }
    }
}
