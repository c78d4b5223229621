// Stand-in for the standard assets' cross-platform input (on-screen joysticks as virtual axes):
// the host sets each axis by name; an axis never set reads 0.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput {
	public static class CrossPlatformInputManager {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static float GetAxisRaw(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		internal static void Reset() { axes.Clear(); }
	}
}
