/*
 * Lists the players who visited the park. VisitorInfo holds one visit, with its time string parsed
 * and stored reformatted. UIVisitor builds a scroll list of VisitorBar prefabs from
 * DB.instance.Visitors, or shows a prompt to open the park while it is closed. Tapping a bar opens
 * the go-to-park popup for that visitor.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitorInfo
{
	public string VisitorName;
	public string VisitorDisplayName;
	public string VisitorWear;
	public string VisitorTrick;
	public int Ex;
	public string VisitTime;
	public bool IsOpen;

	public VisitorInfo(string uname, string dname, string wear, string trick, int ex, string t, bool op)
	{
		VisitorName = uname;
		VisitorDisplayName = dname;
		VisitorWear = wear;
		VisitorTrick = trick;
		Ex = ex;
		// DateTime.Parse throws on an unparsable string; the stored text uses the current
		// culture's default format.
		System.DateTime tt = System.DateTime.Parse(t);
		VisitTime = tt.ToString();
		IsOpen = op;
	}
}

public class UIVisitor : MonoBehaviour
{
	[SerializeField]
	private UIController uiController;
	[SerializeField]
	private GameObject goListContent;
	[SerializeField]
	private Text txVisitorNum;
	[SerializeField]
	private GameObject goClose;
	[SerializeField]
	private Text txCloseA;
	[SerializeField]
	private Text txCloseB;

	public void SetInfo()
	{
		// The list is built only once: if content already has children, even the visitor count is
		// left as it was.
		if (goListContent.transform.childCount != 0) {
			return;
		}

		txVisitorNum.text = DB.instance.CurrentVisitor.ToString();

		if (DB.instance.IsParkClose()) {
			goClose.SetActive(true);
			ResetTextOnClose();
		}
		else {
			goClose.SetActive(false);
			MakeList();
		}
	}

	public void ResetTextOnClose()
	{
		// 現在は英語/日本語
		if (DB.instance.Lang == "ja") {
			txCloseA.text = "パークを公開しよう";
			txCloseB.text = "他の人が遊びに来ます\n獲得したEXは共有されます\n公開は[EDIT PARK]へ";
		}
		else {
			txCloseA.text = "Let's release the park";
			txCloseB.text = "Other skaters comes to play.\nThe acquired EX is shared.\nRelease from [EDIT PARK]";
		}
	}

	public void MakeList()
	{
		var go_item = Resources.Load<GameObject>("Prefab/ui/VisitorBar");
		var content_rect = goListContent.GetComponent<RectTransform>();
		float h = content_rect.sizeDelta.y;
		for (int i = 0; i < DB.instance.Visitors.Count; i++) {
			var g = Instantiate<GameObject>(go_item, goListContent.transform);
			var rt = g.GetComponent<RectTransform>();
			// Bars stack 150 apart starting 75 below the anchor, so the third bar (i = 2) sits 375
			// lower.
			rt.anchoredPosition -= new Vector2(0, 75f + (150f * i));

			var bar = g.GetComponent<UIVisitorBar>();
			bar.SetInfo(DB.instance.Visitors[i]);
			// Each closure captures its own copy of the index rather than the shared loop
			// variable.
			int ind = i;
			bar.TapAction = () => uiController.uiPopGoPark.ShowPopup(DB.instance.Visitors[ind].IsOpen, DB.instance.Visitors[ind].VisitorName, DB.instance.Visitors[ind].VisitorDisplayName, DB.instance.Visitors[ind].VisitorWear, DB.instance.Visitors[ind].VisitorTrick);

			// Height grows 150 per visitor past the fifth, so 8 visitors add 3 × 150 = 450 to the
			// original height.
			if (i > 4) {
				h += 150;
			}
		}
		// Once the player switches to another park from the popup, this panel hides itself.
		uiController.uiPopGoPark.ActChangePark = () => gameObject.SetActive(false);

		content_rect.sizeDelta = new Vector2(content_rect.sizeDelta.x, h);
		// The content moves down by half its height, e.g. h 1200 puts it at y -600.
		content_rect.anchoredPosition = new Vector2(content_rect.anchoredPosition.x, -h / 2f);
	}
}
