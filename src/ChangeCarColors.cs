using UnityEngine;

/// <summary>
/// Each material gets its own random color, so repeats are possible. Every renderer that shares a
/// material changes with it.
/// </summary>
public class ChangeCarColors : MonoBehaviour {

	public Color[] carColors;

	public Material[] carMaterials;

	// Use this for initialization
	void Start () {
	
		foreach (Material mat in carMaterials) {
			mat.color = carColors [Random.Range (0, carColors.Length)];
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
