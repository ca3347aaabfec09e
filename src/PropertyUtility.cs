/*
 * Assign-if-changed helpers: each writes the new value through ref and returns true only when it
 * differed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PropertyUtility : MonoBehaviour {

	public static bool SetClass<T>(ref T currentValue, T newValue) where T : class {
		// Two nulls count as equal, and a null current value with a non-null new one counts as a
		// change.
		if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
			return false;

		currentValue = newValue;
		return true;
	}

	public static bool SetColor(ref Color currentValue, Color newValue) {
		// Each channel is compared exactly, with no tolerance.
		if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
			return false;

		currentValue = newValue;
		return true;
	}

	public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct {
		if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
			return false;

		currentValue = newValue;
		return true;
	}
}
