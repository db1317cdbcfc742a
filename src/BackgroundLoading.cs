/*
 * Runs a one-off background download: StartBackgroundDownload adds an instance to the GameManager
 * object and starts CrDownload there, which fetches the download list, then the loading images,
 * then removes itself. The static _thisClass is the busy flag that CheckFinishDownload reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Tapjoy;

/// <summary>
/// バックグラウンドでリソースをダウンロードするコンポーネント
/// </summary>
public class BackgroundLoading : MonoBehaviour {

	static BackgroundLoading _thisClass = null;

	//再開可能なタイミングで実行
	public static void StartBackgroundDownload( Api_01001_GetDownloadContents.eReqTiming timing ) {
		// A second start while a download is still running is logged and ignored.
		if ( _thisClass != null ) {
			LanritecDebug.LogError( "二重起動されました。", "?" );
			return;
		}
		_thisClass = GameManager.Instance.gameObject.AddComponent<BackgroundLoading>();

		GameManager.Instance.StartCoroutine( _thisClass.CrDownload( timing ) );

	}
	private IEnumerator CrDownload( Api_01001_GetDownloadContents.eReqTiming timing ) {

		//ダウンロードリストを取得してダウンロード
		yield return StartCoroutine( LanritecGetDlList.CrDownloadResources( timing, false ) );

		//読み込んだリソースから必要な画像もダウンロードする
		yield return StartCoroutine( Loading.CrAppendLoadingImage() );

		//破棄して通常動作へ戻る。
		Destroy( _thisClass );
		_thisClass = null;

	}
	public static bool CheckFinishDownload() {
		return _thisClass == null ? true : false;
	}



}
