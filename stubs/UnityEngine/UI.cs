// Stand-in for the game engine's UI widgets, events and event system, plain: widgets keep what is
// set and answer it back; nothing is drawn and no pointer is hit-tested (IsPointerOverGameObject
// is false). A Slider's value tells its onValueChanged when it changes, as in the engine; a
// Button's onClick is invoked by whoever presses it (the host). Text.preferredWidth is 7 units a
// character. EventSystem.current is the active EventSystem of the scene, if any.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		// a listener's exception is logged and the others still run, as the event system does
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) { try { a(); } catch (Exception e) { Debug.LogException(e); } } }
	}

	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) { try { a(arg0); } catch (Exception e) { Debug.LogException(e); } } }
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour {
		public static EventSystem current {
			get {
				foreach (EventSystem e in Engine.Live<EventSystem>()) if (e.isActiveAndEnabled) return e;
				return null;
			}
		}
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	public class PointerEventData {
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position;
	}

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";
		public float preferredWidth { get { return (text ?? "").Length * 7f; } }
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Button : UIBehaviour {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	// From 0 to 1.
	public class Slider : UIBehaviour {
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float val;
		public float value {
			get { return val; }
			set {
				float v = Mathf.Clamp01(value);
				if (v == val) return;
				val = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : UIBehaviour {
		public class SubmitEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		string txt = "";
		public string text { get { return txt; } set { txt = value ?? ""; } }
		public void ActivateInputField() { }
	}
}
