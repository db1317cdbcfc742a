/*
 * Loads and reads a multi-quest bundle by quest number and releases the QuestMulti group. Load and
 * lookup share the same name formatting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// </summary>
public static class ABLoaderMultiQuest {	

	/// <summary>
	/// 
	/// </summary>
	private static readonly string ABNAME_MULTI =
		"multiquest_";
	
	/// <summary>
	/// 
	/// </summary>
	public static IEnumerator CrLoadAssetBundle(int multiquestNo) {
        // The "00" format pads to at least two digits, so 5 gives "multiquest_05" and 123 gives
        // "multiquest_123".
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (ABNAME_MULTI +
            multiquestNo.ToString ("00"), InterfaceABCache.eGroup.QuestMulti, 0));
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The icon.</returns>
	/// <param name="id">Identifier.</param>
	public static Dictionary<string, Object> GetAssetDic(int multiquestNo) {
		// The formatting must stay identical to CrLoadAssetBundle for the lookup to find the
		// loaded bundle.
		return LanritecAssetBundleLoader.GetAssetDic(ABNAME_MULTI +
            multiquestNo.ToString ("00"), true);
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseAssetBundle () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.QuestMulti);
    }
}
