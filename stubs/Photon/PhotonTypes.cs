// Stand-in for the network library: players, rooms, room options, targets, states and the RPC
// attribute. Compile-only skeleton: only the members that src calls.
using System;

public class PhotonPlayer {
	// Player number in the room.
	public int ID;
}

public enum PhotonTargets { All, Others, MasterClient }

public enum ClientState { PeerCreated, ConnectingToMasterserver, JoinedLobby, Joining, Joined, Leaving, Disconnected }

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
	// Merges hash into the room's custom properties.
	public void SetCustomProperties (ExitGames.Client.Photon.Hashtable hash) {
	}
}
