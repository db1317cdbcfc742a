// Stand-in for spine-unity's SkeletonAnimation and SkeletonUtility: a component holding the SkeletonDataAsset, the
// Skeleton built from it (null while there is no data asset) and an AnimationState that its Update advances by
// Time.deltaTime * timeScale, so the animations' callbacks fire in time. Renders nothing.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public float timeScale = 1f;
	public bool loop;
	public float zSpacing;

	string _animationName;
	Spine.Skeleton _skeleton;
	Spine.AnimationState _state;
	readonly object _self = new object();	// not copied by Instantiate, so a copy sees that the skeleton and state are not its own
	object _builtFor;

	public Spine.Skeleton skeleton { get { Initialize(false); return _skeleton; } }
	public Spine.AnimationState state { get { Initialize(false); return _state; } }

	// The name of the animation on track 0; setting it plays that animation (with `loop`) and keeps it for a rebuild.
	public string AnimationName
	{
		get { var e = state.GetCurrent(0); return e == null ? null : e.Animation.name; }
		set
		{
			if (value == AnimationName) return;
			_animationName = value;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0); else state.SetAnimation(0, value, loop);
		}
	}

	void Awake() { Initialize(false); }

	// Builds the skeleton and a fresh animation state from the data asset (again, when overwrite is set), then plays
	// the animation last set through AnimationName.
	public void Initialize(bool overwrite)
	{
		if (_state != null && _builtFor == _self && !overwrite) return;
		_builtFor = _self;
		var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : null;
		_skeleton = data != null ? new Spine.Skeleton(data) : null;
		_state = new Spine.AnimationState(skeletonDataAsset != null ? skeletonDataAsset.GetAnimationStateData() : null);
		if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
	}

	void Update()
	{
		if (_state != null) _state.Update(Time.deltaTime * timeScale);
	}
}

// Stand-in for spine-unity's SkeletonUtility (bone GameObjects for a SkeletonAnimation): the game only checks that it is there.
public class SkeletonUtility : MonoBehaviour { }
