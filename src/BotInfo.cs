/// <summary>
/// One bot player (DB.GetBot), fetched from the server by Connect.GetBotPlayers. Plain data.
/// </summary>
public class BotInfo {
	// Unique user name (the skater's UserName; its face is fetched by it).
	public string UserName;
	// Shown name.
	public string UserDisplayName;
	// Wear string (DB.StrWear form).
	public string StrWear;
	// Trick string (DBTrick.GetTrickQueueByStr form).
	public string StrTrick;
	// Class label, e.g. "C".
	public string Class;
}
