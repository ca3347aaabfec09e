/*
 * Inspector settings for matching an avatar target (body part, weights, start and end times), with
 * the transform cached in Awake.
 */
using UnityEngine;

public class MatchTargetHelper : MonoBehaviour
{
    public AvatarTarget avatarTarget;
    public Vector3 bodyWeight;
    public float rotWeight;

    public float startTime;

    public float endTime;

    [System.NonSerialized]
    public Transform cachedTransform;

    void Awake()
    {
        cachedTransform = transform;
    }

}
