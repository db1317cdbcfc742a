/*
 * Loads the gacha-result character bundle for a master character id, returns its texture, and
 * releases the CharaGacha group. GetCharaTexture depends on a finished CrLoadAssetBundle for the
 * same id.
 */
using UnityEngine;
using System.Collections;

public static class ABLoaderCharaGacha {
    /// <summary>
    /// AssetBundle読み込み(ガチャ結果用)
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="mCharaId">M chara identifier.</param>
    public static IEnumerator CrLoadAssetBundle (int mCharaID) {
        // Bundle and texture names both use five-digit padding, so id 345 gives "...00345" and
        // "...00345.png".
        string abName = Define.CHARA_GACHA_AB_NAME + mCharaID.ToString ("00000");
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (abName, InterfaceABCache.eGroup.CharaGacha, 0));
	}

    /// <summary>
    /// キャラ絵を取得(ガチャ結果用)
    /// </summary>
    /// <returns>The chara texture.</returns>
    /// <param name="mCharaId">M chara identifier.</param>
    public static Texture GetCharaTexture (int mCharaID) {
		string abName = Define.CHARA_GACHA_AB_NAME + mCharaID.ToString ("00000");
		string texture_name = Define.CHARA_GACHA_TEX_NAME + mCharaID.ToString ("00000") + ".png";

        // A key missing from the dictionary makes the indexer throw before the null check is
        // reached.
        Texture texture = LanritecAssetBundleLoader.GetAssetDic (abName, false) [texture_name] as Texture;        
		if (texture == null) {
            LanritecDebug.LogErrorContinue ("キャラ立ち絵がロードされていません", "?");
        }
		return texture;
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseDic () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.CharaGacha);
    }
}
