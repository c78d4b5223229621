using System;
using System.Collections.Generic;

/// <summary>
/// The trick table (DB.instance.dbTrick): every trick, the ones the player owns and their on/off
/// state, the ride queue and the gacha.
/// </summary>
public class DBTrick {

	// Fills TrickInfoes from the trick data (a text resource) and gives a new player a few
	// 1-star tricks, switched on.
	public DBTrick () {
	}

	// Every trick; the index is its ID. IDs below 123 are sorted by Star, 5 down to 1, with every
	// star present (UIEditTrick's gacha list stops at ID 123).
	public TrickInfo[] TrickInfoes;
	// Per trick ID, as long as TrickInfoes: 0 not owned; > 0 on, < 0 off; |n| - 1 is the number of
	// 10% score bonus steps (one per extra copy from the gacha). Connect loads and saves it.
	public int[] Tricks;
	// The trick IDs of the last GetGachaResult, in draw order (1 or 11 of them).
	public List<int> GachaResults = new List<int> ();
	// The player's air tricks that are on (AIR and NOLLIE), in ride order; built by SetQueueTrick.
	// Bots in the own park use this list too.
	public List<TrickInfo> queueTrickA = new List<TrickInfo> ();

	// The trick of that ID; 999 gives the coffin trick (Type OTHER), which is not in TrickInfoes.
	public TrickInfo GetTrickInfo (int id) {
		throw new NotImplementedException ();
	}

	// Switches trick id on or off (the sign of Tricks[id]). Switching off is refused when
	// IsCanTrickDeactive(id) is false.
	public void TrickActivate (int id, bool isActive) {
	}

	// False when id is the last trick of its kind (air or grind) that is on, so it can't go off.
	public bool IsCanTrickDeactive (int id) {
		throw new NotImplementedException ();
	}

	// Leaving the trick screen: keeps the on/off states (Tricks signs) locally and for Connect.
	public void SaveInactives () {
	}

	// 10% steps taken off every air trick that is on, growing with how many air tricks are on
	// (UITrickBar.SetMinus shows bonus - minus; SkaterScore must score the same); < 0: no change.
	public int GetMinusNum () {
		throw new NotImplementedException ();
	}

	// Parses a trick string, comma separated trick IDs such as "3,17,42" (BotInfo.StrTrick, visitors'
	// and parks' trick strings), into tricks in that order; unknown IDs are skipped.
	public List<TrickInfo> GetTrickQueueByStr (string str) {
		throw new NotImplementedException ();
	}

	// UIController.OpenSkate: rebuilds queueTrickA from the tricks that are on and restarts it.
	public void SetQueueTrick () {
	}

	// The player's next air trick from queueTrickA, wrapping round. false (Skater.OllieBtnDown):
	// only looks; true (OllieBtnUp, the jump): returns it and moves on.
	public TrickInfo GetTrickNextA (bool isAdvance) {
		throw new NotImplementedException ();
	}

	// After a landing: the trick the next jump will do (shown as "next"), without moving on.
	public TrickInfo GetTrickNextNext () {
		throw new NotImplementedException ();
	}

	// Gacha of len tricks (1 or 11) for cost X: draws among the non-grind tricks with ID < 123,
	// each 5-star 0.33%, 4-star 0.55%, others 0.85%; fills GachaResults; adds each to Tricks (new:
	// 1, owned: one more step); pays with DB.PayX(cost, true, ...) and then calls onSuccess or
	// onFailed (nothing kept on failure).
	public void GetGachaResult (int len, int cost, Action onSuccess, Action onFailed) {
	}
}
