/*
 * Resolves a user character id to its master character record and loads, reads and releases
 * character images for the home screen. The plain loader and GetCharaTexture use the CharaHome
 * bundle. The callback overload loads the portrait bundle through ABLoaderCharaPortrait instead,
 * so the image it loads is reached through ABLoaderCharaPortrait.GetCharaTexture, not through this
 * class.
 */
using UnityEngine;
using System.Collections;

public static class ABLoaderCharaHome {
    /// <summary>
    /// CharaHome用AssetBundle読み込み
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="tCharaID">M chara identifier.</param>
    public static IEnumerator CrLoadAssetBundle (int tCharaID) {
        // The argument is a user character id. Its record supplies the master id that names the
        // bundle, and an unknown id logs and ends the coroutine without loading.
        DataUserInfo.CharDtatRef cd = DataUserInfo.GetCharDtatRef(tCharaID);
		if (cd == null) {
			LanritecDebug.LogError ("キャラIDが不正 : "+tCharaID, "CharaHomeLoader");
			yield break;
		}
		// cd.m_char is read without a null check here, unlike in the callback overload.
		int mCharaId = cd.m_char.id;        
        string abName = Define.CHARA_HOME_AB_NAME + mCharaId.ToString ("00000");
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (abName, InterfaceABCache.eGroup.CharaHome, 0));
	}

	/// <summary>
	/// 
	/// </summary>
	/// <returns>The asset bundle.</returns>
	/// <param name="mCharaId">M chara identifier.</param>
	public static IEnumerator CrLoadAssetBundle (int tCharaID, System.Action act) {
		DataUserInfo.CharDtatRef cd = DataUserInfo.GetCharDtatRef(tCharaID);
		if (cd == null) {
			LanritecDebug.LogError ("キャラIDが不正 : "+tCharaID, "CharaHomeLoader");
			yield break;
		}
		// The indicator, load and callback run only when the record carries master data; otherwise
		// the coroutine just yields once.
		if (cd.m_char != null) {
			//オートメーション対応
			Loading.StartConnecting (false);
			//立ち絵はポートレートから
			yield return ABLoaderCharaPortrait.CrLoadAssetBundle(cd.m_char.id);
			if (act != null) act ();
			Loading.FinishConnecting ();
		}
		yield return null;
	}

    /// <summary>
    /// キャラ絵を取得(CharaHome用)
    /// </summary>
    /// <returns>The chara texture.</returns>
    /// <param name="mCharaId">M chara identifier.</param>
    public static Texture GetCharaTexture (int tCharaID) {
		DataUserInfo.CharDtatRef cd = DataUserInfo.GetCharDtatRef(tCharaID);
		if (cd == null) {
			// An unknown id returns null, so the caller gets no texture.
			LanritecDebug.LogErrorContinue ("キャラIDが不正 : "+tCharaID, "CharaHomeLoader");
			return null;
		}
		int mCharaId = cd.m_char.id;
        string abName       = Define.CHARA_HOME_AB_NAME  + mCharaId.ToString ("00000");
        // Id 123 gives "...00123.png", looked up in bundle "...00123".
        string texture_name = Define.CHARA_HOME_TEX_NAME + mCharaId.ToString ("00000") + ".png";

        Texture texture = LanritecAssetBundleLoader.GetAssetDic (abName, false) [texture_name] as Texture;        
		if (texture == null) {
            LanritecDebug.LogErrorContinue ("キャラ立ち絵がロードされていません", "CharaHomeLoader");
        }
		return texture;
	}
	
	/// <summary>
	/// Dic破棄
	/// </summary>
	public static void ReleaseDic () {
        LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.CharaHome);
    }
}
