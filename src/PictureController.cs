using System.Collections;
using UnityEngine;

/// <summary>
/// Takes the pictures that others see: the skater's face and the park thumbnail.
/// </summary>
public class PictureController : MonoBehaviour {

	// UIController.CaptureFace, with the camera on the face: captures a square face picture and
	// uploads it (Connect.SaveImage "face"); UIController releases the skater 0.5 s later.
	public void TakeFace () {
		int size = Screen.height / 2;
		StartCoroutine (capture ("face", new Rect ((Screen.width - size) / 2, (Screen.height - size) / 2, size, size)));
	}

	// UIEditPark after the park was released: captures the park view as its thumbnail and uploads
	// it (Connect.SaveImage "park").
	public void TakePark () {
		StartCoroutine (capture ("park", new Rect (0, 0, Screen.width, Screen.height)));
	}

	// Reads the screen area once the frame is drawn and uploads it as png. No answer is awaited.
	IEnumerator capture (string kind, Rect area) {
		yield return new WaitForEndOfFrame ();
		Texture2D tex = new Texture2D ((int)area.width, (int)area.height);
		tex.ReadPixels (area, 0, 0);
		tex.Apply ();
		DB.instance.connect.SaveImage (kind, tex.EncodeToPNG (), null, null);
	}
}
