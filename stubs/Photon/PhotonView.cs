// Stand-in for the network library: the networked identity of an object and its RPCs. No other
// client exists here, so an RPC to Others reaches nobody.
using UnityEngine;

public class PhotonView : MonoBehaviour {

	// Network id of the object.
	public int viewID;
	// Id of the owning player; 0 for an object of the room (InstantiateSceneObject).
	internal int ownerId;

	// True when the local client owns the object (a room's object: when it is the master client).
	public bool isMine {
		get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; }
	}

	// Calls the [PunRPC] method methodName with parameters on the other clients' copies of this
	// object: none exist here.
	public void RPC (string methodName, PhotonTargets target, params object[] parameters) {
		if (PhotonNetwork.room == null) {
			Debug.LogWarning ("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
		}
	}
}
