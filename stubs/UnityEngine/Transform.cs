// Stand-in for the game engine's Transform hierarchy and RectTransform. Real: local position,
// rotation and scale per object, world values composed up the parent chain (scale without
// skew), Find by child name or "a/b" path, reparenting that keeps the world pose.
// RectTransform is plain: anchoredPosition is the local x/y, sizeDelta is kept as set.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		// bumped by every change to any transform; physics keeps world shapes while it stands
		internal static int epoch;

		public Transform parent { get { return par; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.par != null) t = t.par; return t; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int i) { return kids[i]; }
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			epoch++;
			if (par != null) par.kids.Remove(this);
			par = p;
			if (p != null) p.kids.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 s = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
			}
			if (was != go.activeInHierarchy) Engine.Propagate(go, !was);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 localPosition { get { return lp; } set { lp = value; epoch++; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; epoch++; } }
		public Vector3 localScale { get { return ls; } set { ls = value; epoch++; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } }
		public Vector3 position {
			get { return par == null ? lp : par.TransformPoint(lp); }
			set { localPosition = par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return par == null ? lr : par.rotation * lr; }
			set { localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = lp + lr * Vector3.Scale(ls, p);
			return par == null ? local : par.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 l = (par == null ? p : par.InverseTransformPoint(p)) - lp;
			l = Quaternion.Inverse(lr) * l;
			return new Vector3(Div(l.x, ls.x), Div(l.y, ls.y), Div(l.z, ls.z));
		}

		// By direct child name, or a "a/b" path below this one; inactive children count.
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform k in t.kids) if (k.name == part) { next = k; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d);
		}
		// about the object's own axes
		public void Rotate(float x, float y, float z) { localRotation = lr * Quaternion.Euler(x, y, z); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		// along the object's own axes
		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
	}

	public sealed class RectTransform : Transform {
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition {
			get { return new Vector2(lp.x, lp.y); }
			set { localPosition = new Vector3(value.x, value.y, lp.z); }
		}
	}
}
