using UnityEngine;
using System.Collections;

/// <summary>
/// Loads, reads and releases the character portrait bundle for a master character id.
/// GetCharaTexture needs a completed load for the same id, and ReleaseDic frees the whole
/// CharaPortrait group.
/// </summary>
public static class ABLoaderCharaPortrait {
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The asset bundle.</returns>
	/// <param name="mCharaId">M chara identifier.</param>
	public static IEnumerator CrLoadAssetBundle (int mCharaId) {
        // Five-digit padding, so id 42 gives the suffix "00042".
        string abName = Define.CHARA_PORTRAIT_AB_NAME + mCharaId.ToString ("00000");
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (abName, InterfaceABCache.eGroup.CharaPortrait, 0));
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The asset bundle.</returns>
	/// <param name="mCharaId">M chara identifier.</param>
	public static IEnumerator CrLoadAssetBundle (int mCharaId, System.Action act) {
		// Id 0 does nothing except yield once: no indicator, no load and no callback.
		if (mCharaId != 0) {
			//オートメーション対応
			Loading.StartConnecting (false);
			// The nested load runs to completion before act runs and the indicator is cleared.
			yield return CrLoadAssetBundle(mCharaId);
			if (act != null) act ();
			Loading.FinishConnecting ();
		}
		yield return null;
	}

	/// <summary>
	/// 
	/// </summary>
	/// <returns>The chara texture.</returns>
	/// <param name="mCharaId">M chara identifier.</param>
	public static Texture GetCharaTexture (int mCharaId) {
        string abName = Define.CHARA_PORTRAIT_AB_NAME + mCharaId.ToString ("00000");
		string texture_name = Define.CHARA_PORTRAIT_TEX_NAME + mCharaId.ToString ("00000") + ".png";

        // A key missing from the dictionary makes the indexer throw; null only means the entry is
        // not a Texture.
        Texture texture = LanritecAssetBundleLoader.GetAssetDic (abName, false) [texture_name] as Texture;        
		if (texture == null) {
            LanritecDebug.LogError ("キャラ立ち絵がロードされていません", "?");
        }
		return texture;
	}
	
	/// <summary>
	/// 
	/// </summary>
	public static void ReleaseDic () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.CharaPortrait);
    }
}
