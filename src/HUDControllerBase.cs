/*
 * Gives HUD panels a fixed lifecycle: subclasses override OnAwake, OnStart and OnActivate instead
 * of Unity's messages. OnActivate runs once from Start, right after OnStart, and again on every
 * later enable. Because Unity sends OnEnable before the first Start, the initialized flag keeps
 * OnActivate from running before OnStart.
 */
using UnityEngine;

public abstract class HUDControllerBase : MonoBehaviour {

    protected bool initialized;

    protected UIPlaySound m_playSound;

    void Awake() {
        initialized = false;
        OnAwake();
    }
    
    protected virtual void Start () {
        initialized = true;
        m_playSound = GetComponentInParent<UIPlaySound>();
        OnStart();
        OnActivate();
    }

    /// <summary>
    /// Does nothing when no UIPlaySound was found in the parents at Start.
    /// </summary>
    public void PlaySound(AudioClip clip) {
        if (m_playSound != null) {
            m_playSound.PlaySound(clip, 1f);
        }
    }


    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    protected virtual void OnEnable() {
        if(initialized)
            OnActivate();
    }

    protected virtual void OnAwake() {
    }

    protected virtual void OnStart() {
    }

    protected virtual void OnActivate() {
    }
}
