/*
 * Fills one visitor row with name, visit time, EX and face, and runs TapAction when the row's
 * button is pressed. Default outfits use the built-in face sprite; others load a face by user name
 * through the connection.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIVisitorBar : MonoBehaviour
{
	[SerializeField]
	private Image imgFace;
	[SerializeField]
	private Text txName;
	[SerializeField]
	private Text txTime;
	[SerializeField]
	private Text txEx;
	[SerializeField]
	private Button btnThis;

	public UnityAction TapAction;

	public void SetInfo(VisitorInfo vi)
	{
		txName.text = vi.VisitorDisplayName;
		var d = System.DateTime.Parse(vi.VisitTime);
		// The visit time is shifted back by the device time gap, which is in milliseconds.
		d = d.AddMilliseconds(-DB.instance.GapDeviceTime);
		txTime.text = d.ToString();
		txEx.text = vi.Ex.ToString();
		btnThis.onClick.AddListener(() => { if (TapAction != null) { TapAction(); } });

		if (DB.instance.IsWearDefault(vi.VisitorWear)) {
			imgFace.sprite = DB.instance.GetDefaultFace();
		}
		else {
			DB.instance.connect.GetFaceImage(imgFace, vi.VisitorName);
		}
	}
}
