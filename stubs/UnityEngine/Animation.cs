// Stand-in for the game engine's Animator, plain: one layer, states are names, no blending.
//
// The host gives an Animator its clips:
//   AnimationClip clip = animator.AddClip("ollie", 0.8f, false);   // state name, length (s), loops
//   clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "RandingEnd" });
// A state without a clip plays as a 1 s clip that does not loop and has no events.
// CrossFade switches at once (no blending) and plays the state from the normalizedTime given.
// Each frame after the coroutines the playing state advances by Time.deltaTime * speed / length in
// normalized time, which keeps growing past 1 (the whole part counts the loops). An event fires
// when playback passes its time (an event at 0 fires on the first frame): once for a clip that
// does not loop, on every pass for one that loops. It calls that function by name on every
// MonoBehaviour of the Animator's GameObject that has it.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class AnimationEvent {
		public float time;
		public string functionName;
	}

	public sealed class AnimationClip : Object {
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		internal float length = 1;
		internal bool isLooping;
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	public struct AnimatorStateInfo {
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour {
		public float speed = 1;
		List<AnimationClip> clips = new List<AnimationClip>();
		AnimationClip clip;
		float time;
		bool fresh;

		public AnimationClip AddClip(string state, float length = 1, bool loop = false) {
			clips.RemoveAll(c => c.name == state);
			var c = new AnimationClip { name = state, length = length, isLooping = loop };
			clips.Add(c);
			return c;
		}

		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) {
			clip = clips.Find(c => c.name == stateName) ?? new AnimationClip { name = stateName };
			time = normalizedTime;
			fresh = true;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo { normalizedTime = clip == null ? 0 : time };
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
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) if (!mb.destroyed) Engine.Call(mb, e.functionName);
		}
	}
}
