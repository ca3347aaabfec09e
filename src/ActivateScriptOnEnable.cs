/*
 * Mirrors this component's enabled state onto each listed script: enabling it enables every
 * non-null entry, and disabling it disables them.
 */
using UnityEngine;

public class ActivateScriptOnEnable : MonoBehaviour {
	public MonoBehaviour[] scripts;
	
	void OnEnable()
	{
		foreach(MonoBehaviour aScript in scripts)
		{
			if(aScript != null)
				aScript.enabled = true; 
		}
	} 
	
	void OnDestroy()
	{
		scripts = null;
	}

	void OnDisable()
	{
		foreach(MonoBehaviour aScript in scripts)
		{
			if(aScript!= null)
				aScript.enabled = false;
		}
	}
}
