/*
 * Builds and refreshes the lower part of the quest selection window for the stage and difficulty
 * held in DataCommon.Data.Quest. Init is called with the owning UIQuestWindow. It takes the quest
 * list from that window's stage data, finds UIQuestManager, and sets the heading, stage name,
 * screenshot target icon and event currency display. UpdateScrollVeiw then rebuilds the quest item
 * list and the story button, and OnEnable runs it again once the list is loaded. The last quest
 * button it creates is kept for the tutorial coroutine started by OnOpenDlg, which makes that
 * button the only touchable object and locks scrolling.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using static ApiDef;

//****************************************************************
// クエスト選択画面の下部パーツ
//****************************************************************
public class UIQuest_Quest : MonoBehaviour {
	private UIQuestManager _qMgr;
	[SerializeField] private UIQuestWindow _questWindow;
	[SerializeField] private UISprite _midashiBg;
	[SerializeField] private UILabel _stageName;

	[SerializeField] private GameObject _questItemPref;
	[SerializeField] private LanritecUIButton _storyBtn;
	[SerializeField] private UILabel _storyBtnLbl;

	[SerializeField] private GameObject _storyBtnLock;
	[SerializeField] private UIScrollView _scrollview;
	[SerializeField] private GameObject _scrollGridObj;

	[SerializeField] private UISprite _targetIcon;
	[SerializeField] private UISprite _targetIcon_Frame;
	[SerializeField] private UISprite _targetIcon_Kira;
	[SerializeField] private UILabel _targetNum;	// スクショ取得数
	[SerializeField] private UILabel _targetRequire;	// スクショ要求数

	/// <summary>
	/// The vertical scroll bar value is saved before the grid is rebuilt and restored after it, so
	/// a rebuild does not jump the list back to the top.
	/// </summary>
	private float _scrollPos;			// スクロールポジション表示

	//--- 終了ストーリー
	public int _endingStoryID;
	/// <summary>
	/// Set by UpdateScrollVeiw. It is true only for a stage other than map 1 stage 1 whose ending
	/// story is not yet in ReadStory.
	/// </summary>
	public bool _endingPlayStory;

	//--- クエストリスト (クエスト情報ダウンロード後に挿入される)
	private List<quest_infoData> _questList;

	//--- チュートリアル用 -----
	private GameObject quObj1st;	// 選択時にタッチを有効に変更するため
	[SerializeField] private GameObject _pref9901;	// 初回クエスト1選択かつ未プレイ
	[SerializeField] private GameObject _pref9921;  // 初回クエスト2選択

	//--- イベント -----
	[HeaderAttribute("--- イベント -----")]
	[SerializeField] private GameObject _eventItemWindow;

	//--- ストーリーボタンのラベル色
	private readonly Color COL_LBL_ENABLE = Color.white;
	private readonly Color COL_LBL_DISABLE = new Color(0.518f, 0.518f, 0.518f);
	private readonly Color COL_LBLFRM_ENABLE = new Color(0.584f, 0f, 0.235f);
	private readonly Color COL_LBLFRM_DISABLE = new Color(0.078f, 0.078f, 0.078f);

	//--- スクショアイコンの縮尺
	private readonly float ICONSCALE = 0.6f;

	//----------------------------------------------------------------
	void OnEnable() {
		// _questList is set only by Init, so an enable before Init skips the rebuild. Later
		// enables, such as returning from a popup, rebuild the list with the scroll position kept.
		if (_questList != null) {
			//--- ポップアップを閉じて戻ったタイミング
			UpdateScrollVeiw();
		}
	}

	//================================================================
	// 初期化
	//	_questWindowは、クエスト後の情報を表示させるため取得
	//================================================================
	public void Init(UIQuestWindow qw ) {
		_questWindow = qw;
		// UpdateScrollVeiw and GetQuestList both read _questList, so Init has to run before either
		// of them.
		_questList = _questWindow.TStageData.quest;

		//--- タグ: UIManager, クエストマネージャ取得
		_qMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIQuestManager>();

		//--- エラーチェック
		if( _qMgr == null ) {
			// Returning early skips all of the display setup below.
			LanritecDebug.LogError("クエストマネージャ取得失敗", "QuestSelect" );
			return;
		}
		// When the list exists, the heading sprite is QuestWindowMidashi plus the difficulty as
		// two digits. For example, difficulty 3 appends "03".
		if (_questList == null) {
			LanritecDebug.LogError("クエストリスト取得失敗", "QuestSelect" );
			return;
		} else {
			// 難易度IDを末尾に付けたスプライト
			_midashiBg.spriteName = _qMgr.QuestWindowMidashi + DataCommon.Data.Quest.DifficultyId.ToString("00");
		}

		//--- onCustomSortを初期化
		_scrollGridObj.GetComponent<UIGrid>().onCustomSort =
			(a, b) => int.Parse(b.name).CompareTo(int.Parse(a.name));

		//--- ステージ名
		_stageName.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocStage,
			DataCommon.Data.Quest.StageId);

		//--- スクリーンショットのアイコンを更新
		SetTargetItemNum ();

		// 所持Pをイベントポイント名で表示する
 		if (DataEvent.Instance.GetMasterData ().CurrencyData != null
				&& DataEvent.Instance.GetMasterData ().CurrencyData.Count > 0
				&& !DataUserInfo.Data.IsTutorial) {
			// The event window is shown only when the event master has at least one currency entry
			// and the player is not in the tutorial. The first currency entry's item supplies the
			// icon.
			_eventItemWindow.SetActive (true);

			int eventItemID = DataEvent.Instance.GetMasterData ().CurrencyData [0].m_item_id;

			UISprite icon = null;
			icon = transform.FindChild ("EventItem/EventItemIcon").GetComponent<UISprite>();
			DataCommon.Data.SetIcon_Item (ref icon, eventItemID, 500);
			// The icon is set to its native pixel size first, so the following 0.9 scale shrinks
			// it from that size.
			icon.MakePixelPerfect ();
			icon.transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);

			var eventNumText = transform.FindChild ("EventItem/EventItemText")
				.GetComponent<UILabel> ();
			eventNumText.text = LocalizeText.GetLocalizeTextFormat (
				eLocalizeText.LocEventScheam1, 1);
		} else {
			_eventItemWindow.SetActive (false);
		}
	}

	//================================================================
	// スクロールビューを更新する
	//	先頭へ戻ってしまうので、初期表示は注意
	//================================================================
	public void UpdateScrollVeiw() {
		//--- 座標を保持
		_scrollPos = _scrollview.verticalScrollBar.value;

		//--- 子を破棄
		foreach( Transform t in _scrollGridObj.transform ) {
			Destroy( t.gameObject );
		}
		// Destroy is deferred to the end of the frame, so DetachChildren is what removes the old
		// items from the grid before the new ones are added and Reposition runs.
		_scrollGridObj.transform.DetachChildren();

		//--- クエスト作成
		GameObject obj;
		// This is the stage's position within its group of five. StageId 7 gives 2, and a multiple
		// of five such as 10 gives 5 instead of 0.
		int stgNum = DataCommon.Data.Quest.StageId % 5;
		if( stgNum == 0 ) stgNum = 5;
		// This is the base id for the stage's quest items and ending story. For example, MapId 3
		// with StageId 7 gives 300 + 2*10 = 320, and the ending story id becomes 324.
		int stageId = DataCommon.Data.Quest.MapId * 100 + stgNum * 10;

		//--- 終了ストーリー
		_endingPlayStory = false;
		// Map 1 stage 1 offers the opening story, which is always enabled. Every other stage
		// offers its ending, which is enabled only once that story id appears in ReadStory.
		if (( DataCommon.Data.Quest.MapId == 1) && ( DataCommon.Data.Quest.StageId == 1)) {
			_storyBtnLbl.text = "オープニングを見る";
			_endingStoryID = 9805;
			SetStoryButton( true );
			
		} else {
			_storyBtnLbl.text = "エンディングを見る";
			_endingStoryID = stageId + 4;
			bool enable = DataQuest.Data.ReadStory.Exists(x => x.story_id == _endingStoryID);
			SetStoryButton(enable);
			// This is the inverse of enable, true while the ending is still unread.
			_endingPlayStory = enable ? false : true;
		}

		// Quests are added in list order, and each item receives the running stageId (320, 321 and
		// so on in the example above).
		foreach( t_questData t in GetQuestList().quest_list ) {
			obj = NGUITools.AddChild( _scrollGridObj, _questItemPref);
			obj.GetComponent<UIQuestItem_Quest>().Init( t, _questWindow, this, stageId);
			// The grid's custom sort set in Init parses these names as integers and orders them
			// from largest to smallest. For example, group 12 ("121") comes before group 3 ("31").
			obj.name = t.group_id + "1";
			// This is overwritten on each pass, so after the loop it holds the button of the last
			// item created.
			quObj1st = obj.transform.Find("Quest Btn").gameObject;
			// stageId is advanced before the new-quest check. The loop stops right after adding
			// the first quest with is_new equal to 1, so quests listed after it are not shown.
			stageId++;
			
			//--- 新規(開放直後のステージを開いているか確認する) …新規表示は一つだけ
			if( t.is_new == 1) break;
		}

		//--- シーンの座標をグリッドに合わせる
		_scrollGridObj.GetComponent<UIGrid>().Reposition();

		// ResetPosition moves the view to its start, so the saved bar value is written back
		// afterwards and OnScrollBar applies it to the view.
		_scrollview.ResetPosition();
		
		//--- 変えた座標をスクロールバーへ渡す
		_scrollview.verticalScrollBar.value = _scrollPos;
		
		//--- ドラッグ位置をリセット
		_scrollview.OnScrollBar();
	}

	//================================================================
	// エンディングボタン
	//================================================================
	bool _storyEnable;
	/// <summary>
	/// Taps are ignored while UI events are not accepted. When the flag stored by SetStoryButton is
	/// false, a balloon hint is shown instead of starting the story.
	/// </summary>
	public void OnReleaseStory() {
		if (!_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

		if (_storyEnable ) {
			//--- エンディングを見る
			_questWindow.ReadStory( false, _endingStoryID, false );

		} else {
			//--- エンディングを見る権利取得してない警告
			CommonDialogManager.Instance.ShowBalloonPopup(
				_storyBtn.gameObject, Vector3.zero,
				"ステージ内の全クエストをクリアすると\nエンディングを見ることができるようになります",
				1.5f, NGUIText.Alignment.Center
			);
		}
	}

	//----------------------------------------------------------------
	public void SetStoryButton(bool enable) {
		// OnReleaseStory checks this stored flag. The sprite, lock overlay and label colours only
		// display the state.
		_storyEnable = enable;
		string spr;
		if (enable){
			UISprite bsp = _storyBtn.GetComponent<UISprite>();
			spr = "btn_ending";
			_storyBtn.normalSprite = spr;
			bsp.spriteName = spr;
			_storyBtnLock.SetActive(false);
			_storyBtnLbl.color = COL_LBL_ENABLE;
			_storyBtnLbl.effectColor = COL_LBLFRM_ENABLE;
		} else {
			UISprite bsp = _storyBtn.GetComponent<UISprite>();
			spr = "btn_ending_bk";
			_storyBtn.normalSprite = spr;
			bsp.spriteName = spr;
			_storyBtnLock.SetActive(true);
			_storyBtnLbl.color = COL_LBL_DISABLE;
			_storyBtnLbl.effectColor = COL_LBLFRM_DISABLE;
		}
	}

	//================================================================
	//↓↓↓ チュートリアル用ストーリー
	//================================================================
	IEnumerator CrStartTutorial() 
	{
		// Each tutorial step waits one frame before starting its story, passing quObj1st as the
		// only touch-enabled object. Scrolling is turned off whenever a tutorial story was started
		// and turned on otherwise.
		bool tutorial = false;
		if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest1 ) {
			yield return null;
			
			var enable = new List<GameObject>();
			enable.Add(quObj1st);	// ●のみタッチ有効
			GameManager.Instance.StartCoroutine(
				StoryBase.CrStartStory( 
				9901, enable, quObj1st, _pref9901, null, true) );
			tutorial = true;
		}

		// （選択) ストーリー再生中
		if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest2 ) {
			yield return null;
			
			var enable = new List<GameObject>();
			enable.Add(quObj1st);	// ●のみタッチ有効
			GameManager.Instance.StartCoroutine(
				StoryBase.CrStartStory( 
				9921, enable, quObj1st, _pref9921, null, true)
				 );
			tutorial = true;
		}
		
		//--- ドラッグ不可
		_scrollview.enabled = tutorial ? false : true;
	}						
	
	/// <summary>
	/// quObj1st is filled by UpdateScrollVeiw, so the list must have been built before this is
	/// called.
	/// </summary>
	public void OnOpenDlg() { StartCoroutine(CrStartTutorial()); }

	//================================================================
	private quest_infoData GetQuestList() {
		// Picks the quest group for the current difficulty. List.Find returns null when no entry
		// matches.
		return _questList.Find(x => x.difficulty_id == DataCommon.Data.Quest.DifficultyId);
	}

	//================================================================
	// スクリーンショットのアイコンを更新
	//================================================================
	public void SetTargetItemNum() {
		// An ItemId of 0 takes the else branch, which clears every target label and sprite.
		if( DataCommon.Data.Quest.TargetItem.ItemId != 0 ) {
			//--- 所持している枚数を取得
			t_itemData userItemData = DataUserInfo.Data.ItemList.Find(
				x => x.ItemId == DataCommon.Data.Quest.TargetItem.ItemId &&
				x.ItemType == DataCommon.Data.Quest.TargetItem.ItemType );
			if( userItemData != null ) {
				// The held count is written back into the shared TargetItem data, and is 0 when
				// the player holds none of the item.
				DataCommon.Data.Quest.TargetItem.Num = userItemData.Num;
			} else {
				DataCommon.Data.Quest.TargetItem.Num = 0;
			}
				
			//--- アイコンを表示
			DataCommon.Data.SetIcon_Item(
				ref _targetIcon,
				DataCommon.Data.Quest.TargetItem.ItemId,
				DataCommon.Data.Quest.TargetItem.ItemType
			);
			_targetNum.text = DataCommon.Data.Quest.TargetItem.Num.ToString();

			//--- 要求数
			if (DataCommon.Data.Quest.TargetItem.Requie > 0) {
				// A positive requirement is shown as "/N" after the held count, for example "/5".
				// A value of zero or less hides it.
				_targetRequire.text = "/" + DataCommon.Data.Quest.TargetItem.Requie.ToString();
			} else {
				_targetRequire.text = string.Empty;
			}

			//--- レアフレームとキラスプライト
			DataMaster.Item item = DataMaster.GetItemData(
				DataCommon.Data.Quest.TargetItem.ItemType,
				DataCommon.Data.Quest.TargetItem.ItemId);
			_targetIcon_Frame.spriteName =
				DataCommon.Data.GetFrameName(item.m_item_type_id, item.m_rare_id );
			_targetIcon_Kira.spriteName =
				DataCommon.Data.GetKiraName(item.m_item_type_id, item.m_rare_id );


			//--- フレーム枠内とジャストになるようにする
			_targetIcon.MakePixelPerfect();
			_targetIcon_Frame.MakePixelPerfect();
			// The icon is made pixel perfect before scaling, so it ends at 0.6 of its native size;
			// for example, 100 px becomes 60 px. The frame stays at its native size.
			_targetIcon.transform.localScale *= ICONSCALE;

		} else {
			_targetIcon.spriteName 
				= _targetNum.text  
				= _targetRequire.text
				= string.Empty;
			_targetIcon_Frame.spriteName =
				_targetIcon_Kira.spriteName = string.Empty;
		}

		//--- クエストマネージャ側の表示も更新
		_qMgr.SetTargetItemNum();
	}

	public void OpenEventConfilmWindow () 
	{
		GameObject root = GameObject.FindGameObjectWithTag ( "UIRoot" );
		// The dialog prefab is loaded from Resources on every call, added under the object tagged
		// UIRoot, and then initialised.
		GameObject prefab = (GameObject)Resources.Load ( "Prefabs/MetaGame/Event/EventQuestConfirmDialog" );

		NGUITools.AddChild ( root, prefab ).GetComponent<EventQuestConfilmDialog>().Init ();
	}
}
