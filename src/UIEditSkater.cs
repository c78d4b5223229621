using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wear editor screen: a root menu of parts, a thumbnail list per part, and a check button
/// for parts chosen but not paid yet.
/// </summary>
public class UIEditSkater : MonoBehaviour {

	// Pay button; shown while chosen parts are not paid (UIController then asks before leaving).
	public Button BtnCheck;

	// Opens (true) or closes the root menu; closing shows the saved wear again if not paid.
	public void ShowRootMenu (bool isShow) {
	}

	// The root menu is shown (false while a thumbnail list replaces it: UIController tests this first).
	public bool IsActive () {
		throw new System.NotImplementedException ();
	}

	// A part's thumbnail list is open.
	public bool IsThmActive () {
		throw new System.NotImplementedException ();
	}

	// From a thumbnail list back to the root menu.
	public void BackRoot () {
	}

	// Marks the chosen thumbnail of every part (DB.Textures form).
	public void SetAllSelector (Dictionary<string, int> textures) {
	}
}
