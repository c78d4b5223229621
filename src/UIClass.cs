/*
 * Shows the player's class and progress: `SetClassInfo` moves a marker line to the class's base
 * height plus its share of a 56-unit step, and writes the display name and class label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIClass : MonoBehaviour
{
	public string[] StrClasses = new string[]
	{
		"N", "G", "F", "E", "D", "C", "B", "A", "S", "KING"
	};
	[SerializeField]
	private RectTransform goLine;
	[SerializeField]
	private Text txName;
	[SerializeField]
	private Text txNum;
	private float[] linePosY = new float[]
	{
		-224f, -168f, -112f, -56f, 0f, 56f, 112f, 168f, 224f, 287f
	};

	private void Start()
	{
	}

	public void SetClassInfo(int c, float p)
	{
		// `c` indexes both arrays, 0 to 9. For example, c = 4 and p = 50 gives y = 0 + 28 = 28 and
		// the text "[ D ]  -  50%".
		this.goLine.anchoredPosition = new Vector2(this.goLine.anchoredPosition.x, this.linePosY[c] + 56f * p / 100f);
		this.txName.text = DB.instance.UserDisplayName;
		this.txNum.text = "[ " + this.StrClasses[c] + " ]  -  " + p.ToString() + "%";
	}
}
