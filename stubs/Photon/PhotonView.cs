// Stand-in for the network library: the networked identity of an object and its RPCs.
// Compile-only skeleton: only the members that src calls.
using UnityEngine;

public class PhotonView : MonoBehaviour {

	// Network id of the object.
	public int viewID;

	// True when the local client owns the object.
	public bool isMine {
		get { throw new System.NotImplementedException (); }
	}

	// Calls the [PunRPC] method methodName with parameters on the targets' copies of this object.
	public void RPC (string methodName, PhotonTargets target, params object[] parameters) {
	}
}
