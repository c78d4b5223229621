using UnityEngine;
using UnityEngine.UI;

// The battle park scene: the solo park's objects (camera, park editor, Connector, canvases, dialog;
// UIController keeps its battle slot goUiBattle) and the battle's own: BattleManager and
// TimeManager on "Attach", and in goUiBattle the battle screen (UIBattle) and the timer.
public static class BattlePark {

	public static void Build() {
		SoloPark.Build();
		GameObject attach = GameObject.Find("Attach");
		attach.AddComponent<BattleManager>();
		TimeManager tm = attach.AddComponent<TimeManager>();
		Transform ui = Make.Get<GameObject>(GameObject.Find("Canvas").GetComponent<UIController>(), "goUiBattle").transform;

		Make.Slot(tm, Make.Slot(tm, ui, "goTimer", false).transform, "txLastSec");
		Make.Slot(tm, ui, "txCountDown", false);

		UIBattle b = ui.gameObject.AddComponent<UIBattle>();
		// the live ranking, ten rows
		Transform list = Make.Slot(b, ui, "goRankList").transform;
		Rows<Text>(b, list, "txRanks", "txNames", "txScores");
		Make.Slot(b, ui, "btnLeave");
		Make.Slots(b, Make.Slot(b, ui, "goMessage", false).transform, "txMessage");
		// the entry list: faces, names, classes, and the EX of ranks 1 to 3
		Transform entry = Make.Slot(b, ui, "goEntryList", false).transform;
		Rows<Image>(b, entry, "imgEntryFaces");
		Rows<Text>(b, entry, "txEntryNames", "txEntryClass");
		Make.Set(b, "txAchieves", new[] { Make.Text(entry, "txAchieves1"), Make.Text(entry, "txAchieves2"), Make.Text(entry, "txAchieves3") });
		// the result board
		Transform result = Make.Slot(b, ui, "goRankListR", false).transform;
		Rows<Image>(b, result, "imgResultFaces");
		Rows<Text>(b, result, "txNamesR", "txScoresR", "txResultClass");
		Make.Slot(b, ui, "btnEnd", false);
	}

	// Ten rows of each field, named field1 .. field10.
	static void Rows<T>(UIBattle b, Transform parent, params string[] fields) where T : Component {
		foreach (string f in fields) {
			var row = new T[10];
			for (int i = 0; i < row.Length; i++) row[i] = Make.Add<T>(parent, f + (i + 1));
			Make.Set(b, f, row);
		}
	}
}
