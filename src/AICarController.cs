using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs on every car, AI and player; the player-only parts are chosen by the "Player" tag, not by
/// isAI.
/// </summary>
public class AICarController : MonoBehaviour
{
	//THIS SCRIPT IS ATTACHED TO EACH CAR BOTH AI AND PLAYER


	public Transform pathNodeArray;
	public Transform temp;
	public int currentTarget;
	public bool isAI = true;
	public int lastTarget;
	public int lap = 1;
	public bool isColliding = false;

	public ParticleSystem sparks;
	public ParticleSystem sparks_hitOnce;

	//PARTICLES
	public GameObject[] nitrousObjects;

	private Communicator stats;


	public float damping = 6.0f;
	public bool smooth = true;
	public RCCCarControllerV2 carScript;

	//LIGHTS//
	public Light[] lightComponent;
	public float minIntensity = 1;
	public float maxIntensity = 2;
	public float delay = 0.05f;
	private float lastFliker;

	//Check when car is going in the wrong direction
	public bool isWrong;
	public Image wrongWayIndicator;

	//Distance to a node at which the car moves on to the next node
	public float distanceBeforeNode = 40.0f;
	// Use this for initialization
	void Start()
	{
		// Shared race state; the lap written here is what GameManager's HUD shows.
		stats = Communicator.GetInstance();
		lastTarget = currentTarget;
		carScript = this.gameObject.GetComponent<RCCCarControllerV2>();

		// Only the player looks up the sign, so AI cars have no wrongWayIndicator and
		// CheckIfWrongDirection must stay player-only.
		if (this.gameObject.tag == "Player"){			//PLAYER
			wrongWayIndicator = GameObject.FindGameObjectWithTag("WrongWaySign").GetComponent<Image>();
			wrongWayIndicator.gameObject.SetActive(false);
		}
	}
	// Update is called once per frame
	void Update()
	{
		#region PLAYER ONLY
		//  WILL BE APPLIED TO PLAYER ONLY
		if (this.gameObject.tag == "Player") {			//PLAYER

			stats.currentLap = lap;
			// The state of nitrousObjects[0] stands for both objects, so they are only switched
			// when the state changes, not every frame.
			if (carScript.boostInput > 1) {
				if (!nitrousObjects [0].activeSelf) {
					nitrousObjects [0].SetActive (true);
					nitrousObjects [1].SetActive (true);
				}
			} else if (nitrousObjects [0].activeSelf && carScript.boostInput <= 1) {
				nitrousObjects [0].SetActive (false);
				nitrousObjects [1].SetActive (false);
			}
		
			if (nitrousObjects [0].activeSelf) {
				Fliker ();
			}

		}
		#endregion

		#region UPDATE NODES FOR ALL CARS


		//MOVE TOWARDS NEXT NODE when DISTANCE BETWEEN CAR AND NODE ISVE SHORT
		if (Vector3.Distance (this.transform.position, pathNodeArray.GetChild(currentTarget).position) < distanceBeforeNode) {
			// Advance to the next node, or wrap to node 0 after the last one. lastTarget keeps the
			// node just reached, which OnTriggerEnter checks to count a lap.
			//CHANGE NODE COLOR BACK TO WHITE AFTER CAR GONE PASS
			pathNodeArray.GetChild(currentTarget).GetComponent<MeshRenderer>().material.color = Color.white;

			if (pathNodeArray.childCount - 1 > currentTarget) {
				lastTarget = currentTarget;

				currentTarget ++;
			} else {
				lastTarget = currentTarget;
				currentTarget = 0;
			}

			//CHANGE NODE COLOR TO RED TO SHOW NEXT NODE FOR PLAYER
			pathNodeArray.GetChild(currentTarget).GetComponent<MeshRenderer>().material.color = Color.red;

			// temp turns toward the current node; its local yaw drives both AI steering and the
			// wrong-way check.
			temp.GetComponent<SmoothLookAt>().ChangeTarget(pathNodeArray.GetChild(currentTarget));
		}
		#endregion

		#region AI CAR MOVE

		if (isAI) {
			GetComponent<RCCCarControllerV2>().AImotorInput = 1;
			//DIRECTION RELATIVE TO NODE

			//0-40
			if (temp.localEulerAngles.y < 40 && temp.localEulerAngles.y > 0) {
				GetComponent<RCCCarControllerV2>().AIsteerInput = temp.localEulerAngles.y * .025f;

				//320 - 360
			} else if (temp.localEulerAngles.y < 359.99f && temp.localEulerAngles.y > 320) {
				// 320-360 maps to -1..0, e.g. 340 degrees gives (360 - 340) * -0.025 = -0.5.
				GetComponent<RCCCarControllerV2>().AIsteerInput = (360 - (temp.localEulerAngles.y)) * -.025f;

				//40 - 180
			} else if (temp.localEulerAngles.y > 40 && temp.localEulerAngles.y < 179.5f) {
				GetComponent<RCCCarControllerV2>().AIsteerInput = 1;

				//180 - 320
			} else if (temp.localEulerAngles.y > 180.5f && temp.localEulerAngles.y < 319.9f) {
				GetComponent<RCCCarControllerV2>().AIsteerInput = -1;
			}
		}

		#endregion

		#region PLAYER ONLY PART 2


		//assign wrong way check to player only
		if (this.gameObject.tag == "Player") {
			CheckIfWrongDirection ();
		}
		#endregion
	}

	#region AI + PLAYER 





	public void OnTriggerEnter(Collider other)
	{
		//IF EQUAL TO FINISH LINE
		//DO THISS
		if (other.tag == "FinishLine"&& lastTarget == pathNodeArray.childCount - 1)
		{
			if (lap == stats.totalLaps) {				//FINISHED ALL LAPS

				if (this.gameObject.tag == "Player") {
					stats.timeTaken = Time.timeSinceLevelLoad - stats.startTime;
					stats.gameState = 3; 				//3 = GAME COMPLETED

					isAI = true;		//SO CAR CONTINUES TO DRIVE EVEN IF PLAYER ARRIVED

					//LET THE CAR CONTROLLER DRIVE THE CAR AS AI
					this.gameObject.GetComponent<RCCCarControllerV2> ().isAI = true;
				} 

				// Slot index is finishing order; AI cars are recorded by tag too, and finishList
				// has four slots.
				stats.finishList [stats.currentPositionInList] = this.gameObject.tag;
				stats.currentPositionInList ++;
				// Past totalLaps, so a finished car that drives on is not recorded again.
				lap ++;
			} else if (lap < stats.totalLaps) {	//HAS NOT FINISHED ALL LAPS
				lap ++;
			}
		}

	}

	#endregion

	#region CAR WORLD INTERACTION

	public void OnCollisionEnter(Collision other)
	{
		if (sparks != null) {

			ContactPoint[] contactPoints = other.contacts;

			// Only the first contact point places the sparks.
			sparks.transform.position = contactPoints [0].point;

			sparks_hitOnce.transform.position = contactPoints [0].point;

			sparks.enableEmission = true;
			sparks_hitOnce.gameObject.SetActive (true);


		}
		if (other.collider.tag == "Fence") {

			isColliding = true;

		}
	}

	public void OnCollisionExit(Collision other)
	{
		if (sparks != null) {
			sparks.enableEmission = false;
			sparks_hitOnce.gameObject.SetActive (false);
		}
		if (other.collider.tag == "Fence") {

			isColliding = false;

		}
	}

	#endregion

	#region HELPER FUNCTIONS

	//VISUAL EFFECTS

	public void Fliker()
	{
		// Light changes at most once per delay; 0.05 s allows up to 20 changes a second.
		if (lastFliker + delay < Time.timeSinceLevelLoad)
		{
			float intensity = Random.Range(minIntensity, maxIntensity);
			lightComponent[0].intensity = intensity;
			lightComponent[1].intensity = intensity;
			lastFliker = Time.timeSinceLevelLoad;
		}
	}

	public void CheckIfWrongDirection(){
		// The wrong-way sign shows when the next node lies within 140-220 degrees of yaw, i.e.
		// behind the car.
		if (temp.localEulerAngles.y >= 0 && temp.localEulerAngles.y < 140 || temp.localEulerAngles.y > 220 && temp.localEulerAngles.y < 360){		//CORRECT DIRECTION
			wrongWayIndicator.gameObject.SetActive (false);
		} else {		//WRONG WAY
			wrongWayIndicator.gameObject.SetActive (true);
		}
	}
	#endregion
}
