// Stand-in for the game engine's Animator, plain: one layer, states are names, no blending.
//
// The host gives an Animator its clips:
//   AnimationClip clip = animator.AddClip("ollie", 0.8f, false);   // state name, length (s), loops
//   clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "actRandingEnd" });
// A state without a clip plays as a 1 s clip that does not loop and has no events.
// Play/CrossFade switch at once (CrossFade does not blend); Play of the state already playing does
// not restart it unless a normalizedTime is given. Each frame after the coroutines the playing state
// advances by Time.deltaTime * speed / length in normalized time, which keeps growing past 1 (the
// whole part counts the loops). An event fires when playback passes its time (an event at 0 fires
// on the first frame): once for a clip that does not loop, on every pass for one that loops
// (clip.isLooping). It calls that function by name, with its parameter when the function takes
// one (string, int, float, an Object or the AnimationEvent), on every MonoBehaviour of the
// Animator's GameObject that has it.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class AnimationEvent {
		public float time;
		public string functionName;
		public string stringParameter;
		public int intParameter;
		public float floatParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object {
		readonly List<AnimationEvent> list = new List<AnimationEvent>();
		public float length = 1;
		public bool isLooping;
		public AnimationEvent[] events { get { return list.ToArray(); } }
		public void AddEvent(AnimationEvent e) { list.Add(e); }
	}

	public sealed class RuntimeAnimatorController : Object {
		internal List<AnimationClip> clips = new List<AnimationClip>();
		public AnimationClip[] animationClips { get { return clips.ToArray(); } }
	}

	public struct AnimatorStateInfo {
		internal string state;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool loop { get; internal set; }
		public bool IsName(string name) { return state == name; }
	}

	public class Animator : Behaviour {
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();
		string state;
		AnimationClip clip;
		float time;
		bool fresh;

		public AnimationClip AddClip(string state, float length = 1, bool loop = false) {
			runtimeAnimatorController.clips.RemoveAll(c => c.name == state);
			var c = new AnimationClip { name = state, length = length, isLooping = loop };
			runtimeAnimatorController.clips.Add(c);
			return c;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			if (stateName == state && float.IsNegativeInfinity(normalizedTime)) return;
			state = stateName;
			clip = runtimeAnimatorController.clips.Find(c => c.name == stateName) ?? new AnimationClip { name = stateName };
			time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
			fresh = true;
		}
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			Play(stateName, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			if (clip == null) return new AnimatorStateInfo { state = "", length = 1 };
			return new AnimatorStateInfo { state = state, normalizedTime = time, length = clip.length, loop = clip.isLooping };
		}

		internal void Advance(float dt) {
			if (clip == null) return;
			AnimationClip playing = clip;
			float from = fresh ? time - 1e-6f : time;
			fresh = false;
			time += dt * speed / (clip.length > 0 ? clip.length : 1);
			float to = time;
			foreach (AnimationEvent e in playing.events) {
				float at = e.time / (playing.length > 0 ? playing.length : 1);
				int first = playing.isLooping ? Mathf.CeilToInt(from - at) : 0, last = playing.isLooping ? Mathf.FloorToInt(to - at) : 0;
				for (int k = System.Math.Max(first, 0); k <= last; k++) {
					float p = k + at;
					if (p > from && p <= to) Fire(e);
					if (clip != playing || destroyed) return;
				}
			}
		}

		void Fire(AnimationEvent e) {
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) {
				System.Reflection.MethodInfo m = Engine.Methods(mb.GetType(), e.functionName).Find(x => x.GetParameters().Length <= 1);
				if (m == null || mb.destroyed) continue;
				var ps = m.GetParameters();
				if (ps.Length == 0) { Engine.Call(mb, e.functionName); continue; }
				System.Type t = ps[0].ParameterType;
				Engine.Call(mb, e.functionName, t == typeof(string) ? e.stringParameter : t == typeof(int) ? e.intParameter
					: t == typeof(float) ? e.floatParameter : t == typeof(AnimationEvent) ? (object)e : e.objectReferenceParameter);
			}
		}
	}
}
