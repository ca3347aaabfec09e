using UnityEngine;

public class KillParticlesWhenFished : MonoBehaviour {
    private ParticleSystem particles;
    // Use this for initialization
    void Start ()
    {
        particles = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // IsAlive includes child systems, so the object returns to the pool only when all of them
        // are finished.
        if (!particles.IsAlive())
        {
            ObjectPoolSystem.DestroyGameObject(gameObject);
        }
    }
}
