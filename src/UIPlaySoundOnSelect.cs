/*
 * Forwards each selection of this object to the nearest parent UIMenuScreen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPlaySoundOnSelect : MonoBehaviour, ISelectHandler
{
    public void OnSelect(BaseEventData data) {
        GetComponentInParent<UIMenuScreen>().MenuEvent_OnSelect();
    }
}
