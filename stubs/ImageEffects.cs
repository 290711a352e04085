// Stand-ins for the camera's image effects (Bloom Optimized of the standard assets, and the glare
// effect): behaviours that are switched on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {

	public class BloomOptimized : MonoBehaviour { }
}

public class glareFxClassic : MonoBehaviour { }
