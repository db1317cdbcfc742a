/*
 * Shows one of four content panels at a time (quest list, quest info, helper selection and party
 * setup) and switches between them with a close tween followed by an open tween. UpdateContents
 * records the target panel and a callback. OnFinishTween_Close hides the other panels.
 * OnFinishTween_Open shows the target, resizes the backdrop, commits _currentContent and runs the
 * callback. Init sets up a normal quest that opens on the list, while InitExtra clears TStageData
 * and opens on helper selection; the rest of the class reads a null TStageData as extra-quest
 * mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIQuestWindow : SnkpPopWindow
{
	// ウィンドウのコンテンツ
	private GameObject _questSelectObj;				
	private GameObject _questInfoObj;					
	private GameObject _helperSelectObj;
	private GameObject _partySelectObj;
	/// <summary>
	/// Set when the party panel opens and cleared when the close button leaves the party panel for
	/// quest info. While it is set, the close button on the helper panel returns to party instead
	/// of quest info.
	/// </summary>
	private bool _fromParty;
	
	[CheckOnly][SerializeField] public eContent _currentContent = eContent.Non;// 現在表示中のコンテンツ
	private eContent _nextContent = eContent.Non;		// 遷移先コンテンツ

	public enum eContent {
		Non = 0,
		Quest,
		QuestInfo,
		Helper,
		Party,
	}
	
	public ApiDef.t_stageData TStageData;
	public ApiDef.t_questData CurrentQuestData;

	[SerializeField] private UISprite _back;
	/// <summary>
	/// Stored by UpdateContents and run by OnFinishTween_Open. It stays stored after running until
	/// the next UpdateContents replaces it.
	/// </summary>
	private System.Action _finTweenAct;
	
	[SerializeField] private GameObject _sutaminaWdwPrefab;


	/* 定数 */
	private readonly int WDWHEIGHT_NML	= 558;
	/// <summary>
	/// Backdrop height used only for the party panel; every other panel uses WDWHEIGHT_NML.
	/// </summary>
	private readonly int WDWHEIGHT_PTY	= 630;

	public SyvoraUIEventMgr SyvoraUIEvtMgr{get{ return _syvoraUIEventMgr; } }
	

	/**
	 * ウィンドウ初期化
	 */
	protected override void InitWindow()
	{
		// コンテンツオブジェクトの取得
		_questSelectObj = _transformPopwindow.Find("Contents/QuestSelect").gameObject;
		_questInfoObj = _transformPopwindow.Find("Contents/QuestInfo").gameObject;
		_helperSelectObj = _transformPopwindow.Find("Contents/HelperSelect").gameObject;
		_partySelectObj = _transformPopwindow.Find("Contents/PartySelect").gameObject;

		// InitWindow branches on TStageData, so Init or InitExtra has to have set it first. In
		// extra mode only the helper and party panels are initialised here.
		if(TStageData!=null){
			// 通常クエストの場合
			DataCommon.Data.Quest.ExtraQuestData = null;
			_questSelectObj.GetComponent<UIQuest_Quest>().Init(this);
			_questInfoObj.GetComponent<UIQuest_Info>().Init(this);
			_helperSelectObj.GetComponent<UIQuest_Helper>().Init(this);
			_partySelectObj.GetComponent<UIQuest_Party>().Init(this);
		}else{
			// エキストラクエストの場合
			_helperSelectObj.GetComponent<UIQuest_Helper>().Init(this);
			_partySelectObj.GetComponent<UIQuest_Party>().Init(this);
		}
	}
	
	/**
	 * コンテンツ変更
	 */
	public void UpdateContents(eContent nextContent, System.Action finTweenAct)
	{
		// When the requested panel is already showing, nothing is stored and no tween plays, so
		// finTweenAct is not called in that case.
		if(nextContent==_currentContent){
			return;
		}

		// 閉じるアニメーション
		_transformPopwindow.GetComponent<UIPlayTween>().Play(true);

		// 開くコンテンツをセット
		_nextContent = nextContent;

		// コンテンツ変更後に呼び出してほしいコールバックセット
		_finTweenAct = finTweenAct;
	}
	
	/**
	 * クエスト一覧更新
	 */
	public void UpdateQuestList()
	{
		if(_currentContent==eContent.Quest){
			_questSelectObj.GetComponent<UIQuest_Quest>().UpdateScrollVeiw();
		}
	}
	
	/**
	 * トゥイーン終了（閉じる）
	 */
	public void OnFinishTween_Close()
	{
		// Hides the three panels other than _nextContent; the target itself is activated later, in
		// OnFinishTween_Open.
		switch(_nextContent){
		case eContent.Quest:
			_questInfoObj.SetActive(false);
			_helperSelectObj.SetActive(false);
			_partySelectObj.SetActive(false);
			break;

		case eContent.QuestInfo:
			_questSelectObj.SetActive(false);
			_helperSelectObj.SetActive(false);
			_partySelectObj.SetActive(false);
			break;

		case eContent.Helper:
			_questSelectObj.SetActive(false);
			_questInfoObj.SetActive(false);
			_partySelectObj.SetActive(false);
			break;
			
		case eContent.Party:
			_questSelectObj.SetActive(false);
			_questInfoObj.SetActive(false);
			_helperSelectObj.SetActive(false);
			break;

		default:
			LanritecDebug.LogErrorContinue("コンテンツ不正(閉)", "QuestWindow");
			break;
		}
	}
	
	/**
	 * トゥイーン終了（開く）
	 */
	public void OnFinishTween_Open()
	{
		// Each panel is activated before its OnOpenDlg runs. For the helper panel, activation is
		// what triggers its OnEnable helper fetch.
		switch(_nextContent){
		case eContent.Quest:
			_back.height = WDWHEIGHT_NML;
			_questSelectObj.SetActive(true);
			_questSelectObj.GetComponent<UIQuest_Quest>().OnOpenDlg();
			break;

		case eContent.QuestInfo:
			_back.height = WDWHEIGHT_NML;
			_questInfoObj.SetActive(true);
			_questInfoObj.GetComponent<UIQuest_Info>().OnOpenDlg();
			break;

		case eContent.Helper:
			_back.height = WDWHEIGHT_NML;
			_helperSelectObj.SetActive(true);
			_helperSelectObj.GetComponent<UIQuest_Helper>().OnOpenDlg();
			break;
			
		case eContent.Party:
			_back.height = WDWHEIGHT_PTY;
			_partySelectObj.SetActive(true);
			_partySelectObj.GetComponent<UIQuest_Party>().OnOpenDlg();
			_fromParty = true;
			break;

		default:
			LanritecDebug.LogErrorContinue("コンテンツ不正(開)", "QuestWindow");
			break;
		}
		
		// _currentContent changes only here, after the open tween, so close-button handling during
		// a transition still acts on the old panel.
		_currentContent = _nextContent;

		// コールバックがセットされていれば呼ぶ
		if(_finTweenAct!=null){
			_finTweenAct();
		}
	}
	
	/**
	 * クエスト情報初期化
	 */
	public void Init(ApiDef.t_stageData tStage)
	{
		TStageData = tStage;
		CurrentQuestData = null;
		// Clears CurrentQuestData and makes the next open show the quest list.
		_nextContent = eContent.Quest;
	}
	
	/**
	 * クエスト情報初期化
	 */
	public void InitExtra(ApiDef.t_questData questData)
	{
		TStageData = null;

		DataCommon.Data.Quest.QuestId = questData.quest_id;
		CurrentQuestData = questData;

		// Extra quests skip the list and info panels and open directly on helper selection, with
		// the quest id already written to the shared quest data.
		_nextContent = eContent.Helper;
	}
	
	/// <summary>
	/// Raises the depth of the scroll-view panels under the quest list and helper panels by
	/// addDepth; the other two panels are left unchanged.
	/// </summary>
	protected override void SetDepth(int addDepth)
	{
		GameObject scrollview = _questSelectObj.transform.Find("Scroll View").gameObject;
		scrollview.GetComponent<UIPanel>().depth += addDepth;

		scrollview = _helperSelectObj.transform.Find("Scroll View").gameObject;
		scrollview.GetComponent<UIPanel>().depth += addDepth;
	}

	//----------------------------------------------------------------
	// ヘッダ閉じるボタン
	//----------------------------------------------------------------
	public void OnPushCloseBtn()
	{
		// チュートリアル中ならボタンの挙動止める
		if(DataUserInfo.Data.IsTutorial){
			return;
		}

		// UI events stay rejected until the callback passed to UpdateContents clears the flag
		// after the new panel opens; the CloseWindow paths do not clear it here.
		_syvoraUIEventMgr.UIEventReject = true;

		switch(_currentContent){
		case eContent.Quest:
			// クエスト一覧から作戦メニューに戻る
			CloseWindow();
			break;

		case eContent.QuestInfo:
			// クエスト情報画面からクエスト一覧に戻る
			UpdateContents(eContent.Quest, () =>{
				_syvoraUIEventMgr.UIEventReject = false;
			});
			// 効果音
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			break;

		case eContent.Helper:
			// 助っ人選択画面から戻る
			if(_fromParty){
				// パーティ編成画面からきた場合はパーティ編成画面に戻す
				UpdateContents(eContent.Party, () =>{
					_syvoraUIEventMgr.UIEventReject = false;
				});
				// 効果音
				LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			}else if(TStageData == null){
				CloseWindow();
			}else{
				UpdateContents(eContent.QuestInfo, () =>{
					_syvoraUIEventMgr.UIEventReject = false;
				});
				// 効果音
				LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			}
			break;
			
		case eContent.Party:
			// パーティ編成画面の閉じる
			if(TStageData == null){
				CloseWindow();
			}else{
				// 編成変更チェック
				if(_partySelectObj.GetComponent<UIQuest_Party>().CheckDeckChanged()){
					// 変更があればAPI飛ばしてからクエスト情報画面に戻す
					GameManager.Instance.StartCoroutine(_partySelectObj.GetComponent<UIQuest_Party>().ApiDeckChange(() =>{
						// When the deck changed, the panel switch waits until the deck-change
						// request coroutine calls back.
						UpdateContents(eContent.QuestInfo, () =>{
							_syvoraUIEventMgr.UIEventReject = false;
						});
					}));
				}else{
					// 変更なければクエスト情報画面に戻る
					UpdateContents(eContent.QuestInfo, () =>{
						_syvoraUIEventMgr.UIEventReject = false;
					});
				}
				// Cleared at once, even while the deck-change request is still running.
				_fromParty = false;
				
				// 効果音
				LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			}
			break;
		}
	}

	//----------------------------------------------------------------
	// ウィンドウ背景部の閉じる
	//----------------------------------------------------------------
	public void OnPushBackMask()
	{
		// チュートリアル中ならボタンの挙動止める
		if(DataUserInfo.Data.IsTutorial){
			return;
		}

		_syvoraUIEventMgr.UIEventReject = true;

		// Only a changed deck on the party panel is sent before closing; every other case closes
		// at once.
		if(_currentContent==eContent.Party && _partySelectObj.GetComponent<UIQuest_Party>().CheckDeckChanged()){
			GameManager.Instance.StartCoroutine(_partySelectObj.GetComponent<UIQuest_Party>().ApiDeckChange(() =>{
				CloseWindow();
			}));
		}else{
			CloseWindow();
		}
	}
	
	//	================================================================
	/**
	 *	ストーリーチェック
	 */
	public void ReadStory(bool isNew, int storyId, bool toBattle = false)
	{
		SyvoraUIEvtMgr.UIEventReject = true;
		StartCoroutine(ApiReadStory(isNew, storyId, toBattle));
	}

	/**
	 *	スタミナ不足
	 */
	public void ShortageStamina()
	{
		// Adds the stamina window as a sibling of this window under the same parent.
		NGUITools.AddChild(transform.parent.gameObject, _sutaminaWdwPrefab);
	}
	
	//---------------------------------------------------------------
	//	API
	//---------------------------------------------------------------
	
	/*
	 *	ストーリー読み
	 */
	private IEnumerator ApiReadStory(bool isNew, int storyId, bool toBattle)
	{
		// With no story waiting for a trigger, the pending message is released and events are
		// re-enabled without leaving the scene.
		if(!StoryBase.IsWaitTrigger){
			StoryBase.MessageRelease();
			SyvoraUIEvtMgr.UIEventReject = false;
			yield break;
		}

		if(!toBattle){
			// 効果音
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		}

		StoryBase.Skip();

		// The StoryPart parameter is storyId plus optional flags: storyId 12 with isNew true gives
		// "12,API", and with toBattle also true gives "12,API,Battle". The extra-quest return
		// parameter is "0,<group_id>,1" built from ExtraQuestData.
		if(TStageData==null){
			// エキストラ
			GameManager.FinishGameState(
				GameManager.eDicideNextGameState.Shortcut, 
				new GameMgrSceneStack.SceneData("ExtraQuest", "0,"+DataCommon.Data.Quest.ExtraQuestData.group_id+",1",null,true),
				false,
				new GameMgrSceneStack.SceneData("StoryPart", storyId+(isNew?",API":"")+(toBattle ? ",Battle":"") ,null,false),
				false
			);
		}else{
			// The normal return parameter lists the map, stage, quest, difficulty and group ids
			// from the shared quest data, followed by 1.
			GameManager.FinishGameState(
				GameManager.eDicideNextGameState.Shortcut, 
				new GameMgrSceneStack.SceneData("Quest", 
				                          DataCommon.Data.Quest.MapId+
			                              ","+DataCommon.Data.Quest.StageId+
			                              ","+DataCommon.Data.Quest.QuestId+
			                              ","+DataCommon.Data.Quest.DifficultyId+
			                              ","+DataCommon.Data.Quest.GroupId+",1",null,false),
				false,
				new GameMgrSceneStack.SceneData("StoryPart", storyId+(isNew?",API":"")+(toBattle ? ",Battle":"") ,null,false),
				false
			);
		}
	}

}
