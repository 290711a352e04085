using UnityEngine;

/// <summary>
/// Sits on the GameManager's object and tells the player's finishing place.
/// </summary>
public class PositionManager : MonoBehaviour {

	// The player's slot in the finishing order plus one, the same count that makes
	// currentPositionInList < 2 first place.
	public int GetPlayerPosition () {
		return System.Array.IndexOf (Communicator.GetInstance ().finishList, "Player") + 1;
	}
}
