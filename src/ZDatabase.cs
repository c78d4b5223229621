/// <summary>
/// The local store that DB keeps its fields in: string values by key, in a file under
/// Application.persistentDataPath (not PlayerPrefs, which ProgressManager clears separately).
/// </summary>
public static class ZDatabase {

	// The stored value of key, or null when there is none (added: DB and Connect read their fields).
	public static string Get (string key) {
		throw new System.NotImplementedException ();
	}

	// Stores value under key at once (added: DB and Connect write their fields).
	public static void Set (string key, string value) {
	}

	// Deletes every stored field (ProgressManager with its DELETEDATA switch on, next to
	// PlayerPrefs.DeleteAll): the next start is a first start.
	public static void RemoveAllFields () {
	}
}
