using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルに出るキャラのボイス（スキル使用・攻撃・ダメージなど）のアセットバンドルをロードし
/// VoiceControllerに登録する
/// </summary>
public static class ABLoaderSkillUseVoice {

	/// <summary>
	/// キャラごとのボイスをロード
	/// </summary>
	/// <param name="charIds">キャラのマスタIDリスト</param>
	public static IEnumerator LoadAssetBundleSkillUseVoice( List<int> charIds ) {
		VoiceController.Instance.ClearVoiceData();
		if( charIds == null ) {
			yield break;
		}
		for( int i = 0; i < charIds.Count; i++ ) {
			int charId = charIds[i];
			DataMaster.Char mChar = DataMaster.mChar.Find( c => c.id == charId );
			if( mChar == null ) {
				LanritecDebug.LogErrorContinue( "キャラマスタがない:" + charId, "ABLoaderSkillUseVoice" );
				continue;
			}
			//キャラデータからボイスファイル名を取得
			string abName = mChar.core_voice_name;
			if( string.IsNullOrEmpty( abName ) ) {
				continue;
			}
			yield return GameManager.Instance.StartCoroutine( SoundUtil.CrSoundDownload( abName, InterfaceABCache.eGroup.CharSeVo ) );
			VoiceController.Instance.InitVoiceData( charId );
			VoiceController.Instance.SetVoiceData( charId, abName );
		}
	}

}
