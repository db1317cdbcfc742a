using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// マルチプレイのPhoton管理（シーンのタグ"PhotonManager"のオブジェクトに置く）
/// PhotonNetworkの接続・ルーム作成/入室/退室/検索を行い、Photonのコールバックをイベントで通知する
/// ルームのカスタムプロパティの名前は CustomPropertyEnum.CustomPropertyString
/// ルームの同期（タグ"RoomManager"のPhotonRoomManager）はルームに入っている間だけ有効にする
/// </summary>
public class PhotonManager : MonoBehaviour
{
	private const string _tagLog = "PhotonManager";

	/// <summary>
	/// ルームのカスタムプロパティの項目（CustomPropertyEnumの並び）
	/// </summary>
	public enum CustomPropertyColumn
	{
		RoomId = 0,			// ルームID
		WatchId,			// 相手をサーチするルームのID（合言葉）
		StageId,			// ステージ(クエスト)ID
		Latitude,			// 緯度
		Longitude,			// 経度
		IsFriendOnly,		// フレンド限定か
		HostUserID,			// ホストユーザーのID
		HostName,			// ホストユーザーの名前
		HostLevel,			// ホストユーザーのレベル
		HostCharaMID,		// ホストユーザーのキャラID
		NowInviteMode,		// 現在の招待モード
		CreateRoomTime,		// ルーム作成時間
	}

	/// <summary>
	/// 入室の結果
	/// </summary>
	public enum eJoinRoomState
	{
		None = 0,			// 入室できた・未実行
		JoinedFailed,		// 入室失敗（ルームが無い）
		isMemberFull,		// 満員
		StartingAlready,	// 既に開始している（閉じている）
	}

	/// <summary>
	/// 退室の理由
	/// </summary>
	public enum eLeaveRoomState
	{
		None = 0,			// 自分で退室・未退室
		Dissolution,		// ホストが解散した
		Kick,				// ホストに退室させられた
		DisconnectedLeave,	// 切断された
	}

	[SerializeField]
	private PhotonRoomManager _roomManager;		// ルームの同期（入室でOnEnable、退室でOnDisable）

	private const float _nearDistance = 0.05f;		// 近くのルームとみなす緯度経度の差

	public event Action EventSuccessCreateRoom;		// 部屋作成成功
	public event Action EventFailedCreateRoom;		// 部屋作成失敗
	public event Action EventJoinSuccessMyself;		// 自分が入った時
	public event Action EventJoinFailedMyself;		// 入室失敗
	public event Action EventLeaveMyself;			// 自分が抜けた時
	public event Action EventJoinGuest;				// ゲストが入った時
	public event Action EventLeaveGuest;			// ゲストが抜けた時

	/// <summary>ランダムサーチの対象にするステージと難易度</summary>
	public List<RandomStageDifficultDetail> RandumSearchStageDifficult = new List<RandomStageDifficultDetail>();

	private eJoinRoomState _joinRoomState = eJoinRoomState.None;
	private eLeaveRoomState _leaveRoomState = eLeaveRoomState.None;
	private bool _isRandumSearchNow = false;
	private int _randomSearchIndex = 0;
	private bool _leaveByMyself = false;
	private float _latitude = 0.0f;		// 端末の位置（位置情報は端末の機能で、取れなければ0）
	private float _longitude = 0.0f;

	public bool GetinLoby { get { return PhotonNetwork.insideLobby; } }
	public bool GetinRoom { get { return PhotonNetwork.inRoom; } }
	public bool GetisMasterClient { get { return PhotonNetwork.isMasterClient; } }
	public int GetinRoomPlayerCnt { get { return PhotonNetwork.playerList.Length; } }
	/// <summary>ルームのプレイヤー（入室順）</summary>
	public PhotonPlayer[] GetinRoomPlayerList { get { return PhotonNetwork.playerList.OrderBy(p => p.ID).ToArray(); } }
	public eJoinRoomState JoinRoomState { get { return _joinRoomState; } }
	public eLeaveRoomState LeaveRoomState { get { return _leaveRoomState; } }
	public bool isRandumSearchNow { get { return _isRandumSearchNow; } }

	#region 接続
	/// <summary>
	/// Photonに接続する（ロビーに入る）
	/// </summary>
	public void PhotonNetworkConnect(string gameVersion)
	{
		if (PhotonNetwork.connected) {
			return;
		}
		PhotonNetwork.playerName = DataUserInfo.Data.User.Name;
		PhotonNetwork.player.userId = DataUserInfo.Data.User.Id.ToString();
		PhotonNetwork.ConnectUsingSettings(gameVersion);
	}

	/// <summary>
	/// Photonから切断する
	/// </summary>
	public void PhotonNetworkDisconnect()
	{
		_isRandumSearchNow = false;
		_leaveByMyself = true;
		PhotonNetwork.Disconnect();
	}
	#endregion

	#region ルーム
	/// <summary>
	/// ルームを作成する（ルーム名はAPIで取得したルームID）
	/// </summary>
	public void CreateRoom(int questId, bool isNear, string watchId, bool isFriendOnly)
	{
		Hashtable prop = new Hashtable();
		prop[CustomPropertyColumn.RoomId.CustomPropertyString()] = DataOnline.Data.RoomID;
		prop[CustomPropertyColumn.WatchId.CustomPropertyString()] = watchId ?? string.Empty;
		prop[CustomPropertyColumn.StageId.CustomPropertyString()] = questId;
		prop[CustomPropertyColumn.Latitude.CustomPropertyString()] = isNear ? _latitude : 0.0f;
		prop[CustomPropertyColumn.Longitude.CustomPropertyString()] = isNear ? _longitude : 0.0f;
		prop[CustomPropertyColumn.IsFriendOnly.CustomPropertyString()] = isFriendOnly;
		prop[CustomPropertyColumn.HostUserID.CustomPropertyString()] = DataUserInfo.Data.User.Id.ToString();
		prop[CustomPropertyColumn.HostName.CustomPropertyString()] = DataUserInfo.Data.User.Name;
		prop[CustomPropertyColumn.HostLevel.CustomPropertyString()] = DataUserInfo.Data.User.Level;
		prop[CustomPropertyColumn.HostCharaMID.CustomPropertyString()] = DataUserInfo.Data.User.bbs_m_char_id;
		prop[CustomPropertyColumn.NowInviteMode.CustomPropertyString()] = "true";
		prop[CustomPropertyColumn.CreateRoomTime.CustomPropertyString()] = (int)(LanritecApi.GetNowTimeConvServer() / 1000);

		RoomOptions options = new RoomOptions();
		options.maxPlayers = (byte)Define.MULTI_MAXPLAYER_NUM;
		options.isVisible = true;
		options.isOpen = true;
		options.customRoomProperties = prop;
		options.customRoomPropertiesForLobby = prop.Keys.Select(k => k.ToString()).ToArray();

		_leaveRoomState = eLeaveRoomState.None;
		_leaveByMyself = false;
		PhotonNetwork.CreateRoom(DataOnline.Data.RoomID, options, TypedLobby.Default);
	}

	/// <summary>
	/// ルームに入る
	/// </summary>
	public void JoinRoom(string roomId)
	{
		_joinRoomState = eJoinRoomState.None;
		_leaveRoomState = eLeaveRoomState.None;
		_leaveByMyself = false;
		PhotonNetwork.JoinRoom(roomId);
	}

	/// <summary>
	/// ルームから出る
	/// </summary>
	public void LeaveRoom()
	{
		_leaveByMyself = true;
		PhotonNetwork.LeaveRoom();
	}

	/// <summary>
	/// ランダムサーチ：対象ステージのルームに順に入室を試みる
	/// </summary>
	public void SearchJoinRandomRoom(string watchId)
	{
		_isRandumSearchNow = true;
		_randomSearchIndex = 0;
		TryJoinRandom();
	}

	/// <summary>
	/// ランダムサーチをやめる
	/// </summary>
	public void ChancelSearchJoinRandomRoom()
	{
		_isRandumSearchNow = false;
	}

	/// <summary>
	/// 招待モードを変える（ホストのみ）
	/// </summary>
	public void ChangeCutomProperties(string inviteMode)
	{
		if (!PhotonNetwork.isMasterClient || PhotonNetwork.room == null) {
			return;
		}
		Hashtable prop = new Hashtable();
		prop[CustomPropertyColumn.NowInviteMode.CustomPropertyString()] = inviteMode;
		PhotonNetwork.room.SetCustomProperties(prop);
	}
	#endregion

	#region ルーム一覧
	/// <summary>近くのルーム（位置情報が近いもの）</summary>
	public List<RoomInfo> GetRoomListFromGSP(string watchId)
	{
		return GetOpenRooms().FindAll(r =>
			Mathf.Abs(GetFloat(r, CustomPropertyColumn.Latitude) - _latitude) <= _nearDistance
			&& Mathf.Abs(GetFloat(r, CustomPropertyColumn.Longitude) - _longitude) <= _nearDistance);
	}

	/// <summary>フレンド限定のルーム（ホストがフレンドのもの）</summary>
	public List<RoomInfo> GetRoomListFromFriend(string watchId)
	{
		HashSet<string> friends = new HashSet<string>();
		foreach (ApiDef.help_userData f in DataUserInfo.Data.Friends) {
			friends.Add(f.profile_data.UserId.ToString());
		}
		return GetOpenRooms().FindAll(r => friends.Contains(GetString(r, CustomPropertyColumn.HostUserID)));
	}

	/// <summary>合言葉が一致するルーム</summary>
	public List<RoomInfo> GetRoomListFromWatchID(string watchId)
	{
		return GetOpenRooms().FindAll(r => GetString(r, CustomPropertyColumn.WatchId) == (watchId ?? string.Empty));
	}

	private List<RoomInfo> GetOpenRooms()
	{
		return PhotonNetwork.GetRoomList().Where(r => r.open && r.playerCount < r.maxPlayers).ToList();
	}

	private static string GetString(RoomInfo r, CustomPropertyColumn col)
	{
		object v = r.customProperties[col.CustomPropertyString()];
		return v == null ? string.Empty : v.ToString();
	}

	private static float GetFloat(RoomInfo r, CustomPropertyColumn col)
	{
		object v = r.customProperties[col.CustomPropertyString()];
		return v == null ? 0.0f : Convert.ToSingle(v);
	}
	#endregion

	private void TryJoinRandom()
	{
		if (!_isRandumSearchNow) {
			return;
		}
		if (_randomSearchIndex >= RandumSearchStageDifficult.Count) {
			_isRandumSearchNow = false;
			_joinRoomState = eJoinRoomState.JoinedFailed;
			if (EventJoinFailedMyself != null) EventJoinFailedMyself();
			return;
		}
		Hashtable expected = new Hashtable();
		expected[CustomPropertyColumn.StageId.CustomPropertyString()] = RandumSearchStageDifficult[_randomSearchIndex].stage_num;
		_randomSearchIndex++;
		PhotonNetwork.JoinRandomRoom(expected, 0);
	}

	#region Photonコールバック
	void OnJoinedLobby()
	{
		LanritecDebug.Log("ロビー入室", _tagLog);
	}

	void OnCreatedRoom()
	{
		LanritecDebug.Log("ルーム作成: " + DataOnline.Data.RoomID, _tagLog);
		if (EventSuccessCreateRoom != null) EventSuccessCreateRoom();
	}

	void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		LanritecDebug.LogWarning("ルーム作成失敗", _tagLog);
		if (EventFailedCreateRoom != null) EventFailedCreateRoom();
	}

	void OnJoinedRoom()
	{
		_isRandumSearchNow = false;
		_joinRoomState = eJoinRoomState.None;
		_roomManager.gameObject.SetActive(true);
		DataOnline.Data.RoomID = PhotonNetwork.room.name;
		if (EventJoinSuccessMyself != null) EventJoinSuccessMyself();
	}

	void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		short code = (codeAndMsg != null && codeAndMsg.Length > 0 && codeAndMsg[0] is short) ? (short)codeAndMsg[0] : (short)0;
		switch (code) {
		case 32765:	_joinRoomState = eJoinRoomState.isMemberFull;		break;
		case 32764:	_joinRoomState = eJoinRoomState.StartingAlready;	break;
		default:	_joinRoomState = eJoinRoomState.JoinedFailed;		break;
		}
		LanritecDebug.LogWarning("入室失敗: " + _joinRoomState, _tagLog);
		if (EventJoinFailedMyself != null) EventJoinFailedMyself();
	}

	void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		TryJoinRandom();
	}

	void OnLeftRoom()
	{
		if (!_leaveByMyself && _leaveRoomState == eLeaveRoomState.None) {
			_leaveRoomState = eLeaveRoomState.Kick;
		}
		_leaveByMyself = false;
		_roomManager.gameObject.SetActive(false);
		if (EventLeaveMyself != null) EventLeaveMyself();
	}

	void OnDisconnectedFromPhoton()
	{
		_roomManager.gameObject.SetActive(false);
		if (!_leaveByMyself) {
			_leaveRoomState = eLeaveRoomState.DisconnectedLeave;
			if (EventLeaveMyself != null) EventLeaveMyself();
		}
		_leaveByMyself = false;
	}

	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if (EventJoinGuest != null) EventJoinGuest();
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if (EventLeaveGuest != null) EventLeaveGuest();
	}

	void OnMasterClientSwitched(PhotonPlayer newMaster)
	{
		// ホストが抜けたら解散
		_leaveRoomState = eLeaveRoomState.Dissolution;
		_leaveByMyself = true;
		PhotonNetwork.LeaveRoom();
	}
	#endregion
}
