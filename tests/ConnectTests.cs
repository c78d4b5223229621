using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Log in, saves, shared parks and visits against the server stand-in: one server, each user a
// data folder of its own, each start a new process (Host.Start).
public class ConnectTests : IDisposable {
	readonly GameServer server = GameServer.Start ();
	readonly string root = Path.Combine (Path.GetTempPath (), "connect-tests", Guid.NewGuid ().ToString ("N"));
	Host host;

	public void Dispose () {
		if (Host.Current != null) Host.Current.Stop ();
		server.Stop ();
		if (Directory.Exists (root)) Directory.Delete (root, true);
	}

	Host Start (string user, GameServer on = null) {
		host = Host.Start (Path.Combine (root, user), on ?? server);
		return host;
	}

	// The example's "player N": the same server, that player's own data folder.
	Host Player (int n) {
		host.Do ("player " + n);
		return host = Host.Current;
	}

	static UIController Ui { get { return UnityEngine.Object.FindObjectsOfType<UIController> () [0]; } }
	static string Tx (Component c, string field) { return Make.Get<Text> (c, field).text; }

	// Runs a request to its end: true when its success callback ran, false when the failure one did.
	static bool Call (Action<Action, Action> request) {
		int ok = 0, ng = 0;
		request (() => ok++, () => ng++);
		for (int i = 0; i < 5 && ok + ng == 0; i++) Engine.Step ();
		Assert.Equal (1, ok + ng);
		return ok == 1;
	}

	[Fact]
	public void FirstStartRegistersAndTheNextLogsTheSameUserIn () {
		Assert.Contains ("header: skater_", Start ("a").Do ("show"));
		string a = DB.instance.UserID;
		Assert.True (a.Length >= 10);
		Assert.Equal (100, DB.instance.CurrentSta);

		Start ("b");
		Assert.NotEqual ("", DB.instance.UserID);
		Assert.NotEqual (a, DB.instance.UserID);

		Start ("a");
		Assert.Equal (a, DB.instance.UserID);
		Assert.Empty (host.Faults);
	}

	[Fact]
	public void SavedValuesComeBackAtTheNextLogin () {
		Start ("a");
		host.Do ("click btnMenu");
		host.Do ("click btnEditSkater");
		host.Do ("click btnName");
		host.Do ("type inputName rider.1");
		// The values that the other saves send (every save sends them all).
		DB db = DB.instance;
		db.CurrentCoin = 123;
		db.CurrentEx = 45;
		db.CurrentChargedX = 6;
		db.CurrentFreeX = 7;
		db.StrWear = "1,2,1,1,2,0,0,2,2,1,0,0,4,0,0,0,1";
		db.dbTrick.Tricks [1] = -3;
		db.dbJib.UnlockJib (5);
		string unlock = db.dbJib.StrUnlock;
		db.CurrentRankHistory = new List<int> { 4, 1 };
		Assert.True (Call (db.connect.SaveBattleResult));

		Assert.Contains ("header: rider.1  X 13  COIN 123", Start ("a").Do ("show"));
		db = DB.instance;
		Assert.Equal (45, db.CurrentEx);
		Assert.Equal ("1,2,1,1,2,0,0,2,2,1,0,0,4,0,0,0,1", db.StrWear);
		Assert.Equal (-3, db.dbTrick.Tricks [1]);
		Assert.Equal (unlock, db.dbJib.StrUnlock);
		Assert.Equal (new List<int> { 4, 1 }, db.CurrentRankHistory);
		Assert.Empty (host.Faults);
	}

	// Also the menu's OTHER PARK (New and Pick lists, popup, there and back) and VISITOR jobs.
	[Fact]
	public void ReleasedParkIsListedVisitedAndTheOwnerSeesTheVisit () {
		Start ("owner");
		string owner = DB.instance.UserID, ownerPark = DB.instance.dbJib.JsonParkMy;
		int ex = DB.instance.CurrentEx;
		host.Do ("click btnMenu");
		host.Do ("click btnVisitor");
		Assert.Equal ("Let's release the park", Tx (Ui.uiVisitor, "txCloseA"));
		foreach (string c in new[] { "key Escape", "click btnEditPark", "click btnRelease", "click btnOk", "click btnCapture", "wait 2", "click btnOk", "click btnEnd" }) host.Do (c);
		Assert.False (DB.instance.IsParkClose ());

		Player (2);
		string visitor = DB.instance.UserID;
		DB.instance.StrWear = "1,2,1,1,2,0,0,2,2,1,0,0,4,0,0,0,1";
		DB.instance.connect.SaveEditSkater ();
		UnityEngine.Object.FindObjectsOfType<PictureController> () [0].TakeFace ();
		host.Do ("click btnMenu");
		host.Do ("click btnGoOther");
		Assert.Equal (owner, DB.instance.ListParkInfoNew.Single () [0]);
		// 48 slots, the one park received shown with its picture, the empty ones hidden
		Image thumb = UnityEngine.Object.FindObjectsOfType<Image> ().Single (i => i.name == "thmPark(Clone)");
		Assert.Equal (48, thumb.transform.parent.childCount);
		Assert.NotNull (thumb.sprite.texture);
		Assert.Contains ("skater_" + owner.Substring (0, 4), host.Do ("click thmPark(Clone)") + host.Do ("show"));
		Assert.True (Ui.uiPopGoPark.IsPop ());
		host.Do ("click btnTabPick");
		Assert.Contains (DB.instance.ListParkInfoPick, p => p [0] == owner);
		host.Do ("click btnGoPark");
		Assert.Equal (DB.GameMode.OTHERPARK, DB.instance.gameMode);
		Assert.Equal (1, DB.instance.ParkID);
		Assert.Equal (owner, DB.instance.CurrentParkOwnerName);
		Assert.False (Ui.IsMenu ());
		Assert.Equal (ownerPark, DB.instance.dbJib.GetJsonPark (1));
		// The EX the visitor earns there is shared (Skater calls this after SaveEx).
		DB.instance.connect.Visit (5);
		host.Do ("wait 1");
		foreach (string c in new[] { "click btnMenu", "click btnGoMy", "wait 1" }) host.Do (c);
		Assert.Equal (DB.GameMode.MYPARK, DB.instance.gameMode);
		Assert.Equal (0, DB.instance.ParkID);
		Assert.Empty (host.Faults);

		string shown = Player (1).Do ("click btnMenu") + host.Do ("show");
		Assert.Contains ("1 skater came to my park. / Got 6 EX.", shown);
		Assert.Equal (ex + 6, DB.instance.CurrentEx);
		shown = host.Do ("click btnVisitor") + host.Do ("show");
		Assert.Contains ("skater_" + visitor.Substring (0, 4), shown);
		Assert.False (Make.Get<GameObject> (Ui.uiVisitor, "goClose").activeInHierarchy);
		Assert.Equal ("1", Tx (Ui.uiVisitor, "txVisitorNum"));
		VisitorInfo v = DB.instance.Visitors.Single ();
		Assert.Equal (new object[] { visitor, 6, false }, new object[] { v.VisitorName, v.Ex, v.IsOpen });
		UIVisitorBar row = UnityEngine.Object.FindObjectsOfType<UIVisitorBar> ().Single ();
		Assert.Equal (v.VisitorDisplayName, Tx (row, "txName"));
		Image face = row.GetComponentsInChildren<Image> ().First (i => i.name == "imgFace");
		Assert.Equal (Screen.height / 2, face.sprite.texture.width);

		// Seen once: the next login brings no new visitors.
		Start ("owner");
		Assert.Equal (new[] { 0, 0, 1 }, new[] { DB.instance.VisitAddVisitor, DB.instance.VisitAddEx, DB.instance.CurrentVisitor });
		Assert.Empty (host.Faults);
	}

	[Fact]
	public void BattleParksAndBotsComeFromTheServer () {
		Start ("a");
		Connect connect = DB.instance.connect;
		for (int n = 1; n <= 8; n++) {
			Assert.True (Call ((ok, ng) => connect.GetParkJson ("pj_battle_" + n + ".json", ok, ng)));
			JibListForJson jl = JsonUtility.FromJson<JibListForJson> (DB.instance.dbJib.GetJsonPark (2));
			Assert.NotEmpty (jl.parkInfo);
			Assert.All (jl.parkInfo, z => Assert.True (z.a < 59 || z.a >= 500 && z.a <= 511));
		}
		Assert.True (Call (connect.GetBotPlayers));
		Assert.True (DB.instance.BotStock.Count >= 9);
		Assert.All (DB.instance.BotStock, b => Assert.Equal (17, b.StrWear.Split (',').Length));
		DB.instance.GapDeviceTime = 1e9;
		Assert.True (Call (connect.GetUtcTime));
		Assert.InRange (DB.instance.GapDeviceTime, -5000, 5000);
	}

	[Fact]
	public void FailedRequestsCallTheFailureCallback () {
		const string loginFailed = "dialog: Failed to data connection. Please wait for a while";
		// A server that is down: the login fails, and so does a request after a good login.
		GameServer down = GameServer.Start ();
		down.Stop ();
		Assert.Contains (loginFailed, Start ("a", down).StartOutput);
		Assert.Equal ("", DB.instance.UserID);

		Start ("b");
		server.Stop ();
		host.Do ("click btnMenu");
		Assert.Contains ("dialog: Failed to data connection.", host.Do ("click btnGoOther"));
		Assert.DoesNotContain (UnityEngine.Object.FindObjectsOfType<Image> (), i => i.name == "thmPark(Clone)");
		// A failed Pick list is asked for again at the next visit.
		foreach (string c in new[] { "click btnOk", "click btnTabPick", "click btnOk", "click btnTabNew" }) host.Do (c);
		Assert.Contains ("dialog: Failed to data connection.", host.Do ("click btnTabPick"));

		// An error status: a kept ID that the server does not know.
		GameServer other = GameServer.Start ();
		try {
			Assert.Contains (loginFailed, Start ("b", other).StartOutput);
			Assert.Equal ("", DB.instance.UserID);
		} finally {
			other.Stop ();
		}
	}
}
