/*
 * Editor asset grouping the audio clips for menu moves, confirm, cancel and select.
 */
using UnityEngine;

[CreateAssetMenu]
public class UISounds : ScriptableObject
{
    public AudioClip up;
	public AudioClip down;
	public AudioClip left;
    public AudioClip right;
    public AudioClip confirm;
    public AudioClip cancel;
    public AudioClip select;
}
