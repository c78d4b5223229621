using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 10: the menu jobs, each from its button as a user types it in the example.
public class MenuTests {
	static UIController Ui { get { return UnityEngine.Object.FindObjectsOfType<UIController>()[0]; } }
	static string Tx(Component c, string field) { return Make.Get<Text>(c, field).text; }
	static bool Shown(Component c, string field) { return Make.Get<GameObject>(c, field).activeInHierarchy; }
	static bool Up(string button) { return Array.Exists(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name == button); }

	// Runs the game until the button is up (at most 20 s).
	static void Until(Host h, string button) {
		for (int i = 0; i < 80 && !Up(button); i++) h.Do("wait 0.25");
		Assert.True(Up(button), button);
	}

	[Fact]
	public void MenuPausesBotsAndHeaderChangesNameStaminaCoinX() {
		Host h = Host.Start();
		try {
			DB.instance.CurrentFreeX = 20;
			DB.instance.CurrentSta = 40;
			h.Do("click btnMenu");
			Assert.True(Ui.uiMainMenu.IsActive());
			List<Skater> bots = DB.instance.Skaters.FindAll(s => s.IsAi);
			Assert.Equal(3, bots.Count);
			Assert.All(bots, s => Assert.True(Make.Get<bool>(s.skai, "onPause")));
			UIHeader hd = Ui.uiHeader;
			Assert.True(Shown(hd, "goHeader"));
			Assert.Equal(new[] { DB.instance.UserDisplayName, "20", "300", "40 / 100" }, new[] { Tx(hd, "txName"), Tx(hd, "txX"), Tx(hd, "txCoin"), Tx(hd, "txSta") });

			h.Do("click btnEditSkater");
			string name = DB.instance.UserDisplayName;
			foreach (string[] bad in new[] { new[] { "", "Invalid string" }, new[] { new string('a', 33), "exceeds the specified number by 3" }, new[] { "a b!", "except alphanumeric" } }) {
				h.Do("click btnName");
				Assert.Contains(bad[1], h.Do("type inputName " + bad[0]));
				h.Do("click btnOk");
			}
			Assert.Equal(name, DB.instance.UserDisplayName);
			h.Do("click btnName");
			h.Do("type inputName Rider_1.x");
			Assert.Equal("Rider_1.x", DB.instance.UserDisplayName);
			Assert.Equal("Rider_1.x", Tx(hd, "txName"));

			Assert.Contains("X 5", h.Do("click btnAddSta"));
			Assert.Contains("dialog: Recovered stamina.", h.Do("click btnYes"));
			Assert.Equal(100, DB.instance.CurrentSta);
			Assert.Equal(15, DB.instance.GetTotalX());
			Assert.Contains("dialog: Stamina is full.", h.Do("click btnAddSta"));

			h.Do("click btnOk");
			Assert.Contains("(COIN for X)", h.Do("click btnAddCoin"));
			h.Do("click btnCoin100");
			Assert.Contains("dialog: Got 100 COIN.", h.Do("click btnYes"));
			Assert.Equal(400, DB.instance.CurrentCoin);
			Assert.Equal(5, DB.instance.GetTotalX());
			Assert.Equal("400", Tx(hd, "txCoin"));
			Assert.Empty(h.Faults);
		} finally {
			h.Stop();
		}
	}

	[Fact]
	public void EditTrickListsTricksWithBonusSwitchesThemAndShowsGachaRates() {
		// a player who owns Kickflip, off, with two bonus steps
		Host h = Host.Start();
		int kick = Array.FindIndex(DB.instance.dbTrick.TrickInfoes, t => t.Name == "Kickflip" && t.Type != TrickInfo.TrickType.NOLLIE);
		DB.instance.dbTrick.Tricks[kick] = -3;
		DB.instance.dbTrick.SaveInactives();
		h.Do("wait 0.5");
		h = Host.Start(h.DataPath, h.Server);
		try {
			h.Do("click btnMenu");
			h.Do("click btnEditTrick");
			UITrickBar bar = Array.Find(UnityEngine.Object.FindObjectsOfType<UITrickBar>(), b => b.TrickId == kick);
			Assert.True(Shown(bar, "goTutaOff"));
			int score = DB.instance.dbTrick.TrickInfoes[kick].Score;
			Assert.Equal(score + " +20%", Tx(bar, "txScoreAdd"));
			Assert.Equal(Mathf.RoundToInt(score * 1.2f).ToString(), Tx(bar, "txScore"));

			h.Do("click Kickflip");
			Assert.Equal(3, DB.instance.dbTrick.Tricks[kick]);
			Assert.True(Shown(bar, "goTutaOn"));
			Assert.Equal("Kickflip", Ui.skater.skst.TrickName);
			Assert.Equal(SkaterState.State.CROUCH, Ui.skater.skst.state);
			h.Do("wait 0.5");
			h.Do("click Kickflip");
			Assert.Equal(-3, DB.instance.dbTrick.Tricks[kick]);
			Assert.True(Shown(bar, "goTutaOff"));

			h.Do("click btnGachaList");
			string rates = Make.Get<Text>(Ui.GetComponentInChildren<UIEditTrick>(), "txGachaList").text;
			Assert.StartsWith("★5\n0.33%   ", rates);
			Assert.Contains("★1\n0.85%   Kickflip\n", rates);
			Assert.Empty(h.Faults);
		} finally {
			h.Stop();
		}
	}

	[Fact]
	public void GachaDrawsOneForX10AndElevenForX100() {
		Host h = Host.Start();
		try {
			DB.instance.CurrentFreeX = 9;
			h.Do("click btnMenu");
			h.Do("click btnEditTrick");
			Assert.Contains("dialog: Sorry, your X are not enough.", h.Do("click btnNewTrick1"));
			h.Do("click btnOk");
			DB.instance.CurrentFreeX = 110;
			Assert.Contains("X 10", h.Do("click btnNewTrick1"));
			h.Do("click btnYes");
			Assert.Equal(100, DB.instance.GetTotalX());
			Assert.Equal(CameraController.ModeCamera.GACHA, Ui.cameraController.mode);
			// past the park's edge the skater comes in at the other one and stays there
			Ui.skater.Tra.position = new Vector3(401, Ui.skater.Tra.position.y, 0);
			h.Do("wait 0.1");
			Assert.InRange(Ui.skater.Tra.position.x, -400.5f, -399f);
			int got = DB.instance.dbTrick.GachaResults[0];
			Assert.NotEqual(0, DB.instance.dbTrick.Tricks[got]);
			UIGacha g = Ui.uiGacha;
			Until(h, "btnTap");
			TrickInfo ti = DB.instance.dbTrick.GetTrickInfo(got);
			Assert.Equal(ti.Star >= 3, Ui.skater.effectsGacha[0].isPlaying);
			h.Do("click btnTap");
			Assert.True(Shown(g, "goCard"));
			Assert.EndsWith(ti.Name, Tx(g, "txTrick"));
			Until(h, "btnOkSingle");
			h.Do("click btnOkSingle");
			Assert.True(Ui.GetComponentInChildren<UIEditTrick>().IsActive());
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<UITrickBar>(), b => b.TrickId == got);

			h.Do("click btnNewTrick11");
			h.Do("click btnYes");
			Assert.Equal(0, DB.instance.GetTotalX());
			for (int i = 0; i < 11; i++) {
				Until(h, "btnTap");
				Assert.Equal((i + 1) + " / 11", Tx(g, "txCount"));
				h.Do("click btnTap");
			}
			Until(h, "btnOkResult");
			UITrickBar[] bars = Make.Get<UITrickBar[]>(g, "resultBars");
			for (int i = 0; i < 11; i++) Assert.Equal(DB.instance.dbTrick.GachaResults[i], bars[i].TrickId);
			h.Do("click btnOkResult");
			Assert.True(Ui.GetComponentInChildren<UIEditTrick>().IsActive());
			Assert.Empty(h.Faults);
		} finally {
			h.Stop();
		}
	}

	[Fact]
	public void ExGivesStaminaCoinAndXOrRefuses() {
		Host h = Host.Start();
		try {
			DB.instance.CurrentEx = 1200;
			DB.instance.CurrentSta = 40;
			h.Do("click btnMenu");
			h.Do("click btnEx");
			Assert.Contains("dialog: Recovered stamina.", h.Do("click btnExSta"));
			Assert.Equal(100, DB.instance.CurrentSta);
			Assert.Contains("dialog: Stamina is full.", h.Do("click btnExSta"));
			Assert.Contains("dialog: Got 100 COIN.", h.Do("click btnExCoin"));
			Assert.Equal(400, DB.instance.CurrentCoin);
			Assert.Contains("dialog: Got X 10.", h.Do("click btnExX"));
			Assert.Equal(10, DB.instance.GetTotalX());
			Assert.Equal(0, DB.instance.CurrentEx);
			Assert.Equal("0 EX", Tx(Ui.uiEx, "txEx"));
			foreach (string b in new[] { "btnExX", "btnExCoin", "btnExSta" }) {
				h.Do("click btnOk");
				DB.instance.CurrentSta = 40;
				Assert.Contains("dialog: Sorry, your EX are not enough.", h.Do("click " + b));
			}
			Assert.Equal(400, DB.instance.CurrentCoin);
			Assert.Equal(10, DB.instance.GetTotalX());
			Assert.Empty(h.Faults);
		} finally {
			h.Stop();
		}
	}

	[Fact]
	public void SettingSwitchesByTapAndDragKeepsThemAndBots() {
		Host h = Host.Start();
		try {
			h.Do("click btnMenu");
			h.Do("click btnSetting");
			h.Do("press btnLangJa 0 0");
			h.Do("release btnLangJa 5 0");
			Assert.Equal("ja", DB.instance.Lang);
			Assert.True(Make.Get<GameObject>(Ui.uiSetting, "goTxPolicyJa").activeSelf);
			h.Do("press btnLangJa 0 0");
			h.Do("release btnLangJa -40 0");
			Assert.Equal("en", DB.instance.Lang);
			h.Do("press btnSoundOn 0 0");
			h.Do("release btnSoundOn 40 0");
			Assert.False(DB.instance.IsSound);
			h.Do("press btnBotOff 0 0");
			h.Do("release btnBotOff 0 0");
			Assert.False(DB.instance.IsBot);

			h.Do("click btnPolicy");
			Assert.True(Shown(Ui.uiSetting, "goPolicy"));
			h.Do("key Escape");
			Assert.False(Shown(Ui.uiSetting, "goPolicy"));
			Assert.True(Ui.uiSetting.gameObject.activeSelf);
			h.Do("key Escape");
			Assert.False(Ui.uiSetting.gameObject.activeSelf);
			Assert.Equal(new[] { "en", "False", "False" }, new[] { PlayerPrefs.GetString("Language"), PlayerPrefs.GetString("Sound"), PlayerPrefs.GetString("Bot") });
			Assert.DoesNotContain(DB.instance.Skaters, s => s.IsAi);

			h.Do("click btnSetting");
			h.Do("press btnBotOn 0 0");
			h.Do("release btnBotOn 0 0");
			h.Do("key Escape");
			Assert.Equal("True", PlayerPrefs.GetString("Bot"));
			Assert.Equal(3, DB.instance.Skaters.FindAll(s => s.IsAi).Count);
			Assert.Empty(h.Faults);
		} finally {
			h.Stop();
		}
	}

	[Fact]
	public void ReviewAtStartQuitAtTopAndClassLine() {
		Host h = Host.Start();
		Assert.False(Shown(Ui.dialog, "goReview"));
		DB.instance.CurrentEx = 101;
		DB.instance.connect.SaveEx(null, null);
		h = Host.Start(h.DataPath, h.Server);
		try {
			Assert.Contains("review: ", h.StartOutput);
			Assert.Equal(1, DB.instance.NumAsk);
			h.Do("click btnReviewNo");
			Assert.False(Shown(Ui.dialog, "goReview"));

			Assert.Contains("dialog: Would you like to quit this app？", h.Do("key Escape"));
			h.Do("click btnYes");
			Assert.True(h.QuitRequested);

			UIClass c = Ui.uiClass;
			c.SetClassInfo(2, 50);
			Assert.Equal(-84f, Make.Get<RectTransform>(c, "goLine").anchoredPosition.y);
			Assert.Equal("[ F ]  -  50%", Tx(c, "txNum"));
			Assert.Equal(DB.instance.UserDisplayName, Tx(c, "txName"));
			Assert.Empty(h.Faults);
		} finally {
			h.Stop();
		}
	}

	[Fact]
	public void FirstScriptErrorIsReportedOnceAndSlowFramesDropShadows() {
		Host h = Host.Start();
		try {
			List<string> reports = Make.Get<List<string>>(h.Server, "errors");
			Debug.LogException(new InvalidOperationException("first"));
			Debug.LogException(new InvalidOperationException("second"));
			h.Do("wait 0.5");
			Assert.Single(reports);
			Assert.Contains("HANDLE_CONDITION: InvalidOperationException: first", reports[0]);
			Assert.Contains(DB.instance.UserID, reports[0]);

			Light light = GameObject.Find("Directional Light").GetComponent<Light>();
			h.Do("wait 16");
			Assert.Equal(LightShadows.Soft, light.shadows);
		} finally {
			h.Stop();
		}
		h = Host.Start();
		try {
			h.Do("fps 5");
			Assert.DoesNotContain("light: shadows None", h.Do("show"));
			h.Do("wait 15");
			Assert.Contains("light: shadows None", h.Do("show"));
		} finally {
			h.Stop();
		}
	}
}
