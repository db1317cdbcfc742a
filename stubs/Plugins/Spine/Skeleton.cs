// Stand-in for the Spine runtime's Skeleton and Bone (namespace Spine): the skeleton's colour, flips and bones in
// their setup positions (a bone's world position = its parents' offsets added up, mirrored by the flips). Draws nothing.
using UnityEngine;

namespace Spine
{
	public class Skeleton
	{
		public float r = 1f, g = 1f, b = 1f, a = 1f;
		public bool flipX, flipY;
		public SkeletonData Data { get; private set; }
		public ExposedList<Bone> Bones { get; } = new ExposedList<Bone>();

		public Skeleton(SkeletonData data)
		{
			Data = data;
			foreach (var bd in data.Bones.Items) {
				Bone parent = bd.parent == null ? null : FindBone(bd.parent.name);
				Bones.Add(new Bone(bd, this, parent));
			}
		}

		public Bone FindBone(string boneName)
		{
			foreach (var bone in Bones.Items) if (bone.Data.name == boneName) return bone;
			return null;
		}
	}

	public class Bone
	{
		public BoneData Data { get; private set; }
		public Skeleton Skeleton { get; private set; }
		public Bone Parent { get; private set; }
		public float x, y;

		public Bone(BoneData data, Skeleton skeleton, Bone parent) { Data = data; Skeleton = skeleton; Parent = parent; x = data.x; y = data.y; }

		public float WorldX { get { return (Parent == null ? 0f : Parent.WorldX) + (Skeleton.flipX ? -x : x); } }
		public float WorldY { get { return (Parent == null ? 0f : Parent.WorldY) + (Skeleton.flipY ? -y : y); } }

		// The bone's position in the world, given the transform of the object that shows the skeleton.
		public Vector3 GetWorldPosition(Transform parentTransform) { return parentTransform.TransformPoint(new Vector3(WorldX, WorldY, 0f)); }

		public override string ToString() { return Data.name; }
	}
}
