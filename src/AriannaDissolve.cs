/*
 * Plays a particle effect and dissolves Arianna's renderers. Start caches each renderer's material
 * instance and the particle start delay set in the editor. Death replays the particles with that
 * delay only. Jailing replays them at once and starts the fade, which enables DISSOLVE_ON and
 * raises _Dissolve from 0 to 1 at fadeSpeed per second. Stop clears the keyword, stops the
 * particles and cancels the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AriannaDissolve : MonoBehaviour
{
  public float fadeSpeed = 1f;

  public ParticleSystem effectParticleSystem;

  [Tooltip("Time whence to start fading. If 0, just wait for the end animation trigger event")]
  public float fadeDelay;

  [SerializeField] private List<Renderer> renderers;
  private List<Material> materials;
  private float alpha;
  private float defaultDelay;

  private void Start()
  {
    materials = new List<Material>(renderers.Count);

    for (int i = 0; i < renderers.Count; i++)
    {
      // Renderer.material returns a per-renderer instance, so the keyword and float changes below
      // affect only these renderers.
      materials.Add(renderers[i].material);
    }

    alpha = 1f;

    //Store original particle StartDelay // Make sure this is set on editor
    defaultDelay = effectParticleSystem.main.startDelay.constant;
  }

  public bool isPlaying
  {
    get { return effectParticleSystem.isPlaying; }
  }

  public void OnAriannaDead()
  {
    if (effectParticleSystem != null)
    {
      // If effect has being paused for some other reason
      ChangeStartDelay(defaultDelay);
      effectParticleSystem.time = 0f;
      effectParticleSystem.Play();
    }
  }

  public void OnAriannInJail()
  {
    if (effectParticleSystem != null)
    {
      // If effect has being paused for some other reason
      ChangeStartDelay(0f);
      effectParticleSystem.time = 0f;
      effectParticleSystem.Play();
    }
    StartFading();
  }

  public void StartFading()
  {
    StartCoroutine(FadingCoroutine());
  }

  public void RestoreMaterials()
  {
    if (renderers != null)
    {
      for (int i = 0; i < renderers.Count; i++)
      {
        materials[i].DisableKeyword("DISSOLVE_ON");
      }
    }
  }

  void ChangeMaterials()
  {
    if (renderers != null)
    {
      for (int i = 0; i < renderers.Count; i++)
      {
        materials[i].EnableKeyword("DISSOLVE_ON");
        materials[i].SetFloat("_Dissolve", 0f);
      }
    }
  }

  void ChangeStartDelay(float delay)
  {
    //Change the particle system StartDelay
    ParticleSystem.MainModule psMain = effectParticleSystem.main;
    // startDelay is a value copy, so it has to be assigned back through the main module for the
    // new delay to take effect.
    ParticleSystem.MinMaxCurve psStartDelay = effectParticleSystem.main.startDelay;
    psStartDelay.constant = delay;
    psMain.startDelay = psStartDelay;
  }

  public void Stop()
  {
    RestoreMaterials();

    if (effectParticleSystem != null)
    {
      effectParticleSystem.Stop();
    }

    StopAllCoroutines();
  }

  IEnumerator FadingCoroutine()
  {
    alpha = 0f;

    if (fadeDelay > 0f)
    {
      yield return new WaitForSeconds(fadeDelay);
    }

    ChangeMaterials();

    // With fadeSpeed 1 the fade takes about one second; with fadeDelay 0 it starts on the same
    // frame.
    while (alpha < 1f)
    {
      alpha += Time.deltaTime * fadeSpeed;

      for (int i = 0; i < materials.Count; i++)
      {
        if (materials[i] != null)
        {
          materials[i].SetFloat("_Dissolve", alpha);
        }

      }

      yield return null;
    }

    // The coroutine then lingers until the particles die, so StopAllCoroutines in Stop still finds
    // it running until then.
    while (effectParticleSystem.IsAlive())
    {
      yield return null;
    }
  }
}
