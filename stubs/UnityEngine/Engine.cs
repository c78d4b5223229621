// Stand-in for the game engine's player loop, scenes, Time, Debug, Application and Resources.
// Time is virtual: it moves only when the host steps frames.
//
// Host API (UnityEngine.Engine):
//   Engine.RegisterScene(string name, Action builder)   SceneManager.LoadScene(name) calls builder
//       (at the end of the frame; at once when the host calls it between frames)
//   Engine.BeginPrefab() / Engine.EndPrefab()             every GameObject made between the two is a
//       prefab template: no Awake/Update, not found by Find, tags or physics, kept across loads
//   Engine.RegisterPrefab(string path, GameObject prefab)  a root made between Begin/EndPrefab,
//       for Resources.Load<GameObject>(path); Instantiate makes live copies
//   float Engine.FrameTime (1/30 s); Engine.Step(float dt) one frame; Engine.Step() one FrameTime
//   Engine.Reset()                                        drops every object, prefab, scene and
//       timer, and resets time, input, screen, PlayerPrefs in memory and the game's log callbacks
//   Engine.SendMessageToAll(string method, params object[] args)  every active MonoBehaviour
//   Action<string, string, LogType> Engine.Log            sees every log and exception, even with
//       logging switched off (not cleared by Reset)
//   string Engine.DataPath                                persistentDataPath and PlayerPrefs folder
//   bool Engine.QuitRequested                             set by Application.Quit
// Elsewhere for the host: Input.SetKey/SetMouse/SetTouches (Misc.cs), Screen.width/height,
// CrossPlatformInputManager.SetAxis, Animator.AddClip (Animation.cs).
//
// A frame: Start for behaviours that have not started, FixedUpdate and a physics step for every
// 0.02 s of accumulated time, Update, coroutines, Invoke timers, animators (and their events),
// LateUpdate, WaitForEndOfFrame, then deferred Destroy and a pending scene load. Messages are
// found by name, private ones too; an exception in one is logged as LogType.Exception and the
// loop goes on.
//
// Scene load: the scene's objects (not DontDestroyOnLoad) are destroyed, the builder runs, then
// each serialized field (public or [SerializeField]) still null is filled as a scene file would
// have: an engine GameObject/component field gets a new child object named after the field
// carrying that component (a blank collider is disabled, a blank rigidbody kinematic, so they take
// no part in physics), an engine asset field a blank asset, a field of a project class the
// first instance of it the builder made (else it stays null), strings "", arrays and lists empty.
// Then Awake/OnEnable run for the active objects in creation order. RegisterPrefab fills a
// prefab's fields the same way (project classes from the prefab's own tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static float FrameTime = 1f / 30f;
		public static Action<string, string, LogType> Log;
		public static bool QuitRequested;
		static string dataPath = Path.Combine(Path.GetTempPath(), "engine-data");
		public static string DataPath { get { return dataPath; } set { dataPath = value; PlayerPrefs.Unload(); } }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> comps = new List<Component>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int prefabDepth, suspend;
		internal static bool building;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static List<KeyValuePair<Object, double>> toDestroy = new List<KeyValuePair<Object, double>>();
		static string pendingScene;
		static bool inFrame, endPhase;
		static double fixedAcc;

		internal sealed class InvokeEntry {
			internal MonoBehaviour mb;
			internal string name;
			internal double at;
			internal float repeat;
		}

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
		public static void BeginPrefab() { prefabDepth++; }
		public static void EndPrefab() { if (prefabDepth > 0) prefabDepth--; }
		public static void RegisterPrefab(string path, GameObject prefab) {
			prefabs[path] = prefab;
			var tree = new List<GameObject>();
			Subtree(prefab, tree);
			prefabDepth++;
			try { FillBlanks(tree); } finally { prefabDepth--; }
		}
		public static void Step() { Step(FrameTime); }
		public static void Step(float dt) {
			inFrame = true;
			try {
				Time.frameCount++;
				Time.realtimeSinceStartup += dt;
				Time.delta = dt * Time.timeScale;
				Time.now += Time.delta;
				foreach (MonoBehaviour mb in Live<MonoBehaviour>()) StartIfNeeded(mb);
				fixedAcc += Time.delta;
				while (fixedAcc + 1e-7 >= Time.fixedDeltaTime) {
					fixedAcc -= Time.fixedDeltaTime;
					Time.fixedNow += Time.fixedDeltaTime;
					Time.inFixed = true;
					try {
						Dispatch("FixedUpdate");
						Physics.Simulate(Time.fixedDeltaTime);
					} finally { Time.inFixed = false; }
				}
				Dispatch("Update");
				RunCoroutines();
				RunInvokes();
				foreach (Animator a in Live<Animator>()) if (a.isActiveAndEnabled) a.Advance(Time.delta);
				Dispatch("LateUpdate");
				endPhase = true;
				RunCoroutines();
				endPhase = false;
				Input.EndFrame();
				FlushDestroy();
				if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
			} finally {
				inFrame = false;
				endPhase = false;
			}
		}

		public static void Reset() {
			foreach (GameObject g in objects) Kill(g);
			foreach (GameObject g in prefabs.Values) Kill(g);
			objects.Clear(); comps.Clear(); colliders.Clear(); invokes.Clear(); coroutines.Clear(); toDestroy.Clear();
			scenes.Clear(); prefabs.Clear();
			prefabDepth = suspend = 0;
			building = false;
			pendingScene = null;
			fixedAcc = 0;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Reset();
			Screen.width = 1920; Screen.height = 1080;
			PlayerPrefs.Unload();
			Application.callbacks = null;
			Debug.unityLogger.logEnabled = true;
			Physics.Reset();
			Resources.cache.Clear();
			Random.rng = new System.Random();
		}
		static void Kill(GameObject g) {
			g.destroyed = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (Transform k in g.transform.kids) Kill(k.gameObject);
		}

		public static void SendMessageToAll(string method, params object[] args) {
			foreach (MonoBehaviour mb in Live<MonoBehaviour>()) {
				if (mb.go.activeInHierarchy) Call(mb, method, args);
			}
		}

		// ---- messages by name ----

		static Dictionary<(Type, string), List<MethodInfo>> methodCache = new Dictionary<(Type, string), List<MethodInfo>>();

		static List<MethodInfo> Methods(Type t, string name) {
			var key = (t, name);
			List<MethodInfo> all;
			if (!methodCache.TryGetValue(key, out all)) {
				all = new List<MethodInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType) {
					foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == name && !m.IsGenericMethod) all.Add(m);
					}
				}
				methodCache[key] = all;
			}
			return all;
		}

		// The overload that takes these arguments, else one without parameters.
		static MethodInfo FindMethod(Type t, string name, object[] args) {
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(t, name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0 && none == null) none = m;
				if (ps.Length != args.Length) continue;
				bool ok = true;
				for (int i = 0; i < ps.Length; i++) {
					if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) ok = false;
				}
				if (ok) return m;
			}
			return none;
		}

		// Calls a method by name (with args when it takes them), if there is one; an exception is
		// logged.
		internal static void Call(MonoBehaviour mb, string name, params object[] args) {
			MethodInfo m = FindMethod(mb.GetType(), name, args);
			if (m == null) return;
			try {
				m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		// ---- lifecycle ----

		internal static IEnumerable<T> Live<T>() where T : Component {
			foreach (Component c in comps.ToArray()) if (c is T && !c.destroyed) yield return (T)c;
		}

		static bool Sleeping(GameObject g) { return suspend > 0 || g.prefab || g.pendingBuild || g.destroyed; }

		internal static void Wake(MonoBehaviour mb) {
			if (Sleeping(mb.go) || !mb.go.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (!mb.destroyed && mb.on && mb.go.activeInHierarchy && !mb.onEnabled) {
				mb.onEnabled = true;
				Call(mb, "OnEnable");
			}
		}
		internal static void Sleep(MonoBehaviour mb) {
			if (!mb.onEnabled) return;
			mb.onEnabled = false;
			Call(mb, "OnDisable");
		}

		// The object's active-in-hierarchy state changed: Awake/OnEnable or OnDisable below it.
		internal static void Propagate(GameObject g, bool active) {
			if (Sleeping(g)) return;
			foreach (Component c in g.comps.ToArray()) {
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (active) { Wake(mb); continue; }
				Sleep(mb);
				coroutines.ForEach(co => { if (co.owner == mb) co.done = true; });
			}
			foreach (Transform k in g.transform.kids.ToArray()) {
				if (k.gameObject.activeSelf) Propagate(k.gameObject, active);
			}
		}

		static void StartIfNeeded(MonoBehaviour mb) {
			if (mb.started || !mb.onEnabled || mb.destroyed || !mb.isActiveAndEnabled) return;
			mb.started = true;
			Call(mb, "Start");
		}

		static void Dispatch(string message) {
			foreach (MonoBehaviour mb in Live<MonoBehaviour>()) {
				if (!mb.onEnabled || !mb.isActiveAndEnabled || FindMethod(mb.GetType(), message, new object[0]) == null) continue;
				if (message == "LateUpdate" && !mb.started) continue;
				StartIfNeeded(mb);
				if (!mb.destroyed && mb.isActiveAndEnabled) Call(mb, message);
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) {
			invokes.Add(new InvokeEntry { mb = mb, name = name, at = Time.now + time, repeat = repeat });
		}

		static void RunInvokes() {
			var due = invokes.FindAll(i => i.at <= Time.now + 1e-6);
			due.Sort((a, b) => a.at.CompareTo(b.at));
			foreach (InvokeEntry e in due) {
				if (!invokes.Contains(e)) continue;
				if (e.mb == null) { invokes.Remove(e); continue; }
				if (e.repeat > 0) e.at += e.repeat; else invokes.Remove(e);
				Call(e.mb, e.name);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c) {
			try {
				if (!c.routine.MoveNext()) { c.done = true; return; }
			} catch (Exception e) {
				c.done = true;
				Debug.LogException(e);
				return;
			}
			object w = c.routine.Current;
			c.wait = w;
			c.frame = Time.frameCount;
			c.endOfFrame = w is WaitForEndOfFrame;
			c.inEnd = endPhase;
			if (w is WaitForSeconds) c.until = Time.now + ((WaitForSeconds)w).seconds;
			if (w is IEnumerator) c.wait = StartCoroutine(c.owner, (IEnumerator)w);
		}

		static bool Ready(Coroutine c) {
			if (c.endOfFrame) return endPhase && (c.frame < Time.frameCount || !c.inEnd);
			if (endPhase) return false;
			if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
			if (c.frame >= Time.frameCount) return false;
			if (c.wait is WaitForSeconds) return Time.now + 1e-6 >= c.until;
			return true;
		}

		static void RunCoroutines() {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.owner == null) { c.done = true; continue; }
				if (Ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Destroy ----

		internal static void ScheduleDestroy(Object o, float t) {
			if (o == null) return;
			toDestroy.Add(new KeyValuePair<Object, double>(o, Time.now + t));
		}

		static void FlushDestroy() {
			for (int guard = 0; guard < 100; guard++) {
				var due = toDestroy.FindAll(p => p.Value <= Time.now + 1e-6);
				if (due.Count == 0) break;
				toDestroy.RemoveAll(p => p.Value <= Time.now + 1e-6);
				foreach (var p in due) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object o) {
			if (o == null) return;
			var g = o as GameObject;
			if (g != null) {
				var tree = new List<GameObject>();
				Subtree(g, tree);
				foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour) Sleep((MonoBehaviour)c);
				foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) {
					var mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				}
				foreach (GameObject x in tree) {
					x.destroyed = true;
					foreach (Component c in x.comps) c.destroyed = true;
				}
				if (g.transform.par != null) g.transform.par.kids.Remove(g.transform);
				objects.RemoveAll(x => x.destroyed);
				comps.RemoveAll(c => c.destroyed);
				colliders.RemoveAll(c => c.destroyed);
				return;
			}
			var comp = o as Component;
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			if (comp != null) {
				var mb = comp as MonoBehaviour;
				if (mb != null) { Sleep(mb); if (mb.awoken) Call(mb, "OnDestroy"); }
				comp.go.comps.Remove(comp);
				comps.Remove(comp);
				colliders.Remove(comp as Collider);
			}
			o.destroyed = true;
		}

		internal static void Subtree(GameObject g, List<GameObject> into) {
			into.Add(g);
			foreach (Transform k in g.transform.kids) Subtree(k.gameObject, into);
		}

		// ---- scenes ----

		internal static void LoadScene(string name) {
			if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered with Engine.RegisterScene.");
			if (inFrame) pendingScene = name; else LoadNow(name);
		}

		static void LoadNow(string name) {
			foreach (GameObject g in objects.ToArray()) {
				if (!g.destroyed && g.transform.par == null && !g.keep) DestroyNow(g);
			}
			building = true;
			try {
				scenes[name]();
			} catch (Exception e) {
				Debug.LogException(e);
			} finally {
				building = false;
			}
			var made = objects.FindAll(g => g.pendingBuild && !g.destroyed);
			FillBlanks(made);
			foreach (GameObject g in made) g.pendingBuild = false;
			foreach (GameObject g in made) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			}
		}

		// ---- filling serialized fields, as a scene file would have held them ----

		static bool IsEngineType(Type t) {
			return t.Assembly == typeof(Object).Assembly && t.Namespace != null
				&& (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "MK.Glow");
		}

		internal static List<FieldInfo> SerializedFields(Type t) {
			var l = new List<FieldInfo>();
			for (; t != null && !Cloner.IsBookkeeping(t) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) l.Add(f);
				}
			}
			return l;
		}

		static void FillBlanks(List<GameObject> made) {
			foreach (GameObject g in made) foreach (Component c in g.comps.ToArray()) Fill(c, made, 0);
		}

		static void Fill(Component c, List<GameObject> made, int depth) {
			foreach (FieldInfo f in SerializedFields(c.GetType())) {
				Type t = f.FieldType;
				if (f.GetValue(c) != null) continue;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (Cloner.IsPlainSerializable(t) && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
				else if (!typeof(Object).IsAssignableFrom(t)) continue;
				else if (!IsEngineType(t)) f.SetValue(c, FirstOf(t, made));
				else if (depth < 2) f.SetValue(c, Blank(c.gameObject, f.Name, t, made, depth));
			}
		}

		static Object FirstOf(Type t, List<GameObject> made) {
			foreach (GameObject g in made) foreach (Component c in g.comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		static Object Blank(GameObject owner, string name, Type t, List<GameObject> made, int depth) {
			if (t == typeof(Texture)) t = typeof(Texture2D);
			if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)) {
				if (t.IsAbstract) return null;
				var asset = (Object)Activator.CreateInstance(t, true);
				asset.name = name;
				return asset;
			}
			if (t == typeof(Collider)) t = typeof(BoxCollider);
			if (t == typeof(Renderer)) t = typeof(MeshRenderer);
			if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			var child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			if (owner.transform is RectTransform) child.Rect();
			if (t == typeof(GameObject)) return child;
			Component c = child.GetComponent(t) ?? child.Attach(t);
			if (c is Collider) ((Collider)c).enabled = false;
			if (c is Rigidbody) ((Rigidbody)c).isKinematic = true;
			foreach (Component x in child.comps.ToArray()) Fill(x, made, depth + 1);
			return c;
		}
	}

	public static class Time {
		internal const float fixedDeltaTime = 0.02f;
		internal static double now, fixedNow;
		internal static float delta;
		internal static int frameCount;
		internal static bool inFixed;
		public static float time { get { return (float)(inFixed ? fixedNow : now); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
		public static float timeScale = 1;
		public static float realtimeSinceStartup { get; internal set; }
		internal static void Reset() {
			now = fixedNow = 0;
			delta = realtimeSinceStartup = 0;
			frameCount = 0;
			timeScale = 1;
			inFixed = false;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public class Logger {
		public bool logEnabled = true;
	}

	public static class Debug {
		public static readonly Logger unityLogger = new Logger();
		public static void Log(object message) { Emit(message, LogType.Log); }
		public static void LogWarning(object message) { Emit(message, LogType.Warning); }
		public static void LogError(object message) { Emit(message, LogType.Error); }
		public static void LogException(Exception e) { Send(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		static void Emit(object message, LogType type) {
			string s = message == null ? "Null" : message.ToString();
			if (unityLogger.logEnabled) Send(s, type == LogType.Log ? "" : Environment.StackTrace, type);
			else if (Engine.Log != null) Engine.Log(s, "", type);
		}
		internal static void Send(string condition, string stackTrace, LogType type) {
			if (Engine.Log != null) Engine.Log(condition, stackTrace, type);
			Application.LogCallback cb = Application.callbacks;
			if (cb == null) return;
			foreach (Application.LogCallback one in cb.GetInvocationList()) {
				try { one(condition, stackTrace, type); } catch (Exception e) {
					if (Engine.Log != null) Engine.Log("Exception in a log callback: " + e.Message, e.StackTrace ?? "", LogType.Exception);
				}
			}
		}
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13 }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback callbacks;
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
		public static void RegisterLogCallback(LogCallback handler) { callbacks = handler; }
		public static void OpenURL(string url) { }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	// Prefabs the host registered under their path; any other asset is a blank one named after the
	// path, the same object each time.
	public static class Resources {
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object {
			GameObject p;
			if (typeof(T) == typeof(GameObject)) return Engine.prefabs.TryGetValue(path, out p) ? (T)(Object)p : null;
			string key = typeof(T).FullName + ":" + path;
			Object o;
			if (!cache.TryGetValue(key, out o)) {
				o = (Object)Activator.CreateInstance(typeof(T) == typeof(Texture) ? typeof(Texture2D) : typeof(T), true);
				o.name = Path.GetFileName(path);
				cache[key] = o;
			}
			return (T)o;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// At the end of the current frame (at once when called between frames).
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}
