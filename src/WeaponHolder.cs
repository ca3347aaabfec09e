using UnityEngine;
using System;

[CreateAssetMenu(menuName = "FallOfLight/WeaponHolder")]
public class WeaponHolder : ScriptableObject
{
	public GameObject[] weaponsPrefabs;

	/// <summary>
	/// Returns the first prefab whose name equals prefabName exactly, or null when none matches.
	/// </summary>
	public GameObject GetPrefab(string prefabName)
	{
		return Array.Find(weaponsPrefabs, obj => obj.name == prefabName);
	}
}
