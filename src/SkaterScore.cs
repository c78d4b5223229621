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

	// Finds the Skater; everything 0.
	public void Init () {
	}

	// A jump with trick t (also a grind): CurrentScore = t.Score with its bonus steps (player:
	// |Tricks[ID]| - 1 - DBTrick.GetMinusNum() steps of 10%; bots: t.Score).
	public void SetTrick (TrickInfo t) {
	}

	// Degrees turned this step (sign = direction); isFlip: around the board's right axis, else
	// around up. Whole turns raise the bonus.
	public void SetSpin (float degree, bool isFlip) {
	}

	// Landing: sets CurrentBonus, IsSmooth and CurrentScore (points x bonus); 0 after a fall.
	public void EndTrick () {
	}

	// Adds CurrentScore to Sum and, while OnBattle, to TotalScoreBattle.
	public void PutScore () {
	}

	// Clears the trick: CurrentScore 0, CurrentBonus 1, spins 0 (after PutScore and on a fall).
	public void Reset () {
	}

	// "GO" of a battle: TotalScoreBattle = 0, OnBattle = true (every skater).
	public void StartAttackBattle () {
	}

	// End of a battle: OnBattle = false.
	public void EndAttack () {
	}

	// A remote client sent its skater's battle total sc.
	public void ReceivePeerScore (float sc) {
	}
}
