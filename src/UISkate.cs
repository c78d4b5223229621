/*
 * Drives a skater from touch buttons, analog axes and the keyboard, and shows the trick and score
 * popups. Init must be called with a Skater first; until then FixedUpdate and Update do nothing.
 * Button lambdas, FixedUpdate and Update forward input to the skater. SetTrick and PutScore show
 * the popup and reschedule RemoveScore for 2 seconds after the latest call. Start moves elements
 * on wide screens, and setBtns swaps the Run/Coffin pair with the SkateBack button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class UISkate : MonoBehaviour
{
	/// <summary>
	/// Set only by Init; every input path reads this reference.
	/// </summary>
	private Skater skater;
	[SerializeField]
	private Button btnMenu;
	[SerializeField]
	private Button btnReturn;
	[SerializeField]
	private Button btnRun;
	[SerializeField]
	private Button btnCoffin;
	[SerializeField]
	private Button btnSkateBack;
	[SerializeField]
	private ButtonUD btnOllie;
	[SerializeField]
	private GameObject goScore;
	[SerializeField]
	private GameObject goBgTrickName;
	[SerializeField]
	private GameObject goBgTrickNameNext;
	[SerializeField]
	private GameObject goSmooth;
	[SerializeField]
	private GameObject goEx;
	[SerializeField]
	private Text txScore;
	[SerializeField]
	private Text txTrick;
	[SerializeField]
	private Text txTrickNext;
	[SerializeField]
	private Text txEx;

	private RectTransform rectScore;
	private RectTransform rectTrickName;
	private RectTransform rectTrickNameNext;

	/// <summary>
	/// Run and Coffin each start a mode and then hide themselves behind SkateBack. SkateBack leaves
	/// whichever mode is active and restores them. The three rects are cached here for the later
	/// size changes.
	/// </summary>
	public void Init(Skater sk)
	{
		skater = sk;
		btnOllie.ActBtnDown = () => skater.OllieBtnDown();
		btnOllie.ActBtnUp = () => skater.OllieBtnUp();
		btnReturn.onClick.AddListener(() => {
			skater.ToEntry();
		});
		btnRun.onClick.AddListener(() => {
			skater.skrun.RunStart();
			setBtns(false);
		});
		btnCoffin.onClick.AddListener(() => {
			skater.Coffin(true);
			setBtns(false);
		});
		btnSkateBack.onClick.AddListener(() => {
			// Coffin states are checked before running, so a skater in coffin leaves coffin
			// without RunEnd. In any case the default buttons come back.
			if (skater.skst.state == SkaterState.State.COFFIN || skater.skst.state == SkaterState.State.COFFINJUMP) {
				skater.Coffin(false);
			}
			else if (skater.skrun.OnRun) {
				skater.skrun.RunEnd();
			}
			setBtns(true);
		});

		rectScore = goScore.GetComponent<RectTransform>();
		rectTrickName = goBgTrickName.GetComponent<RectTransform>();
		rectTrickNameNext = goBgTrickNameNext.GetComponent<RectTransform>();
	}
	void Start()
	{
		// On wide screens the four buttons move left by half the margin, and the score, EX, trick
		// name and smooth elements move right by margin plus 20. With margin 100, buttons shift x
		// by -50 and the panels by +120.
		if (DB.instance.IsWide) {
			// 広い場合
			var rtf01 = btnReturn.gameObject.GetComponent<RectTransform>();
			var rtf02 = btnCoffin.gameObject.GetComponent<RectTransform>();
			var rtf03 = btnRun.gameObject.GetComponent<RectTransform>();
			var rtf04 = btnSkateBack.gameObject.GetComponent<RectTransform>();
			var rtf05 = goScore.GetComponent<RectTransform>();
			var rtf06 = goSmooth.GetComponent<RectTransform>();
			var rtf07 = txTrick.gameObject.GetComponent<RectTransform>();
			var rtf08 = txTrickNext.gameObject.GetComponent<RectTransform>();
			var rtf09 = goEx.GetComponent<RectTransform>();

			float marg = DB.instance.WideMargin;

			rtf01.anchoredPosition = new Vector2(rtf01.anchoredPosition.x - marg / 2, rtf01.anchoredPosition.y);
			rtf02.anchoredPosition = new Vector2(rtf02.anchoredPosition.x - marg / 2, rtf02.anchoredPosition.y);
			rtf03.anchoredPosition = new Vector2(rtf03.anchoredPosition.x - marg / 2, rtf03.anchoredPosition.y);
			rtf04.anchoredPosition = new Vector2(rtf04.anchoredPosition.x - marg / 2, rtf04.anchoredPosition.y);
			rtf05.anchoredPosition = new Vector2(rtf05.anchoredPosition.x + marg + 20, rtf05.anchoredPosition.y);
			rtf09.anchoredPosition = new Vector2(rtf09.anchoredPosition.x + marg + 20, rtf09.anchoredPosition.y);
			// These rects are normally cached by Init; if Start runs first they are fetched here
			// so the shift still applies.
			if (rectTrickName == null) {
				rectTrickName = goBgTrickName.GetComponent<RectTransform>();
			}
			rectTrickName.anchoredPosition = new Vector2(rectTrickName.anchoredPosition.x + marg + 20, rectTrickName.anchoredPosition.y);
			rtf07.anchoredPosition = new Vector2(rtf07.anchoredPosition.x + marg + 20, rtf07.anchoredPosition.y);
			if (rectTrickNameNext == null) {
				rectTrickNameNext = goBgTrickNameNext.GetComponent<RectTransform>();
			}
			rectTrickNameNext.anchoredPosition = new Vector2(rectTrickNameNext.anchoredPosition.x + marg + 20, rectTrickNameNext.anchoredPosition.y);
			rtf08.anchoredPosition = new Vector2(rtf08.anchoredPosition.x + marg + 20, rtf08.anchoredPosition.y);
			rtf06.anchoredPosition = new Vector2(rtf06.anchoredPosition.x + marg + 20, rtf06.anchoredPosition.y);
		}
	}

	/// <summary>
	/// isDef true shows Run and Coffin and hides SkateBack; false does the reverse, so only one of
	/// the two sets is visible.
	/// </summary>
	private void setBtns(bool isDef)
	{
		btnSkateBack.gameObject.SetActive(!isDef);
		btnRun.gameObject.SetActive(isDef);
		btnCoffin.gameObject.SetActive(isDef);
	}

	void FixedUpdate()
	{
		if (skater == null) {
			return;
		}

		// 移動
		var vec = new Vector2(CrossPlatformInputManager.GetAxisRaw("Horizontal"), CrossPlatformInputManager.GetAxisRaw("Vertical"));
		// Overwritten every physics step, so a released stick gives a zero push vector.
		skater.VecPush = vec;

		// トリック
		if (skater.TimeOllieBtn > 0) {
			// Ollie direction is sampled only while TimeOllieBtn is positive; otherwise VecOllie
			// keeps its last value.
			var vecOllie = new Vector2(CrossPlatformInputManager.GetAxisRaw("HorizontalOllie"), CrossPlatformInputManager.GetAxisRaw("VerticalOllie"));
			skater.VecOllie = vecOllie;
		}
	}
	void Update()
	{
		// キーボード操作
		if (skater == null) {
			return;
		}

		// F, G, C and V all start an ollie on press. On release only F calls OllieBtnUp, while G,
		// C and V call a spin method instead. Z holds the coffin only while pressed.
		if (Input.GetKeyDown(KeyCode.F))
			skater.OllieBtnDown();
		if (Input.GetKeyDown(KeyCode.G))
			skater.OllieBtnDown();
		if (Input.GetKeyDown(KeyCode.C))
			skater.OllieBtnDown();
		if (Input.GetKeyDown(KeyCode.V))
			skater.OllieBtnDown();
		if (Input.GetKeyUp(KeyCode.F))
			skater.OllieBtnUp();
		if (Input.GetKeyUp(KeyCode.G))
			skater.SpinRight();
		if (Input.GetKeyUp(KeyCode.C))
			skater.SpinBack();
		if (Input.GetKeyUp(KeyCode.V))
			skater.SpinBackRight();
		if (Input.GetKeyDown(KeyCode.Z))
			skater.Coffin(true);
		if (Input.GetKeyUp(KeyCode.Z))
			skater.Coffin(false);
	}

	public void SetTrick(TrickInfo trickInfo, float score)
	{
		// A pending next-trick line is hidden before the landed trick replaces the popup.
		if (goBgTrickNameNext.activeSelf) {
			removeNextTrick();
		}

		// Nollie tricks get an "N " before the name, e.g. score 300 gives " + 300   N " followed
		// by the name.
		if (trickInfo.Type == TrickInfo.TrickType.NOLLIE) {
			txTrick.text = " + " + trickInfo.Score.ToString() + "   N " + trickInfo.Name;
		}
		else {
			txTrick.text = " + " + trickInfo.Score.ToString() + "   " + trickInfo.Name;
			
		}
		// The background width follows the text's preferred width plus 50 padding.
		rectTrickName.sizeDelta = new Vector2(txTrick.preferredWidth + 50, rectTrickName.sizeDelta.y);

		// White marks a single trick's score; PutScore uses cyan for the running total.
		txScore.color = Color.white;
		txScore.text = Mathf.RoundToInt(score).ToString();

		txTrick.gameObject.SetActive(true);
		goBgTrickName.SetActive(true);
		goScore.SetActive(true);
		// Cancelling first restarts the timer, so the popup hides 2 seconds after the latest call
		// rather than the first.
		if (IsInvoking("RemoveScore")) {
			CancelInvoke("RemoveScore");
		}
		Invoke("RemoveScore", 2.0f);
	}

	public void SetTrickNext(TrickInfo trickInfo)
	{
		if (trickInfo.Type == TrickInfo.TrickType.NOLLIE) {
			txTrickNext.text = ">>  N " + trickInfo.Name;
		}
		else {
			txTrickNext.text = ">>  " + trickInfo.Name;
		}
		rectTrickNameNext.sizeDelta = new Vector2(txTrickNext.preferredWidth + 50, rectTrickNameNext.sizeDelta.y);
		
		txTrickNext.gameObject.SetActive(true);
		goBgTrickNameNext.SetActive(true);
	}

	private void removeNextTrick()
	{
		txTrickNext.gameObject.SetActive(false);
		goBgTrickNameNext.SetActive(false);
	}

	public void PutScore(bool isSmoots, float bonus, float score)
	{
		// No total is shown during a grind or for a zero score; a fall clears the popup instead of
		// updating it.
		if (skater.grind.grindType != SkaterGrind.GrindType.NONE) {
			return;
		}
		if (score == 0) {
			return;
		}
		if (skater.skst.state == SkaterState.State.FALLOVER) {
			RemoveScore();
			return;
		}

		goSmooth.SetActive(isSmoots);
		// The multiplier is rounded to two decimals: bonus 1.237 gives 123.7, then 124, then 1.24,
		// shown as " x 1.24 ".
		txTrick.text = " x " + ((Mathf.Round(bonus * 100) / 100).ToString()) + " ";
		txScore.color = Color.cyan;
		txScore.text = Mathf.RoundToInt(score).ToString();
		// Both backgrounds resize to their new text: score padding is 80, trick padding 50.
		rectScore.sizeDelta = new Vector2(txScore.preferredWidth + 80, rectScore.sizeDelta.y);
		rectTrickName.sizeDelta = new Vector2(txTrick.preferredWidth + 50, rectTrickName.sizeDelta.y);

		txTrick.gameObject.SetActive(true);
		goBgTrickName.SetActive(true);
		goScore.SetActive(true);
		if (IsInvoking("RemoveScore")) {
			CancelInvoke("RemoveScore");
		}
		Invoke("RemoveScore", 2.0f);
	}

	/// <summary>
	/// Hides every popup element, including the next-trick line and smooth mark that SetTrick and
	/// PutScore leave on.
	/// </summary>
	public void RemoveScore()
	{
		goScore.SetActive(false);
		txTrick.gameObject.SetActive(false);
		goBgTrickName.SetActive(false);
		txTrickNext.gameObject.SetActive(false);
		goBgTrickNameNext.SetActive(false);
		goSmooth.SetActive(false);
	}

	public void PutAddEx(int num)
	{
		txEx.text = "EX + " + num.ToString();
		goEx.SetActive(true);
		// After 5 s, RemoveEx hides the popup and resets the text to "EX + 0"; a newer EX restarts
		// the 5 s.
		CancelInvoke("RemoveEx");
		Invoke("RemoveEx", 5.0f);
	}
	public void RemoveEx()
	{
		txEx.text = "EX + 0";
		goEx.SetActive(false);
	}
}
