/// <summary>
/// One trick of the trick table (DBTrick.TrickInfoes). Plain data.
/// </summary>
public class TrickInfo {

	// AIR: a flip or grab from an ollie. NOLLIE: the same from a nollie (Skater turns the stance,
	// lists show "N "). GRIND: a rail or edge grind (own list tab, not given by the gacha, left out
	// of bots' battle queues). OTHER: not listed (the coffin, 999).
	public enum TrickType { AIR, NOLLIE, GRIND, OTHER }

	// Its index in DBTrick.TrickInfoes (999: the coffin).
	public int ID;
	// Shown name, e.g. "Kickflip" (a nollie trick carries the same name as its ollie twin).
	public string Name;
	// Animator state that SkaterState plays for it (Skater sets SkaterState.TrickName to it): the
	// name without spaces, shared by a trick and its nollie twin.
	public string MotionName;
	// Rarity 1..5.
	public int Star;
	// Base points of one landing (before bonus steps).
	public int Score;
	public TrickType Type;

	// Short type label for the trick list icon (UITrickBar): "AIR", "N", "GRIND" ("" for OTHER).
	public string GetTypeText () {
		switch (Type) {
		case TrickType.AIR:
			return "AIR";
		case TrickType.NOLLIE:
			return "N";
		case TrickType.GRIND:
			return "GRIND";
		}
		return "";
	}
}
