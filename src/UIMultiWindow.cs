/*
 * Drives the multiplayer lobby popup. It shows one content panel at a time and records which one
 * in _currentContent. InitWindow finds the Photon manager and the six panels, then shows whatever
 * InitParam stored. The close button acts on the current content: it closes the window, cancels
 * matching, or asks before leaving a room. Leaving a room goes through a confirmation dialog, then
 * an RPC to the master client. When a leave event returns, CrFinishLeaveRoom may show a dialog and
 * call the breakaway API, then closes the window. MultiStart copies the room's player IDs into
 * DataOnline before starting the battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Def;
using static CharacterIllustration;


/// <summary>
/// マルチプレイウィンドウ.
/// </summary>
public class UIMultiWindow : SnkpPopWindow {
	

	#region Declaration
	#region MultiWindowContents
	/// <summary>
	/// ウィンドウに適用するパネルキー.
	/// </summary>
	public enum eContent {
		/// <summary>
		/// Non has no case in UpdateContents, so passing it hides every panel and logs an error.
		/// </summary>
		Non = 0,
		CMN_Quest,			//クエスト一覧.
		GST_Room,			//ルーム作成 or 表示.
		GST_Matching,		//マッチング中.
		GST_NoMatch,		//マッチング失敗.
		/// <summary>
		/// GST_Search, HST_Ready and GST_Ready all show the same search panel and differ only in
		/// the UIMulti_Matching.Kinds value set before it is activated.
		/// </summary>
		GST_Search,			//ルーム検索.
		CMN_Party,			//パーティー.
		HST_Ready,			//ゲストを待機中.
		GST_Ready			//ゲストが揃うのを待機中.
	};
	#endregion
	private PhotonManager 		_pMgr;
	private PhotonRoomManager 	_rMgr;

	//パネル.
	private GameObject 			_questSelectObj;
	private GameObject 			_roomSelectObj;
	private GameObject 			_autoMatchingObj;
	private GameObject 			_noMatchObj;
	private GameObject 			_searchObj;
	private GameObject 			_partyWaitObj;

	/// <summary>
	/// 現在のウィンドウの表示コンテンツ
	/// </summary>
	[SerializeField, CheckOnly]
	private eContent 			_currentContent;
	/// <summary>
	/// Public so it can be set on the prefab; nothing in this class reads it.
	/// </summary>
	public eContent TmpContent;//プレハブで表示するコンテンツ
	
	[SerializeField] private UISprite 			_windowBg;
	[SerializeField] private GameObject			_questInfoWdwPref;
	/// <summary>
	/// Background heights: 582 for most panels and 672 for the party panel.
	/// </summary>
	readonly int 				WDWHIGHT_NML = 582;
	readonly int 				WDWHIGHT_PRT = 672;

	/// <summary>
	/// 真の間は×ボタンを受け付けないフラグ.
	/// </summary>
	public bool					IsReady;

	/// <summary>
	/// Written by UIMulti_Matching after a room search; null there means no room was found.
	/// </summary>
	public List<RoomInfo> RoomList;
	#endregion

    public SyvoraUIEventMgr SyvoraUIEvtMgr
    {
        get { return _syvoraUIEventMgr; }
    }

	protected override void InitWindow() {
		// If the manager is missing, this logs and returns before the panels are looked up.
		_pMgr = GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>();
		if( _pMgr == null) {
			LanritecDebug.LogError("PhotonManagerが無い", "Multi_Party");
			return;
		}
		_questSelectObj 	= _transformPopwindow.Find ("Contents/QuestSelect").gameObject;
		_roomSelectObj 		= _transformPopwindow.Find ("Contents/RoomSelect").gameObject;
		_autoMatchingObj 	= _transformPopwindow.Find ("Contents/AutoMatching").gameObject;
		_noMatchObj 		= _transformPopwindow.Find ("Contents/NoMatch").gameObject;
		_searchObj 			= _transformPopwindow.Find ("Contents/Search").gameObject;
		_partyWaitObj 		= _transformPopwindow.Find ("Contents/PartyWait").gameObject;

		// Shows the content set by InitParam, so InitParam has to be called before this runs for a
		// non-default start.
		UpdateContents(_currentContent, false);
	}

	public void InitParam(eContent content) {
		_currentContent = content;
	}

	/// <summary>
	/// ウィンドウ表示の切替.
	/// </summary>
	/// <param name="nextContent">Next content.</param>
	public void UpdateContents(eContent nextContent, bool tweenFlg) {
		// With tweenFlg set, the window root's UIPlayTween plays forward before the panels change.
		if( tweenFlg) {
			_transformPopwindow.GetComponent<UIPlayTween>().Play( true);
		}
		//全部オフ
		_questSelectObj.SetActive( false);
		_roomSelectObj.SetActive( false);
		_autoMatchingObj.SetActive( false);
		_noMatchObj.SetActive( false);
		_partyWaitObj.SetActive( false);
		_searchObj.SetActive( false);

		switch(nextContent) {

		case eContent.CMN_Quest: 
			_questSelectObj.SetActive(true);
			_windowBg.height = WDWHIGHT_NML;
			break;
		case eContent.GST_Room: 
			_roomSelectObj.SetActive(true);
			_windowBg.height = WDWHIGHT_NML;
			break;
		case eContent.GST_Matching: 
			_autoMatchingObj.SetActive(true);
			_windowBg.height = WDWHIGHT_NML;
			break;
		case eContent.GST_NoMatch: 
			_noMatchObj.SetActive(true);
			_windowBg.height = WDWHIGHT_NML;
			break;
		case eContent.CMN_Party: 
			_partyWaitObj.SetActive(true);
			_windowBg.height = WDWHIGHT_PRT;
			break;
		case eContent.GST_Search: 
			// Kinds must be set before SetActive(true), because UIMulti_Matching reads it in
			// OnEnable to choose its text and coroutine.
			_searchObj.GetComponent<UIMulti_Matching>().Kinds = UIMulti_Matching.eKinds.Search;
			_searchObj.SetActive(true);
			_windowBg.height = WDWHIGHT_NML;
			break;
		case eContent.HST_Ready: 
			_searchObj.GetComponent<UIMulti_Matching>().Kinds = UIMulti_Matching.eKinds.Ready;
			_searchObj.SetActive(true);
			_windowBg.height = WDWHIGHT_NML;
			break;
		case eContent.GST_Ready: 
			_searchObj.GetComponent<UIMulti_Matching>().Kinds = UIMulti_Matching.eKinds.GuestWait;
			_searchObj.SetActive(true);
			_windowBg.height = WDWHIGHT_NML;
			break;

		default:
			LanritecDebug.LogError("コンテンツ異常値:" + nextContent, "MultiWindow");
			break;
		}

		// Recorded even when nextContent hit the default case.
		_currentContent = nextContent;
	}
	
	/// <summary>
	/// 奥行きを変更
	/// </summary>
	/// <param name="addDepth"></param>
	protected override void SetDepth( int addDepth) {
		// Only the root widget and the scroll views of quest select and room select are shifted.
		// For example, depth 10 with addDepth 5 becomes 15, which keeps those scroll panels in
		// order relative to the window.
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
		_questSelectObj.transform.Find("Scroll View").GetComponent<UIPanel>().depth += addDepth;
		_roomSelectObj.transform.Find("Scroll View").GetComponent<UIPanel>().depth += addDepth;
	}


	/// <summary>
	/// ×ボタン or Android の物理ボタン.
	/// </summary>
	public void OnPushCloseBtn() {

		if( IsReady) {
			return;
		}

		// Quest list, room list, no-match and search close the window outright. Matching cancels
		// the random join and returns to the room list. Party asks before leaving. The ready
		// states ignore the press.
		switch( _currentContent) {

		case eContent.CMN_Quest:
		case eContent.GST_Room:
		case eContent.GST_NoMatch:
		case eContent.GST_Search:
			_syvoraUIEventMgr.UIEventReject = true;
			CloseWindow();
			break;

		case eContent.GST_Matching://キャンセル時、一覧画面に戻る.
			_syvoraUIEventMgr.UIEventReject = false;
			_pMgr.ChancelSearchJoinRandomRoom();
			UpdateContents(eContent.GST_Room, true);
			LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
			break;
		case eContent.CMN_Party:
			// UI events are rejected while the leave dialog is up; the callback clears the flag
			// whatever the answer.
			_syvoraUIEventMgr.UIEventReject = true;
			LeaveRoom( () => {
				_syvoraUIEventMgr.UIEventReject = false;
			});
			break;
		case eContent.HST_Ready:
		case eContent.GST_Ready:
			//なにもさせない.
			break;
		}
	}

	public void OnFinishedPopdown() {
		// If the UIManager tag or its UIMultiManager component is absent, nothing happens.
		GameObject go = GameObject.FindGameObjectWithTag("UIManager");
		if( go != null) {
			UIMultiManager mgr = go.GetComponent<UIMultiManager>();
			if( mgr != null) {
				mgr.ChangeContent( true);
			}

		}
	}

	/// <summary>
	/// ルームに入っている時、抜けたい時、ダイアログを表示する.
	/// </summary>
	/// <param name="act">Act.</param>
	public void LeaveRoom( System.Action act) {

		// If no room manager is found, act runs immediately so callers such as OnPushCloseBtn
		// still clear their reject flag.
		_rMgr = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>();
		if( _rMgr == null) {
			LanritecDebug.LogError("RoomManagerが無い", "MultiWindow");
			if( act != null) { act(); }
			return;
		}

		string sentence = string.Empty;
		// The host and guests see different confirmation texts.
		if( _rMgr.MyMultiPosition == PhotonRoomManager.PlayerCategory.Host) {
			sentence = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText25);

		} else {
			sentence = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText37);
		}

		// Every dialog outcome invokes act. Only the Yes button calls Ph_LeaveRoom first, and that
		// call uses the _rMgr assigned above.
		StartCoroutine( CommonDialogManager.Instance.CrMessageDialogEx(gameObject.transform.parent.gameObject, 
		                                                               CommonDialogManager.eTitleKind.Multi_Confirm,
		                                                                sentence,
		                                                                true, 
		                                                               () => { if( act != null) { act(); } },
		                                                              LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnNo),() => { if( act != null) { act(); } },
		                                                              LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnYes),() => { Ph_LeaveRoom(); if( act != null) { act(); } },
		                                                           false));
		
	}

	/// <summary>
	/// マルチスタート.
	/// </summary>
	public void MultiStart() {

		// Only the master client can start.
		if( _pMgr.GetisMasterClient == false) {
			return;
		}

		_rMgr = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>();
		if( _rMgr == null) {
			LanritecDebug.LogError("RoomManagerが無い", "MultiWindow");
			return;
		}

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002,LanritecSndGroup.eSubGroup.Non);

		// Slot 0 is the host. Slots 1 to 3 hold a guest's PlayerID when that guest has a name and
		// data, or 0 when the name is empty. If a guest has a name but null data, the slot keeps
		// whatever value it already had.
		DataOnline.Data.PlayerList[0] = _rMgr.HostPlayer.PlayerData.PlayerID;
		if( !string.IsNullOrEmpty( _rMgr.GuestPlayer1.PlayerName)) {
			if( _rMgr.GuestPlayer1.PlayerData != null) {
				DataOnline.Data.PlayerList[1] = _rMgr.GuestPlayer1.PlayerData.PlayerID;
			}
		} else {
			DataOnline.Data.PlayerList[1] = 0;
		}
		
		if( !string.IsNullOrEmpty( _rMgr.GuestPlayer2.PlayerName)) {
			if( _rMgr.GuestPlayer2.PlayerData != null) {
				DataOnline.Data.PlayerList[2] = _rMgr.GuestPlayer2.PlayerData.PlayerID;
			}
		} else {
			DataOnline.Data.PlayerList[2] = 0;
		}
		
		if( !string.IsNullOrEmpty( _rMgr.GuestPlayer3.PlayerName)) {
			if( _rMgr.GuestPlayer3.PlayerData != null) {
				DataOnline.Data.PlayerList[3] = _rMgr.GuestPlayer3.PlayerData.PlayerID;
			}
		} else {
			DataOnline.Data.PlayerList[3] = 0;
		}


		//マルチバトルスタート.
		_rMgr.MultiPlayStart();
	}

	#region QuestInfo

	/// <summary>
	/// 該当クエスト情報を開く.
	/// </summary>
	public IEnumerator CrShowQuestInfo(ApiDef.t_questData quest, System.Action act) {
		// The boss Spine bundle is loaded and awaited before the info window is created, because
		// InitParam sets up the Spine model from it. The loading indicator covers the whole wait.
		Loading.StartConnecting();
		List<string> LoadAssetBundleID = new List<string>();
		
		LoadAssetBundleID.Add(DataMaster.GetCharaInfo(quest.boss_data.char_id).spine_name);
		
		yield return StartCoroutine(ABLoaderSpineChar.CrLoadAssetBundle(LoadAssetBundleID, 0));
		
		NGUITools.AddChild(gameObject.transform.parent.gameObject, _questInfoWdwPref).
			GetComponent<UIMultiQuestInfoWindow>().InitParam(quest);
		
		Loading.FinishConnecting();

		if( act != null) {
			act();
		}
	}
	#endregion

	#region Photon共通サーバー処理

	/// <summary>
	/// 抜ける時の処理.
	/// </summary>
	public void Ph_LeaveRoom() {		

		// _rMgr is assumed to be set already; it is assigned in LeaveRoom and MultiStart.
		if( _pMgr == null) {
			return;
		}
		
		//抜けるキャラの自身のActorIDを取得する.
		int actorID = 0;
		// actorID stays 0 for a position not listed here.
		switch( _rMgr.MyMultiPosition) {
		case PhotonRoomManager.PlayerCategory.Host: 
			actorID = _rMgr.HostPlayer.PlayerData.ActorID;
			break;
		case PhotonRoomManager.PlayerCategory.Guest1: 
			actorID = _rMgr.GuestPlayer1.PlayerData.ActorID;
			break;
		case PhotonRoomManager.PlayerCategory.Guest2: 
			actorID = _rMgr.GuestPlayer2.PlayerData.ActorID;
			break;
		case PhotonRoomManager.PlayerCategory.Guest3: 
			actorID = _rMgr.GuestPlayer3.PlayerData.ActorID;
			break;
		}

		//ルームから抜けるのは、ホストだけ可能.
		//ホストに、誰が抜けるのか知る.
		_rMgr.GetComponent<PhotonView>().RPC("SendLeaveRoomToHost", PhotonTargets.MasterClient, actorID);
	}

	/// <summary>
	/// ルームを抜けるイベントがきた場合の処理.
	/// </summary>
	public void Ph_LeaveEvent(bool isHost) {
		StartCoroutine(CrFinishLeaveRoom(isHost));
	}

	/// <summary>
	/// 抜けるイベントがきたら実行する.
	/// 抜けた人は、ウィンドウを閉じて、抜けた人以外はウィンドウを更新する.
	/// </summary>
	private IEnumerator CrFinishLeaveRoom(bool isHost) {
		// The host skips the dialogs and the API and just closes. A guest sees a dialog for
		// dissolution or kick, an error dialog for a disconnect, and no dialog for any other
		// state. The guest then calls the breakaway API unless NotCommApi is set.
		if( !isHost) {

			//解散された時はホストと強制的に抜けさせられた時.
			if( _pMgr.LeaveRoomState == PhotonManager.eLeaveRoomState.Dissolution || 
			    _pMgr.LeaveRoomState == PhotonManager.eLeaveRoomState.Kick) {
				yield return StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK(gameObject.transform.parent.gameObject, 
				                                                                             CommonDialogManager.eTitleKind.Multi_Confirm, 
				                                                                             "ルームが解散されました", false, null));
			} else if( _pMgr.LeaveRoomState == PhotonManager.eLeaveRoomState.DisconnectedLeave) {
				yield return StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK(gameObject.transform.parent.gameObject, 
				                                                                             CommonDialogManager.eTitleKind.Error, 
				                                                                             "接続エラーです", false, null));
			}
			
			if( !DataCommon.Data.Common.NotCommApi) {
				//自分が抜ける場合は、ルーム抜けAPIをしなくてはいけない。
				yield return StartCoroutine( ApiBreakaway( DataOnline.Data.RoomID));
			}
		}

		CloseWindow();
	}

	/// <summary>
	/// ルーム抜けAPI 呼び出し.
	/// </summary>
	/// <returns>The breakaway.</returns>
	/// <param name="roomID">Room I.</param>
	private IEnumerator ApiBreakaway( string roomID) {

		Loading.StartConnecting();

		// The API coroutine runs on GameManager. After it ends, its Current holds the response.
		IEnumerator cr = Api_14008_OnlineBreakaway.CrApiComm( roomID);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		
		Loading.FinishConnecting();

		eLocTextNum locNum = eLocTextNum.CommonErr2;
		// Code 0 means success and ends silently. 14008001 and 14008002 map to their own message
		// texts. Any other code keeps CommonErr2 and logs a missing-handling error. Errors are
		// only logged as warnings and no dialog is shown.
		switch( res.HandlingCode) {
		case 0:
			yield break;

		case 14008001:
			locNum = eLocTextNum.MultiErrText5;
			break;

		case 14008002:
			locNum = eLocTextNum.MultiErrText7;
			break;
		default:
			LanritecDebug.LogError("APIのエラーハンドリングが無い", "MultiWindow");
			break;
		}
		
		LanritecDebug.LogWarning( LocalizeText.GetLocalizeTextFormat( locNum), "MultiWindow");
	}
	#endregion

}
