/*
 * Exposes two private string fields to the Unity inspector through SerializeField; the component
 * has no behaviour of its own.
 */
using UnityEngine;

public class GOGManager : MonoBehaviour
{
    [SerializeField]
    private string ClientID;

    [SerializeField]
    private string ClientSecret;
}
