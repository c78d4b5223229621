using UnityEngine;

/// <summary>
/// Makes a first park for a new player (ParkEditor.Init, when no park file exists).
/// </summary>
public class ParkGenerator : MonoBehaviour {

	// The first park: prefab id, position x, z and turn, around the park's centre. Banks face
	// each other over a box, two rails at the side.
	static readonly float[,] firstPark = {
		{0, -12f, 0f, 90f},
		{0, 12f, 0f, 270f},
		{5, 0f, 0f, 0f},
		{25, 0f, 10f, 90f},
		{20, 0f, -10f, 90f},
	};

	// Places a default set of pieces through ParkEditor.AppearJib and sets their poses; ParkEditor
	// then saves it. A piece out of stock is left out, as deployPark does.
	public void Generate () {
		ParkEditor parkEditor = GetComponent<ParkEditor>();
		for (int i = 0; i < firstPark.GetLength(0); i++) {
			int idp = (int)firstPark[i, 0];
			if (DB.instance.dbJib.GetStockInfo(idp).Remain <= 0) {
				continue;
			}
			parkEditor.AppearJib(idp);
			parkEditor.SelectTransform.position = new Vector3(firstPark[i, 1], 0f, firstPark[i, 2]);
			parkEditor.SelectTransform.eulerAngles = new Vector3(0f, firstPark[i, 3], 0f);
			parkEditor.SelectTransform.localScale = Vector3.one;
		}
		parkEditor.SelectTransform = null;
	}
}
