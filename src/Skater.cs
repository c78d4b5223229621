/*
 * Drives one skateboarder: its setup as a local player, a bot or a remote networked copy; its
 * push, ollie and stick-spin input; and a per-physics-step loop that steers, aligns to the ground,
 * rotates in the air and detects landing. StartSkater and then SetMySkater or SetOtherPeer fetch
 * the sibling components, and Init needs skedi already assigned. Input methods write shared fields
 * (spinType, spinForceSide, spinForceFlip, TimeOllieBtn, VecOllie, yy) that FixedUpdate and
 * onAirRotation read each step. A landing runs Randing, which schedules scoreEndTrick and then
 * putScore 0.03 s apart. Photon RPCs exchange skater data, animations, battle start and scores
 * with the other clients.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Only a local instance runs physics. FixedUpdate returns at once while IsOtherPeer is true, which
/// is its starting value until SetMySkater or ReStartAsBot clears it.
/// </summary>
public class Skater : MonoBehaviour {
	public CameraController cameraController;
	public UIController uiController;
	public ThirdPersonNetwork thirdPersonNetwork;
	public PhotonView photonView;
	public BattleManager battleManager;
	public Transform Tra;
	public Rigidbody Rigi;
	public SkaterState skst;
	public SkaterGrind grind;
	public SkaterRun skrun;
	public SkaterEdit skedi;
	public UISkate skeui;
	public SkaterAI skai;
	public GameSound sound;
	public SkaterScore score;
	public EventReceiver eventReceiver;
	public Transform CenterOfBalance;
	Transform UnderOfBalance;
	public TextMesh txmRank;
	public TextMesh txmName;
	public string UserName;
	public string UserClass;
	public string UserWear;
	/// <summary>
	/// Direction of the current air spin. Randing sets it back to NONE. While already in OLLIE,
	/// OllieBtnUp changes it only if it is still NONE.
	/// </summary>
	public SpinType spinType = SpinType.NONE;
	public UnityAction ActRanding;
	/// <summary>
	/// Base spin rate in degrees per second. onAirRotation multiplies the spin forces by
	/// Time.deltaTime before RotateAround, so 340 turns 6.8° in a 0.02 s step.
	/// </summary>
	float spin_force = 340f;
	/// <summary>
	/// Heading in degrees that ground alignment combines with the surface normal. Steering, tilt
	/// correction, nollies and stance switches change it, and air rotation copies it back from the
	/// transform.
	/// </summary>
	public float yy;
	float lerpX;
	float lerpZ;
	/// <summary>
	/// Last measured distance to a surface while airborne. Below 0.4, onAirRotation calls Randing.
	/// It is zeroed on the ground, on landing and after a fall.
	/// </summary>
	public float DisHigh;
	public Vector3 VelocityHoriz;
	/// <summary>
	/// While true, FixedUpdate does nothing. SetMySkater and ReStartAsBot clear it; SetOtherPeer
	/// sets it.
	/// </summary>
	public bool IsOtherPeer = true;
	Vector3 axisAirUp;//回転する前のUpベクトル回転の軸
	Vector3 axisAirRight;//回転する前のRightベクトル回転の軸
	/// <summary>
	/// Signed spin rates in degrees per second. The side rate turns the body around its up axis and
	/// the flip rate turns it around axisAirRight. Both decay in the air and are zeroed on landing
	/// or on a crash.
	/// </summary>
	float spinForceSide;
	float spinForceFlip;
	/// <summary>
	/// Stick vector read when the ollie button is released. Its angle picks the spin direction and
	/// its length the spin strength.
	/// </summary>
	public Vector2 VecOllie;
	/// <summary>
	/// Steering stick read every step. Its angle selects push, brake or turn, and lengths up to 0.1
	/// count as no input.
	/// </summary>
	public Vector2 VecPush;
	/// <summary>
	/// Velocity from the previous step, compared against the current one to detect a sudden
	/// slowdown.
	/// </summary>
	public Vector3 PreVel;
	/// <summary>
	/// Jump charge. OllieBtnDown sets it to 0.6, FixedUpdate raises it by 3 per second while it is
	/// between 0 and 1, and Ollie clamps it to 0.7–1 as a multiplier of the jump force.
	/// </summary>
	public float TimeOllieBtn;
	/// <summary>
	/// Counts down each step. While it is positive, onAirRotation does not tilt the body toward the
	/// surface ahead.
	/// </summary>
	float timeNoWallRide;
	/// <summary>
	/// Push-kick cooldown. The kick sets it to 0.5 s, and further kicks are ignored until it runs
	/// out.
	/// </summary>
	float timeBufPush;
	public float TimeBufWarp;
	public bool IsNollie;
	public bool IsAi;
	public int Pid;//photonのplayerID
	/// <summary>
	/// Bot trick list, walked in order by cntQueueBot and wrapping to 0 at the end.
	/// </summary>
	List<TrickInfo> queueBotAir;//botのリスト
	int cntQueueBot;
	public ParticleSystem[] effectsGacha;
	DateTime staTime;
	TimeSpan staLastTime;
	/// <summary>
	/// Throttles the stamina checks: the counter climbs to 50 and then triggers a check, so a check
	/// runs once per 51 physics steps.
	/// </summary>
	int cntCheckSpan;
	/// <summary>
	/// Stamina consumptions since entering the current park. At 20, the score sum is turned into EX
	/// and both values reset.
	/// </summary>
	int consumptionStaminaOnePark = 0;


	/// <summary>
	/// Runs setup once per registered skater. It returns if this skater is not in
	/// DB.instance.Skaters or if skedi is already set. skedi is assigned before the AI branch calls
	/// SetMySkater, so the skedi check in SetMySkater does not re-enter this method.
	/// </summary>
	public void StartSkater() {

		if (!DB.instance.Skaters.Contains(this))
			return;
		if (skedi != null)
			return;

		// Faces the park origin and stores that yaw as the starting heading.
		transform.LookAt(Vector3.zero);
		yy = transform.eulerAngles.y;
		skedi = GetComponent<SkaterEdit>();
		skedi.SetSkater();
		skst = skedi.GetComponentByModel<SkaterState>();
		skst.Init();

		if (IsAi) {
			SetMySkater();
			skai = GetComponent<SkaterAI>();
			skai.Init();
			// Outside battles the bot takes its look and trick queue from the current park mode
			// and hides its labels. In battles it loads bot info and keeps only non-grind tricks,
			// so bot ollies never pick a grind trick.
			if (DB.instance.gameMode != DB.GameMode.BATTLE) {
				if (DB.instance.gameMode == DB.GameMode.MYPARK) {
					skai.SetAvatarRandom();
					queueBotAir = DB.instance.dbTrick.queueTrickA;
				} else if (DB.instance.gameMode == DB.GameMode.OTHERPARK) {
					skai.SetAvatar (uiController.uiPopGoPark.CurrentStrWear);
					queueBotAir = DB.instance.dbTrick.GetTrickQueueByStr (uiController.uiPopGoPark.CurrentStrTrick);
				}
				txmRank.gameObject.SetActive(false);
				txmName.gameObject.SetActive(false);
			}else{
				skai.botInfo = DB.instance.GetBot ("");
				queueBotAir = DB.instance.dbTrick.GetTrickQueueByStr (skai.botInfo.StrTrick).Where(t => t.Type != TrickInfo.TrickType.GRIND).ToList();
				txmName.text = skai.botInfo.UserDisplayName;
				skai.SetAvatar (skai.botInfo.StrWear);
				UserWear = skai.botInfo.StrWear;
				UserName = skai.botInfo.UserName;
				UserClass = skai.botInfo.Class;
			}
		}
		// In battle mode this enables network sync and caches the PhotonView that every RPC in
		// this class goes through.
		if (DB.instance.gameMode == DB.GameMode.BATTLE) {
			battleManager = GameObject.Find ("Attach").GetComponent<BattleManager> ();
			thirdPersonNetwork = GetComponent<ThirdPersonNetwork> ();
			thirdPersonNetwork.enabled = true;
			photonView = GetComponent<PhotonView> ();
		}
	}

	/// <summary>
	/// Turns an existing skater into a locally driven battle bot. It reuses the existing skedi,
	/// looks up bot data by the current UserName and filters out grind tricks. It ends with
	/// SetMySkater, which turns physics and colliders on.
	/// </summary>
	public void ReStartAsBot(){
		IsOtherPeer = false;
		yy = transform.eulerAngles.y;
		skst = skedi.GetComponentByModel<SkaterState>();
		skst.Init();
		battleManager = GameObject.Find ("Attach").GetComponent<BattleManager> ();
		skai = GetComponent<SkaterAI>();
		skai.Init ();
		skai.botInfo = DB.instance.GetBot (UserName);
		queueBotAir = DB.instance.dbTrick.GetTrickQueueByStr (skai.botInfo.StrTrick).Where(t => t.Type != TrickInfo.TrickType.GRIND).ToList();
		thirdPersonNetwork = GetComponent<ThirdPersonNetwork> ();
		thirdPersonNetwork.enabled = true;
		photonView = GetComponent<PhotonView> ();
		SetMySkater ();
	}


	/// <summary>
	/// Caches the transform, the body and the sibling components, then rebinds the animation
	/// events. It needs skedi, because EventReceiver is taken from its model. SetMySkater and
	/// SetOtherPeer both call it, so it can run more than once.
	/// </summary>
	void Init() {
		Tra = transform;
		Rigi = GetComponent<Rigidbody>();
		grind = GetComponent<SkaterGrind>();
		grind.Init();
		score = GetComponent<SkaterScore>();
		score.Init();
		skrun = GetComponent<SkaterRun>();
		skrun.Init();
		eventReceiver = skedi.GetComponentByModel<EventReceiver>();
		sound = GameObject.Find ("Attach").GetComponent<GameSound>();
		// CenterOfBalance is the origin of the ground rays; UnderOfBalance is the origin of the
		// forward landing ray.
		CenterOfBalance = Tra.Find("CenterOfBalance");
		UnderOfBalance = Tra.Find("UnderOfBalance");
		SetReceiver();
	}

	/**
主に初期化時に、Skaterに必要なコンポーネントを取得するために実行する
*/
	public void SetMySkater() {
		IsOtherPeer = false;

		if (skedi == null) //AIはここを通過する
			StartSkater();
		Init();
		// Turns on the colliders and dynamic physics that SetOtherPeer turns off.
		Transform trGuard = transform.Find ("penetrateGuard");
		trGuard.GetComponent<CapsuleCollider> ().enabled = true;
		trGuard.gameObject.SetActive (true);
		UnderOfBalance.gameObject.SetActive(true);
		UnderOfBalance.GetComponent<SphereCollider>().enabled = true;
		CenterOfBalance.gameObject.SetActive(true);
		CenterOfBalance.GetComponent<SphereCollider>().enabled = true;
		GetComponent<SphereCollider>().enabled = true;
		Rigi.isKinematic = false;
		Rigi.useGravity = true;
		grind.enabled = true;
		score.enabled = true;
		enabled = true;
		// The rank label starts as the current number of registered skaters.
		txmRank.text = DB.instance.Skaters.Count.ToString ();

		// Bots keep the identity set in StartSkater. Only the human player copies profile,
		// textures and wear from DB.instance.
		if (IsAi)
			return;
		UserName = DB.instance.UserID;
		UserClass = DB.instance.GetClass (DB.instance.CurrentRankHistory);
		txmName.text = DB.instance.UserDisplayName;
		txmRank.gameObject.SetActive(false);
		txmName.gameObject.SetActive(false);
		skedi.SetAllTex (DB.instance.Textures);
		UserWear = DB.instance.StrWear;
		if (DB.instance.gameMode != DB.GameMode.BATTLE) {
			uiController.SetSelector();
		}
	}

	public void SetTxmRank(int num){
		txmRank.text = num.ToString ();
	}

	/**
 * 部屋を作ってオブジェクトの操作の中枢をこのオブジェクトにする場合Start()記述の代わりについでにこの関数を実行する
 */
	public void SetData(CameraController cc, UIController uic, UISkate uis) {
		cameraController = cc;
		uiController = uic;
		skeui = uis;
		skeui.Init(this);
	}

	public void SetUic(UIController uic){
		uiController = uic;
	}

	/**
 * 自分ではない相手のスケーター情報をセットする
 */
	public void SetOtherPeer() {
		// Builds a remote copy: gravity off, kinematic body, colliders and balance spheres off,
		// and grind, score and this component disabled. Neither FixedUpdate nor the grind logic
		// runs on it, so its motion comes from network sync.
		IsOtherPeer = true;

		if (skedi == null) //AIはここを通過する
			StartSkater();
		Init();
		Rigi.useGravity = false;
		Rigi.isKinematic = true;
		GetComponent<SphereCollider>().enabled = false;
		CenterOfBalance.GetComponent<SphereCollider>().enabled = false;
		CenterOfBalance.gameObject.SetActive(false);
		UnderOfBalance.GetComponent<SphereCollider>().enabled = false;
		UnderOfBalance.gameObject.SetActive(false);
		Transform trGuard = transform.Find ("penetrateGuard");
		trGuard.GetComponent<CapsuleCollider> ().enabled = false;
		trGuard.gameObject.SetActive (false);
		grind.enabled = false;
		score.enabled = false;
		enabled = false;
	}

	/**
 * 他のクライアントに同クラス下のアニメーションを再生させる
 */
	public void SyncAnmation(string name, float time) {
		if(photonView == null){
			Debug.Log("photonView is null");
			return;
		}
		photonView.RPC ("receiveAnimation", PhotonTargets.Others, name,time);
	}

	[PunRPC]
	void receiveAnimation(string name, float time) {
		if (skst == null)
			return;
		StartCoroutine(DelayMethod(Time.deltaTime *5f, delegate {		
			skst.toCrossFade(name, time);
		}));
	}

	/// <summary>
	/// Waits the given scaled time, then runs the action once.
	/// </summary>
	IEnumerator DelayMethod(float waitTime, UnityAction action){
		yield return new WaitForSeconds (waitTime);
		action ();
	}




	//____________________MULTIPLAY用関数


	public void SyncEditSkater() {
	
		if (photonView == null)
			photonView = GetComponent<PhotonView> ();
		if (!photonView.isMine && (DB.instance.ViewId < photonView.viewID)) { //指定したPhotonViewが自分のかどうか。photonViewはどこでスポーンされたか情報を持っているみたいに捉えて良い
			foreach (Skater sk in DB.instance.Skaters) {
				if (!sk.IsOtherPeer) {
					sk.SyncMineSkater ();
				}
			}
			return;
		}
	}

	/// <summary>
	/// Sends wear, display name, user name, class, list index, player ID and the bot flag. The
	/// player's values come from DB.instance, and its view ID is stored as DB.instance.ViewId. A
	/// bot sends its botInfo instead.
	/// </summary>
	public void SyncMineSkater(){
	
		Pid = PhotonNetwork.player.ID;
		if (!IsAi) {
			photonView.RPC ("receiveEditSkater", PhotonTargets.Others, DB.instance.StrWear, DB.instance.UserDisplayName, DB.instance.UserID, DB.instance.GetClass (DB.instance.CurrentRankHistory),     DB.instance.Skaters.IndexOf (this), Pid, IsAi);
			DB.instance.ViewId = photonView.viewID;
		} else {
			photonView.RPC ("receiveEditSkater", PhotonTargets.Others, skai.botInfo.StrWear, skai.botInfo.UserDisplayName, skai.botInfo.UserName, skai.botInfo.Class,     DB.instance.Skaters.IndexOf (this), Pid, IsAi);
		}
	}


	[PunRPC]
	void receiveEditSkater(string wear,string dname, string uname, string c, int index, int p, bool isai) {
		Debug.Log ("receiveEditSkater() "+gameObject.name+"   dname: "+dname+"   index: "+index+"pid: "+p+" isai: "+isai);
		if (DB.instance.Skaters.IndexOf (this) > -1)
			return;
		if (index < 0)
			return;

		if (this.photonView == null)
			this.photonView = GetComponent<PhotonView> ();
		if (DB.instance.Skaters.Count <= index) {
			DB.instance.Skaters.Add (this);
		} else {
			Debug.Log (DB.instance.Skaters.Count);
			DB.instance.Skaters [index] = this;
		}
		// Must come after the list insertion. StartSkater, reached through SetOtherPeer, returns
		// early for unlisted skaters, and it sets the skedi used by SetAllTex below.
		SetOtherPeer();
		// Only the master client counts the player, so the count rises once per arrival.
		if (PhotonNetwork.isMasterClient)
			battleManager.progressManager.AddPlayerCount (1);
		skedi.SetAllTex (DB.instance.GetHashByStrWear(wear));
		UserWear = wear;
		txmName.text = dname;
		// The label is 1-based: index 0 shows "1".
		txmRank.text = (index+1).ToString ();
		UserName = uname;
		UserClass = c;
		Pid = p;
		IsAi = isai;
		battleManager.Entry (index, dname);

	}




	/**
 * prepareとstartがセットになったメソッド化を試みたが、オーバーロードにした方が分かりやすいので個別で実行するようにした
 */
	[PunRPC]
	void prepareBattle() {
		Debug.Log ("prepareBattle()");
		// Only the human local skater forwards to the battle manager, so bots and remote copies
		// receiving the same RPC do not trigger it again.
		if (!IsAi && !IsOtherPeer)
			battleManager.PrepareBattle();

	}
	[PunRPC]
	void startBattle() {
		Debug.Log ("startBattle()");
		// Same filter as prepareBattle: only the local human skater starts the battle.
		if (!IsAi && !IsOtherPeer)
			battleManager.StartBattle();
	}


	void OnDestroy() {

	}
	//___________________________MULTIPLAY用関数-----


	//InputControllerから移植
	public void SetReceiver() {
		if (eventReceiver == null)
			return;
		eventReceiver.actPushKick = () => {
			if (timeBufPush > 0)
				return;
			timeBufPush = 0.5f;
			soundPushAdjust(Rigi.velocity.magnitude);
			// Speeds under 5 become 6, and speeds from 5 up to 11 become 10, both along the facing
			// direction. At 11 or more the kick changes nothing. For example, 3 → 6 and 8 → 10.
			if (Rigi.velocity.magnitude < 5)
				Rigi.velocity = Tra.forward * 6f;
			else if (Rigi.velocity.magnitude < 11)
				Rigi.velocity = Tra.forward * 10f;
		};
		eventReceiver.actRandingEnd = () => {
			// Unless the skater is airborne or crouching, a human with stamina 0 becomes TIRED and
			// the skate UI hides; everyone else returns to IDLE.
			if (skst.state != SkaterState.State.AIR && skst.state != SkaterState.State.CROUCH) {
				if (!IsAi && DB.instance.CurrentSta == 0) {
					skst.ToState(SkaterState.State.TIRED, true);
					uiController.ShowSkateUI(false);
				} else
					skst.ToState (SkaterState.State.IDLE, true);
			}
		};
		eventReceiver.actRunRandingEnd = () => {
			skst.ToState(SkaterState.State.RUNWAIT, false);

		};
		eventReceiver.actFallOverEnd = () => {
			// After a fall, the skater stops completely and the height is cleared before returning
			// to IDLE.
			Rigi.velocity = Vector3.zero;
			DisHigh = 0.0f;
			skst.ToState(SkaterState.State.IDLE, false);
		};
		eventReceiver.actCoffinEnd = () => {
			skst.ToState(SkaterState.State.IDLE, false);
		};
	}

	/// <summary>
	/// Starts the crouch before an ollie and is ignored while jumping or fallen. When the skater is
	/// not running and not in a coffin without a given trick, a bot peeks at
	/// queueBotAir[cntQueueBot] without advancing it, and a player calls GetTrickNextA(false).
	/// OllieBtnUp later advances or calls it with true.
	/// </summary>
	public void OllieBtnDown(TrickInfo trickInfo = null) {

		if (skst.state == SkaterState.State.AIR || skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.FALLOVER
			||skst.state == SkaterState.State.RUNJUMP || skst.state == SkaterState.State.COFFINJUMP)
			return;
		if (!skrun.OnRun && skst.state != SkaterState.State.COFFIN) {

			if (trickInfo == null) {
				if(IsAi){
					if(queueBotAir.Count <= cntQueueBot)
						cntQueueBot = 0;
					trickInfo = queueBotAir[cntQueueBot];
				}else{
					trickInfo = DB.instance.dbTrick.GetTrickNextA (false);
				}
			}
			IsNollie = trickInfo.Type == TrickInfo.TrickType.NOLLIE;
			skst.ToState(SkaterState.State.CROUCH, false);
			if (!IsAi) {
				// A player under speed 12 in the skate camera gains 8%, for example 10 → 10.8.
				if (Rigi.velocity.magnitude < 12f && cameraController.mode == CameraController.ModeCamera.SKATE) {
					Rigi.velocity = Rigi.velocity * 1.08f;
				}
			}
		}
		if (grind.railSlowTime > 0) {
			grind.railSlowTime = 0;
		}
		// Starts the jump charge, which FixedUpdate grows until the button is released.
		TimeOllieBtn = 0.6f;
	}



	/// <summary>
	/// Has two roles. In OLLIE, the stick adds to the running spin. Otherwise it launches the jump
	/// (run jump, coffin jump or trick ollie), records the trick for scoring and sets the spin from
	/// the stick.
	/// </summary>
	public void OllieBtnUp() {
		if (skst.state == SkaterState.State.RUNJUMP || skst.state == SkaterState.State.COFFINJUMP || skst.state == SkaterState.State.FALLOVER)
			return;
		grind.StopSparks();

		if (skst.state == SkaterState.State.OLLIE) {
			// Air adjustment: coe is the stick length divided by 4, capped at 0.5. A stick length
			// of 1 adds 340 × 0.25 = 85°/s on top of the current rates.
			if (VecOllie.magnitude > 0.3f) {

				// Atan2(x, y) measures from stick-up: 0 is forward, 90 right, -90 left and ±180
				// back. The branches cover the whole circle with 60° straight sectors and 30°
				// diagonals.
				angleStickOllie = (Mathf.Atan2(VecOllie.x, VecOllie.y) * Mathf.Rad2Deg);

				float coe = VecOllie.magnitude / 4f;
				if (coe > 0.5f)
					coe = 0.5f;
				//正面の時
				if (angleStickOllie <= 30 && angleStickOllie >= -30) {
					spinForceFlip += (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.FRONT;
				//背面の時
				} else if (angleStickOllie >= 150 || angleStickOllie <= -150) {
					spinForceFlip -= (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.BACK;
				//右の時
				} else if (angleStickOllie >= 60 && angleStickOllie <= 120) {
					spinForceSide += (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.RIGHT;
				//左の時
				} else if (angleStickOllie <= -60 && angleStickOllie >= -120) {
					spinForceSide -= (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.LEFT;
				//斜めの時
				//右前
				} else if (angleStickOllie > 30 && angleStickOllie < 60) {
					spinForceFlip += (spin_force * coe);
					spinForceSide += (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.FRONTRIGHT;
				//後ろ右
				} else if (angleStickOllie > 120 && angleStickOllie < 150) {
					spinForceFlip -= (spin_force * coe);
					spinForceSide += (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.BACKRIGHT;
				//前左
				} else if (angleStickOllie < -30 && angleStickOllie > -60) {
					spinForceFlip += (spin_force * coe);
					spinForceSide -= (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.FRONTLEFT;
				//左後ろ向
				} else if (angleStickOllie < -120 && angleStickOllie > -150) {
					spinForceFlip -= (spin_force * coe);
					spinForceSide -= (spin_force * coe);
					if (spinType == SpinType.NONE)
						spinType = SpinType.BACKLEFT;
				}
			}
			// Clears the charge and the stick so the next release does not reuse them.
			TimeOllieBtn = 0;
			VecOllie = Vector2.zero;
			return;
		}

		// On foot the jump is a fixed 15000 upward force with no trick.
		if (skrun.OnRun) {
			skst.ToState(SkaterState.State.RUNJUMP, false);
			Rigi.AddForce(Vector3.up * 15000);
			return;
		}
		TrickInfo trickInfo;
		if (skst.state == SkaterState.State.COFFIN) {
			trickInfo = DB.instance.dbTrick.GetTrickInfo(999);
		} else {
			// The bot takes its current trick and advances. With 3 tricks, a counter of 2 becomes
			// 3 and wraps to 0.
			if(IsAi){
				trickInfo = queueBotAir[cntQueueBot];
				cntQueueBot ++;
				if(queueBotAir.Count <= cntQueueBot)
					cntQueueBot = 0;
			}else{
				trickInfo = DB.instance.dbTrick.GetTrickNextA (true);
			}
		}
		Ollie(trickInfo);
		score.SetTrick(trickInfo);
		if (!IsAi) {
			skeui.SetTrick (trickInfo, score.CurrentScore);
		}

		//スティック方向
		if (VecOllie.magnitude > 0.3f) {
			angleStickOllie = (Mathf.Atan2(VecOllie.x, VecOllie.y) * Mathf.Rad2Deg);
			float coe = VecOllie.magnitude / 1.5f;
			if (coe > 1f)
				coe = 1f;
			//正面の時
			if (angleStickOllie <= 30 && angleStickOllie >= -30) {
				spinType = SpinType.FRONT;
				spinForceFlip = spin_force * coe;
			//背面の時
			} else if (angleStickOllie >= 150 || angleStickOllie <= -150) {
				spinType = SpinType.BACK;
				spinForceFlip = -spin_force * coe;
			//右の時
			} else if (angleStickOllie >= 60 && angleStickOllie <= 120) {
				spinType = SpinType.RIGHT;
				spinForceSide = spin_force * coe;
			//左の時
			} else if (angleStickOllie <= -60 && angleStickOllie >= -120) {
				spinType = SpinType.LEFT;
				spinForceSide = -spin_force * coe;
			//斜めの時
			//右前
			} else if (angleStickOllie > 30 && angleStickOllie < 60) {
				spinType = SpinType.FRONTRIGHT;
				spinForceSide = spin_force * coe;
				spinForceFlip = spin_force * coe;
			//後ろ右
			} else if (angleStickOllie > 120 && angleStickOllie < 150) {
				spinType = SpinType.BACKRIGHT;
				spinForceSide = spin_force * coe;
				spinForceFlip = -spin_force * coe;
			//前左
			} else if (angleStickOllie < -30 && angleStickOllie > -60) {
				spinType = SpinType.FRONTLEFT;
				spinForceSide = -spin_force * coe;
				spinForceFlip = spin_force * coe;
			//左後ろ向
			} else if (angleStickOllie < -120 && angleStickOllie > -150) {
				spinType = SpinType.BACKLEFT;
				spinForceSide = -spin_force * coe;
				spinForceFlip = -spin_force * coe;
			}
		}

		axisAirUp = Tra.up;//トリック中の軸のズレを防止
		axisAirRight = Tra.right;//トリック中の軸のズレを防止

		// Jumping leaves any grind and cancels the rail slowdown.
		if (grind.grindType != SkaterGrind.GrindType.NONE)
			grind.grindType = SkaterGrind.GrindType.NONE;
		if (grind.railSlowTime > 0) {
			grind.railSlowTime = 0;
		}
	}


	/// <summary>
	/// Applies the take-off: it sets the motion name, handles nollie mirroring, enters OLLIE or
	/// COFFINJUMP and adds the jump impulse.
	/// </summary>
	public void Ollie(TrickInfo trickInfo){
		skst.TrickName = trickInfo.MotionName;
		//ノーリーだった場合
		IsNollie = trickInfo.Type == TrickInfo.TrickType.NOLLIE;
		if (skst.state == SkaterState.State.COFFIN)
			IsNollie = false;
		// A nollie turns the body 180° and mirrors the X scale. Randing undoes this with
		// SwitchStance on landing.
		if (IsNollie) {
			yy += 180f;
			Tra.Rotate (0, 180f, 0);
			if (Tra.localScale.x == 1f)
				Tra.localScale = new Vector3 (-1, 1, 1);
			else
				Tra.localScale = new Vector3 (1, 1, 1);
		}
		//救済処置
		if (skst.state == SkaterState.State.COFFIN) {
			skst.ToState (SkaterState.State.COFFINJUMP, false);
		} else {
			skst.ToState (SkaterState.State.OLLIE, false);
		}
		//壁に対して垂直のとき
		if ((Tra.eulerAngles.z > 89 && Tra.eulerAngles.z < 91) || (Tra.eulerAngles.z > 269 && Tra.eulerAngles.z < 271)) {
			Rigi.AddForce (Tra.up * 8000 + Vector3.up * 4000);
		} else {
			// Otherwise force = (9000 + 900 × max(0, 10 − vy)) × charge. With vy 0 and charge 0.9
			// that is 18000 × 0.9 = 16200. Rising at vy 12 gives coe 0, so 8100.
			float coe = 10 - Rigi.velocity.y;
			if (coe < 0)
				coe = 0;
			if (TimeOllieBtn > 1f)
				TimeOllieBtn = 1f;
			else if (TimeOllieBtn < 0.7f)
				TimeOllieBtn = 0.7f;
			if (skst.state == SkaterState.State.COFFINJUMP)
				TimeOllieBtn = 0.7f;
			Rigi.AddForce ((Vector3.up * 9000 + Vector3.up * 900 * (coe)) * TimeOllieBtn);
		}
		if (grind.grindType != SkaterGrind.GrindType.NONE) {
			SoundPut ("railto",1f);
		} else {
			if (skst.state != SkaterState.State.COFFINJUMP) {
				SoundPut ("ollie",0.5f);
			}
		}

	}



	// フリック弾いたらすぐ回転する　
	public void SpinRight() {
		if (skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.AIR || skst.state == SkaterState.State.RUNJUMP || skst.state == SkaterState.State.COFFINJUMP)
			return;
		spinType = SpinType.RIGHT;
		spinForceSide = spin_force;
		OllieBtnUp();
	}
	public void SpinBack() {
		if (skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.AIR || skst.state == SkaterState.State.RUNJUMP || skst.state == SkaterState.State.COFFINJUMP)
			return;
		spinType = SpinType.BACK;
		spinForceFlip = -spin_force;
		OllieBtnUp();
	}
	public void SpinBackRight() {
		if (skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.AIR || skst.state == SkaterState.State.RUNJUMP || skst.state == SkaterState.State.COFFINJUMP)
			return;
		spinType = SpinType.BACKRIGHT;
		spinForceSide = spin_force;
		spinForceFlip = -spin_force;
		OllieBtnUp();
	}

	/// <summary>
	/// Stops all motion, moves to a random spawn point and faces the origin.
	/// </summary>
	public void ToEntry() {
		Rigi.velocity = Vector3.zero;
		Rigi.angularVelocity = Vector3.zero;
		Tra.position = DB.instance.GetRandomPosition ();
		Tra.LookAt (Vector3.zero);
	}
	public void ToMenu() {
		Rigi.velocity = Vector3.zero;
		uiController.OpenMenu();
		skst.ToState(SkaterState.State.POSE, false);
	}
	public void MenuToSkate() {
		skst.ToState(SkaterState.State.IDLE, false);
		SetReceiver();
	}
	public void IdleOnMenu() {
		skst.ToState(SkaterState.State.IDLE, false);
		// The 40° turn is undone by PoseOnMenu(true).
		Tra.Rotate(0, 40, 0);
		SetReceiver();
	}
	public void PoseOnMenu(bool returnRot = false) {
		if (returnRot)
			Tra.Rotate(0, -40, 0);
		skst.ToState(SkaterState.State.POSE, false);
		SetReceiver();
	}

	public void Coffin(bool isStart) {
		// Starting a coffin while in the air becomes COFFINJUMP instead.
		if (isStart) {
			if (skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.AIR)
				skst.ToState(SkaterState.State.COFFINJUMP, false);
			else
				skst.ToState(SkaterState.State.COFFIN, false);
		} else {
			skst.ToState(SkaterState.State.COFFINRETURN, false);
		}
	}


	float angleStickPush;
	float angleStickOllie;
	float transformInclinationX;
	float transformInclinationZ;
	/// <summary>
	/// Per-step order: stamina bookkeeping (human, outside battle), timers, ride sound, then
	/// exclusive modes (fall-over, grind, run) that return early. After those come ground steering,
	/// tilt correction and alignment. An airborne result returns before slip removal and the stance
	/// switch.
	/// </summary>
	void FixedUpdate() {
		if (IsOtherPeer)
			return;

		if (IsAi) {
			skai.ToFixedUpdate();
		} else {
			if (uiController != null ) {
				if (DB.instance.gameMode != DB.GameMode.BATTLE) {
					// In the menu, no physics runs. Every 51 steps it computes (StartRecover + 1
					// min) − now and adds 1 stamina once both the minutes and seconds parts are ≤
					// 0. For example, 20 s left → no refill; 5 s past → refill.
					if (uiController.IsMenu()) {
						if (cntCheckSpan >= 50) {
							cntCheckSpan = 0;
							staTime = DB.instance.StartRecover;
							staLastTime = System.DateTime.Now.Subtract (staTime.AddMinutes (1)).Negate ();
							if (staLastTime.Minutes <= 0 && staLastTime.Seconds <= 0) {
								DB.instance.FluctStamina (1);
								uiController.uiHeader.ResetHeaderInfo ();
							}
						} else {
							cntCheckSpan++;
						}
						return;
					}
					// While skating outside the gacha camera, every 51 steps it checks
					// (StartRecover + 6 s) − now and consumes stamina once the seconds part of
					// that span is ≤ 0.
					if (cameraController.mode != CameraController.ModeCamera.GACHA) {
						if (cntCheckSpan >= 50) {
							cntCheckSpan = 0;
							staTime = DB.instance.StartRecover;
							staLastTime = System.DateTime.Now.Subtract (staTime.AddSeconds (6)).Negate ();
							if (staLastTime.Seconds <= 0) {
								DB.instance.consumStamina ();
								consumptionStaminaOnePark++;
								// After 20 consumptions the park score sum becomes EX. The
								// counters reset whether or not any EX was added.
								if (consumptionStaminaOnePark == 20) {
									int addEx = DB.instance.AddEx (score.Sum);
									if (addEx > 0) {
										//通信量軽減のためにCompleteでEX表示
										DB.instance.connect.SaveEx (() => {
											uiController.uiMainMenu.SetExOnBtn (DB.instance.CurrentEx);
											skeui.PutAddEx (addEx);
											if (DB.instance.gameMode == DB.GameMode.OTHERPARK) {
												Debug.Log ("visit");
												DB.instance.connect.Visit (addEx);
											}
										}, () => {
											if (DB.instance.Lang == "ja") {
												uiController.dialog.PutDialogOk ("通信に失敗しました\nEXを追加出来ませんでした");
											} else {
												uiController.dialog.PutDialogOk ("Failed to data connection.\nCould not add EX.");
											}
										});
									}
									consumptionStaminaOnePark = 0;
									score.Sum = 0;
								}
							}
						} else {
							cntCheckSpan++;
						}
					}
				}
			}

			//パーク端の壁
			if (cameraController.mode == CameraController.ModeCamera.GACHA) {
				// In gacha camera mode the park wraps: crossing ±400 on X or Z mirrors the
				// position to the opposite side, kept on its ±400 line so it is not mirrored back.
				if (Tra.position.x > 400 || Tra.position.x < -400) {
					Tra.position = new Vector3 (Mathf.Clamp (Tra.position.x * -1, -400, 400), Tra.position.y, Tra.position.z);
				}
				if (Tra.position.z > 400 || Tra.position.z < -400) {
					Tra.position = new Vector3 (Tra.position.x, Tra.position.y, Mathf.Clamp (Tra.position.z * -1, -400, 400));
				}
			}
		}

		// From 0.6 the charge reaches 1 after about 0.13 s of holding the button. A quick tap
		// still gets 0.7 from the clamp in Ollie.
		if (TimeOllieBtn > 0.0f && TimeOllieBtn < 1f)
			TimeOllieBtn += Time.deltaTime * 3;

		//ウォールライド修正し始めて壁から離れてもすぐ壁ライドになる防止
		if (timeNoWallRide > 0.0f) {
			timeNoWallRide -= Time.deltaTime;
		}
		if (timeBufPush > 0) {
			timeBufPush -= Time.deltaTime;
		}
		if (TimeBufWarp > 0) {
			TimeBufWarp -= Time.deltaTime;
		}

		// Above speed 1, grounded states play the ride sound at the current speed, and turns
		// report 1.3 × speed.
		if (Rigi.velocity.magnitude > 1.0f) {
			if (skst.state == SkaterState.State.IDLE || skst.state == SkaterState.State.PUSH || skst.state == SkaterState.State.CROUCH || skst.state == SkaterState.State.RANDING) {
				soundSwitchRide(true, Rigi.velocity.magnitude);
			} else if (DisHigh < 0.4f && (skst.state == SkaterState.State.COFFIN || skst.state == SkaterState.State.COFFINRETURN)) {
				soundSwitchRide(true, Rigi.velocity.magnitude);
			} else if (skst.state == SkaterState.State.TURNRIGHT || skst.state == SkaterState.State.TURNLEFT) {
				soundSwitchRide(true, Rigi.velocity.magnitude * 1.3f);
			} else {
				soundSwitchRide(false);
			}
		} else {
			soundSwitchRide(false);
		}

		//角度のリセット
		if (Rigi.angularVelocity.magnitude > 1.0f) {
			Debug.Log("REMOVE ANGULAR VELOCITY");
			Rigi.angularVelocity = Vector3.zero;
		}

		////fallover
		if (skst.state == SkaterState.State.FALLOVER) {
			// Velocity is divided by 1.05 each step and the body lies along the ground below. The
			// return skips all later steering.
			Rigi.velocity = Rigi.velocity / 1.05f;
			RaycastHit hit;
			if (Physics.Raycast(CenterOfBalance.position, Vector3.down, out hit, 1f)) {
				Quaternion q = Quaternion.FromToRotation(Vector3.up, hit.normal);
				q *= Quaternion.Euler(0.0f, yy, 0.0f);
				Tra.rotation = q;
			}
			return;
		} else if (skst.state == SkaterState.State.TIRED) {
			// The skater slows by dividing by 1.1 per step, then stops. The dialog opens only when
			// neither a dialog nor the menu is open, so it does not reopen every step.
			if (Rigi.velocity.magnitude > 1) {
				Rigi.velocity = Rigi.velocity / 1.1f;
			} else {
				Rigi.velocity = Vector3.zero;
				if (!uiController.dialog.IsDialogActive () && !uiController.IsMenu()) {
					// With GetTotalX() of at least 5, a yes/no dialog offers PayX(5). Success
					// restores 100 stamina and the skate UI; a failure or No opens the menu.
					// Otherwise an OK dialog leads to the menu.
					if (DB.instance.GetTotalX () >= 5) {				
						uiController.dialog.ActYes = () => {
							uiController.dialog.PutDialogLoading ();
							DB.instance.PayX (5, true, () => {
								skst.ToState (SkaterState.State.IDLE, false);
								DB.instance.FluctStamina (100);
								uiController.uiHeader.ShowHeader (false);
								uiController.ShowSkateUI (true);
								if (DB.instance.Lang == "ja") {
									uiController.dialog.PutDialogOk ("スタミナを回復しました");
								} else {
									uiController.dialog.PutDialogOk ("Recovered stamina.");
								}
							}, () => {
								uiController.dialog.ActOk = () => {
									ToMenu ();
								};
								if (DB.instance.Lang == "ja") {
									uiController.dialog.PutDialogOk ("通信に失敗しました\nメニューに戻ります");
								} else {
									uiController.dialog.PutDialogOk ("Failed to data connection.");
								}
							});
						};
						uiController.dialog.ActNo = () => {
							ToMenu ();
						};
						if (DB.instance.Lang == "ja") {
							uiController.dialog.PutDialogYesNo ("スタミナが切れました。\nX5消費して回復しますか？");
						} else {
							uiController.dialog.PutDialogYesNo ("Stamina has run out.\nWould you like to recover by consumimg X 5？");
						}
						uiController.uiHeader.ShowHeader (true);
					} else {
						uiController.dialog.ActOk = () => {
							ToMenu ();
						};
						if (DB.instance.Lang == "ja") {
							uiController.dialog.PutDialogOk ("スタミナが切れました\nメニューに戻ります");
						} else {
							uiController.dialog.PutDialogOk ("Stamina has run out.");
						}
					}
				}
			}
		}
		// While grinding, the grind component moves the skater and the rest of the step is
		// skipped.
		if (grind.grindType != SkaterGrind.GrindType.NONE) {
			grind.OnGrind();
			soundSwitchGrind (Rigi.velocity.magnitude);
			return;
		} else {
			if (skrun.OnRun) {
				skrun.RunUpdate ();
				return;
			}

			////緊急回避
			if (skst.state == SkaterState.State.IDLE || skst.state == SkaterState.State.TURNRIGHT || skst.state == SkaterState.State.TURNLEFT) {
				// If speed drops by more than 2 in one step while rolling level, a force of −800 ×
				// previous velocity is added. A previous speed of 8 gives 6400.
				if (Rigi.velocity.magnitude - PreVel.magnitude < -2) {
					if (Tra.rotation.eulerAngles.x < 1 && Tra.rotation.eulerAngles.x > -1) {
						if (Tra.rotation.eulerAngles.z < 1 && Tra.rotation.eulerAngles.z > -1) {
							Rigi.AddForce (PreVel * -800);
						}
					}
				}
			}

			PreVel = Rigi.velocity;
			if (VecPush.magnitude > 0.1f) {
				angleStickPush = (Mathf.Atan2(VecPush.x, VecPush.y) * Mathf.Rad2Deg);

				// A forward push changes heading by angle / 100 per step, for example 20° → 0.2°.
				if (angleStickPush < 30 && angleStickPush > -30) {
					skst.ToState(SkaterState.State.PUSH, false);
					yy += angleStickPush / 100;
					if (skst.state == SkaterState.State.RUNJUMP) {
						Rigi.AddForce(Tra.forward * 10);
					}
					if (skst.state == SkaterState.State.COFFIN) {
						if (Rigi.velocity.magnitude < 10) {
							Rigi.AddForce(Tra.forward * 100);
						}
					}
					//////逆走
				} else if ((angleStickPush > 150 || angleStickPush < -150) && Rigi.velocity.magnitude > 0.0f) {
					// Backward stick brakes by dividing velocity by 1.1 each step, except in OLLIE
					// and RANDING.
					skst.ToState(SkaterState.State.BRAKE, false);
					if (skst.state != SkaterState.State.OLLIE && skst.state != SkaterState.State.RANDING)
						Rigi.velocity /= 1.1f;
					//////真横 空中
				} else if (skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.RUNJUMP) {
					// In a jump, sideways stick pushes 200 along the velocity rotated 90° about
					// world up.
					if (angleStickPush > 0) {
						Rigi.AddForce(Quaternion.Euler(0, 90, 0) * Rigi.velocity.normalized * 200);
					} else {
						Rigi.AddForce(Quaternion.Euler(0, 90, 0) * Rigi.velocity.normalized * -200);
					}
					//////真横 地上
				} else {
					// On the ground, heading changes by angle / 50 per step, for example 90° →
					// 1.8°. With a mirrored scale, the left and right turn animations swap.
					yy += angleStickPush / 50;
					if (Tra.localScale.x == 1)
						skst.ToState(angleStickPush > 0 ? SkaterState.State.TURNRIGHT : SkaterState.State.TURNLEFT, false);
					else
						skst.ToState(angleStickPush > 0 ? SkaterState.State.TURNLEFT : SkaterState.State.TURNRIGHT, false);
				}

				if (grind.railSlowTime > 0) {
					grind.railSlowTime = 0;
				}
			} else {
				if (grind.grindType == SkaterGrind.GrindType.NONE) {
					skst.ToDefault();
				}
			}

			////傾き修正
			if (base.transform.up.y > +0.1) {
				transformInclinationX = Tra.rotation.eulerAngles.x;
				transformInclinationZ = Tra.rotation.eulerAngles.z;
				if (transformInclinationX > 180)
					transformInclinationX = transformInclinationX - 360;
				if (transformInclinationZ > 180)
					transformInclinationZ = transformInclinationZ - 360;
				if (Mathf.Abs (transformInclinationX) < Mathf.Abs (transformInclinationZ)) {
					yy -= transformInclinationZ / (3f * Rigi.velocity.magnitude + 1f);
				}
			} else if (base.transform.up.y <= 0.1 && base.transform.up.y >= -0.1) {
				transformInclinationX = Tra.rotation.eulerAngles.x;
				transformInclinationZ = Tra.rotation.eulerAngles.z;
				if (transformInclinationX > 180)
					transformInclinationX = transformInclinationX - 360;
				if (transformInclinationZ > 180)
					transformInclinationZ = transformInclinationZ - 360;
				if (Mathf.Abs (transformInclinationX) < Mathf.Abs (transformInclinationZ)) {
					yy -= transformInclinationZ / (20f * Rigi.velocity.magnitude + 1f);
				}
			}


			////地面の上で
			RaycastHit hit2;
			// The ray runs 100 units along the body down. Only Ground, Jib, GrindCollider and
			// JibChild tags count. Over 1.2 away, or in a jump state, the skater is airborne and
			// the step ends. Closer, the body turns 30% toward the surface normal with heading yy.
			if (Physics.Raycast(CenterOfBalance.position, -Tra.up, out hit2, 100)) {
				if (hit2.transform.tag == "Ground" || hit2.transform.tag == "Jib" || hit2.transform.tag == "GrindCollider" || hit2.transform.tag == "JibChild") {

					if (hit2.distance > 1.2
						|| skst.state == SkaterState.State.OLLIE
						|| skst.state == SkaterState.State.AIR
						|| skst.state == SkaterState.State.RUNJUMP
						|| skst.state == SkaterState.State.COFFINJUMP) {
						// Beyond 1.5 a non-jumping skater becomes AIR, and a coffin becomes
						// COFFINJUMP.
						if (hit2.distance > 1.5f && skst.state != SkaterState.State.OLLIE && skst.state != SkaterState.State.RUNJUMP && skst.state != SkaterState.State.COFFIN && skst.state != SkaterState.State.COFFINJUMP) {
							skst.ToState(SkaterState.State.AIR, false);
						}
						if (hit2.distance > 1.5f && skst.state == SkaterState.State.COFFIN) {
							skst.ToState(SkaterState.State.COFFINJUMP, false);
						}
						onAirRotation(hit2.distance);
						return;
					} else {
						Quaternion q = Quaternion.FromToRotation(Vector3.up, hit2.normal);

						if(yy == Mathf.NegativeInfinity || yy == Mathf.Infinity){
							Debug.Log("yy is infinity");
						}
						q *= Quaternion.Euler(0.0f, yy, 0.0f);

						Tra.rotation = Quaternion.Lerp(Tra.rotation, q, 0.3f);
						if (DisHigh != 0.0f)
							DisHigh = 0.0f;
					}
				}

			} else {
				// With no surface within 100, the skater is airborne and 100 is passed as the
				// distance.
				if (skst.state != SkaterState.State.OLLIE && skst.state != SkaterState.State.AIR) {
					skst.ToState(SkaterState.State.AIR, false);
				}
				onAirRotation(100f);
			}


			//////横に進まない
			if (skst.state != SkaterState.State.OLLIE && skst.state != SkaterState.State.AIR) {
				// Removes the sideways part of velocity: v = (3, 0, 4) with right = (1, 0, 0)
				// gives a dot of 3 and leaves (0, 0, 4).
				float dot = Vector3.Dot(Rigi.velocity, Tra.right);

				Rigi.velocity = Rigi.velocity - Tra.right * dot;
			}

			//////スタンス自動変更
			if (Rigi.velocity.magnitude > 0.01f) {
				if (skst.state == SkaterState.State.IDLE || skst.state == SkaterState.State.RANDING) {
					if (IsAi || cameraController.mode != CameraController.ModeCamera.GACHA) {
						float sinY = Mathf.Sin (Tra.rotation.eulerAngles.y * Mathf.Deg2Rad);//上下
						float cosY = Mathf.Cos (Tra.rotation.eulerAngles.y * Mathf.Deg2Rad);//左右
						bool isMatch = Mathf.Abs (Rigi.velocity.x) > Mathf.Abs (Rigi.velocity.z);
						if ((!isMatch && (Rigi.velocity.z > 1 && cosY < -0.5)) || (!isMatch && (Rigi.velocity.z < -1 && cosY > 0.5))
							|| isMatch && (Rigi.velocity.x > 1 && sinY < 0.5) || isMatch && (Rigi.velocity.x < -1 && sinY > 0.5)) {
							SwitchStance ();
						}
					}
				}
			}
		}
	}




	/// <summary>
	/// Turns the body 180° and flips the X mirror; two calls restore the original.
	/// </summary>
	public void SwitchStance() {
		yy += 180f;
		Tra.Rotate(0, 180f, 0);
		if (Tra.localScale.x == 1f)
			Tra.localScale = new Vector3(-1, 1, 1);
		else
			Tra.localScale = new Vector3(1, 1, 1);
	}



	/// <summary>
	/// Acts when pitch or roll lies between 60° and 300° (exactly 180° excluded) and ground is
	/// within 0.8 below. Outside OLLIE it lifts the body by (up + world up) / 4. In OLLIE it is a
	/// crash: the body lies flat, enters FALLOVER, spin and charge clear and the trick score is
	/// dropped.
	/// </summary>
	public void TouchBalance() {
		Vector3 euler = Tra.eulerAngles;
		if ((euler.x > 180 && euler.x < 300)
			|| (euler.x < 180 && euler.x > 60)
			|| (euler.z > 180 && euler.z < 300)
			|| (euler.z < 180 && euler.z > 60)) {
			RaycastHit hit;
			if (Physics.Raycast(CenterOfBalance.position, Vector3.down, out hit, 0.8f)) {
				if (skst.state != SkaterState.State.OLLIE) {
					Tra.position += (Tra.up + Vector3.up) / 4f;
				} else {
					Quaternion q = Quaternion.FromToRotation(Vector3.up, hit.normal);
					q *= Quaternion.Euler(0.0f, yy, 0.0f);
					Tra.rotation = q;

					skst.ToState(SkaterState.State.FALLOVER, false);
					spinForceSide = 0;
					spinForceFlip = 0;
					TimeOllieBtn = 0;
					VecOllie = Vector2.zero;
					grind.ResetOneTrick();
					if (!IsAi)
						skeui.RemoveScore();
					score.Reset();
				}
			}
		}
	}

	/// <summary>
	/// Called each airborne step with the surface distance. It rotates around
	/// GetCenterOfBodyPosition by rate × dt, reports the same angle to the score, decays the rate
	/// and then searches for a landing surface.
	/// </summary>
	void onAirRotation(float dis) {
		if (skst.state == SkaterState.State.RANDING)
			return;
		//GetCenterOfBodyPosition()の場所を中心に回転
		if (spinType == SpinType.RIGHT || spinType == SpinType.LEFT) {
			Tra.RotateAround(GetCenterOfBodyPosition(), Tra.up, spinForceSide * Time.deltaTime);
			score.SetSpin(spinForceSide * Time.deltaTime, false);
			// Above 10°/s, the rate loses half of itself per second: 340 at dt 0.02 becomes 336.6.
			if (spinForceSide > 10 || spinForceSide < -10) {
				spinForceSide -= Time.deltaTime * spinForceSide / 2;
			}
		} else if (spinType == SpinType.BACK || spinType == SpinType.FRONT) {
			if (skst.state != SkaterState.State.COFFINJUMP) {
				// For nollies the flip turns in the opposite sense.
				if (IsNollie)
					Tra.RotateAround(GetCenterOfBodyPosition(), axisAirRight, -spinForceFlip * Time.deltaTime);
				else
					Tra.RotateAround(GetCenterOfBodyPosition(), axisAirRight, spinForceFlip * Time.deltaTime);
				score.SetSpin(spinForceFlip * Time.deltaTime, true);
				if (spinForceFlip < -10 || spinForceFlip > 10) {
					spinForceFlip -= Time.deltaTime * spinForceFlip / 2;
				}
			}
		} else if (spinType == SpinType.FRONTRIGHT || spinType == SpinType.BACKRIGHT ||
			spinType == SpinType.FRONTLEFT || spinType == SpinType.BACKLEFT) {
			if (skst.state != SkaterState.State.COFFINJUMP) {
				if (IsNollie)
					Tra.RotateAround(GetCenterOfBodyPosition(), axisAirRight, -spinForceFlip * Time.deltaTime);
				else
					Tra.RotateAround(GetCenterOfBodyPosition(), axisAirRight, spinForceFlip * Time.deltaTime);
				Tra.RotateAround(GetCenterOfBodyPosition(), Tra.up, spinForceSide * Time.deltaTime);
				score.SetSpin(spinForceSide * Time.deltaTime, false);
				score.SetSpin(spinForceFlip * Time.deltaTime, true);
				// On diagonals the side rate decays only while positive and the flip rate only
				// while negative.
				if (spinForceSide > 0) {
					spinForceSide -= Time.deltaTime * spinForceSide / 2;
				}
				if (spinForceFlip < 0) {
					spinForceFlip -= Time.deltaTime * spinForceFlip / 2;
				}
			}
		}
		// The heading follows the rotated body so ground alignment continues from it.
		yy = Tra.localEulerAngles.y;
		DisHigh = dis;

		//曲がりながら空中から壁に着地したとき
		if (spinType == SpinType.NONE || spinType == SpinType.RIGHT || spinType == SpinType.LEFT) {
			RaycastHit hit;
			if (Physics.Raycast(UnderOfBalance.position, Rigi.velocity.normalized, out hit, 8.0f)) {
				if (hit.transform.tag == "Ground" || hit.transform.tag == "Jib" || hit.transform.tag == "JibChild") {
					Quaternion q = Quaternion.FromToRotation(Vector3.up, hit.normal);
					q *= Quaternion.Euler(0.0f, yy, 0.0f);
					DisHigh = hit.distance;
					if (Rigi.velocity.normalized.y > -0.2f || hit.normal.y > 0.4f) {
						if (timeNoWallRide <= 0 && DisHigh > 0.1f) {
							Tra.rotation = Quaternion.Lerp(Tra.rotation, q,  0.2f/DisHigh );//距離に応じて回転
						}
					}
				}
			}
		} else {
			RaycastHit hit;
			// Flips cast straight down 1.2 units, and TouchBalance decides whether the tilt means
			// a crash.
			if (Physics.Raycast(CenterOfBalance.position, -Vector3.up, out hit, 1.2f)) {
				if (hit.transform.tag == "Ground" || hit.transform.tag == "Jib" || hit.transform.tag == "JibChild") {
					TouchBalance();
					DisHigh = hit.distance;
				}
			} else {
				if (Physics.Raycast(UnderOfBalance.position, Rigi.velocity.normalized, out hit, 8.0f)) {
					if (hit.transform.tag == "Ground" || hit.transform.tag == "Jib" || hit.transform.tag == "JibChild") {
						DisHigh = hit.distance;
					}
				}
			}
		}

		if (DisHigh < 0.4f) {
			Randing();
		}
	}

	/// <summary>
	/// Skipped when already landing or fallen, rising faster than 3, or while scoring is pending.
	/// Otherwise it keeps the lowest vertical speed in VelRandY, clears spin and charge, and starts
	/// the scoring chain.
	/// </summary>
	public void Randing() {
		if (skst.state == SkaterState.State.RANDING || skst.state == SkaterState.State.RUNRANDING || skst.state == SkaterState.State.FALLOVER)
			return;
		if (Rigi.velocity.y > 3f)
			return;
		// The pending Invoke checks stop a second landing from scoring twice during the 0.06 s
		// chain.
		if (IsInvoking("scoreEndTrick") || IsInvoking("putScore"))
			return;
		if (skst.VelRandY > Rigi.velocity.y)
			skst.VelRandY = Rigi.velocity.y;
		DisHigh = 0;
		spinType = SpinType.NONE;
		spinForceSide = 0;
		spinForceFlip = 0;
		TimeOllieBtn = 0;
		VecOllie = Vector2.zero;
		Rigi.angularVelocity = Vector3.zero;
		grind.ResetOneTrick();
		Invoke("scoreEndTrick", 0.03f);

		if (IsNollie) {
			SwitchStance();
			IsNollie = false;
		}
		if (ActRanding != null) {
			ActRanding ();
		}
	}
	void scoreEndTrick() {
		// Does nothing if the landing went straight into a grind. The next trick is shown only to
		// a player whose score is above 0.
		if (grind.grindType != SkaterGrind.GrindType.NONE)
			return;
		if (!IsAi) {
			if (score.CurrentScore > 0) {
				if (skst.state == SkaterState.State.COFFINJUMP)
					skeui.SetTrickNext (DB.instance.dbTrick.GetTrickInfo (999));
				else
					skeui.SetTrickNext (DB.instance.dbTrick.GetTrickNextNext ());
			}
		}
		score.EndTrick();
		Invoke("putScore", 0.03f);
	}
	void putScore() {
		// Chooses the landing animation for running or skating, then publishes and resets the
		// score.
		if (skrun.OnRun) {
			skst.ToState(SkaterState.State.RUNRANDING, false);
		} else {
			skst.ToState(SkaterState.State.RANDING, false);
		}

		score.PutScore ();
		if (!IsAi) {
			skeui.PutScore (score.IsSmooth, score.CurrentBonus, score.CurrentScore);
		}
		score.Reset ();

		// In a battle the total is sent to the other clients through receiveScore.
		if (DB.instance.gameMode == DB.GameMode.BATTLE && score.OnBattle) {
			photonView.RPC ("receiveScore", PhotonTargets.Others, score.TotalScoreBattle);
		}

		if (score.IsSmooth) {
			SoundPut ("randingForward", 0.2f);
		} else {
			if (skrun.OnRun) {
				SoundPut ("rand", 0.8f);
			}else{
				SoundPut ("randing", 1.0f);
			}
		}

	}

	[PunRPC]
	void receiveScore(float sc) {
		score.ReceivePeerScore (sc);
	}
		
	public void Warp (Vector3 topos) {
		Tra.position = topos;
	}

	/// <summary>
	/// Warp points come in pairs (0, 1), (2, 3) and so on: an even index goes to the next point and
	/// an odd one to the previous, so 2 → 3 and 3 → 2. With one point or none, the skater gets an
	/// upward kick of 30000.
	/// </summary>
	public void SeekAndWarp(Vector3 fromPos) {
		if (DB.instance.WarpPositions.Count <= 1) {
			Rigi.AddForce(0, 30000, 0);
			return;
		}
		int index = DB.instance.WarpPositions.IndexOf(fromPos);
		int toIndex = index+1;
		// An unlisted fromPos gives IndexOf -1, and -1 % 2 is -1 in C#, so toIndex becomes 0.
		if(index % 2 == 1)
			toIndex = index-1;
		transform.position = DB.instance.WarpPositions[toIndex];
	}

	/// <summary>
	/// Resets the per-park counters and drops the skater in AIR at a random spot.
	/// </summary>
	public void ChangePark() {
		score.Sum = 0;
		consumptionStaminaOnePark = 0;
		skrun.InitStepPlate();
		Tra.position = DB.instance.GetRandomPosition ();
		skst.ToState(SkaterState.State.AIR, false);
	}

	/// <summary>
	/// Position plus two thirds of the up vector, the pivot for all air spins.
	/// </summary>
	public Vector3 GetCenterOfBodyPosition() {
		return Tra.position + Tra.up / 1.5f;
	}
	public Vector3 GetHorizVelocity() {
		return new Vector3(Rigi.velocity.x, 0, Rigi.velocity.z);
	}

	/// <summary>
	/// These sound helpers are silent for bots.
	/// </summary>
	private void soundPushAdjust(float vel) {
		if (!IsAi)
			sound.pushAdjust (vel);

	}

	public void SoundPut(string clip, float v=1.0f) {
		if(!IsAi)
			sound.put(clip,v);
	}

	private void soundSwitchRide(bool isr,float vel = 1.0f) {
		if(!IsAi)
			sound.switchRide (isr,vel);
	}
	private void soundSwitchGrind(float vel = 1.0f) {
		if(!IsAi)
			sound.switchGrind (vel);
	}


	//00Skateから移行
	public void ShowTrick(string name, bool isn = false) {
		if (skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.GRIND)
			return;
		skst.TrickName = name;
		IsNollie = isn;
		skst.ToState(SkaterState.State.CROUCH, false);
		if (isn) {
			Invoke("ShowTrickOllie", 0.4f);
		} else {
			Invoke("ShowTrickOllie", 0.3f);
		}
	}

	/// <summary>
	/// Uses the same nollie mirroring as Ollie, with a fixed 17000 force.
	/// </summary>
	void ShowTrickOllie() {
		if (IsNollie) {
			yy += 180;
			Tra.Rotate(0, 180, 0);
			if (Tra.localScale.x == 1f) Tra.localScale = new Vector3(-1, 1, 1);
			else Tra.localScale = new Vector3(1, 1, 1);
		}

		skst.ToState(SkaterState.State.OLLIE, false);
		SoundPut("ollie", 0.5f);
		Rigi.AddForce(Vector3.up * 17000);
	}

	/// <summary>
	/// Scripted grind demo: crouch, ollie after 0.3 s, grind after 0.15 s more, then EndGrind after
	/// 1 s.
	/// </summary>
	public void ShowTrickGrind(string name) {
		if (skst.state == SkaterState.State.OLLIE || skst.state == SkaterState.State.GRIND)
			return;
		skst.TrickName = "Ollie";
		skst.GrindName = name;
		skst.ToState(SkaterState.State.CROUCH, false);
		Invoke("ShowTrickGrindOllie", 0.3f);
	}

	void ShowTrickGrindOllie() {
		skst.ToState(SkaterState.State.OLLIE, false);
		Rigi.AddForce(Vector3.up * 15000);
		Invoke("ShowGrind", 0.15f);
	}

	void ShowGrind() {
		skst.ToState(SkaterState.State.GRIND, false);
		Rigi.velocity = Vector3.zero;
		// The skater stops and floats with gravity off until EndGrind restores it.
		Rigi.useGravity = false;
		Invoke("EndGrind", 1f);
	}

	void EndGrind() {
		Rigi.useGravity = true;
		if (skst.state == SkaterState.State.COFFIN) {
			skst.ToState(SkaterState.State.COFFINJUMP, false);
		} else {
			skst.ToState(SkaterState.State.OLLIE, false);
		}
		Rigi.AddForce(Vector3.up * 10000);
	}

	/// <summary>
	/// Diagonal values spin on both the flip and the side axis in onAirRotation.
	/// </summary>
	public enum SpinType {
		NONE,
		RIGHT,
		LEFT,
		FRONT,
		BACK,
		FRONTRIGHT,
		FRONTLEFT,
		BACKRIGHT,
		BACKLEFT
	}
}
