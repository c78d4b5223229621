/*
 * Checks that a new player's start ends logged in, with header texts matching DB values, the own
 * park deployed with jibs, the skater idle near x 120, and the skate canvas up without a menu. The
 * test reads both host command output and live scene objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests {
	// Issue 2: a new player's start, as ProgressManager runs it: login, header data, the own park
	// deployed with the skater standing in it, and the skate screen up.
	[Fact]
	public void NewPlayerStartsSkatingInTheOwnPark() {
		Host host = Host.Start();
		try {
			// The output of "show" after "wait 1" feeds the later Contains checks.
			string shown = host.Do("wait 1") + host.Do("show");
			ProgressManager pm = Object.FindObjectsOfType<ProgressManager>()[0];
			UIController uic = pm.uiController;
			Assert.NotEqual("", DB.instance.UserID);
			Assert.False(uic.dialog.IsDialogActive());
			Assert.NotEqual("", DB.instance.UserDisplayName);
			Assert.Equal(DB.instance.UserDisplayName, Make.Get<Text>(uic.uiHeader, "txName").text);
			Assert.Equal(DB.instance.GetTotalX().ToString(), Make.Get<Text>(uic.uiHeader, "txX").text);
			Assert.Equal(DB.instance.CurrentCoin.ToString(), Make.Get<Text>(uic.uiHeader, "txCoin").text);
			// Stamina shows against a fixed 100, so 40 must read "40 / 100".
			Assert.Equal(DB.instance.CurrentSta + " / 100", Make.Get<Text>(uic.uiHeader, "txSta").text);

			Assert.Equal(DB.GameMode.MYPARK, DB.instance.gameMode);
			Assert.Equal(0, DB.instance.ParkID);
			Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Jib"));
			Assert.Same(pm.skater, DB.instance.Skaters[0]);
			Assert.Equal(SkaterState.State.IDLE, pm.skater.skst.state);
			Vector3 p = pm.skater.transform.position;
			// This allows 1 unit on x and z but only 0.5 on y. On failure it prints the actual
			// position.
			Assert.True(Mathf.Abs(p.x - 120) < 1 && Mathf.Abs(p.z) < 1 && Mathf.Abs(p.y) < 0.5f, p.ToString());
			Assert.Contains("skater: IDLE", shown);

			Assert.False(uic.IsMenu());
			Assert.True(Make.Get<GameObject>(pm, "goCanvasSkate").activeInHierarchy);
			Assert.Contains("btnMenu", shown);
			Assert.Empty(host.Faults);
		} finally {
			// This runs in finally, so a failed assertion still stops the host.
			host.Stop();
		}
	}
}
