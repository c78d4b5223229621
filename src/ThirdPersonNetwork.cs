using UnityEngine;

/// <summary>
/// Sends the local skater's position and rotation to the other clients of a battle room and moves
/// their copies smoothly (on the skater; off until Skater.StartSkater switches it on in battle).
/// The network library here has one client and no stream of object states, so there is nothing to
/// send or to move: the behaviour only marks the skater as networked.
/// </summary>
public class ThirdPersonNetwork : MonoBehaviour {
}
