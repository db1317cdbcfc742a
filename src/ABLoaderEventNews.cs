/*
 * Loads event news bundles, named by a fixed prefix plus an id, into the EventNews group. It
 * returns the asset dictionary for one id and releases the whole group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// </summary>
public static class ABLoaderEventNews {	

	/// <summary>
	/// 
	/// </summary>
	private static readonly string AB_NAME =
	"EventNews_";
	
	/// <summary>
	/// 
	/// </summary>
	public static IEnumerator CrLoadEventNews(string abID) {
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (AB_NAME + abID, InterfaceABCache.eGroup.EventNews, 0));
	}

	/// <summary>
	/// Loads run one after another, each awaited before the next, and an empty list loads nothing.
	/// Ids may repeat.
	/// </summary>
	public static IEnumerator CrLoadEventNewsArray(List<ApiDef.m_bannerData> mBanners) {
		for (int i = 0; i < mBanners.Count; i++) {
			yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (AB_NAME + mBanners [i].asset_bundle_id, InterfaceABCache.eGroup.EventNews, 0));
		}		
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The icon.</returns>
	/// <param name="id">Identifier.</param>
	public static Dictionary<string, Object> GetAssetDic(string abID) {
		// The id is appended unpadded, so "12" becomes "EventNews_12", matching the name the
		// loaders use.
		return LanritecAssetBundleLoader.GetAssetDic(AB_NAME + abID, true);
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseAssetBundle () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.EventNews);
    }
}
