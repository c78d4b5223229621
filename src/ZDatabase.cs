using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The local store that DB keeps its fields in: string values by key, in a file under
/// Application.persistentDataPath (not PlayerPrefs, which ProgressManager clears separately).
/// </summary>
public static class ZDatabase {

	static string path {
		get { return Path.Combine (Application.persistentDataPath, "zdatabase.json"); }
	}

	static Dictionary<string, string> load () {
		if (!File.Exists (path)) {
			return new Dictionary<string, string> ();
		}
		return JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (path));
	}

	// The stored value of key, or null when there is none (DB, DBTrick, Connect).
	public static string Get (string key) {
		string v;
		return load ().TryGetValue (key, out v) ? v : null;
	}

	// Stores value under key at once.
	public static void Set (string key, string value) {
		Dictionary<string, string> d = load ();
		d[key] = value;
		File.WriteAllText (path, JsonSerializer.Serialize (d));
	}

	// Deletes every stored field (ProgressManager with its DELETEDATA switch on, next to
	// PlayerPrefs.DeleteAll): the next start is a first start.
	public static void RemoveAllFields () {
		File.Delete (path);
	}
}
