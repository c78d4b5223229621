using UnityEngine;

/// <summary>
/// Sends the local skater's position and rotation to the other clients of a battle room and moves
/// their copies smoothly (on the skater; off until Skater.StartSkater switches it on in battle).
/// </summary>
public class ThirdPersonNetwork : MonoBehaviour {
}
