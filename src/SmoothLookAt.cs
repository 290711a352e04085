using UnityEngine;

/// <summary>
/// Sits on each car's temp object and turns it toward the car's current path node, so its local
/// yaw tells where that node lies.
/// </summary>
public class SmoothLookAt : MonoBehaviour {

	public Transform target;
	public float damping = 6.0f;
	public bool smooth = true;

	// Called by AICarController when the car moves on to the next node.
	public void ChangeTarget (Transform newTarget) {
		target = newTarget;
	}

	void LateUpdate () {
		if (target) {
			Vector3 direction = target.position - transform.position;
			float yaw = Mathf.Atan2 (direction.x, direction.z) * Mathf.Rad2Deg;

			if (smooth) {
				yaw = Mathf.LerpAngle (transform.eulerAngles.y, yaw, Time.deltaTime * damping);
			}
			transform.eulerAngles = new Vector3 (0, yaw, 0);
		}
	}
}
