/*
 * Keeps the lobby state of a networked room with four slots, one host and three guests, and keeps
 * it in step across clients. On enable the master client fills the host slot from its first deck
 * character and, when present, fills guest slots 1 and 2 with two more of its own deck characters
 * as sub entries. A joining guest sends its data to the master by RPC instead, and the master
 * places it in a slot. ClearInRoomPlayerData compacts the slots when a guest leaves and refills
 * freed slots with the host's sub entries. OnPhotonSerializeView streams the room details and the
 * four slot names and data, and every change is mirrored into the public InRoomPlayer wrappers.
 */
using UnityEngine;

public class PhotonRoomManager : MonoBehaviour
{
    //--インスタンス化用変数--//
    public PhotonManager p_Mgr;

    //--同期しない番号管理--//
    public PlayerCategory MyMultiPosition = PlayerCategory.None;        //自分のマルチポジション

    //--同期しないフラグクラス--//
    public bool isMultiQuestLoadStart = false;
    /// <summary>
    /// Unlike the flags around it, this one is streamed in OnPhotonSerializeView, so readers take
    /// the writer's value. Only the master resets it in OnEnable.
    /// </summary>
    public bool isHostAPICallEnd = false;
    /// <summary>
    /// Set by the SendLoadSyncToGuest RPC and reset in OnEnable and OnDisable.
    /// </summary>
    public bool IsBattleReady = false;

    //--クラス関係--//
    public InRoomData RoomDetail = null;               //部屋後身詳細
    /// <summary>
    /// Names and data are kept as parallel private fields for the stream, and each change is copied
    /// into the matching public InRoomPlayer wrapper below.
    /// </summary>
    private string HostPlayerName = string.Empty;
    private string GuestPlayerName1 = string.Empty;
    private string GuestPlayerName2 = string.Empty;
    private string GuestPlayerName3 = string.Empty;
    /// <summary>
    /// The three guest wrappers are created once and only their fields are reassigned. The host
    /// wrapper is replaced in OnEnable on the master.
    /// </summary>
    public InRoomPlayer HostPlayer = new InRoomPlayer() ;
    public InRoomPlayer GuestPlayer1 = new InRoomPlayer();
    public InRoomPlayer GuestPlayer2 = new InRoomPlayer();
    public InRoomPlayer GuestPlayer3 = new InRoomPlayer();
    /// <summary>
    /// Slot data for the host and three guests. IsAllReady treats a slot with an empty name as
    /// vacant, and isHostSubPlayer 0 marks a real guest.
    /// </summary>
    private InRoomPlayerData HostPlayerData = new InRoomPlayerData();    //ホストの部屋情報
    private InRoomPlayerData GuestPlayerData1 = new InRoomPlayerData(); //ゲスト1の部屋情報
    private InRoomPlayerData GuestPlayerData2 = new InRoomPlayerData(); //ゲスト2の部屋情報
    private InRoomPlayerData GuestPlayerData3 = new InRoomPlayerData(); //ゲスト3の部屋情報
    /// <summary>
    /// The host's second and third deck characters, kept so they can be put back into guest slots
    /// freed by a leave or shifted by a join. They carry the host's ActorID.
    /// </summary>
    private InRoomPlayerData HostPlayerSubData1 = new InRoomPlayerData();
    private InRoomPlayerData HostPlayerSubData2 = new InRoomPlayerData();

    private void OnEnable()
    {

        p_Mgr = GameObject.FindWithTag("PhotonManager").GetComponent<PhotonManager>();
        // Outside a room nothing is initialized, so RoomDetail stays null when first enabled or
        // after OnDisable.
        if (!p_Mgr.GetinRoom)
        {
            return;
        }

        // データの初期化
        isMultiQuestLoadStart = false;
        IsBattleReady = false;

        RoomDetail = new InRoomData();

        if (p_Mgr.GetisMasterClient)
        {
            //--初期化--//
            isHostAPICallEnd = false;

            // Room ID, host name and stage ID come from the room's custom properties. The stage ID
            // is cast straight to int, so the property must hold an int.
            RoomDetail.RoomID = PhotonNetwork.room.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.RoomId)].ToString();
            RoomDetail.HostName = PhotonNetwork.room.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.HostName)].ToString();
            // The host's IDs come from index 0 of the manager's in-room player list, which this
            // branch takes to be the master client.
            RoomDetail.HostID = p_Mgr.GetinRoomPlayerList[0].userId;
            RoomDetail.StageID = (int)PhotonNetwork.room.customProperties[CustomPropertyEnum.CustomPropertyString(PhotonManager.CustomPropertyColumn.StageId)];

            InRoomPlayerData data = new InRoomPlayerData();
            // The first multi-deck entry becomes the host's own slot. Only the two later entries
            // are checked for null.
            DataUserInfo.CharDtatRef charDtatRef = DataUserInfo.GetCharDtatRef(DataOnline.Data.MultiDeck[0]);
            data.CharMID = charDtatRef.m_char.id;
            data.HP = charDtatRef.t_char.Lerp.Hp;
            data.Lv = charDtatRef.t_char.Level;
            data.PlayerID = DataUserInfo.Data.User.Id;
            data.ActorID = p_Mgr.GetinRoomPlayerList[0].ID;
            data.PlayerRank = DataUserInfo.Data.User.Level;
            data.TCharaData = charDtatRef.t_char;
            data.TSkillData = charDtatRef.t_skill;
            data.isDisconnect = 0;

            HostPlayerData = data;

            MyMultiPosition = PlayerCategory.Host;

            InRoomPlayer P = new InRoomPlayer();
            HostPlayerName = DataUserInfo.Data.User.Name;
            P.PlayerName = HostPlayerName;
            P.PlayerData = HostPlayerData;
            HostPlayer = P;

            // Sub entries copy the host's user ID, rank and ActorID, so matching by ActorID cannot
            // tell them apart from the host. isHostSubPlayer 1 or 2 is what marks them.
            InRoomPlayerData subdata1 = new InRoomPlayerData();
            DataUserInfo.CharDtatRef charDtatRef1 = DataUserInfo.GetCharDtatRef(DataOnline.Data.MultiDeck[1]);
            // If deck entry 1 yields no reference, setup ends here and guest slots 1 and 2 keep
            // what they held.
            if(charDtatRef1 == null)
            {
                return;
            }
            subdata1.CharMID = charDtatRef1.m_char.id;
            subdata1.HP = charDtatRef1.t_char.Lerp.Hp;
            subdata1.Lv = charDtatRef1.t_char.Level;
            subdata1.PlayerID = DataUserInfo.Data.User.Id;
            subdata1.ActorID = p_Mgr.GetinRoomPlayerList[0].ID;
            subdata1.PlayerRank = DataUserInfo.Data.User.Level;
            subdata1.TCharaData = charDtatRef1.t_char;
            subdata1.TSkillData = charDtatRef1.t_skill;
            subdata1.isDisconnect = 0;
            subdata1.isHostSubPlayer = 1;

            HostPlayerSubData1 = subdata1;
            // Slot 1 and HostPlayerSubData1 now refer to the same object, so edits through one
            // show in the other.
            GuestPlayerData1 = HostPlayerSubData1;

            GuestPlayerName1 = HostPlayerName + "サブ1";
            GuestPlayer1.PlayerName = GuestPlayerName1;
            GuestPlayer1.PlayerData = GuestPlayerData1;

            InRoomPlayerData subdata2 = new InRoomPlayerData();
            DataUserInfo.CharDtatRef charDtatRef2 = DataUserInfo.GetCharDtatRef(DataOnline.Data.MultiDeck[2]);
            // Same early exit for deck entry 2, which leaves slot 2 untouched.
            if (charDtatRef2 == null)
            {
                return;
            }
            subdata2.CharMID = charDtatRef2.m_char.id;
            subdata2.HP = charDtatRef2.t_char.Lerp.Hp;
            subdata2.Lv = charDtatRef2.t_char.Level;
            subdata2.PlayerID = DataUserInfo.Data.User.Id;
            subdata2.ActorID = p_Mgr.GetinRoomPlayerList[0].ID;
            subdata2.PlayerRank = DataUserInfo.Data.User.Level;
            subdata2.TCharaData = charDtatRef2.t_char;
            subdata2.TSkillData = charDtatRef2.t_skill;
            subdata2.isDisconnect = 0;
            subdata2.isHostSubPlayer = 2;

            HostPlayerSubData2 = subdata2;
            GuestPlayerData2 = HostPlayerSubData2;

            GuestPlayerName2 = HostPlayerName + "サブ2";
            GuestPlayer2.PlayerName = GuestPlayerName2;
            GuestPlayer2.PlayerData = GuestPlayerData2;

        }
        else
        {
            InRoomPlayerData data = new InRoomPlayerData();
            DataUserInfo.CharDtatRef charDtatRef = DataUserInfo.GetCharDtatRef(DataOnline.Data.MultiDeck[0]);
            data.CharMID = charDtatRef.m_char.id;
            data.HP = charDtatRef.t_char.Lerp.Hp;
            data.Lv = charDtatRef.t_char.Level;
            data.PlayerID = DataUserInfo.Data.User.Id;
            data.PlayerRank = DataUserInfo.Data.User.Level;
            data.TCharaData = charDtatRef.t_char;
            data.TSkillData = charDtatRef.t_skill;
            data.isDisconnect = 0;
            string name = DataUserInfo.Data.User.Name;

            // The player count decides the slot: with 2 players this client is Guest1 with index
            // 2, with 3 it is Guest2 with index 3, and with 4 it is Guest3 with index 4. Any other
            // count leaves position None, ActorID 0 and index 0, which matches no case in
            // SetInRoomPlayerData.
            int playerIndex = 0;
            switch (p_Mgr.GetinRoomPlayerCnt)
            {
                case 2:
                    MyMultiPosition = PlayerCategory.Guest1;
                    // The ActorID is read from the list entry at count minus one, the last entry.
                    data.ActorID = p_Mgr.GetinRoomPlayerList[1].ID;
                    playerIndex = 2;
                    break;

                case 3:
                    MyMultiPosition = PlayerCategory.Guest2;
                    data.ActorID = p_Mgr.GetinRoomPlayerList[2].ID;
                    playerIndex = 3;
                    break;

                case 4:
                    MyMultiPosition = PlayerCategory.Guest3;
                    data.ActorID = p_Mgr.GetinRoomPlayerList[3].ID;
                    playerIndex = 4;
                    break;
            }

            // Sent only to the master. Because isRoomJoin is true, the master runs the block-list
            // check, places the data by playerIndex and reopens the room.
            GetComponent<PhotonView>().RPC("SetInRoomPlayerData", PhotonTargets.MasterClient, data, name, playerIndex, true);

        }
    }

    private void Update()
    {

    }

    private void OnDisable()
    {
        // Returns everything to the not-in-room state. RoomDetail becomes null until the next
        // OnEnable inside a room.
        RoomDetail = null;
        isMultiQuestLoadStart = false;
        isHostAPICallEnd = false;
		IsBattleReady = false;

        HostPlayerData = null;
        GuestPlayerData1 = null;
        GuestPlayerData2 = null;
        GuestPlayerData3 = null;

        MyMultiPosition = PlayerCategory.None;

        HostPlayerName = string.Empty;
        GuestPlayerName1 = string.Empty;
        GuestPlayerName2 = string.Empty;
        GuestPlayerName3 = string.Empty;

        // The wrappers are cleared in place rather than replaced, so outside references to them
        // see empty names and null data.
        HostPlayer.PlayerName = HostPlayerName;
        HostPlayer.PlayerData = HostPlayerData;

        GuestPlayer1.PlayerName = GuestPlayerName1;
        GuestPlayer1.PlayerData = GuestPlayerData1;

        GuestPlayer2.PlayerName = GuestPlayerName2;
        GuestPlayer2.PlayerData = GuestPlayerData2;

        GuestPlayer3.PlayerName = GuestPlayerName3;
        GuestPlayer3.PlayerData = GuestPlayerData3;

        HostPlayerSubData1 = null;
        HostPlayerSubData2 = null;
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // 自分が送る
        if (stream.isWriting)
        {
            // Thirteen values in a fixed order. The ReceiveNext sequence below must read them back
            // in exactly this order and with these casts, or every later value lands in the wrong
            // field.
            stream.SendNext(isHostAPICallEnd);
            stream.SendNext(RoomDetail.RoomID);
            stream.SendNext(RoomDetail.HostID);
            stream.SendNext(RoomDetail.HostName);
            stream.SendNext(RoomDetail.StageID);
            stream.SendNext(HostPlayerData);
            stream.SendNext(GuestPlayerData1);
            stream.SendNext(GuestPlayerData2);
            stream.SendNext(GuestPlayerData3);
            stream.SendNext(HostPlayerName);
            stream.SendNext(GuestPlayerName1);
            stream.SendNext(GuestPlayerName2);
            stream.SendNext(GuestPlayerName3);
        }
        //相手のを受ける
        else
        {
            // A reader takes on the writer's whole slot layout, host sub entries included, and
            // replaces its own slot objects with the received ones.
            isHostAPICallEnd = (bool)stream.ReceiveNext();
            RoomDetail.RoomID = (string)stream.ReceiveNext();
            RoomDetail.HostID = (string)stream.ReceiveNext();
            RoomDetail.HostName = (string)stream.ReceiveNext();
            RoomDetail.StageID = (int)stream.ReceiveNext();
            HostPlayerData = (InRoomPlayerData)stream.ReceiveNext();
            GuestPlayerData1 = (InRoomPlayerData)stream.ReceiveNext();
            GuestPlayerData2 = (InRoomPlayerData)stream.ReceiveNext();
            GuestPlayerData3 = (InRoomPlayerData)stream.ReceiveNext();
            HostPlayerName = (string)stream.ReceiveNext();
            GuestPlayerName1 = (string)stream.ReceiveNext();
            GuestPlayerName2 = (string)stream.ReceiveNext();
            GuestPlayerName3 = (string)stream.ReceiveNext();

            // Copies the received values into the public wrappers so outside readers see them.
            HostPlayer.PlayerName = HostPlayerName;
            HostPlayer.PlayerData = HostPlayerData;
    
            GuestPlayer1.PlayerName = GuestPlayerName1;
            GuestPlayer1.PlayerData = GuestPlayerData1;

            GuestPlayer2.PlayerName = GuestPlayerName2;
            GuestPlayer2.PlayerData = GuestPlayerData2;

            GuestPlayer3.PlayerName = GuestPlayerName3;
            GuestPlayer3.PlayerData = GuestPlayerData3;

        }
    }

    //--関数--//
    public void ClearInRoomPlayerData(int ActorID)
    {
        // Removes the guest with this ActorID and compacts the slots. Real guests (isHostSubPlayer
        // 0) above the gap move down one, and the freed slots are refilled with the host's sub
        // entries. The master keeps the room closed while this runs and reopens it after one
        // second.
        if (p_Mgr.GetisMasterClient)
        {
            PhotonNetwork.room.open = false;
        }

        PlayerCategory PCtg = PlayerCategory.None;

        // Each slot is tested in turn, and a later match overwrites an earlier one. Because sub
        // entries carry the host's ActorID, the host's own ID can match a sub slot here. An ID
        // matching no guest slot leaves None, so only the room close and reopen happen.
        if (GuestPlayerData1 != null)
        {
            if (GuestPlayerData1.ActorID == ActorID)
            {
                PCtg = PlayerCategory.Guest1;
            }
        }
        if (GuestPlayerData2 != null)
        {
            if (GuestPlayerData2.ActorID == ActorID)
            {
                PCtg = PlayerCategory.Guest2;
            }
        }
        if (GuestPlayerData3 != null)
        {
            if (GuestPlayerData3.ActorID == ActorID)
            {
                PCtg = PlayerCategory.Guest3;
            }
        }

        eToExitPuturn enumExitPtn = eToExitPuturn.None;
        switch (PCtg)
        {
            case PlayerCategory.Guest1:
                GuestPlayerData1 = null;
                GuestPlayerName1 = string.Empty;
                GuestPlayer1.PlayerData = GuestPlayerData1;
                GuestPlayer1.PlayerName = GuestPlayerName1;
                // ターンが抜けのプレイヤー以外1人残りの時
                enumExitPtn = eToExitPuturn.HostOnly;
                // Example: guests A, B and C sit in slots 1–3 and A leaves. B moves to slot 1, C
                // moves to slot 2, the pattern becomes HostAndGuest23 and sub 1 fills slot 3. If
                // slot 2 held a sub entry instead, the pattern stays HostOnly.
                if (GuestPlayerData2 != null)
                {
                    if (GuestPlayerData2.isHostSubPlayer == 0)
                    {
                        GuestPlayerData1 = GuestPlayerData2;
                        GuestPlayerName1 = GuestPlayerName2;
                        GuestPlayer1.PlayerData = GuestPlayerData1;
                        GuestPlayer1.PlayerName = GuestPlayerName1;

                        GuestPlayerData2 = null;
                        GuestPlayerName2 = string.Empty;
                        GuestPlayer2.PlayerData = GuestPlayerData2;
                        GuestPlayer2.PlayerName = GuestPlayerName2;

                        enumExitPtn = eToExitPuturn.HostAndGuest2;

                        if (GuestPlayerData3 != null)
                        {
                            if (GuestPlayerData3.isHostSubPlayer == 0)
                            {
                                GuestPlayerData2 = GuestPlayerData3;
                                GuestPlayerName2 = GuestPlayerName3;
                                GuestPlayer2.PlayerData = GuestPlayerData2;
                                GuestPlayer2.PlayerName = GuestPlayerName2;

                                GuestPlayerData3 = null;
                                GuestPlayerName3 = string.Empty;
                                GuestPlayer3.PlayerData = GuestPlayerData3;
                                GuestPlayer3.PlayerName = GuestPlayerName3;

                                enumExitPtn = eToExitPuturn.HostAndGuest23;
                            }
                        }
                    }
                }
                // No real guest remains, so slots 1 and 2 get the host's two sub entries and slot
                // 3 is emptied, the same layout OnEnable builds for a lone host.
                if (enumExitPtn == eToExitPuturn.HostOnly)
                {
                    GuestPlayerData1 = HostPlayerSubData1;
                    GuestPlayerName1 = HostPlayerName + "サブ1";
                    GuestPlayer1.PlayerData = GuestPlayerData1;
                    GuestPlayer1.PlayerName = GuestPlayerName1;

                    GuestPlayerData2 = HostPlayerSubData2;
                    GuestPlayerName2 = HostPlayerName + "サブ2";
                    GuestPlayer2.PlayerData = GuestPlayerData2;
                    GuestPlayer2.PlayerName = GuestPlayerName2;

                    GuestPlayerData3 = null;
                    GuestPlayerName3 = string.Empty;
                    GuestPlayer3.PlayerData = GuestPlayerData3;
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                }
                else if (enumExitPtn == eToExitPuturn.HostAndGuest2)
                {
                    // One real guest now sits in slot 1, so both sub entries fill slots 2 and 3.
                    GuestPlayerData2 = HostPlayerSubData1;
                    GuestPlayerName2 = HostPlayerName + "サブ1";
                    GuestPlayer2.PlayerData = GuestPlayerData2;
                    GuestPlayer2.PlayerName = GuestPlayerName2;

                    GuestPlayerData3 = HostPlayerSubData2;
                    GuestPlayerName3 = HostPlayerName + "サブ2";
                    GuestPlayer3.PlayerData = GuestPlayerData3;
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                }
                else if (enumExitPtn == eToExitPuturn.HostAndGuest23)
                {
                    // Real guests now fill slots 1 and 2, so only sub 1 fits in slot 3.
                    GuestPlayerData3 = HostPlayerSubData1;
                    GuestPlayerName3 = HostPlayerName + "サブ1";
                    GuestPlayer3.PlayerData = GuestPlayerData3;
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                }

                // Sent in every outcome of this case. A remaining real guest's client moves from
                // Guest2 to Guest1, or from Guest3 to Guest2.
                GetComponent<PhotonView>().RPC("ChangeStandingPosition", PhotonTargets.All);
                break;

            case PlayerCategory.Guest2:
                GuestPlayerName2 = string.Empty;
                GuestPlayerData2 = null;
                GuestPlayer2.PlayerData = GuestPlayerData2;
                GuestPlayer2.PlayerName = GuestPlayerName2;

                // Slot 1 is untouched here. Only a real guest in slot 3 can move down.
                enumExitPtn = eToExitPuturn.HostAndGuest1;

                if (GuestPlayerData3 != null)
                {
                    if (GuestPlayerData3.isHostSubPlayer == 0)
                    {
                        GuestPlayerData2 = GuestPlayerData3;
                        GuestPlayerName2 = GuestPlayerName3;
                        GuestPlayer2.PlayerData = GuestPlayerData2;
                        GuestPlayer2.PlayerName = GuestPlayerName2;

                        GuestPlayerData3 = null;
                        GuestPlayerName3 = string.Empty;
                        GuestPlayer3.PlayerData = GuestPlayerData3;
                        GuestPlayer3.PlayerName = GuestPlayerName3;

                        enumExitPtn = eToExitPuturn.HostAndGuest13;
                    }
                }

                if (enumExitPtn == eToExitPuturn.HostAndGuest1)
                {
                    // Slot 3 held no real guest, so the sub entries take slots 2 and 3.
                    GuestPlayerData2 = HostPlayerSubData1;
                    GuestPlayerName2 = HostPlayerName + "サブ1";
                    GuestPlayer2.PlayerData = GuestPlayerData2;
                    GuestPlayer2.PlayerName = GuestPlayerName2;

                    GuestPlayerData3 = HostPlayerSubData2;
                    GuestPlayerName3 = HostPlayerName + "サブ2";
                    GuestPlayer3.PlayerData = GuestPlayerData3;
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                }
                else if (enumExitPtn == eToExitPuturn.HostAndGuest13)
                {
                    // The guest from slot 3 now sits in slot 2, leaving room for sub 1 only.
                    GuestPlayerData3 = HostPlayerSubData1;
                    GuestPlayerName3 = HostPlayerName + "サブ1";
                    GuestPlayer3.PlayerData = GuestPlayerData3;
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                }
                GetComponent<PhotonView>().RPC("ChangeStandingPosition", PhotonTargets.All);
                break;

            case PlayerCategory.Guest3:
                // Slot 3 is simply refilled with sub 1. Nobody moves, so no ChangeStandingPosition
                // RPC is sent.
                GuestPlayerData3 = null;
                GuestPlayerName3 = string.Empty;
                GuestPlayer3.PlayerData = GuestPlayerData3;
                GuestPlayer3.PlayerName = GuestPlayerName3;
                GuestPlayerData3 = HostPlayerSubData1;
                GuestPlayerName3 = HostPlayerName + "サブ1";
                GuestPlayer3.PlayerData = GuestPlayerData3;
                GuestPlayer3.PlayerName = GuestPlayerName3;
                break;

        }
        // The master check runs again when the one-second delay ends, so a client that is no
        // longer master at that point leaves the room as it is.
        StartCoroutine(LanritecUtil.Instance.DelayAction(1f, () => 
        {
            if ( p_Mgr.GetisMasterClient )
            {
                PhotonNetwork.room.open = true;
            }
        }));
    }

    /// <summary>
    /// Marks each slot whose ActorID matches as disconnected without removing it. All four slots
    /// are checked, so the host's ID also flags any host sub entry in a guest slot. Because those
    /// slot objects are shared with HostPlayerSubData1/2, the flag stays on them too.
    /// </summary>
    public void SetInRoomDisconnectPlayerData(int ActorID)
    {
        if (HostPlayerData != null)
        {
            if (HostPlayerData.ActorID == ActorID)
            {
                HostPlayerData.isDisconnect = 1;
            }
        }

        if (GuestPlayerData1 != null)
        {
            if (GuestPlayerData1.ActorID == ActorID)
            {
                GuestPlayerData1.isDisconnect = 1;
            }
        }

        if (GuestPlayerData2 != null)
        {
            if (GuestPlayerData2.ActorID == ActorID)
            {
                GuestPlayerData2.isDisconnect = 1;
            }
        }

        if (GuestPlayerData3 != null)
        {
            if (GuestPlayerData3.ActorID == ActorID)
            {
                GuestPlayerData3.isDisconnect = 1;
            }
        }
    }

    // マルチを開始する
    public void MultiPlayStart()
    {
        if (!p_Mgr.GetisMasterClient)
        {
            return;
        }
        // The order is to close the room against new joins, remove every networked object, and
        // then have all clients run QuestStart.
        PhotonNetwork.room.open = false;
        PhotonNetwork.DestroyAll();
        GetComponent<PhotonView>().RPC("QuestStart", PhotonTargets.All);
    }

    // 全員準備完了しているか
    public bool IsAllReady()
    {
        // A slot counts as occupied when its name is non-empty. Host sub entries have names, so
        // their isReady is checked like a real guest's. With all three names empty the result is
        // true, and the host's own readiness is never checked.
        bool NowallReady = true;
        if (!string.IsNullOrEmpty(GuestPlayerName1))
        {
            if (GuestPlayerData1.isReady == 0)
            {
                NowallReady = false;
            }
        }

        if (!string.IsNullOrEmpty(GuestPlayerName2))
        {
            if (GuestPlayerData2.isReady == 0)
            {
                NowallReady = false;
            }
        }

        if (!string.IsNullOrEmpty(GuestPlayerName3))
        {
            if (GuestPlayerData3.isReady == 0)
            {
                NowallReady = false;
            }
        }

        return NowallReady;
    }


    //-----------------------------RPC---------------------------------

    [PunRPC]
    //ルーム情報に個人情報入力
    public void SetInRoomPlayerData(InRoomPlayerData PlayerData, string PlayerName, int PlayerIndex = -1, bool isRoomJoin = false)
    {
        if (isRoomJoin)
        {
            //ブロックリストの中にいたら切断
            bool isBlocked = DataUserInfo.Data.Blocks.Exists((x) => x.profile_data.UserId == PlayerData.PlayerID);
            if (isBlocked)
            {
                PhotonPlayer[] pPlayers = PhotonNetwork.playerList;
                for (int i = 0; i < pPlayers.Length; ++i)
                {
                    if (pPlayers[i].ID == PlayerData.ActorID)
                    {
                        PhotonNetwork.CloseConnection(pPlayers[i]);
                        break;
                    }
                }
            }

            // PlayerIndex is the room size the joiner saw. Index 2 puts the joiner in slot 1 and
            // pushes the subs to slots 2 and 3. Index 3 puts it in slot 2 and sub 1 into slot 3,
            // dropping sub 2. Index 4 puts it in slot 3. Any other index, including the default
            // -1, places nothing.
            switch (PlayerIndex)
            {
                case 2:
                    GuestPlayerData2 = HostPlayerSubData1;
                    GuestPlayerName2 = HostPlayerName + "サブ1";
                    GuestPlayer2.PlayerName = GuestPlayerName2;
                    GuestPlayer2.PlayerData = GuestPlayerData2;

                    GuestPlayerData3 = HostPlayerSubData2;
                    GuestPlayerName3 = HostPlayerName + "サブ2";
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                    GuestPlayer3.PlayerData = GuestPlayerData3;

                    GuestPlayerData1 = PlayerData;
                    GuestPlayerName1 = PlayerName;
                    GuestPlayer1.PlayerName = GuestPlayerName1;
                    GuestPlayer1.PlayerData = GuestPlayerData1;
                    break;

                case 3:
                    GuestPlayerData3 = HostPlayerSubData1;
                    GuestPlayerName3 = HostPlayerName + "サブ1";
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                    GuestPlayer3.PlayerData = GuestPlayerData3;

                    GuestPlayerData2 = PlayerData;
                    GuestPlayerName2 = PlayerName;
                    GuestPlayer2.PlayerName = GuestPlayerName2;
                    GuestPlayer2.PlayerData = GuestPlayerData2;
                    break;

                case 4:
                    GuestPlayerData3 = PlayerData;
                    GuestPlayerName3 = PlayerName;
                    GuestPlayer3.PlayerName = GuestPlayerName3;
                    GuestPlayer3.PlayerData = GuestPlayerData3;
                    break;
            }
            // Only the master reopens the room after a join.
            if (p_Mgr.GetisMasterClient)
            {
                PhotonNetwork.room.open = true;
            }
        }
        else
        {
            // Replaces the data of the first guest slot whose ActorID matches and keeps its name.
            // The host slot is never updated here, and an unmatched ActorID changes nothing.
            if (GuestPlayerData1 != null)
            {
                if (GuestPlayerData1.ActorID == PlayerData.ActorID)
                {
                    GuestPlayerData1 = PlayerData;
                    GuestPlayer1.PlayerData = GuestPlayerData1;
                    return;
                }
            }
            if (GuestPlayerData2 != null)
            {
                if (GuestPlayerData2.ActorID == PlayerData.ActorID)
                {
                    GuestPlayerData2 = PlayerData;
                    GuestPlayer2.PlayerData = GuestPlayerData2;
                    return;
                }
            }
            if (GuestPlayerData3 != null)
            {
                if (GuestPlayerData3.ActorID == PlayerData.ActorID)
                {
                    GuestPlayerData3 = PlayerData;
                    GuestPlayer3.PlayerData = GuestPlayerData3;
                    return;
                }
            }
        }
    }

    [PunRPC]
    public void ChangeStandingPosition()
    {
        // The two checks run in this order so one call moves a client down at most one place:
        // Guest2 becomes Guest1 and Guest3 becomes Guest2. If they were swapped, a Guest3 would
        // drop all the way to Guest1. Host and Guest1 are untouched.
        if (MyMultiPosition == PlayerCategory.Guest2)
        {
            MyMultiPosition = PlayerCategory.Guest1;
        }

        if (MyMultiPosition == PlayerCategory.Guest3)
        {
            MyMultiPosition = PlayerCategory.Guest2;
        }
    }

    //部屋から抜けようとしているプレイヤーのルーム情報を空にする
    [PunRPC]
    public void SendLeaveRoomToHost(int ActorID)
    {
        // 部屋が開いてない場合、処理を抜ける
        if (!PhotonNetwork.room.open)
        {
            // While the room is closed, for example during the one-second window after
            // ClearInRoomPlayerData, leave requests are ignored.
            return;
        }

        if (p_Mgr.GetisMasterClient)
        {
            // The master closes the room before disconnecting the player, and this method never
            // reopens it.
            PhotonNetwork.room.open = false;
        }

        // The leaver is found by ActorID in the current player list. An unknown ID changes nothing
        // beyond closing the room.
        PhotonPlayer[] PPlayer = PhotonNetwork.playerList;
        for (int i = 0; i < PPlayer.Length; ++i)
        {
            if (PPlayer[i].ID == ActorID)
            {
                PhotonNetwork.CloseConnection(PPlayer[i]);
                break;
            }
        }
    }

    [PunRPC]
    public void SendLoadSyncToGuest()
    {
        IsBattleReady = true;
    }

    [PunRPC]
    public void QuestStart()
    {
        // Set before the check below, so it becomes true on every client that receives the RPC, in
        // a room or not.
        isMultiQuestLoadStart = true;

        if (p_Mgr.GetinRoom)
        {
            // Only clients still in a room move on to the battle scene through the game state
            // manager.
            GameManager.FinishGameState(
                                        GameManager.eDicideNextGameState.Shortcut
                                       , null
                                       , true
                                       , new GameMgrSceneStack.SceneData( "Battle", "MULTI", null )
                                       );
        }
    }

    /// <summary>
    /// The local client's slot, where None means it has not been placed.
    /// </summary>
    public enum PlayerCategory
    {
        None,
        Host,
        Guest1,
        Guest2,
        Guest3,
    }
    /// <summary>
    /// Result of a guest leaving, named after which of the original guest slots still hold real
    /// guests. It decides how many host sub entries are put back.
    /// </summary>
    private enum eToExitPuturn
    {
        None,
        HostOnly,
        HostAndGuest1,
        HostAndGuest2,
        HostAndGuest3,
        HostAndGuest12,
        HostAndGuest13,
        HostAndGuest23
    }

    /// <summary>
    /// Its four fields are streamed one by one in OnPhotonSerializeView, not as a whole object.
    /// </summary>
    [System.Serializable]
    public class InRoomData
    {
        public string RoomID;
        public string HostID;
        public string HostName;
        public int StageID;
    }
    [System.Serializable]
    public class InRoomPlayer
    {
        public string PlayerName;
        public InRoomPlayerData PlayerData;
    }
    [System.Serializable]
    public class InRoomPlayerData
    {
        public int PlayerID;
        public int ActorID;
        public int PlayerRank;
        public int Lv;
        public int HP;
        public int CharMID;
        /// <summary>
        /// Int flags with 0 meaning off. IsAllReady treats isReady 0 as not ready, and
        /// SetInRoomDisconnectPlayerData sets isDisconnect to 1.
        /// </summary>
        public int isReady;
        public int isDisconnect;
        /// <summary>
        /// 0 for a real player, and 1 or 2 for the host's sub entry made from deck entry 1 or 2.
        /// </summary>
        public int isHostSubPlayer;
        public ApiDef.t_charData TCharaData = new ApiDef.t_charData();
        /// <summary>
        /// Defaults to four entries, but OnEnable replaces the whole array with the character's own
        /// skill data.
        /// </summary>
        public ApiDef.t_skillData[] TSkillData = new ApiDef.t_skillData[4];

        public InRoomPlayerData()
        {
            // Fills every array element so a freshly built instance never holds null skill
            // entries.
            for (int i = 0; i < TSkillData.Length; ++i)
            {
                TSkillData[i] = new ApiDef.t_skillData();
            }
        }
    }
}
