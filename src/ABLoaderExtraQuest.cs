/*
 * Loads and reads an extra-quest bundle chosen by group id, and releases the QuestExtra group.
 * Load and lookup must build the same name, so both pad the id to five digits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// </summary>
public static class ABLoaderExtraQuest {	

	/// <summary>
	/// 
	/// </summary>
	private static readonly string ABNAME_EXTRA =
		"extraquest_";
	
	/// <summary>
	/// 
	/// </summary>
	public static IEnumerator CrLoadAssetBundle(int groupId) {
        // Group id 3 gives "extraquest_00003".
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (ABNAME_EXTRA +
            groupId.ToString ("00000"), InterfaceABCache.eGroup.QuestExtra, 0));
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The icon.</returns>
	/// <param name="id">Identifier.</param>
	public static Dictionary<string, Object> GetAssetDic(int groupId) {
		// This must match the name built in CrLoadAssetBundle, or the lookup targets a bundle that
		// was never loaded.
		return LanritecAssetBundleLoader.GetAssetDic(ABNAME_EXTRA +
            groupId.ToString ("00000"), true);
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseAssetBundle () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.QuestExtra);
    }
}
