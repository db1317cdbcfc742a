/*
 * Loads and reads the shop bundle for a shop type and releases the ShopTop group. The type is
 * padded to at least two digits in both places.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// </summary>
public static class ABLoaderShop {	
    /// <summary>
	/// 
	/// </summary>
    public static IEnumerator CrLoadAssetBundle(int shopType) {
        // Shop type 3 gives the suffix "03".
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (Define.SHOP_AB_NAME +
			shopType.ToString("00"), InterfaceABCache.eGroup.ShopTop, 0));
	}
		
	/// <summary>
	/// 
	/// </summary>
	public static Dictionary<string, Object> GetAssetDic(int shopType) {
		// This must match the name built in CrLoadAssetBundle.
		return LanritecAssetBundleLoader.GetAssetDic(Define.SHOP_AB_NAME + shopType.ToString ("00"), true);
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseAssetBundle () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.ShopTop);
    }
}
