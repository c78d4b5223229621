using UnityEngine;

/// <summary>
/// Points of one skater: the trick in the air, the landing, the sum for EX and the battle total
/// (on the skater, beside Skater).
/// </summary>
public class SkaterScore : MonoBehaviour {

	// Points of the trick going on (UISkate shows it on the jump and, with the bonus, on landing).
	public float CurrentScore;
	// Multiplier of the landed trick from its spins and combo, 1 or more (shown "x 1.26").
	public float CurrentBonus = 1f;
	// The landing was clean (upright, soft): UISkate shows the smooth mark.
	public bool IsSmooth;
	// Points landed since the last EX conversion (Skater sets 0 after DB.AddEx or a park change).
	public float Sum;
	// True between StartAttackBattle and EndAttack: landed points go to TotalScoreBattle.
	public bool OnBattle;
	// Battle total; for a remote skater the last total it sent (ReceivePeerScore).
	public float TotalScoreBattle;

	// Bonus per half turn (180 degrees) around either axis, per extra trick of a combo (a grind and
	// the jumps around it) and for a smooth landing.
	const float bonusHalfTurn = 0.25f;
	const float bonusCombo = 0.1f;
	const float bonusSmooth = 0.1f;
	// A landing is smooth when falling slower than this (m/s) with the board within 30 degrees of
	// upright.
	const float smoothVelY = 8f;
	const float smoothUpY = 0.866f;

	Skater skater;
	float degSide;
	float degFlip;
	int numTricks;

	// Finds the Skater; everything 0.
	public void Init () {
		skater = GetComponent<Skater> ();
		Reset ();
		IsSmooth = false;
		Sum = 0;
		OnBattle = false;
		TotalScoreBattle = 0;
	}

	// A jump with trick t (also a grind): adds t.Score with its bonus steps (player:
	// |Tricks[ID]| - 1 steps of 10%, less DBTrick.GetMinusNum() for an air trick, as UITrickBar
	// shows it; bots: t.Score).
	public void SetTrick (TrickInfo t) {
		int add = 0;
		int[] tricks = DB.instance.dbTrick.Tricks;
		if (!skater.IsAi && t.ID < tricks.Length) {
			add = System.Math.Max (0, Mathf.Abs (tricks [t.ID]) - 1);
			if (t.Type == TrickInfo.TrickType.AIR || t.Type == TrickInfo.TrickType.NOLLIE)
				add -= System.Math.Max (0, DB.instance.dbTrick.GetMinusNum ());
		}
		CurrentScore += Mathf.RoundToInt (t.Score * (1f + add * .1f));
		numTricks++;
	}

	// Degrees turned this step (sign = direction); isFlip: around the board's right axis, else
	// around up. Each half turn raises the bonus.
	public void SetSpin (float degree, bool isFlip) {
		if (isFlip)
			degFlip += Mathf.Abs (degree);
		else
			degSide += Mathf.Abs (degree);
	}

	// Landing: sets CurrentBonus, IsSmooth and CurrentScore (points x bonus); 0 after a fall.
	public void EndTrick () {
		IsSmooth = skater.skst.VelRandY > -smoothVelY && skater.Tra.up.y > smoothUpY;
		int halfTurns = Mathf.FloorToInt (degSide / 180f) + Mathf.FloorToInt (degFlip / 180f);
		CurrentBonus = 1f + halfTurns * bonusHalfTurn + System.Math.Max (0, numTricks - 1) * bonusCombo;
		if (IsSmooth)
			CurrentBonus += bonusSmooth;
		CurrentScore = Mathf.Round (CurrentScore * CurrentBonus);
	}

	// Adds CurrentScore to Sum and, while OnBattle, to TotalScoreBattle, which re-sorts the live
	// ranking.
	public void PutScore () {
		Sum += CurrentScore;
		if (OnBattle) {
			TotalScoreBattle += CurrentScore;
			skater.battleManager.ReList ();
		}
	}

	// Clears the trick: CurrentScore 0, CurrentBonus 1, spins 0 (after PutScore and on a fall).
	// IsSmooth stays: Skater reads it after the reset for the landing sound.
	public void Reset () {
		CurrentScore = 0;
		CurrentBonus = 1f;
		degSide = 0;
		degFlip = 0;
		numTricks = 0;
	}

	// "GO" of a battle: TotalScoreBattle = 0, OnBattle = true (every skater).
	public void StartAttackBattle () {
		TotalScoreBattle = 0;
		OnBattle = true;
	}

	// End of a battle: OnBattle = false.
	public void EndAttack () {
		OnBattle = false;
	}

	// A remote client sent its skater's battle total sc.
	public void ReceivePeerScore (float sc) {
		TotalScoreBattle = sc;
		skater.battleManager.ReList ();
	}
}
