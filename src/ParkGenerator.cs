using UnityEngine;

/// <summary>
/// Makes a first park for a new player (ParkEditor.Init, when no park file exists).
/// </summary>
public class ParkGenerator : MonoBehaviour {

	// Places a default set of pieces through ParkEditor.AppearJib and sets their poses; ParkEditor
	// then saves it.
	public void Generate () {
	}
}
