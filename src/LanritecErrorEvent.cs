/*
 * Shows error and message dialogs through InterfaceErrorEvent using one dialog prefab, and sets
 * WaitSelectErrorDialog while a dialog waits for a choice. Most handlers log, show a typed dialog,
 * then restart the app through CrRestartApp, which never completes, so nothing after them runs.
 * The communication error handler returns on Retry, and CrMessageDialog hands back the chosen
 * reply.
 */
using System.Collections;
using UnityEngine;
using eSelect = LanritecErrorEvent.eDlgReply;

public class LanritecErrorEvent : LanritecSingletonMonoBehaviour
{
	public enum eDlgType : int{
		AppError = 0,
		Communication,
		AppUpdate,
		DataUpdate,
		Maintenance,
		Restart,
		AppMessageOk,
		AppMessageYesNo,
		AppMessagePermit,
		AppMessageOkCancel,
	}

	/// <summary>
	/// ダイアログで選ばれたボタン（InterfaceErrorEvent.CrErrorDialogの結果、このファイルではeSelect）
	/// </summary>
	public enum eDlgReply : int{
		Non = -1,	// 未選択
		Ok = 0,		// OK
		Cancel,		// キャンセル
		Yes,		// はい
		No,			// いいえ
		Retry,		// リトライ
	}

	public static LanritecErrorEvent Instance;
	[SerializeField]
	private GameObject _prefabDialog;
	/// <summary>
	/// True from the moment a handler opens a dialog until that dialog's coroutine finishes.
	/// </summary>
	public bool WaitSelectErrorDialog{
		get{ return _waitSelect; }
	}
	private bool _waitSelect;
	private string _tagLog;

	void Awake()
	{
		if(Instance != null){
			LanritecDebug.LogError("シングルトン二重起動", "?");
			Destroy(this.gameObject);
			return;
		}
		Instance = this;
	}
	void Start()
	{
		_tagLog = this.GetType().Name;
		// FinishInitialize is called in Start rather than Awake, so this singleton reports ready
		// one step later.
		FinishInitialize();
	}

	public IEnumerator CrUpdateApp()
	{
		LanritecDebug.Log("アプリ更新", _tagLog);
		_waitSelect = true;
		var crDialog = InterfaceErrorEvent.CrErrorDialog(eDlgType.AppUpdate, _prefabDialog);
		// Waits for the dialog to close; whatever was chosen, the app update page is opened next.
		yield return StartCoroutine(crDialog);
		_waitSelect = false;
		
		InterfaceErrorEvent.CrUpdateAppGotoWeb();
		
		yield return StartCoroutine(CrRestartApp());
	}
	public IEnumerator CrUpdateData()
	{
		LanritecDebug.Log("データ更新", _tagLog);
		_waitSelect = true;
		var crDialog = InterfaceErrorEvent.CrErrorDialog(eDlgType.DataUpdate, _prefabDialog);
		yield return StartCoroutine(crDialog);
		_waitSelect = false;
		
		yield return StartCoroutine(CrRestartApp());
	}
	public IEnumerator CrMaintenance()
	{
		LanritecDebug.Log("メンテナンス中", _tagLog);
		_waitSelect = true;
		{
			// The maintenance message is fetched first, on GameManager's coroutine runner, before
			// the dialog opens.
			yield return GameManager.Instance.StartCoroutine(Api_88001_MaintenanceMessage.CrApiComm());
			var crDialog = InterfaceErrorEvent.CrErrorDialog(eDlgType.Maintenance, _prefabDialog);
			yield return StartCoroutine(crDialog);

		}
		_waitSelect = false;
		
		yield return StartCoroutine(CrRestartApp());
	}
	
	public IEnumerator CrClearUserData()
	{
		LanritecDebug.Log("ユーザーデータを削除", _tagLog);
		
		Title.DeleteUserData();
		
		// Never finishes after the user data is deleted, so the caller stays suspended.
		while(true){
			yield return null;
		}
	}

	public IEnumerator CrRestart()
	{
		LanritecDebug.Log("再ログイン要求", _tagLog);
		_waitSelect = true;
		var crDialog = InterfaceErrorEvent.CrErrorDialog(eDlgType.Restart, _prefabDialog);
		yield return StartCoroutine(crDialog);
		_waitSelect = false;
		
		yield return StartCoroutine(CrRestartApp());
	}

	public IEnumerator CrErrorCommunication(string errMessage = "")
	{
		LanritecDebug.Log("通信エラー発生", _tagLog);
		_waitSelect = true;
		var crDialog = InterfaceErrorEvent.CrErrorDialog(eDlgType.Communication, _prefabDialog, errMessage);
		yield return StartCoroutine(crDialog);
		_waitSelect = false;
		
		// crDialog.Current holds the last value the dialog coroutine yielded, read as the reply.
		// Retry ends this coroutine so the caller can repeat the request; any other reply restarts
		// the app.
		if((eSelect)crDialog.Current == eSelect.Retry){
			LanritecDebug.Log("通信リトライ", _tagLog);
			yield break;
		}
		
		yield return StartCoroutine(CrRestartApp());
	}
	public IEnumerator CrErrorReset(string msg)
	{
		LanritecDebug.Log("エラー表示(OKボタンのみでリセット)", _tagLog);
		_waitSelect = true;
		var crDialog = InterfaceErrorEvent.CrErrorDialog(eDlgType.AppMessageOk, _prefabDialog, msg);
		yield return StartCoroutine(crDialog);
		_waitSelect = false;
		
		yield return StartCoroutine(CrRestartApp());
	}
	
	public void ErrorStandard()
	{
		// Lets callers outside a coroutine start the general error flow and continue at once.
		StartCoroutine(CrErrorStandard());
	}
	public IEnumerator CrErrorStandard()
	{
		LanritecDebug.LogErrorContinue("一般エラー発生", _tagLog);
		_waitSelect = true;
		var crDialog = InterfaceErrorEvent.CrErrorDialog(eDlgType.AppError, _prefabDialog);
		yield return StartCoroutine(crDialog);
		_waitSelect = false;
		
		yield return StartCoroutine(CrRestartApp());
	}
	
	public IEnumerator CrRestartApp()
	{
		LanritecDebug.Log("アプリ再起動\n\n################################################################################\n", "?");
		// Because the loop below never ends, any coroutine waiting on this one never resumes.
		LanritecSceneManager.Instance.RestartApp();
		// 再立ち上げの前、アプリケーション終了まではフリーズさせて何も行わせない
		while(true){
			yield return null;
		}
	}
	
	public IEnumerator CrMessageDialog(string message, eDlgType dlgType)
	{
		_waitSelect = true;
		var crDialog = InterfaceErrorEvent.CrErrorDialog(dlgType, _prefabDialog, message);
		yield return StartCoroutine(crDialog);
		_waitSelect = false;

		// Yielding the reply last lets the caller read it from this coroutine's Current, the same
		// way CrErrorCommunication reads its dialog's reply.
		yield return crDialog.Current;
	}
}
