using UnityEngine;

namespace GarviFen
{
	[AddComponentMenu ("GarviFen/Camera Follow")]
	public class CameraFollow : MonoBehaviour
	{
		public Transform follow;

		public float followHeight = 20;
		public float lookAtHeight = 20;

		public float rotSpeed = 3;
		public float smoothSpeed = 3;

		public float distance;

		private Vector3 tpv;

		public float maxDelta;
	
		public void LateUpdate()
		{
			if (follow == null)
			{
				// Falls back to the main camera unless it is this object, and returns, so position is first set next frame.
				if (Camera.main.transform != transform)
					follow = Camera.main.transform;
				return;
			}
			// Offset uses world axes, so target rotation never changes it.
			Vector3 pos = follow.position + Vector3.forward * distance + Vector3.up * followHeight;
			transform.position = pos;
		}
	}
}
