using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

// The engine's part: one start of the program (a new process: the game's state starts empty),
// and the commands a user types, each run through the game's own objects.
public class Host {
	// The running start; scene builders read the server's address from it.
	public static Host Current;
	// The server stand-in in use and its address; a start that made it stops it.
	public object Server;
	public string ServerUrl;
	// persistentDataPath and the PlayerPrefs folder of this start.
	public string DataPath;
	// What the start printed (the dialogs while logging in).
	public string StartOutput;
	// Exceptions and errors the game logged (each also written to stderr): faults to fix.
	public readonly List<string> Faults = new List<string>();
	// "quit" was typed or the game asked to quit.
	public bool QuitRequested { get { return quit || Engine.QuitRequested; } }

	public const int FramesAfterCommand = 5;

	bool ownServer, ownData, quit;
	readonly StringBuilder output = new StringBuilder();
	string shownDialog;
	readonly HashSet<string> shownPanels = new HashSet<string>();
	Vector3 pointer;

	// One start: resets the engine and the game's state, uses dataPath (default: a new empty folder
	// under the temp folder) and server (default: a new server stand-in; pass another start's
	// Server so two users share it), registers the scenes and prefabs, loads SoloPark and runs
	// frames until the login is done or has failed.
	public static Host Start(string dataPath = null, object server = null) {
		if (Current != null) Current.Stop(server);
		var h = new Host();
		Current = h;
		Engine.Reset();
		Engine.Log = h.OnLog;
		FieldInfo db = Array.Find(typeof(DB).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public), f => f.FieldType == typeof(DB));
		db.SetValue(null, null);
		h.ownData = dataPath == null;
		h.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "park-example", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(h.DataPath);
		Engine.DataPath = h.DataPath;
		h.ownServer = server == null;
		h.Server = server ?? Part("Server.GameServer", "Start");
		h.ServerUrl = h.Server == null ? "" : (string)Member(h.Server, "Url");

		Engine.RegisterScene("SoloPark", SoloPark.Build);
		Engine.RegisterScene("BattlePark", () => Part("BattlePark", "Build"));
		Part("SkaterPrefab", "Build");
		Part("ParkParts", "RegisterPieces");
		SoloPark.RegisterRows();
		SceneManager.LoadScene("SoloPark");
		for (int i = 0; i < 60 * 30 && !h.Settled(); i++) h.Frame();
		h.Frames(FramesAfterCommand);
		h.StartOutput = h.Take();
		return h;
	}

	// Stops the server stand-in this start made (unless the next start shares it) and drops the
	// data folder it made.
	public void Stop(object next = null) {
		if (ownServer && Server != null && Server != next) Member(Server, "Stop");
		ownServer = false;
		if (ownData && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		ownData = false;
	}

	bool Settled() {
		ProgressManager pm = Find<ProgressManager>(null);
		UIDialog d = Find<UIDialog>(null);
		return pm == null || pm.skater != null || d == null || !d.IsLoading();
	}

	// Runs one typed command and returns what it printed.
	public string Do(string command) {
		string[] w = (command ?? "").Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length < 2 ? "" : command.Trim().Substring(w[0].Length).Trim();
		try {
			switch (w.Length == 0 ? "" : w[0].ToLowerInvariant()) {
			case "": return "";
			case "click": Click(rest); break;
			case "press":
			case "release": Press(w, w[0].ToLowerInvariant() == "press"); break;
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
				bool began = w[0] == "down";
				Input.SetMouse(p, true);
				Input.SetTouches(new Touch { fingerId = 0, position = p, deltaPosition = began ? Vector2.zero : (Vector2)(p - pointer), phase = began ? TouchPhase.Began : TouchPhase.Moved });
				pointer = p;
				break;
			case "up":
				Input.SetMouse(pointer, false);
				Input.SetTouches(new Touch { fingerId = 0, position = pointer, phase = TouchPhase.Ended });
				break;
			case "type": Type(w.Length < 2 ? "" : w[1], rest.Length > w[1].Length ? rest.Substring(w[1].Length + 1) : ""); break;
			case "wait":
				for (double t = 0; t + 1e-6 < Num(w[1]); t += Engine.FrameTime) Frame();
				break;
			case "show": Show(); return Take();
			case "quit": quit = true; return Take();
			default: Print("unknown command: " + w[0]); return Take();
			}
		} catch (IndexOutOfRangeException) {
			Print("missing argument: " + command);
		} catch (FormatException) {
			Print("not a number: " + command);
		}
		Frames(FramesAfterCommand);
		return Take();
	}

	// ---- commands ----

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
		UIDialog d = Find<UIDialog>(null);
		if (d != null && Make.Get<GameObject>(d, "goDialog").activeInHierarchy) Print("dialog: " + Flat(Make.Get<Text>(d, "txQuestion").text));
		UIHeader h = Find<UIHeader>(null);
		if (h != null) {
			Print("header: " + Make.Get<Text>(h, "txName").text + "  X " + Make.Get<Text>(h, "txX").text + "  COIN " + Make.Get<Text>(h, "txCoin").text + "  STA " + Make.Get<Text>(h, "txSta").text);
		}
		var names = new List<string>();
		foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>()) names.Add(b.name);
		foreach (ButtonUD b in UnityEngine.Object.FindObjectsOfType<ButtonUD>()) names.Add(b.name + "(press)");
		foreach (InputField f in UnityEngine.Object.FindObjectsOfType<InputField>()) names.Add(f.name + "(type)");
		Print("buttons: " + string.Join(" ", names));
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>()) {
			if (!string.IsNullOrEmpty(t.text)) Print("  " + t.name + ": " + Flat(t.text));
		}
		ProgressManager pm = Find<ProgressManager>(null);
		Skater s = pm == null ? null : pm.skater;
		if (s == null) { Print("skater: none"); return; }
		Vector3 p = s.transform.position;
		Print(string.Format(CultureInfo.InvariantCulture, "skater: {0} at ({1:0.00}, {2:0.00}, {3:0.00}) score {4}",
			s.skst == null ? "-" : s.skst.state.ToString(), p.x, p.y, p.z, s.score == null ? 0 : Mathf.RoundToInt(s.score.CurrentScore)));
	}

	// ---- frames ----

	void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

	// One frame, then each dialog text that appeared is printed.
	void Frame() {
		Engine.Step();
		UIDialog d = Find<UIDialog>(null);
		if (d == null) return;
		string q = Make.Get<GameObject>(d, "goDialog").activeInHierarchy ? Make.Get<Text>(d, "txQuestion").text : null;
		if (q != null && q != shownDialog) Print("dialog: " + Flat(q));
		shownDialog = q;
		Panel(d, "goXtoCoin", "dialog: (COIN for X) btnCoin100 btnCoin500 btnCoin1000 btnCoin3000 btnCoinBack");
		Panel(d, "goX", "dialog: (buy X) btnX10 btnX50 btnX100 btnX300 btnXBack");
		Panel(d, "goReview", "review: " + Make.Get<Text>(d, "txReview01").text + " " + Make.Get<Text>(d, "txReview02").text);
	}

	void Panel(UIDialog d, string field, string text) {
		bool on = Make.Get<GameObject>(d, field).activeInHierarchy;
		if (on && shownPanels.Add(field)) Print(text);
		if (!on) shownPanels.Remove(field);
	}

	// ---- helpers ----

	// The first active T named name (null: any), else the first whose texts below it read name;
	// "name N" picks the Nth of those.
	static T Find<T>(string name) where T : Component {
		T[] all = UnityEngine.Object.FindObjectsOfType<T>();
		if (name == null) return all.Length > 0 ? all[0] : null;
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

	// Parts that other branches write (the skater prefab, the park pieces and editor, the battle
	// scene, the server stand-in), called by name until all of them are on main; a missing part
	// is skipped.
	public static object Part(string type, string method, params object[] args) {
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
			System.Type t = a.GetType(type);
			if (t == null) continue;
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
				if (m.Name == method && m.GetParameters().Length == args.Length) return m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
		return null;
	}

	static object Member(object o, string name) {
		PropertyInfo p = o.GetType().GetProperty(name);
		if (p != null) return p.GetValue(o);
		FieldInfo f = o.GetType().GetField(name);
		if (f != null) return f.GetValue(o);
		MethodInfo m = o.GetType().GetMethod(name, System.Type.EmptyTypes);
		return m == null ? null : m.Invoke(o, null);
	}
}
