/*
 * A popup window that shows a message log list with a world tab and a private tab, posts new
 * messages and refreshes the list. InitWindow finds the child objects and sets the localized
 * labels, and Init chooses a tab, whose toggle callback OnChangeTab resets the destination and
 * fetches the list. OnPushSend sends through ApiSendSoliloquy for the world tab or ApiSendMessage
 * to _dstUserId for the private tab. On success, either one calls ApiGetLogList, which rebuilds
 * the grid through UpdateScrollVeiw. While a request runs, UIEventReject is set on the shared
 * _syvoraUIEventMgr, so handlers that check IsUIEventAcceptable return early.
 */
using System.Collections;
using UnityEngine;

public class UIMessageLogWindow : SnkpPopWindow
{
	GameObject _scrollviewObj;
	GameObject _gridObj;
	[SerializeField] GameObject _messageInput;
	[SerializeField] UILabel _dstIdLabel;
	GameObject _sendBtn;
	GameObject _balloonPos;
	LanritecUIButton _newMessageBtn;
	[SerializeField] UIToggle _worldTab;
	[SerializeField] UIToggle _privateTab;
	[SerializeField] GameObject _privateAkapoti;

	[SerializeField] GameObject _logItemPref;
	[SerializeField] GameObject _profileWindowPref;
	UIProfileWindow _profileWindowInst;

	/// <summary>
	/// A value of 0 means no private destination; OnPushSend sends nothing on the private tab while
	/// it is 0.
	/// </summary>
	int _dstUserId = 0;
	bool _isWorld = true;
	string _dstUserName = string.Empty;
	/// <summary>
	/// Silences the tab sound effect for the first OnChangeTab call only.
	/// </summary>
	bool _isFirst = true;
	public bool IsWorld{ get { return _isWorld; } }
	public SyvoraUIEventMgr SyvoraUIEventMgr { get { return _syvoraUIEventMgr; } }

	protected override void InitWindow ()
	{
		// With no log data loaded, this returns before any child lookup, so _scrollviewObj,
		// _gridObj, _sendBtn and the others stay unassigned.
		if (Api_LogManager.SoliloquyFullData == null) {
			LanritecDebug.LogWarning ("ログデータ無し", "?");
			return;
		}

		//オブジェクト参照
		_scrollviewObj = _transformPopwindow.Find ("Contents/Scroll View").gameObject;
		_gridObj = _transformPopwindow.Find ("Contents/Scroll View/Grid").gameObject;
		_sendBtn = _transformPopwindow.Find ("Contents/Input/Send Btn").gameObject;
		_balloonPos = _transformPopwindow.Find ("Contents/Input/BallonPos").gameObject;
		_newMessageBtn = _transformPopwindow.Find ("Contents/NewMessage Btn").gameObject.GetComponent<LanritecUIButton>();
		// Starts disabled; ShowUpdateLogBtn enables it, and every UpdateScrollVeiw disables it
		// again.
		_newMessageBtn.isEnabled = false;

		//テキスト
		_transformPopwindow.Find ("Contents/Input/Label").gameObject.GetComponent<UILabel> ().text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.SoliloquyText1);
		_sendBtn.transform.Find ("Label").gameObject.GetComponent<UILabel> ().text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.SoliloquyText2);
		_transformPopwindow.Find ("Contents/NewMessage Btn/Label").gameObject.GetComponent<UILabel> ().text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.SoliloquyText3);
	}

	public void Init(bool isWorld)
	{
		// Clears any private destination before selecting the tab.
		_dstUserId = 0;
		_isWorld = isWorld;
		_dstUserName = string.Empty;
		if (isWorld) {
			_worldTab.value = true;
		} else {
			_privateTab.value = true;
		}
	}

	public void Init(int dstUser, string userName)
	{
		//プライベートのタブでセットポジションを囲む
		_privateTab.value = true;
		// Unlike SetDstUser, this stores the destination without showing the label or the input.
		_dstUserId = dstUser;
		_dstUserName = userName;
	}

	public void SetDstUser(int dstUser, string userName)
	{
		_dstUserId = dstUser;
		_dstUserName = userName;
		_dstIdLabel.text = _dstUserName;
		_dstIdLabel.gameObject.SetActive (true);
		_messageInput.SetActive (true);
	}

	protected override void SetDepth (int addDepth)
	{
		// Shifts the window widget and the scroll view panel by the same amount, so the list keeps
		// its order relative to the window.
		_transformPopwindow.GetComponent<UIWidget> ().depth += addDepth;
		_scrollviewObj.GetComponent<UIPanel> ().depth += addDepth;
	}

	/// <summary>
	/// スクロールビューの初期化（一覧生成）
	/// </summary>
	public void UpdateScrollVeiw()
	{
		// Reuses grid children in order and creates items only past the current child count. For
		// example, 5 children and 3 entries update children 0–2 and hide 3–4, while 3 children and
		// 5 entries update 0–2 and add two new items through Init.
		UIMessageLogItem prevItem = null;
		int childCnt = _gridObj.transform.childCount;
		for (int i = 0; i < Api_LogManager.SoliloquyFullData.Count; i++) {
			if (i < childCnt) {
				prevItem = _gridObj.transform.GetChild (i).gameObject.GetComponent<UIMessageLogItem> ();
				prevItem.SetParam (Api_LogManager.SoliloquyFullData [i]);
				prevItem.gameObject.SetActive (true);
			} else {
				prevItem = NGUITools.AddChild (_gridObj, _logItemPref).GetComponent<UIMessageLogItem> ();
				prevItem.Init (Api_LogManager.SoliloquyFullData [i], this);
			}

		}
		if (childCnt > Api_LogManager.SoliloquyFullData.Count) {
			for (int i = Api_LogManager.SoliloquyFullData.Count; i < childCnt; i++) {
				_gridObj.transform.GetChild (i).gameObject.SetActive (false);
			}
		}
		// Shows the grid again after OnChangeTab hid it for loading, then repositions it and
		// scrolls back to the start.
		_gridObj.SetActive (true);
		_gridObj.GetComponent<UIGrid> ().Reposition ();
		_scrollviewObj.GetComponent<UIScrollView> ().ResetPosition ();
		_newMessageBtn.isEnabled = false;
	}

	#region ボタンとかの通信とか
	public void OnChangeTab(UIToggle tab)
	{
		// Ignores the call for a toggle that has become unselected.
		if (!tab.value) {
			return;
		}

		//表示切り替え
		_isWorld = (tab.name == "World Tab")? true : false;
		// Any tab not named "World Tab" is treated as private.
		if (_isWorld) {
			_dstUserId = 0;
			_dstUserName = string.Empty;
			_dstIdLabel.gameObject.SetActive (false);
			_messageInput.SetActive (true);
		} else {
			// The private tab shows the input only when a destination name is set.
			if(_dstUserName != string.Empty)
			{
				_dstIdLabel.text = _dstUserName;
				_dstIdLabel.gameObject.SetActive (true);
				_messageInput.SetActive (true);
			}else{
				_dstIdLabel.gameObject.SetActive (false);
				_messageInput.SetActive (false);
			}
			SetPrivateAkapoti (false);
		}

		//リスト更新
		_gridObj.SetActive (false);
		// The list stays hidden and UI events stay blocked until the fetch ends; the callback
		// lifts the block before UpdateScrollVeiw runs.
		_syvoraUIEventMgr.UIEventReject = true;

		StartCoroutine (ApiGetLogList (()=>{
			_syvoraUIEventMgr.UIEventReject = false;
		}));

		//SE
		if (_isFirst) {
			_isFirst = false;
		} else {
			LanritecSndChannel.Instance.PlaySE (LanritecSndEnum.eName.se_ui_home_002);
		}
	}

	public void OnChangeInput(UIInput input, LanritecUIButton sendBtn)
	{
		// Any non-null value enables sending, including an empty string.
		if (input.value == null) {
			sendBtn.isEnabled = false;
		} else {
			sendBtn.isEnabled = true;
		}
	}

	public void OnPushSend(UIInput input)
	{
		if(!_syvoraUIEventMgr.IsUIEventAcceptable())
		{
			return;
		}

		// A private send with no destination is skipped, but the input is still cleared below.
		string msgStr = input.value;
		if (_isWorld) {
			StartCoroutine (ApiSendSoliloquy (msgStr));
		} else {
			if (_dstUserId != 0) {
				StartCoroutine (ApiSendMessage (_dstUserId, msgStr));
			}
		}

		//入力をクリア
		input.value = string.Empty;
	}

	public void OnPushConfig()
	{
		if(!_syvoraUIEventMgr.IsUIEventAcceptable())
		{
			return;
		}
		// The block is left on here, as the note further down explains.
		_syvoraUIEventMgr.UIEventReject = true;

		CloseWindow ();

		//Profileウインドウ生成
		_profileWindowInst  = NGUITools.AddChild (transform.parent.gameObject, _profileWindowPref).GetComponent<UIProfileWindow> ();
		_profileWindowInst.Init (true);
		//↑遷移先から遷移がバックした時に基のイベントアクセプトブロックを解除できないので遷移先でONにする。
	}

	/// <summary>
	/// ログ更新ボタン活性化
	/// </summary>
	public void ShowUpdateLogBtn()
	{
		_newMessageBtn.isEnabled = true;
	}

	public void SetPrivateAkapoti(bool ena)
	{
		// On the private tab the marker is always hidden, whatever ena says.
		if (!IsWorld) {
			ena = false;
		}
		_privateAkapoti.SetActive (ena);
	}

	public void OnPushUpdateBtn()
	{
		if(!_syvoraUIEventMgr.IsUIEventAcceptable())
		{
			return;
		}

		_syvoraUIEventMgr.UIEventReject = true;
		StartCoroutine (ApiGetLogList (()=>{
			_syvoraUIEventMgr.UIEventReject = false;
		}));
	}

	#endregion　ボタンとかの通信とか

	#region API通信周り

	IEnumerator ApiSendSoliloquy(string msg)
	{
		// The block is lifted once the response arrives and is set again only on success;
		// ApiGetLogList's callback then clears it.
		Loading.StartConnecting();
		_syvoraUIEventMgr.UIEventReject = true;
		var cr = Api_18002_SoliloquyWrite.CrApiComm(msg);
		yield return GameManager.Instance.StartCoroutine(cr);

		// The last value the API coroutine yielded is read as its response.
		var res = (LanritecApi.LanritecApiRes)cr.Current;
		Loading.FinishConnecting();
		_syvoraUIEventMgr.UIEventReject = false;

		//リクエストエラー
		eLocTextNum locNum = eLocTextNum.EntryNameErr1;
		// Every nonzero code ends in the balloon below; unlisted codes are logged and show the
		// EntryNameErr1 text.
		switch (res.HandlingCode) {
		case 0:
			//OK
			_syvoraUIEventMgr.UIEventReject = true;
			StartCoroutine (ApiGetLogList (()=>{
				_syvoraUIEventMgr.UIEventReject = false;
			}));

			yield break;	//通信終了
		case 18002002:
			locNum = eLocTextNum.SendSoliloquyErr1;
			break;
		case 18002003:
			locNum = eLocTextNum.SendSoliloquyErr2;
			break;
		case 18002004:
			locNum = eLocTextNum.SendSoliloquyErr3;
			break;
		case 18002005:
			locNum = eLocTextNum.SendSoliloquyErr4;
			break;
		case 18002006:
			locNum = eLocTextNum.SendSoliloquyErr9;
			break;
		default:
			LanritecDebug.LogError (string.Empty, GetType ().Name);
			break;
		}

		// Shown at the input's balloon position for 1.5.
		CommonDialogManager.Instance.ShowBalloonPopup(_balloonPos, Vector3.zero, LocalizeText.GetLocalizeTextFormat(locNum), 1.5f);
	}

	IEnumerator ApiSendMessage(int userId, string msg)
	{
		Loading.StartConnecting();
		_syvoraUIEventMgr.UIEventReject = true;
		var cr = Api_19002_MessageWrite.CrApiComm(userId, msg);
		yield return GameManager.Instance.StartCoroutine(cr);

		var res = (LanritecApi.LanritecApiRes)cr.Current;
		Loading.FinishConnecting();
		_syvoraUIEventMgr.UIEventReject = false;

		//リクエストエラー
		eLocTextNum locNum = eLocTextNum.EntryNameErr1;
		switch (res.HandlingCode) {
		// Code 19002008 gets the same handling as success.
		case 19002008:
		case 0:
			_syvoraUIEventMgr.UIEventReject = true;
			StartCoroutine (ApiGetLogList (()=>{
				_syvoraUIEventMgr.UIEventReject = false;
			}));

			yield break;	//通信終了
		// These codes show a balloon and stop; 19002005–19002007 and unlisted codes fall through
		// to a modal error dialog instead.
		case 19002001:
			CommonDialogManager.Instance.ShowBalloonPopup(_balloonPos, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.SendSoliloquyErr1), 1.5f);
			yield break;
		case 19002002:
			CommonDialogManager.Instance.ShowBalloonPopup(_balloonPos, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.SendSoliloquyErr2), 1.5f);
			yield break;
		case 19002003:
			CommonDialogManager.Instance.ShowBalloonPopup(_balloonPos, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.SendSoliloquyErr3), 1.5f);
			yield break;
		case 19002004:
			CommonDialogManager.Instance.ShowBalloonPopup(_balloonPos, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.SendSoliloquyErr4), 1.5f);
			yield break;
		case 19002009:
			CommonDialogManager.Instance.ShowBalloonPopup(_balloonPos, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.SendSoliloquyErr9), 1.5f);
			yield break;

		case 19002005:
			locNum = eLocTextNum.SendSoliloquyErr6;
			break;
		case 19002006:
			locNum = eLocTextNum.SendSoliloquyErr7;
			break;
		case 19002007:
			locNum = eLocTextNum.SendSoliloquyErr8;
			break;
		default:
			LanritecDebug.LogError(string.Empty, GetType ().Name);
			break;
		}

		//たまにくる赤白ダイア足りないエラー
		yield return StartCoroutine(
			CommonDialogManager.Instance.CrMessageDialog_OK(null, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(locNum))
		);
	}

	/// <summary>
	/// Picks the world or private API from _isWorld at the moment it starts. It runs finishAct
	/// before the rebuild, so a caller's unblock happens first, and then it rebuilds the grid from
	/// Api_LogManager.SoliloquyFullData.
	/// </summary>
	public IEnumerator ApiGetLogList(System.Action finishAct)
	{
		Loading.StartConnecting();

		IEnumerator cr = null;
		if (_isWorld) {
			cr = Api_18001_SoliloquyGet.CrApiCommFullData ();
			yield return GameManager.Instance.StartCoroutine (cr);
		} else {
			cr = Api_19001_MessageGet.CrApiComm ();
			yield return GameManager.Instance.StartCoroutine (cr);
		}

		Loading.FinishConnecting();

		if (finishAct != null) {
			finishAct ();
		}

		UpdateScrollVeiw ();
	}

	#endregion API通信周り

	#region ボタンとかの通信入らない操作系

	/// <summary>
	/// The profile window is created under this window's parent before this window closes.
	/// </summary>
	public void OpenProfileWindow(ApiDef.profileData prof)
	{
		//Profileウインドウ生成
		_profileWindowInst  = NGUITools.AddChild (transform.parent.gameObject, _profileWindowPref).GetComponent<UIProfileWindow> ();
		_profileWindowInst.Init (prof);
		CloseWindow ();
	}

	public void  PushOK ()
	{
		CloseWindow();
	}

	public void  PushCancel ()
	{
		CloseWindow();
	}

	public void OnFinishedPopup()
	{
	}

	public void OnFinishedPopdown()
	{
	}
	#endregion ボタンとかの通信入らない操作系
}
