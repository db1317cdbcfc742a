using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルで使うステージBGMのアセットバンドルをロードする
/// </summary>
public static class ABLoaderStageBGM {

	/// <summary>
	/// ステージBGM（BGM名＝アセットバンドル名）をロード
	/// </summary>
	/// <param name="bgmNames">BGM名のリスト</param>
	public static IEnumerator LoadAssetBundleBGM( List<string> bgmNames ) {
		if( bgmNames == null ) {
			yield break;
		}
		for( int i = 0; i < bgmNames.Count; i++ ) {
			if( string.IsNullOrEmpty( bgmNames[i] ) ) {
				continue;
			}
			if( !System.Enum.IsDefined( typeof( LanritecSndEnum.eName ), bgmNames[i] ) ) {
				LanritecDebug.LogErrorContinue( "BGM名がenum定義されていない:" + bgmNames[i], "ABLoaderStageBGM" );
				continue;
			}
			LanritecSndEnum.eName bgm = (LanritecSndEnum.eName)System.Enum.Parse( typeof( LanritecSndEnum.eName ), bgmNames[i] );
			yield return GameManager.Instance.StartCoroutine( SoundUtil.CrBgmDownload( bgm ) );
		}
	}

}
