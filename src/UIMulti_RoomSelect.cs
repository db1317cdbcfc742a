/*
 * Room search content for multiplayer guests. It lists rooms from the window's room list and keeps
 * two toggle pairs, one for searching by an entered id and one for friend-only matching, both
 * mirrored into DataCommon.Data.Multi. Each time it is enabled, it restores both toggles from the
 * stored settings and rebuilds the list; a missing or empty list switches the window to the
 * no-match content. Reload checks the entered id and moves to the search content, while random
 * search and item presses pass on to the manager's search and join calls.
 */
using UnityEngine;

public class UIMulti_RoomSelect : UIMulti_ContentBase
{
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private GameObject _roomItemPref;

	[SerializeField]
	private UIInput _input;

	[SerializeField]
	private LanritecUIButton _passwordOnBtn;
	[SerializeField]
	private LanritecUIButton _passwordOffBtn;
	[SerializeField]
	private LanritecUIButton _friendOnBtn;
	[SerializeField]
	private LanritecUIButton _friendOffBtn;

	private bool _isPassOn = false;
	private bool _isPlaySE = true;

	private void OnEnable()
	{
		//ルーム一覧の更新
		SetMemberLimit(DataCommon.Data.Multi.IsFriendOnly);
		// A stored watch id reopens the screen in id-search mode with that id filled in.
		if (!string.IsNullOrEmpty(DataCommon.Data.Multi.WatchId))
		{
			_input.value = DataCommon.Data.Multi.WatchId;
			SetPass(true);
		}
		else
		{
			_input.value = string.Empty;
			SetPass(false);
		}
		ReloadList();
	}

	public override void Init()
	{
	}

	/// <summary>
	/// リロードボタンを押した時の対応
	/// </summary>
	public void OnPushReload()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}
		
		//入力した場合
		if (!_passwordOnBtn.isEnabled)
		{
			// Ids shorter than 4 characters show a message, and input stays locked until either
			// dialog callback unlocks it.
			if(_input.value.Length < 4)
			{
				_window.SyvoraUIEvtMgr.UIEventReject = true;
				StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_mMgr.transform.parent.gameObject
					, CommonDialogManager.eTitleKind.Multi_Confirm
					, LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText36)
					, true
					, () => { _window.SyvoraUIEvtMgr.UIEventReject = false; }
					, () => { _window.SyvoraUIEvtMgr.UIEventReject = false; }
					, false));
				return;
			}

			DataCommon.Data.Multi.WatchId = _input.value;
		}
		//入力しない場合は全検索
		else
		{
			DataCommon.Data.Multi.WatchId = string.Empty;
		}
		// Both paths go to the search content; an empty WatchId means all rooms are searched.
		_window.UpdateContents(UIMultiWindow.eContent.GST_Search, true);
		
		if(_isPlaySE)
		{
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		}
		_isPlaySE = true;
	}

	/// <summary>
	/// リスト再取得
	/// </summary>
	private void ReloadList()
	{
		// Input is unlocked each time the list is rebuilt.
		_window.SyvoraUIEvtMgr.UIEventReject = false;
		
		//子孫の洗い替え
		foreach (Transform trans in _grid.transform)
		{
			Destroy(trans.gameObject);
		}
		// Detaching right away keeps the Destroy-pending items out of Reposition and the
		// childCount check below.
		_grid.transform.DetachChildren();

		//Nullチェック
		if (_window.RoomList == null)
		{
			_window.UpdateContents(UIMultiWindow.eContent.GST_NoMatch, true);
			return;
		}

		//子を生成
		UIMultiItem_Room item;
		foreach (RoomInfo info in _window.RoomList)
		{
			item = NGUITools.AddChild(_grid.gameObject, _roomItemPref).GetComponent<UIMultiItem_Room>();
			item.Init(info, this, _window);
		}

		//ソートしなおし
		_grid.Reposition();

		// A room list that is present but empty also leads to the no-match content.
		if (_grid.transform.childCount == 0)
		{
			_window.UpdateContents(UIMultiWindow.eContent.GST_NoMatch, true);
			return;
		}
		return;
	}

	/// <summary>
	/// マッチングへ移行 
	/// </summary>
	public void OnPushRandomSeach()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		_window.UpdateContents(UIMultiWindow.eContent.GST_Matching, true);

		//検索要求
		_mMgr.Ph_RandomSearch();
	}

	/// <summary>
	/// リストの項目が押された時の対応
	/// </summary>
	/// <param name="roomID">押された部屋のID</param>
	/// <param name="act">一瞬で終わる演出を終え遷移するための関数</param>
	public void PushItem(string roomID, System.Action act)
	{
		_mMgr.Ph_JoinRoom(roomID, act);
	}

	/// <summary>
	/// 決定ボタン or リストの要素が押された時の対応
	/// </summary>
	/// <param name="questDat">表示したいクエストのデータ</param>
	/// <param name="act">パーティシーンに遷移するための動作</param>
	public void PushQuestInfo(ApiDef.t_questData questDat, System.Action act)
	{
		StartCoroutine(_window.CrShowQuestInfo(questDat, act));
	}

	public void OnPushPassOn()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		SetPass(true);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	public void OnPushPassOff()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		SetPass(false);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	private void SetPass(bool inOn)
	{
		// The active side of each pair is disabled so it cannot be pressed again; SetMemberLimit
		// does the same for the friend pair and also stores the choice.
		_passwordOnBtn.isEnabled = !inOn;
		_passwordOffBtn.isEnabled = inOn;
		_isPassOn = inOn;
	}


	public void OnPushFriendOnly()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		SetMemberLimit(true);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	public void OnPushEvery()
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		SetMemberLimit(false);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	private void SetMemberLimit(bool isFriendOnly)
	{
		_friendOnBtn.isEnabled = !isFriendOnly;
		_friendOffBtn.isEnabled = isFriendOnly;
		DataCommon.Data.Multi.IsFriendOnly = isFriendOnly;
	}
}
