using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Talks to the game's server (on the scene object "Connector"). Every call with two callbacks
/// calls exactly one of them when the request ends (onSuccess on a good answer, onFailed on any
/// error); either may be null.
/// Requests are POSTs of form fields to ServerUrl + a request name; answers are JSON (JsonUtility)
/// or, for park files and pictures, the file itself.
/// </summary>
public class Connect : MonoBehaviour {

	// Base address of the server, e.g. "http://127.0.0.1:5000/"; the scene sets it.
	public string ServerUrl = "";

	// Called when AutoLogin has logged in and loaded the user's values into DB.
	public Action ActionSuccessLogin;
	// Called when AutoLogin fails (ProgressManager then tells the user to restart).
	public Action ActionFailedLogin;

	// ZDatabase key of the login ID.
	const string KeyUserID = "UserID";
	// Key of the current visit record (one per stay in another's park); null: the next Visit makes one.
	string visitKey;

	// The user's values as the server keeps them.
	[Serializable]
	class UserParams {
		public string UserID;
		public string UserDisplayName;
		public int CurrentCoin;
		public int CurrentEx;
		public int CurrentChargedX;
		public int CurrentFreeX;
		public int CurrentSta;
		public string StrWear;
		// The air tricks that are on (others' bots ride them), DBTrick.GetTrickQueueByStr form.
		public string StrTrick;
		// DBTrick.StrTricks.
		public string Tricks;
		public string StrUnlock;
		// DB.CurrentRankHistory, comma separated.
		public string RankHistory;
	}

	[Serializable]
	class VisitData {
		public string UserID;
		public string UserDisplayName;
		public string StrWear;
		public string StrTrick;
		public int Ex;
		public string Time;
		public bool IsOpen;
	}

	// Answer of register and login.
	[Serializable]
	class LoginData {
		public UserParams user;
		// Every visit to the user's park, newest first.
		public List<VisitData> visits;
		public int visitorCount;
		// Visitors and their EX since the last login (the EX is already in user.CurrentEx).
		public int newVisitors;
		public int newEx;
		// Server time, ms since 1970-01-01 UTC.
		public double time;
	}

	[Serializable]
	class ParkList {
		public List<UserParams> parks;
	}

	[Serializable]
	class BotList {
		public List<BotInfo> bots;
	}

	[Serializable]
	class TimeData {
		public double time;
	}

	// Coroutine started by ProgressManager while DB.UserID is empty: logs in with the ID kept in
	// ZDatabase, or registers a new user and keeps its ID; loads the user's values into DB (UserID,
	// names, coins, EX, X, stamina (first start only), wear, tricks, unlocked pieces, rank history,
	// visitors, time gap); then ActionSuccessLogin or ActionFailedLogin.
	public IEnumerator AutoLogin () {
		string id = ZDatabase.Get (KeyUserID);
		bool isNew = string.IsNullOrEmpty (id);
		WWWForm form = new WWWForm ();
		if (isNew) {
			// A new user starts with the local defaults (wear, tricks, pieces); the server gives
			// the ID, the name and the starting coins and stamina.
			form.AddField ("user", JsonUtility.ToJson (getParams ()));
		} else {
			form.AddField ("id", id);
		}
		yield return send (isNew ? "register" : "login", form, (DownloadHandler dh) => {
			LoginData data = JsonUtility.FromJson<LoginData> (dh.text);
			if (isNew) {
				ZDatabase.Set (KeyUserID, data.user.UserID);
			}
			setLogin (data, isNew);
		}, ActionSuccessLogin, ActionFailedLogin);
	}

	// Saves the user's parameters (coins, EX, X, stamina, name, unlocked pieces, trick states).
	public void SaveChangeParam (Action onSuccess, Action onFailed) {
		post ("save", userForm (), onSuccess, onFailed);
	}

	// Saves CurrentEx (Skater, after DB.AddEx).
	public void SaveEx (Action onSuccess, Action onFailed) {
		post ("save", userForm (), onSuccess, onFailed);
	}

	// Saves the X counts (UIDialog, after a purchase was paid).
	public void SaveX (Action onSuccess, Action onFailed) {
		post ("save", userForm (), onSuccess, onFailed);
	}

	// Logs a purchase of num X: receipt null before buying (success lets UIDialog start the store
	// purchase), then once more with the store's receipt and no callbacks.
	public void SaveIap (int num, string receipt, Action onSuccess, Action onFailed) {
		WWWForm form = idForm ();
		form.AddField ("num", num);
		form.AddField ("receipt", receipt ?? "");
		post ("iap", form, onSuccess, onFailed);
	}

	// Saves DB.StrWear (UIController after the wear editor closes). No answer is awaited.
	public void SaveEditSkater () {
		post ("save", userForm (), null, null);
	}

	// Saves the battle result: DB.CurrentRankHistory, CurrentEx and stamina.
	public void SaveBattleResult (Action onSuccess, Action onFailed) {
		post ("save", userForm (), onSuccess, onFailed);
	}

	// Sends an error report text (ProgressManager's log callback, first error only). Fire and forget.
	public void ErrorReport (string str) {
		WWWForm form = idForm ();
		form.AddField ("text", str);
		post ("error", form, null, null);
	}

	// Fetches the server time and sets DB.GapDeviceTime (server - device, ms).
	public void GetUtcTime (Action onSuccess, Action onFailed) {
		StartCoroutine (send ("time", new WWWForm (), (DownloadHandler dh) => {
			setTime (JsonUtility.FromJson<TimeData> (dh.text).time);
		}, onSuccess, onFailed));
	}

	// Fetches the bot players into DB.BotStock (before a battle room is made).
	public void GetBotPlayers (Action onSuccess, Action onFailed) {
		StartCoroutine (send ("bots", new WWWForm (), (DownloadHandler dh) => {
			DB.instance.BotStock = JsonUtility.FromJson<BotList> (dh.text).bots;
		}, onSuccess, onFailed));
	}

	// Downloads a park file and hands it to DB.dbJib.SetJsonPark: "pj_battle_N.json" (N 1..8) as
	// park 2, "pj_USERNAME.json" as park 1.
	public void GetParkJson (string fileName, Action onSuccess, Action onFailed) {
		WWWForm form = new WWWForm ();
		form.AddField ("file", fileName);
		StartCoroutine (send ("park", form, (DownloadHandler dh) => {
			DB.instance.dbJib.SetJsonPark (fileName.StartsWith ("pj_battle_") ? 2 : 1, dh.text);
		}, onSuccess, onFailed));
	}

	// Uploads DB.dbJib.JsonParkMy as "pj_" + UserID + ".json" and marks the park released (open).
	public void SaveParkJson (Action onSuccess, Action onFailed) {
		WWWForm form = idForm ();
		form.AddField ("json", DB.instance.dbJib.JsonParkMy);
		post ("release", form, onSuccess, onFailed);
	}

	// Fills DB.ListParkInfoNew (isNew: the newest released parks, 48) or DB.ListParkInfoPick (the
	// most visited, 24) and loads each park's thumbnail into images[i].sprite as it arrives; images
	// has one per slot. Only the slots of the parks received stay shown: a click on one reads its
	// entry of the list (UIOtherPark.MakeList), so a failed or short answer hides the rest.
	public void GetOtherUsers (bool isNew, List<Image> images, Action onSuccess, Action onFailed) {
		WWWForm form = new WWWForm ();
		form.AddField ("isNew", isNew ? 1 : 0);
		form.AddField ("num", images.Count);
		foreach (Image image in images) {
			image.gameObject.SetActive (false);
		}
		StartCoroutine (send ("parks", form, (DownloadHandler dh) => {
			List<string[]> list = new List<string[]> ();
			foreach (UserParams p in JsonUtility.FromJson<ParkList> (dh.text).parks) {
				list.Add (new string[] { p.UserID, p.UserDisplayName, p.StrWear, p.StrTrick });
			}
			if (isNew) {
				DB.instance.ListParkInfoNew = list;
			} else {
				DB.instance.ListParkInfoPick = list;
			}
			for (int i = 0; i < list.Count && i < images.Count; i++) {
				images [i].gameObject.SetActive (true);
				GetParkImage (images [i], list [i] [0]);
			}
		}, onSuccess, onFailed));
	}

	// Loads userName's park thumbnail (PictureController.TakePark) into image.sprite.
	public void GetParkImage (Image image, string userName) {
		getImage (image, "park", userName);
	}

	// Loads userName's face picture (PictureController.TakeFace) into image.sprite.
	public void GetFaceImage (Image image, string userName) {
		getImage (image, "face", userName);
	}

	// Uploads a picture of the user (PictureController): kind "face" or "park", png bytes.
	public void SaveImage (string kind, byte[] png, Action onSuccess, Action onFailed) {
		WWWForm form = idForm ();
		form.AddField ("kind", kind);
		form.AddField ("png", Convert.ToBase64String (png));
		post ("saveimage", form, onSuccess, onFailed);
	}

	// Records a visit to DB.CurrentParkOwnerName's park with the player's wear and trick string,
	// sharing ex EX with the owner (1 on arrival, then each EX gain there). The server takes the
	// name, wear and tricks from the player's saved values.
	public void Visit (int ex) {
		if (visitKey == null) {
			visitKey = Guid.NewGuid ().ToString ("N");
		}
		WWWForm form = idForm ();
		form.AddField ("owner", DB.instance.CurrentParkOwnerName);
		form.AddField ("visit", visitKey);
		form.AddField ("ex", ex);
		post ("visit", form, null, null);
	}

	// Forgets the current visit record, so the next Visit starts a new one (park change).
	public void ClearVisitCache () {
		visitKey = null;
	}

	// ---- requests ----

	void post (string request, WWWForm form, Action onSuccess, Action onFailed) {
		StartCoroutine (send (request, form, null, onSuccess, onFailed));
	}

	// Sends one request: a good answer goes to onAnswer, then onSuccess is called; a connection
	// error or an error status calls onFailed. Each may be null.
	IEnumerator send (string request, WWWForm form, Action<DownloadHandler> onAnswer, Action onSuccess, Action onFailed) {
		UnityWebRequest req = UnityWebRequest.Post (ServerUrl + request, form);
		req.timeout = 10;
		yield return req.SendWebRequest ();
		if (req.isNetworkError || req.isHttpError) {
			Debug.Log ("Connect " + request + ": " + req.error);
			if (onFailed != null) {
				onFailed ();
			}
		} else {
			if (onAnswer != null) {
				onAnswer (req.downloadHandler);
			}
			if (onSuccess != null) {
				onSuccess ();
			}
		}
	}

	void getImage (Image image, string kind, string userName) {
		WWWForm form = new WWWForm ();
		form.AddField ("kind", kind);
		form.AddField ("user", userName);
		StartCoroutine (send ("image", form, (DownloadHandler dh) => {
			Texture2D tex = new Texture2D (2, 2);
			// The image may be gone by now (list rebuilt, scene changed).
			if (image != null && tex.LoadImage (dh.data)) {
				image.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
			}
		}, null, null));
	}

	WWWForm idForm () {
		WWWForm form = new WWWForm ();
		form.AddField ("id", DB.instance.UserID);
		return form;
	}

	// The user's id and all values (every save sends them all).
	WWWForm userForm () {
		WWWForm form = idForm ();
		form.AddField ("user", JsonUtility.ToJson (getParams ()));
		return form;
	}

	UserParams getParams () {
		DB db = DB.instance;
		UserParams p = new UserParams ();
		p.UserID = db.UserID;
		p.UserDisplayName = db.UserDisplayName;
		p.CurrentCoin = db.CurrentCoin;
		p.CurrentEx = db.CurrentEx;
		p.CurrentChargedX = db.CurrentChargedX;
		p.CurrentFreeX = db.CurrentFreeX;
		p.CurrentSta = db.CurrentSta;
		p.StrWear = db.StrWear;
		p.StrUnlock = db.dbJib.StrUnlock;
		p.RankHistory = string.Join (",", db.CurrentRankHistory);
		p.Tricks = db.dbTrick.StrTricks;
		List<int> on = new List<int> ();
		for (int i = 0; i < db.dbTrick.Tricks.Length; i++) {
			if (db.dbTrick.Tricks [i] > 0 && db.dbTrick.GetTrickInfo (i).Type != TrickInfo.TrickType.GRIND) {
				on.Add (i);
			}
		}
		p.StrTrick = string.Join (",", on);
		return p;
	}

	// Stamina changes every few seconds of riding and is kept locally by DB (not saved each time),
	// so only a first start takes it from the server.
	void setLogin (LoginData data, bool isNew) {
		DB db = DB.instance;
		UserParams p = data.user;
		db.UserDisplayName = p.UserDisplayName;
		db.CurrentCoin = p.CurrentCoin;
		db.CurrentEx = p.CurrentEx;
		db.CurrentChargedX = p.CurrentChargedX;
		db.CurrentFreeX = p.CurrentFreeX;
		if (isNew) {
			db.CurrentSta = p.CurrentSta;
		}
		if (!string.IsNullOrEmpty (p.StrWear)) {
			db.StrWear = p.StrWear;
		}
		db.Textures = db.GetHashByStrWear (db.StrWear);
		if (!string.IsNullOrEmpty (p.StrUnlock)) {
			db.dbJib.StrUnlock = p.StrUnlock;
		}
		if (!string.IsNullOrEmpty (p.Tricks)) {
			db.dbTrick.StrTricks = p.Tricks;
		}
		db.CurrentRankHistory = new List<int> ();
		if (!string.IsNullOrEmpty (p.RankHistory)) {
			foreach (string r in p.RankHistory.Split (',')) {
				db.CurrentRankHistory.Add (int.Parse (r));
			}
		}
		db.Visitors = new List<VisitorInfo> ();
		foreach (VisitData v in data.visits) {
			db.Visitors.Add (new VisitorInfo (v.UserID, v.UserDisplayName, v.StrWear, v.StrTrick, v.Ex, v.Time, v.IsOpen));
		}
		db.CurrentVisitor = data.visitorCount;
		db.VisitAddVisitor = data.newVisitors;
		db.VisitAddEx = data.newEx;
		setTime (data.time);
		// Last: ProgressManager takes a set UserID as logged in.
		db.UserID = p.UserID;
	}

	void setTime (double serverMs) {
		DB.instance.GapDeviceTime = serverMs - (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds;
	}
}
