/*
 * Pushes back objects on listed layers that hit the field and makes the field flash. A collision
 * applies a knockdown force opposite the first contact normal and plays an optional clip. A
 * coroutine then drives the material's secondary colour blend along colorCurve over duration
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForceField : MonoBehaviour {

    public float maxActivationAngle;
    public TagsCollection tags;
    public AudioSource audioSource;
    public AudioClip clip;

    public AnimationCurve colorCurve;
    public Renderer forceFieldRenderer;

    public float duration;

    float animTime;
    bool fading;

    void OnCollisionEnter(Collision collision)
    {
        if(tags.AnyLayerSet(1 << collision.gameObject.layer))
        {
            ContactPoint contact = collision.contacts[0];
            Vector3 forceDirection = contact.normal;
            IHitHandler handler = collision.gameObject.GetComponent<Invector.vCharacter>() as IHitHandler;
            // A body that is no IHitHandler (a dementor) is not knocked down, but the field still flashes.
            if (handler != null)
                handler.KnockdownForce(-forceDirection);

            EffectOnCollision();
        }
    }

    void EffectOnCollision()
    {
        if(audioSource != null && clip != null)
        {
            audioSource.PlayOneShot(clip);
        }

        // Resetting animTime restarts a running flash from its start. The fading flag keeps a
        // second coroutine from starting.
        animTime = 0;
        if(!fading)
        {
            StartCoroutine(TweenColorOnCollision());
        }
    }

    IEnumerator TweenColorOnCollision()
    {
        fading = true;

        while(fading && animTime < duration)
        {
            animTime += Time.deltaTime;
            // The curve is read on a 0 to 1 scale: with duration 0.5 and animTime 0.25, it is
            // evaluated at 0.5.
            float value = colorCurve.Evaluate(animTime/duration);
            forceFieldRenderer.material.SetFloat("_SecondaryColorBlend", value);
            yield return null;
        }

        fading = false;
    }
}
