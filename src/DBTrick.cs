using System;
using System.Collections.Generic;

/// <summary>
/// The trick table (DB.instance.dbTrick): every trick, the ones the player owns and their on/off
/// state, the ride queue and the gacha.
/// </summary>
public class DBTrick {

	// One row per ID: name, star, score, type (A air, N nollie, G grind). IDs below GachaEnd are
	// what the gacha gives, sorted by star, 5 down to 1; the starting tricks follow.
	static readonly string[] data = new string[] {
		"Laser Flip,5,800,A", "Laser Flip,5,880,N", "540 Flip,5,800,A", "Triple Kickflip,5,800,A", "Ghetto Bird,5,800,A",
		"360 Hardflip,4,500,A", "360 Hardflip,4,550,N", "Double Heelflip,4,500,A", "Bigspin Heelflip,4,500,A",
		"Impossible,4,500,A", "Impossible,4,550,N", "Dolphin Flip,4,500,A",
		"Tre Flip,3,300,A", "Tre Flip,3,330,N", "Hardflip,3,300,A", "Hardflip,3,330,N", "Inward Heelflip,3,300,A",
		"Inward Heelflip,3,330,N", "Varial Heelflip,3,300,A", "Varial Heelflip,3,330,N", "Double Kickflip,3,300,A",
		"Double Kickflip,3,330,N", "Bigspin Flip,3,300,A", "Bigspin Flip,3,330,N", "Frontside Flip,3,300,A",
		"Frontside Flip,3,330,N", "Backside Flip,3,300,A", "Backside Flip,3,330,N", "Frontside Heelflip,3,300,A",
		"Frontside Heelflip,3,330,N", "Backside Heelflip,3,300,A", "Backside Heelflip,3,330,N", "Late Flip,3,300,A",
		"Late Flip,3,330,N", "Hospital Flip,3,300,A", "Hospital Flip,3,330,N", "Casper Flip,3,300,A",
		"Varial Kickflip,2,200,A", "Varial Kickflip,2,220,N", "360 Shove-it,2,200,A", "360 Shove-it,2,220,N",
		"Big Spin,2,200,A", "Big Spin,2,220,N", "Pressure Flip,2,200,A", "Pressure Flip,2,220,N", "Body Varial,2,200,A",
		"Body Varial,2,220,N", "Frontside 360,2,200,A", "Frontside 360,2,220,N", "Backside 360,2,200,A",
		"Backside 360,2,220,N", "Kickflip Indy,2,200,A", "Kickflip Melon,2,200,A", "Christ Air,2,200,A", "Rocket Air,2,200,A", "Judo Air,2,200,A",
		"Madonna,2,200,A", "Japan Air,2,200,A", "Method Air,2,200,A", "Roast Beef,2,200,A", "Lien Air,2,200,A",
		"Crail Grab,2,200,A", "Benihana,2,200,A", "Airwalk,2,200,A", "Frontside Bigspin,2,200,A",
		"Frontside Bigspin,2,220,N", "Fingerflip,2,200,A", "Fingerflip,2,220,N", "Heelflip Body Varial,2,200,A",
		"Underflip,2,200,A", "Underflip,2,220,N", "Tuck Knee,2,200,A", "Frigid Air,2,200,A",
		"Kickflip,1,100,A", "Kickflip,1,110,N", "Heelflip,1,100,A", "Heelflip,1,110,N", "Pop Shove-it,1,100,A",
		"Pop Shove-it,1,110,N", "Frontside Pop Shove-it,1,100,A", "Frontside Pop Shove-it,1,110,N",
		"Frontside 180,1,100,A", "Frontside 180,1,110,N", "Backside 180,1,100,A", "Backside 180,1,110,N",
		"Shove-it,1,100,A", "Shove-it,1,110,N", "Indy Grab,1,100,A", "Melon Grab,1,100,A", "Nosegrab,1,100,A",
		"Tailgrab,1,100,A", "Stalefish,1,100,A", "Mute Grab,1,100,A", "Boneless,1,100,A", "No Comply,1,100,A",
		"Ollie North,1,100,A", "Ollie South,1,100,A", "Nose Bone,1,100,A", "Half Cab,1,100,A", "Full Cab,1,100,A",
		"Fakie Kickflip,1,100,A", "Fakie Heelflip,1,100,A", "Fakie Pop Shove-it,1,100,A", "Switch Ollie,1,100,A",
		"Switch Kickflip,1,100,A", "Switch Heelflip,1,100,A", "Switch Pop Shove-it,1,100,A",
		"Switch Frontside 180,1,100,A", "Switch Backside 180,1,100,A", "Wallie,1,100,A", "Beanplant,1,100,A",
		"Slob Air,1,100,A", "One Foot Ollie,1,100,A", "Caveman,1,100,A", "Street Plant,1,100,A", "Sean Penn,1,100,A",
		"Weddle Grab,1,100,A", "Indy Nosebone,1,100,A", "Fastplant,1,100,A", "No Comply 180,1,100,A",
		"Hippie Jump,1,100,A", "Late Shove-it,1,100,A", "Tic Tac,1,100,A",
		"Ollie,1,80,A", "Ollie,1,90,N",
		"50-50 Grind,1,100,G", "5-0 Grind,1,100,G", "Boardslide,1,100,G", "Nosegrind,1,120,G", "Lipslide,1,120,G",
		"Noseslide,1,120,G", "Tailslide,1,120,G", "Smith Grind,1,150,G", "Feeble Grind,1,150,G", "Crooked Grind,1,150,G"
	};

	// The first ID the gacha doesn't give (UIEditTrick's gacha list stops at it).
	const int GachaEnd = 123;
	// The ollie, the trick every skater has.
	const int IdOllie = 123;
	// The coffin (GetTrickInfo(999)), not in TrickInfoes.
	static readonly TrickInfo coffin = new TrickInfo { ID = 999, Name = "Coffin", MotionName = "Coffin", Star = 1, Score = 100, Type = TrickInfo.TrickType.OTHER };

	int cntQueue;

	// Fills TrickInfoes from the trick data and gives a new player the tricks from GachaEnd on (the
	// ollie, the nollie and the grinds, which the gacha never gives), switched on; the on/off states
	// kept locally (SaveInactives) then apply.
	public DBTrick () {
		TrickInfoes = new TrickInfo[data.Length];
		Tricks = new int[data.Length];
		for (int i = 0; i < data.Length; i++) {
			string[] r = data[i].Split (',');
			TrickInfo.TrickType type = r[3] == "N" ? TrickInfo.TrickType.NOLLIE : r[3] == "G" ? TrickInfo.TrickType.GRIND : TrickInfo.TrickType.AIR;
			TrickInfoes[i] = new TrickInfo { ID = i, Name = r[0], MotionName = r[0].Replace (" ", ""), Star = int.Parse (r[1]), Score = int.Parse (r[2]), Type = type };
			if (i >= GachaEnd) {
				Tricks[i] = 1;
			}
		}
		string local = ZDatabase.Get ("Tricks");
		if (local != null) {
			StrTricks = local;
		}
	}

	// Every trick; the index is its ID.
	public TrickInfo[] TrickInfoes;
	// Per trick ID, as long as TrickInfoes: 0 not owned; > 0 on, < 0 off; |n| - 1 is the number of
	// 10% score bonus steps (one per extra copy from the gacha). Connect loads and saves it.
	public int[] Tricks;
	// The trick IDs of the last GetGachaResult, in draw order (1 or 11 of them).
	public List<int> GachaResults = new List<int> ();
	// The player's air tricks that are on (AIR and NOLLIE), in ride order; built by SetQueueTrick.
	// Bots in the own park use this list too, so it is refilled in place.
	public List<TrickInfo> queueTrickA = new List<TrickInfo> ();

	// Tricks as text, its numbers comma separated in ID order (Connect saves and loads it, it is
	// kept locally). Setting takes the numbers given, by index.
	public string StrTricks {
		get { return string.Join (",", Tricks); }
		set {
			string[] s = value.Split (',');
			for (int i = 0; i < s.Length && i < Tricks.Length; i++) {
				int n;
				if (int.TryParse (s[i], out n)) {
					Tricks[i] = n;
				}
			}
		}
	}

	// The trick of that ID; 999 gives the coffin trick (Type OTHER), which is not in TrickInfoes.
	public TrickInfo GetTrickInfo (int id) {
		if (id == coffin.ID) {
			return coffin;
		}
		return TrickInfoes[id];
	}

	// Switches trick id on or off (the sign of Tricks[id]); a trick not owned stays 0. Switching
	// off is refused when IsCanTrickDeactive(id) is false.
	public void TrickActivate (int id, bool isActive) {
		int n = Math.Abs (Tricks[id]);
		if (!isActive && !IsCanTrickDeactive (id)) {
			return;
		}
		Tricks[id] = isActive ? n : -n;
	}

	// False when id is the last trick of its kind (air or grind) that is on, so it can't go off.
	public bool IsCanTrickDeactive (int id) {
		if (Tricks[id] <= 0) {
			return true;
		}
		bool isGrind = TrickInfoes[id].Type == TrickInfo.TrickType.GRIND;
		for (int i = 0; i < Tricks.Length; i++) {
			if (i != id && Tricks[i] > 0 && (TrickInfoes[i].Type == TrickInfo.TrickType.GRIND) == isGrind) {
				return true;
			}
		}
		return false;
	}

	// Leaving the trick screen: keeps the on/off states (Tricks signs) locally and saves them
	// through Connect (no message either way).
	public void SaveInactives () {
		ZDatabase.Set ("Tricks", StrTricks);
		if (DB.instance.connect != null) {
			DB.instance.connect.SaveChangeParam (null, null);
		}
	}

	// 10% steps taken off every air trick that is on: one per five air tricks on past the first,
	// at most 9 (UITrickBar.SetMinus shows bonus - minus; SkaterScore must score the same); -1
	// when no air trick is on (no change).
	public int GetMinusNum () {
		int n = 0;
		for (int i = 0; i < Tricks.Length; i++) {
			if (Tricks[i] > 0 && IsAir (TrickInfoes[i])) {
				n++;
			}
		}
		if (n == 0) {
			return -1;
		}
		return Math.Min (9, (n - 1) / 5);
	}

	// Parses a trick string, comma separated trick IDs such as "3,17,42" (BotInfo.StrTrick, visitors'
	// and parks' trick strings), into tricks in that order; unknown IDs are skipped. With none
	// known it gives the ollie, so a skater always has a trick to do.
	public List<TrickInfo> GetTrickQueueByStr (string str) {
		List<TrickInfo> list = new List<TrickInfo> ();
		foreach (string s in (str ?? "").Split (',')) {
			int id;
			if (int.TryParse (s.Trim (), out id) && id >= 0 && id < TrickInfoes.Length) {
				list.Add (TrickInfoes[id]);
			}
		}
		if (list.Count == 0) {
			list.Add (TrickInfoes[IdOllie]);
		}
		return list;
	}

	// UIController.OpenSkate: rebuilds queueTrickA from the air tricks that are on, in ID order,
	// and restarts it (the ollie when none is on).
	public void SetQueueTrick () {
		queueTrickA.Clear ();
		for (int i = 0; i < Tricks.Length; i++) {
			if (Tricks[i] > 0 && IsAir (TrickInfoes[i])) {
				queueTrickA.Add (TrickInfoes[i]);
			}
		}
		if (queueTrickA.Count == 0) {
			queueTrickA.Add (TrickInfoes[IdOllie]);
		}
		cntQueue = 0;
	}

	// The player's next air trick from queueTrickA, wrapping round. false (Skater.OllieBtnDown):
	// only looks; true (OllieBtnUp, the jump): returns it and moves on.
	public TrickInfo GetTrickNextA (bool isAdvance) {
		if (queueTrickA.Count == 0) {
			SetQueueTrick ();
		}
		if (cntQueue >= queueTrickA.Count) {
			cntQueue = 0;
		}
		TrickInfo t = queueTrickA[cntQueue];
		if (isAdvance) {
			cntQueue = (cntQueue + 1) % queueTrickA.Count;
		}
		return t;
	}

	// After a landing: the trick the next jump will do (shown as "next"), without moving on.
	public TrickInfo GetTrickNextNext () {
		return GetTrickNextA (false);
	}

	// Gacha of len tricks (1 or 11) for cost X: draws among the non-grind tricks with ID < 123,
	// each 5-star 0.33%, 4-star 0.55%, others 0.85% (weights: the table's rates sum to 99.85%,
	// and a draw divides by the total); fills GachaResults; adds each to Tricks (new: 1, owned:
	// one more step); pays with DB.PayX(cost, true, ...), which saves them, and then calls
	// onSuccess or onFailed (nothing kept on failure: each drawn trick one step back).
	public void GetGachaResult (int len, int cost, Action onSuccess, Action onFailed) {
		float total = 0;
		for (int i = 0; i < GachaEnd; i++) {
			total += rate (TrickInfoes[i]);
		}
		List<int> drawn = new List<int> ();
		GachaResults = drawn;
		for (int k = 0; k < len; k++) {
			float r = UnityEngine.Random.value * total;
			int id = GachaEnd - 1;
			for (int i = 0; i < GachaEnd; i++) {
				r -= rate (TrickInfoes[i]);
				if (r < 0 && rate (TrickInfoes[i]) > 0) {
					id = i;
					break;
				}
			}
			drawn.Add (id);
			int n = Tricks[id];
			Tricks[id] = n == 0 ? 1 : n > 0 ? n + 1 : n - 1;
		}
		DB.instance.PayX (cost, true, () => {
			ZDatabase.Set ("Tricks", StrTricks);
			if (onSuccess != null) {
				onSuccess ();
			}
		}, () => {
			foreach (int id in drawn) {
				Tricks[id] -= Math.Sign (Tricks[id]);
			}
			if (onFailed != null) {
				onFailed ();
			}
		});
	}

	// Percent chance of one draw giving t (0: never drawn).
	static float rate (TrickInfo t) {
		if (t.ID >= GachaEnd || t.Type == TrickInfo.TrickType.GRIND) {
			return 0;
		}
		return t.Star == 5 ? 0.33f : t.Star == 4 ? 0.55f : 0.85f;
	}

	static bool IsAir (TrickInfo t) {
		return t.Type == TrickInfo.TrickType.AIR || t.Type == TrickInfo.TrickType.NOLLIE;
	}
}
