/*
 * Drives the battle screen: the live ranking list, the entry list with faces and classes, the
 * result list, timed messages, and the leave and end buttons. `Init` wires the buttons and blanks
 * the list, `ResetListBySkaters` and `LoadEntryThumbnail` fill rows from `DB.instance.Skaters`,
 * and `SetList` and `SetColor` update live rows. `ShowResult` copies the live rows into the result
 * list. The leave and end buttons both go through the shared dialog before
 * `battleManager.EndBattle`.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattle : MonoBehaviour
{
	[SerializeField]
	private BattleManager battleManager;
	[SerializeField]
	private Text[] txRanks;
	[SerializeField]
	private Text[] txNames;
	[SerializeField]
	private Text[] txNamesR;
	[SerializeField]
	private Text[] txScores;
	[SerializeField]
	private Text[] txScoresR;
	[SerializeField]
	private GameObject goRankList;
	[SerializeField]
	private GameObject goRankListR;
	[SerializeField]
	private GameObject goMessage;
	[SerializeField]
	private Text txMessage;
	[SerializeField]
	private Button btnEnd;
	[SerializeField]
	private GameObject goEntryList;
	[SerializeField]
	private Text[] txAchieves;
	[SerializeField]
	private Image[] imgEntryFaces;
	[SerializeField]
	private Image[] imgResultFaces;
	[SerializeField]
	private Text[] txEntryClass;
	[SerializeField]
	private Text[] txResultClass;
	[SerializeField]
	private Text[] txEntryNames;
	[SerializeField]
	private Button btnLeave;
	
	public void Init()
	{
		this.btnEnd.onClick.AddListener(new UnityEngine.Events.UnityAction(this.endBattle));
		this.btnLeave.onClick.AddListener(new UnityEngine.Events.UnityAction(this.leaveBattle));
		// `SetList` takes a 1-based rank, hence `i + 1`; each row starts with "-----"
		// placeholders.
		for (int i = 0; i < this.txRanks.Length; i++)
		{
			this.SetList(i + 1, "-----", "-----");
		}
	}

    private void Start()
    {
        // Shifts both rank lists, the end button and the leave button right by `WideMargin`, and
        // passes the same margin on to the timer.
        if (DB.instance.IsWide)
        {
            RectTransform _rt, _rt_tx, _rt_btn, _rt_lv;
            _rt = goRankList.GetComponent<RectTransform>();
            _rt_tx = goRankListR.GetComponent<RectTransform>();
            _rt_btn = btnEnd.gameObject.GetComponent<RectTransform>();
            _rt_lv = btnLeave.gameObject.GetComponent<RectTransform>();
            //右寄せ調整
            _rt.anchoredPosition = new Vector2(_rt.anchoredPosition.x + DB.instance.WideMargin, _rt.anchoredPosition.y);
            _rt_tx.anchoredPosition = new Vector2(_rt_tx.anchoredPosition.x + DB.instance.WideMargin, _rt_tx.anchoredPosition.y);
            _rt_btn.anchoredPosition = new Vector2(_rt_btn.anchoredPosition.x + DB.instance.WideMargin, _rt_btn.anchoredPosition.y);
            _rt_lv.anchoredPosition = new Vector2(_rt_lv.anchoredPosition.x + DB.instance.WideMargin, _rt_lv.anchoredPosition.y);
            battleManager.timeManager.SetWideReso(DB.instance.WideMargin);
        }
    }

    private void Update()
    {
        // Escape opens the leave prompt only when no dialog is open and the leave button is
        // showing, so it is ignored once `LoadEntryThumbnail` hides that button.
        if (Input.GetKeyDown(KeyCode.Escape) && !battleManager.progressManager.uiController.dialog.IsDialogActive() && btnLeave.gameObject.activeSelf)
        {
            this.leaveBattle();
        }
    }

	public void ShowMes(string mes, Color cl)
	{
		this.goMessage.SetActive(true);
		this.txMessage.color = cl;
		this.txMessage.text = mes;
		// `removeMes` is called by its name as a string, so renaming that method would stop the
		// message from hiding after 3 seconds.
		base.Invoke("removeMes", 3f);
	}

	private void removeMes()
	{
		this.goMessage.SetActive(false);
	}

	public void SetList(int r, string n, string s)
	{
		// `r` is 1-based; rank 1 writes row 0, and an `r` above the array length is out of range.
		this.txRanks[r - 1].text = r.ToString();
		this.txNames[r - 1].text = n;
		this.txScores[r - 1].text = s;
	}

	public void ResetListBySkaters()
	{
		Debug.Log("count: " + DB.instance.Skaters.Count);
		// Always fills 10 rows; skaters beyond the tenth are not shown, and empty slots get
		// placeholders.
		for (int i = 0; i < 10; i++)
		{
			this.txRanks[i].text = (i + 1).ToString();
			if (DB.instance.Skaters.Count > i)
			{
				this.txNames[i].text = DB.instance.Skaters[i].txmName.text;
				this.txScores[i].text = "-----";
			}
			else
			{
				this.txNames[i].text = "-----";
				this.txScores[i].text = "-----";
			}
		}
	}

	public void LoadEntryThumbnail()
	{
		this.btnLeave.gameObject.SetActive(false);
		// Indexes `Skaters` 0 to 9, so at least ten skaters must be present. The first three
		// `Achieves` values are shown with an "EX" suffix.
		for (int i = 0; i < 10; i++)
		{
			// Default wear uses the built-in face; any other wear fetches the face by user name
			// through `connect` into that image.
			if (DB.instance.IsWearDefault(DB.instance.Skaters[i].UserWear))
			{
				this.imgEntryFaces[i].sprite = DB.instance.GetDefaultFace();
			}
			else
			{
				DB.instance.connect.GetFaceImage(this.imgEntryFaces[i], DB.instance.Skaters[i].UserName);
			}
			this.txEntryNames[i].text = DB.instance.Skaters[i].txmName.text;
			this.txEntryClass[i].text = "class - " + DB.instance.Skaters[i].UserClass;
		}
		for (int j = 0; j < 3; j++)
		{
			this.txAchieves[j].text = this.battleManager.Achieves[j].ToString() + "EX";
		}
	}

	public void ShowEntryList(bool isshow = true)
	{
		this.goEntryList.SetActive(isshow);
	}

	public bool IsShowEntryList()
	{
		return this.goEntryList.activeSelf;
	}

	public void SetColor(int ind, Color cl)
	{
		this.txRanks[ind].color = cl;
		this.txNames[ind].color = cl;
		this.txScores[ind].color = cl;
	}

	/// <summary>
	/// Result row `i` takes its name and score from live row `i`, but its face and class come from
	/// the entry at `rankOrder[i]`. For example, with `rankOrder` {2, 0, …}, result row 0 shows
	/// entry 2's face.
	/// </summary>
	public void ShowResult(int[] rankOrder)
	{
		Debug.Log("ShowResult()");
		if (this.goRankList.activeSelf)
		{
			this.goRankList.SetActive(false);
		}
		if (!this.goRankListR.activeSelf)
		{
			this.goRankListR.SetActive(true);
		}
		for (int i = 0; i < rankOrder.Length; i++)
		{
			this.txNamesR[i].text = this.txNames[i].text;
			this.txScoresR[i].text = this.txScores[i].text;
			this.imgResultFaces[i].sprite = this.imgEntryFaces[rankOrder[i]].sprite;
			this.txResultClass[i].text = DB.instance.Skaters[rankOrder[i]].UserClass;
			// A cyan live score carries over as cyan on that result row's name, score and class;
			// any other colour becomes white.
			if (this.txScores[i].color == Color.cyan)
			{
				Color color = Color.cyan;
				this.txResultClass[i].color = (this.txScoresR[i].color = (this.txNamesR[i].color = color));
			}
			else
			{
				Color color2 = Color.white;
				this.txResultClass[i].color = (this.txScoresR[i].color = (this.txNamesR[i].color = color2));
			}
		}
	}

	public void ShowEndButton()
	{
		this.btnEnd.gameObject.SetActive(true);
	}

	public void RemoveList()
	{
		this.goRankList.SetActive(false);
	}

	private void leaveBattle()
	{
		// Stops the player's skater before the confirm dialog opens; confirming runs `endBattle`.
		this.battleManager.progressManager.skater.Rigi.velocity = Vector3.zero;
		this.battleManager.progressManager.uiController.dialog.ActYes = delegate
		{
			endBattle();
		};
		if (DB.instance.Lang == "ja")
		{
			this.battleManager.progressManager.uiController.dialog.PutDialogYesNo("退出しますか？");
		}
		else
		{
			this.battleManager.progressManager.uiController.dialog.PutDialogYesNo("Would you like to leave the battle park？");
		}
	}

	private void endBattle()
	{
		this.goRankListR.SetActive(false);
		this.btnEnd.gameObject.SetActive(false);
		this.battleManager.progressManager.skater.Rigi.velocity = Vector3.zero;
		// If EX was gained, `EndBattle` waits until the OK of the EX notice; otherwise it runs at
		// once.
		if (this.battleManager.AddEx > 0)
		{
			this.battleManager.progressManager.uiController.dialog.ActOk = delegate
			{
				battleManager.EndBattle();
			};
			if (DB.instance.Lang == "ja")
			{
				this.battleManager.progressManager.uiController.dialog.PutDialogOk(this.battleManager.AddEx.ToString() + " EX 獲得");
			}
			else
			{
				this.battleManager.progressManager.uiController.dialog.PutDialogOk("Got " + battleManager.AddEx.ToString() + " EX");
			}
		}
		else
		{
			this.battleManager.EndBattle();
		}
	}
}
