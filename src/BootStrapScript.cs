using UnityEngine;

/// <summary>
/// First scene: caches the startup ad, then loads scene 1.
/// </summary>
public class BootStrapScript : MonoBehaviour {

	public GameObject admobObject;

	public GUITexture background;

	// Use this for initialization
	void Awake () {
	
		// Stretches the loading background over the whole screen.
		background.pixelInset = new Rect(0, 0, Screen.width, Screen.height);	
	}
	
	void Start () {
		CacheStartupAd ();
		Application.LoadLevel (1);
	}

	void Update() {
	
	}


	//SEND MESSAGE TO ADS GAMEOBJECT TO CACHE STARTUP AD
	public void CacheStartupAd() {
		admobObject.SendMessage ("CacheChartboostStartupAd");
	}
}
