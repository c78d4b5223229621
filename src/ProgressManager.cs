/*
 * Sets up a scene either as a solo park or as an online battle. Awake either wipes saved data or
 * logs in if needed, then gameAwake picks the park and branches to AwakeSolo or AwakeBattle. In
 * battle, the Photon callbacks (lobby, room list, joined room) find or create a room and then
 * place bots and the player. roomPlayerCount mirrors the room property "playerCountIncludeBot",
 * which the master client updates through AddPlayerCount. A skater's position in
 * DB.instance.Skaters is the entry number passed to battleManager.Entry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class ProgressManager : MonoBehaviour{

	public Connect connect;
	public GameObject prefabSkaterPeer;
	public UIController uiController;
	[SerializeField] ParkEditor parkEditor;
	[SerializeField] CameraController cameraController;
	[SerializeField] GameObject goCanvasSkate;
	[SerializeField] GameObject goCanvasJoy;

	BattleManager battleManager;

	public Skater skater;
	/// <summary>
	/// Counts humans plus bots in the current room as this client knows it; starts at 0.
	/// </summary>
	int roomPlayerCount = new int();
	/// <summary>
	/// Set by the first reported error so HandleErrorLog sends at most one report per instance.
	/// </summary>
	bool isReported = false;

	/// <summary>
	/// When ticked in the inspector, Awake only clears PlayerPrefs and ZDatabase, so no login,
	/// error hook or game setup happens in that run.
	/// </summary>
	[SerializeField] bool DELETEDATA = false;


	void Awake (){
		Debug.unityLogger.logEnabled = false;

		// PlayerPrefs使用時：データ削除
		if (DELETEDATA) {
			PlayerPrefs.DeleteAll ();
			ZDatabase.RemoveAllFields ();
			Debug.Log ("DELETE DATE");

		} else {

            Application.RegisterLogCallback(HandleErrorLog);

			connect = GameObject.Find ("Connector").GetComponent<Connect> ();
			DB.instance.connect = connect;

			// An empty user ID means no login yet, so gameAwake waits for AutoLogin to succeed; on
			// failure only a dialog is shown and the scene is never set up.
			if (string.IsNullOrEmpty(DB.instance.UserID)) {

				uiController.dialog.PutDialogLoading ();

                connect.ActionSuccessLogin = () => {
					uiController.dialog.RemoveDialog ();
					gameAwake ();
				};

				connect.ActionFailedLogin = () => {

                    if (DB.instance.Lang == "ja") {
						uiController.dialog.PutDialogOk("ログインに失敗しました\n少し待ってから再度\nアプリを起動して下さい");
					} else {
						uiController.dialog.PutDialogOk("Failed to data connection. Please wait for a while and then start the app again.");
					}

				};

				StartCoroutine (connect.AutoLogin ());

			} else {

				if (DB.instance.gameMode == DB.GameMode.MYPARK) {

					DB.instance.ResetUpdateParkListTime ();

					// 目標到達で問い合わせ
					if (DB.instance.NumAsk == 0 && DB.instance.CurrentEx > 50 && DB.instance.GetLastRank () == 1) {

						DB.instance.AskReviewReqest ();
						uiController.dialog.PutDialogReview ();

					}

				}

				gameAwake ();

			}
		}

	}

	/// <summary>
	/// The park ID is set before parkEditor.Init, and Skaters is replaced with an empty list so
	/// skater indices start at 0 for this scene.
	/// </summary>
	void gameAwake(){
		if (DB.instance.gameMode == DB.GameMode.BATTLE) {

			DB.instance.ParkID = 2;

		} else{
			DB.instance.ParkID = 0;
		}
		parkEditor.Init ();

		DB.instance.Skaters = new List<Skater> ();

		if (DB.instance.gameMode == DB.GameMode.BATTLE) {
			AwakeBattle ();

		} else {
			AwakeSolo ();

		}

	}

	void AwakeSolo(){
		skater = Instantiate (prefabSkaterPeer).GetComponent<Skater> ();
		DB.instance.Skaters.Add (skater);

		skater.transform.position = new Vector3 (120, 0, 0);

		goCanvasSkate.SetActive (true);
		goCanvasJoy.SetActive (true);

		skater.SetData(cameraController, uiController, goCanvasSkate.GetComponent<UISkate>());
		skater.SetMySkater ();

		uiController.Init (skater);
		cameraController.Init (skater);

		// Bot mode adds three local bots; in solo mode PutBot uses plain Instantiate and sends
		// nothing over the network.
		if (DB.instance.IsBot) {
			for (int i = 0; i < 3; i++) {
				PutBot();
			}
		}

		// 目標到達で問い合わせ
		if (DB.instance.NumAsk == 0 && DB.instance.CurrentEx > 100) {
			DB.instance.AskReviewReqest ();
			uiController.dialog.PutDialogReview ();
		}


	}

	void AwakeBattle(){
		Debug.Log ("AwakeBattle() : " + PhotonNetwork.connectionStateDetailed);

		battleManager = GetComponent<BattleManager> ();

		// Connects only from the fresh PeerCreated state; in any other state this method does
		// nothing.
		if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated) {
			Debug.Log (PhotonNetwork.GetRoomList ().Length);

			PhotonNetwork.ConnectUsingSettings ("1.0");

		}

	}

	void OnJoinedLobby(){
		Debug.Log ("OnJoinedLobby");

		//自身にニックネームをセット
		if(string.IsNullOrEmpty(PhotonNetwork.playerName)){
			// Random.Range with ints excludes the upper bound, so guest numbers run from 1 to
			// 9998.
			PhotonNetwork.playerName = "Guest" + Random.Range(1,9999);
		}
	}

	void OnReceivedRoomListUpdate(){

		RoomInfo[] rooms = PhotonNetwork.GetRoomList ();

		// With no rooms at all, room 0 is created. If rooms exist but none is open, the name comes
		// from the room count, or the next number that no listed room holds: three closed rooms
		// give "BattleRoom_3", or "BattleRoom_4" when one of them is "BattleRoom_3".
		if (rooms.Length == 0) {
			Debug.Log ("ルームが一つもありません");
			MakeNewRoom (0);
		} else {

			string roomName = string.Empty;
			for (int i = 0; i < rooms.Length; i++) {
				Debug.Log ("RoomName:" + rooms [i].name);
				Debug.Log ("isOpen:" + rooms [i].IsOpen);
				Debug.Log ("playerCount:" + rooms [i].PlayerCount);

				if (rooms [i].IsOpen) {
					roomName = rooms[i].name;
					break;
				}

			}

			if (roomName != string.Empty) {
				PhotonNetwork.JoinRoom(roomName);

			} else {
				// Starts from the room count so the first guess at a free name is usually new, and
				// steps up until no listed room has the name.
				int roomNumber = rooms.Length;
				while (System.Array.Exists (rooms, r => r.name == "BattleRoom_" + roomNumber)) {
					roomNumber++;
				}
				MakeNewRoom (roomNumber);
			}

		}

	}

	/// <summary>
	/// Bot players are fetched first, and the room is created only if that fetch succeeds; on
	/// failure the player is sent back to the solo park in MYPARK mode.
	/// </summary>
	void MakeNewRoom(int roomNumber){

		DB.instance.connect.GetBotPlayers (() => {

			RoomOptions ro = new RoomOptions ();
			ro.MaxPlayers = (byte)10;

			PhotonNetwork.CreateRoom("BattleRoom_" + roomNumber.ToString(), ro, null);
			PhotonNetwork.autoCleanUpPlayerObjects = false;

		}, () => {
			
            if (DB.instance.Lang == "ja") {
                uiController.dialog.PutDialogOk("通信に失敗しました");
			} else {
				uiController.dialog.PutDialogOk("Failed to data connection.");
			}

			DB.instance.gameMode = DB.GameMode.MYPARK;
			SceneManager.LoadScene("SoloPark");
		});

	}

	void OnJoinedRoom(){

		Debug.Log ("OnJoinedRoom -> playerCountIncludeBot : " + PhotonNetwork.room.CustomProperties["playerCountIncludeBot"]);

		// Convert.ToInt32(null) gives 0, so a room with no count property yet is treated as empty.
		roomPlayerCount = System.Convert.ToInt32(PhotonNetwork.room.customProperties ["playerCountIncludeBot"]);
		Debug.Log ("JOINROOM - PLAYER COUNT : " + roomPlayerCount);

		// The master publishes its bot stock and the count; every other client adopts the master's
		// bot stock instead.
		if (PhotonNetwork.isMasterClient) {
			ExitGames.Client.Photon.Hashtable hash = PhotonNetwork.room.customProperties;
			hash ["BotStock"] = DB.instance.GetStrBotStock ();
			hash ["playerCountIncludeBot"] = roomPlayerCount;
			PhotonNetwork.room.SetCustomProperties(hash);

		} else {
			DB.instance.SetBotStockByStr(PhotonNetwork.room.customProperties ["BotStock"].ToString());
		}

		// botを配置
		if (PhotonNetwork.isMasterClient && roomPlayerCount == 0) {

			// Gives 1 to 54, so rolls up to 10 (10 of 54) place no bots and fewer bots are more
			// likely; for example a roll of 30 falls in 28–34 and places 3 bots.
			int random = Random.Range (1, 55);
			int numYet = 0;

			if (random > 10 && random <= 19) {
				numYet = 1;
			} else if (random > 19 && random <= 27) {
				numYet = 2;
			} else if (random > 27 && random <= 34) {
				numYet = 3;
			} else if (random > 34 && random <= 40) {
				numYet = 4;
			} else if (random > 40 && random <= 45) {
				numYet = 5;
			} else if (random > 45 && random <= 49) {
				numYet = 6;
			} else if (random > 49 && random <= 52) {
				numYet = 7;
			} else if (random > 52 && random <= 54) {
				numYet = 8;
			} else if (random > 54 && random <= 55) {
				numYet = 9;
			}

			Debug.Log ("numYet: " + numYet);
			for (int i = 0; i < numYet; i++) {
				PutBot ();
			}

            // Delays the camera's skate update by 1 when bots were placed.
            if (numYet > 0) cameraController.WaitSkateUpdate = 1f;

		}

		// プレイヤーを配置
		GameObject go = PhotonNetwork.Instantiate(prefabSkaterPeer.name, DB.instance.GetRandomPosition(), Quaternion.identity, 0);
		skater = go.GetComponent<Skater>();

		// マスター以外なら自分の番号まで空要素
		if (!PhotonNetwork.isMasterClient) {
			// Pads with nulls so this client's skater lands at index roomPlayerCount, the same
			// number passed to battleManager.Entry below.
			for (int i = 0; i < roomPlayerCount; i++) {
				DB.instance.Skaters.Add (null);
			}
		}

		// 自分のスケータを配列に追加
		DB.instance.Skaters.Add (skater);
		skater.SyncMineSkater ();

		go.name = DB.instance.UserDisplayName;

		goCanvasSkate.SetActive (true);
		goCanvasJoy.SetActive (true);

		uiController.ShowBattleUI ();

		skater.SetMySkater ();
		skater.SetData (cameraController, uiController, goCanvasSkate.GetComponent<UISkate>());
		skater.MenuToSkate ();
		cameraController.Init (skater);

		battleManager.Entry (roomPlayerCount, DB.instance.UserDisplayName);

		if (PhotonNetwork.isMasterClient) {
			// The master counts itself only after Entry used the pre-increment count as its own
			// entry number.
			AddPlayerCount ();
		}

		skater.sound.StartWait ();

	}

	public void PutBot(){

		Skater skaterBot;

		if (DB.instance.gameMode == DB.GameMode.BATTLE) {
			
			// Battle bots are scene objects, and each one raises the shared count through the room
			// properties, so this path needs a joined room.
			GameObject goBot = PhotonNetwork.InstantiateSceneObject (prefabSkaterPeer.name, Vector3.zero, Quaternion.identity, 0, null); 
			skaterBot = goBot.GetComponent<Skater>();
			AddPlayerCount (1);

		} else {
			skaterBot = Instantiate (prefabSkaterPeer).GetComponent<Skater> ();
			skaterBot.SetUic (uiController);
		}

		DB.instance.Skaters.Add (skaterBot);
		skaterBot.IsAi = true;
		skaterBot.StartSkater ();

		skaterBot.transform.position = DB.instance.GetRandomPosition ();

		if (DB.instance.gameMode == DB.GameMode.BATTLE) {
			skaterBot.SyncMineSkater ();
			// A bot's entry number is its index in Skaters, which it was just appended to.
			battleManager.Entry (DB.instance.Skaters.Count - 1, skaterBot.skai.botInfo.UserDisplayName);
		}
		
	}

	// ラグを防ぐために、基本はマスタークライアントのみ実行、プロパティを用いて他プレイヤーに参加人数を通知
	public void AddPlayerCount(int n = 1){

		// n may be negative: a disconnect passes -1.
		roomPlayerCount += n;
		ExitGames.Client.Photon.Hashtable hash = PhotonNetwork.room.customProperties;
		hash ["BotStock"] = DB.instance.GetStrBotStock ();
		hash ["playerCountIncludeBot"] = roomPlayerCount;
		PhotonNetwork.room.SetCustomProperties(hash);


		// Closes the room only when the count equals exactly 9, so OnReceivedRoomListUpdate no
		// longer offers it. A later drop back to 8 does not reopen it.
		if (roomPlayerCount == 9) {
			PhotonNetwork.room.IsOpen = false;
		}

	}

	void OnPhotonPlayerDisconnected(PhotonPlayer p){

		Debug.Log ("OnPhotonPlayerDisconnected() count: " + DB.instance.Skaters.Count);
		Debug.Log ("OnPhotonPlayerDisconnected() p.ID: " + p.ID);

		// Skips this client's own skater, null padding and bots, and removes any human skater
		// whose Pid matches the player who left.
		for (int i = 0; i < DB.instance.Skaters.Count; i++) {

			if (DB.instance.Skaters[i] == skater) {
				continue;
			}

			if(DB.instance.Skaters[i] == null){
				continue;
			}

			if (DB.instance.Skaters[i].IsAi) {
				continue;
			}

			if (DB.instance.Skaters [i].Pid == p.ID) {

				Debug.Log ("i: " + i);
				DB.instance.Skaters.RemoveAt (i);

				// ラグ防止の為、マスター以外処理しない。プレイヤー人数の変化は、マスターのﾒｿｯﾄﾞでsetPlayerCustomProperties()で通知する。
				if (PhotonNetwork.isMasterClient) {
					AddPlayerCount ( -1);
				}
				// RemoveAt shifts the later skaters down one place, so the index is stepped back
				// to avoid skipping the next one.
				i--;
			}

		}
			
		battleManager.RelistBeforeBattle ();


	}

	void OnMasterClientSwitched(){
		Debug.Log ("SwitchMaster :" + PhotonNetwork.isMasterClient);

		if(PhotonNetwork.isMasterClient){
			// A newly promoted master takes the shared count from the room property, because its
			// own copy was never kept up to date by AddPlayerCount.
			roomPlayerCount = System.Convert.ToInt32 (PhotonNetwork.room.customProperties ["playerCountIncludeBot"]);

			foreach (Skater s in DB.instance.Skaters) {
				if (s != null && s.IsAi) {
					s.ReStartAsBot ();
				}
			}

			battleManager.timeManager.battleParkIn ();
		}
	}

    /// <summary>
    /// Only the first message of type Exception or Error is sent, with the user ID, message and
    /// stack trace. Every later message is ignored.
    /// </summary>
    void HandleErrorLog(string condition, string stackTrace, LogType type) {

        if (isReported) {
            return;
        }

        if (type == LogType.Exception || type == LogType.Error) {
            isReported = true;
            var str = "ERROR -> UserID: " + DB.instance.UserID 
                        + " HANDLE_CONDITION: " + condition
                        + " ------------- HANDLE_STACKTRACE: " + stackTrace;

            DB.instance.connect.ErrorReport(str);
        }

    }
    
}
