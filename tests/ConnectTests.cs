using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Connect against the server stand-in: one server, each user a data folder of its own.
public class ConnectTests : IDisposable {
	readonly GameServer server = GameServer.Start ();
	readonly string root = Path.Combine (Path.GetTempPath (), "connect-" + Guid.NewGuid ().ToString ("N"));
	Connect connect;

	public void Dispose () {
		server.Stop ();
		if (Directory.Exists (root)) Directory.Delete (root, true);
	}

	// One start of the game as user `user`: a fresh engine and DB, the Connector, AutoLogin.
	// Returns true when ActionSuccessLogin ran, false when ActionFailedLogin did.
	bool Start (string user, string url = null) {
		Engine.Reset ();
		Engine.DataPath = Path.Combine (root, user);
		typeof (DB).GetFields (BindingFlags.NonPublic | BindingFlags.Static).First (f => f.FieldType == typeof (DB)).SetValue (null, null);
		GameObject go = new GameObject ("Connector");
		connect = go.AddComponent<Connect> ();
		go.AddComponent<PictureController> ();
		connect.ServerUrl = url ?? server.Url;
		DB.instance.connect = connect;
		return Call ((ok, ng) => {
			connect.ActionSuccessLogin = ok;
			connect.ActionFailedLogin = ng;
			connect.StartCoroutine (connect.AutoLogin ());
		});
	}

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
		Assert.True (Start ("a"));
		string a = DB.instance.UserID;
		Assert.True (a.Length >= 10);
		Assert.Equal (100, DB.instance.CurrentSta);
		Assert.False (string.IsNullOrEmpty (DB.instance.UserDisplayName));

		Assert.True (Start ("b"));
		Assert.NotEqual (a, DB.instance.UserID);

		Assert.True (Start ("a"));
		Assert.Equal (a, DB.instance.UserID);
	}

	[Fact]
	public void SavedValuesComeBackAtTheNextLogin () {
		Assert.True (Start ("a"));
		DB db = DB.instance;
		db.UserDisplayName = "rider.1";
		db.CurrentCoin = 123;
		db.CurrentEx = 45;
		db.CurrentChargedX = 6;
		db.CurrentFreeX = 7;
		db.StrWear = "1,2,1,1,2,0,0,2,2,1,0,0,4,0,0,0,1";
		db.dbTrick.Tricks [1] = -3;
		db.CurrentRankHistory = new List<int> { 4, 1 };
		Assert.True (Call (connect.SaveBattleResult));

		Assert.True (Start ("a"));
		db = DB.instance;
		Assert.Equal ("rider.1", db.UserDisplayName);
		Assert.Equal (new[] { 123, 45, 6, 7 }, new[] { db.CurrentCoin, db.CurrentEx, db.CurrentChargedX, db.CurrentFreeX });
		Assert.Equal ("1,2,1,1,2,0,0,2,2,1,0,0,4,0,0,0,1", db.StrWear);
		Assert.Equal (-3, db.dbTrick.Tricks [1]);
		Assert.Equal (new List<int> { 4, 1 }, db.CurrentRankHistory);
		Assert.Equal (1, db.GetLastRank ());
	}

	[Fact]
	public void ReleasedParkIsListedVisitedAndTheOwnerSeesTheVisit () {
		const string park = "{\"idmg\":2,\"parkInfo\":[{\"a\":3,\"b\":0,\"c\":\"1,0,2\",\"d\":\"0,90,0\",\"e\":\"1,1,1\",\"f\":-1,\"g\":-1,\"h\":-1,\"i\":-1}]}";
		Assert.True (Start ("owner"));
		string owner = DB.instance.UserID;
		int ex = DB.instance.CurrentEx;
		DB.instance.dbJib.JsonParkMy = park;
		Assert.True (Call (connect.SaveParkJson));
		connect.GetComponent<PictureController> ().TakePark ();
		Engine.Step ();
		Engine.Step ();

		Assert.True (Start ("visitor"));
		string visitor = DB.instance.UserID;
		connect.GetComponent<PictureController> ().TakeFace ();
		Engine.Step ();
		List<Image> thumbs = Enumerable.Range (0, 48).Select (i => new GameObject ("thm").AddComponent<Image> ()).ToList ();
		Assert.True (Call ((ok, ng) => connect.GetOtherUsers (true, thumbs, ok, ng)));
		Assert.Single (DB.instance.ListParkInfoNew);
		Assert.Equal (owner, DB.instance.ListParkInfoNew [0] [0]);
		Engine.Step ();
		Assert.NotNull (thumbs [0].sprite);
		Assert.Null (thumbs [1].sprite);

		Assert.True (Call ((ok, ng) => connect.GetParkJson ("pj_" + owner + ".json", ok, ng)));
		Assert.Equal (park, DB.instance.dbJib.GetJsonPark (1));
		DB.instance.CurrentParkOwnerName = owner;
		connect.ClearVisitCache ();
		connect.Visit (1);
		connect.Visit (5);
		Engine.Step ();

		Assert.True (Start ("owner"));
		DB db = DB.instance;
		Assert.Equal (new[] { 1, 6, 1, ex + 6 }, new[] { db.VisitAddVisitor, db.VisitAddEx, db.CurrentVisitor, db.CurrentEx });
		Assert.Equal (visitor, db.Visitors.Single ().VisitorName);
		Assert.Equal (6, db.Visitors [0].Ex);
		Assert.False (db.Visitors [0].IsOpen);
		Image face = new GameObject ("face").AddComponent<Image> ();
		connect.GetFaceImage (face, visitor);
		Engine.Step ();
		Assert.Equal (Screen.height / 2, face.sprite.texture.width);

		// Seen once: the login after that has no new visitors.
		Assert.True (Start ("owner"));
		Assert.Equal (new[] { 0, 0, 1 }, new[] { DB.instance.VisitAddVisitor, DB.instance.VisitAddEx, DB.instance.CurrentVisitor });
	}

	[Fact]
	public void BattleParksAndBotsComeFromTheServer () {
		Assert.True (Start ("a"));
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
		// An unknown user answers an error status.
		Directory.CreateDirectory (Path.Combine (root, "a"));
		Engine.DataPath = Path.Combine (root, "a");
		ZDatabase.Set ("UserID", "nosuchuser0");
		Assert.False (Start ("a"));
		Assert.Equal ("", DB.instance.UserID);
		Assert.False (Call ((ok, ng) => connect.GetParkJson ("pj_nosuchuser0.json", ok, ng)));

		// A server that is down.
		string url = server.Url;
		server.Stop ();
		Assert.False (Start ("b", url));
		Assert.False (Call (connect.SaveChangeParam));
		Assert.False (Call (connect.GetUtcTime));
	}
}
