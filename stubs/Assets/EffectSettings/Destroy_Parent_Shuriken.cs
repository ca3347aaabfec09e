// Stand-in for the particle pack's Destroy_Parent_Shuriken: while enabled, waits for its particle systems to die, then destroys its parent.
using UnityEngine;

public class Destroy_Parent_Shuriken : MonoBehaviour
{
    // With no particle system to watch, the parent goes after this many seconds.
    const float FallbackDelay = 1f;

    float enabledTime;

    void OnEnable()
    {
        enabledTime = 0f;
    }

    void Update()
    {
        enabledTime += Time.deltaTime;
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        if (systems.Length == 0)
        {
            if (enabledTime < FallbackDelay) { return; }
        }
        else
        {
            foreach (ParticleSystem ps in systems)
            {
                if (ps.IsAlive(true)) { return; }
            }
        }
        Destroy(transform.parent != null ? transform.parent.gameObject : gameObject);
    }
}
