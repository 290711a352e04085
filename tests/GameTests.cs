using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The jobs of the race scripts, each in a small scene that the test builds as a scene file would,
/// with frames run by the engine stand-in. Its state is static, so each test starts a clean level 2.
/// </summary>
public class GameTests {

	/// <summary>
	/// Set by Race or by the boot test, and read only by the asserts on ad requests.
	/// </summary>
	AdsManager ads;

	public GameTests () {
		// LoadLevel empties Engine's object and coroutine lists and sets timeSinceLevelLoad to 0,
		// so nothing built by an earlier test can get frame calls.
		Application.LoadLevel (2);
		PlayerPrefs.DeleteAll ();
		// With this key set, races start unfrozen. The setup test deletes it to see the first-run
		// freeze.
		PlayerPrefs.SetInt ("isFirstTime", 1);
		// Time.timeScale is static, and Pause and the first-run freeze leave it at 0, which would
		// stop time in every later frame.
		Time.timeScale = 1;
		// The finish lists, lap counts and game states asserted below assume a fresh Communicator
		// after this call.
		Communicator.GetInstance ().DestroyInstance ();
	}

	/// <summary>
	/// Calls GetInstance on each use, so a test always reads the instance created after the
	/// constructor's DestroyInstance.
	/// </summary>
	static Communicator stats { get { return Communicator.GetInstance (); } }

	/// <summary>
	/// The loop rounds seconds / 0.02 to the nearest whole frame, and the 0.5 absorbs float error.
	/// For example, 2.9 s gives about 144.5, so i runs 0 to 144, which is 145 frames and 2.9 s of
	/// scaled time.
	/// </summary>
	static void Run (float seconds) {
		for (int i = 0; i < seconds / 0.02f - 0.5f; i++)
			Engine.RunFrame (0.02f);
	}

	static T Make<T> (string tag = "Untagged") where T : Component, new() {
		GameObject g = new GameObject ();
		g.tag = tag;
		return g.AddComponent<T> ();
	}

	/// <summary>
	/// An inactive object is left out of Engine.Active, so its scripts get no calls and Find skips
	/// it until SetActive(true).
	/// </summary>
	static GameObject Hidden () {
		GameObject g = new GameObject ();
		g.SetActive (false);
		return g;
	}

	// Four path nodes round a square; the last one stands at the origin.
	static Transform Nodes () {
		// Nodes become children in this order, so GetChild(0) is (0, 0, 200) and GetChild(3) is
		// the origin, where Make puts every new object.
		Transform nodes = new GameObject ().transform;
		foreach (Vector3 p in new[] { new Vector3 (0, 0, 200), new Vector3 (200, 0, 200), new Vector3 (200, 0, 0), new Vector3 (0, 0, 0) }) {
			MeshRenderer node = Make<MeshRenderer> ();
			node.material = new Material ();
			node.transform.position = p;
			node.transform.SetParent (nodes);
		}
		return nodes;
	}

	/// <summary>
	/// Neither canControl, isAI nor the SmoothLookAt target is set, so each test turns on only what
	/// it checks. With no target, the temp object keeps whatever local yaw a test gives it.
	/// </summary>
	static AICarController Car (string tag, Transform nodes) {
		// The controller and the AI script share one object, so
		// car.GetComponent<RCCCarControllerV2> and the carScript asserts see the same controller.
		AICarController car = Make<RCCCarControllerV2> (tag).gameObject.AddComponent<AICarController> ();
		car.pathNodeArray = nodes;
		car.temp = Make<SmoothLookAt> ().transform;
		car.temp.SetParent (car.transform);
		car.nitrousObjects = new[] { Hidden (), Hidden () };
		car.lightComponent = new[] { Make<Light> (), Make<Light> () };
		return car;
	}

	/// <summary>
	/// The tests read a node's colour as the highlight: red marks the current target and white
	/// marks the others.
	/// </summary>
	static Color NodeColor (Transform nodes, int index) {
		return nodes.GetChild (index).GetComponent<MeshRenderer> ().material.color;
	}

	/// <summary>
	/// cars holds two hidden objects so the SelectedCar pref can decide which one is shown. Every
	/// car gets a controller so the canControl asserts can read it.
	/// </summary>
	GameManager Race () {
		// Named so that GameObject.Find can reach the light, both in the graphics assert and in
		// Leave, which uses the light to tell whether the scene still exists.
		new GameObject ("Directional Light").AddComponent<Light> ().shadows = LightShadows.Hard;
		Camera camera = Make<Camera> ("MainCamera");
		camera.gameObject.AddComponent<BloomOptimized> ();
		camera.gameObject.AddComponent<glareFxClassic> ();
		ads = Make<AdsManager> ("adsObject");
		GameManager manager = Make<GameManager> ();
		manager.gameObject.AddComponent<PositionManager> ();
		manager.numberOfLaps = 2;
		manager.cars = new[] { Hidden (), Hidden () };
		manager.aiCars = new[] { new GameObject () };
		foreach (GameObject car in manager.cars.Concat (manager.aiCars))
			car.AddComponent<RCCCarControllerV2> ();
		manager.background = Make<GUITexture> ();
		manager.position = Make<Text> ();
		manager.timeTaken = Make<Text> ();
		manager.laps = Make<Text> ();
		manager.timeRunning = Make<Text> ();
		manager.controlsCanvas = Hidden ();
		manager.secondaryCanvas = Hidden ();
		manager.pauseMenu = Hidden ();
		manager.finalParticles = Hidden ();
		manager.nextLevelButton = Hidden ();
		manager.oneTimeControlsPanel = Hidden ();
		return manager;
	}

	[Fact]
	public void BootStretchesTheBackgroundCachesTheStartupAdAndLoadsLevelOne () {
		// Runs as level 0, the boot level, and the test expects one frame to move on to level 1.
		Application.LoadLevel (0);
		BootStrapScript boot = Make<BootStrapScript> ();
		boot.background = Make<GUITexture> ();
		ads = Make<AdsManager> ("adsObject");
		boot.admobObject = ads.gameObject;
		Engine.RunFrame (0.02f);
		// Rect is a struct with no Equals of its own, so Assert.Equal compares its four fields.
		Assert.Equal (new Rect (0, 0, Screen.width, Screen.height), boot.background.pixelInset);
		Assert.Equal (new[] { "startup ad cached" }, ads.requests);
		Assert.Equal (1, Application.loadedLevel);
	}

	[Fact]
	public void RaceSetupAppliesGraphicsAndTheSelectedCarAndFreezesOnlyTheFirstRun () {
		// Removes the isFirstTime key set by the constructor, so this race counts as a first run.
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetInt ("graphics", 2);
		PlayerPrefs.SetInt ("SelectedCar", 1);
		GameManager manager = Race ();
		Engine.RunFrame (0.02f);
		Assert.True (Camera.main.GetComponent<BloomOptimized> ().enabled);
		Assert.False (Camera.main.GetComponent<glareFxClassic> ().enabled);
		Assert.Equal (LightShadows.None, GameObject.Find ("Directional Light").GetComponent<Light> ().shadows);
		Assert.False (manager.cars [0].activeSelf);
		Assert.True (manager.cars [1].activeSelf);
		Assert.Equal ("LAPS : 1/2", manager.laps.text);
		Assert.Equal (new[] { "interstitial cached" }, ads.requests);
		Assert.Equal (0, Time.timeScale);
		Assert.True (manager.oneTimeControlsPanel.activeSelf);

		// PlayerPrefs survive LoadLevel, so the second race can only start unfrozen if the first
		// run left its mark in the prefs.
		manager.Resume ();
		Application.LoadLevel (2);
		manager = Race ();
		Engine.RunFrame (0.02f);
		Assert.Equal (1, Time.timeScale);
		Assert.False (manager.oneTimeControlsPanel.activeSelf);
	}

	[Fact]
	public void RaceStartsAfterThreeSecondsAndTheHudShowsLapsAndTime () {
		GameManager manager = Race ();
		// 145 frames, which is 2.9 s: still short of the three-second start. The Run(0.2f) after
		// it brings the total to 3.1 s.
		Run (2.9f);
		RCCCarControllerV2 player = manager.cars [0].GetComponent<RCCCarControllerV2> ();
		Assert.False (player.canControl);
		Run (0.2f);
		Assert.True (player.canControl);
		Assert.True (manager.aiCars [0].GetComponent<RCCCarControllerV2> ().canControl);
		// With 0.02 s frames, the start is recorded in the first frame at or past 3 s, so it lands
		// no more than one frame late.
		Assert.InRange (stats.startTime, 3f, 3.05f);
		Run (2.5f);
		Assert.Equal ("LAPS : 1/2", manager.laps.text);
		// This is level time 5.6 s, about 2.6 s after the start.
		Assert.StartsWith ("Time : 0/2/", manager.timeRunning.text);
	}

	[Fact]
	public void AICarDrivesToItsFirstNodeAndHandsOnToTheNext () {
		Transform nodes = Nodes ();
		AICarController car = Car ("AI", nodes);
		car.temp.GetComponent<SmoothLookAt> ().target = nodes.GetChild (0);
		// The chained assignment sets both flags, so the stub controller moves the car by the AI's
		// inputs from the first frame.
		car.GetComponent<RCCCarControllerV2> ().canControl = car.GetComponent<RCCCarControllerV2> ().isAI = true;
		Run (6);
		Assert.Equal (1, car.currentTarget);
		Assert.Equal (Color.white, NodeColor (nodes, 0));
		Assert.Equal (Color.red, NodeColor (nodes, 1));
		Assert.Same (nodes.GetChild (1), car.temp.GetComponent<SmoothLookAt> ().target);
		// Node 1 at (200, 0, 200) lies to +x of a car heading +z. Atan2(x, z) is then positive, so
		// the steering is to the right.
		Assert.True (car.carScript.AIsteerInput > 0);
	}

	[Fact]
	public void LastNodeReachedHandsOnToNodeZero () {
		Transform nodes = Nodes ();
		AICarController car = Car ("AI", nodes);
		// Node 3 stands at the origin, where the car already is, so a single frame reaches it and
		// wraps the target round to 0.
		car.currentTarget = 3;
		nodes.GetChild (3).GetComponent<MeshRenderer> ().material.color = Color.red;
		Engine.RunFrame (0.02f);
		Assert.Equal (0, car.currentTarget);
		Assert.Equal (3, car.lastTarget);
		Assert.Equal (Color.red, NodeColor (nodes, 0));
		Assert.Equal (Color.white, NodeColor (nodes, 3));
		Assert.Same (nodes.GetChild (0), car.temp.GetComponent<SmoothLookAt> ().target);
	}

	[Theory]
	[InlineData (20, 0.5f)]
	[InlineData (340, -0.5f)]
	[InlineData (90, 1)]
	[InlineData (270, -1)]
	public void AISteeringFollowsTheYawOfTheNextNode (float yaw, float steer) {
		// Built without the car controller's flags, so the car does not move.
		AICarController car = Car ("AI", Nodes ());
		// Far from every node, so no node is reached during the frame and only the steering
		// changes.
		car.transform.position = new Vector3 (-500, 0, -500);
		// The temp object has no SmoothLookAt target, so it keeps this yaw. Cases past 180, such
		// as 340 and 270, expect a left (negative) steer.
		car.temp.localEulerAngles = new Vector3 (0, yaw, 0);
		Engine.RunFrame (0.02f);
		Assert.Equal (steer, car.carScript.AIsteerInput, 3);
	}

	[Fact]
	public void WrongWaySignShowsOnlyWhenTheNextNodeIsBehind () {
		// Tagged so the player's script can find the sign by tag.
		Image sign = Make<Image> ("WrongWaySign");
		AICarController player = Car ("Player", Nodes ());
		Engine.RunFrame (0.02f);
		Assert.False (sign.gameObject.activeSelf);
		// A local yaw of 180 puts the next node straight behind the car.
		player.temp.localEulerAngles = new Vector3 (0, 180, 0);
		Engine.RunFrame (0.02f);
		Assert.True (sign.gameObject.activeSelf);
	}

	[Fact]
	public void FinishLineCountsLapsAndThePlayersFinishEndsTheGame () {
		// Two laps, so the third crossing below is the one expected to end the game.
		stats.totalLaps = 2;
		Make<Image> ("WrongWaySign");
		AICarController player = Car ("Player", Nodes ());
		Collider finishLine = Make<Collider> ("FinishLine");
		Engine.RunFrame (0.02f);
		// lastTarget is set by hand before each crossing, as a car that had passed those nodes
		// would have it.
		player.lastTarget = 2;
		player.OnTriggerEnter (finishLine);
		Assert.Equal (1, player.lap);
		player.lastTarget = 3;
		player.OnTriggerEnter (finishLine);
		Assert.Equal (2, player.lap);
		Assert.Equal (0, stats.gameState);
		player.OnTriggerEnter (finishLine);
		Assert.Equal (3, stats.gameState);
		// Only one 0.02 s frame has run, and the finish time is expected to be the level time at
		// the crossing.
		Assert.Equal (Time.timeSinceLevelLoad, stats.timeTaken);
		Assert.Equal ("Player", stats.finishList [0]);
		Assert.True (player.carScript.isAI);
		// Driving on as AI, the finished car crosses the line again and is not recorded twice.
		player.OnTriggerEnter (finishLine);
		// The finish list has four slots, and an empty string marks an unfilled one.
		Assert.Equal (new[] { "Player", "", "", "" }, stats.finishList);
	}

	[Fact]
	public void FinishersAreListedInOrderAndGiveThePlayersPlace () {
		Make<Image> ("WrongWaySign");
		Transform nodes = Nodes ();
		AICarController ai = Car ("AI", nodes), player = Car ("Player", nodes);
		Engine.RunFrame (0.02f);
		foreach (AICarController car in new[] { ai, player }) {
			car.lastTarget = 3;
			// A new collider at each crossing: only its FinishLine tag is expected to matter.
			car.OnTriggerEnter (Make<Collider> ("FinishLine"));
		}
		Assert.Equal (new[] { "AI", "Player", "", "" }, stats.finishList);
		// The AI finished first, so IndexOf gives 1 and the player's place is 2.
		Assert.Equal (2, Make<PositionManager> ().GetPlayerPosition ());
	}

	[Fact]
	public void FinishScreenInFirstPlaceShowsNextLevelAndTheLevelCompleteAd () {
		GameManager manager = Race ();
		Engine.RunFrame (0.02f);
		// Sets the Communicator by hand as a player finish would leave it. Game state 3 is what
		// the next frame's finish screen reacts to.
		stats.finishList [0] = "Player";
		stats.currentPositionInList = 1;
		stats.timeTaken = 75;
		stats.gameState = 3;
		Engine.RunFrame (0.02f);
		// 75 s is written as 1 minute, 15 seconds and 0 in the last field.
		Assert.Equal ("Time Taken   ::   1 : 15 : 0", manager.timeTaken.text);
		Assert.Equal ("Position    ::    1", manager.position.text);
		Assert.False (manager.laps.gameObject.activeSelf || manager.timeRunning.gameObject.activeSelf);
		Assert.True (manager.nextLevelButton.activeSelf && manager.finalParticles.activeSelf);
		// Winning level 2 is expected to record 3, so the next level opens.
		Assert.Equal (3, PlayerPrefs.GetInt ("CompletedLevels"));
		// Two more cars finish before the result canvas shows.
		stats.currentPositionInList = 3;
		// 95 frames, 1.9 s: the canvas is still hidden. The 60 frames after that bring the wait to
		// 3.1 s, by which time it is expected to show.
		Run (1.9f);
		Assert.False (manager.secondaryCanvas.activeSelf);
		Run (1.2f);
		Assert.True (manager.secondaryCanvas.activeSelf);
		Assert.Equal ("level complete ad shown", ads.requests.Last ());
	}

	[Fact]
	public void FinishScreenBehindFirstPlaceShowsNoNextLevelAndTheGameOverAd () {
		// Finishing second is expected to leave this value as it was.
		PlayerPrefs.SetInt ("CompletedLevels", 2);
		GameManager manager = Race ();
		Engine.RunFrame (0.02f);
		stats.finishList [0] = "AI";
		stats.finishList [1] = "Player";
		stats.currentPositionInList = 2;
		stats.gameState = 3;
		Run (3.1f);
		Assert.Equal ("Position    ::    2", manager.position.text);
		Assert.False (manager.nextLevelButton.activeSelf);
		Assert.Equal (2, PlayerPrefs.GetInt ("CompletedLevels"));
		Assert.Equal ("game over ad shown", ads.requests.Last ());
	}

	// Presses a button that leaves the race: 1.5 s later the level loads with the race state reset.
	static void Leave (System.Action press, int level) {
		// Set to 2 so that the reset to lap 1 after the load shows up.
		stats.currentLap = 2;
		press ();
		Run (1.4f);
		// 70 frames, 1.4 s: the scene must still exist. GameObject.Find looks only among Engine's
		// current objects.
		Assert.NotNull (GameObject.Find ("Directional Light"));
		Run (0.2f);
		// After 80 frames in all, LoadLevel has emptied the object list, so the light is gone.
		Assert.Null (GameObject.Find ("Directional Light"));
		Assert.Equal (level, Application.loadedLevel);
		Assert.Equal (1, stats.currentLap);
	}

	[Theory]
	[InlineData (2, 3)]
	[InlineData (5, 2)]
	public void NextLevelLoadsTheFollowingLevelAndAfterFiveLevelTwo (int level, int next) {
		// The race runs as this level. The 5 case expects the count to wrap back to level 2.
		Application.LoadLevel (level);
		GameManager manager = Race ();
		Engine.RunFrame (0.02f);
		Leave (manager.NextLevelPressed, next);
	}

	[Fact]
	public void FinishScreenMainMenuAndRestartLoadTheirLevel () {
		GameManager manager = Race ();
		Engine.RunFrame (0.02f);
		// The constructor loaded level 2, so a restart is expected to load 2 again.
		Leave (manager.RestartPressed, 2);
		manager = Race ();
		Engine.RunFrame (0.02f);
		Leave (manager.MainMenuPressed, 1);
	}

	[Fact]
	public void PauseMenuPausesResumesHandsOnControlsAndLeavesTheRace () {
		GameManager manager = Race ();
		Run (3.1f);
		RCCCarControllerV2 car = manager.cars [0].GetComponent<RCCCarControllerV2> ();
		// With a time scale of 0, frames add no time and WaitForSeconds never comes due. Leave
		// therefore expects Restart and MainMenu to undo the pause themselves.
		manager.Pause ();
		Assert.Equal (0, Time.timeScale);
		Assert.True (manager.pauseMenu.activeSelf);
		manager.SetControlsOnPause (2);
		manager.SetSenstivityOnPause (0.5f);
		Assert.Equal (2, car.controlType);
		Assert.Equal (0.5f, car.tiltSensitivity);
		manager.Resume ();
		Assert.Equal (1, Time.timeScale);
		Assert.False (manager.pauseMenu.activeSelf);

		manager.Pause ();
		// The car belongs to the scene that was just dropped, and it is expected to have lost
		// control on leaving.
		Leave (manager.Restart, 2);
		Assert.False (car.canControl);
		manager = Race ();
		Engine.RunFrame (0.02f);
		manager.Pause ();
		Leave (manager.MainMenu, 1);
	}

	[Fact]
	public void MaterialsAreHighOnlyAtGraphicsSettingThree () {
		// Only setting 3 gives the high materials. The second half switches to 2 and calls
		// ChangeMaterials directly, since Start runs only once.
		PlayerPrefs.SetInt ("graphics", 3);
		ChangeObjectMaterials changer = Make<ChangeObjectMaterials> ();
		Material low = new Material (), high = new Material ();
		MeshRenderer[] renderers = { Make<MeshRenderer> (), Make<MeshRenderer> (), Make<MeshRenderer> () };
		changer.glassObjects = new[] { renderers [0] };
		changer.aiCarBodyObjects = new[] { renderers [1] };
		changer.playerCarBodyObjects = new[] { renderers [2] };
		changer.glassMaterial_Low = low;
		changer.glassMaterial_High = high;
		changer.aiCarBodyMaterials_Low = changer.playerCarBodyMaterials_Low = new[] { low };
		changer.aiCarBodyMaterials_High = changer.playerCarBodyMaterials_High = new[] { high };
		Engine.RunFrame (0.02f);
		Assert.All (renderers, r => Assert.Same (high, r.material));
		PlayerPrefs.SetInt ("graphics", 2);
		changer.ChangeMaterials ();
		Assert.All (renderers, r => Assert.Same (low, r.material));
	}

	[Fact]
	public void CarColorsArePickedFromTheGivenColors () {
		ChangeCarColors colors = Make<ChangeCarColors> ();
		// Only one colour is given, so whichever one is picked must be red.
		colors.carColors = new[] { Color.red };
		colors.carMaterials = new[] { new Material (), new Material () };
		Engine.RunFrame (0.02f);
		Assert.All (colors.carMaterials, m => Assert.Equal (Color.red, m.color));
	}

	[Fact]
	public void PlayerNitrousShowsAndFlickersTheLightsWhileBoosting () {
		Make<Image> ("WrongWaySign");
		AICarController player = Car ("Player", Nodes ());
		// Both lights start at 0, so any intensity from 1 to 2 shows that the boost changed them.
		player.lightComponent [0].intensity = player.lightComponent [1].intensity = 0;
		Engine.RunFrame (0.02f);
		// A boost input above 1 counts as boosting here. Run(0.1f) then gives 5 frames of it.
		player.carScript.boostInput = 2;
		Run (0.1f);
		Assert.True (player.nitrousObjects [0].activeSelf && player.nitrousObjects [1].activeSelf);
		Assert.InRange (player.lightComponent [0].intensity, 1f, 2f);
		Assert.Equal (player.lightComponent [0].intensity, player.lightComponent [1].intensity);
		player.carScript.boostInput = 1;
		Engine.RunFrame (0.02f);
		Assert.False (player.nitrousObjects [0].activeSelf || player.nitrousObjects [1].activeSelf);
	}

	[Fact]
	public void CollisionPlacesSparksAtTheFirstContactAndFlagsFences () {
		AICarController car = Car ("AI", Nodes ());
		car.sparks = Make<ParticleSystem> ();
		car.sparks_hitOnce = Make<ParticleSystem> ();
		Vector3 point = new Vector3 (1, 0, 2);
		// Two contacts: only the first one's point is expected to place the sparks.
		Collision fence = new Collision { collider = Make<Collider> ("Fence"), contacts = new[] { new ContactPoint { point = point }, new ContactPoint () } };
		car.OnCollisionEnter (fence);
		Assert.Equal (point, car.sparks.transform.position);
		Assert.Equal (point, car.sparks_hitOnce.transform.position);
		Assert.True (car.sparks.enableEmission && car.sparks_hitOnce.gameObject.activeSelf && car.isColliding);
		car.OnCollisionExit (fence);
		Assert.False (car.sparks.enableEmission || car.sparks_hitOnce.gameObject.activeSelf || car.isColliding);
	}

	[Fact]
	public void CameraButtonChangesTheViewOnlyWhenTheSceneHasACameraManager () {
		RCCMobileButtons buttons = Make<RCCMobileButtons> ();
		// This call comes before any RCCCamManager exists and must not throw. The later call moves
		// the stub's mode from 0 to (0 + 1) % 3 = 1.
		buttons.ChangeCamera ();
		RCCCamManager cameras = Make<RCCCamManager> ();
		buttons.ChangeCamera ();
		Assert.Equal (1, cameras.cameraMode);
	}
}
