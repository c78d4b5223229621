using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Receives the animation events of the skater's model (on the model) and hands them to the
/// actions that Skater.SetReceiver sets.
/// </summary>
public class EventReceiver : MonoBehaviour {

	// The foot pushes in the PUSH animation.
	public UnityAction actPushKick;
	// The RANDING animation ended.
	public UnityAction actRandingEnd;
	// The RUNRANDING animation ended.
	public UnityAction actRunRandingEnd;
	// The FALLOVER animation ended.
	public UnityAction actFallOverEnd;
	// The COFFINRETURN animation ended.
	public UnityAction actCoffinEnd;

	// Animation event of the push clip: calls actPushKick if set.
	public void PushKick () {
		if (actPushKick != null)
			actPushKick ();
	}

	// Animation event at the end of the landing clip: calls actRandingEnd if set.
	public void RandingEnd () {
		if (actRandingEnd != null)
			actRandingEnd ();
	}

	// Animation event at the end of the run landing clip: calls actRunRandingEnd if set.
	public void RunRandingEnd () {
		if (actRunRandingEnd != null)
			actRunRandingEnd ();
	}

	// Animation event at the end of the fall clip: calls actFallOverEnd if set.
	public void FallOverEnd () {
		if (actFallOverEnd != null)
			actFallOverEnd ();
	}

	// Animation event at the end of the coffin return clip: calls actCoffinEnd if set.
	public void CoffinEnd () {
		if (actCoffinEnd != null)
			actCoffinEnd ();
	}
}
