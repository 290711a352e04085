/*
 * Runs one race level. It activates the car chosen in the saved settings, starts every car three
 * seconds after load, keeps the lap and time text current, and on finish shows the results,
 * unlocks the next level and requests ads. It shares race state with the car scripts through the
 * Communicator singleton, reading the gameState, timeTaken and finish count that the cars write.
 * Every exit path clears that singleton and then loads a scene after a short delay behind a
 * full-screen background, so the next scene starts with fresh race state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameManager : MonoBehaviour {



	//MANAGES GAME							

	private Communicator stats;

	public GameObject[] cars;
	public GameObject controlsCanvas;
	public GameObject secondaryCanvas;

	//Game Finish Settings Displays
	public Text position;
	public Text timeTaken;

	bool positionWritten;

	public GameObject music;
	public bool isEngineOn;

	public GameObject[] aiCars;

	public Text laps;
	public Text timeRunning;

	public GameObject pauseMenu;

	public GameObject admobObject;

	public GameObject finalParticles;

	public GUITexture background;

	public GameObject nextLevelButton;

	public int numberOfLaps = 1;
	private Light directionalLight;

	private GameObject currentCar;

	public GameObject oneTimeControlsPanel;

	// Use this for initialization
	void Start () {

		if (admobObject == null) {
			admobObject = GameObject.FindGameObjectWithTag ("adsObject");
		}
		

		// directionalLight must be found before ChangeGraphics runs, since every graphics case
		// sets its shadows.
		directionalLight = GameObject.Find ("Directional Light").GetComponent<Light>();

		ChangeGraphics ();

		background.pixelInset = new Rect(0, 0, Screen.width, Screen.height);	

		PlayerPrefs.SetInt("lastloadedLevel",Application.loadedLevel);
		PlayerPrefs.Save();


		stats = Communicator.GetInstance ();
		controlsCanvas.SetActive (true);
		stats.controlSettings = PlayerPrefs.GetInt ("ControlSettings",0);


		// SelectedCar is an index into cars; StartRace, Restart and MainMenu read the same index
		// again.
		cars [PlayerPrefs.GetInt ("SelectedCar", 0)].SetActive (true);


		currentCar = cars [PlayerPrefs.GetInt ("SelectedCar", 0)];

		// The car scripts compare their lap count with totalLaps, so it is set here from this
		// level's numberOfLaps before the race starts.
		stats.totalLaps = numberOfLaps;
		laps.text = "LAPS : " + stats.currentLap + "/" + stats.totalLaps;

		music = GameObject.Find ("Music");

		#region ADS CHART BOOST
		//cache ads

		CacheAllAds();

		#endregion

		if (PlayerPrefs.GetInt ("isFirstTime", 0) == 0) {
			
			// A time scale of 0 also freezes Time.timeSinceLevelLoad, so the three-second start in
			// Update waits until play resumes.
			Time.timeScale = 0;
			oneTimeControlsPanel.SetActive (true);

			PlayerPrefs.SetInt ("isFirstTime", 1);
			PlayerPrefs.Save ();
		}
	}
	
	// Update is called once per frame
	void Update () {

		//CHECK TO SEE IF ITS NULL
		if (admobObject == null) {
			// Looks the ads object up again on each frame while it is missing, and caches ads once
			// it appears.
			admobObject = GameObject.FindGameObjectWithTag ("adsObject");
		
			if (admobObject != null) {
				CacheAllAds ();
			}
		
		}

		#region GAME FINISH LOGIC
		if (stats.gameState == 3 && !positionWritten) {
			// Set first so that the finish screen is built only once, even though gameState stays
			// 3.
			positionWritten = true;
			//TIME ON FINISH SCREEN
			timeTaken.text = "Time Taken   ::   " + (int)(stats.timeTaken / 60f) + " : " + (int)(stats.timeTaken % 60f) + " : 0";
			//POSITION ON FINISH SCREEN
			position.text = "Position    ::    " + gameObject.GetComponent<PositionManager>().GetPlayerPosition();

			controlsCanvas.SetActive (false);
			laps.gameObject.SetActive (false);
			timeRunning.gameObject.SetActive (false);

			//Finish Particles
			if (stats.currentPositionInList < 2) {
				// The finish count already includes the player's own entry, so a count of 1 means
				// no other car finished before the player; only then is the next level offered.
				nextLevelButton.SetActive(true);
				finalParticles.SetActive (true);

				//ADDED TO ONLY CHANGE IF ITS THE CURRENT ENABLED LEVEL
				if (PlayerPrefs.GetInt ("CompletedLevels", 0) < Application.loadedLevel + 1) {
					// CompletedLevels only ever rises: finishing build index 3 stores 4 unless 4
					// or more is already saved.
					PlayerPrefs.SetInt ("CompletedLevels", Application.loadedLevel + 1);

				} 
				PlayerPrefs.Save();
			}

			Camera.main.gameObject.GetComponent<glareFxClassic>().enabled = false;

			StartCoroutine(ShowFinalScreen ());


		}

		#endregion


		#region GAME UTILITIES
		//LAP DISPLAY
		if (isEngineOn == true) {
			// The last time field is the fraction of the level time in hundredths: at 5.37
			// seconds, 5.37 % 5 is 0.37, shown as 37. The race starts after three seconds, so the
			// divisor is never 0 here.
			laps.text = "LAPS : " + stats.currentLap + "/" + stats.totalLaps;
			//TIME RUNNING DISPLAY
			timeRunning.text = "Time : " + (int)((Time.timeSinceLevelLoad - stats.startTime) / 60f) + "/" + (int)((Time.timeSinceLevelLoad - stats.startTime) % 60f) + "/" + (int)(Time.timeSinceLevelLoad % (int)Time.timeSinceLevelLoad * 100);
		}
		#endregion

		#region GAME START
		//START RACE AFTER THREE SECONDS
		if (Time.timeSinceLevelLoad > 3 && !isEngineOn) {
			// StartRace runs only once, since isEngineOn stays true afterwards.
			StartRace ();
			isEngineOn = true;
		}
		#endregion
	}

	//BUTTONS IN FINISH SCREEN
	public void MainMenuPressed()
	{
		// Clearing the singleton lets the next scene start with a new Communicator, with the lap,
		// finish list and game state back at their defaults.
		stats.DestroyInstance();
		background.gameObject.SetActive (true);
		secondaryCanvas.SetActive (false);
		StartCoroutine (LoadWithDelay_MainMenu ());
	}

	public void RestartPressed() {
		stats.DestroyInstance();
		background.gameObject.SetActive (true);
		secondaryCanvas.SetActive (false);
		StartCoroutine (LoadWithDelay_Restart ());
	}

	public void NextLevelPressed()
	{
		stats.DestroyInstance();
		background.gameObject.SetActive (true);
		secondaryCanvas.SetActive (false);
		StartCoroutine (LoadWithDelay_NextLevel ());
	}

	//RUN ON START OF GAME , STARTS ENGINE ,CURRENTLY TOOK EACH OF CARS include AI
	public void StartRace()
	{
		//RCC Controller
		cars [PlayerPrefs.GetInt ("SelectedCar", 0)].GetComponent<RCCCarControllerV2> ().canControl = true;

		for (int i = 0; i < aiCars.Length; i++) {
			aiCars [i].GetComponent<RCCCarControllerV2> ().canControl = true;
		}


		// startTime feeds both the running clock in Update and the finish time that the player's
		// car records.
		stats.startTime = Time.timeSinceLevelLoad;
	}

	//PAUSE GAME
	public void Pause() {

		Time.timeScale = 0;
		pauseMenu.SetActive (true);
	}

	//RESUME:UNPAUSE GAME
	public void Resume() {
		Time.timeScale = 1;
		pauseMenu.SetActive (false);
	}

	//RESTART GAME
	public void Restart() {
		//CODES ADDED SINCE VEHICLE CONTROLLER V2
		cars [PlayerPrefs.GetInt ("SelectedCar", 0)].GetComponent<RCCCarControllerV2> ().canControl = false;
		// Restored before the delayed load because WaitForSeconds uses scaled time and would never
		// finish while paused.
		Time.timeScale = 1f;

		stats.DestroyInstance ();
		pauseMenu.SetActive (false);
		controlsCanvas.SetActive (false);
		background.gameObject.SetActive (true);
		StartCoroutine (LoadWithDelay_Restart ());
	}

	//MAIN MENU
	public void MainMenu() {
		//CODES ADDED SINCE VEHICLE CONTROLLER V2
		cars [PlayerPrefs.GetInt ("SelectedCar", 0)].GetComponent<RCCCarControllerV2> ().canControl = false;
		Time.timeScale = 1f;	

		stats.DestroyInstance ();
		pauseMenu.SetActive (false);
		controlsCanvas.SetActive (false);
		background.gameObject.SetActive (true);
		StartCoroutine (LoadWithDelay_MainMenu ());
	}

	#region Chart boost CALLS
	//Ads

	//Ad functions called from other functions when particular action occurs
	public void CacheAllAds() 
	{
		// When the ads object is missing, this call only looks it up and sends nothing; the
		// request is not retried.
		if (admobObject != null) {
			admobObject.SendMessage ("CacheInterstitialNew");
		} else {
			admobObject = GameObject.FindGameObjectWithTag ("adsObject");
		}
	}

	public void ShowLevelCompleteAd()
	{
		
		if (admobObject != null) {
			admobObject.SendMessage ("ShowAdsLevelComplete");
		} else {
			admobObject = GameObject.FindGameObjectWithTag ("adsObject");
		}
	}

	public void ShowLevelFailedAd()
	{
		
		if (admobObject != null) {
			admobObject.SendMessage ("ShowAdsGameOver");
		} else {
			admobObject = GameObject.FindGameObjectWithTag ("adsObject");
		}
	}


	#endregion

	//SHOW DIFFERENT ADS WHEN GAME COMPLTED DEPENDING ON POSITION COMPLETED
	public IEnumerator ShowFinalScreen(){

		yield return new WaitForSeconds (2f);

		secondaryCanvas.SetActive (true);

		// The player's own place: by now more cars may have finished and raised the count that the
		// finish logic in Update read.
		if (gameObject.GetComponent<PositionManager>().GetPlayerPosition() == 1) {
			StartCoroutine(ShowGameCompleteAd ());
		
		} else {
			StartCoroutine (ShowGameOverAd ());
		}
	
	}

	public IEnumerator ShowGameCompleteAd(){
		yield return new WaitForSeconds (1f);
		ShowLevelCompleteAd ();
	}

	public IEnumerator ShowGameOverAd() {
		yield return new WaitForSeconds (1f);
		ShowLevelFailedAd ();
	}

	#region Loading Functions

	//WAIT 1.5 SECONDS BEFORE LOADING AGAIN
	public IEnumerator LoadWithDelay_MainMenu() 
	{
		yield return new WaitForSeconds(1.5f);
		Application.LoadLevel(1);
	}

	public IEnumerator LoadWithDelay_NextLevel()
	{
		
		yield return new WaitForSeconds (1.5f);
		// After build index 5, the next-level button loads index 2 instead of going past it.
		if (Application.loadedLevel != 5) {
			Application.LoadLevel (Application.loadedLevel + 1);
		} else {
			Application.LoadLevel (2);
		}
	}

	//WAIT 1.5 SECONDS BEFORE RELOADING
	public IEnumerator LoadWithDelay_Restart() 
	{
		yield return new WaitForSeconds(1.5f);
		Application.LoadLevel(Application.loadedLevel);
	}

	#endregion


	public void ChangeGraphics() {
		//IMAGE EFFECT CODE CHANGE

		switch (PlayerPrefs.GetInt("graphics", 1))
		{
		case 1:
			//SAVE
			PlayerPrefs.SetInt("graphics", 1);
			PlayerPrefs.Save();

			Camera.main.gameObject.GetComponent<BloomOptimized> ().enabled = false;
			Camera.main.gameObject.GetComponent<glareFxClassic>().enabled = false;
			directionalLight.shadows = LightShadows.None;
			break;
		case 2:
			PlayerPrefs.SetInt("graphics", 2);
			PlayerPrefs.Save();

			directionalLight.shadows = LightShadows.None;
			Camera.main.gameObject.GetComponent<glareFxClassic>().enabled = false;
			Camera.main.gameObject.GetComponent<BloomOptimized> ().enabled = true;

			break;
		// Cases 2 and 3 set the same effects here; the difference at 3 comes from
		// ChangeObjectMaterials choosing the high materials.
		case 3:
			PlayerPrefs.SetInt("graphics", 3);
			PlayerPrefs.Save();

			directionalLight.shadows = LightShadows.None;
			Camera.main.gameObject.GetComponent<glareFxClassic>().enabled = false;
			Camera.main.gameObject.GetComponent<BloomOptimized> ().enabled = true;

			break;
		}
	}

	public void SetControlsOnPause(int value)
	{
		// currentCar is the car activated in Start, so this call only works after Start has run.
		currentCar.GetComponent<RCCCarControllerV2> ().SetControls (value);
	}

	public void SetSenstivityOnPause(float value)
	{
		currentCar.GetComponent<RCCCarControllerV2> ().SetTiltSenstivity (value);
	}
}
