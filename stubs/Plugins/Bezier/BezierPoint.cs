// Stand-in for the Bezier curve plug-in's BezierPoint: a point (its transform) with two handles kept as offsets in the
// point's local space; the global handles are those offsets placed in the world.
using UnityEngine;

public class BezierPoint : MonoBehaviour
{
	public Vector3 handle1;
	public Vector3 handle2;

	public Vector3 position { get { return transform.position; } }
	public Vector3 globalHandle1 { get { return transform.TransformPoint(handle1); } }
	public Vector3 globalHandle2 { get { return transform.TransformPoint(handle2); } }
}
