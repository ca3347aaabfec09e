/*
 * Stores a float range and picks a random value within it through Unity's Random.Range, while a
 * separate attribute carries minimum and maximum limits.
 */
using System;
using UnityEngine;

public class vMinMaxRangeAttribute : PropertyAttribute
{
	public float minLimit;

	public float maxLimit;

	public vMinMaxRangeAttribute(float minLimit, float maxLimit)
	{
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}

[Serializable]
public class MinMaxRange
{
	public float rangeStart;

	public float rangeEnd;

	public float GetRandomValue()
	{
		return UnityEngine.Random.Range(rangeStart, rangeEnd);
	}
}
