/*
 * Plays the assigned boost particle system when the boost starts.
 */
using UnityEngine;

public class BoostAttackAI_effect : MonoBehaviour
{
    public ParticleSystem particleBoost;

    public void startBoostAI()
    {
        particleBoost.Play();
    }
}
