using UnityEngine;

/// <summary>
/// The skater's motion state and its animations (on the skater's model, beside its Animator and
/// EventReceiver; Skater gets it with SkaterEdit.GetComponentByModel).
/// </summary>
public class SkaterState : MonoBehaviour {

	// OLLIE plays TrickName, GRIND plays GrindName; RANDING, RUNRANDING, FALLOVER, COFFIN (its end)
	// and the push kick end through EventReceiver's animation events.
	public enum State {
		IDLE, PUSH, CROUCH, OLLIE, AIR, RANDING, FALLOVER, TIRED, TURNRIGHT, TURNLEFT, BRAKE, GRIND,
		POSE, RUN, RUNWAIT, RUNEND, RUNJUMP, RUNRANDING, COFFIN, COFFINJUMP, COFFINRETURN
	}

	// The current state (IDLE after Init).
	public State state;
	// Animator state of the air trick to play on OLLIE (TrickInfo.MotionName).
	public string TrickName = "Ollie";
	// Animator state of the grind to play on GRIND.
	public string GrindName = "";
	// Lowest vertical speed seen at landing (Skater.Randing lowers it; SkaterScore may read it);
	// back to 0 when a jump starts.
	public float VelRandY;

	// Finds the Animator and the Skater above; state IDLE. Called again after a restart as bot.
	public void Init () {
	}

	// Goes to state s and plays its animation; the same state again is ignored unless isForce
	// (true after a landing or a model change). In battle the local skater's changes are sent with
	// Skater.SyncAnmation.
	public void ToState (State s, bool isForce) {
	}

	// Stick released while riding: PUSH, BRAKE, TURNRIGHT, TURNLEFT go back to IDLE; others stay.
	public void ToDefault () {
	}

	// Cross-fades to the Animator state name over time seconds (a remote skater's animation, from
	// Skater.receiveAnimation).
	public void toCrossFade (string name, float time) {
	}

	// Normalized time of the animation playing, 0 at its start, 1 at its end (UIGacha).
	public float GetClipTime () {
		throw new System.NotImplementedException ();
	}

	// true: freezes the animation for the face picture; false: plays on.
	public void StopForCapture (bool isStop) {
	}
}
