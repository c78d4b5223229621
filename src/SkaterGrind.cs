using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rail and edge grinds of one skater (on the skater, beside Skater). A grind starts when the board
/// touches a collider tagged "GrindCollider" in the air (the nose/tail NoseTailCol.IsTouched).
/// A grind collider is a box whose forward is along the rail (its length on z, its top the surface);
/// the edges of a box or ledge come in pairs "col" / "col (1)" (as SkaterAI reads them).
/// </summary>
public class SkaterGrind : MonoBehaviour {

	// NONE: not grinding. RAIL: on a rail. EDGE: on the edge of a box or ledge.
	public enum GrindType { NONE, RAIL, EDGE }

	// The grind going on; Skater sets NONE when it jumps off.
	public GrindType grindType = GrindType.NONE;
	// Seconds the grind keeps slowing the board after it; Skater sets 0 on a push or an ollie.
	public float railSlowTime;

	// How far (m) from the rail's top line the board may be to catch it, the slowing on the rail
	// (m/s per second), the speed below which the board drops off and the time it slows after.
	const float catchSide = 0.8f;
	const float catchUp = 1.0f;
	const float catchDown = 0.4f;
	const float friction = 1.0f;
	const float minSpeed = 1.0f;
	const float slowAfter = 0.5f;

	Skater skater;
	NoseTailCol[] noseTails;
	ParticleSystem sparks;
	Transform rail;
	Transform lastRail;
	Vector3 dir;
	// Where OnGrind put the board last; moved far from it (a return or a warp), the grind ends.
	Vector3 posOnRail;
	float along;
	float speed;
	int cntTrick;

	// Finds the Skater, its NoseTailCol children and the sparks.
	public void Init () {
		skater = GetComponent<Skater> ();
		noseTails = GetComponentsInChildren<NoseTailCol> (true);
		Transform tr = transform.Find ("sparks");
		if (tr != null)
			sparks = tr.GetComponent<ParticleSystem> ();
		grindType = GrindType.NONE;
		rail = null;
		lastRail = null;
		railSlowTime = 0;
	}

	void FixedUpdate () {
		if (skater == null || skater.skst == null)
			return;
		// Skater set NONE: it jumped off the rail.
		if (rail != null && grindType == GrindType.NONE)
			leave (false);
		if (railSlowTime > 0) {
			railSlowTime -= Time.deltaTime;
			skater.Rigi.velocity = new Vector3 (skater.Rigi.velocity.x * 0.98f, skater.Rigi.velocity.y, skater.Rigi.velocity.z * 0.98f);
		}
		if (grindType == GrindType.NONE && isTouched () && skater.Rigi.velocity.y < 0.5f
			&& (skater.skst.state == SkaterState.State.OLLIE || skater.skst.state == SkaterState.State.AIR))
			catchRail ();
	}

	bool isTouched () {
		foreach (NoseTailCol n in noseTails)
			if (n.IsTouched)
				return true;
		return false;
	}

	// The grind collider's centre line on its top, its half length and its axis.
	static void railLine (Transform t, out Vector3 top, out Vector3 axis, out float half) {
		BoxCollider box = t.GetComponent<BoxCollider> ();
		Vector3 size = box != null ? box.size : Vector3.one;
		Vector3 center = box != null ? box.center : Vector3.zero;
		Vector3 s = t.lossyScale;
		top = t.TransformPoint (center) + t.up * (size.y * 0.5f * Mathf.Abs (s.y));
		axis = t.forward;
		half = size.z * 0.5f * Mathf.Abs (s.z);
	}

	void catchRail () {
		Vector3 p = skater.Tra.position;
		Transform best = null;
		float bestDis = float.MaxValue;
		foreach (GameObject go in GameObject.FindGameObjectsWithTag ("GrindCollider")) {
			Transform t = go.transform;
			if (t == lastRail)
				continue;
			Vector3 top, axis;
			float half;
			railLine (t, out top, out axis, out half);
			float a = Vector3.Dot (p - top, axis);
			if (Mathf.Abs (a) > half)
				continue;
			Vector3 d = p - (top + axis * a);
			float side = new Vector3 (d.x, 0, d.z).magnitude;
			if (side > catchSide || d.y > catchUp || d.y < -catchDown)
				continue;
			if (d.magnitude < bestDis) {
				bestDis = d.magnitude;
				best = t;
			}
		}
		if (best != null)
			startGrind (best);
	}

	void startGrind (Transform t) {
		Vector3 top, axis;
		float half;
		railLine (t, out top, out axis, out half);
		rail = t;
		lastRail = t;
		along = Vector3.Dot (skater.Tra.position - top, axis);
		posOnRail = top + axis * along;
		skater.Tra.position = posOnRail;
		Vector3 vel = skater.Rigi.velocity;
		dir = Vector3.Dot (vel, axis) >= 0 ? axis : -axis;
		speed = System.Math.Max (Mathf.Abs (Vector3.Dot (new Vector3 (vel.x, 0, vel.z), axis)), minSpeed * 3);
		grindType = t.parent != null && t.parent.Find ("col (1)") != null ? GrindType.EDGE : GrindType.RAIL;

		TrickInfo trick = pickTrick ();
		if (trick != null) {
			skater.skst.GrindName = trick.MotionName;
			skater.score.SetTrick (trick);
			if (!skater.IsAi)
				skater.skeui.SetTrick (trick, skater.score.CurrentScore);
		}
		skater.skst.ToState (SkaterState.State.GRIND, false);
		OnGrind ();
	}

	// The player grinds the grind tricks that are on in turn; a bot any grind trick.
	TrickInfo pickTrick () {
		DBTrick db = DB.instance.dbTrick;
		List<TrickInfo> list = new List<TrickInfo> ();
		foreach (TrickInfo ti in db.TrickInfoes) {
			if (ti.Type == TrickInfo.TrickType.GRIND && (skater.IsAi || db.Tricks [ti.ID] > 0))
				list.Add (ti);
		}
		if (list.Count == 0)
			return null;
		if (skater.IsAi)
			return list [Random.Range (0, list.Count)];
		return list [cntTrick++ % list.Count];
	}

	// Every fixed step while grindType != NONE (Skater.FixedUpdate): keeps the board on the rail or
	// edge, moves it along, shows sparks; at the end of it grindType = NONE and the skater is in
	// the air. The grind trick is scored through SkaterScore.SetTrick.
	public void OnGrind () {
		if (rail == null || Vector3.Distance (skater.Tra.position, posOnRail) > 1f) {
			leave (true);
			return;
		}
		Vector3 top, axis;
		float half;
		railLine (rail, out top, out axis, out half);
		float sign = Vector3.Dot (dir, axis) >= 0 ? 1 : -1;
		dir = axis * sign;
		// Slows by friction and follows the slope of the rail.
		speed -= (friction + Physics.gravity.magnitude * dir.y) * Time.deltaTime;
		along += sign * speed * Time.deltaTime;
		if (Mathf.Abs (along) > half || speed < minSpeed) {
			leave (true);
			return;
		}
		posOnRail = top + axis * along;
		skater.Tra.position = posOnRail;
		skater.Rigi.velocity = dir * speed;
		Quaternion q = Quaternion.LookRotation (dir, Vector3.up);
		skater.Tra.rotation = q;
		skater.yy = q.eulerAngles.y;
		if (sparks != null && !sparks.isPlaying)
			sparks.Play ();
	}

	// Off the rail; at its end or when too slow the board drops on in the air and slows a while.
	void leave (bool isEnd) {
		rail = null;
		StopSparks ();
		if (!isEnd)
			return;
		grindType = GrindType.NONE;
		railSlowTime = slowAfter;
		if (skater.skst.state == SkaterState.State.GRIND)
			skater.skst.ToState (SkaterState.State.AIR, false);
	}

	// Stops the spark effect (Skater.OllieBtnUp).
	public void StopSparks () {
		if (sparks != null)
			sparks.Stop ();
	}

	// After a landing or a fall: forgets the rail of the last jump, so the next grind can start.
	public void ResetOneTrick () {
		lastRail = null;
	}
}
