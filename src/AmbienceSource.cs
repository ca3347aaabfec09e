/*
 * Pushes its audio source to AudioManager's ambience at most once per activation and pops it on
 * deactivation or disable.
 */
using UnityEngine;

public class AmbienceSource : MonoBehaviour
{
  public AudioSource source;
  private bool active;

  private void OnDisable()
  {
    Deactivate();
  }

  public void Activate()
  {
    if (!active)
    {
      AudioManager.PushAmbience(source);
      active = true;
    }
  }

  public void Deactivate()
  {
    if (active)
    {
      AudioManager.PopAmbience(source);
      active = false;
    }
  }
}
