/*
 * Calls GameSettings.ApplyVolumeSettings once when the component starts.
 */
using UnityEngine;

public class AudioListenerSettings : MonoBehaviour
{
  void Start()
  {
    GameSettings.ApplyVolumeSettings();
  }
}
