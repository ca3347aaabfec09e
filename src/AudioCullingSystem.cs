/*
 * Turns registered audio sources on and off from a Unity CullingGroup that tracks one bounding
 * sphere per source against the main camera and distance to the player. Sources are cleared with
 * ResetCulling and added with RegisterSceneSources. Initialize then builds each sphere from the
 * source's position and maxDistance and starts the group. OnStateChanged toggles the source whose
 * sphere changed state.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioCullingSystem : MonoBehaviour
{
	private Transform player;
	private CullingGroup environmentSounds;
	private BoundingSphere[] boundingSpheres;
	/// <summary>
	/// Band edges in world units: band 0 is within 10, band 1 runs from 10 to 30, and band 2 lies
	/// beyond 30.
	/// </summary>
	public float[] distanceBands = { 10f, 30f};
	private AudioSourceData[] audioSources;
	private int audioSourcesCount;
	public int maxAudioSources = 1024;

	private void Awake()
	{
		// Both arrays hold a fixed maxAudioSources entries, so registering more sources than that
		// throws IndexOutOfRangeException.
		audioSources = new AudioSourceData[maxAudioSources];
		boundingSpheres = new BoundingSphere[maxAudioSources];
		environmentSounds = new CullingGroup();
		environmentSounds.SetBoundingSpheres(boundingSpheres);
		environmentSounds.SetBoundingDistances (distanceBands);
		environmentSounds.SetBoundingSphereCount(0);
	}

	public void ResetCulling()
	{
		environmentSounds.onStateChanged -= OnStateChanged;
		environmentSounds.SetBoundingSphereCount(0);
		environmentSounds.enabled = false;
		audioSourcesCount = 0;
		for (int i = 0; i < audioSources.Length; i++) {
			audioSources[i].audioSource = null;
			audioSources[i].transform = null;
		}
	}

	public void RegisterSceneSources (List<AudioSource> sources) {
		if (sources != null && sources.Count > 0) {
			for (int i = 0; i < sources.Count; i++) {
				if (sources[i] != null) {
					audioSources [audioSourcesCount].audioSource = sources [i];
					audioSources [audioSourcesCount].audioSource.enabled = true;
					audioSources [audioSourcesCount].transform = sources [i].transform;
					audioSourcesCount++;
				} else {
					// A null entry is logged, pauses the editor, and takes no slot.
					dbg.LogError ("Audio source is null");
					Debug.Break ();
				}
			}
		}
	}

	public void Initialize() {
		for (int i = 0; i < audioSourcesCount; i++) {
			// Positions are read only here, so spheres do not follow sources that move later.
			boundingSpheres [i].position = audioSources [i].transform.position;
			boundingSpheres [i].radius = audioSources [i].audioSource.maxDistance;
		}
		environmentSounds.onStateChanged += OnStateChanged;
		player = GameObject.FindGameObjectWithTag ("Player").transform;
		environmentSounds.targetCamera = Camera.main;
		environmentSounds.SetDistanceReferencePoint(player);
		environmentSounds.SetBoundingSphereCount(audioSourcesCount);
		environmentSounds.enabled = true;
	}
	
	private void OnStateChanged(CullingGroupEvent sphere)
	{
		if (sphere.index >= audioSourcesCount) {
			return;
		}
		if (audioSources[sphere.index].audioSource == null) {
			return;
		}
		if (sphere.hasBecomeInvisible) {
			audioSources[sphere.index].audioSource.enabled = false;
		} else if (sphere.currentDistance == 0) {
			audioSources[sphere.index].audioSource.enabled = true;
		} else if (sphere.currentDistance == 1) {
			// In the middle band a source stays on only if its range reaches past the band's outer
			// edge of 30: maxDistance 50 keeps it on, and 25 turns it off.
			audioSources[sphere.index].audioSource.enabled = audioSources[sphere.index].audioSource.maxDistance > distanceBands[sphere.currentDistance];
		} else if (sphere.currentDistance == 2) {
			audioSources[sphere.index].audioSource.enabled = false;
		}
	}

	private void OnDisable()
	{
	    boundingSpheres = null;
	    audioSources = null;
		if (environmentSounds != null)
		{
			environmentSounds.Dispose();
			environmentSounds.onStateChanged -= OnStateChanged;
			environmentSounds = null;
		}
	}

	private struct AudioSourceData
	{
		public AudioSource audioSource;
		public Transform transform;
	}
}
