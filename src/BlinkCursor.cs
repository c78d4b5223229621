/*
 * Makes a mesh's white material pulse by moving its alpha between about 0 and 0.8.
 */
using UnityEngine;

public class BlinkCursor : MonoBehaviour {
	Material myMat;
	float alp;
	bool isup;

	void Start() {
		myMat = GetComponent<MeshRenderer>().material;
	}

	void Update() {
		if (alp < 0.01) {
			isup = true;
		} else if (alp > 0.8) {
			isup = false;
		}
		if (isup) {
			// The step is 0.01 per frame, so the blink speed depends on frame rate.
			alp += 0.01f;
		} else {
			alp -= 0.01f;
		}
		myMat.color = new Color(1, 1, 1, alp);
	}
}
