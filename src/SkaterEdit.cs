using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skater's look (on the skater, and on the popup's model in UIPopGoPark). The model is one
/// child holding the Animator, SkaterState and EventReceiver; changing the person swaps its mesh
/// and textures, so those components stay the same objects (Skater keeps them).
/// </summary>
public class SkaterEdit : MonoBehaviour {

	// The player's chosen wear, kept apart from what is shown.
	public Avater avater;
	// Body model shown: 0 young, 1 old man, 2..4 colored characters, 5 and 6 special characters.
	public int numCurrentPerson;

	// Finds the model and its parts and makes avater (Skater.StartSkater, UIPopGoPark.Awake).
	public void SetSkater () {
	}

	// The component T on the model (SkaterState, EventReceiver).
	public T GetComponentByModel<T> () where T : Component {
		throw new System.NotImplementedException ();
	}

	// Shows a whole wear (DB.Textures form: part name in DB.WearKeys -> index).
	public void SetAllTex (Dictionary<string, int> textures) {
	}

	// Body model person (0..6); mode "keep" (all callers) keeps the other parts as they are.
	public void ChangePersons (int person, string mode) {
	}

	// Color of the body, 0..9.
	public void ChangeColorPersons (int n) {
	}

	// Head (hair) 0..9.
	public void ChangeHeads (int n) {
	}

	// Color of the head, 0..9.
	public void ChangeColorHeads (int n) {
	}

	// Top 0..9.
	public void ChangeTops (int n) {
	}

	// Color of the top, 0..9.
	public void ChangeColorTops (int n) {
	}

	// Pants 0..3.
	public void ChangePants (int n) {
	}

	// Applies the parts chosen by the Change calls to the model (after SkaterAI.SetAvatarRandom).
	public void DesideBody () {
	}

	// Plays the menu pose (the popup's model, once it is shown).
	public void SetPose () {
	}
}

/// <summary>
/// The avatar part of SkaterEdit: the wear being edited against the one saved in DB. Plain class.
/// </summary>
public class Avater {

	// True when a part seen on the face picture (person, head, cap, glasses and their colors)
	// differs from DB.Textures; read before ReserveTextures (a new face is then taken).
	public bool IsChangeFace () {
		throw new System.NotImplementedException ();
	}

	// Writes the shown wear into DB.Textures and DB.StrWear (Connect.SaveEditSkater follows).
	public void ReserveTextures () {
	}
}
