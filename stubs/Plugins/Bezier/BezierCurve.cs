// Stand-in for the Bezier curve plug-in's BezierCurve: the point at t on the cubic Bezier span from p1 (leaving by its
// second handle) to p2 (arriving by its first handle).
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
	public static Vector3 GetPoint(BezierPoint p1, BezierPoint p2, float t)
	{
		t = Mathf.Clamp01(t);
		Vector3 a = p1.position, b = p1.globalHandle2, c = p2.globalHandle1, d = p2.position;
		float u = 1f - t;
		return (u * u * u) * a + (3f * u * u * t) * b + (3f * u * t * t) * c + (t * t * t) * d;
	}
}
