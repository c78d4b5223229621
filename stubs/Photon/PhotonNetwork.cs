// Stand-in for the network library: PhotonNetwork and its cloud, in process, with one client.
// Operations complete on a later frame and their callbacks are messages to every MonoBehaviour,
// sent from the frame loop (the handler object "PhotonMono", kept across scene loads), never from
// inside the call that caused them:
//   ConnectUsingSettings -> next frame OnJoinedLobby -> next frame OnReceivedRoomListUpdate
//   CreateRoom -> next frame OnCreatedRoom, OnJoinedRoom (this client is the master client),
//       or OnPhotonCreateRoomFailed(object[] codeAndMsg) when a room of that name exists
//   JoinRoom -> next frame OnJoinedRoom, or OnPhotonJoinRoomFailed(object[] codeAndMsg)
//   LeaveRoom -> next frame OnLeftRoom -> next frame back in the lobby (as after connecting)
//   Disconnect -> state PeerCreated at once -> next frame OnLeftRoom (if in a room),
//       OnDisconnectedFromPhoton
// A room is dropped from the cloud when its last player leaves. Engine.Reset destroys the
// handler object, and with it the connection: the next use starts from PeerCreated.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork {

	// The local player's nick name.
	public static string playerName = "";
	// Kept as set: no other player's objects exist here to clean up.
	public static bool autoCleanUpPlayerObjects = true;

	static ClientState state = ClientState.PeerCreated;
	static Room current;
	static PhotonPlayer local = new PhotonPlayer ();
	static readonly List<Room> rooms = new List<Room> ();
	static List<Action> pending = new List<Action> ();
	static PhotonHandler handler;

	// Connection state; PeerCreated until ConnectUsingSettings and again after Disconnect.
	public static ClientState connectionStateDetailed {
		get { Check (); return state; }
	}

	// The room joined, or null.
	public static Room room {
		get { Check (); return current; }
	}

	// The local player (ID -1 outside a room).
	public static PhotonPlayer player {
		get { Check (); return local; }
	}

	// True when the local client is the room's master client.
	public static bool isMasterClient {
		get { Check (); return current != null && current.masterClientId == local.ID; }
	}

	// Connects to the cloud and joins the lobby (then OnJoinedLobby, OnReceivedRoomListUpdate).
	public static bool ConnectUsingSettings (string gameVersion) {
		Check ();
		if (state != ClientState.PeerCreated) {
			Debug.LogWarning ("ConnectUsingSettings() failed. Can only connect while in state 'PeerCreated'. Current state: " + state);
			return false;
		}
		if (handler == null) {
			GameObject go = new GameObject ("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad (go);
			handler = go.AddComponent<PhotonHandler> ();
		}
		state = ClientState.ConnectingToMasterserver;
		Later (enterLobby);
		return true;
	}

	static void enterLobby () {
		state = ClientState.JoinedLobby;
		Send ("OnJoinedLobby");
		Later (() => {
			if (state == ClientState.JoinedLobby) {
				Send ("OnReceivedRoomListUpdate");
			}
		});
	}

	// The rooms of the lobby (none outside the lobby).
	public static RoomInfo[] GetRoomList () {
		Check ();
		return state == ClientState.JoinedLobby ? rooms.ToArray () : new RoomInfo[0];
	}

	// Creates and joins a room (then OnCreatedRoom, OnJoinedRoom, or OnPhotonCreateRoomFailed).
	public static bool CreateRoom (string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if (!inLobby ("CreateRoom")) {
			return false;
		}
		state = ClientState.Joining;
		Later (() => {
			if (rooms.Exists (x => x.name == roomName)) {
				state = ClientState.JoinedLobby;
				Send ("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
				return;
			}
			Room r = new Room ();
			r.name = string.IsNullOrEmpty (roomName) ? Guid.NewGuid ().ToString () : roomName;
			r.MaxPlayers = roomOptions == null ? (byte)0 : roomOptions.MaxPlayers;
			rooms.Add (r);
			enter (r);
			Send ("OnCreatedRoom");
			Send ("OnJoinedRoom");
		});
		return true;
	}

	// Joins a room by name (then OnJoinedRoom, or OnPhotonJoinRoomFailed).
	public static bool JoinRoom (string roomName) {
		if (!inLobby ("JoinRoom")) {
			return false;
		}
		state = ClientState.Joining;
		Later (() => {
			Room r = rooms.Find (x => x.name == roomName);
			if (r == null || !r.IsOpen || (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers)) {
				state = ClientState.JoinedLobby;
				Send ("OnPhotonJoinRoomFailed", (object)new object[] { (short)(r == null ? 32758 : 32764), r == null ? "Game does not exist" : "Game closed or full" });
				return;
			}
			enter (r);
			Send ("OnJoinedRoom");
		});
		return true;
	}

	static bool inLobby (string op) {
		Check ();
		if (state != ClientState.JoinedLobby) {
			Debug.LogError (op + " failed. Client is not in the lobby. Current state: " + state);
			return false;
		}
		return true;
	}

	// The first player in a room is its master client.
	static void enter (Room r) {
		r.PlayerCount++;
		local.ID = ++r.lastActor;
		if (r.PlayerCount == 1) {
			r.masterClientId = local.ID;
		}
		current = r;
		state = ClientState.Joined;
	}

	static void exit () {
		current.PlayerCount--;
		if (current.PlayerCount <= 0) {
			rooms.Remove (current);
		}
		current = null;
		local.ID = -1;
	}

	// Leaves the room (then OnLeftRoom, and back in the lobby).
	public static bool LeaveRoom (bool becomeInactive) {
		Check ();
		if (current == null) {
			Debug.LogWarning ("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		state = ClientState.Leaving;
		Later (() => {
			exit ();
			state = ClientState.ConnectingToMasterserver;
			Send ("OnLeftRoom");
			Later (enterLobby);
		});
		return true;
	}

	// Disconnects at once (the state goes back to PeerCreated); pending operations are dropped.
	public static void Disconnect () {
		Check ();
		if (state == ClientState.PeerCreated) {
			return;
		}
		pending.Clear ();
		bool wasInRoom = current != null;
		if (wasInRoom) {
			exit ();
		}
		state = ClientState.PeerCreated;
		Later (() => {
			if (wasInRoom) {
				Send ("OnLeftRoom");
			}
			Send ("OnDisconnectedFromPhoton");
		});
	}

	// Instantiates the prefab registered under prefabName, owned by the local player.
	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, byte group) {
		Check ();
		if (current == null) {
			Debug.LogError ("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
			return null;
		}
		return spawn (prefabName, position, rotation, local.ID);
	}

	// Instantiates the prefab registered under prefabName, owned by the room (master client only).
	public static GameObject InstantiateSceneObject (string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) {
		if (!isMasterClient) {
			Debug.LogError ("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		return spawn (prefabName, position, rotation, 0);
	}

	// A view id is the owner's id * 1000 plus the owner's next number (scene objects: owner 0). The
	// ids are put on the prefab's view while it is copied, so the copy's Awake sees them; a prefab
	// without a PhotonView gets one on the copy.
	static GameObject spawn (string prefabName, Vector3 position, Quaternion rotation, int ownerId) {
		GameObject prefab = Resources.Load<GameObject> (prefabName);
		if (prefab == null) {
			Debug.LogError ("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		int n;
		current.lastViewNumbers.TryGetValue (ownerId, out n);
		current.lastViewNumbers [ownerId] = ++n;
		PhotonView pv = prefab.GetComponent<PhotonView> ();
		if (pv != null) {
			pv.viewID = ownerId * 1000 + n;
			pv.ownerId = ownerId;
		}
		GameObject go = UnityEngine.Object.Instantiate (prefab, position, rotation);
		if (pv != null) {
			pv.viewID = pv.ownerId = 0;
		} else {
			pv = go.AddComponent<PhotonView> ();
			pv.viewID = ownerId * 1000 + n;
			pv.ownerId = ownerId;
		}
		return go;
	}

	static void Send (string message, params object[] args) {
		Engine.SendMessageToAll (message, args);
	}

	static void Later (Action op) {
		pending.Add (op);
	}

	// Runs, once a frame, the operations queued before it.
	internal static void RunPending () {
		List<Action> due = pending;
		pending = new List<Action> ();
		foreach (Action op in due) {
			op ();
		}
	}

	// The handler's object was destroyed (Engine.Reset): the client and its cloud start over.
	static void Check () {
		if ((object)handler == null || handler != null) {
			return;
		}
		handler = null;
		state = ClientState.PeerCreated;
		current = null;
		local = new PhotonPlayer ();
		rooms.Clear ();
		pending.Clear ();
		playerName = "";
		autoCleanUpPlayerObjects = true;
	}
}

// Drives the network stand-in from the frame loop.
class PhotonHandler : MonoBehaviour {
	void Update () {
		PhotonNetwork.RunPending ();
	}
}
