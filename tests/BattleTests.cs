using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 8: the online battle, entered from the solo park's menu as a user does it, in a room of
// the network stand-in (this client alone, its master) that bots fill up to ten skaters.
public class BattleTests : IDisposable {
	Host host;
	string dir;

	// The last start stops the server that the first made (the next start takes it over).
	public void Dispose() {
		host.Stop();
		if (dir != null) Directory.Delete(dir, true);
	}

	// The server's clock set to that hour of UTC (the park swap is from 23:55 to 0:05).
	static TimeSpan At(double hour) { return TimeSpan.FromHours(hour) - DateTime.UtcNow.TimeOfDay; }

	static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(); }

	// ONLINE, yes and a second; returns what it printed and the stamina just before yes.
	string Enter(out int sta) {
		string said = host.Do("click btnMenu") + host.Do("click btnGoOnline");
		sta = DB.instance.CurrentSta;
		return said + host.Do("click btnYes") + host.Do("wait 1");
	}

	void WaitFor(Func<bool> done, float step = 0.5f) {
		for (int i = 0; i < 600 && !done(); i++) host.Do("wait " + step);
		Assert.True(done());
	}

	[Fact]
	public void BattleRunsFromEntryToResultAndItsExComesBack() {
		dir = Path.Combine(Path.GetTempPath(), "battle-tests", Guid.NewGuid().ToString("N"));
		host = Host.Start(dir);
		host.Server.ClockOffset = At(12);
		int ex = DB.instance.CurrentEx, sta;
		Assert.Contains("10 skaters online battle", Enter(out sta));

		// the park of the day in BattlePark, 30 stamina spent, a new room of which this client is master
		Assert.Equal(DB.GameMode.BATTLE, DB.instance.gameMode);
		Assert.Equal(2, DB.instance.ParkID);
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Jib"));
		Assert.Equal(sta - 30, DB.instance.CurrentSta);
		Assert.Equal("BattleRoom_0", PhotonNetwork.room.name);
		Assert.True(PhotonNetwork.isMasterClient);
		BattleManager bm = One<BattleManager>();
		UIBattle ui = One<UIBattle>();
		TimeManager tm = bm.timeManager;
		Skater me = bm.progressManager.skater;
		Assert.Contains(me, DB.instance.Skaters);
		Assert.True(me.photonView.isMine);

		// the wait ticks add bots until ten skaters stand in the list; the room closes
		WaitFor(() => DB.instance.Skaters.Count == 10, 1);
		Text[] names = Make.Get<Text[]>(ui, "txNames");
		for (int i = 0; i < 10; i++) Assert.Equal(DB.instance.Skaters[i].txmName.text, names[i].text);
		Assert.Equal(10, Convert.ToInt32(PhotonNetwork.room.CustomProperties["playerCountIncludeBot"]));
		Assert.False(PhotonNetwork.room.IsOpen);
		Assert.Equal(9, DB.instance.Skaters.Count(s => s.IsAi));

		// prepared: the entry list with faces, names, classes and the EX of ranks 1 to 3
		WaitFor(ui.IsShowEntryList);
		Assert.False(Make.Get<Button>(ui, "btnLeave").gameObject.activeSelf);
		for (int i = 0; i < 10; i++) {
			Skater s = DB.instance.Skaters[i];
			Assert.Equal(s.txmName.text, Make.Get<Text[]>(ui, "txEntryNames")[i].text);
			Assert.Equal("class - " + s.UserClass, Make.Get<Text[]>(ui, "txEntryClass")[i].text);
		}
		Assert.Same(DB.instance.GetDefaultFace(), Make.Get<Image[]>(ui, "imgEntryFaces")[DB.instance.Skaters.IndexOf(me)].sprite);
		for (int j = 0; j < 3; j++) Assert.Equal(bm.Achieves[j] + "EX", Make.Get<Text[]>(ui, "txAchieves")[j].text);

		// the countdown, then GO starts the ranking; the player ollies until the end
		Text count = Make.Get<Text>(tm, "txCountDown");
		string seen = "", last = null;
		WaitFor(() => { if (count.text != last) seen += (last = count.text) + " "; return last == "GO!"; }, 0.1f);
		Assert.Contains("3 2 1 GO!", seen);
		Assert.False(ui.IsShowEntryList());
		// GO lists every skater at 0 in entry order (ties keep it), the player's row cyan
		host.Do("wait 0.1");
		int mine = DB.instance.Skaters.IndexOf(me);
		Assert.All(Make.Get<Text[]>(ui, "txScores"), t => Assert.Equal("0", t.text));
		Assert.Equal(me.txmName.text, names[mine].text);
		Assert.Equal(Color.cyan, names[mine].color);
		Assert.Equal(Color.white, names[(mine + 1) % 10].color);
		while (tm.LastSec > 3) { host.Do("key F"); host.Do("wait 0.8"); }

		// FINISH stops the ranking; the result board, the rank and its EX, the result saved
		WaitFor(() => count.text == "FINISH!", 0.1f);
		Assert.False(Make.Get<GameObject>(ui, "goRankList").activeSelf);
		WaitFor(() => Make.Get<Button>(ui, "btnEnd").gameObject.activeInHierarchy);
		int rank = DB.instance.Skaters.Count(s => s.score.TotalScoreBattle > me.score.TotalScoreBattle) + 1;
		Assert.True(rank <= 3, "rank " + rank);
		Assert.True(Make.Get<GameObject>(ui, "goRankListR").activeSelf);
		Assert.Equal(DB.instance.UserDisplayName, Make.Get<Text[]>(ui, "txNamesR")[rank - 1].text);
		int[] board = Make.Get<Text[]>(ui, "txScoresR").Select(t => int.Parse(t.text)).ToArray();
		Assert.Equal(board.OrderByDescending(x => x), board);
		Assert.Equal(Mathf.RoundToInt(me.score.TotalScoreBattle), board[rank - 1]);
		Assert.Equal(rank, DB.instance.CurrentRankHistory.Last());
		Assert.Equal(bm.Achieves[rank - 1], bm.AddEx);
		Assert.Equal(ex + bm.AddEx, DB.instance.CurrentEx);

		// the end button: the EX told, then back in the solo park, disconnected
		Assert.Contains("Got " + bm.AddEx + " EX", host.Do("click btnEnd"));
		host.Do("click btnOk");
		Assert.Equal(DB.GameMode.MYPARK, DB.instance.gameMode);
		Assert.Null(One<BattleManager>());
		Assert.Equal(ClientState.PeerCreated, PhotonNetwork.connectionStateDetailed);
		host.Do("click btnMenu");
		Assert.Equal((ex + bm.AddEx).ToString(), Make.Get<Text>(One<UIMainMenu>(), "txEx").text);
		Assert.Empty(host.Faults);
		// only the reloaded park's handler reports a script error
		List<string> reports = Make.Get<List<string>>(host.Server, "errors");
		int sent = reports.Count;
		Debug.LogException(new InvalidOperationException("after the battle"));
		host.Do("wait 0.5");
		Assert.Equal(sent + 1, reports.Count);

		// the server kept the result: the next start logs in with it
		host = Host.Start(dir, host.Server);
		Assert.Equal(ex + bm.AddEx, DB.instance.CurrentEx);
		Assert.Equal(rank, DB.instance.CurrentRankHistory.Single());
	}

	[Fact]
	public void LeavingBeforeTheStartAsksAndGoesBackAndUnderThirtyStaminaOnlineIsRefused() {
		host = Host.Start();
		host.Server.ClockOffset = At(12);
		// another player's closed room 1 is listed (room 0 is gone): a new room takes the next free name;
		// reading the state first clears the last start's rooms
		Assert.Equal(ClientState.PeerCreated, PhotonNetwork.connectionStateDetailed);
		var rooms = (List<Room>)typeof(PhotonNetwork).GetField("rooms", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		rooms.Add(new Room { name = "BattleRoom_1", IsOpen = false, PlayerCount = 1 });
		for (int n = 0; n < 2; n++) {
			int sta;
			Enter(out sta);
			Assert.Equal(sta - 30, DB.instance.CurrentSta);
			Assert.NotNull(One<BattleManager>());
			Assert.Equal("BattleRoom_2", PhotonNetwork.room.name);
			// n 1: Escape asks as the button does; n 0: no keeps the player in the room
			Assert.Contains("Would you like to leave the battle park", host.Do(n == 1 ? "key Escape" : "click btnLeave"));
			if (n == 0) {
				host.Do("click btnNo");
				Assert.Equal(ClientState.Joined, PhotonNetwork.connectionStateDetailed);
				host.Do("click btnLeave");
			}
			host.Do("click btnYes");
			Assert.Null(One<BattleManager>());
			Assert.Equal(DB.GameMode.MYPARK, DB.instance.gameMode);
			Assert.Equal(ClientState.PeerCreated, PhotonNetwork.connectionStateDetailed);
			Assert.Empty(DB.instance.CurrentRankHistory);
		}
		DB.instance.CurrentSta = 29;
		int left;
		Assert.Contains("Sorry, your stamina are not enough.", Enter(out left));
		Assert.True(left < 30);
		Assert.Equal(left, DB.instance.CurrentSta);
		Assert.Equal(DB.GameMode.MYPARK, DB.instance.gameMode);
		Assert.Empty(host.Faults);
	}

	[Fact]
	public void OnlineIsRefusedInTheServersMaintenanceWindow() {
		host = Host.Start();
		host.Server.ClockOffset = At(0);
		int sta;
		Assert.Contains("We are replacing park facilities now", Enter(out sta));
		Assert.Equal(sta, DB.instance.CurrentSta);
		Assert.Equal(DB.GameMode.MYPARK, DB.instance.gameMode);
		Assert.Null(One<BattleManager>());
		Assert.Empty(host.Faults);
	}
}
