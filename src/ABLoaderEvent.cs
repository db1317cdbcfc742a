/*
 * Loads one fixed bundle of event character icons into the Temp group and returns the lit or
 * grayed icon for a master character id. ReleaseAssetBundle frees the entire Temp group, not only
 * this bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// </summary>
public static class ABLoaderEvent {	

	/// <summary>
	/// 
	/// </summary>
	private static readonly string ABNAME_EFFCHAR =
		"effectivechara";
	
	/// <summary>
	/// 対象キャラのアイコン画像をロード
	/// </summary>
	/// <returns>The icon asset bundle.</returns>
	public static IEnumerator CrLoadAssetBundleEffectCharas() {

        yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (ABNAME_EFFCHAR, InterfaceABCache.eGroup.Temp, 0));
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The effect chara icon.</returns>
	/// <param name="id">Identifier.</param>
	public static Texture GetEffectCharaIcon(int charaMId, bool isOn) {		
		// For id 7, the name is "icon_0007.png" when isOn is true and "icon_0007_gray.png"
		// otherwise.
		string texture_name = string.Empty;
		if (isOn) {
			texture_name = "icon_" + charaMId.ToString ("0000") + ".png";
		} else {
			texture_name = "icon_" + charaMId.ToString ("0000") + "_gray.png";
		}
		//ないときはエラーになる（ヒケイがみつからなかったりすると起こりがち )
		if (!LanritecAssetBundleLoader.GetAssetDic (ABNAME_EFFCHAR, false).ContainsKey (texture_name)) {
			LanritecDebug.LogError ("イベント特攻キャラが不正:" + charaMId, "ABLoaderEvt");
			return null;
		}
		return LanritecAssetBundleLoader.GetAssetDic (ABNAME_EFFCHAR, false) [texture_name] as Texture;
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseAssetBundle () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.Temp);
    }
}
