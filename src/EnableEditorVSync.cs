/*
 * Reapplies the inspector's vsync count and target frame rate every frame.
 */
using UnityEngine;

public class EnableEditorVSync : MonoBehaviour
{
	public int targetFrameRate = 60;
	public int nSync = 1;

	private void Update()
	{
		QualitySettings.vSyncCount = nSync;
		Application.targetFrameRate = targetFrameRate;
	}
}
