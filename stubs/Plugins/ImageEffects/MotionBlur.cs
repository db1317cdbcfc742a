// Stand-in for Unity Standard Assets' image effect MotionBlur (UnityStandardAssets.ImageEffects): a camera component
// that keeps its settings and its enabled flag; it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class MotionBlur : MonoBehaviour
	{
		public float blurAmount = 0.8f;
		public bool extraBlur;
	}
}
