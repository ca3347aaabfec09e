/*
 * Deactivates this GameObject once, delay seconds of scaled time after Start, if it is still
 * active.
 */
using System.Collections;
using UnityEngine;

public class DeactiveGameObject : MonoBehaviour
{
    public float delay;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(delay);
        if(gameObject.activeSelf)
            gameObject.SetActive(false);
    }
}
