/// <summary>
/// Plain static singleton shared by the car and manager scripts. It outlives scene loads until
/// DestroyInstance is called.
/// </summary>
public class Communicator
{

//AT LEAST 4 CARS

	public static Communicator instance;

	//Control in the form of 1,2, or 3
	public int controlSettings;
	public int selectedVehicleId;

	//Game STATE										
	public int gameState;			//1 = Game started 2 = PAUSED  3 = GAME COMPLETED

	public float startTime;
	public float timeTaken;
	public int currentPositionInList;

	public int totalLaps = 1;
	/// <summary>
	/// One slot per finisher, filled in finishing order through currentPositionInList.
	/// </summary>
	public string[] finishList = new string[] {string.Empty,string.Empty,string.Empty,string.Empty };


	public int currentLap = 1;


	//constructor function
	Communicator ()
	{

	}	

	public static Communicator GetInstance()
	{
		if (instance == null) {
			instance = new Communicator ();
		
		}

		return instance;
	}

	//RESET THE INSTANCE WHEN LEAVING LEVEL
	public void DestroyInstance(){
		// The next GetInstance builds a fresh object, resetting lap, state, times and finish list.
		instance = null;
	}

}
