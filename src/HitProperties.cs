/*
 * Holds the tags, layers and ability bonuses for a hit; new instances target the Enemy tag with an
 * empty layer mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HitProperties
{
	[Tooltip("Tag to receiver Damage")]
	public List<string> hitDamageTags;

	public LayerMask hitLayers;

	public AbilitiesBonus abilitiesBonus;

	public HitProperties()
	{
		List<string> list = new List<string>();
		list.Add("Enemy");
		hitDamageTags = list;
		hitLayers = 0;
	}
}
