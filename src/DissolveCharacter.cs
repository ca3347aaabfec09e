/*
 * Dissolves a set of renderers over time. Start takes each renderer's material instance.
 * StartFading runs a coroutine that can wait fadeDelay, then turns on the DISSOLVE_ON keyword with
 * _Dissolve at 0. After that it raises _Dissolve each frame by deltaTime times fadeSpeed until it
 * reaches 1. Stop halts any running fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DissolveCharacter : MonoBehaviour {

    [Tooltip("Time whence to start fading. If 0, just wait for the end animation trigger event")]
    public float fadeDelay = 0;

    [SerializeField]
    private List<Renderer> renderers;

    [Tooltip("Time used to apply the full fading.")]
    public float fadeSpeed = 1.0f;

    private List<Material> materials;

    private float alpha;
    private float defaultDelay;

    // Use this for initialization
    void Start ()
    {
        // Renderer.material gives each renderer its own material instance, so the dissolve leaves
        // the shared material asset alone.
        materials = new List<Material>(renderers.Count);
        for (int i = 0; i < renderers.Count; i++)
            materials.Add(renderers[i].material);
        alpha = 1;
    }
	
	public void StartFading()
    {
        StartCoroutine(FadingCoroutine());
	}
    private void ChangeMaterials()
    {
        if (renderers != null)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                materials[i].EnableKeyword("DISSOLVE_ON");
                materials[i].SetFloat("_Dissolve", 0);
            }
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
    }




    IEnumerator FadingCoroutine()
    {
        alpha = 0;
        // start fading - can be delayed
        if (fadeDelay > 0)
            yield return new WaitForSeconds(fadeDelay);
      

        ChangeMaterials();

        while (alpha < 1.0f)
        {
            // With fadeSpeed 1 the fade lasts about one second and with 2 about half; the last
            // step can push the value slightly past 1.
            alpha += Time.deltaTime * fadeSpeed;
            for(int i = 0; i < materials.Count; i++)
            {
                if (materials[i] != null)
                {
                    materials[i].SetFloat("_Dissolve", alpha);
                }
            }
            yield return null;
        }
    }
}
