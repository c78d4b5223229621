using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// Buying X: header, X 10, yes. The store stand-in answers unpaid unless the test's own call pays.
public class StoreTests {
	static Host Start () {
		Host h = Host.Start ();
		h.Do ("click btnMenu");
		return h;
	}

	// The server stand-in's record of the logged-in user: its field name's value (values, purchases, images).
	internal static T OnServer<T> (Host h, string field) {
		object users = h.Server.GetType ().GetField ("users", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (h.Server);
		object u = ((IDictionary)users)[DB.instance.UserID];
		return (T)u.GetType ().GetField (field).GetValue (u);
	}

	[Fact]
	public void PaidPurchaseAddsXSavesItAndRecordsTheReceipt () {
		Host h = Start ();
		// the park reloaded, as after a battle: the store still answers the first park's Purchaser
		SceneManager.LoadScene ("SoloPark");
		h.Do ("wait 1");
		h.Do ("click btnMenu");
		int x = DB.instance.GetTotalX ();
		h.Do ("click btnAddX");
		h.Do ("click btnX10");
		UnityPurchasing.PayNextPurchaseForTests ();
		Assert.Contains ("dialog: Purchase is complete.", h.Do ("click btnYes"));
		Assert.Equal (x + 10, DB.instance.GetTotalX ());
		Assert.Contains ("  X " + (x + 10) + "  ", h.Do ("show"));
		Assert.Equal (10, (int)OnServer<JsonObject> (h, "values")["CurrentChargedX"]);
		List<string> buys = OnServer<List<string>> (h, "purchases");
		Assert.Equal ("10 ", buys[0]);
		Assert.StartsWith ("10 {\"Store\":\"GooglePlay\",\"TransactionID\":", buys[1]);
		Assert.Empty (h.Faults);
		h.Stop ();
	}

	[Fact]
	public void UnpaidPurchaseIsRefusedAndLeavesXAsItWas () {
		Host h = Start ();
		int x = DB.instance.GetTotalX ();
		Assert.Contains ("txPrice300: $30.00", h.Do ("click btnAddX") + h.Do ("show"));
		Assert.Contains ("dialog: Would you like to purchase X 10 ?", h.Do ("click btnX10"));
		Assert.Contains ("dialog: Purchase processing has been interrupted.", h.Do ("click btnYes"));
		Assert.Equal (x, DB.instance.GetTotalX ());
		Assert.Equal (new List<string> { "10 " }, OnServer<List<string>> (h, "purchases"));
		// A store that never answers (its connection gone): after 20 s the dialog says so, and OK closes it.
		foreach (FieldInfo f in typeof (CompleteProject.Purchaser).GetFields (BindingFlags.Static | BindingFlags.NonPublic)) if (f.FieldType.IsInterface) f.SetValue (null, null);
		h.Do ("click btnOk");
		Assert.Contains ("dialog: No response.", h.Do ("click btnX10") + h.Do ("click btnYes") + h.Do ("wait 21"));
		h.Do ("click btnOk");
		Assert.False (UnityEngine.Object.FindObjectsOfType<UIDialog> () [0].IsDialogActive ());
		Assert.Empty (h.Faults);
		h.Stop ();
	}
}
