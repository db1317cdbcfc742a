// Stand-in for spine-unity's SkeletonDataAsset and AtlasAsset: the data asset keeps its atlas assets and skeleton
// JSON and gives the SkeletonData read from that JSON (empty without one); an atlas asset keeps its materials.
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
	public AtlasAsset[] atlasAssets = new AtlasAsset[0];
	public TextAsset skeletonJSON;

	Spine.SkeletonData _data;
	Spine.AnimationStateData _stateData;

	public Spine.SkeletonData GetSkeletonData(bool quiet)
	{
		if (_data == null) _data = Spine.SkeletonData.FromJson(skeletonJSON != null ? skeletonJSON.text : null, name);
		return _data;
	}

	public Spine.AnimationStateData GetAnimationStateData()
	{
		if (_stateData == null) _stateData = new Spine.AnimationStateData(GetSkeletonData(false));
		return _stateData;
	}
}

public class AtlasAsset : ScriptableObject
{
	public Material[] materials = new Material[0];
}
