using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダウンロードリストを取得してリソースをダウンロードする
/// resource/get_download_contents のリスト: type 1 → ファイル(LanritecWWWDlRes)、type 2 → アセットバンドル(LanritecDlRes)
/// 結果は LanritecAssetBundleManager.IsInited（Done/Error）
/// </summary>
public class LanritecGetDlList : Api_01001_GetDownloadContents.Callback
{
	private const string _tagLog = "LanritecGetDlList";

	private List<LanritecWWWDlRes.DlList>	_dlList = new List<LanritecWWWDlRes.DlList>();
	private List<LanritecDlRes.ABDlList>	_abDlList = new List<LanritecDlRes.ABDlList>();

	void Api_01001_GetDownloadContents.Callback.AddResource(LanritecWWWDlRes.DlList dl)
	{
		_dlList.Add(dl);
	}

	void Api_01001_GetDownloadContents.Callback.AddResourceAB(LanritecDlRes.ABDlList dlAB)
	{
		_abDlList.Add(dlAB);
	}

	/// <summary>
	/// 指定タイミングのリソースをダウンロードする
	/// </summary>
	/// <param name="timing">ダウンロードのタイミング</param>
	/// <param name="background">バックグラウンド(ロード画面なし)で行うか（ログのみ）</param>
	public static IEnumerator CrDownloadResources(Api_01001_GetDownloadContents.eReqTiming timing, bool background)
	{
		LanritecGetDlList getter = new LanritecGetDlList();
		LanritecAssetBundleManager.IsInited = LanritecAssetBundleManager.eInitState.Initializing;
		LanritecDebug.Log("リソースダウンロード開始 timing=" + timing + (background ? " (BG)" : string.Empty), _tagLog);

		// リスト取得
		IEnumerator cr = Api_01001_GetDownloadContents.CrApiComm(getter, timing);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = cr.Current as LanritecApi.LanritecApiRes;
		if (res == null || res.ErrorCode != 0) {
			LanritecAssetBundleManager.IsInited = LanritecAssetBundleManager.eInitState.Error;
			yield break;
		}

		// ファイル
		IEnumerator crFile = LanritecWWWDlRes.CrDownload(getter._dlList);
		yield return GameManager.Instance.StartCoroutine(crFile);
		bool success = (crFile.Current is bool) && (bool)crFile.Current;

		// アセットバンドル
		IEnumerator crAB = LanritecDlRes.CrDownload(getter._abDlList);
		yield return GameManager.Instance.StartCoroutine(crAB);
		success &= (crAB.Current is bool) && (bool)crAB.Current;

		// 保存完了待ち
		while (!LanritecDlResSave.IsFinishAutoLoad()) {
			yield return null;
		}

		LanritecAssetBundleManager.IsInited = success
			? LanritecAssetBundleManager.eInitState.Done
			: LanritecAssetBundleManager.eInitState.Error;
		LanritecDebug.Log("リソースダウンロード終了 " + LanritecAssetBundleManager.IsInited
			+ " file=" + getter._dlList.Count + " ab=" + getter._abDlList.Count, _tagLog);
	}
}
