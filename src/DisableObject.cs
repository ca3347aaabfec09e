/*
 * Deactivates each listed object when any collider enters the trigger, and reactivates it when any
 * collider exits, with no tag filtering or counting.
 */
using UnityEngine;

public class DisableObject : MonoBehaviour
{
    public GameObject[] items;

	void OnTriggerEnter(Collider collider)
	{
		foreach(GameObject item in items)
		{
			if(item.activeSelf)
				item.SetActive(false);
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		foreach(GameObject item in items)
		{
			if(!item.activeSelf)
				item.SetActive(true);
		}
	}
}
