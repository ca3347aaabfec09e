/*
 * Fades the renderers of listed objects through a "_Dissolve" shader float, set with a
 * MaterialPropertyBlock, when colliders enter or leave the trigger. Enter and exit set a
 * per-second speed and a target alpha. A single coroutine moves fadeAlpha, clamped between
 * minAlpha and maxAlpha, and writes it to every renderer each frame. Once the fade reaches its
 * resting value, the coroutine clears the property blocks. isInverted swaps which event fades in
 * and which fades out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fade : MonoBehaviour
{
	public enum FadeFunction
	{
		Opaque,
		Alpha
	};
	
	public GameObject[] items;

	public float maxAlpha = 1.0f;
	public float minAlpha;

	public float fadeInTime;
	public float fadeOutTime;

	public FadeFunction fadeFunction;
	public bool isInverted;

	/// <summary>
	/// True for the whole life of the coroutine, so later enters and exits only retarget the
	/// running fade instead of starting a second one.
	/// </summary>
	bool fading;
	
	float fadeInSpeed;
	float fadeAlpha;
	float targetAlpha;

    MaterialPropertyBlock propertyBlock;
    List<RenderEntry> _renderers;
    private struct RenderEntry
    {
        public Renderer renderer;
        public Material[] materials;
    }

	void Start ()
    {
        // Alpha starts fully visible.
        fadeAlpha = 1;
		targetAlpha = maxAlpha;
		fadeInSpeed = 1;
        fading = false;

        propertyBlock = new MaterialPropertyBlock();

        GetAllFadingObjects();
    }

    void GetAllFadingObjects()
    {
        _renderers = new List<RenderEntry>();
        foreach (var item in items)
        {
            // Items inactive at Start are never collected, so they won't fade even if activated
            // later.
            if (!item.gameObject.activeInHierarchy)
                continue;
            
            var renderer = item.GetComponent<Renderer>();
            if (renderer == null)
                continue;

            var entry = new RenderEntry();
            entry.renderer = renderer;
            entry.materials = renderer.sharedMaterials;
            _renderers.Add(entry);
        }
    }
		
	void OnTriggerEnter(Collider collider)
	{
		if (isInverted)
		{
			// A fade time of zero gives an infinite speed, which the clamp turns into a jump to the
			// limit.
			fadeInSpeed = 1/fadeInTime;
			targetAlpha = maxAlpha;
			// The start value resets only when idle; mid-fade, the direction reverses from the
			// current alpha.
			if (!fading)
				fadeAlpha = 0;
		}
		else
		{
			fadeInSpeed = -1/fadeOutTime;
			if (!fading)
				fadeAlpha = 1;
			targetAlpha = minAlpha;
		}
		if (!fading)
			StartCoroutine("FadeCoroutine");
	}
	
	
	void OnTriggerExit(Collider collider)
	{
		if (isInverted)
		{
			// Exit never resets alpha; it continues from wherever the enter fade left it.
			fadeInSpeed = -1/fadeOutTime;
			targetAlpha = minAlpha;
			
		}
		else
		{
			fadeInSpeed = 1/fadeInTime;
			targetAlpha = maxAlpha;
		}

		if (!fading)
			StartCoroutine("FadeCoroutine");
	}

    void SetDissolveMaterial()
    {
        for (int i = 0; i < _renderers.Count; i++)
        {
            _renderers[i].renderer.SetPropertyBlock(propertyBlock);
        }
    }

    void SetNormalMaterial()
    {
        for (int i = 0; i < _renderers.Count; i++)
        {
            _renderers[i].renderer.SetPropertyBlock(null);
        }
    }
	
	IEnumerator FadeCoroutine()
	{
		fading = true;

        bool fadeCompleted = false;
        while(!fadeCompleted)
		{
			// Example: fadeOutTime 0.5 gives speed -2. At 60 fps that is about -0.033 per frame,
			// about 30 frames from 1 to 0.
			fadeAlpha += Time.deltaTime * fadeInSpeed;

			// The clamp lands overshoot exactly on a limit, so the Approximately check against the
			// target can succeed.
			fadeAlpha = Mathf.Clamp (fadeAlpha, minAlpha, maxAlpha);

            if (fadeFunction == FadeFunction.Opaque)
            {
                // Opaque writes the inverse, so alpha 1 gives dissolve 0; Alpha writes the value
                // as is.
                propertyBlock.SetFloat("_Dissolve", 1.0f - fadeAlpha);
            }
            else
            {
                propertyBlock.SetFloat("_Dissolve", fadeAlpha);
            }

            SetDissolveMaterial();

            yield return null;

            // Reaching the target is not enough. Non-inverted, reaching minAlpha after an enter
            // keeps the loop alive, holding the faded state until exit retargets to maxAlpha.
            if (Mathf.Approximately(fadeAlpha, targetAlpha))
            {
                if (!isInverted)
                {
                    fadeCompleted = targetAlpha >= maxAlpha;
                }
                else
                {
                    fadeCompleted = targetAlpha <= minAlpha;
                }
            }
        }

        // A null block restores each renderer's own material values.
        SetNormalMaterial();

		fading = false;
	}
}
