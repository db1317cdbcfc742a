/*
 * Caches Resources.Load prefabs by path, including null results for missing assets, until Clear
 * empties the cache.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ParticleController
{
	private static readonly Dictionary<string, GameObject> mList = new Dictionary<string, GameObject>();

	public static GameObject LoadParticle(string path)
	{
		//インスタンスを保管する事で重複ロードを防ぐ
		if (!mList.ContainsKey(path))
		{
			//初ロード時はResources.Load
			mList[path] = Resources.Load<GameObject>(path);
		}

		// A null from a failed load stays cached, so later calls do not retry.
		return mList[path];
	}

	public static void Clear()
	{
		mList.Clear();
	}
}
