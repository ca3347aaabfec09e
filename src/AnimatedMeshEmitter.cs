/*
 * Copies the skinned renderer's current animated pose into a plain mesh every frame.
 */
using UnityEngine;

public class AnimatedMeshEmitter : MonoBehaviour {

	public SkinnedMeshRenderer meshRenderer;
	public Mesh mesh;
	
	void Update () {
		meshRenderer.BakeMesh (mesh);
	}
}
