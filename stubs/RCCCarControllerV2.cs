// Stand-in for the outside car controller: no physics. While it may be controlled and drives as AI,
// each frame it turns by AIsteerInput and moves forward by AImotorInput, a plain kinematic step.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour {

	public bool canControl;
	public bool isAI;
	public float AImotorInput;
	public float AIsteerInput;
	public float boostInput = 1;

	public int controlType;
	public float tiltSensitivity;

	const float topSpeed = 30f;
	const float turnSpeed = 90f;

	public void SetControls (int value) {
		controlType = value;
	}

	public void SetTiltSenstivity (float value) {
		tiltSensitivity = value;
	}

	void Update () {
		if (canControl && isAI) {
			transform.eulerAngles += new Vector3 (0, AIsteerInput * turnSpeed * Time.deltaTime, 0);
			transform.position += transform.forward * (AImotorInput * topSpeed * Time.deltaTime);
		}
	}
}
