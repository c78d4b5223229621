using UnityEngine;

/// <summary>
/// Sound effects and music (on "Attach"). Silent while DB.instance.IsSound is off. Clips are
/// AudioClip resources under "Sound/".
/// </summary>
public class GameSound : MonoBehaviour {

	AudioSource se, ride, grind, bgm;
	// Time of the last switchGrind call; the grind loop stops once the calls stop.
	float timeGrind;

	void Awake () {
		se = gameObject.AddComponent<AudioSource> ();
		ride = newLoop ("ride");
		grind = newLoop ("grind");
		bgm = newLoop ("bgm");
	}

	AudioSource newLoop (string clip) {
		AudioSource a = gameObject.AddComponent<AudioSource> ();
		a.loop = true;
		a.clip = load (clip);
		return a;
	}

	static AudioClip load (string clip) {
		return Resources.Load<AudioClip> ("Sound/" + clip);
	}

	void FixedUpdate () {
		if (grind.isPlaying && Time.time - timeGrind > 0.1f)
			grind.Stop ();
	}

	// One shot of clip ("ollie", "railto", "randing", "randingForward", "rand") at volume 0..1.
	public void put (string clip, float volume) {
		if (DB.instance.IsSound)
			se.PlayOneShot (load (clip), volume);
	}

	// The push kick sound, louder at speed vel (m/s).
	public void pushAdjust (float vel) {
		put ("push", Mathf.Clamp01 (0.4f + vel / 20f));
	}

	// Rolling loop on (isRide) or off; volume and pitch follow vel (m/s). Called every fixed step.
	public void switchRide (bool isRide, float vel) {
		if (!isRide || !DB.instance.IsSound) {
			if (ride.isPlaying)
				ride.Stop ();
			return;
		}
		ride.volume = Mathf.Clamp01 (vel / 15f);
		ride.pitch = 0.8f + Mathf.Clamp01 (vel / 15f) * 0.4f;
		if (!ride.isPlaying)
			ride.Play ();
	}

	// Grind loop for this fixed step at speed vel; it stops when the calls stop.
	public void switchGrind (float vel) {
		if (!DB.instance.IsSound)
			return;
		timeGrind = Time.time;
		grind.volume = Mathf.Clamp01 (0.5f + vel / 20f);
		if (!grind.isPlaying)
			grind.Play ();
	}

	// Stops loops and music (menu, end of battle).
	public void stop () {
		ride.Stop ();
		grind.Stop ();
		bgm.Stop ();
	}

	void music (string clip) {
		bgm.Stop ();
		bgm.clip = load (clip);
		if (DB.instance.IsSound)
			bgm.Play ();
	}

	// Waiting music of the battle room.
	public void StartWait () {
		music ("wait");
	}

	// Ends the waiting music.
	public void EndWait () {
		bgm.Stop ();
	}

	// Battle music.
	public void StartBattle () {
		music ("battle");
	}

	// Gacha music.
	public void StartGacha () {
		music ("gacha");
	}

	// Ends the gacha music.
	public void EndGacha () {
		bgm.Stop ();
	}
}
