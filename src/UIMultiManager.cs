/*
 * Drives the multiplayer top screen. It switches between the main and host panels, opens the
 * multiplayer window, and coordinates Photon room actions with server API calls. Start finds the
 * PhotonManager, subscribes to its room events, resets difficulty, builds the random search list
 * and may start a tutorial story; OnDestroy removes the same subscriptions. Creating a room calls
 * the make API first and then asks Photon to create the room, and Photon's success or failure
 * event then runs the end or failed API followed by the stored callback. Joining asks Photon
 * first, and the joined event calls the join API for guests before switching the window to the
 * party view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static LanritecApi;

/// <summary>
/// UIMultiManager
/// 説明： UIのマネージャー
/// </summary>
public class UIMultiManager : MonoBehaviour
{
    private readonly string _tagLog = "MultiManager";
    private PhotonManager _pMgr;        // フォトン（フォトン情報の取得の他にマルチ自体の処理につなぐ前提）
    [SerializeField]
    private GameObject _multiMainObj;   // メインマルチのUI
    [SerializeField]
    private GameObject _hostObj;        // 部屋の作成などのUI
    [SerializeField]
    private GameObject _uIMultiWindowPref;

    private GameObject _windowInstance;
    /// <summary>
    /// True while the host panel is shown and set only by ChangeContent. It decides whether
    /// CrSuccessJoinedRoom calls the join API and what OnLeavedEvent passes to the window.
    /// </summary>
    private bool _isHost;               // ルーム作成中フラグ
    /// <summary>
    /// Set once the PeerCreated error dialog has been started, so Update does not start it again
    /// each frame. OnDestroy disconnects if the flag is still set.
    /// </summary>
    public bool isErrorMode;            // エラーモードカモ
    public GameObject UIRootObj;        // オブジェクトの追加場所

    #region 通信系

    /// <summary>
    /// Stored by Ph_CreateRoom and invoked after the end or failed API finishes. It is neither
    /// stored nor called when Ph_CreateRoom returns early.
    /// </summary>
    private Action _roomEndAct;         // ルーム作成終了時のアクション
    /// <summary>
    /// Stored by Ph_JoinRoom and invoked at the end of the joined and join-failed paths, letting
    /// the caller release its UI block.
    /// </summary>
    private Action _joinEndAct;         // ルーム参加終了時のアクション

    /// <summary>
    /// 起動時に一度だけ実行
    /// </summary>
    void Start()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

        // ネットワーク初期化;
        _pMgr = GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>();
        isErrorMode = false;
        // イベント系
        if (_pMgr != null)
        {
            //error
            _pMgr.EventFailedCreateRoom += OnFailedCreateRoomEvent;         //部屋作成失敗
            _pMgr.EventJoinFailedMyself += OnJoinedFailedEvent;             //参加失敗

            _pMgr.EventSuccessCreateRoom += OnSuccessCreateRoomEvent;       //部屋作成成功
            _pMgr.EventJoinSuccessMyself += OnJoinedEvent;                  //自分が入った時
            _pMgr.EventLeaveMyself += OnLeavedEvent;                        //自分が抜けた時

            _pMgr.EventJoinGuest += OnJoinedGuestEvent;                     //参加を受けた時（ゲストが入った時）
            _pMgr.EventLeaveGuest += OnLeavedGuestEvent;                    //ゲストが抜けた時
        }
        else
        {
            // Without a PhotonManager none of the setup below runs, so the panels, the random
            // search list and the tutorial stay untouched.
            LanritecDebug.LogError("pMgrがnull", _tagLog);
            return;
        }

        #region 初期化

        // マルチ中に出撃数などを変更した場合を見据えて初期化
        DataCommon.Data.Quest.DifficultyId = 1;
        // UI初期化
        ChangeContent(true);

        #endregion 初期化

        #region ランダムサーチ用のリスト作成

        // The list is cleared first so that a repeated Start does not duplicate entries. Each
        // quest becomes one entry pairing its quest_id with its group's difficulty_id, so groups
        // of 3 and 2 quests give 5 entries.
        _pMgr.RandumSearchStageDifficult.Clear();
        foreach (ApiDef.quest_infoData questInfo in DataOnline.Data.QuestList)
        {
            foreach (ApiDef.t_questData questDat in questInfo.quest_list)
            {
                RandomStageDifficultDetail temp = new RandomStageDifficultDetail();
                temp.stage_num = questDat.quest_id;
                temp.difficlut_num = questInfo.difficulty_id;
                _pMgr.RandumSearchStageDifficult.Add(temp);
            }
        }

        #endregion ランダムサーチ用のリスト作成

        // チュートリアル確認
        if (DataUserInfo.Data.StartTutorialFlag.multi)
        {
            // Started without waiting, so the rest of Start runs in the same frame while the story
            // loads.
            StartCoroutine(CrTutorial9771());
        }

        // The badge under the guest button reflects the friend-join flag, which is then cleared,
        // so the badge shows only until the next visit unless the flag is set again.
        GameObject colabo = _multiMainObj.transform.FindChild(" ToGuest Btn/akapoti").gameObject;
        if (colabo != null)
        {
            colabo.SetActive(DataUserInfo.Data.IsFriendMultiJoin);
            DataUserInfo.Data.IsFriendMultiJoin = false;
        }
    }

    /// <summary>
    /// Blocks UI input and shows loading while story 9771 loads and the tutorial save API runs,
    /// then starts the story without waiting and unblocks input.
    /// </summary>
    IEnumerator CrTutorial9771()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        Loading.StartConnecting(false);
        // ストーリー初期化
        StoryBase.CreateStory(null);
        // ストーリーの読み込み
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9771));
        // チュートリアル完了
        yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(7));
        // ローディングを消す
        Loading.FinishConnecting();

        // ストーリー
        //ストーリー用Canvasのセット
        StoryBase.SetUIObjectParent(UIRootObj);
        // Started on GameManager so it does not depend on this component's lifetime. Input is
        // re-enabled right after the story starts, not when it ends.
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9771));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// Unsubscribing matters because the PhotonManager's events would otherwise keep references to
    /// this destroyed component's handlers.
    /// </summary>
    void OnDestroy()
    {
        // イベントメソッドの破棄
        if (_pMgr != null)
        {
            _pMgr.EventFailedCreateRoom -= OnFailedCreateRoomEvent;         //部屋作成失敗
            _pMgr.EventJoinFailedMyself -= OnJoinedFailedEvent;             //参加失敗

            _pMgr.EventSuccessCreateRoom -= OnSuccessCreateRoomEvent;       //部屋作成成功
            _pMgr.EventJoinSuccessMyself -= OnJoinedEvent;                  //自分が入った時
            _pMgr.EventLeaveMyself -= OnLeavedEvent;                        //自分が抜けた時

            _pMgr.EventJoinGuest -= OnJoinedGuestEvent;                     //参加を受けた時（ゲストが入った時）
            _pMgr.EventLeaveGuest -= OnLeavedGuestEvent;                    //ゲストが抜けた時

            if (isErrorMode)
            {
                // エラーモードが残ってるなら
                PhotonNetwork.Disconnect();
                isErrorMode = false;
            }
        }
    }

    #region 部屋縦横

    void Update()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UpdateCheckBackkey();

        // The isErrorMode check makes this fire once rather than restarting the error coroutine
        // every frame while the state stays PeerCreated.
        if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated && !isErrorMode)
        {
            //エラー確認用// RoomプレハブのUI起動
            StartCoroutine(PhotonNetworkError());
            isErrorMode = true;
        }
    }

    private IEnumerator PhotonNetworkError()
    {
        yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrErrorReset("通信エラー"));
    }

    #endregion 部屋縦横

    /// <summary>
    /// コンテント切り替え
    /// </summary>
    /// <param name="isMain"></param>
    public void ChangeContent(bool isMain)
    {
        // Exactly one panel is active. Passing false shows the host panel and marks this client as
        // host.
        _multiMainObj.SetActive(isMain);
        _hostObj.SetActive(!isMain);
        _isHost = !isMain;
    }

    /// <summary>
    /// ウィンドウ表示
    /// </summary>
    public void ShowWindow(UIMultiWindow.eContent initContent)
    {
        // Each call adds a new window under UIRootObj and overwrites _windowInstance, which the
        // API and Photon handlers later use.
        _windowInstance = NGUITools.AddChild(UIRootObj, _uIMultiWindowPref);
        _windowInstance.GetComponent<UIMultiWindow>().InitParam(initContent);
    }

    #region API系

    /// <summary>
    /// Registers a room with the server using the current quest, search options and watch ID. On
    /// handling code 0 it asks Photon to create the matching room, and Photon's create event
    /// continues the flow. Any other code disconnects Photon and only logs the chosen message.
    /// </summary>
    public IEnumerator ApiMakeRoom()
    {
        Loading.StartConnecting(false);
        // Each flag maps to 2 when set and 1 when not. For example, near search on with friend
        // only off sends area 2 and party 1.
        int area = DataCommon.Data.Multi.IsNearSearch ? 2 : 1;
        int party = DataCommon.Data.Multi.IsFriendOnly ? 2 : 1;
        IEnumerator cr = Api_14003_OnlineMake.CrApiComm(
            DataCommon.Data.Quest.QuestId,
            area,
            party,
            DataCommon.Data.Multi.WatchId);
        yield return GameManager.Instance.StartCoroutine(cr);

        var res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        // Codes not listed below keep this generic text and are also logged as unhandled.
        eLocTextNum textNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            case 0:
                // フォトンへの入室処理
                _pMgr.CreateRoom(DataCommon.Data.Quest.QuestId, DataCommon.Data.Multi.IsNearSearch, DataCommon.Data.Multi.WatchId, DataCommon.Data.Multi.IsFriendOnly);
                yield break;

            // close
            case 14003001:
                textNum = eLocTextNum.MultiErrText1;
                break;

            // busy
            case 14003002:
                textNum = eLocTextNum.MultiErrText2;
                break;

            // full
            case 14003003:
                textNum = eLocTextNum.MultiErrText3;
                break;

            // Nothing stage
            case 14003004:
                textNum = eLocTextNum.MultiErrText4;
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }
        _pMgr.PhotonNetworkDisconnect();
        LanritecDebug.Log(LocalizeText.GetLocalizeTextFormat(textNum), _tagLog);
    }

    /// <summary>
    /// Called once Photon reports that the room was created, using the stored room ID. Success
    /// leaves the connection as is, while listed or unknown codes disconnect.
    /// </summary>
    public IEnumerator ApiMakeEnd()
    {
        Loading.StartConnecting(false);
        IEnumerator cr = Api_14004_OnlineMakeEnd.CrApiComm(DataOnline.Data.RoomID);
        yield return GameManager.Instance.StartCoroutine(cr);

        var res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        eLocTextNum textNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            case 0:
                yield break;

            // close
            case 14004001:
                textNum = eLocTextNum.MultiErrText5;
                break;

            // busy
            case 14004002:
                textNum = eLocTextNum.MultiErrText6;
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }
        _pMgr.PhotonNetworkDisconnect();
        LanritecDebug.Log(LocalizeText.GetLocalizeTextFormat(textNum), _tagLog);
    }

    /// <summary>
    /// On success an error dialog is shown, and closing it closes the multiplayer window, so
    /// _windowInstance must exist by then.
    /// </summary>
    public IEnumerator ApiMakeFailed()
    {
        Loading.StartConnecting(false);
        IEnumerator cr = Api_14005_OnlineMakeFailed.CrApiComm(DataOnline.Data.RoomID);
        yield return GameManager.Instance.StartCoroutine(cr);

        var res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        eLocTextNum textNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            case 0:
                // ポップアップ表示
                Action dil = () =>
                {
                    _windowInstance.GetComponent<UIMultiWindow>().CloseWindow();
                };
                StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
                    transform.parent.gameObject,
                    CommonDialogManager.eTitleKind.Error,
                    LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiErrText8),
                    false,
                    null,
                    dil));
                yield break;
            // close
            case 14005001:
                textNum = eLocTextNum.MultiErrText5;
                break;

            // busy
            case 14005002:
                textNum = eLocTextNum.MultiErrText6;
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }
        _pMgr.PhotonNetworkDisconnect();
        LanritecDebug.Log(LocalizeText.GetLocalizeTextFormat(textNum), _tagLog);
    }

    public IEnumerator ApiDissolution()
    {
        Loading.StartConnecting(false);
        IEnumerator cr = Api_14006_OnlineDissolution.CrApiComm(DataOnline.Data.RoomID);
        yield return GameManager.Instance.StartCoroutine(cr);

        var res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        eLocTextNum textNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            // On success the Photon room is left and the window is closed. Failure codes
            // disconnect Photon instead.
            case 0:
                _pMgr.LeaveRoom();
                _windowInstance.GetComponent<UIMultiWindow>().CloseWindow();
                yield break;

            // close
            case 14006001:
                textNum = eLocTextNum.MultiErrText5;
                break;

            // busy
            case 14006002:
                textNum = eLocTextNum.MultiErrText6;
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }
        _pMgr.PhotonNetworkDisconnect();
        LanritecDebug.Log(LocalizeText.GetLocalizeTextFormat(textNum), _tagLog);
    }

    /// <summary>
    /// Runs only for guests, after Photon reports the join. Codes other than 0 disconnect Photon
    /// and log the chosen message.
    /// </summary>
    public IEnumerator ApiJoin(string roomID)
    {
        Loading.StartConnecting(false);
        IEnumerator cr = Api_14007_OnlineJoin.CrApiComm(roomID);
        yield return GameManager.Instance.StartCoroutine(cr);

        var res = (LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        eLocTextNum textNum = eLocTextNum.CommonErr2;
        switch (res.HandlingCode)
        {
            case 0:
                yield break;

            // close
            case 14007001:
                textNum = eLocTextNum.MultiErrText5;
                break;

            // full
            case 14007002:
                textNum = eLocTextNum.MultiErrText7;
                break;

            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }
        _pMgr.PhotonNetworkDisconnect();
        LanritecDebug.Log(LocalizeText.GetLocalizeTextFormat(textNum), _tagLog);
    }

    #endregion API系

    #region フォトン系

    /// <summary>
    /// ルームを作ってフォトンに入室する
    /// </summary>
    public void Ph_CreateRoom(Action roomendAct)
    {
        if (_pMgr == null) { return; }
        // Unless the client is in the lobby, nothing happens and the callback is neither stored
        // nor called.
        if (!_pMgr.GetinLoby) { return; }

        _roomEndAct = roomendAct;
        StartCoroutine(ApiMakeRoom());
    }

    /// <summary>
    /// ルームを壊して退室する
    /// </summary>
    public void Ph_BreakRoom()
    {
        // After this check a Yes/No confirmation is shown. Only Yes starts ApiDissolution, once
        // the dialog has closed; No does nothing.
        if (_pMgr == null) { return; }

        // ポップアップ表示
        StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(
            transform.parent.gameObject,
            CommonDialogManager.eTitleKind.Multi_Confirm,
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText25),
            false,
            null,
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnNo),
            null,
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnYes),
            () =>
            {
                // ダイアログアニメーションがClose後、最後に実行
                // 消滅
                StartCoroutine(ApiDissolution());
            },
            false,
            true));
    }

    /// <summary>
    /// 設定をもとにルーム情報をリロード
    /// </summary>
    public List<RoomInfo> Ph_ReloadRoomListWithID()
    {
        List<RoomInfo> roomList;
        // Search modes take priority in this order: near search, then friend only, then watch ID.
        // With both flags set, the GSP list is used.
        if (DataCommon.Data.Multi.IsNearSearch)
        {
            roomList = _pMgr.GetRoomListFromGSP(DataCommon.Data.Multi.WatchId);
        }
        else if(DataCommon.Data.Multi.IsFriendOnly)
        {
            roomList = _pMgr.GetRoomListFromFriend(DataCommon.Data.Multi.WatchId);
        }
        else
        {
            roomList = _pMgr.GetRoomListFromWatchID(DataCommon.Data.Multi.WatchId);
        }

        return roomList;
    }

    /// <summary>
    /// 入室
    /// </summary>
    public void Ph_JoinRoom(string roomID, Action act)
    {
        // Both early exits invoke the callback at once, so a caller waiting on it is released even
        // though no join was attempted.
        if (_pMgr == null) 
        {
            if (act != null) act();
            return; 
        }
        if (!_pMgr.GetinLoby)
        {
            if (act != null) act();
            return;
        }

        _joinEndAct = act;
        // The room ID is stored before joining because CrSuccessJoinedRoom passes it to the join
        // API once Photon reports success.
        DataOnline.Data.RoomID = roomID;
        _pMgr.JoinRoom(DataOnline.Data.RoomID);
    }

    /// <summary>
    /// ランダムサーチ開始
    /// </summary>
    public void Ph_RandomSearch()
    {
        if (_pMgr == null) { return; }
        _pMgr.SearchJoinRandomRoom(string.Empty);
    }

    /// <summary>
    /// ランダムサーチをキャンセルする
    /// </summary>
    public void Ph_CancelRandomSearch()
    {
        _pMgr.ChancelSearchJoinRandomRoom();
    }

    /// <summary>
    /// サーチ中かどうかを調べる
    /// </summary>
    /// <returns>要求中ならtrue</returns>
    public bool Ph_IsSerching()
    {
        return _pMgr.isRandumSearchNow;
    }

    /// <summary>
    /// 作成に成功
    /// </summary>
    void OnSuccessCreateRoomEvent()
    {
        StartCoroutine(CrSuccessCreateRoom());
    }

    private IEnumerator CrSuccessCreateRoom()
    {
        // 稼働状態にする
        yield return StartCoroutine(ApiMakeEnd());
        // 終了時のアクション
        if (_roomEndAct != null)
        {
            _roomEndAct();
        }
    }

    /// <summary>
    /// 作成に失敗
    /// </summary>
    void OnFailedCreateRoomEvent()
    {
        StartCoroutine(CrFailedCreateRoom());
    }

    private IEnumerator CrFailedCreateRoom()
    {
        yield return StartCoroutine(ApiMakeFailed());
        // 終了時のアクション
        if (_roomEndAct != null)
        {
            _roomEndAct();
        }
    }

    /// <summary>
    /// 自分が部屋に入った時
    /// </summary>
    void OnJoinedEvent()
    {
        StartCoroutine(CrSuccessJoinedRoom());
    }

    private IEnumerator CrSuccessJoinedRoom()
    {
        // The host already registered the room through ApiMakeRoom, so only guests call the join
        // API here.
        if (!_isHost)
        {
            yield return StartCoroutine(ApiJoin(DataOnline.Data.RoomID));
        }

        // Without an open window the room is left again and the callback still runs, so the caller
        // is released.
        if (_windowInstance == null)
        {
            _pMgr.LeaveRoom();
            LanritecDebug.LogError("ウィンドウのインスタンスが無い", "MultiHost");
            if (_joinEndAct != null)
            {
                _joinEndAct();
            }
            yield break;
        }

        _windowInstance.GetComponent<UIMultiWindow>().UpdateContents(UIMultiWindow.eContent.CMN_Party, true);

        // 終了時のアクション
        if (_joinEndAct != null)
        {
            _joinEndAct();
        }
    }

    /// <summary>
    /// 自分が部屋に入って失敗した時
    /// </summary>
    void OnJoinedFailedEvent()
    {
        StartCoroutine(CrFailedJoinedRoom());
    }

    private IEnumerator CrFailedJoinedRoom()
    {
        if (_windowInstance == null)
        {
            LanritecDebug.LogWarning("ウィンドウのインスタンスが無い", "?");
            if (_joinEndAct != null)
            {
                _joinEndAct();
            }
            yield break;
        }

        string strList = string.Empty;
        // None and isMemberFull share one message, and any unlisted state falls back to a fixed
        // text.
        switch (_pMgr.JoinRoomState)
        {
            case PhotonManager.eJoinRoomState.None:
                strList = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText28);
                break;

            case PhotonManager.eJoinRoomState.JoinedFailed:
                strList = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText29);
                break;

            case PhotonManager.eJoinRoomState.isMemberFull:
                strList = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText28);
                break;

            case PhotonManager.eJoinRoomState.StartingAlready:
                strList = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText30);
                break;

            default:
                strList = "想定外のエラー";
                break;
        }

        // ポップアップ表示の終了時以後に送信
        Action dil = () =>
        {
            _windowInstance.GetComponent<UIMultiWindow>().UpdateContents(UIMultiWindow.eContent.GST_Room, false);
        };
        // The same action is passed for both dialog callbacks, so either way the window returns to
        // the guest room list view.
        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
            transform.parent.gameObject,
            CommonDialogManager.eTitleKind.Multi_Confirm,
            strList,
            true, dil, dil));

        // 終了時のアクション
        if (_joinEndAct != null)
        {
            _joinEndAct();
        }
    }

    /// <summary>
    /// 自分が部屋を抜けた時
    /// </summary>
    void OnLeavedEvent()
    {
        // ウィンドウ開いてたら
        if (_windowInstance != null)
        {
            _windowInstance.GetComponent<UIMultiWindow>().Ph_LeaveEvent(_isHost);
        }

        // Cleared whether or not a window was open, so later API calls do not reuse the room just
        // left.
        DataOnline.Data.RoomID = null;
    }

    /// <summary>
    /// 他人が部屋に入った時
    /// </summary>
    void OnJoinedGuestEvent()
    {
        // 入ったのは自分では無い
        // いずれかの内部処理をホストにする
        _pMgr.ChangeCutomProperties("false");
    }

    /// <summary>
    /// 他人が部屋を抜けた時
    /// </summary>
    void OnLeavedGuestEvent()
    {
    }

    #endregion フォトン系

    #endregion 通信系
}
