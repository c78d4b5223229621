using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using CompleteProject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using GameServer = Server.GameServer;

// The engine's part: one start of the program (a new process: the game's state starts empty),
// and the commands a user types, each run through the game's own objects.
public class Host {
	// The running start; scene builders read the server's address from it.
	public static Host Current;
	// The server stand-in in use and its address; the start that made it (or the last start that
	// took it over) stops it.
	public GameServer Server;
	public string ServerUrl { get { return Server.Url; } }
	// persistentDataPath and the PlayerPrefs folder of this start.
	public string DataPath;
	// Each player's data folder in this run (player 1: the first start's), kept until the end.
	Dictionary<int, string> players;
	// What the start printed (the dialogs while logging in).
	public string StartOutput;
	// Exceptions and errors the game logged (each also written to stderr): faults to fix.
	public readonly List<string> Faults = new List<string>();
	// "quit" was typed or the game asked to quit.
	public bool QuitRequested { get { return quit || Engine.QuitRequested; } }

	// Frames run after each command and after the start settled.
	const int FramesAfterCommand = 5;

	bool ownServer, ownData, quit;
	readonly StringBuilder output = new StringBuilder();
	string shownDialog;
	readonly HashSet<string> shownPanels = new HashSet<string>();
	Vector3 pointer;

	// One start: resets the engine and the game's state, uses dataPath (default: a new empty folder
	// under the temp folder) and server (default: a new server stand-in; or another start's Server,
	// so two users share it), registers the scenes and prefabs, loads SoloPark and runs frames until
	// the login is done or has failed.
	public static Host Start(string dataPath = null, GameServer server = null) {
		var h = new Host { ownServer = server == null, ownData = dataPath == null };
		if (Current != null) {
			// what this start takes over from the last one is stopped when this one stops
			if (Current.Server == server) { h.ownServer = Current.ownServer; Current.ownServer = false; }
			if (Current.players.ContainsValue(dataPath)) { h.ownData = Current.ownData; Current.ownData = false; h.players = Current.players; }
			Current.Stop();
		}
		Engine.FrameTime = 1f / 30f;
		Current = h;
		Engine.Reset();
		Engine.Log = h.OnLog;
		// a new process: the game's state and the store connection start empty
		foreach (FieldInfo f in typeof(DB).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) if (f.FieldType == typeof(DB)) f.SetValue(null, null);
		foreach (FieldInfo f in typeof(Purchaser).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) if (f.FieldType.IsInterface) f.SetValue(null, null);
		h.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "park-example", Guid.NewGuid().ToString("N"));
		h.players = h.players ?? new Dictionary<int, string> { { 1, h.DataPath } };
		Directory.CreateDirectory(h.DataPath);
		Engine.DataPath = h.DataPath;
		h.Server = server ?? GameServer.Start();

		Engine.RegisterScene("SoloPark", SoloPark.Build);
		Engine.RegisterScene("BattlePark", BattlePark.Build);
		SkaterPrefab.Build();
		ParkParts.RegisterPieces();
		SoloPark.RegisterRows();
		SceneManager.LoadScene("SoloPark");
		h.Watch();
		for (int i = 0; i < 60 * 30 && !h.Settled(); i++) h.Frame();
		h.Frames(FramesAfterCommand);
		h.StartOutput = h.Take();
		return h;
	}

	// Stops the server stand-in this start made and drops the players' data folders it made, unless
	// a next start took them over.
	public void Stop() {
		if (ownServer) Server.Stop();
		if (ownData) foreach (string d in players.Values) if (Directory.Exists(d)) Directory.Delete(d, true);
		ownServer = ownData = false;
	}

	bool Settled() {
		ProgressManager pm = Find<ProgressManager>(null);
		UIDialog d = Find<UIDialog>(null);
		return pm == null || pm.skater != null || d == null || !d.IsLoading();
	}

	// Runs one typed command and returns what it printed.
	public string Do(string command) {
		string[] w = (command ?? "").Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string cmd = w.Length == 0 ? "" : w[0].ToLowerInvariant();
		string rest = w.Length < 2 ? "" : command.Trim().Substring(w[0].Length).Trim();
		try {
			switch (cmd) {
			case "": return "";
			case "click": Click(rest); break;
			case "press":
			case "release": Press(w, cmd == "press"); break;
			case "key":
				Input.SetKey(Key(w[1]), true);
				Frame();
				Input.SetKey(Key(w[1]), false);
				break;
			case "keydown": Input.SetKey(Key(w[1]), true); break;
			case "keyup": Input.SetKey(Key(w[1]), false); break;
			case "axis": CrossPlatformInputManager.SetAxis(w[1], Num(w[2])); break;
			case "down":
			case "move":
				Vector3 p = new Vector3(Num(w[1]), Num(w[2]), 0);
				bool began = cmd == "down";
				Input.SetMouse(p, true);
				Input.SetTouches(new Touch { fingerId = 0, position = p, deltaPosition = began ? Vector2.zero : (Vector2)(p - pointer), phase = began ? TouchPhase.Began : TouchPhase.Moved });
				pointer = p;
				break;
			case "up":
				Input.SetMouse(pointer, false);
				Input.SetTouches(new Touch { fingerId = 0, position = pointer, phase = TouchPhase.Ended });
				break;
			case "type": Type(w[1], rest.Length > w[1].Length ? rest.Substring(w[1].Length + 1) : ""); break;
			case "wait":
				for (double t = 0; t + 1e-6 < Num(w[1]); t += Engine.FrameTime) Frame();
				break;
			case "show": Show(); return Take();
			case "quit": quit = true; return Take();
			case "restart": return Start(DataPath, Server).StartOutput;
			case "player": return Player(int.Parse(w[1])).StartOutput;
			case "fps": Engine.FrameTime = 1f / Num(w[1]); break;
			case "server" when rest == "stop": Server.Stop(); break;
			default: Print("unknown command: " + w[0]); return Take();
			}
		} catch (IndexOutOfRangeException) {
			Print("missing argument: " + command);
		} catch (FormatException) {
			Print("not a number: " + command);
		} catch (ArgumentException) {
			Print("unknown key: " + command);
		}
		Frames(FramesAfterCommand);
		return Take();
	}

	// ---- commands ----

	// Starts as player n on the same server stand-in, as another device would: a new player gets a
	// new data folder beside player 1's.
	Host Player(int n) {
		string path;
		if (!players.TryGetValue(n, out path)) players[n] = path = Path.Combine(Path.GetDirectoryName(players[1]), Guid.NewGuid().ToString("N"));
		return Start(path, Server);
	}

	void Click(string name) {
		Button b = Find<Button>(name);
		if (b == null) { Print("no button " + name); return; }
		b.onClick.Invoke();
	}

	// press/release NAME [X Y]: a ButtonUD pressed or released at the pointer position X Y.
	void Press(string[] w, bool down) {
		ButtonUD b = Find<ButtonUD>(w[1]);
		if (b == null) { Print("no button " + w[1]); return; }
		var e = new PointerEventData(EventSystem.current) { position = w.Length > 3 ? new Vector2(Num(w[2]), Num(w[3])) : Vector2.zero };
		if (down) b.OnPointerDown(e); else b.OnPointerUp(e);
	}

	void Type(string name, string text) {
		InputField f = Find<InputField>(name);
		if (f == null) { Print("no input field " + name); return; }
		f.text = text;
		f.onEndEdit.Invoke(text);
	}

	void Show() {
		string q = Question(Find<UIDialog>(null));
		if (q != null) Print("dialog: " + Flat(q));
		UIHeader h = Find<UIHeader>(null);
		if (h != null && Make.Get<Text>(h, "txName").text != "") {
			Print("header: " + Make.Get<Text>(h, "txName").text + "  X " + Make.Get<Text>(h, "txX").text + "  COIN " + Make.Get<Text>(h, "txCoin").text + "  STA " + Make.Get<Text>(h, "txSta").text);
		}
		var names = new List<string>();
		foreach (Button b in Shown<Button>()) names.Add(b.name);
		foreach (ButtonUD b in Shown<ButtonUD>()) names.Add(b.name + "(press)");
		foreach (InputField f in Shown<InputField>()) names.Add(f.name + "(type)");
		Print("buttons: " + string.Join(" ", names));
		foreach (Text t in Shown<Text>()) {
			if (!string.IsNullOrEmpty(t.text)) Print("  " + t.name + ": " + Flat(t.text));
		}
		foreach (Light l in Shown<Light>()) Print("light: shadows " + l.shadows);
		ProgressManager pm = Find<ProgressManager>(null);
		Skater s = pm == null ? null : pm.skater;
		if (s == null) { Print("skater: none"); return; }
		Rider("skater", s);
		foreach (Skater b in DB.instance.Skaters) if (b != null && b.IsAi) Rider("bot", b);
	}

	// A line for a skater: its state, position and score.
	void Rider(string label, Skater s) {
		Vector3 p = s.transform.position;
		Print(string.Format(CultureInfo.InvariantCulture, "{0}: {1} at ({2:0.00}, {3:0.00}, {4:0.00}) score {5}",
			label, s.skst == null ? "-" : s.skst.state.ToString(), Round(p.x), Round(p.y), Round(p.z), s.score == null ? 0 : Mathf.RoundToInt(s.score.CurrentScore)));
	}

	// ---- frames ----

	void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

	void Frame() {
		Engine.Step();
		Watch();
	}

	// Prints each dialog text that appeared.
	void Watch() {
		UIDialog d = Find<UIDialog>(null);
		if (d == null) return;
		string q = Question(d);
		if (q != null && q != shownDialog) Print("dialog: " + Flat(q));
		shownDialog = q;
		Panel(d, "goXtoCoin", "dialog: (COIN for X) btnCoin100 btnCoin500 btnCoin1000 btnCoin3000 btnCoinBack");
		Panel(d, "goX", "dialog: (buy X) btnX10 btnX50 btnX100 btnX300 btnXBack");
		Panel(d, "goReview", "review: " + Make.Get<Text>(d, "txReview01").text + " " + Make.Get<Text>(d, "txReview02").text);
	}

	// The dialog's text while it is up, else null.
	static string Question(UIDialog d) {
		return d != null && Make.Get<GameObject>(d, "goDialog").activeInHierarchy ? Make.Get<Text>(d, "txQuestion").text : null;
	}

	void Panel(UIDialog d, string field, string text) {
		bool on = Make.Get<GameObject>(d, field).activeInHierarchy;
		if (on && shownPanels.Add(field)) Print(text);
		if (!on) shownPanels.Remove(field);
	}

	// ---- helpers ----

	// The active T on screen (a hidden joystick is scaled to zero).
	static List<T> Shown<T>() where T : Component {
		return new List<T>(UnityEngine.Object.FindObjectsOfType<T>()).FindAll(c => c.transform.lossyScale.x != 0);
	}

	// The first T on screen named name (null: any), else the first whose texts below it read
	// name; "name N" picks the Nth of that name.
	static T Find<T>(string name) where T : Component {
		List<T> all = Shown<T>();
		if (name == null) return all.Count > 0 ? all[0] : null;
		foreach (T c in all) if (c.name == name) return c;
		foreach (T c in all) foreach (Text t in c.GetComponentsInChildren<Text>()) if (t.text == name) return c;
		int sp = name.LastIndexOf(' '), n;
		if (sp < 0 || !int.TryParse(name.Substring(sp + 1), out n)) return null;
		string baseName = name.Substring(0, sp);
		foreach (T c in all) if (c.name == baseName && --n == 0) return c;
		return null;
	}

	static KeyCode Key(string k) { return (KeyCode)Enum.Parse(typeof(KeyCode), k, true); }
	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	// two decimals; + 0.0 prints -0 as 0
	static double Round(float v) { return Math.Round(v, 2) + 0.0; }
	static string Flat(string s) { return (s ?? "").Replace("\n", " / "); }

	void Print(string line) { output.Append(line).Append('\n'); }
	string Take() { string s = output.ToString(); output.Clear(); return s; }

	void OnLog(string condition, string stackTrace, LogType type) {
		if (type != LogType.Exception && type != LogType.Error) return;
		string[] st = (stackTrace ?? "").Split('\n');
		string f = type + ": " + condition + "\n" + string.Join("\n", st, 0, Math.Min(st.Length, 8));
		Faults.Add(f);
		Console.Error.WriteLine(f);
	}
}
