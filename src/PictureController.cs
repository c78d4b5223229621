using UnityEngine;

/// <summary>
/// Takes the pictures that others see: the skater's face and the park thumbnail.
/// </summary>
public class PictureController : MonoBehaviour {

	// UIController.CaptureFace, with the camera on the face: captures a square face picture and
	// uploads it (Connect.SaveImage "face"); UIController releases the skater 0.5 s later.
	public void TakeFace () {
	}

	// UIEditPark after the park was released: captures the park view as its thumbnail and uploads
	// it (Connect.SaveImage "park").
	public void TakePark () {
	}
}
