using UnityEngine;

/// <summary>
/// Sound effects and music (on "Attach"). Silent while DB.instance.IsSound is off. Clips are
/// AudioClip resources under "Sound/".
/// </summary>
public class GameSound : MonoBehaviour {

	// One shot of clip ("ollie", "railto", "randing", "randingForward", "rand") at volume 0..1.
	public void put (string clip, float volume) {
	}

	// The push kick sound, louder at speed vel (m/s).
	public void pushAdjust (float vel) {
	}

	// Rolling loop on (isRide) or off; volume and pitch follow vel (m/s). Called every fixed step.
	public void switchRide (bool isRide, float vel) {
	}

	// Grind loop for this fixed step at speed vel; it stops when the calls stop.
	public void switchGrind (float vel) {
	}

	// Stops loops and music (menu, end of battle).
	public void stop () {
	}

	// Waiting music of the battle room.
	public void StartWait () {
	}

	// Ends the waiting music.
	public void EndWait () {
	}

	// Battle music.
	public void StartBattle () {
	}

	// Gacha music.
	public void StartGacha () {
	}

	// Ends the gacha music.
	public void EndGacha () {
	}
}
