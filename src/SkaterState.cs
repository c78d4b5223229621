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
	// Lowest vertical speed seen at landing (Skater.Randing lowers it; SkaterScore reads it);
	// back to 0 when a jump starts.
	public float VelRandY;

	Animator animator;
	Skater skater;
	const float fadeTime = 0.1f;

	// Finds the Animator and the Skater above; state IDLE. Called again after a restart as bot.
	public void Init () {
		animator = GetComponent<Animator> ();
		skater = GetComponentInParent<Skater> ();
		ToState (State.IDLE, true);
	}

	// Goes to state s and plays its animation; the same state again is ignored unless isForce
	// (true after a landing or a model change). In battle the local skater's changes are sent with
	// Skater.SyncAnmation.
	public void ToState (State s, bool isForce) {
		if (s == state && !isForce)
			return;
		// The stick's riding moves only replace riding on the ground; crouch, air, landing, falls,
		// tiredness, the coffin and the run keep their state until their own end.
		if (isRidingMove (s) && !(isRidingMove (state) || state == State.IDLE))
			return;
		if (state == State.TIRED && s != State.IDLE && s != State.POSE)
			return;
		// A coffin jump lands back lying on the board.
		if (state == State.COFFINJUMP && s == State.RANDING)
			s = State.COFFIN;
		if (s != state && (s == State.OLLIE || s == State.AIR || s == State.RUNJUMP || s == State.COFFINJUMP))
			VelRandY = 0;
		state = s;
		string motion = GetMotionName (s);
		if (animator == null)
			animator = GetComponent<Animator> ();
		animator.CrossFade (motion, fadeTime, -1, 0);
		if (skater != null && !skater.IsOtherPeer && DB.instance.gameMode == DB.GameMode.BATTLE)
			skater.SyncAnmation (motion, fadeTime);
	}

	static bool isRidingMove (State s) {
		return s == State.PUSH || s == State.BRAKE || s == State.TURNRIGHT || s == State.TURNLEFT;
	}

	// The Animator state played for s: the trick and the grind by name, the others by the state's.
	string GetMotionName (State s) {
		if (s == State.OLLIE)
			return TrickName;
		if (s == State.GRIND)
			return GrindName;
		return s.ToString ();
	}

	// Stick released while riding: PUSH, BRAKE, TURNRIGHT, TURNLEFT go back to IDLE; others stay.
	public void ToDefault () {
		if (isRidingMove (state))
			ToState (State.IDLE, false);
	}

	// Cross-fades to the Animator state name over time seconds (a remote skater's animation, from
	// Skater.receiveAnimation).
	public void toCrossFade (string name, float time) {
		animator.CrossFade (name, time, -1, 0);
	}

	// Normalized time of the animation playing, 0 at its start, 1 at its end (UIGacha).
	public float GetClipTime () {
		return animator.GetCurrentAnimatorStateInfo (0).normalizedTime;
	}

	// true: freezes the animation for the face picture; false: plays on.
	public void StopForCapture (bool isStop) {
		animator.speed = isStop ? 0 : 1;
	}
}
