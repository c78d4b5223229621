using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The park pieces and the park editor's scene objects, as blank placeholders: a piece is a box
/// with the children and tags the code looks up. SoloPark calls RegisterPieces, BuildEditor and
/// FillEditParkUI while it builds the scene.
/// </summary>
public static class ParkParts {
	// Texture ids of the editor's texture boards, one range a board: bank (also edge and ground)
	// 0..7, rail 8..11, container 12..15.
	const int numTexBank = 8, numTexRail = 4, numTexCtn = 4;

	/// <summary>
	/// Registers "Prefab/jib/NNN" for the pieces 0..59 and 500..511 (JibList.GetPrefab).
	/// </summary>
	public static void RegisterPieces() {
		for (int idp = 0; idp <= 59; idp++) register(idp);
		for (int idp = 500; idp <= 511; idp++) register(idp);
	}

	static bool isRail(int idp) { return (idp >= 20 && idp <= 29) || (idp >= 35 && idp <= 40); }

	static void register(int idp) {
		Engine.BeginPrefab();
		var go = new GameObject("jib" + idp.ToString("000"));
		go.tag = "Jib";
		Vector3 size = isRail(idp) ? new Vector3(1.2f, 0.6f, 4f) : (idp == 59 ? new Vector3(2f, 0.2f, 2f) : new Vector3(2f, 1f, 4f));
		box(go, size, new Vector3(0, size.y / 2, 0), false);
		string[] mats;
		if (idp >= 500) mats = new[] { "shell" };
		else if (idp >= 59) mats = new[] { "glow" };
		else if (idp >= 30 && idp <= 34) mats = new[] { "ctn_12" };
		else if (idp >= 20 && idp <= 24) mats = new[] { "bank_00", "rail_08" };
		else if (isRail(idp)) mats = new[] { "rail_08" };
		else if (idp >= 41) mats = new[] { "bank_00" };
		else mats = new[] { "bank_00", "edge_01" };
		renderer(go, mats);
		if (idp == 59) go.layer = LayerMask.NameToLayer("Glow");

		if (idp < 500) {
			// The point the next piece's origin snaps to: the far end of this one.
			child(go, "snap", new Vector3(0, 0, size.z)).AddComponent<Snap>();
		} else {
			// Compound pieces: the parts that are ridden and textured; the root's box only picks.
			for (int i = 0; i < 2; i++) {
				GameObject part = child(go, "00" + i + "_005", new Vector3(i * 2.5f - 1.25f, 0, 0));
				part.tag = "JibChild";
				box(part, new Vector3(2f, 1f, 4f), new Vector3(0, 0.5f, 0), false);
				renderer(part, new[] { "bank_00", "edge_01" });
			}
		}
		if (isRail(idp)) {
			// Grind colliders, as long as the rail (SkaterAI reads localScale.z), and a larger box
			// to tap the rail while designing.
			bool twin = idp <= 24;
			for (int i = 0; i < (twin ? 2 : 1); i++) {
				GameObject col = child(go, i == 0 ? "col" : "col (1)", new Vector3(twin ? i * 0.8f - 0.4f : 0, size.y, 0));
				col.tag = "GrindCollider";
				col.transform.localScale = new Vector3(0.1f, 0.1f, size.z);
				box(col, Vector3.one, Vector3.zero, false);
			}
			GameObject touch = child(go, "touchCol", new Vector3(0, size.y / 2, 0));
			touch.tag = "JibRail";
			box(touch, new Vector3(2f, 2f, size.z), Vector3.zero, false);
		}
		GameObject warp = idp == 59 ? child(go, "warp", new Vector3(0, 1, 0)) : null;
		if (warp != null) box(warp, new Vector3(2f, 2f, 2f), Vector3.zero, true);
		Engine.EndPrefab();
		Engine.RegisterPrefab("Prefab/jib/" + idp.ToString("000"), go);
		// Added after registering, so its link stays unset (null) as in a prefab file.
		if (warp != null) warp.AddComponent<WarpCol>();
	}

	static GameObject child(GameObject parent, string name, Vector3 localPos) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPos;
		return go;
	}

	static void box(GameObject go, Vector3 size, Vector3 center, bool trigger) {
		var col = go.AddComponent<BoxCollider>();
		col.size = size;
		col.center = center;
		col.isTrigger = trigger;
	}

	static void renderer(GameObject go, string[] names) {
		var mats = new Material[names.Length];
		for (int i = 0; i < names.Length; i++) mats[i] = new Material { name = names[i] };
		go.AddComponent<MeshRenderer>().sharedMaterials = mats;
	}

	/// <summary>
	/// Gives the scene's park editor (on its own object, at the origin, beside its JibList and
	/// ParkGenerator) the ground and back field, the move / turn / scale cursors with their handles
	/// and the guides a handle drag runs along. The cursors and guides start hidden.
	/// </summary>
	public static void BuildEditor(ParkEditor editor) {
		GameObject go = editor.gameObject;

		GameObject ground = child(go, "ground", Vector3.zero);
		ground.tag = "Ground";
		box(ground, new Vector3(1000f, 1f, 1000f), new Vector3(0, -0.5f, 0), false);
		// The scene's ground shows the first floor texture until a park sets its own.
		ground.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "ground", mainTexture = Resources.Load<Texture>("Texture/jib/floor_00") };
		child(go, "backfield", new Vector3(0, -0.01f, 0)).AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "backfield" };

		Make.Set(editor, "cursorMove", cursor(go, "cursorMove", "Move", "XYZ", null));
		Make.Set(editor, "cursorRot", cursor(go, "cursorRot", "Rot", "XYZ", editor));
		Make.Set(editor, "cursorRotHoriz", cursor(go, "cursorRotHoriz", "Rot", "X", editor));
		Make.Set(editor, "cursorScale", cursor(go, "cursorScale", "Scale", "XYZ", editor));
		Make.Set(editor, "cursorScaleAll", cursor(go, "cursorScaleAll", "Scale", "X", editor));

		GameObject cys = child(go, "cys", Vector3.zero);
		Make.Set(editor, "goCys", cys);
		foreach (string axis in new[] { "X", "Y", "Z" }) {
			for (int sign = 1; sign >= -1; sign -= 2) {
				Vector3 dir = axis == "X" ? Vector3.right : (axis == "Y" ? Vector3.up : Vector3.forward);
				GameObject cy = child(cys, "cy" + axis + (sign > 0 ? "inc" : "dec"), Vector3.zero);
				cy.tag = "CursorCys";
				box(cy, Vector3.one * 0.2f + dir * 199.8f, dir * (sign * 100f), false);
				cy.SetActive(false);
				Make.Set(editor, "goCy" + axis + (sign > 0 ? "inc" : "dec"), cy);
			}
		}

		GameObject line = child(go, "warpLine", Vector3.zero);
		Make.Set(editor, "warpLine", line.AddComponent<LineRenderer>());
		line.SetActive(false);
	}

	// A cursor with a handle collider per axis ("col" + kind + axis) and, for turning and
	// scaling, the text that shows the angle or scale.
	static GameObject cursor(GameObject parent, string name, string kind, string axes, ParkEditor editor) {
		GameObject cur = child(parent, name, Vector3.zero);
		cur.SetActive(false);
		foreach (char a in axes) {
			Vector3 dir = a == 'X' ? Vector3.right : (a == 'Y' ? Vector3.up : Vector3.forward);
			GameObject h = child(cur, "col" + kind + a, dir * 2f);
			h.tag = "Cursor";
			box(h, Vector3.one * 0.8f + dir * 1.2f, Vector3.zero, false);
		}
		if (editor != null) {
			string tx = name == "cursorRot" ? "txAngle" : name == "cursorRotHoriz" ? "txAngleHoriz" : name == "cursorScale" ? "txScale" : "txScaleAll";
			GameObject t = child(cur, tx, Vector3.up * 3f);
			Make.Set(editor, tx, t.AddComponent<TextMesh>());
			t.SetActive(false);
		}
		return cur;
	}

	/// <summary>
	/// Gives the park editor's UI its piece thumbnails (on AddBoard, one a slot as UIEditPark.Init
	/// numbers them; the sprite name "thmNNN" carries the piece id), the texture tabs (on
	/// TextureBoard, "tabTex0".."tabTex4") and the texture buttons (on the bank, rail and container
	/// boards, "tex00".."tex15"). The boards are the scene's.
	/// </summary>
	public static void FillEditParkUI(UIEditPark ui) {
		Transform addBoard = Make.Get<GameObject>(ui, "AddBoard").transform;
		var thms = new Button[60];
		for (int i = 0; i < thms.Length; i++) {
			int idp = (i >= 45 && i <= 55) ? 500 + i - 45 : (i == 58 ? 511 : i);
			thms[i] = Make.Button(addBoard, "thm" + idp.ToString("000"));
			thms[i].GetComponent<Image>().sprite = new Sprite { name = thms[i].name };
			UIParkJibAddThm thm = thms[i].gameObject.AddComponent<UIParkJibAddThm>();
			Make.Slot(thm, Make.Slot(thm, thms[i].transform, "goCoin").transform, "txCoinNum");
		}
		Make.Set(ui, "btnsThmObject", thms);

		var tabs = new Button[5];
		var imgs = new Image[5];
		for (int i = 0; i < tabs.Length; i++) {
			tabs[i] = Make.Button(Make.Get<GameObject>(ui, "TextureBoard").transform, "tabTex" + i);
			imgs[i] = tabs[i].GetComponent<Image>();
		}
		Make.Set(ui, "btnsTabTex", tabs);
		Make.Set(ui, "imgsTabTex", imgs);
		var texs = new Button[numTexBank + numTexRail + numTexCtn];
		for (int i = 0; i < texs.Length; i++) {
			string board = i < numTexBank ? "texBankBoard" : (i < numTexBank + numTexRail ? "texRailBoard" : "texCtnBoard");
			texs[i] = Make.Button(Make.Get<GameObject>(ui, board).transform, "tex" + i.ToString("00"));
		}
		Make.Set(ui, "btnsThmTex", texs);
	}
}
