/*
 * Tests the park editor by sending the host text commands: clicks on named buttons, key presses,
 * waits, and presses, moves and releases at screen points. The screen points come from projecting
 * world positions through the main camera. Most tests call Design, which reuses the current host
 * or starts a default one and opens the editor. The tests that check saving use StartKept and then
 * Restart, so the second start reads the first start's data folder on the same server. Park
 * flattens the placed pieces into a sorted string, so two starts can be compared as text, and
 * Dispose stops the last host and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 6: the park editor, as a user works it through the example's host (taps and drags on the
// screen at the points where the camera shows the pieces and handles).
public class ParkTests : IDisposable {
	/// <summary>
	/// Set by Design, StartKept or Restart. Restart overwrites it, so Dispose stops only the latest
	/// host.
	/// </summary>
	Host host;
	/// <summary>
	/// Stays null unless StartKept ran, so Dispose deletes only folders this class created.
	/// </summary>
	string dir;

	// The last start stops the server that the first made (Restart takes it over).
	public void Dispose() {
		if (host != null) host.Stop();
		if (dir != null) Directory.Delete(dir, true);
	}

	// A start whose files stay for the next start (Restart) on the same server.
	void StartKept() {
		// The "N" format gives 32 hex digits with no dashes, so each test gets its own folder
		// under park-tests.
		dir = Path.Combine(Path.GetTempPath(), "park-tests", Guid.NewGuid().ToString("N"));
		host = Host.Start(dir);
	}
	/// <summary>
	/// Passes the old host's Server so the new start keeps the same server and reads the files the
	/// previous start wrote.
	/// </summary>
	void Restart() { host = Host.Start(dir, host.Server); }

	/// <summary>
	/// Takes the first ParkEditor in the scene and throws if there is none.
	/// </summary>
	ParkEditor Editor { get { return UnityEngine.Object.FindObjectsOfType<ParkEditor>()[0]; } }
	Transform Piece(string name) { return Editor.transform.Find(name); }
	/// <summary>
	/// Reads the count from jibList rather than from the scene, so a removed piece that is only
	/// deactivated drops out of it.
	/// </summary>
	int Count { get { return Editor.jibList.GetJibsCount(); } }
	static string Mat(Transform t, int i) { return t.GetComponent<Renderer>().sharedMaterials[i].name; }

	void Design() {
		// Keeps a host already made by StartKept; otherwise starts a default one.
		host = host ?? Host.Start();
		host.Do("click btnMenu");
		host.Do("click btnEditPark");
	}

	string Add(int idp) {
		// Joins the replies of all four commands so the caller can search any of them, as the
		// second Add(500) does. The id is padded to three digits: 30 gives "thm030".
		return host.Do("click btnAdd") + host.Do("click thm" + idp.ToString("000")) + host.Do("click btnAddPopYes") + host.Do("wait 1");
	}

	static string At(Vector3 w) {
		Vector3 s = Camera.main.WorldToScreenPoint(w);
		// Invariant culture keeps '.' as the decimal mark whatever the machine's locale, e.g.
		// "412.5 300".
		return s.x.ToString(CultureInfo.InvariantCulture) + " " + s.y.ToString(CultureInfo.InvariantCulture);
	}
	/// <summary>
	/// Presses and releases at one point with no move between them.
	/// </summary>
	void Tap(Vector3 w) { host.Do("down " + At(w)); host.Do("up"); }
	/// <summary>
	/// Taps a fixed ground point. The tests use it after a drag and before saving or undoing.
	/// </summary>
	void TapGround() { Tap(new Vector3(20, 0, -20)); }

	// Presses the selected piece's handle (path below the editor) and drags it d world units along
	// dir beyond the dead zone, on the guide laid at the press point.
	void DragHandle(string handle, Vector3 dir, float d) {
		host.Do("down " + At(Editor.transform.Find(handle).position));
		Transform guide = Editor.transform.Find("cys");
		// Moves in five equal steps from the guide. With d = 6 and a guide scale of 1, the total
		// is 6 + 3.2 = 9.2, so the steps are at 1.84, 3.68, 5.52, 7.36 and 9.2.
		for (int i = 1; i <= 5; i++) host.Do("move " + At(guide.position + dir * ((d + 3.2f * guide.localScale.x) * i / 5f)));
		host.Do("up");
	}

	// The placed pieces: name, pose, materials; the ground texture.
	string Park() {
		var l = new List<string>();
		foreach (Transform t in Editor.transform) {
			// Skips untagged children, such as handles and ground, and inactive pieces, such as
			// removed or undone ones.
			if (t.tag != "Jib" || !t.gameObject.activeSelf) continue;
			// Material ids are joined with "/", e.g. "0/5/-1/-1".
			l.Add(t.name + t.position + t.eulerAngles + t.localScale + string.Join("/", Editor.jibList.GetMatIdsByTra(t)));
		}
		// Sorting makes the result independent of child order, so two starts produce equal
		// strings.
		l.Sort();
		return string.Join(" ", l) + " " + Editor.transform.Find("ground").GetComponent<Renderer>().sharedMaterial.mainTexture.name;
	}

	[Fact]
	public void FirstStartSavesAGeneratedParkAndTheNextStartLoadsIt() {
		StartKept();
		string path = DB.instance.GetParkJsonPath();
		Assert.True(File.Exists(path));
		Assert.True(Count >= 3, Park());
		string park = Park();
		Restart();
		Assert.Equal(park, Park());
		// The text held in memory must match the file on disk.
		Assert.Equal(File.ReadAllText(path), DB.instance.dbJib.JsonParkMy);
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void EditParkOpensTheDesignCameraAndAddPlacesAPieceFreeFromStockThenForCoinsOrRefuses() {
		Design();
		Assert.Equal(CameraController.ModeCamera.DESIGN, UnityEngine.Object.FindObjectsOfType<CameraController>()[0].mode);
		Assert.True(Editor.OnDesign);
		JibStockInfo s = DB.instance.dbJib.GetStockInfo(30);
		int n = Count, coins = DB.instance.CurrentCoin;
		Add(30);
		Assert.Equal(n + 1, Count);
		// Substring(4) drops the first four characters of a name like "002_005", leaving the id
		// part; id 30 gives "030".
		Assert.Equal("030", Editor.SelectTransform.name.Substring(4));
		// The first add draws on stock, so Remain reaches 0 and no coins are spent.
		Assert.Equal(0, s.Remain);
		Assert.Equal(coins, DB.instance.CurrentCoin);
		Add(30);
		Assert.Equal(n + 2, Count);
		// The second add has no stock left and costs one Cost.
		Assert.Equal(coins - s.Cost, DB.instance.CurrentCoin);
		Assert.Equal(2, s.Stock);
		Add(500);
		Assert.Equal(n + 3, Count);
		Assert.True(DB.instance.dbJib.GetStockInfo(500).Cost > DB.instance.CurrentCoin);
		Assert.Contains("COIN are not enough", Add(500));
		Assert.Equal(n + 3, Count);
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void ATapSelectsAPieceAndItsHandlesMoveTurnAndScaleIt() {
		Design();
		Transform box = Piece("002_005");
		Tap(box.position + Vector3.up);
		Assert.Same(box, Editor.SelectTransform);
		Vector3 p = box.position;
		DragHandle("cursorMove/colMoveX", Vector3.right, 6);
		// The 5 to 7 range allows for imprecision in a 6-unit drag.
		Assert.InRange(box.position.x - p.x, 5f, 7f);
		Assert.Equal(p.z, box.position.z, 3);
		host.Do("click btnRot");
		DragHandle("cursorRot/colRotX", box.right, 6);
		// A 6-unit drag on the rotate handle is expected to turn the piece by about 30 degrees.
		Assert.InRange(box.eulerAngles.y, 25f, 35f);
		host.Do("click btnScale");
		DragHandle("cursorScale/colScaleX", box.right, 7);
		// A 7-unit drag is expected to scale x to about 2 while y stays at 1.
		Assert.InRange(box.localScale.x, 1.85f, 2.15f);
		Assert.Equal(1f, box.localScale.y, 3);
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void CopyPlacesAnotherBesideAndRemoveGivesTheStockBack() {
		Design();
		Add(30);
		Transform added = Editor.SelectTransform;
		int n = Count;
		host.Do("click btnRemove");
		Assert.False(added.gameObject.activeSelf);
		Assert.Equal(n - 1, Count);
		// Removing the piece that used the stock sets Remain back to 1.
		Assert.Equal(1, DB.instance.dbJib.GetStockInfo(30).Remain);
		Transform box = Piece("002_005");
		Tap(box.position + Vector3.up);
		host.Do("click btnCopy");
		Assert.Equal(n, Count);
		Transform copy = Editor.SelectTransform;
		Assert.NotSame(box, copy);
		Assert.Equal("005", copy.name.Substring(4));
		// The copy is offset by exactly (1, 0, 1) from the original.
		Assert.Equal(box.position + new Vector3(1, 0, 1), copy.position);
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void TexturesChangeForEveryPieceOrForTheSelectedOne() {
		Design();
		Transform bank = Piece("000_000"), rail = Piece("003_025"), rails = Piece("004_020");
		host.Do("click btnTexAll");
		host.Do("click tex04");
		host.Do("click btnTexAll");
		// The tex04 click between the two btnTexAll clicks sets slot 0 of the bank and of the
		// rails, while the rail keeps rail_08.
		Assert.Equal("tex_04", Mat(bank, 0));
		Assert.Equal("tex_04", Mat(rails, 0));
		Assert.Equal("rail_08", Mat(rail, 0));
		Tap(rail.position + Vector3.up * 0.6f);
		host.Do("click btnTexEach");
		host.Do("click tabTex3");
		host.Do("click tex09");
		Assert.Equal("tex_09", Mat(rail, 0));
		// The rails' slot 1 is unchanged, so the per-piece change reached only the tapped rail.
		Assert.Equal("rail_08", Mat(rails, 1));
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void SnapDropsADraggedPieceOnTheSnapPointOfAnother() {
		Design();
		Transform box = Piece("002_005");
		Vector3 snap = Piece("000_000").Find("snap").position;
		Tap(box.position + Vector3.up);
		Assert.Contains("ON", host.Do("click btnSnap") + host.Do("show"));
		// The drag stops 0.6 short of the snap point, so the snap has to cover the rest. With the
		// box at x = 5 and the snap at x = 0, the drag is 4.4 units leftward.
		DragHandle("cursorMove/colMoveX", -Vector3.right, box.position.x - snap.x - 0.6f);
		Assert.Equal(snap, box.position);
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void SaveRewritesTheParkFile() {
		Design();
		string path = DB.instance.GetParkJsonPath(), before = File.ReadAllText(path);
		Transform box = Piece("002_005");
		Tap(box.position + Vector3.up);
		DragHandle("cursorMove/colMoveX", Vector3.right, 6);
		TapGround();
		Assert.Contains("has been saved", host.Do("click btnReserve"));
		string after = File.ReadAllText(path);
		Assert.NotEqual(before, after);
		Assert.Equal(after, DB.instance.dbJib.JsonParkMy);
		// The entry whose a is 5 matches piece "002_005", and its c field holds the position as
		// text.
		JJ saved = JsonUtility.FromJson<JibListForJson>(after).parkInfo.Find(z => z.a == 5);
		Assert.Equal(box.position, Editor.jibList.strToVec(saved.c));
		Assert.Empty(host.Faults);
	}

	[Fact]
	public async Task ReleaseUploadsTheParkAndItsThumbnailAndOnlyOnceAnHour() {
		Design();
		Assert.Contains("take capture for a thumbnail", host.Do("click btnRelease"));
		host.Do("click btnOk");
		// The 2-second wait gives the upload time to finish before the reply is checked.
		Assert.Contains("Park was released.", host.Do("click btnCapture") + host.Do("wait 2"));
		var http = new HttpClient();
		Func<string, string, Task<HttpResponseMessage>> post = (req, form) =>
			http.PostAsync(host.ServerUrl + req, new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"));
		string id = DB.instance.UserID;
		// Posting file=pj_<id>.json returns the park text the server stored.
		Assert.Equal(DB.instance.dbJib.JsonParkMy, await (await post("park", "file=pj_" + id + ".json")).Content.ReadAsStringAsync());
		Assert.True((await post("image", "kind=park&user=" + id)).IsSuccessStatusCode);
		host.Do("click btnOk");
		// A second release in the same hour is refused.
		Assert.Contains("once per hour", host.Do("click btnRelease"));
		Assert.Empty(host.Faults);
	}

	// Undo of an added piece parks it (y = -100) and gives its stock back, redo takes both again; a
	// handle touched without a drag records no step; a new change drops the steps undone; undo and
	// redo of a move.
	[Fact]
	public void UndoAndRedoOfAnAddAndOfAMoveAndANewChangeDropsTheRedo() {
		Design();
		// with nothing to undo, the back key leaves the editor
		host.Do("key Escape");
		Assert.False(Editor.OnDesign);
		host.Do("click btnEditPark");
		Add(30);
		Transform added = Editor.SelectTransform;
		JibStockInfo s = DB.instance.dbJib.GetStockInfo(30);
		host.Do("click btnUndo");
		Assert.False(added.gameObject.activeSelf);
		// Undo moves the piece to y = -100.
		Assert.Equal(-100f, added.position.y);
		Assert.Equal(1, s.Remain);
		// the thumbnail shows its stock again, its price hidden
		UIParkJibAddThm thm = Make.Get<Button[]>(UnityEngine.Object.FindObjectsOfType<UIEditPark>()[0], "btnsThmObject")[30].GetComponent<UIParkJibAddThm>();
		host.Do("click btnAdd");
		// Uses the thumbnail found before the board was opened.
		Assert.True(Make.Get<Text>(thm, "txHaveNum").gameObject.activeInHierarchy);
		Assert.False(Make.Get<Text>(thm, "txCoinNum").gameObject.activeInHierarchy);
		host.Do("click btnAdd");
		host.Do("click btnRedo");
		Assert.True(added.gameObject.activeSelf);
		Assert.Equal(0, s.Remain);
		// with the add board open, the back key closes it and undoes nothing
		host.Do("click btnAdd");
		host.Do("key Escape");
		Assert.False(thm.gameObject.activeInHierarchy);
		Assert.True(added.gameObject.activeSelf);
		// This undo removes the add again, so the later redo checks involve only the move.
		host.Do("click btnUndo");
		Transform box = Piece("002_005");
		Vector3 p = box.position;
		Tap(box.position + Vector3.up);
		// Tapping a handle without dragging records no step, so the undone add can still be
		// redone.
		Tap(Editor.transform.Find("cursorMove/colMoveX").position);
		Assert.True(Editor.jibList.IsRedo());
		DragHandle("cursorMove/colMoveX", Vector3.right, 6);
		// A real drag records a step, which drops the undone add, so only one action remains.
		Assert.False(Editor.jibList.IsRedo());
		Assert.Equal(1, Editor.jibList.GetActionCount());
		Vector3 moved = box.position;
		TapGround();
		host.Do("click btnUndo");
		Assert.Equal(p, box.position);
		host.Do("click btnRedo");
		Assert.Equal(moved, box.position);
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void AStartDropsPiecesBeyondTheStockAndRewritesTheFile() {
		StartKept();
		Editor.AppearJib(31);
		// Placing piece 31 twice exceeds its stock. After the restart, both the scene and the file
		// hold only one.
		Editor.AppearJib(31);
		Editor.ReservePark();
		Restart();
		Assert.Single(Array.FindAll(GameObject.FindGameObjectsWithTag("Jib"), g => g.name.EndsWith("_031")));
		Assert.Single(JsonUtility.FromJson<JibListForJson>(File.ReadAllText(DB.instance.GetParkJsonPath())).parkInfo.FindAll(z => z.a == 31));
	}

	[Fact]
	public void TheFileKeepsPosesMaterialsGroundAndWarpPairs() {
		StartKept();
		Editor.AppearJib(59);
		Transform warp = Editor.SelectTransform, twin = warp.GetComponentInChildren<WarpCol>().ToWarp;
		warp.position = new Vector3(20, 0, 20);
		twin.position = new Vector3(-20, 0, -20);
		Transform rail = Piece("003_025");
		rail.eulerAngles = new Vector3(10, 45, 0);
		rail.localScale = new Vector3(1, 2, 3.5f);
		Editor.SelectTransform = null;
		// With nothing selected, these calls change slot textures and the ground. The park string
		// then contains "0/5/-1/-1" and ends with "floor_06".
		Editor.ToChangeTex(2, 5);
		Editor.ToChangeTex(0, 6);
		Editor.ReservePark();
		string park = Park();
		Restart();
		Assert.Equal(park, Park());
		Assert.Contains("0/5/-1/-1", park);
		Assert.EndsWith("floor_06", park);
		// After loading, each warp piece still points to its twin.
		Assert.Same(Piece(twin.name), Piece(warp.name).GetComponentInChildren<WarpCol>().ToWarp);
		Assert.Empty(host.Faults);
	}
}
