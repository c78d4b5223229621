/// <summary>
/// The park table (DB.instance.dbJib): the park files of the three parks and the stock of every
/// park piece.
/// </summary>
public class DBJib {

	// Fills the stock table (one JibStockInfo per piece id: 0.., 500..) from the piece data.
	public DBJib () {
	}

	// JSON (JibListForJson) of the player's own park, as saved by JibList.FileJson or read from
	// DB.GetParkJsonPath() by ParkEditor.Init.
	public string JsonParkMy = "";

	// JSON of park parkID: 0 own (JsonParkMy), 1 the other user's park last fetched, 2 the battle
	// park last fetched (by Connect.GetParkJson).
	public string GetJsonPark (int parkID) {
		throw new System.NotImplementedException ();
	}

	// Stores a fetched park JSON as park parkID (1 or 2) (added: Connect.GetParkJson hands it in).
	public void SetJsonPark (int parkID, string json) {
	}

	// The stock of piece idp (never null: an unknown id gives Stock 999 and Cost 0).
	public JibStockInfo GetStockInfo (int idp) {
		throw new System.NotImplementedException ();
	}

	// One piece idp placed in the own park: Remain - 1 (not below 0; unlimited pieces unchanged).
	public void DecrementUnlockJib (int idp) {
	}

	// One piece idp taken out of the own park: Remain + 1 (not above Stock).
	public void IncrementUnlockJib (int idp) {
	}

	// One more piece idp bought: Stock + 1 and Remain + 1 (added: DB.UnlockJibSave calls it).
	public void UnlockJib (int idp) {
	}

	// The bought pieces as a string, read by Connect to save and set by it at login (added).
	public string StrUnlock {
		get { throw new System.NotImplementedException (); }
		set { }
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
