using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wear editor screen: a root menu of parts, a thumbnail list per part, and a check button
/// for parts chosen but not paid yet. Its buttons are made here: "btnPart_" + part name (DB.WearKeys)
/// in the root menu, "btnThm_" + choice in the list, each choice with a child "selector" shown
/// on the current one.
/// </summary>
public class UIEditSkater : MonoBehaviour {

	// Pay button; shown while chosen parts are not paid (UIController then asks before leaving).
	public Button BtnCheck;

	[SerializeField] private UIController uiController;

	private GameObject goRoot;
	private GameObject goThm;
	private List<Button> thms = new List<Button>();
	// Part whose list is open.
	private string part;
	// Wear chosen (shown on the skater) and wear checked (paid).
	private Dictionary<string, int> chosen = new Dictionary<string, int>();
	private Dictionary<string, int> saved = new Dictionary<string, int>();

	// Choices of a part: 7 persons, 4 pants (SkaterEdit), 10 of every other part and color.
	private static int count(string key) {
		return key == "person" ? 7 : key == "pants" ? 4 : 10;
	}

	private void build() {
		goRoot = newUi("goRoot", transform);
		foreach (string key in DB.WearKeys) {
			string k = key;
			string label = k.StartsWith("color") ? "COLOR " + k.Substring(5).ToUpper() : k.ToUpper();
			newButton("btnPart_" + k, goRoot.transform, label).onClick.AddListener(() => openPart(k));
		}
		goThm = newUi("goThm", transform);
		for (int i = 0; i < 10; i++) {
			int n = i;
			Button b = newButton("btnThm_" + i, goThm.transform, i.ToString());
			newUi("selector", b.transform).AddComponent<Image>();
			b.onClick.AddListener(() => choose(n));
			thms.Add(b);
		}
		BtnCheck.onClick.AddListener(() => {
			saved = new Dictionary<string, int>(chosen);
			BtnCheck.gameObject.SetActive(false);
		});
		goRoot.SetActive(false);
		goThm.SetActive(false);
		BtnCheck.gameObject.SetActive(false);
	}

	private static GameObject newUi(string name, Transform parent) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go;
	}

	private static Button newButton(string name, Transform parent, string label) {
		GameObject go = newUi(name, parent);
		go.AddComponent<Image>();
		newUi("Text", go.transform).AddComponent<Text>().text = label;
		return go.AddComponent<Button>();
	}

	// Opens (true) or closes the root menu; closing shows the saved wear again if not paid.
	public void ShowRootMenu(bool isShow) {
		gameObject.SetActive(true);
		if (goRoot == null) build();
		if (isShow) {
			saved = new Dictionary<string, int>(DB.instance.Textures);
			SetAllSelector(DB.instance.Textures);
		} else if (BtnCheck.gameObject.activeSelf) {
			SetAllSelector(DB.instance.Textures);
			uiController.skater.skedi.SetAllTex(new Dictionary<string, int>(DB.instance.Textures));
		}
		BtnCheck.gameObject.SetActive(false);
		goRoot.SetActive(isShow);
		goThm.SetActive(false);
	}

	// The root menu is shown (false while a thumbnail list replaces it: UIController tests this first).
	public bool IsActive() {
		return goRoot != null && goRoot.activeInHierarchy;
	}

	// A part's thumbnail list is open.
	public bool IsThmActive() {
		return goThm != null && goThm.activeInHierarchy;
	}

	// From a thumbnail list back to the root menu.
	public void BackRoot() {
		goThm.SetActive(false);
		goRoot.SetActive(true);
	}

	private void openPart(string key) {
		part = key;
		goRoot.SetActive(false);
		goThm.SetActive(true);
		for (int i = 0; i < thms.Count; i++) {
			thms[i].gameObject.SetActive(i < count(key));
		}
		mark();
	}

	private void choose(int n) {
		chosen[part] = n;
		mark();
		uiController.skater.skedi.SetAllTex(new Dictionary<string, int>(chosen));
		bool same = true;
		foreach (KeyValuePair<string, int> p in chosen) {
			int v;
			same &= saved.TryGetValue(p.Key, out v) && v == p.Value;
		}
		BtnCheck.gameObject.SetActive(!same);
	}

	private void mark() {
		int v;
		if (part == null || !chosen.TryGetValue(part, out v)) v = -1;
		for (int i = 0; i < thms.Count; i++) {
			thms[i].transform.Find("selector").gameObject.SetActive(i == v);
		}
	}

	// Marks the chosen thumbnail of every part (DB.Textures form).
	public void SetAllSelector(Dictionary<string, int> textures) {
		chosen = new Dictionary<string, int>(textures);
		if (goRoot != null) mark();
	}
}
