using UnityEngine;

/// <summary>
/// Rail and edge grinds of one skater (on the skater, beside Skater). A grind starts when the board
/// touches a collider tagged "GrindCollider" in the air (the nose/tail NoseTailCol.IsTouched).
/// </summary>
public class SkaterGrind : MonoBehaviour {

	// NONE: not grinding. RAIL: on a rail. EDGE: on the edge of a box or ledge.
	public enum GrindType { NONE, RAIL, EDGE }

	// The grind going on; Skater sets NONE when it jumps off.
	public GrindType grindType = GrindType.NONE;
	// Seconds the grind keeps slowing the board after it; Skater sets 0 on a push or an ollie.
	public float railSlowTime;

	// Finds the Skater, its NoseTailCol children and the sparks.
	public void Init () {
	}

	// Every fixed step while grindType != NONE (Skater.FixedUpdate): keeps the board on the rail or
	// edge, moves it along, shows sparks; at the end of it grindType = NONE and the skater is in
	// the air. The grind trick is scored through SkaterScore.SetTrick.
	public void OnGrind () {
	}

	// Stops the spark effect (Skater.OllieBtnUp).
	public void StopSparks () {
	}

	// After a landing or a fall: forgets the rail of the last jump, so the next grind can start.
	public void ResetOneTrick () {
	}
}
