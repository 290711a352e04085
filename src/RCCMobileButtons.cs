using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Controller of mobile buttons.
/// </summary>
public class RCCMobileButtons : MonoBehaviour {

    #region Mobile Controller Buttons.

    /// <summary>
    /// Assigned in the Inspector.
    /// </summary>
    public GameObject gasButton;
    public GameObject brakeButton;
    public GameObject leftButton;
    public GameObject rightButton;
    public GameObject handbrakeButton;
    public GameObject boostButton;
    public GameObject boostBar;

    #endregion

    #region CAMERA STUFF

    //Changes the camera through the camera manager in the scene.
    public void ChangeCamera() {

        // Does nothing when the scene holds no RCCCamManager; the scene is searched on every
        // press, not cached.
        if (FindObjectOfType<RCCCamManager>())
            FindObjectOfType<RCCCamManager>().ChangeCamera();

    }

    #endregion

}
