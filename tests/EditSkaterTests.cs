using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class EditSkaterTests {
	// Menu, EDIT SKATER, a person (the look changes), check, back: the look is saved and a new
	// face taken; then a person left unchecked: back asks, and yes shows the saved look again.
	[Fact]
	public void CheckedLookIsSavedWithItsFaceAndAnUncheckedOneIsUndone () {
		Host h = Host.Start ();
		SkaterEdit look = Object.FindObjectsOfType<ProgressManager> ()[0].skater.skedi;
		int before = DB.instance.Textures["person"], p = before == 1 ? 2 : 1;
		Assert.False (StoreTests.OnServer<Dictionary<string, byte[]>> (h, "images").ContainsKey ("face"));
		h.Do ("click btnMenu");
		h.Do ("click btnEditSkater");
		h.Do ("click btnPart_person");
		h.Do ("click btnThm_" + p);
		Assert.Equal (p, look.numCurrentPerson);
		h.Do ("click BtnCheck");
		h.Do ("click btnBack");
		Assert.Equal (before, DB.instance.Textures["person"]);
		h.Do ("click btnBack");
		h.Do ("wait 1");
		Assert.Equal (p, DB.instance.Textures["person"]);
		Assert.StartsWith (p + ",", DB.instance.StrWear);
		Assert.Equal (DB.instance.StrWear, (string)StoreTests.OnServer<JsonObject> (h, "values")["StrWear"]);
		Assert.True (StoreTests.OnServer<Dictionary<string, byte[]>> (h, "images").ContainsKey ("face"));
		Assert.Contains ("btnEditSkater", h.Do ("show"));

		h.Do ("click btnEditSkater");
		h.Do ("click btnPart_person");
		h.Do ("click btnThm_" + before);
		Assert.Equal (before, look.numCurrentPerson);
		h.Do ("click btnBack");
		Assert.Contains ("dialog: There are unchecked goods.", h.Do ("click btnBack"));
		h.Do ("click btnYes");
		Assert.Equal (p, look.numCurrentPerson);
		Assert.Equal (p, DB.instance.Textures["person"]);
		Assert.Contains ("btnEditSkater", h.Do ("show"));
		Assert.Empty (h.Faults);
		h.Stop ();
	}
}
