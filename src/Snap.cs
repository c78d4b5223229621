using UnityEngine;

/// <summary>
/// The snap point of a piece (on its child "snap"): while the piece is dragged near another
/// piece's snap, it hands ParkEditor.SetSnapPosition the point to drop it on (Vector3.zero: none).
/// </summary>
public class Snap : MonoBehaviour {

	// True while its piece is the selected one (ParkEditor.marking / SelectEnd): it then looks for
	// a target instead of being one.
	public bool onCursor;

	// How near (world units) the dragged piece must come to another snap point for it to count.
	const float range = 3f;
	ParkEditor parkEditor;

	void Update () {
		if (!onCursor) {
			return;
		}
		if (parkEditor == null) {
			parkEditor = GetComponentInParent<ParkEditor>();
		}
		// The nearest snap point of another placed piece; the pieces' snaps are active only while
		// designing.
		Transform piece = transform.parent;
		Transform next = null;
		float dis = range;
		foreach (Snap s in parkEditor.GetComponentsInChildren<Snap>()) {
			if (s.onCursor || s.transform.parent == piece) {
				continue;
			}
			float d = Vector3.Distance(piece.position, s.transform.position);
			if (d < dis) {
				dis = d;
				next = s.transform;
			}
		}
		parkEditor.SetSnapPosition(next == null ? Vector3.zero : next.position);
	}

	// Forgets the target snapped to last (ParkEditor, at the end of a drag).
	public void ResetSnapTarget () {
		if (parkEditor != null) {
			parkEditor.SetSnapPosition(Vector3.zero);
		}
	}
}
