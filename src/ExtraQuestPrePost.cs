/*
 * Prepares and tears down the extra quest scene. PreProcess runs three steps in order: the extra
 * quest API call, then one asset bundle load per group in DataQuest.Data.ExtraQuest, then
 * downloading and starting the scene music. PostProcess releases the extra quest bundles and the
 * music bundle group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static ApiDef;
using Ccs = ApiDef.CommonCsApi;


public class ExtraQuestPrePost : GameMgrPrePostMonoBehaviour {
	
	private const string _tagLog = "ExQuestPrePost";

	//========================================
	// public メソッド
	//========================================

	public override IEnumerator PreProcess () {
		yield return GameManager.Instance.StartCoroutine ( ApiExQuest () );

		yield return StartCoroutine ( CrLoadExtraAB () );

		yield return GameManager.Instance.StartCoroutine ( SoundUtil.CrBgmDownload ( LanritecSndEnum.eName.bgm_024 ) );
		LanritecSndChannel.Instance.PlayBGM ( LanritecSndEnum.eName.bgm_024, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non, 0.0f );
	}

	public override IEnumerator PostProcess() {
		ABLoaderExtraQuest.ReleaseAssetBundle ();
		LanritecAssetBundleLoader.ReleaseAssetBundle ( InterfaceABCache.eGroup.Bgm );
		yield break;
	}


	//========================================
	// private メソッド
	//========================================
	private IEnumerator ApiExQuest () {

		yield return null;

		IEnumerator cr = Api_07002_QuestExtra.CrApiComm ();
		yield return StartCoroutine ( cr );
		// The API result is the last value the finished coroutine yielded.
		LanritecApi.LanritecApiRes res = ( LanritecApi.LanritecApiRes )cr.Current;

		// Any non-zero code, whether 7002001 or one not listed, ends in the reset with the
		// CommonErr2 text.
		eLocTextNum textNum = eLocTextNum.CommonErr2;
		switch ( res.HandlingCode ) {
			case 0:
				// OKなら以下の処理はスキップ。
				yield break;
			case 7002001:
				textNum = eLocTextNum.CommonErr2;
				break;
		}

		// エラー発生時はエラー後のシーンへ繋げる為 アプリ強制リセット
		yield return GameManager.Instance.StartCoroutine ( LanritecErrorEvent.Instance.CrErrorReset ( LocalizeText.GetLocalizeTextFormat ( textNum ) ) );
	}

	private IEnumerator CrLoadExtraAB () {
		// バナーはリストサーバーのパスからダウンロード&キャッシュされているのでいらない
		foreach ( ApiDef.extra_listData extralist in DataQuest.Data.ExtraQuest ) {
			// Bundles load one at a time, each group waiting for the previous one.
			// UIExQuest_Difficult later reads their textures through GetAssetDic using the same
			// group_id.
			yield return ABLoaderExtraQuest.CrLoadAssetBundle ( extralist.group_id );
		}
	}
}
