/*
 * Mission screen: it splits DataMission's missions into daily, main and event lists and rebuilds a
 * grid of UIMissionItem rows for the selected tab. It also claims rewards and jumps to a mission's
 * scene. UpdateList refreshes the lists and the tab badges. ChangeTab replaces the rows, sorts
 * them with MissionSort, and enables claim-all when a row is claimable. _currentKind tells the tab
 * handlers, RenewMissions and ApiMissionGet which list to redraw. The event tab stores Campaign,
 * not Event. Seen flags live in MissionShowFlgPrefs, which Awake creates before the rows use it in
 * Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ApiDef;

/// <summary>
/// ミッション項目（UIMissionItem）を管理するクラス
/// </summary>
public class UIMissionManager : MonoBehaviour
{
	/// <summary>
	/// Key under which the per-mission seen flags are stored in player prefs.
	/// </summary>
	public const string MSN_SHOWFLG_PREFSKEY = "MsnShow";
	
	/// <summary>
	/// The kind values 1, 2 and 4 that UpdateList checks equal Daily, Main and Event here, while
	/// the event tab is tracked as Campaign (3).
	/// </summary>
	public enum eMissionKind
	{
		Total = 0,		//全て
		Daily,			//デイリー
		Main,			//メイン
		Campaign,		//キャンペーン
		Event,			//イベント
		MaxCount
	}
	
	[SerializeField]
	private GameObject _missionItemPref;
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private UIScrollView _scroll;
	[SerializeField]
	private LanritecUIButton _allGetBtn;
	[SerializeField]
	private UILabel _allGetLabel;
	[SerializeField]
	private GameObject _receiveWindowPref;
	[SerializeField]
	private GameObject _noMissionLabel;
	[SerializeField]
	private GameObject _root;

	//--- タブ
	[SerializeField, Header("--- タブ ---")]
	private LanritecUIButton _dailyTab;
	[SerializeField]
	private UISprite _dailySelect;
	[SerializeField]
	private GameObject _dailyPoti;
	[SerializeField]
	private LanritecUIButton _mainTab;
	[SerializeField]
	private UISprite _mainSelect;
	[SerializeField]
	private GameObject _mainPoti;
	[SerializeField]
	private LanritecUIButton _eventTab;
	[SerializeField]
	private UISprite _eventTabLabel;
	[SerializeField]
	private UISprite _eventSelect;
	[SerializeField]
	private UISprite _eventPotiandLock;

	
	/// <summary>
	/// Holds one seen bit per mission ID; items set the bits and ChangeTab saves them.
	/// </summary>
	public PlayerPrefsBitFlag MissionShowFlgPrefs;
	
	
	private readonly string _tagLog = "UIMissionMgr";
	private readonly string SPRNAME_EVENTOFF = "box_midashi_txt_emission03";
	private readonly string SPRNAME_EVENTON = "box_midashi_txt_emission01";
	private readonly string SPRNAME_POTI = "icon_akamaru";
	private readonly string SPRNAME_LOCK = "icon_kagi";
	
	
	private eMissionKind _currentKind = eMissionKind.Daily;
	private List<missionData> MissionList_Daily = new List<missionData>();
	private List<missionData> MissionList_Main = new List<missionData>();
	private List<missionData> MissionList_Event = new List<missionData>();
	

	void Awake()
	{
		// Created in Awake so it already exists when Start builds the item rows that read it.
		MissionShowFlgPrefs = new PlayerPrefsBitFlag(MSN_SHOWFLG_PREFSKEY);
	}
	
	// Use this for initialization
	void Start ()
	{
		_dailyTab.isEnabled = true;
		_mainTab.isEnabled = true;
		_allGetLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText3);
		
		// Sets the grid's row order used by Reposition.
		_grid.onCustomSort = MissionSort;
		
		// Must run before ChangeTab, because the tab lists start empty.
		UpdateList();
		_noMissionLabel.GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MissionText3);
		
		_currentKind = eMissionKind.Daily;
		ChangeTab(MissionList_Daily, false);
		_dailySelect.alpha = 1f;
		_mainSelect.alpha = 0f;
		_eventSelect.alpha = 0f;
		
		
		if (DataUserInfo.Data.StartTutorialFlag.mission)
			StartCoroutine(CrTutorial9751());
	}
	
	// Update is called once per frame
	void Update ()
	{
		MetaSceneManager.SyvoraUIEvtMgr.UpdateCheckBackkey();
	}
	
	/// <summary>
	/// ミッションチュートリアルプラン1
	/// </summary>
	/// <returns></returns>
	private IEnumerator CrTutorial9751()
	{
		// UI events stay blocked while the story loads and the tutorial progress is saved.
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		
		yield return GameManager.Instance.StartCoroutine(StoryBase.WaitAvailable());
		
		Loading.StartConnecting();
		
		StoryBase.CreateStory();
		yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData((int)eStroyNum.Story_9751));
		
		yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(Api_23002_TutorialSave.eTutArg.Mission));
		
		Loading.FinishConnecting();

		StoryBase.SetUIObjectParent(_root);
		// The story is started but not awaited, so UI events are allowed again as soon as it
		// begins.
		GameManager.Instance.StartCoroutine(StoryBase.CrStartStory((int)eStroyNum.Story_9751, null));
		
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
	}
	
	public int MissionSort(Transform a, Transform b)
	{
		// Compares b to a to sort by Priority from highest to lowest; 1000.4 comes before 500.2,
		// and on a tie mission ID 3 comes before ID 7.
		int idx = b.GetComponent<UIMissionItem>().Priority.CompareTo(a.GetComponent<UIMissionItem>().Priority);
		if (idx == 0) 
			idx = a.GetComponent<UIMissionItem>().MissionID.CompareTo(b.GetComponent<UIMissionItem>().MissionID);
		
		return idx;
	}
	
	private void ChangeTab(List<missionData> missionList, bool keepPos)
	{
		float allScrollVal = 0f;
		// The scrollbar value is read before the rows are destroyed; without keepPos it stays 0
		// and the list returns to the top.
		if (keepPos)
		{
			allScrollVal = _scroll.verticalScrollBar.value;
		}
		
		foreach(Transform child in _grid.transform)
		{
			// Destroy takes effect only at the end of the frame, so DetachChildren is needed to
			// take the old rows off the grid now.
			Destroy(child.gameObject);
		}
		
		// Without this, Reposition and childCount below would still count the rows being
		// destroyed.
		_grid.transform.DetachChildren();
		
		// An empty list shows the empty label and disables claim-all, then returns without laying
		// out the grid.
		if (missionList.Count == 0)
		{
			_noMissionLabel.SetActive(true);
			_allGetBtn.isEnabled = false;
			return;
		}
		
		bool neoExists = false;
		bool rcvExists = false;
		foreach (var i in missionList)
		{
			// Missions whose reward is already claimed get no row, so a non-empty list can still
			// produce zero rows.
			if (i.get_reward == 1)
				continue;
			
			GameObject obj = NGUITools.AddChild(_grid.gameObject, _missionItemPref);
			// Init returns true when the mission is new and marks it as seen in
			// MissionShowFlgPrefs.
			bool neo = obj.GetComponent<UIMissionItem>().Init(i, this);
			if (neo)
				neoExists = true;
			
			if (i.reached == 1)
				rcvExists = true;
		}
		
		_grid.Reposition();
		
		// Restores the saved scroll value after the new rows are laid out.
		_scroll.verticalScrollBar.value = allScrollVal;
		
		
		if (_grid.transform.childCount == 0)
		{
			_noMissionLabel.SetActive(true);
		}
		else
		{
			_noMissionLabel.SetActive(false);
			
			if (neoExists)
			{
				// The seen flags are written only when this rebuild marked at least one mission.
				MissionShowFlgPrefs.SaveBitFlags();
			}
			
			// Claim-all is enabled only if a shown mission is reached and not yet claimed.
			_allGetBtn.isEnabled = rcvExists;
		}
	}
	
	/// <summary>
	/// Fetches the missions again and redraws the open tab, keeping the scroll position. Being
	/// static, it finds the manager through the "UIManager" tag and does nothing if that tag or the
	/// component is missing.
	/// </summary>
	public static IEnumerator RenewMissions()
	{
		GameObject obj = GameObject.FindGameObjectWithTag("UIManager");
		if (obj != null)
		{
			UIMissionManager mgr = obj.GetComponent<UIMissionManager>();
			if (mgr != null)
			{
				yield return GameManager.Instance.StartCoroutine(MissionPrePost.ApiMissionTop());
				mgr.UpdateList();
				switch (mgr._currentKind)
				{
				case eMissionKind.Daily:
					mgr.ChangeTab(mgr.MissionList_Daily, true);break;
				case eMissionKind.Main:
					mgr.ChangeTab(mgr.MissionList_Main, true);break;
				case eMissionKind.Campaign:
					mgr.ChangeTab(mgr.MissionList_Event, true);break;
				}
			}
		}
	}
	
	private void UpdateList()
	{
		MissionList_Daily.Clear();
		MissionList_Main.Clear();
		MissionList_Event.Clear();
		// Missions of any other kind go into none of the lists.
		foreach (var i in DataMission.Data.MissionList)
		{
			switch (i.kind)
			{
			case 1:  MissionList_Daily.Add(i); break;
			case 2:  MissionList_Main.Add(i); break;
			case 4:  MissionList_Event.Add(i); break;
			}
		}
		
		// MissionPoti is indexed by kind number, so these use kinds 1 and 2.
		_dailyPoti.SetActive(DataMission.Data.MissionPoti[1]);
		_mainPoti.SetActive(DataMission.Data.MissionPoti[2]);
		
		// With no event missions the event tab is disabled and shows a lock; otherwise its badge
		// follows MissionPoti[4].
		if (MissionList_Event.Count == 0)
		{
			_eventTab.isEnabled = false;
			_eventSelect.gameObject.SetActive(false);
			_eventPotiandLock.spriteName = SPRNAME_LOCK;
			_eventPotiandLock.gameObject.SetActive(true);
			_eventTabLabel.spriteName = SPRNAME_EVENTOFF;
		}
		else
		{
			_eventTab.isEnabled = true;
			_eventSelect.gameObject.SetActive(true);
			_eventPotiandLock.spriteName = SPRNAME_POTI;
			_eventPotiandLock.gameObject.SetActive(DataMission.Data.MissionPoti[4]);
			_eventTabLabel.spriteName = SPRNAME_EVENTON;
		}
	}
	
	public void OnPushTab_Daily()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		_currentKind = eMissionKind.Daily;
		ChangeTab(MissionList_Daily, false);
		_dailySelect.alpha = 1f;
		_mainSelect.alpha = 0f;
		_eventSelect.alpha = 0f;
		
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}
	
	public void OnPushTab_Main()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		_currentKind = eMissionKind.Main;
		ChangeTab(MissionList_Main, false);
		_dailySelect.alpha = 0f;
		_mainSelect.alpha = 1f;
		_eventSelect.alpha = 0f;
		
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}
	
	public void OnPushTab_Event()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		_currentKind = eMissionKind.Campaign;
		ChangeTab(MissionList_Event, false);
		_dailySelect.alpha = 0f;
		_mainSelect.alpha = 0f;
		_eventSelect.alpha = 1f;
		
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}
	
	public void ReceiveReward(int missionId)
	{
		// This path has no acceptability check of its own; UIMissionItem.OnPushReceive checks
		// before calling it.
		StartCoroutine(ApiMissionGet(missionId));
	}
	
	public void AllReceiveReward()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		// Passes 0 in place of a mission ID for the claim-all request.
		StartCoroutine(ApiMissionGet(0));
	}
	
	private IEnumerator ApiMissionGet(int _missionId)
	{
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		
		var cr = Api_21002_MissionGet.CrApiComm(_missionId);
		yield return GameManager.Instance.StartCoroutine(cr);
		// The response is read from Current after the coroutine finishes, which holds its last
		// yielded value.
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		
		eLocTextNum text = eLocTextNum.CommonErr1;
		switch (res.HandlingCode)
		{
		// On success the receive window is shown, then the lists are rebuilt and the current tab
		// is redrawn from the top.
		case 0:

			GameObject obj = NGUITools.AddChild(_root, _receiveWindowPref);
			obj.GetComponent<UIMissionReceiveWindow>().Init(DataMission.Data.ReceivePresents);
			
			UpdateList();
			switch (_currentKind)
			{
			case eMissionKind.Daily:
				ChangeTab(MissionList_Daily, false); break;
			case eMissionKind.Main:
				ChangeTab(MissionList_Main, false); break;
			case eMissionKind.Campaign:
				ChangeTab(MissionList_Event, false); break;
			}
			
			yield break;

		// The known error codes pick a message; any other code is only logged, and no dialog is
		// shown.
		case 21002001:
			text = eLocTextNum.MissionErr1;
			break;
			
		case 21002002:
			text = eLocTextNum.MissionErr2;
			break;
			
		default:
			LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
			yield break;
		}
		
		yield return GameManager.Instance.StartCoroutine(LanritecErrorEvent.Instance.CrErrorReset(LocalizeText.GetLocalizeTextFormat(text)));
	}
	
	
	public void ChallengeMission(m_sceneData mScene)
	{
		// A mission with an empty scene does nothing.
		if (!string.IsNullOrEmpty(mScene.scene))
		{
			MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
			GameManager.FinishGameStateShortcut(new GameMgrSceneStack.SceneData(), false, mScene);
			
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		}
	}
	
	public void OnPushBack()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
			return;
		
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		// Leaves by popping the scene stack.
		GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop, null, true, null, false);
	}
}
