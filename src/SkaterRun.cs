using UnityEngine;

/// <summary>
/// Running on foot, board in hand (on the skater, beside Skater).
/// </summary>
public class SkaterRun : MonoBehaviour {

	// True from RunStart to RunEnd.
	public bool OnRun;

	// Finds the Skater.
	public void Init () {
	}

	// UISkate's run button: gets off the board, OnRun = true, state RUN.
	public void RunStart () {
	}

	// UISkate's back button: back on the board, OnRun = false, state IDLE.
	public void RunEnd () {
	}

	// Every fixed step while OnRun (Skater.FixedUpdate): moves by the stick (Skater.VecPush), RUN
	// while it is pushed, RUNWAIT when not.
	public void RunUpdate () {
	}

	// Resets the run mode's step plates of the park (park change, leaving the park editor).
	public void InitStepPlate () {
	}
}
