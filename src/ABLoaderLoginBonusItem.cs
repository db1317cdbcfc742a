/*
 * Loads a login bonus bundle by name into the LoginBonus group and returns the texture named after
 * the bundle. ReleaseDic frees the whole group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// </summary>
public static class ABLoaderLoginBonusItem {
	
	/// <summary>
	/// 
	/// </summary>
	public static IEnumerator CrLoadAssetBundle (string abName) {
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (abName, InterfaceABCache.eGroup.LoginBonus, 0));
	}
		
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The chara texture.</returns>
	public static Texture GetCharaTexture (string abName) {
		Dictionary<string, Object> dic = LanritecAssetBundleLoader.GetAssetDic (abName, true);
		// The texture key is the bundle name plus ".png", so "abc" looks up "abc.png"; a missing
		// key makes the indexer throw.
		return dic [abName + ".png"] as Texture;
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseDic () {
		LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.LoginBonus);
	}
}
