/*
 * Each frame, passes this object to ObjectPoolSystem.DestroyGameObject once it has no children.
 */
using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour
{
	void Update()
	{
		if(transform.childCount == 0)
			ObjectPoolSystem.DestroyGameObject(gameObject, 0);
	}
}
