// Stand-ins for the camera image effects that World.UpdateQuality switches on and off: plain
// MonoBehaviours, only `enabled` is used; no pixels are drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class EdgeDetection : MonoBehaviour { }
	public class ContrastEnhance : MonoBehaviour { }
	public class Antialiasing : MonoBehaviour { }
	public class NoiseAndScratches : MonoBehaviour { }
	public class BloomOptimized : MonoBehaviour { }
}

public class CC_DoubleVision : MonoBehaviour { }
public class CC_RGBSplit : MonoBehaviour { }
public class CC_AnalogTV : MonoBehaviour { }
