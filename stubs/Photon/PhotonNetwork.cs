// Stand-in for the network library: PhotonNetwork, its rooms and players, in process with one
// client. Compile-only skeleton: only the members that src calls.
using UnityEngine;

public static class PhotonNetwork {

	// Connection state; PeerCreated until ConnectUsingSettings.
	public static ClientState connectionStateDetailed = ClientState.PeerCreated;
	// The local player's nick name.
	public static string playerName = "";
	// When true, a leaving player's networked objects are destroyed.
	public static bool autoCleanUpPlayerObjects = true;

	// The room joined, or null.
	public static Room room {
		get { throw new System.NotImplementedException (); }
	}

	// The local player.
	public static PhotonPlayer player {
		get { throw new System.NotImplementedException (); }
	}

	// True when the local client is the room's master client.
	public static bool isMasterClient {
		get { throw new System.NotImplementedException (); }
	}

	// Connects to the cloud and joins the lobby (then OnJoinedLobby, OnReceivedRoomListUpdate).
	public static bool ConnectUsingSettings (string gameVersion) {
		throw new System.NotImplementedException ();
	}

	// The rooms of the lobby.
	public static RoomInfo[] GetRoomList () {
		throw new System.NotImplementedException ();
	}

	// Creates and joins a room (then OnJoinedRoom).
	public static bool CreateRoom (string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		throw new System.NotImplementedException ();
	}

	// Joins a room by name (then OnJoinedRoom).
	public static bool JoinRoom (string roomName) {
		throw new System.NotImplementedException ();
	}

	// Leaves the room.
	public static bool LeaveRoom (bool becomeInactive) {
		throw new System.NotImplementedException ();
	}

	// Disconnects; the state goes back to PeerCreated.
	public static void Disconnect () {
	}

	// Instantiates the prefab registered under prefabName, owned by the local player.
	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, byte group) {
		throw new System.NotImplementedException ();
	}

	// Instantiates the prefab registered under prefabName, owned by the room (master client only).
	public static GameObject InstantiateSceneObject (string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) {
		throw new System.NotImplementedException ();
	}
}
