/*
 * Pairs a hit name with the prefab used for that hit.
 */
using System;
using UnityEngine;

[Serializable]
public class HitEffect
{
	public string hitName = string.Empty;

	public GameObject hitPrefab;
}
