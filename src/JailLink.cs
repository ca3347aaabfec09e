/*
 * Only holds a public Transform reference to the nearest jail.
 */
using UnityEngine;

public class JailLink : MonoBehaviour
{
    public Transform nearestJail;
}
