using UnityEngine;

/// <summary>
/// Running on foot, board in hand (on the skater, beside Skater). Skater's own ground and air
/// handling is skipped while running, so the run keeps the body upright, moves it and lands it.
/// </summary>
public class SkaterRun : MonoBehaviour {

	// True from RunStart to RunEnd.
	public bool OnRun;

	// Running speed (m/s), turn of the body per fixed step per degree of stick, and the horizontal
	// speed kept per step with the stick released.
	const float runSpeed = 5f;
	const float turnRate = 1f / 25f;
	const float stopRate = 0.7f;

	Skater skater;
	// The plate (ground or park piece) under the runner's feet, null in the air.
	Transform stepPlate;

	// Finds the Skater.
	public void Init () {
		skater = GetComponent<Skater> ();
	}

	// UISkate's run button: gets off the board, OnRun = true, state RUN (RUNJUMP in the air, so
	// the jump going on still lands and scores).
	public void RunStart () {
		OnRun = true;
		Vector3 v = skater.Rigi.velocity;
		skater.Rigi.velocity = new Vector3 (0, v.y, 0);
		skater.Tra.rotation = Quaternion.Euler (0, skater.yy, 0);
		SkaterState.State s = skater.skst.state;
		if (s == SkaterState.State.OLLIE || s == SkaterState.State.AIR)
			skater.skst.ToState (SkaterState.State.RUNJUMP, false);
		else
			skater.skst.ToState (SkaterState.State.RUN, false);
	}

	// UISkate's back button: back on the board, OnRun = false, state IDLE.
	public void RunEnd () {
		OnRun = false;
		stepPlate = null;
		skater.skst.ToState (SkaterState.State.IDLE, false);
	}

	// Every fixed step while OnRun (Skater.FixedUpdate): moves by the stick (Skater.VecPush), RUN
	// while it is pushed, RUNWAIT when not; a run jump lands when it comes down on a plate.
	public void RunUpdate () {
		SkaterState skst = skater.skst;
		Rigidbody rb = skater.Rigi;
		Vector3 cob = skater.CenterOfBalance.position;
		RaycastHit hit;
		stepPlate = null;
		if (Physics.Raycast (cob, Vector3.down, out hit, cob.y - skater.Tra.position.y + 0.2f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
			stepPlate = hit.transform;

		if (skst.state == SkaterState.State.RUNJUMP) {
			if (stepPlate != null && rb.velocity.y < 0)
				skater.Randing ();
		} else if (skater.VecPush.magnitude > 0.1f) {
			// The body turns toward the stick and runs where it faces.
			skater.yy += Mathf.Atan2 (skater.VecPush.x, skater.VecPush.y) * Mathf.Rad2Deg * turnRate;
			Vector3 f = Quaternion.Euler (0, skater.yy, 0) * Vector3.forward * runSpeed * System.Math.Min (1f, skater.VecPush.magnitude);
			rb.velocity = new Vector3 (f.x, rb.velocity.y, f.z);
			if (skst.state != SkaterState.State.RUN)
				skst.ToState (SkaterState.State.RUN, false);
		} else {
			rb.velocity = new Vector3 (rb.velocity.x * stopRate, rb.velocity.y, rb.velocity.z * stopRate);
			if (skst.state != SkaterState.State.RUNWAIT && skst.state != SkaterState.State.RUNRANDING)
				skst.ToState (SkaterState.State.RUNWAIT, false);
		}
		skater.Tra.rotation = Quaternion.Euler (0, skater.yy, 0);
	}

	// Forgets the plate under the feet: the park's pieces were rebuilt (park change, leaving the
	// park editor).
	public void InitStepPlate () {
		stepPlate = null;
	}
}
