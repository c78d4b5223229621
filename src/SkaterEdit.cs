using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skater's look (on the skater, and on the popup's model in UIPopGoPark). The model is one
/// child holding the Animator, SkaterState and EventReceiver; changing the person swaps its mesh
/// and textures, so those components stay the same objects (Skater keeps them). The model's parts
/// are its children named after the wear parts (person, head, tops, pants, shoes, cap, glasses,
/// deck, wheel) with a Renderer; a part's texture is "Texture/skater/{part}_{n}", its color one of
/// ten.
/// </summary>
public class SkaterEdit : MonoBehaviour {

	// The player's chosen wear, kept apart from what is shown.
	public Avater avater;
	// Body model shown: 0 young, 1 old man, 2..4 colored characters, 5 and 6 special characters.
	public int numCurrentPerson;

	static readonly Color[] colors = new Color[] {
		Color.white, Color.black, Color.red, new Color (0, 0, 1), new Color (0, 1, 0),
		new Color (1, 1, 0), Color.cyan, new Color (1, 0, 1), Color.gray, new Color (1, 0.5f, 0)
	};
	// Parts a whole-body character (person 2 and up) wears as its own.
	static readonly string[] clothes = new string[] { "head", "tops", "pants", "shoes", "cap", "glasses" };

	GameObject model;
	Dictionary<string, Renderer> parts = new Dictionary<string, Renderer> ();
	// The wear shown (DB.Textures form).
	Dictionary<string, int> wear = new Dictionary<string, int> ();

	// Finds the model and its parts and makes avater (Skater.StartSkater, UIPopGoPark.Awake).
	public void SetSkater () {
		model = GetComponentInChildren<Animator> (true).gameObject;
		parts.Clear ();
		foreach (string key in DB.WearKeys) {
			Transform t = model.transform.Find (key);
			if (t != null && t.GetComponent<Renderer> () != null)
				parts [key] = t.GetComponent<Renderer> ();
		}
		wear = new Dictionary<string, int> (DB.instance.GetHashByStrWear (""));
		avater = new Avater (wear);
		DesideBody ();
	}

	// The component T on the model (SkaterState, EventReceiver).
	public T GetComponentByModel<T> () where T : Component {
		return model.GetComponent<T> ();
	}

	// Shows a whole wear (DB.Textures form: part name in DB.WearKeys -> index).
	public void SetAllTex (Dictionary<string, int> textures) {
		foreach (KeyValuePair<string, int> kv in textures)
			wear [kv.Key] = kv.Value;
		DesideBody ();
	}

	// Body model person (0..6); mode "keep" (all callers) keeps the other parts as they are.
	public void ChangePersons (int person, string mode) {
		change ("person", person);
	}

	// Color of the body, 0..9.
	public void ChangeColorPersons (int n) {
		change ("colorPerson", n);
	}

	// Head (hair) 0..9.
	public void ChangeHeads (int n) {
		change ("head", n);
	}

	// Color of the head, 0..9.
	public void ChangeColorHeads (int n) {
		change ("colorHead", n);
	}

	// Top 0..9.
	public void ChangeTops (int n) {
		change ("tops", n);
	}

	// Color of the top, 0..9.
	public void ChangeColorTops (int n) {
		change ("colorTops", n);
	}

	// Pants 0..3.
	public void ChangePants (int n) {
		change ("pants", n);
	}

	void change (string key, int n) {
		wear [key] = n;
		DesideBody ();
	}

	// Applies the parts chosen by the Change calls to the model (after SkaterAI.SetAvatarRandom).
	public void DesideBody () {
		int person;
		numCurrentPerson = wear.TryGetValue ("person", out person) ? person : 0;
		foreach (KeyValuePair<string, Renderer> kv in parts) {
			int n;
			wear.TryGetValue (kv.Key, out n);
			Renderer r = kv.Value;
			r.enabled = numCurrentPerson < 2 || System.Array.IndexOf (clothes, kv.Key) < 0;
			r.material.mainTexture = Resources.Load<Texture> ("Texture/skater/" + kv.Key + "_" + n);
			int c;
			string colorKey = "color" + char.ToUpper (kv.Key [0]) + kv.Key.Substring (1);
			if (wear.TryGetValue (colorKey, out c))
				r.material.color = colors [System.Math.Clamp (c, 0, colors.Length - 1)];
		}
	}

	// Plays the menu pose (the popup's model, once it is shown).
	public void SetPose () {
		GetComponentByModel<SkaterState> ().ToState (SkaterState.State.POSE, true);
	}
}

/// <summary>
/// The avatar part of SkaterEdit: the wear being edited against the one saved in DB. Plain class.
/// </summary>
public class Avater {

	// Parts seen on the face picture.
	static readonly string[] faceKeys = new string[] { "person", "colorPerson", "head", "colorHead", "cap", "colorCap", "glasses" };

	// The wear shown by the SkaterEdit (its own dictionary, changed as parts are chosen).
	readonly Dictionary<string, int> shown;

	public Avater (Dictionary<string, int> shown) {
		this.shown = shown;
	}

	// True when a part seen on the face picture (person, head, cap, glasses and their colors)
	// differs from DB.Textures; read before ReserveTextures (a new face is then taken).
	public bool IsChangeFace () {
		foreach (string key in faceKeys) {
			int a, b;
			if (shown.TryGetValue (key, out a) != DB.instance.Textures.TryGetValue (key, out b) || a != b)
				return true;
		}
		return false;
	}

	// Writes the shown wear into DB.Textures and DB.StrWear (Connect.SaveEditSkater follows).
	public void ReserveTextures () {
		DB.instance.Textures = new Dictionary<string, int> (shown);
		var nums = new string[DB.WearKeys.Length];
		for (int i = 0; i < nums.Length; i++) {
			int n;
			shown.TryGetValue (DB.WearKeys [i], out n);
			nums [i] = n.ToString ();
		}
		DB.instance.StrWear = string.Join (",", nums);
	}
}
