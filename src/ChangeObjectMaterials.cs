/*
 * Swaps the materials on glass, AI car body and player car body renderers between a high and a low
 * set, choosing high only when the saved "graphics" setting is 3. Start applies the choice once,
 * and ChangeMaterials repeats the same pass when it is called later. Body renderers are paired
 * with materials by position, using the fields i and j as running indices.
 */
using UnityEngine;

public class ChangeObjectMaterials : MonoBehaviour 
{
	public MeshRenderer[] glassObjects;

	//Materials for AI cars
	public MeshRenderer[] aiCarBodyObjects;
	public Material[] aiCarBodyMaterials_Low;
	public Material[] aiCarBodyMaterials_High;

	//Materials for Player cars
	public MeshRenderer[] playerCarBodyObjects;
	public Material[] playerCarBodyMaterials_Low;
	public Material[] playerCarBodyMaterials_High;

	public Material glassMaterial_Low;
	public Material glassMaterial_High;

	/// <summary>
	/// Running indices into the AI and player material arrays; each must be 0 when a pass begins so
	/// that the first renderer gets the first material.
	/// </summary>
	int i;
	int j;

	// Use this for initialization
	void Start () 
	{
		if (glassObjects[0] != null) {

			foreach (MeshRenderer m in glassObjects) {
				// A missing setting defaults to 1, so it gives the low materials, and so does 2:
				// graphics 2 gives glassMaterial_Low.
				if (PlayerPrefs.GetInt ("graphics", 1) == 3) {
					m.material = glassMaterial_High;
				} else {
					m.material = glassMaterial_Low;
				}
			}

		}

		if (aiCarBodyObjects != null) {
			
			foreach (MeshRenderer m in aiCarBodyObjects) {
				if (PlayerPrefs.GetInt ("graphics", 1) == 3) {
					// Renderer number i takes material number i, so each AI material array needs
					// at least as many entries as aiCarBodyObjects has renderers.
					m.material = aiCarBodyMaterials_High [i];
				} else {
					m.material = aiCarBodyMaterials_Low [i];
				}

				i++;
			}

		}

		foreach (MeshRenderer m in playerCarBodyObjects) {
			if (PlayerPrefs.GetInt ("graphics", 1) == 3) {
				m.material = playerCarBodyMaterials_High [j];
			} else {
				m.material = playerCarBodyMaterials_Low [j];
			}

			j++;
		}


		// Zeroed so that a later ChangeMaterials call starts pairing from the first material
		// again.
		i = 0;
		j = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ChangeMaterials()
	{
		//GLASS
		if (glassObjects[0] != null) {
			
			foreach (MeshRenderer m in glassObjects) {
				Debug.Log("Runing");
				//HIGH
				if (PlayerPrefs.GetInt ("graphics", 1) == 3) {
					m.material = glassMaterial_High;

					//LOW
				} else {
					m.material = glassMaterial_Low;
				}
			}

		}

		//AiCarBody
		if (aiCarBodyObjects != null) {
			foreach (MeshRenderer m in aiCarBodyObjects) {

				//HIGH
				if (PlayerPrefs.GetInt ("graphics", 1) == 3) {
					m.material = aiCarBodyMaterials_High [i];

					//LOW
				} else {
					m.material = aiCarBodyMaterials_Low [i];
				}

				i++;
			}

		}

		//Player car body
		foreach (MeshRenderer m in playerCarBodyObjects) {
			if (PlayerPrefs.GetInt ("graphics", 1) == 3) {
				m.material = playerCarBodyMaterials_High [j];
			} else {
				m.material = playerCarBodyMaterials_Low [j];
			}

			j++;
		}

		i = 0;
		j = 0;
	}
}
