// Stand-in for the game engine's UI widgets, events and event system, plain: widgets keep what is
// set and answer it back; nothing is drawn and no pointer is hit-tested. A Slider's value and an
// InputField's text tell their onValueChanged when they change, as in the
// engine; a Button's onClick is invoked by whoever presses it (the host). Text.preferredWidth is
// length * fontSize * 0.5. EventSystem.current is the active EventSystem of the scene, if any.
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
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) { try { a(arg0); } catch (Exception e) { Debug.LogException(e); } } }
	}
}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour {
		// set by the host: whether the pointer is over a UI object
		public bool pointerOverGameObject;
		public static EventSystem current {
			get {
				foreach (EventSystem e in Engine.Live<EventSystem>()) if (e.isActiveAndEnabled) return e;
				return null;
			}
		}
		public bool IsPointerOverGameObject() { return pointerOverGameObject; }
		public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }
	}

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public string text = "";
		public int fontSize = 14;
		public float preferredWidth { get { return (text ?? "").Length * fontSize * 0.5f; } }
	}

	public class Image : MaskableGraphic {
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Selectable : UIBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue, maxValue = 1;
		float val;
		public float value {
			get { return val; }
			set {
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == val) return;
				val = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable {
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string txt = "";
		public string text {
			get { return txt; }
			set { string v = value ?? ""; if (v == txt) return; txt = v; onValueChanged.Invoke(v); }
		}
		public void ActivateInputField() { }
	}
}
