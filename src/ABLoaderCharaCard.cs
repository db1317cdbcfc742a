/*
 * Loads the character card asset bundle for a master character id, reads that character's texture
 * from it, and frees the whole CharaCard group on ReleaseDic. The texture lookup works only after
 * a load for the same id has finished, because it reads the loader's asset dictionary for that
 * bundle name.
 */
using UnityEngine;
using System.Collections;

public static class ABLoaderCharaCard {
    /// <summary>
    /// AssetBundle読み込み(魔法カード取得画面用)
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="mCharaId">M chara identifier.</param>
    public static IEnumerator CrLoadAssetBundle (int mCharaId) {
        // Four-digit padding, so id 12 gives the suffix "0012".
        string abName = Define.CHARA_CARD_AB_NAME + mCharaId.ToString ("0000");
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (abName, InterfaceABCache.eGroup.CharaCard, 0));
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The asset bundle.</returns>
	/// <param name="mCharaId">M chara identifier.</param>
	public static IEnumerator CrLoadAssetBundle (int mCharaId, System.Action act) {
		//オートメーション対応
		Loading.StartConnecting (false);
		// Id 0 skips both the load and the callback, but the connecting indicator is still started
		// and finished.
		if (mCharaId != 0) {
			yield return LanritecAssetBundleLoader.Instance.StartCoroutine (CrLoadAssetBundle (mCharaId));
			if (act != null) act ();
		}
		Loading.FinishConnecting ();
		yield return null;
	}

    /// <summary>
    /// キャラ絵を取得(魔法カード取得画面用)
    /// </summary>
    /// <returns>The chara texture.</returns>
    /// <param name="mCharaId">M chara identifier.</param>
    public static Texture GetCharaTexture (int mCharaId) {
        string abName       = Define.CHARA_CARD_AB_NAME + mCharaId.ToString ("0000");
        // The texture name uses five-digit padding, so id 12 looks up "...00012.png" inside bundle
        // "...0012".
        string texture_name = Define.CHARA_CARD_TEX_NAME + mCharaId.ToString ("00000") + ".png";

        // A key missing from the dictionary makes the indexer throw, so null here only means the
        // entry exists but is not a Texture.
        Texture texture = LanritecAssetBundleLoader.GetAssetDic (abName, false) [texture_name] as Texture;        
        if (texture == null) {
            LanritecDebug.LogError ("キャラ立ち絵がロードされていません", "?");
        }
        return texture;
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseDic () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.CharaCard);
	}
}
