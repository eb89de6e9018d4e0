/*
 * Turns a 2D arrow about its Z axis so it points toward a target, measured against the main
 * camera's horizontal facing.
 */
using UnityEngine;

public class Arrow2D : MonoBehaviour
{
	public Transform targetTransform;

	[SerializeField]
	private float smoothRotation = 5.0f;
	
	void Update()
	{
		if (targetTransform != null && Camera.main != null)
		{
			var targetDir = targetTransform.position - Camera.main.transform.position;

			var angleForward = Mathf.Atan2(Camera.main.transform.forward.z, Camera.main.transform.forward.x) * Mathf.Rad2Deg;
			var angleTarget = Mathf.Atan2(targetDir.z, targetDir.x) * Mathf.Rad2Deg;

			// Gives the signed shortest difference. For example, a camera facing +Z gives 90, and
			// a target along +X gives 0, so the arrow turns to -90.
			float angle = Mathf.DeltaAngle(angleForward, angleTarget);

			transform.localEulerAngles = new Vector3(0, 0, angle);
		}
	}
}
