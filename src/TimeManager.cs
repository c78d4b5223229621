/*
 * Runs one battle round's clock from `Time.time`: a short start countdown, then the match
 * countdown, then a finish phase, with UI text and callbacks driven by the remaining seconds.
 * `StartTimer` sets the start point and starts the clock, `Pause` and `Restart` move that start
 * point so paused time is not counted, and `Update` turns the remaining time into the shown digits
 * and the Go, finish and end callbacks. While paused, `Update` can also raise `ActBattleWait` once
 * after `battleParkIn`.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeManager : MonoBehaviour
{
	public System.Action ActOnFinish;
	public System.Action ActEndFinish;
	public System.Action ActBattleWait;
	public System.Action ActBattleGo;
	private float startSec;
	private float nowSec;
	private float pauseSec;
	public int LastSec;
	private float LastSecFloat;
	/// <summary>
	/// Counts down from about 3.4 s of start countdown plus 100 s of play, so `LastSec` passes 100
	/// when play begins and 0 when it ends.
	/// </summary>
	private float maxTime = 103.4f;
	/// <summary>
	/// Seconds to wait after `battleParkIn` before `ActBattleWait` fires; it is re-rolled to
	/// between 5 and 15 after each firing.
	/// </summary>
	private float maxOneWait = 10f;
	private bool onTime;
	/// <summary>
	/// Zero means no wait is armed; `Update` only checks a value above zero.
	/// </summary>
	private float battleInTime;
	[SerializeField]
	private GameObject goTimer;
	[SerializeField]
	private Text txLastSec;
	[SerializeField]
	private Text txCountDown;

	public void SetWideReso(float margin)
	{
		RectTransform _rt;
		_rt = goTimer.GetComponent<RectTransform>();
		// Shifts the timer right by the wide-screen margin, keeping its vertical position.
		_rt.anchoredPosition =  new Vector2(_rt.anchoredPosition.x + margin, _rt.anchoredPosition.y);
	}

	public void StartTimer()
	{
		this.txCountDown.text = "3";
		this.txCountDown.gameObject.SetActive(true);
		this.startSec = Time.time;
		this.battleInTime = 0f;
		this.onTime = true;
	}

	public void Pause()
	{
		if (!this.onTime)
		{
			return;
		}
		this.onTime = false;
		this.pauseSec = Time.time;
	}

	public void Restart()
	{
		if (this.onTime)
		{
			return;
		}
		this.onTime = true;
		this.txCountDown.color = Color.black;
		// Adds the paused length to `startSec` so `nowSec` skips it; for example, a pause from 20
		// s to 25 s moves the start 5 s later.
		this.startSec += Time.time - this.pauseSec;
	}

	public void battleParkIn()
	{
		this.battleInTime = Time.time;
	}

	private void Update()
	{
		// Only while the clock is stopped: once the armed wait is exceeded, the wait is disarmed
		// so the callback fires once per `battleParkIn`.
		if (!this.onTime && this.battleInTime > 0f && Time.time - this.battleInTime > this.maxOneWait)
		{
			this.battleInTime = 0f;
			this.maxOneWait = UnityEngine.Random.Range(5f, 15f);
			if (this.ActBattleWait != null)
			{
				this.ActBattleWait();
			}
		}
		if (!this.onTime)
		{
			return;
		}
		this.nowSec = Time.time - this.startSec;
		// Rounds up, so for example 103.4 − 3.5 = 99.9 gives 100, and "GO!" shows from 3.4 s to
		// 4.4 s after the start.
		this.LastSec = Mathf.CeilToInt(this.maxTime - this.nowSec);
		if (this.LastSec >= 0)
		{
			this.txLastSec.text = this.LastSec.ToString();
		}
		// Values 104 to 101 show as 4 to 1; these branches run on each frame, so `ActBattleGo` and
		// `ActOnFinish` are called on every frame for as long as their second lasts.
		if (this.LastSec > 100)
		{
			this.txCountDown.text = (this.LastSec - 100).ToString();
		}
		else if (this.LastSec == 100)
		{
			this.txCountDown.text = "GO!";
			this.goTimer.SetActive(true);
			this.ActBattleGo();
		}
		else if (this.LastSec == 99)
		{
			this.txCountDown.text = string.Empty;
			this.txCountDown.gameObject.SetActive(false);
		}
		else if (this.LastSec <= 3 && this.LastSec > 0)
		{
			// In the last three seconds the float remainder splits the red count into 0.9 s steps:
			// "3" above 1.8, "2" above 0.9, "1" below.
			this.LastSecFloat = this.maxTime - this.nowSec;
			if (this.LastSecFloat < 2.7f)
			{
				if (!this.txCountDown.gameObject.activeSelf)
				{
					this.txCountDown.color = Color.red;
					this.txCountDown.gameObject.SetActive(true);
				}
				if (this.LastSecFloat > 1.8f)
				{
					this.txCountDown.text = "3";
				}
				else if (this.LastSecFloat <= 1.8f && this.LastSecFloat > 0.9f)
				{
					this.txCountDown.text = "2";
				}
				else if (this.LastSecFloat <= 0.9f)
				{
					this.txCountDown.text = "1";
				}
			}
		}
		else if (this.LastSec == 0)
		{
			this.txCountDown.color = Color.white;
			this.txCountDown.text = "FINISH!";
			if (this.ActOnFinish != null)
			{
				this.ActOnFinish();
			}
		}
		else if (this.LastSec == -3)
		{
			this.onTime = false;
			this.txCountDown.text = string.Empty;
			this.txCountDown.gameObject.SetActive(false);
			this.goTimer.SetActive(false);
			if (this.ActEndFinish != null)
			{
				this.ActEndFinish();
			}
		}
	}
}
