using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine.Purchasing;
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
		Assert.Empty (h.Faults);
		h.Stop ();
	}
}
