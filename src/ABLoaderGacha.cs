/*
 * Loads and reads the gacha top-screen bundle for a gacha id, and releases the GachaTop group.
 * Both the load and the lookup pad the id to five digits so that they name the same bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// </summary>
public static class ABLoaderGacha {	

	/// <summary>
	/// 
	/// </summary>
	private static readonly string ABNAME_GACHATOP =
		"gacha_";
	
	/// <summary>
	/// 
	/// </summary>
	public static IEnumerator CrLoadAssetBundleGachaTop(int gachaId) {
        // Gacha id 21 gives "gacha_00021".
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (
            ABNAME_GACHATOP + gachaId.ToString("00000"), InterfaceABCache.eGroup.GachaTop, 0));
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The icon.</returns>
	/// <param name="id">Identifier.</param>
	public static Dictionary<string, Object> GetAssetDicTop(int gachaId) {
		// The name formatting must stay identical to CrLoadAssetBundleGachaTop.
		return LanritecAssetBundleLoader.GetAssetDic(ABNAME_GACHATOP + gachaId.ToString ("00000"), true);
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseAssetBundle () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.GachaTop);
    }
}
