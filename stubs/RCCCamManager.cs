// Stand-in for the outside camera manager: ChangeCamera moves on to the next of its views; nothing
// is drawn.
using UnityEngine;

public class RCCCamManager : MonoBehaviour {

	public int cameraMode;
	const int cameraModes = 3;

	public void ChangeCamera () {
		cameraMode = (cameraMode + 1) % cameraModes;
	}
}
