/*
 * Switches the main game screen between skating, the menu and its sub-screens (class, rank,
 * visitor, EX, settings, skater, trick and park editing, other parks), gacha and face capture.
 * `Init` wires the back and menu buttons and enters skating. `back`, reached from the back button
 * or Escape, closes whatever screen is on top, in a fixed order of checks. Bots are paused,
 * resumed, added or removed as the player moves between menu, skating, parks and settings. In
 * `Awake`, wide-screen detection fills `DB.instance.IsWide` and `WideMargin`, which other screens
 * read later.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
	public Skater skater;
	public CameraController cameraController;
	public UIDialog dialog;
	public UIHeader uiHeader;
	[SerializeField]
	private ProgressManager progressManager;
	[SerializeField]
	private GameObject goUiOnSkate;
	public UIClass uiClass;
	public UIRank uiRank;
	public UIVisitor uiVisitor;
	public UIEx uiEx;
	public UISetting uiSetting;
	[SerializeField]
	private UIEditSkater uiEditSkater;
	[SerializeField]
	private UIEditTrick uiEditTrick;
	[SerializeField]
	private UIEditPark uiEditPark;
	[SerializeField]
	private UIOtherPark uiOtherPark;
	public UIGacha uiGacha;
	[SerializeField]
	private GameObject goUiJs;
	[SerializeField]
	private RectTransform rectUiJoyStick;
	[SerializeField]
	private RectTransform rectUiJoyStickOllie;
	[SerializeField]
	private GameObject goUiBattle;
	public UIMainMenu uiMainMenu;
	public UIPopGoPark uiPopGoPark;
	public PictureController pictureController;
	[SerializeField]
	private Button btnBack;
	[SerializeField]
	private Button btnMenu;
	private Vector3 skaterPosBack;
	public Connect connect;
	private int cntWaitCapture;
	private bool onCapture;

	private void Awake()
	{
		// Runs in `Awake` so `IsWide` and `WideMargin` are set before `Start` methods such as
		// `UIBattle.Start` read them, for objects loaded with the scene.
		this.wideResolutionSupport();
	}

	public void Init(Skater s)
	{
		this.skater = s;
		this.btnBack.onClick.AddListener(new UnityEngine.Events.UnityAction(this.back));
		// The menu button goes to `skater.ToMenu`, so `Init` must get a non-null skater.
		this.btnMenu.onClick.AddListener(new UnityEngine.Events.UnityAction(this.skater.ToMenu));
		this.uiMainMenu.Init();
		this.uiHeader.Init();
		this.uiEditTrick.Init();
		this.uiEditPark.Init();
		this.OpenSkate();
	}

	private void Update()
	{
		if (this.skater == null)
		{
			return;
		}
		// While a menu is open, except trick editing, the player's skater is held still by zeroing
		// its velocities on each frame.
		if (this.IsMenu() && !this.uiEditTrick.IsActive())
		{
			if (this.skater.Rigi.velocity.magnitude > 0f)
			{
				this.skater.Rigi.velocity = Vector3.zero;
			}
			if (this.skater.Rigi.angularVelocity.magnitude > 0f)
			{
				this.skater.Rigi.angularVelocity = Vector3.zero;
			}
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.back();
		}
	}

	private void wideResolutionSupport()
	{
		// An aspect of 2.0 or more counts as wide; for example, 2340×1080 gives 2.17. The joystick
		// and menu button move right by half the margin (50), and the ollie stick moves left by
		// 50.
		DB.instance.IsWide = ((float)Screen.width / (float)Screen.height >= 2.0f);
		if (DB.instance.IsWide)
		{
			DB.instance.WideMargin = 100f;
			this.rectUiJoyStick.anchoredPosition = new Vector2(this.rectUiJoyStick.anchoredPosition.x + DB.instance.WideMargin / 2.0f, this.rectUiJoyStick.anchoredPosition.y);
			this.rectUiJoyStickOllie.anchoredPosition = new Vector2(this.rectUiJoyStickOllie.anchoredPosition.x - DB.instance.WideMargin / 2.0f, this.rectUiJoyStickOllie.anchoredPosition.y);
			RectTransform component = this.btnMenu.gameObject.GetComponent<RectTransform>();
			component.anchoredPosition = new Vector2(component.anchoredPosition.x + DB.instance.WideMargin / 2.0f, component.anchoredPosition.y);
		}
	}

	public bool IsMenu()
	{
		// Counts as a menu only when the skate UI is hidden, the camera is not in gacha mode and
		// the skater is not tired.
		return !this.goUiOnSkate.activeSelf && this.cameraController.mode != CameraController.ModeCamera.GACHA && !(this.skater.skst.state == SkaterState.State.TIRED);
	}

	public void OpenMenu()
	{
		this.ShowSkateUI(false);
		this.uiHeader.ShowHeader(true);
		// A mirrored skater (x scale −1) is switched back to its normal stance before the menu
		// pose.
		if (this.skater.Tra.localScale.x == -1f)
		{
			this.skater.SwitchStance();
		}
		this.toMain();
		foreach (Skater current in DB.instance.Skaters)
		{
			if (current.IsAi)
			{
				current.skai.ToPause(true);
			}
		}
	}

	public void OpenSkate()
	{
		// Queues tricks and reloads warps from the park editor each time skating resumes; AI
		// skaters resume only when bots are on.
		DB.instance.dbTrick.SetQueueTrick();
		this.ShowSkateUI(true);
		this.uiHeader.ShowHeader(false);
		this.btnBack.gameObject.SetActive(false);
		this.uiMainMenu.ShowBtns(false);
		this.cameraController.SetSkatePosition();
		this.skater.MenuToSkate();
		DB.instance.SetWarps(this.uiEditPark.parkEditor.GetAllWarps());
		if (DB.instance.IsBot)
		{
			foreach (Skater current in DB.instance.Skaters)
			{
				if (current.IsAi)
				{
					current.skai.EndPause();
				}
			}
		}
	}

	public void ShowSkateUI(bool isShow)
	{
		this.goUiOnSkate.SetActive(isShow);
		if (isShow)
		{
			this.rectUiJoyStick.localScale = Vector3.one;
			this.rectUiJoyStickOllie.localScale = Vector3.one;
		}
		else
		{
			// The joysticks are scaled to zero rather than deactivated.
			this.rectUiJoyStick.localScale = Vector3.zero;
			this.rectUiJoyStickOllie.localScale = Vector3.zero;
		}
	}

	public void ShowBattleUI()
	{
		this.goUiBattle.SetActive(true);
		this.goUiOnSkate.SetActive(true);
	}

	public void GoOtherPark(int parkId)
	{
		DB.instance.RemoveBots();
		DB.instance.ParkID = parkId;
		// IDs 0, 1 and 2 select my park, other park and battle mode; any other ID leaves
		// `gameMode` as it was. After the park change, bots come back only when enabled: one for
		// park 1, three for park 0, none in battle.
		if (parkId == 0)
		{
			DB.instance.gameMode = DB.GameMode.MYPARK;
		}
		if (parkId == 1)
		{
			DB.instance.gameMode = DB.GameMode.OTHERPARK;
		}
		if (parkId == 2)
		{
			DB.instance.gameMode = DB.GameMode.BATTLE;
		}
		this.uiEditPark.parkEditor.ChangePark();
		this.skater.ChangePark();
		this.OpenSkate();
		if (DB.instance.IsBot)
		{
			if (parkId == 1)
			{
                progressManager.PutBot();
			}
		    else if (parkId == 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    progressManager.PutBot();
                }
            }
		}
	}

	private void toMain()
	{
		this.btnBack.gameObject.SetActive(true);
		this.uiMainMenu.ShowBtns(true);
		this.cameraController.SetMenuPosition();
		this.skater.PoseOnMenu(false);
		this.skater.sound.stop();
	}

	public void OpenEditSkater(bool isOpen = true)
	{
		this.uiEditSkater.ShowRootMenu(isOpen);
		this.uiHeader.ShowNameBtn(isOpen);
		if (!isOpen)
		{
			this.toMain();
		}
	}

	public void OpenEditTrick(bool isOpen = true)
	{
		this.cameraController.SetTabTrickPosition();
		this.uiEditTrick.ShowTrick(isOpen);
		if (isOpen)
		{
			this.skater.IdleOnMenu();
			this.cameraController.SetTabTrickPosition();
		}
		else
		{
			this.toMain();
		}
	}

	public void OpenEditPark(bool isOpen = true)
	{
		this.uiHeader.ShowHeader(!isOpen);
		this.btnBack.gameObject.SetActive(!isOpen);
		if (isOpen)
		{
			this.uiEditPark.StartDesign();
		}
		else
		{
			this.skater.skrun.InitStepPlate();
			this.toMain();
		}
	}

	public void OpenOtherPark(bool isOpen = true)
	{
		this.uiOtherPark.ShowOtherParks(isOpen);
		if (isOpen)
		{
			this.cameraController.SetTabParkPosition();
		}
		else
		{
			this.toMain();
		}
	}

	public void StartGacha(int len)
	{
		// One trick costs 10 X; any other `len` costs 100. The English prompt names 11 tricks and
		// X 100 for every `len` other than 1.
		int cost = 100;
		if (len == 1)
		{
			cost = 10;
		}
		if (DB.instance.GetTotalX() < cost)
		{
			if (DB.instance.Lang == "ja")
			{
				this.dialog.PutDialogOk("X が足りません");
			}
			else
			{
				this.dialog.PutDialogOk("Sorry, your X are not enough.");
			}
		}
		else
		{
			if (DB.instance.Lang == "ja")
			{
				this.dialog.PutDialogYesNo(len.ToString() + "トリックを取得しますか\n\nX " + cost.ToString() + " を消費します");
			}
			else if (len == 1)
			{
				this.dialog.PutDialogYesNo("Would you like to get 1 trick？\n\nIt is exchange with X 10");
			}
			else
			{
				this.dialog.PutDialogYesNo("Would you like to get 11 tricks？\n\nIt is exchange with X 100");
			}
			this.dialog.ActYes = delegate
			{
				this.dialog.PutDialogLoading();
				DB.instance.dbTrick.GetGachaResult(len, cost, delegate
				{
					this.dialog.RemoveDialog();
					this.OpenEditTrick(false);
					this.OpenSkate();
					this.skaterPosBack = this.skater.Tra.position;
					this.ShowSkateUI(false);
					this.uiGacha.LengthGacha = len;
					this.uiEditPark.parkEditor.HidePark();
					this.cameraController.SetGachaPosition();
					this.skater.sound.StartGacha();
				}, delegate
				{
					if (DB.instance.Lang == "ja")
					{
						this.dialog.PutDialogOk("通信に失敗しました");
					}
					else
					{
						this.dialog.PutDialogOk("Failed to data connection.");
					}
				});
			};
		}
	}

	public void EndGacha()
	{
		this.skater.sound.EndGacha();
		this.OpenMenu();
		this.skater.Tra.position = this.skaterPosBack;
		this.skater.Rigi.velocity = Vector3.zero;
		this.uiMainMenu.ShowBtns(false);
		this.uiEditTrick.MakeList();
		this.OpenEditTrick(true);
		this.uiEditPark.parkEditor.AppearPark();
	}

	private void back()
	{
		if (this.dialog.IsDialogActive())
		{
			this.dialog.RemoveDialogWithoutLoad();
			// A closed dialog takes the whole press; only a loading one lets it go on.
			if (!this.dialog.IsLoading())
			{
				return;
			}
		}
		// Back does nothing in battle mode or during face capture.
		if (DB.instance.gameMode == DB.GameMode.BATTLE)
		{
			return;
		}
		if (this.onCapture)
		{
			return;
		}
		if (this.uiMainMenu.IsActive())
		{
			this.OpenSkate();
		}
		else if (this.uiClass.gameObject.activeSelf)
		{
			this.uiClass.gameObject.SetActive(false);
			this.uiMainMenu.ShowBtns(true);
			this.uiHeader.ShowHeader(true);
		}
		else if (this.uiRank.gameObject.activeSelf)
		{
			this.uiRank.gameObject.SetActive(false);
			this.uiMainMenu.ShowBtns(true);
			this.uiHeader.ShowHeader(true);
		}
		else if (this.uiVisitor.gameObject.activeSelf)
		{
			if (this.uiPopGoPark.IsPop())
			{
				this.uiPopGoPark.ToPopClose();
			}
			else
			{
				this.uiVisitor.gameObject.SetActive(false);
				this.uiMainMenu.ShowBtns(true);
				this.uiHeader.ShowHeader(true);
			}
		}
		else if (this.uiEx.gameObject.activeSelf)
		{
			this.uiEx.gameObject.SetActive(false);
			this.uiMainMenu.ShowBtns(true);
		}
		else if (this.uiSetting.gameObject.activeSelf)
		{
			if (!this.uiSetting.IsPolicyBack())
			{
				this.uiSetting.gameObject.SetActive(false);
				// Settings are saved as strings; the booleans become "True" or "False". Bots are
				// then added or removed to match the new setting.
				PlayerPrefs.SetString("Language", DB.instance.Lang);
				PlayerPrefs.SetString("Sound", DB.instance.IsSound.ToString());
				PlayerPrefs.SetString("Bot", DB.instance.IsBot.ToString());
				this.switchBots();
				this.uiVisitor.ResetTextOnClose();
				this.uiMainMenu.ShowBtns(true);
			}
		}
		else if (this.uiEditSkater.IsActive())
		{
			// An active check button means unpaid items; the confirm dialog leaves without saving.
			if (this.uiEditSkater.BtnCheck.gameObject.activeSelf)
			{
				this.dialog.ActYes = delegate
				{
					this.uiEditSkater.ShowRootMenu(false);
					this.uiHeader.ShowNameBtn(false);
					this.toMain();
				};
				if (DB.instance.Lang == "ja")
				{
					this.dialog.PutDialogYesNo("未会計のアイテムがあります\n変更前に戻りますが宜しいですか？");
				}
				else
				{
					this.dialog.PutDialogYesNo("There are unchecked goods. Are you sure you want to go back before making changes？");
				}
			}
			else
			{
				this.uiEditSkater.ShowRootMenu(false);
				this.uiHeader.ShowNameBtn(false);
				// The face-change flag is read before `ReserveTextures` and the save. When the
				// face changed, `toMain` is deferred to `endCapFace`.
				bool flag = this.skater.skedi.avater.IsChangeFace();
				this.skater.skedi.avater.ReserveTextures();
				this.connect.SaveEditSkater();
				if (flag)
				{
					this.CaptureFace();
				}
				else
				{
					this.toMain();
				}
			}
		}
		else if (this.uiEditTrick.IsActive())
		{
			DB.instance.dbTrick.SaveInactives();
			this.uiEditTrick.ShowTrick(false);
			this.toMain();
		}
		else if (this.uiOtherPark.IsActive())
		{
			if (this.uiPopGoPark.IsPop())
			{
				this.uiPopGoPark.ToPopClose();
			}
			else
			{
				this.uiOtherPark.ShowOtherParks(false);
				this.toMain();
			}
		}
		else if (this.uiEditSkater.IsThmActive())
		{
			this.uiEditSkater.BackRoot();
		}
		else if (this.uiEditPark.IsActive())
		{
			this.uiEditPark.BackAction();
		}
		else
		{
			// With nothing else open, back asks to quit the app.
			this.dialog.ActYes = delegate
			{
				Debug.Log("quit");
				Application.Quit();
			};
			if (DB.instance.Lang == "ja")
			{
				this.dialog.PutDialogYesNo("ゲームを終了しますか？");
			}
			else
			{
				this.dialog.PutDialogYesNo("Would you like to quit this app？");
			}
			this.skater.Rigi.velocity = Vector3.zero;
		}
	}

	private void switchBots()
	{
		if (DB.instance.IsBot)
		{
			// Adds bots only when none are present: one in park 1, three in park 0, none in other
			// parks. Turning bots off removes every AI skater.
			if (Enumerable.Count<Skater>(from s in DB.instance.Skaters
			where s.IsAi
			select s) == 0)
			{
				if (DB.instance.ParkID == 1)
				{
					this.progressManager.PutBot();
				}
				else if (DB.instance.ParkID == 0)
				{
					for (int i = 0; i < 3; i++)
					{
						this.progressManager.PutBot();
					}
				}
			}
		}
		else if (Enumerable.Count<Skater>(from s in DB.instance.Skaters
		where s.IsAi
		select s) > 0)
		{
			DB.instance.RemoveBots();
		}
	}

	public void SetSelector()
	{
		this.uiEditSkater.SetAllSelector(DB.instance.Textures);
	}

	public void CaptureFace()
	{
		Debug.Log("Capture Face");
		// `onCapture` blocks back until `endCapFace`, which is called by its name as a string 0.5
		// s later; renaming it would leave the capture unfinished.
		this.onCapture = true;
		this.cameraController.SetCaptureFacePosition(this.skater.skedi.numCurrentPerson);
		this.skater.skst.StopForCapture(true);
		this.pictureController.TakeFace();
		base.Invoke("endCapFace", 0.5f);
	}

	private void endCapFace()
	{
		this.skater.skst.StopForCapture(false);
		this.toMain();
		this.onCapture = false;
	}
}
