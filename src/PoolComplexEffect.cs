using UnityEngine;

/// <summary>
/// Contains a prefab of complex effect which uses many animations to control effect behavior.
/// Necessary to reset everything, because clip playing can change all parameters in the game object.
/// It is workaround for default approach to reset pull objects to their initial state.
/// </summary>
public class PoolComplexEffect : PoolBehavior
{
    /// <summary>
    /// Animators are switched off while pooled and back on when reused.
    /// </summary>
    public Animator[] animators;
    public ParticleSystem[] particles;
    public GameObject[] toDeactivate;
    public GameObject[] toActivate;

    /// <summary>
    /// Called by the pool each time an instance is taken from the stack. It restarts animation and
    /// particles.
    /// </summary>
    public override void OnPoolAwake()
    {
        for(int i = 0; i<animators.Length; i++ )
            animators[i].enabled = true;
        for(int i = 0; i<particles.Length; i++ )
            particles[i].Play();
    }

    /// <summary>
    /// Stops the animators while the object waits in the bin.
    /// </summary>
    public override void OnPoolRelease()
    {
        for(int i = 0; i<animators.Length; i++ )
        animators[ i ].enabled = false;
    }
    
}
