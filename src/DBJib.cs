using System.Collections.Generic;

/// <summary>
/// The park table (DB.instance.dbJib): the park files of the three parks and the stock of every
/// park piece.
/// </summary>
public class DBJib {

	// Pieces 0..29 (plain shapes in three sizes) are free and unlimited; 30..58 are bought for 100
	// coins, the warp 59 for 300, the lights 60..62 for 200, the big sets 500..511 for 500; a new
	// player has one of each bought kind.
	static readonly float[] sizes = new float[] { 1f, 2.5f, 5f };

	Dictionary<int, JibStockInfo> stocks = new Dictionary<int, JibStockInfo> ();
	Dictionary<int, int> unlocked = new Dictionary<int, int> ();
	string jsonOther = "", jsonBattle = "";

	// Fills the stock table (one JibStockInfo per piece id: 0..62, 500..511) from the piece data.
	public DBJib () {
		for (int id = 0; id <= 62; id++) {
			if (id < 30) {
				add (id, 0, 999, sizes[id % 3]);
			} else {
				add (id, id == 59 ? 300 : id > 59 ? 200 : 100, 1, 0);
			}
		}
		for (int id = 500; id <= 511; id++) {
			add (id, 500, 1, 0);
		}
	}

	void add (int id, int cost, int stock, float size) {
		stocks[id] = new JibStockInfo { IdPrefab = id, Cost = cost, Stock = stock, Remain = stock, Size = size };
	}

	// JSON (JibListForJson) of the player's own park, as saved by JibList.FileJson or read from
	// DB.GetParkJsonPath() by ParkEditor.Init.
	public string JsonParkMy = "";

	// JSON of park parkID: 0 own (JsonParkMy), 1 the other user's park last fetched, 2 the battle
	// park last fetched (by Connect.GetParkJson). The own park is then deployed again from nothing
	// (ChangePark, AppearPark), so every piece of it is in stock again (ResetRemain).
	public string GetJsonPark (int parkID) {
		if (parkID == 1) {
			return jsonOther;
		}
		if (parkID == 2) {
			return jsonBattle;
		}
		ResetRemain ();
		return JsonParkMy;
	}

	// Stores a park JSON fetched by Connect.GetParkJson as park parkID (1 or 2).
	public void SetJsonPark (int parkID, string json) {
		if (parkID == 1) {
			jsonOther = json;
		} else if (parkID == 2) {
			jsonBattle = json;
		}
	}

	// The stock of piece idp (never null: an unknown id gives Stock 999 and Cost 0).
	public JibStockInfo GetStockInfo (int idp) {
		JibStockInfo s;
		if (!stocks.TryGetValue (idp, out s)) {
			s = new JibStockInfo { IdPrefab = idp, Cost = 0, Stock = 999, Remain = 999 };
			stocks[idp] = s;
		}
		return s;
	}

	// One piece idp placed in the own park: Remain - 1 (not below 0; unlimited pieces unchanged).
	public void DecrementUnlockJib (int idp) {
		JibStockInfo s = GetStockInfo (idp);
		if (s.Stock != 999 && s.Remain > 0) {
			s.Remain--;
		}
	}

	// One piece idp taken out of the own park: Remain + 1 (not above Stock).
	public void IncrementUnlockJib (int idp) {
		JibStockInfo s = GetStockInfo (idp);
		if (s.Remain < s.Stock) {
			s.Remain++;
		}
	}

	// n more of piece idp bought: Stock + n and Remain + n (DB.UnlockJibSave; n = -1 when the
	// purchase could not be saved).
	public void UnlockJib (int idp, int n = 1) {
		int old;
		unlocked.TryGetValue (idp, out old);
		setUnlocked (idp, old + n);
	}

	// No piece is placed (a new deploy of the own park): Remain = Stock.
	public void ResetRemain () {
		foreach (JibStockInfo s in stocks.Values) {
			s.Remain = s.Stock;
		}
	}

	// The bought pieces as a string, "id:count" comma separated, e.g. "31:2,500:1"; Connect saves
	// it and sets it at login.
	public string StrUnlock {
		get {
			List<string> list = new List<string> ();
			foreach (KeyValuePair<int, int> kv in unlocked) {
				list.Add (kv.Key + ":" + kv.Value);
			}
			return string.Join (",", list);
		}
		set {
			foreach (int id in new List<int> (unlocked.Keys)) {
				setUnlocked (id, 0);
			}
			foreach (string s in (value ?? "").Split (',')) {
				string[] p = s.Split (':');
				int id, n;
				if (p.Length == 2 && int.TryParse (p[0], out id) && int.TryParse (p[1], out n)) {
					setUnlocked (id, n);
				}
			}
		}
	}

	// Stock = the base stock + n bought; Remain moves by as much.
	void setUnlocked (int idp, int n) {
		JibStockInfo s = GetStockInfo (idp);
		if (s.Stock == 999) {
			return;
		}
		int old;
		unlocked.TryGetValue (idp, out old);
		s.Stock += n - old;
		s.Remain += n - old;
		if (n == 0) {
			unlocked.Remove (idp);
		} else {
			unlocked[idp] = n;
		}
	}
}

/// <summary>
/// Stock of one park piece (UIParkJibAddThm, UIEditPark.addJibSelect). Plain data.
/// </summary>
public class JibStockInfo {
	// The piece id (prefab id).
	public int IdPrefab;
	// Coins to buy one more when none remain.
	public int Cost;
	// How many the player has; 999 = unlimited (free, shown by Size).
	public int Stock;
	// How many are not placed yet (0: must be bought before adding).
	public int Remain;
	// Size in meters, shown for unlimited pieces ("2.5 m").
	public float Size;
}
