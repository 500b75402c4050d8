// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): DepthOfFieldDeprecated.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>The camera's depth-of-field effect: only its focal size is kept (nothing is drawn).</summary>
	public class DepthOfFieldDeprecated : MonoBehaviour
	{
		public float focalSize = 0.0f;
	}
}
