// Stand-in for the game engine's object model: Object (names, Destroy, Instantiate as a deep copy
// of an object tree, the engine's "destroyed equals null"), GameObject, Component, Behaviour,
// MonoBehaviour (Invoke, coroutines) and the yield instructions. Real: the frame loop in
// Engine.cs drives the lifecycle messages found here by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Imitates the engine's object model: a GameObject owns a list of components headed by its
	/// Transform, and objects built outside a prefab are registered in Engine's lists, which
	/// find-calls and the lifecycle calls (Wake, Sleep, Propagate) go through. Instantiate builds
	/// the copy tree under Engine.suspend, records each source-to-copy pair in a map, then copies
	/// component fields through that map before activating the copy.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object {
		string objName = "";
		internal bool destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string n) { objName = n; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null, bn = (object)b == null;
			if (an && bn) return true;
			if (bn) return a.destroyed;
			if (an) return b.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		// Destroy takes effect at the end of the frame (or t seconds later).
		public static void Destroy(Object obj, float t = 0) { Engine.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		// The components of type T on active scene objects, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object {
			var l = new List<T>();
			// Only components are enumerated, so asking for GameObject gives an empty array in
			// this stub, unlike Unity, which returns the active GameObjects.
			foreach (Component c in Engine.Live<Component>()) if (c is T && c.go.activeInHierarchy) l.Add((T)(Object)c);
			return l.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return Clone(original, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return Clone(original, null, t => { t.position = position; t.rotation = rotation; });
		}

		static T Clone<T>(T original, Transform parent, Action<Transform> place) where T : Object {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component ? ((Component)(Object)original).gameObject : original as GameObject;
			if (src == null) {
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root;
			Engine.suspend++;
			try {
				root = CopyTree(src, map);
				foreach (var pair in map) {
					if (pair.Key is Component) Cloner.CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
				}
				root.name = src.name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, false);
				if (place != null) place(root.transform);
			} finally {
				Engine.suspend--;
			}
			if (root.activeInHierarchy) Engine.Propagate(root, true);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
			var dst = new GameObject(src.name);
			map[src] = dst;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.SetActive(src.activeSelf);
			if (src.transform is RectTransform) dst.Rect();
			Transform st = src.transform, dt = dst.transform;
			dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls;
			map[st] = dt;
			foreach (Component c in src.comps) {
				if (c is Transform) continue;
				Component n = dst.Attach(c.GetType());
				if (c is Behaviour) ((Behaviour)n).on = ((Behaviour)c).on;
				map[c] = n;
			}
			foreach (Transform ch in st.kids) CopyTree(ch.gameObject, map).transform.SetParent(dt, false);
			return dst;
		}
	}

	// Copies component fields for Instantiate: references to objects inside the copied tree are
	// pointed at their copies; lists and arrays are copied; [Serializable] project classes are
	// copied deep; delegates and other runtime-only values keep the new object's initial value.
	static class Cloner {
		static readonly object Keep = new object();

		internal static bool IsBookkeeping(Type t) {
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		internal static void CopyFields(object from, object to, Type t, Dictionary<Object, Object> map) {
			for (; t != null && t != typeof(object) && !IsBookkeeping(t); t = t.BaseType) {
				// Every non-readonly instance field is copied, private ones without SerializeField
				// included, unlike Unity, whose Instantiate carries over serialized fields only
				// and leaves the rest at their initial values.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly) continue;
					object v = Copy(f.GetValue(from), map);
					if (v != Keep) f.SetValue(to, v);
				}
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { Object c; return map.TryGetValue(o, out c) ? c : o; }
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Delegate) return Keep;
			Array a = v as Array;
			if (a != null) {
				Array n = (Array)a.Clone();
				if (!t.GetElementType().IsValueType) for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) { object c = Copy(e, map); l.Add(c == Keep ? e : c); }
				return l;
			}
			if (IsPlainSerializable(t)) {
				object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, t, map);
				return n;
			}
			return Keep;
		}

		internal static bool IsPlainSerializable(Type t) {
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		Transform tr;
		bool active = true;
		internal bool prefab, keep, pendingBuild;
		public int layer;
		string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			prefab = Engine.prefabDepth > 0;
			pendingBuild = Engine.building && !prefab;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			if (!prefab) { Engine.objects.Add(this); Engine.comps.Add(tr); }
		}
		public GameObject(string name, params Type[] components) : this(name) {
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.Propagate(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t) {
			Component c = Attach(t);
			if (c is MonoBehaviour) Engine.Wake((MonoBehaviour)c);
			return c;
		}
		internal Component Attach(Type t) {
			if (t == typeof(Transform)) return tr;
			if (t == typeof(RectTransform)) return Rect();
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			if (c is EventSystems.UIBehaviour && !(c is EventSystems.EventSystem)) Rect();
			if (!prefab) Engine.comps.Add(c);
			if (!prefab && c is Collider) Engine.colliders.Add((Collider)c);
			return c;
		}

		// Turns this object's Transform into a RectTransform (UI objects have one).
		internal RectTransform Rect() {
			var r = tr as RectTransform;
			if (r != null) return r;
			r = new RectTransform();
			r.go = this; r.lp = tr.lp; r.lr = tr.lr; r.ls = tr.ls; r.par = tr.par;
			r.kids.AddRange(tr.kids);
			foreach (Transform k in r.kids) k.par = r;
			if (tr.par != null) tr.par.kids[tr.par.kids.IndexOf(tr)] = r;
			comps[comps.IndexOf(tr)] = r;
			int i = Engine.comps.IndexOf(tr);
			if (i >= 0) Engine.comps[i] = r;
			tr = r;
			return r;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) {
			// Asking for a RectTransform turns this object's Transform into one in this stub,
			// unlike Unity, which gives null when the object has none.
			if (t == typeof(RectTransform)) return Rect();
			foreach (Component c in comps) if (t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() {
			var l = new List<T>();
			foreach (Component c in comps) if (c is T) l.Add((T)(object)c);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var l = new List<T>();
			Collect(this, includeInactive, l);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> l) {
			if (!inactive && !g.activeInHierarchy) return;
			foreach (Component c in g.comps) if (c is T) l.Add((T)(object)c);
			foreach (Transform k in g.tr.kids) Collect(k.gameObject, inactive, l);
		}
		public T GetComponentInParent<T>() {
			for (Transform t = tr; t != null; t = t.parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Among active scene objects; "a/b" looks up b below a root named a.
		public static GameObject Find(string name) {
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject g in Engine.objects) {
				if (g.destroyed || !g.activeInHierarchy || g.name != parts[0]) continue;
				if (parts.Length == 1) return g;
				Transform t = g.tr.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.FindAll(g => !g.destroyed && g.activeInHierarchy && g.tagName == tag).ToArray();
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } }
		internal override string GetName() { return go.name; }
		internal override void SetName(string n) { go.name = n; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		internal bool on = true;
		public bool enabled {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				var mb = this as MonoBehaviour;
				if (mb == null) return;
				if (value) Engine.Wake(mb); else Engine.Sleep(mb);
			}
		}
		public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnabled;

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.mb == this && i.name == methodName); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.mb == this && i.name == methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done, endOfFrame, inEnd;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// An operation that is already done when it is handed out (web requests run at once).
	public class AsyncOperation : YieldInstruction { }
}
