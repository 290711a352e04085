// The engine's part, as scene files and the player would do it: boots, loads the main menu, builds
// a race scene, drives it to the finish screen and presses Next level.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// Seconds of game time per frame. RunFrame multiplies it by Time.timeScale, so while the game is
// paused a frame adds no time.
const float frame = 0.02f;

// The stub's constructor adds every new object to the current scene, and FindGameObjectWithTag and
// Camera.main look up by tag, so the tags given here decide which objects the scripts can find.
T Make<T> (string name, string tag = "Untagged") where T : Component, new() {
	GameObject g = new GameObject (name);
	g.tag = tag;
	return g.AddComponent<T> ();
}

// Inactive objects are left out of Engine.Active, so scripts on them get no calls and Find skips
// them until SetActive(true).
GameObject Hidden (string name) {
	GameObject g = new GameObject (name);
	g.SetActive (false);
	return g;
}

// Boot scene (level 0).
BootStrapScript boot = Make<BootStrapScript> ("BootStrap");
boot.background = Make<GUITexture> ("Background");
boot.admobObject = Make<AdsManager> ("Ads", "adsObject").gameObject;
// Ends only when a script loads another level, which changes Application.loadedLevel.
while (Application.loadedLevel == 0)
	Engine.RunFrame (frame);
Console.WriteLine ("Boot loaded level " + Application.loadedLevel + " (main menu); its level button loads level 2");
// LoadLevel drops every object of the boot scene and sets the level time to 0, so the lines below
// build the race scene from scratch.
Application.LoadLevel (2);

// Race scene (level 2): four path nodes round a square, the finish line on the last stretch.
Transform nodes = new GameObject ("Nodes").transform;
// The path goes north from the origin to (0, 0, 250), then east, south and back west. Children
// keep this order, so GetChild(0) is the first node.
foreach (Vector3 p in new[] { new Vector3 (0, 0, 250), new Vector3 (250, 0, 250), new Vector3 (250, 0, 0), new Vector3 (0, 0, 0) }) {
	MeshRenderer node = Make<MeshRenderer> ("Node");
	node.material = new Material ();
	node.transform.position = p;
	node.transform.SetParent (nodes);
}
// The finish line has no shape. Frame below does the trigger test in its place.
Collider finishLine = Make<Collider> ("FinishLine", "FinishLine");
finishLine.transform.position = new Vector3 (0, 0, 100);

Make<Light> ("Directional Light");
// The MainCamera tag is what lets Camera.main find this camera.
Camera camera = Make<Camera> ("Main Camera", "MainCamera");
camera.gameObject.AddComponent<BloomOptimized> ();
camera.gameObject.AddComponent<glareFxClassic> ();
Image wrongWaySign = Make<Image> ("WrongWaySign", "WrongWaySign");
Make<AdsManager> ("Ads", "adsObject");

AICarController Car (string tag, float x, float z) {
	RCCCarControllerV2 controller = Make<RCCCarControllerV2> ("Car", tag);
	// With isAI set, the stub controller moves the car by the AI's motor and steer inputs once
	// canControl is true.
	controller.isAI = true;
	controller.transform.position = new Vector3 (x, 0, z);
	AICarController ai = controller.gameObject.AddComponent<AICarController> ();
	ai.pathNodeArray = nodes;
	ai.temp = Make<SmoothLookAt> ("temp").transform;
	ai.temp.SetParent (controller.transform);
	ai.temp.GetComponent<SmoothLookAt> ().target = nodes.GetChild (0);
	ai.nitrousObjects = new[] { Hidden ("Nitrous"), Hidden ("Nitrous") };
	ai.lightComponent = new[] { Make<Light> ("Light"), Make<Light> ("Light") };
	return ai;
}

// The player's car drives as the AI cars do, standing in for a user at the controls.
AICarController player = Car ("Player", 0, 0);
// Left inactive: until something activates it, the player's scripts get no frame calls.
player.gameObject.SetActive (false);
// The AI cars start 80 to 120 units behind the origin, so every car drives north across z = 100 on
// its way to the first node.
AICarController[] cars = { player, Car ("AI", 6, -80), Car ("AI", -6, -100), Car ("AI", 6, -120) };

GameManager manager = Make<GameManager> ("GameManager");
manager.gameObject.AddComponent<PositionManager> ();
manager.numberOfLaps = 2;
manager.cars = new[] { player.gameObject };
// Skip(1) drops the player, so aiCars holds only the three AI cars.
manager.aiCars = cars.Skip (1).Select (c => c.gameObject).ToArray ();
manager.background = Make<GUITexture> ("Background");
manager.laps = Make<Text> ("Laps");
manager.timeRunning = Make<Text> ("Time");
manager.position = Make<Text> ("Position");
manager.timeTaken = Make<Text> ("TimeTaken");
manager.controlsCanvas = Hidden ("Controls");
manager.secondaryCanvas = Hidden ("Result");
manager.pauseMenu = Hidden ("Pause");
manager.finalParticles = Hidden ("Particles");
manager.nextLevelButton = Hidden ("NextLevel");
manager.oneTimeControlsPanel = Hidden ("ControlsPanel");

// A frame, and the physics engine's part: a car that crosses the finish line gets OnTriggerEnter.
float[] lastZ = cars.Select (c => c.transform.position.z).ToArray ();
void Frame () {
	Engine.RunFrame (frame);
	for (int i = 0; i < cars.Length; i++) {
		Vector3 p = cars [i].transform.position;
		// Only a northward move across z = 100 near x = 0 counts. For example, a car at x = 6
		// going from z 99.5 to 100.1 gets one call, while a car moving south never does.
		if (lastZ [i] < 100 && p.z >= 100 && Math.Abs (p.x) < 60)
			cars [i].OnTriggerEnter (finishLine);
		lastZ [i] = p.z;
	}
}

// Runs Awake and Start on every active script, which is when the first-run panel is decided.
Frame ();
Console.WriteLine ("First run: controls panel shown " + manager.oneTimeControlsPanel.activeSelf + ", time scale " + Time.timeScale);
// Its button closes the panel.
manager.Resume ();
// Resume is called first so that time runs again, then the panel is hidden, as pressing its button
// would do.
manager.oneTimeControlsPanel.SetActive (false);

Communicator stats = Communicator.GetInstance ();
float printed = 0;
// Game state 3 is the finish. The 600 s cap is in scaled level time, so it only counts while the
// race is unpaused.
while (stats.gameState != 3 && Time.timeSinceLevelLoad < 600) {
	Frame ();
	// Prints about once every 5 s of level time, not every frame.
	if (Time.timeSinceLevelLoad - printed >= 5) {
		printed = Time.timeSinceLevelLoad;
		Console.WriteLine (manager.laps.text + "   " + manager.timeRunning.text + "   wrong way: " + wrongWaySign.gameObject.activeSelf);
	}
}
// Runs 3.5 s more, so the finish screen's delayed steps run before its texts are printed.
for (float finished = Time.timeSinceLevelLoad; Time.timeSinceLevelLoad < finished + 3.5f;)
	Frame ();
Console.WriteLine (manager.timeTaken.text);
Console.WriteLine (manager.position.text);
Console.WriteLine ("Finishing order: " + string.Join (", ", stats.finishList));
Console.WriteLine ("Next level button shown: " + manager.nextLevelButton.activeSelf + ", result canvas shown: " + manager.secondaryCanvas.activeSelf);

manager.NextLevelPressed ();
// The level change comes after a wait counted in frames, so frames keep running until loadedLevel
// moves off 2.
while (Application.loadedLevel == 2)
	Frame ();
Console.WriteLine ("Next level pressed: level " + Application.loadedLevel + " loads");
