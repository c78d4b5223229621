// Stand-in for the network library: players, rooms, room options, targets, states and the RPC
// attribute. Only the members that src calls.
using System;
using System.Collections.Generic;

public class PhotonPlayer {
	// Player number in the room (-1 outside a room).
	public int ID = -1;
}

public enum PhotonTargets { Others }

public enum ClientState { PeerCreated, ConnectingToMasterserver, JoinedLobby, Joining, Joined, Leaving }

[AttributeUsage (AttributeTargets.Method)]
public class PunRPC : Attribute {
}

public class TypedLobby {
}

public class RoomOptions {
	public byte MaxPlayers;
}

// A room as the lobby lists it.
public class RoomInfo {
	public string name = "";
	public bool IsOpen = true;
	public int PlayerCount;
	public byte MaxPlayers;
	protected ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable ();

	public ExitGames.Client.Photon.Hashtable CustomProperties {
		get { return properties; }
	}

	public ExitGames.Client.Photon.Hashtable customProperties {
		get { return properties; }
	}
}

// The room joined.
public class Room : RoomInfo {
	internal int masterClientId;
	internal int lastActor;
	internal Dictionary<int, int> lastViewNumbers = new Dictionary<int, int> ();

	// Merges hash into the room's custom properties; a null value removes its key.
	public void SetCustomProperties (ExitGames.Client.Photon.Hashtable hash) {
		foreach (KeyValuePair<object, object> e in new List<KeyValuePair<object, object>> (hash)) {
			if (e.Value == null) {
				properties.Remove (e.Key);
			} else {
				properties [e.Key] = e.Value;
			}
		}
	}
}
