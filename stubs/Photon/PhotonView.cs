// Stand-in for the network library: the networked identity of an object and its RPCs. No other
// client exists here, so an RPC to Others reaches nobody; to All, or to MasterClient on the
// master, it runs at once on this object's [PunRPC] methods.
using UnityEngine;

public class PhotonView : MonoBehaviour {

	// Network id of the object.
	public int viewID;
	// Id of the owning player; 0 for an object of the room (InstantiateSceneObject).
	public int ownerId;

	// The owning player when it is this client, else null.
	public PhotonPlayer owner {
		get { return ownerId != 0 && ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null; }
	}

	// True when the local client owns the object (a room's object: when it is the master client).
	public bool isMine {
		get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; }
	}

	// Calls the [PunRPC] method methodName with parameters on the targets' copies of this object.
	public void RPC (string methodName, PhotonTargets target, params object[] parameters) {
		if (PhotonNetwork.room == null) {
			Debug.LogWarning ("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		if (target == PhotonTargets.Others || (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)) {
			return;
		}
		bool found = false;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour> ()) {
			if (Engine.Methods (mb.GetType (), methodName).Exists (m => m.IsDefined (typeof (PunRPC), true))) {
				found = true;
				Engine.Call (mb, methodName, parameters);
			}
		}
		if (!found) {
			Debug.LogError ("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] property!");
		}
	}
}
