/*
 * Quits the application on the frame Escape is pressed.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour
{
	private void LateUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
