/*
 * Polls the particle system every half second; once it and its children hold no live particles, it
 * deactivates the object or passes it to ObjectPoolSystem.DestroyGameObject.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive ()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			if(!GetComponent<ParticleSystem>().IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					this.gameObject.SetActive(false);
				}
				else
					ObjectPoolSystem.DestroyGameObject(this.gameObject, 0);
				break;
			}
		}
	}
}
