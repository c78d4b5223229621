using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The placed park pieces (beside ParkEditor): each as a Jib by its deploy index, the undo/redo
/// steps as UnReAct, and the park file (JibListForJson of JJ). Pieces are named "ddd_ppp" (deploy
/// index, prefab id) under ParkEditor; a removed piece is parked inactive at y = -100.
/// </summary>
public class JibList : MonoBehaviour {

	// Takes the current state of every placed piece as the saved state.
	public void ReserveAllJib () {
	}

	// Writes the saved pieces as JibListForJson (idmg: ground texture id; per piece a = idPrefab,
	// b = idDeploy, c/d/e = position/rotation/scale as strToVec reads them, f/g/h/i = bank, edge,
	// rail, container material ids, -1 for none) to DB.GetParkJsonPath() and to dbJib.JsonParkMy.
	public void FileJson () {
	}

	// Drops the undo and redo steps (after loading or saving a park).
	public void ResetAction () {
	}

	// Forgets every piece's material ids (before another park is deployed).
	public void ClearAllMatTex () {
	}

	// Number of pieces placed (not parked).
	public int GetJibsCount () {
		throw new System.NotImplementedException ();
	}

	// Parses "x,y,z" (parentheses and spaces allowed, '.' as decimal point) as FileJson writes it.
	public Vector3 strToVec (string str) {
		throw new System.NotImplementedException ();
	}

	// The piece's material ids {bank, edge, rail, container}, -1 for a slot it doesn't have.
	public int[] GetMatIdsByTra (Transform tra) {
		throw new System.NotImplementedException ();
	}

	// Material of id (Resources, loaded once and kept).
	public Material GetMaterial (int id) {
		throw new System.NotImplementedException ();
	}

	// Deploy index of a parked (removed, inactive) piece of prefab idp to reuse, or -1.
	public int IsExistJibUnder (int idp) {
		throw new System.NotImplementedException ();
	}

	// The prefab of piece idp: Resources "Prefab/jib/" + idp as three digits, e.g. "Prefab/jib/059".
	public GameObject GetPrefab (int idp) {
		throw new System.NotImplementedException ();
	}

	// Registers piece tra of prefab idp: a new one gets the next deploy index (returned); a reused
	// one keeps idd. Records the appearance as an undo step.
	public int AddJib (Transform tra, int idp, int idd = -1) {
		throw new System.NotImplementedException ();
	}

	// Records tra's new position, rotation, scale as one undo step (from its last state to now).
	public void SetInfo (Transform tra) {
	}

	// Steps back: returns the state to restore (fromStatus of the last step), or null.
	public Jib Undo () {
		throw new System.NotImplementedException ();
	}

	// Steps forward again: returns the state to restore (toStatus), or null.
	public Jib Redo () {
		throw new System.NotImplementedException ();
	}

	// There is a step to undo.
	public bool IsUndo () {
		throw new System.NotImplementedException ();
	}

	// There is a step to redo.
	public bool IsRedo () {
		throw new System.NotImplementedException ();
	}

	// Number of undo steps since ResetAction (DB.SetParkMove on saving).
	public int GetActionCount () {
		throw new System.NotImplementedException ();
	}
}
