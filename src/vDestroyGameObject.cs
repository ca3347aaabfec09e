/*
 * Each enable restarts a timer that, after delay seconds, removes target, or this object when
 * unset; disabling cancels the timer.
 */
using UnityEngine;

public class vDestroyGameObject : MonoBehaviour
{
	public float delay;

	[SerializeField]
	private GameObject target;

	private void OnEnable()
	{
		if (IsInvoking())
		{
			CancelInvoke();
		}
		Invoke("Kill", delay);
	}

	private void OnDisable()
	{
		CancelInvoke();
	}

	private void Kill()
	{
		if (target == null)
		{
			target = base.gameObject;
		}
		ObjectPoolSystem.DestroyGameObject(target, 0f);
	}
}
