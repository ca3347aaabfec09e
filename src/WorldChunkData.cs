/*
 * Collects shadow-casting lights tagged Light and looping audio sources that play on awake with a
 * clip, from this object and every descendant. UpdateChildrens clears both lists first, so
 * repeated calls don't duplicate entries.
 */
using System.Collections.Generic;
using UnityEngine;



public class WorldChunkData : MonoBehaviour {

	public bool onlyLightsTags = false;

	public List<AudioSource> sources = new List<AudioSource>(256);
	public List<Light> lights = new List<Light>(256);

	public void UpdateChildrens()
	{
		sources.Clear();
		lights.Clear();
		_UpdateChildrens(transform);
	}

	private void _UpdateChildrens(Transform childTransform)
	{
		{
			Light light = childTransform.GetComponent<Light>();

			if (light != null && light.shadows != LightShadows.None)
			{
				if (!onlyLightsTags || light.CompareTag("Light"))
				{
					if (light.CompareTag("Light"))
					{
						lights.Add(light);
					}
				}
			}
		}
		
		{
			AudioSource source = childTransform.GetComponent<AudioSource>();
			// A spatial blend above 0.5 means mostly 3D sound, so a value of exactly 0.5 is left
			// out.
			if (source != null && source.spatialBlend > 0.5f && source.playOnAwake && source.clip != null && source.loop)
			{
				sources.Add(source);
			}
		}

		for (int i = 0; i < childTransform.childCount; ++i)
		{
			_UpdateChildrens(childTransform.GetChild(i));
		}
	}
}
