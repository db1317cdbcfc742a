/*
 * Fills one row of the multiplayer room list from a Photon room's custom properties and forwards
 * taps to the room selection screen. Init stores the room, the list and the window, and it must
 * run before Start, which reads the stored room to fill the host icon, rank, member count, quest
 * name and leader name. A row destroys itself when its quest or host character is missing from
 * current data. Both tap handlers block further UI events until the room selection screen invokes
 * the callback they pass.
 */
using System;
using UnityEngine;

/// <summary>
/// UIMultiItem_Room
/// 説明： マルチのルーム一覧アイテムスクリプト
///     
/// </summary>

public class UIMultiItem_Room : MonoBehaviour
{
    private UIMulti_RoomSelect RmSelContent;
    RoomInfo _roomInfo;

    [SerializeField]
    private CommonCharaIcon _charaIcon;
    [SerializeField]
    private UILabel _rank;
    [SerializeField]
    private UILabel _leaderName;
    [SerializeField]
    private UILabel _memberNum;
    [SerializeField]
    private UILabel _questName;

    private ApiDef.t_questData _questDat;
    private UIMultiWindow _window;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(RoomInfo dat, UIMulti_RoomSelect umr, UIMultiWindow wdw)
    {
        _roomInfo = dat;
        RmSelContent = umr;
        _window = wdw;
        // The StageId property is cast straight to int, so the room must carry it as an integer.
        int questid = (int)dat.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.StageId)];

        _questDat = DataOnline.Data.GetTQuestData(questid);
        // イベント終了時にこのパスに飛ぶ
        if (_questDat == null)
        {
            // Detaching first takes the row out of its parent immediately, since Destroy only
            // takes effect at the end of the frame.
            this.transform.parent = null;
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }
    }

    /// <summary>
    /// オブジェクト始動時
    /// </summary>
    private void Start()
    {
        // 持ってるキャラじゃなくて、マスターデータのキャラで良い
        int mCharaId = (int)_roomInfo.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.HostCharaMID)];
        DataMaster.Char mCharDat = DataMaster.mChar.Find(x => x.id == mCharaId);
        // イベント終了時にこのパスに飛ぶ
        if (mCharDat == null)
        {
            this.transform.parent = null;
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }

        _charaIcon.Init(mCharDat, null);
        _rank.text = LocalizeText.GetLocalizeTextFormat(
            eLocTextNum.MultiText17, _roomInfo.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.HostLevel)]);
        // Shows current players against the fixed maximum, for example 2 of MULTI_MAXPLAYER_NUM.
        _memberNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText18, _roomInfo.playerCount, Define.MULTI_MAXPLAYER_NUM);
        _questName.text = LocalizeText.GetLocalizeTextFormat(
            eLocTextNum.MultiText19, LocalizeText.GetLocalizeText(eLocalizeText.LocMulchQuest, _questDat.banner_list_id));
        _leaderName.text = _roomInfo.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.HostName)].ToString();
    }
    #region イベントコールバック

    /// <summary>
    /// プッシュイベント
    /// </summary>
    public void OnPushItem()
    {
        // The acceptability check comes before the null check, so a blocked tap neither plays a
        // sound nor destroys the row.
        if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) { return; }

        // イベント終了時にこのパスに飛ぶ
        if (RmSelContent == null)
        {
            this.transform.parent = null;
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
        // Set before PushItem so that taps are rejected until the callback resets the flag. The
        // room ID sent comes from the room's RoomId custom property.
        _window.SyvoraUIEvtMgr.UIEventReject = true;
        RmSelContent.PushItem(_roomInfo.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.RoomId)].ToString(),
            () => { _window.SyvoraUIEvtMgr.UIEventReject = false; });
    }

    /// <summary>
    /// プッシュイベント
    /// </summary>
    public void OnPushDetailBtn()
    {
        if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) { return; }

        // Same blocking pattern as OnPushItem, but the stored quest data is sent instead of a room
        // ID.
        _window.SyvoraUIEvtMgr.UIEventReject = true;
        RmSelContent.PushQuestInfo(_questDat, () => { _window.SyvoraUIEvtMgr.UIEventReject = false; });
    }

    #endregion
}
