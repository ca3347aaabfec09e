/*
 * Editor asset holding one strength and time pair for each named combat event; it has no logic of
 * its own.
 */
using System;
using UnityEngine;

[CreateAssetMenu]
public class RumbleSettings : ScriptableObject
{
	/// <summary>
	/// Serializable so that each pair can be edited and stored inside the asset.
	/// </summary>
	[System.Serializable]
	public struct RumbleParams
	{
		public float strength;
		public float time;
	}

	public RumbleParams hit;
	public RumbleParams block;
	public RumbleParams breakDefense;
	public RumbleParams critical;
	public RumbleParams knockdown;
	public RumbleParams stun;
	public RumbleParams vorpal;
}
