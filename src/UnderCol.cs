/*
 * Under the skater, this trigger forces a landing when the skater is in an ollie, air, run-jump or
 * coffin-jump state and touches Ground, Jib or JibChild. The check runs on entry and then on every
 * 31st stay callback.
 */
using UnityEngine;

public class UnderCol : MonoBehaviour
{
	[SerializeField]
	private Skater skater;

	private int frameSpan = 0;
	
	void OnTriggerEnter(Collider other)
	{
		checkRand(other);
	}
	void OnTriggerStay(Collider other)
	{
		// A single counter serves all overlapping colliders, so the 31-call cadence counts stay
		// calls from all of them together.
		frameSpan++;
		if (frameSpan > 30) {
			frameSpan = 0;
			checkRand(other);
		}
	}

	void checkRand(Collider other)
	{
		// ライバルがトリック後に地面で着地処理が行われない問題
		// こういうコードは荒いので、なるべくならこうしたくなかったが・・・
		if (skater.skst.state == SkaterState.State.OLLIE ||
			skater.skst.state == SkaterState.State.AIR ||
			skater.skst.state == SkaterState.State.RUNJUMP ||
			skater.skst.state == SkaterState.State.COFFINJUMP) {
			if (other.gameObject.tag == "Ground" || other.gameObject.tag == "Jib" || other.gameObject.tag == "JibChild") {
				skater.Randing();
			}
		}
	}
}
