using UnityEngine;

/// <summary>
/// The snap point of a piece (on its child "snap"): while the piece is dragged near another
/// piece's snap, it hands ParkEditor.SetSnapPosition the point to drop it on (Vector3.zero: none).
/// </summary>
public class Snap : MonoBehaviour {

	// True while its piece is the selected one (ParkEditor.marking / SelectEnd): it then looks for
	// a target instead of being one.
	public bool onCursor;

	// Forgets the target snapped to last (ParkEditor, at the end of a drag).
	public void ResetSnapTarget () {
	}
}
