/*
 * A dialog that, each time it is enabled, hides its close button for closeButtonDelay seconds and
 * then shows it. It closes itself once autoCloseDelay seconds have passed since it was enabled.
 * OnDisable stops the pending timer, so showing the dialog again restarts it from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIAutoCloseDialog : MonoBehaviour
{
    public float autoCloseDelay, closeButtonDelay;
    public UnityEvent closedEvent;
    public GameObject closeButton;
    public Text message;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public bool isOpen {
        get
        {
            return (gameObject.activeSelf && isActiveAndEnabled);
        }
    }

    void OnEnable()
    {
        autoCloseCoro = AutoCloseCoro();
        StartCoroutine(autoCloseCoro);
    }

    void OnDisable()
    {
        if(autoCloseCoro != null)
            StopCoroutine(autoCloseCoro);
        autoCloseCoro = null;
    }


    IEnumerator autoCloseCoro;

    IEnumerator AutoCloseCoro()
    {
        
        if(closeButtonDelay > 0)
        {
            closeButton.SetActive(false);
            yield return new WaitForSeconds(closeButtonDelay);
        }
        closeButton.SetActive(true);

        // The second wait is the remainder, e.g. closeButtonDelay 2 and autoCloseDelay 5 close
        // after 3 more seconds. An autoCloseDelay of zero, or one no larger than closeButtonDelay,
        // never auto-closes.
        if(autoCloseDelay > 0 && autoCloseDelay > closeButtonDelay)
        {
            yield return new WaitForSeconds(autoCloseDelay - closeButtonDelay);
            OnClose();
        }
        
    }

    public void OnClose()
    {
        if(isActiveAndEnabled && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            if(closedEvent != null)
            {
                closedEvent.Invoke();
            }
        }
    }

}
