using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Homeテクスチャ読み込み
/// </summary>
public static class ABLoaderHome {
    /// <summary>
    /// AssetBundle読み込み
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="mCharaId">M chara identifier.</param>
    public static IEnumerator CrLoadAssetBundle (string abName) {
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (abName, InterfaceABCache.eGroup.Home, 0));
	}

	/// <summary>
	/// 
	/// </summary>
	/// <returns>The bg texture.</returns>
	/// <param name="abName">Ab name.</param>
	/// <param name="texture_name">Texture name.</param>
    public static Texture2D GetBgTexture (string abName, string texture_name) {        
		// abName must match the name passed to CrLoadAssetBundle.
		Dictionary<string, Object> dic = LanritecAssetBundleLoader.GetAssetDic (abName, true);
        // texture_name is given without extension; ".png" is appended, so "bg" looks up "bg.png",
        // which must be a key.
        return dic [texture_name + ".png"] as Texture2D;
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseDic () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.Home);
	}
}
