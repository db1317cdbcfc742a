/*
 * Drives the host-side recruitment panel of the multiplayer screen: three pairs of toggle buttons
 * choose the search range, password use and friend-only recruiting, and a confirm action opens the
 * quest list. In each pair the disabled button marks the option currently chosen, so every handler
 * disables one button and enables the other. The search and friend choices go straight into
 * DataCommon.Data.Multi. Password use lives only in _isPassOn and reaches shared data as WatchId
 * when OnPushQuest runs. Every handler first asks the UI event manager whether input is accepted
 * and returns if it is not.
 */
using System;

using UnityEngine;
public class UIMultiContent_Host : MonoBehaviour
{
	[SerializeField]
	private UIMultiManager _mMgr;

	[SerializeField]
	private LanritecUIButton _searchAllBtn;
	[SerializeField]
	private LanritecUIButton _searchNearBtn;

	[SerializeField]
	private LanritecUIButton _passwordOnBtn;
	[SerializeField]
	private LanritecUIButton _passwordOffBtn;

	[SerializeField]
	private LanritecUIButton _friendOnBtn;
	[SerializeField]
	private LanritecUIButton _friendOffBtn;

	/// <summary>
	/// Password toggle state, read only by OnPushQuest to decide whether the input text becomes
	/// WatchId.
	/// </summary>
	private bool _isPassOn = false;

	#region INIT

	#region Unity Event Func

	private void Awake()
	{
	}

	private void Start()
	{
		// Resets to the defaults each time the panel starts: all-range search, no password, open
		// to everyone. This keeps the buttons and the shared data in step.
		_searchAllBtn.isEnabled = false;
		DataCommon.Data.Multi.IsNearSearch = false;

		_passwordOffBtn.isEnabled = false;
		_isPassOn = false;

		_friendOffBtn.isEnabled = false;
		DataCommon.Data.Multi.IsFriendOnly = false;
	}

	private void Update()
	{

	}

	#endregion


	#endregion


	#region 募集をかける

	public void OnPushQuest(UIInput input)
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		if (_isPassOn)
		{
			// Passwords shorter than four characters are refused. For example, "abc" shows the
			// dialog and leaves WatchId untouched, while "abcd" is accepted.
			if (input.value.Length < 4)
			{
				// Blocks further UI events while the dialog is open. Both dialog callbacks lift
				// the block, so closing the dialog either way unlocks the panel.
				MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
				StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_mMgr.transform.parent.gameObject, CommonDialogManager.eTitleKind.Confirm,
					LocalizeText.GetLocalizeTextFormat(eLocTextNum.MultiText36), true,
					() => { MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false; },
					() => { MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false; }, false));
				return;
			}

			DataCommon.Data.Multi.WatchId = input.value;
		}
		else
		{
			// Clears any password left from an earlier recruitment when the toggle is off.
			DataCommon.Data.Multi.WatchId = string.Empty;
		}

		// Both branches have set WatchId by the time the quest window opens.
		_mMgr.ShowWindow(UIMultiWindow.eContent.CMN_Quest);
	}

	#endregion


	#region 部屋検索

	public void OnPushBackBtn()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		// SE の再生
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

		// Passes true to ChangeContent; OnPushHostBtn in the main panel passes false to reach this
		// panel.
		_mMgr.ChangeContent(true);
	}

	public void OnPushSearchAll()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_searchAllBtn.isEnabled = false;
		_searchNearBtn.isEnabled = true;
		DataCommon.Data.Multi.IsNearSearch = false;
	}

	public void OnPushSearchNear()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_searchAllBtn.isEnabled = true;
		_searchNearBtn.isEnabled = false;
		DataCommon.Data.Multi.IsNearSearch = true;
	}

	public void OnPushPassOn()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_passwordOnBtn.isEnabled = false;
		_passwordOffBtn.isEnabled = true;
		_isPassOn = true;

		// SE の再生
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	public void OnPushPassOff()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_passwordOnBtn.isEnabled = true;
		_passwordOffBtn.isEnabled = false;
		_isPassOn = false;

		// SE の再生
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	public void OnPushFriendOnly()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_friendOnBtn.isEnabled = false;
		_friendOffBtn.isEnabled = true;
		DataCommon.Data.Multi.IsFriendOnly = true;

		// SE の再生
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	public void OnPushEvery()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		_friendOnBtn.isEnabled = true;
		_friendOffBtn.isEnabled = false;
		DataCommon.Data.Multi.IsFriendOnly = false;

		// SE の再生
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}

	#endregion
}
