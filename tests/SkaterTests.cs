using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The skater's jobs, driven through the example's host as a user would, then the rules they rest on.
public class SkaterTests : IDisposable {
	// Each test's start: its server and data folder.
	public void Dispose() { Host.Current.Stop(); }

	static Skater me() { return DB.instance.Skaters.First(s => s != null && !s.IsAi); }

	static float speed(Skater sk) { return sk.Rigi.velocity.magnitude; }

	// Runs up to seconds, a tenth at a time, until done holds.
	static bool waitFor(Host h, float seconds, Func<bool> done) {
		for (float t = 0; t < seconds; t += 0.1f) {
			if (done()) return true;
			h.Do("wait 0.1");
		}
		return done();
	}

	// The bonus of the last landing as the score popup shows it (" x 1.35 ").
	static float shownBonus(Host h) {
		Match m = Regex.Match(h.Do("show"), @"txTrick:  x ([0-9.]+)");
		return m.Success ? float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
	}

	// The names on the buttons line of "show".
	static string[] buttons(Host h) {
		string line = h.Do("show").Split('\n').First(l => l.StartsWith("buttons:"));
		return line.Split(' ');
	}

	// Puts the skater at pos heading yaw (degrees) at speed v, as if it rode there.
	static void place(Skater sk, Vector3 pos, float yaw, float v) {
		sk.Tra.position = pos;
		sk.Tra.rotation = Quaternion.Euler(0, yaw, 0);
		sk.yy = yaw;
		sk.Rigi.velocity = sk.Tra.forward * v;
	}

	[Fact]
	public void StickPushesTurnsAndBrakes() {
		Host h = Host.Start();
		Skater sk = me();
		Vector3 p0 = sk.Tra.position, f0 = sk.Tra.forward;
		h.Do("axis Vertical 1");
		h.Do("wait 1");
		Assert.Equal(SkaterState.State.PUSH, sk.skst.state);
		Assert.True(speed(sk) > 5 && Vector3.Dot(sk.Tra.position - p0, f0) > 2);
		h.Do("axis Vertical 0");
		h.Do("axis Horizontal 1");
		h.Do("wait 0.5");
		Assert.Equal(SkaterState.State.TURNRIGHT, sk.skst.state);
		Assert.True(Vector3.Angle(f0, sk.Tra.forward) > 20);
		h.Do("axis Horizontal 0");
		h.Do("axis Vertical -1");
		h.Do("wait 1");
		Assert.Equal(SkaterState.State.BRAKE, sk.skst.state);
		Assert.True(speed(sk) < 0.5f);
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void OllieLandsAndScores() {
		Host h = Host.Start();
		Skater sk = me();
		TrickInfo t = DB.instance.dbTrick.GetTrickNextA(false);
		h.Do("key F");
		h.Do("wait 0.2");
		Assert.Equal(SkaterState.State.OLLIE, sk.skst.state);
		Assert.Contains("txTrick:  + " + t.Score + "   " + t.Name, h.Do("show"));
		float points = sk.score.CurrentScore;
		Assert.True(points > 0);
		Assert.True(waitFor(h, 3, () => sk.skst.state == SkaterState.State.RANDING));
		// A soft, upright landing: the smooth bonus.
		Assert.Equal(1.1f, shownBonus(h));
		Assert.Equal(Mathf.Round(points * 1.1f), sk.score.Sum);
		Assert.True(waitFor(h, 2, () => sk.skst.state == SkaterState.State.IDLE));
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void StickFlickInTheOllieSpins() {
		Host h = Host.Start();
		Skater sk = me();
		Vector3 f0 = sk.Tra.forward;
		h.Do("keydown F");
		h.Do("axis HorizontalOllie 1");
		h.Do("keyup F");
		h.Do("axis HorizontalOllie 0");
		h.Do("wait 0.5");
		Assert.Equal(Skater.SpinType.RIGHT, sk.spinType);
		Assert.True(waitFor(h, 3, () => sk.skst.state == SkaterState.State.RANDING));
		Assert.True(Vector3.Angle(f0, sk.Tra.forward) > 10);
		// Half a turn and the smooth landing.
		Assert.Equal(1.35f, shownBonus(h));
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void KeysGCVSpinAndFlip() {
		Host h = Host.Start();
		Skater sk = me();
		foreach (string key in new[] { "G", "C", "V" }) {
			h.Do("keydown " + key);
			h.Do("wait 0.2");
			h.Do("keyup " + key);
			Assert.True(waitFor(h, 0.5f, () => sk.skst.state == SkaterState.State.OLLIE), key);
			Assert.True(waitFor(h, 3, () => sk.skst.state == SkaterState.State.RANDING), key);
			// G spins half a turn, C flips half a turn, V does both.
			Assert.Equal(key == "V" ? 1.6f : 1.35f, shownBonus(h));
			Assert.True(waitFor(h, 2, () => sk.skst.state == SkaterState.State.IDLE), key);
		}
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void OllieOntoTheRailGrinds() {
		Host h = Host.Start();
		Skater sk = me();
		// The generated park's rail runs along x at z = 10, from x = -2 to 2, 0.6 high.
		GameObject rail = GameObject.FindGameObjectsWithTag("GrindCollider").First(g => g.transform.parent.name.EndsWith("_025"));
		Vector3 r = rail.transform.position;
		place(sk, new Vector3(r.x + 8, 0, r.z), 270, 7);
		h.Do("key F");
		Assert.True(waitFor(h, 1.5f, () => sk.grind.grindType == SkaterGrind.GrindType.RAIL));
		Assert.Equal(SkaterState.State.GRIND, sk.skst.state);
		Assert.True(Mathf.Abs(sk.Tra.position.z - r.z) < 0.01f && Mathf.Abs(sk.Tra.position.y - 0.65f) < 0.01f);
		TrickInfo grind = DB.instance.dbTrick.TrickInfoes.First(t => t.Type == TrickInfo.TrickType.GRIND && t.MotionName == sk.skst.GrindName);
		Assert.Contains("txTrick:  + " + grind.Score + "   " + grind.Name, h.Do("show"));
		float points = sk.score.CurrentScore;
		// Off the rail's end into the air, then the landing scores the combo.
		Assert.True(waitFor(h, 2, () => sk.grind.grindType == SkaterGrind.GrindType.NONE));
		Assert.True(sk.Tra.position.x < r.x - 1.9f);
		Assert.True(waitFor(h, 2, () => sk.skst.state == SkaterState.State.RANDING));
		// The ollie and the grind: a combo, landed softly.
		Assert.Equal(Mathf.Round(points * 1.2f), sk.score.Sum);
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void RunsOnFootAndBack() {
		Host h = Host.Start();
		Skater sk = me();
		h.Do("click btnRun");
		Assert.True(sk.skrun.OnRun);
		Vector3 p0 = sk.Tra.position, f0 = sk.Tra.forward;
		h.Do("axis Vertical 1");
		h.Do("wait 1");
		Assert.Equal(SkaterState.State.RUN, sk.skst.state);
		Assert.True(Vector3.Dot(sk.Tra.position - p0, f0) > 3);
		h.Do("key F");
		Assert.True(waitFor(h, 0.5f, () => sk.Tra.position.y > 0.5f));
		Assert.Equal(SkaterState.State.RUNJUMP, sk.skst.state);
		Assert.True(waitFor(h, 2, () => sk.skst.state != SkaterState.State.RUNJUMP));
		h.Do("axis Vertical 0");
		Assert.True(waitFor(h, 2, () => sk.skst.state == SkaterState.State.RUNWAIT && speed(sk) < 0.1f));
		Assert.Contains("btnSkateBack", buttons(h));
		h.Do("click btnSkateBack");
		Assert.False(sk.skrun.OnRun);
		Assert.Equal(SkaterState.State.IDLE, sk.skst.state);
		Assert.Contains("btnRun", buttons(h));
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void CoffinAndBack() {
		Host h = Host.Start();
		Skater sk = me();
		h.Do("click btnCoffin");
		Assert.Equal(SkaterState.State.COFFIN, sk.skst.state);
		// Lying on the board, the stick pushes it along slowly and an ollie is the coffin jump.
		h.Do("axis Vertical 1");
		h.Do("wait 1");
		h.Do("axis Vertical 0");
		Assert.Equal(SkaterState.State.COFFIN, sk.skst.state);
		Assert.True(speed(sk) > 1);
		h.Do("key F");
		Assert.Equal(SkaterState.State.COFFINJUMP, sk.skst.state);
		Assert.True(waitFor(h, 3, () => sk.skst.state == SkaterState.State.COFFIN));
		Assert.Equal(Mathf.Round(DB.instance.dbTrick.GetTrickInfo(999).Score * 1.1f), sk.score.Sum);
		h.Do("click btnSkateBack");
		Assert.Equal(SkaterState.State.COFFINRETURN, sk.skst.state);
		Assert.True(waitFor(h, 1.5f, () => sk.skst.state == SkaterState.State.IDLE));
		// Z held is the coffin as well; the park editor's Z shortcut leaves it alone
		h.Do("keydown Z");
		h.Do("wait 0.1");
		Assert.Equal(SkaterState.State.COFFIN, sk.skst.state);
		h.Do("keyup Z");
		Assert.True(waitFor(h, 1.5f, () => sk.skst.state == SkaterState.State.IDLE));
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void ReturnPutsTheSkaterAtAnEntry() {
		Host h = Host.Start();
		Skater sk = me();
		place(sk, new Vector3(300, 0, 300), 0, 8);
		h.Do("click btnReturn");
		Vector3 p = sk.Tra.position;
		Assert.True(Mathf.Abs(p.x) <= 50 && Mathf.Abs(p.z) <= 50 && sk.GetHorizVelocity().magnitude < 0.1f);
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void WarpPairMovesTheSkater() {
		Host h = Host.Start();
		Skater sk = me();
		// Two warp pieces linked as the park editor links a pair.
		GameObject prefab = Resources.Load<GameObject>("Prefab/jib/059");
		GameObject a = UnityEngine.Object.Instantiate(prefab, new Vector3(60, 0, 30), Quaternion.identity);
		GameObject b = UnityEngine.Object.Instantiate(prefab, new Vector3(-60, 0, -30), Quaternion.identity);
		a.GetComponentInChildren<WarpCol>().ToWarp = b.transform;
		b.GetComponentInChildren<WarpCol>().ToWarp = a.transform;
		place(sk, new Vector3(64, 0, 30), 270, 6);
		Assert.True(waitFor(h, 2, () => Vector3.Distance(sk.Tra.position, b.transform.position) < 3));
		h.Do("wait 1");
		Assert.True(Vector3.Distance(sk.Tra.position, a.transform.position) > 50);
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void RidingUsesStaminaAndTiresAtZero() {
		Host h = Host.Start();
		Skater sk = me();
		DB.instance.CurrentSta = 1;
		DB.instance.StartRecover = DateTime.Now.AddSeconds(-10);
		Assert.True(waitFor(h, 2, () => DB.instance.CurrentSta == 0));
		h.Do("key F");
		Assert.True(waitFor(h, 4, () => sk.skst.state == SkaterState.State.TIRED));
		h.Do("wait 1");
		Assert.Contains("dialog: Stamina has run out", h.Do("show"));
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void TwentyStaminaUsesTurnTheScoreIntoEx() {
		Host h = Host.Start();
		Skater sk = me();
		int ex0 = DB.instance.CurrentEx, sta0 = DB.instance.CurrentSta;
		sk.score.Sum = 1000;
		string shown = "";
		for (int i = 0; i < 20; i++) {
			DB.instance.StartRecover = DateTime.Now.AddSeconds(-10);
			shown += h.Do("wait 1.1");
			Assert.Equal(sta0 - i - 1, DB.instance.CurrentSta);
		}
		shown += h.Do("show");
		Assert.Equal(ex0 + 5, DB.instance.CurrentEx);
		Assert.Equal(0f, sk.score.Sum);
		Assert.Contains("txEx: EX + 5", shown);
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void ThreeBotsRideTheOwnPark() {
		Host h = Host.Start();
		Skater[] bots = DB.instance.Skaters.Where(s => s.IsAi).ToArray();
		Assert.Equal(3, bots.Length);
		Vector3[] p0 = bots.Select(b => b.Tra.position).ToArray();
		h.Do("wait 10");
		for (int i = 0; i < 3; i++) Assert.True(Vector3.Distance(p0[i], bots[i].Tra.position) > 5, "bot " + i);
		Assert.Contains(bots, b => b.score.Sum > 0);
		Assert.Empty(h.Faults);

		// a bot put when every piece stands too high for it (no target), riding at a wall of its own
		foreach (GameObject j in GameObject.FindGameObjectsWithTag("Jib")) j.transform.position += Vector3.up * 10;
		UnityEngine.Object.FindObjectsOfType<ProgressManager>()[0].PutBot();
		Skater bot = DB.instance.Skaters.Last();
		GameObject wall = new GameObject("wall");
		wall.AddComponent<BoxCollider>().size = new Vector3(4, 6, 4);
		wall.transform.position = bot.Tra.position + bot.Tra.forward * 4;
		h.Do("wait 1");
		Assert.Equal("NOJIB", bot.skai.targetType);
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void ScoreRules() {
		Host.Start();
		Skater sk = me();
		SkaterScore sc = sk.score;
		DBTrick db = DB.instance.dbTrick;
		// Player: |Tricks| - 1 steps of 10%, less the minus for an air trick; a grind keeps its steps.
		TrickInfo air = db.queueTrickA[0];
		TrickInfo grind = db.TrickInfoes.First(t => t.Type == TrickInfo.TrickType.GRIND);
		db.Tricks[air.ID] = 4;
		db.Tricks[grind.ID] = 3;
		int minus = Math.Max(0, db.GetMinusNum());
		sc.Reset();
		sc.SetTrick(air);
		Assert.Equal((float)Mathf.RoundToInt(air.Score * (1 + (3 - minus) * 0.1f)), sc.CurrentScore);
		sc.Reset();
		sc.SetTrick(grind);
		Assert.Equal((float)Mathf.RoundToInt(grind.Score * 1.2f), sc.CurrentScore);
		// A bot scores the trick's points.
		Skater bot = DB.instance.Skaters.First(s => s.IsAi);
		bot.score.Reset();
		bot.score.SetTrick(air);
		Assert.Equal((float)air.Score, bot.score.CurrentScore);

		// Turns count both ways, in whole half turns; a hard landing is not smooth.
		sc.Reset();
		sc.SetTrick(air);
		float points = sc.CurrentScore;
		sc.SetSpin(100, false);
		sc.SetSpin(-100, false);
		sc.SetSpin(-179, true);
		sk.skst.VelRandY = -12;
		sc.EndTrick();
		Assert.Equal(1.25f, sc.CurrentBonus);
		Assert.False(sc.IsSmooth);
		Assert.Equal(Mathf.Round(points * 1.25f), sc.CurrentScore);
		// Reset clears the trick but keeps IsSmooth (read for the landing sound after it).
		sk.skst.VelRandY = -3;
		sc.EndTrick();
		Assert.True(sc.IsSmooth);
		sc.Reset();
		Assert.Equal(0f, sc.CurrentScore);
		Assert.Equal(1f, sc.CurrentBonus);
		Assert.True(sc.IsSmooth);
	}

	[Fact]
	public void StateRules() {
		Host h = Host.Start();
		SkaterState st = me().skst;
		// The stick's riding moves don't cut an air, landing, crouch or coffin state.
		foreach (var s in new[] { SkaterState.State.OLLIE, SkaterState.State.AIR, SkaterState.State.RANDING, SkaterState.State.CROUCH, SkaterState.State.COFFIN }) {
			st.ToState(s, true);
			st.ToState(SkaterState.State.PUSH, false);
			st.ToState(SkaterState.State.TURNLEFT, false);
			Assert.Equal(s, st.state);
		}
		// Riding moves replace each other and go back to IDLE when the stick is let go.
		st.ToState(SkaterState.State.IDLE, false);
		st.ToState(SkaterState.State.BRAKE, false);
		st.ToState(SkaterState.State.TURNRIGHT, false);
		Assert.Equal(SkaterState.State.TURNRIGHT, st.state);
		st.ToDefault();
		Assert.Equal(SkaterState.State.IDLE, st.state);
		st.ToState(SkaterState.State.RANDING, false);
		st.ToDefault();
		Assert.Equal(SkaterState.State.RANDING, st.state);
		// A tired skater only gets up (IDLE) or goes to the menu (POSE).
		st.ToState(SkaterState.State.TIRED, true);
		st.ToState(SkaterState.State.CROUCH, false);
		Assert.Equal(SkaterState.State.TIRED, st.state);
		st.ToState(SkaterState.State.IDLE, false);
		Assert.Equal(SkaterState.State.IDLE, st.state);
		// A jump starts a new landing speed; a coffin jump lands lying on the board.
		st.VelRandY = -9;
		st.ToState(SkaterState.State.COFFIN, false);
		st.ToState(SkaterState.State.COFFINJUMP, false);
		Assert.Equal(0f, st.VelRandY);
		st.ToState(SkaterState.State.RANDING, false);
		Assert.Equal(SkaterState.State.COFFIN, st.state);
		// The same state again doesn't restart its motion unless forced.
		h.Do("wait 0.5");
		st.ToState(SkaterState.State.COFFIN, false);
		Assert.True(st.GetClipTime() > 0.4f);
		st.ToState(SkaterState.State.COFFIN, true);
		Assert.Equal(0f, st.GetClipTime());
		Assert.Empty(h.Faults);
	}

	[Fact]
	public void LookRules() {
		Host.Start();
		Skater sk = me();
		SkaterEdit ed = sk.skedi;
		int head = DB.instance.Textures["head"];
		// Pants are not on the face picture; the head is.
		ed.ChangePants((DB.instance.Textures["pants"] + 1) % 4);
		Assert.False(ed.avater.IsChangeFace());
		ed.ChangeHeads((head + 1) % 10);
		Assert.True(ed.avater.IsChangeFace());
		ed.avater.ReserveTextures();
		Assert.False(ed.avater.IsChangeFace());
		Assert.Equal((head + 1) % 10, DB.instance.Textures["head"]);
		Assert.Equal(((head + 1) % 10).ToString(), DB.instance.StrWear.Split(',')[Array.IndexOf(DB.WearKeys, "head")]);
		Assert.Equal(DB.instance.Textures, DB.instance.GetHashByStrWear(DB.instance.StrWear));
		// A whole-body character hides the clothes, keeps the board.
		ed.ChangePersons(5, "keep");
		Assert.Equal(5, ed.numCurrentPerson);
		Transform model = sk.skst.transform;
		Assert.False(model.Find("tops").GetComponent<Renderer>().enabled);
		Assert.True(model.Find("deck").GetComponent<Renderer>().enabled);
	}
}
