/*
 * Reports pointer press and release on a UI element through optional callbacks. It also records
 * how far the pointer moved between the two.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ButtonUD : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public Action ActBtnDown;
	public Action ActBtnUp;
	public Vector2 DistanceDrag;

	private Vector2 posDown;

	void Awake() {
	}

	public void OnPointerDown(PointerEventData eventData) {
		posDown = eventData.position;
		if (ActBtnDown != null) {
			ActBtnDown();
		}
	}
	public void OnPointerUp(PointerEventData eventData) {
		// The offset is in screen pixels and is set before ActBtnUp runs, so that callback can
		// read it.
		DistanceDrag = eventData.position - posDown;
		if (ActBtnUp != null) {
			ActBtnUp();
		}
	}
}
