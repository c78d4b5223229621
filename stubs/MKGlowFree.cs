// Stand-in for the glow image effect on the camera: a Behaviour that does nothing.
using UnityEngine;

namespace MK.Glow {
	public class MKGlowFree : Behaviour { }
}
