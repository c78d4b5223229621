/*
 * Runs one networked battle round from the lobby wait to the results screen. Steps are chained by
 * Invoke delays and by callbacks handed to TimeManager: the wait callback schedules PrepareBattle,
 * which schedules showEntry, which on the master schedules StartBattle, and StartBattle installs
 * the go, finish and end callbacks. On the master client, each step is also sent by RPC to the
 * other peers through every human skater's PhotonView, and AI skaters are paused or released
 * there. The shared skater list in DB.instance drives ranking, the results order and the
 * experience award.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleManager : MonoBehaviour {
	[SerializeField] private CameraController cameraController;
	[SerializeField] private UIBattle uiBattle;
	public ProgressManager progressManager;
	public TimeManager timeManager;

	private Skater[] sortedPlayers;
	private int rankMine;
	/// <summary>
	/// Experience awarded to ranks 1, 2 and 3. Awake overwrites these defaults with values scaled
	/// from the rank history.
	/// </summary>
	public int[] Achieves = new int[] { 30, 20, 10 };

	private Vector3[] posStart = new Vector3[] {
		new Vector3(+120, 0, +30), new Vector3(+120, 0, -30), new Vector3(-120, 0, +30), new Vector3(-120, 0, -30), new Vector3(+120, 0, 0),
		new Vector3(0, 0, +120), new Vector3(+70, 0, +90), new Vector3(+70, 0, -90), new Vector3(-70, 0, +90), new Vector3(-70, 0, -90),
	};

	private Vector3[] posResultByRank = new Vector3[] {
		new Vector3(-70, 0, +70),
		new Vector3(-71.5f, 0, +68.5f),
		new Vector3(-68.7f, 0, +69),
		new Vector3(-73.5f, 0, +70),
		new Vector3(-67, 0, +70),
		new Vector3(-70, 0, +67),
		new Vector3(-70, 0, +73),
		new Vector3(-67, 0, +68),
		new Vector3(-73, 0, +73),
		new Vector3(-67, 0, +73), 
	};


	
	#region .
	private void Awake() {
		progressManager = GetComponent<ProgressManager>();
		timeManager = GetComponent<TimeManager>();
		uiBattle.Init(); 

		// When the timer's wait callback fires and at least 10 skaters are present, PrepareBattle
		// runs 3 seconds later. Otherwise a bot is added through ProgressManager to fill the
		// field.
		timeManager.ActBattleWait = () => {
			if (DB.instance.Skaters.Count >= 10) {
				Invoke("PrepareBattle", 3);
			} else {
				progressManager.PutBot();
			}
		};

		int sum_rank = DB.instance.GetSumRank(DB.instance.CurrentRankHistory);
		// Integer division. For example, sum_rank 50 gives ad = 19 - (40 / 10) = 15, so the awards
		// become 45, 30 and 15.
		int ad = (19 - ((sum_rank - 10) / 10));
		Achieves[0] = ad * 3;
		Achieves[1] = ad * 2;
		Achieves[2] = ad;
		Debug.Log(sum_rank + " / " + ad);
	}
	#endregion



	#region -----バトル前-----
	public void Entry(int nmb, string dname) {
		// With more than 10 skaters, the list and entry message are left unchanged.
		if(DB.instance.Skaters.Count > 10) {
			return;
		}

		// List rows are 1-based, so slot number nmb goes in row nmb + 1. The score column stays a
		// placeholder until ReList fills it.
		uiBattle.SetList(nmb + 1, dname, "-----");
		if (DB.instance.Lang == "ja") {
			uiBattle.ShowMes(dname + " が入場しました", Color.white);
		} else {
			uiBattle.ShowMes(dname + " is come in.", Color.white);
		}

		if (PhotonNetwork.isMasterClient) {
			timeManager.battleParkIn();
		}
	}

	public void PrepareBattle() {
		// A pending showEntry means preparation has already run. Returning here keeps the RPC
		// broadcast and the messages from repeating.
		if (IsInvoking("showEntry")) {
			return;
		}
		// Clearing the wait callback stops the timer from scheduling PrepareBattle again.
		timeManager.ActBattleWait = null;


		if (PhotonNetwork.isMasterClient) {
			var ps = DB.instance.Skaters.Where(s => s.IsAi == false);
			foreach (var p in ps) {
				// One RPC is sent per human skater's view to every other peer.
				p.photonView.RPC("prepareBattle", PhotonTargets.Others);
			}
		}
		Debug.Log("prepareBattle");

		progressManager.uiController.ShowSkateUI(false);
		if (PhotonNetwork.isMasterClient) {
			foreach (Skater s in DB.instance.Skaters) {
				if (s.IsAi == true) {
					s.skai.ToPause(false);
				}
			}
		}

		progressManager.skater.sound.EndWait();
		if (DB.instance.Lang == "ja") {
			uiBattle.ShowMes("バトルを開始します", Color.white);
		} else {
			uiBattle.ShowMes("Start the battle.", Color.white);
		}
		uiBattle.LoadEntryThumbnail();

		Invoke("showEntry", 3);
	}
	
	private void showEntry() {
		cameraController.SetMode(CameraController.ModeCamera.BATTLEPAUSE);
		uiBattle.ShowEntryList(true);

		if (PhotonNetwork.isMasterClient) {
			// Only the master starts the battle. Other peers start when they receive the
			// startBattle RPC.
			Invoke("StartBattle", 5);
		}
	}

	void Update() {
		if (PhotonNetwork.isMasterClient) {
			// This backup schedule applies only while no StartBattle is pending, so it never
			// stacks with the 5-second Invoke from showEntry.
			if(uiBattle.IsShowEntryList() && !IsInvoking("StartBattle")) {
				Invoke("StartBattle", 3);
			}
		}
	}

	public void StartBattle() {
		if (PhotonNetwork.isMasterClient) {
			var ps = DB.instance.Skaters.Where(s => s.IsAi == false);
			foreach (var p in ps) {
				p.photonView.RPC("startBattle", PhotonTargets.Others);
			}

			foreach (Skater s in DB.instance.Skaters) {
				if (s.IsAi == true) {
					s.skai.EndPause();
					// Only the master places AI skaters. Each client places its own skater a few
					// lines below.
					s.Tra.position = DB.instance.GetRandomPosition();
					s.Tra.LookAt(new Vector3(0, 10, 0));
				}
			}
		}

		progressManager.skater.transform.position = DB.instance.GetRandomPosition();
		progressManager.skater.Tra.LookAt(new Vector3(0,10,0));
		progressManager.skater.sound.StartBattle();
		uiBattle.ShowEntryList(false);
		progressManager.uiController.ShowSkateUI(true);
		cameraController.SetMode(CameraController.ModeCamera.SKATE);
		timeManager.StartTimer();

		// Each callback is installed here, after StartTimer, so it belongs to this round.
		timeManager.ActBattleGo = () => {
			ReList();
			foreach(Skater s in DB.instance.Skaters) {
				s.score.StartAttackBattle();
			}
		};
		timeManager.ActOnFinish = () => {
			progressManager.skater.uiController.ShowSkateUI(false);
			uiBattle.RemoveList();

			if (PhotonNetwork.isMasterClient) {
				foreach (Skater s in DB.instance.Skaters) {
					if (s.IsAi == true) {
						s.skai.ToPause(false);
					}
				}
			}
		};
		timeManager.ActEndFinish = () => {
			resultAllSkater();
			foreach (Skater s in DB.instance.Skaters) {
				s.score.EndAttack();
			}
			ReList();
			uiBattle.ShowResult(GetRankOrder());
			progressManager.skater.sound.stop();
			DB.instance.UpdRankHistory(rankMine);

			// rankMine is 1-based, so rank 1 reads Achieves[0]. Ranks past 3 get no experience.
			if (rankMine <= 3) {
				AddEx = Achieves[rankMine - 1];
				DB.instance.CurrentEx += AddEx;
			}
			// The end button appears whether saving succeeds or fails; failure also shows a
			// dialog.
			DB.instance.connect.SaveBattleResult(
				() => {
					uiBattle.ShowEndButton();
				},
				() => {
					if (DB.instance.Lang == "ja") {
						progressManager.uiController.dialog.PutDialogOk("通信に失敗しました");
					} else {
						progressManager.uiController.dialog.PutDialogOk("Failed to data connection.");
					}
					uiBattle.ShowEndButton();
				}
			);
		};
	}
	#endregion

	public void ReList() {
		// Skaters are sorted by battle score, highest first. Row c + 1 and the rank label both
		// take position c + 1.
		sortedPlayers = DB.instance.Skaters.OrderByDescending(p => p.score.TotalScoreBattle).ToArray();
		for (int c = 0; c < sortedPlayers.Length; c++) {
			uiBattle.SetList(c + 1, sortedPlayers[c].txmName.text,
				Mathf.RoundToInt(sortedPlayers[c].score.TotalScoreBattle).ToString()
			);
			sortedPlayers[c].txmRank.text = (c + 1).ToString();

			// Only the local human skater (not AI and not another peer) is highlighted, and its
			// position is stored as rankMine.
			if (!sortedPlayers[c].IsAi && !sortedPlayers[c].IsOtherPeer) {
				uiBattle.SetColor(c, Color.cyan);
				rankMine = c + 1;
			} else {
				uiBattle.SetColor(c, Color.white);
			}
		}
	}

	/// <summary>
	/// Returns indices into DB.instance.Skaters in rank order. For example, scores [5, 9, 7] give
	/// [1, 2, 0].
	/// </summary>
	public int[] GetRankOrder() {
		sortedPlayers = DB.instance.Skaters.OrderByDescending(p => p.score.TotalScoreBattle).ToArray();
		int[] array = new int[sortedPlayers.Length];
		for (int i = 0; i < sortedPlayers.Length; i++) {
			array[i] = DB.instance.Skaters.IndexOf(sortedPlayers[i]);
		}
		return array;
	}

	public int AddEx;

	public void RelistBeforeBattle() {
		uiBattle.ResetListBySkaters();

		for (int n = 0; n < DB.instance.Skaters.Count; n++) {
			// Before the battle, rank labels simply follow the order of the skater list.
			DB.instance.Skaters[n].txmRank.text = (n + 1).ToString();
		}
	}

	private void resultAllSkater() {
	}

	private void lookAfter() {
		for (int n = 0; n < DB.instance.Skaters.Count; n++) {
			// Each skater is placed by list index, faces the camera's horizontal position, then
			// turns 180 degrees from that heading.
			DB.instance.Skaters[n].Tra.position = posResultByRank[n];
			DB.instance.Skaters[n].Tra.LookAt(cameraController.GetHorizontalPosition());
			DB.instance.Skaters[n].Tra.Rotate(0, 180, 0);
		}
	}

	public void EndBattle() {
		// Leaves the Photon room and disconnects, then returns to the solo park mode and scene.
		PhotonNetwork.LeaveRoom(true);
		PhotonNetwork.Disconnect();
		DB.instance.gameMode = DB.GameMode.MYPARK;
		SceneManager.LoadScene("SoloPark");
	}
}
