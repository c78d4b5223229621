/*
 * One row of a trick list showing type, stars, name and a score with a percent bonus. SetInfo
 * fills the row from a TrickInfo and a signed count whose sign sets on or off and whose size sets
 * the bonus. SetMinus redraws the bonus after a reduction, and a tap toggles the state and reports
 * it through ActivateAction or DeactivateAction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITrickBar : MonoBehaviour
{
	public int TrickId;
	public UnityAction ActivateAction;
	public UnityAction DeactivateAction;

	/// <summary>
	/// Bonus steps of 10% each, set from the count in SetInfo and reused by SetMinus.
	/// </summary>
	private int addPerCount = 0;
	private int score;

	[SerializeField]
	private Color colorAdd;
	[SerializeField]
	private Color colorMinus;
	[SerializeField]
	private GameObject goTutaOn;
	[SerializeField]
	private GameObject goTutaOff;
	[SerializeField]
	private Text txIconType;
	[SerializeField]
	private Text txStar;
	[SerializeField]
	private Text txTrickName;
	[SerializeField]
	private Text txScoreAdd;
	[SerializeField]
	private Text txScore;
	[SerializeField]
	private Button button;

	void Awake() {
		button.onClick.AddListener(BarTap);
	}

	public void SetInfo(int n, TrickInfo ti)
	{
		// A positive n marks the trick as on; the row's on/off marker is the state that BarTap and
		// SetMinus read later.
		goTutaOn.SetActive(n > 0);
		goTutaOff.SetActive(n <= 0);
		toggleTextColor(n > 0);
		txIconType.text = ti.GetTypeText();
		txStar.text = "★";
		// Star 3 gives "★ ★ ★"; a Star of 1 or less leaves the single star.
		for (int i = 1; i < ti.Star; i++) {
			txStar.text += " ★";
		}
		txTrickName.text = ti.Name;

		addPerCount = Mathf.Abs(n) - 1;
		// Score 200 with n = 3 gives addPerCount 2, so 200 × 1.2 = 240 with the label "200 +20%";
		// n = 1 or -1 gives 200 and an empty label.
		var sc = Mathf.RoundToInt(ti.Score * (1f + addPerCount * .1f));
		txScore.text = sc.ToString();
		if (addPerCount > 0) {
			txScoreAdd.text = ti.Score.ToString() + " +" + addPerCount.ToString() + "0%";
		}
		else {
			txScoreAdd.text = string.Empty;
		}
		txScoreAdd.color = colorAdd;

		TrickId = ti.ID;
		score = ti.Score;
	}

	public void SetMinus(int minus)
	{
		// Rows that are off ignore minus and redraw their own bonus. Rows that are on subtract
		// minus from their steps; e.g. steps 1, minus 3 gives add -2, label "200 -20%" in the
		// minus color and score 160.
		if (goTutaOff.activeSelf) {
			if (addPerCount > 0) {
				var sc = Mathf.RoundToInt(score * (1f + addPerCount * .1f));
				txScore.text = sc.ToString();
				txScoreAdd.text = score.ToString() + " +" + addPerCount.ToString() + "0%";
				txScoreAdd.color = colorAdd;
			}
			else {
				txScoreAdd.text = string.Empty;
				txScore.text = score.ToString();
			}
		}
		else {
			var add = addPerCount - minus;
			if (add > 0) {
				txScoreAdd.text = score.ToString() + " +" + add.ToString() + "0%";
				txScoreAdd.color = colorAdd;
			}
			else if (add == 0){
				txScoreAdd.text = string.Empty;
			}
			else if (add < 0) {
				txScoreAdd.text = score.ToString() + " " + add.ToString() + "0%";
				txScoreAdd.color = colorMinus;
			}

			var addSc = Mathf.RoundToInt(score * (1f + add * .1f));
			txScore.text = addSc.ToString();
		}
	}

	public void HideTuta()
	{
		goTutaOn.SetActive(false);
		goTutaOff.SetActive(false);
	}

	private void BarTap()
	{
		// Turning off changes the row only if the trick database allows it, yet DeactivateAction
		// fires either way. Turning on has no check.
		if (goTutaOn.activeSelf) {
			// OFF
			var c = DB.instance.dbTrick.IsCanTrickDeactive(TrickId);
			if (c) {
				toggleTextColor(false);
				goTutaOn.SetActive(false);
				goTutaOff.SetActive(true);
			}
			if (DeactivateAction != null) {
				DeactivateAction();
			}
		}
		else {
			// ON
			toggleTextColor(true);
			goTutaOn.SetActive(true);
			goTutaOff.SetActive(false);
			if(ActivateAction != null) {
				ActivateAction();
			}
		}
	}

	private void toggleTextColor(bool is_active)
	{
		if (is_active) {
			txTrickName.color = new Color(1, 1, 1, 1f);
		}
		else {
			txTrickName.color = new Color(1, 1, 1, .5f);
		}
	}
}
