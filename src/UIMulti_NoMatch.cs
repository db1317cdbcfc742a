/*
 * Offers search options after a failed search. The password and friend-only pairs each show the
 * current choice by disabling the selected button. The friend setting is stored in
 * DataCommon.Data.Multi.IsFriendOnly. OnEnable restores both pairs from DataCommon.Data.Multi,
 * with password mode on when WatchId is non-empty. Reload checks the password, saves WatchId and
 * switches to the search panel. Random search switches to matching and starts the search.
 */
using UnityEngine;
using Def;
using static CharacterIllustration;
using static CharaAttribute;

/// <summary>
/// ルームが検索で見つからなかった時の画面.
/// </summary>
public class UIMulti_NoMatch : UIMulti_ContentBase {

	[SerializeField]
	private UIInput 		_input;
	[SerializeField]
	private LanritecUIButton 	_passwordOnBtn;
	[SerializeField]
	private LanritecUIButton 	_passwordOffBtn;
	[SerializeField]
	private LanritecUIButton 	_friendOnBtn;
	[SerializeField] 
	private LanritecUIButton 	_friendOffBtn;

	[SerializeField] private UILabel _header;
	[SerializeField] private UILabel _subHeader;

	private void OnEnable() {
		SetMemberLimit( DataCommon.Data.Multi.IsFriendOnly);
		if( !string.IsNullOrEmpty( DataCommon.Data.Multi.WatchId)) {
			_input.value = DataCommon.Data.Multi.WatchId;
			SetPass( true);
		} else {
			_input.value = string.Empty;
			SetPass( false);
		}
	}

	public override void Init() {
		_header.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText31);
		_subHeader.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText35);
	}

	/// <summary>
	/// パスワード有ボタン.
	/// </summary>
	public void OnPushPassOn() {
		if( !_window.SyvoraUIEvtMgr.IsUIEventAcceptable( true)) {
			return;
		}
		SetPass( true);
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary>
	/// パスワード無ボタン.
	/// </summary>
	public void OnPushPassOff() {
		if( !_window.SyvoraUIEvtMgr.IsUIEventAcceptable( true)) {
			return;
		}
		SetPass( false);
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary>
	/// パスワードボタンのアクティブをセットする.
	/// </summary>
	private void SetPass( bool isOn) {
		// With isOn true, the On button is disabled and Off is enabled. OnPushReload reads
		// password mode from this state.
		_passwordOnBtn.isEnabled = !isOn;
		_passwordOffBtn.isEnabled = isOn;
	}

	/// <summary>
	/// フレンドシップのみ.
	/// </summary>
	public void OnPushFriendOnly() {
		if( !_window.SyvoraUIEvtMgr.IsUIEventAcceptable( true)) {
			return;
		}
		SetMemberLimit(true);
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary>
	/// フレンドシップ指定無.
	/// </summary>
	public void OnPushEvery() {
		if( !_window.SyvoraUIEvtMgr.IsUIEventAcceptable( true)) {
			return;
		}
		SetMemberLimit(false);
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary>
	/// ボタンのアクティブ画とフレンドシップ制限.
	/// </summary>
	private void SetMemberLimit( bool isFriendOnly) {
		_friendOnBtn.isEnabled = !isFriendOnly;
		_friendOffBtn.isEnabled = isFriendOnly;
		
		// Unlike SetPass, this also stores the choice in shared multiplayer data.
		DataCommon.Data.Multi.IsFriendOnly = isFriendOnly;
	}
	
	/// <summary>
	/// 再読み込み ボタン.
	/// </summary>
	public void OnPushReload() {
		if( !_window.SyvoraUIEvtMgr.IsUIEventAcceptable( true)) {
			return;
		}
		// The reject flag is cleared here. It is set again only while the short-password dialog is
		// open, and either dialog callback clears it.
		_window.SyvoraUIEvtMgr.UIEventReject = false;
		//あいことばありを検索してたら、行う.
		if( !_passwordOnBtn.isEnabled) {
			
			// Password mode requires at least 4 characters. For example, "abc" (length 3) shows
			// the dialog, while "abcd" is saved as WatchId.
			if( _input.value.Length < 4) {
				_window.SyvoraUIEvtMgr.UIEventReject = true;
				StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_mMgr.transform.parent.gameObject, 
				                                                               CommonDialogManager.eTitleKind.Multi_Confirm,
				                                                               LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText36),
				                                                               true, 
				                                                               () => {
					_window.SyvoraUIEvtMgr.UIEventReject = false;
				},
				                                                                         () => {
					_window.SyvoraUIEvtMgr.UIEventReject = false;
				}));
				return;
			}
			DataCommon.Data.Multi.WatchId = _input.value;
			
		} else {
			// Without password mode, any saved WatchId is cleared, so the next OnEnable starts
			// with password mode off.
			DataCommon.Data.Multi.WatchId = string.Empty;
		}
		
		_window.UpdateContents(UIMultiWindow.eContent.GST_Search, true);
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}


	/// <summary>
	/// ランダムマッチするボタン.
	/// </summary>
	public void OnPushRandomSeach() {
		if( !_window.SyvoraUIEvtMgr.IsUIEventAcceptable( true)) {
			return;
		}
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

		// The panel switches without a tween, before the random search starts.
		_window.UpdateContents(UIMultiWindow.eContent.GST_Matching, false);

		_mMgr.Ph_RandomSearch();
	}
}
