/*
 * Editor asset holding an array of PerlinShake settings, with no logic.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/ShakeSettings")]
public class ShakeSettings : ScriptableObject
{
	public PerlinShake[] settings;
}
