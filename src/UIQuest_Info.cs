/*
 * Shows the quest info panel: id and name, stamina cost, possible rewards, enemies, weak
 * attribute, star rating, and a story button that stays locked for a new quest. Init caches the
 * quest manager, sets the header sprite from the difficulty, and shows an event-item box when
 * event currency exists outside the tutorial. Each enable redraws the panel from the window's
 * CurrentQuestData and the shared quest data. The play button checks stamina and moves on to
 * helper selection, and the story button hands off to the window's ReadStory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIQuest_Info : MonoBehaviour
{
	private UIQuestManager _qMgr;
	[SerializeField] private UIQuestWindow _questWindow;

	[SerializeField] private UISprite	_midashiBg;
	
	[SerializeField] private UILabel	_questIdLbl;		// クエストのID
	[SerializeField] private UILabel	_questNameLbl;		// クエストの名称
	[SerializeField] private LanritecUIButton	_storyBtn;			// ストーリー確認ボタン
	[SerializeField] private UILabel	_storyBtnLbl;		// ストーリー確認ボタンラベル
	[SerializeField] private GameObject	_storyBtnLock;		// ストーリー確認ボタン鍵アイコン
	[SerializeField] private UISprite[]	_stars;				// 難易度表示用
	[SerializeField] private UILabel	_staminaValue;		// 消費スタミナ
	
	[SerializeField][Header("--- 報酬 -----")] private UISprite[]	_rewordIcons;		// ゲットできる報酬 アイコン
	[SerializeField] private UISprite[]	_rewordFrames;		// ゲットできる報酬 フレーム
	[SerializeField] private UISprite[]	_rewordKiras;		// ゲットできる報酬 キラ
	[SerializeField] private UIGrid		_rewordGrid;		// ゲットできる報酬 グリッド
	
	[SerializeField][Header("--- 敵一覧 -----")] private UISprite[]	_enemyIcons;		// 登場する敵一覧
	
	[SerializeField][Header("--- 有効 -----")] private UISprite	_weekness;			// 有効属性
	
	// チュートリアル用
	[Header("--- チュートリアル -----")][SerializeField] private GameObject _pref9902;
	[SerializeField] private GameObject _obj9902;
	[SerializeField] private GameObject _pref9922;
	[SerializeField][Header("--- イベント -----")] private GameObject	_eventItemWindow;

	private readonly Color		COL_OUTLINE_ENABLE	= new Color(0.627f, 0.047f, 0.306f);
	private readonly Color		COL_OUTLINE_DISABLE	= new Color(0.015f,0.015f,0.015f);
	
	private readonly float		SCALE_ITEMICON		= 0.65f;		// 報酬アイテムアイコンのスケール
	
	private readonly string		SPRNAME_ATTR		= "zokusei_";	// 有効属性表示スプライト名
	
	/// <summary>
	/// 有効化（表示）
	/// </summary>
	private void OnEnable()
	{
		// Skips the redraw while no window is assigned, since UpdateParam reads CurrentQuestData
		// through it.
		if(_questWindow!=null){
			UpdateParam();
		}
	}
	
	/// <summary>
	/// 無効化（非表示）
	/// </summary>
	private void OnDisable()
	{
		// Removes any balloon popup opened from the star or story buttons when the panel hides.
		CommonDialogManager.Instance.DestroyBalloonPopup();
	}

	public void Init(UIQuestWindow qw)
	{
		_questWindow = qw;

		_qMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIQuestManager>();
		if(_qMgr==null){
			LanritecDebug.LogError("クエストマネージャ取得失敗", "QuestSelect");
			return;
		}

		// The difficulty id is formatted with two digits, so difficulty 3 appends "03" to the
		// manager's header sprite prefix.
		_midashiBg.spriteName = _qMgr.QuestWindowMidashi + DataCommon.Data.Quest.DifficultyId.ToString("00");
		
		// チュートリアル中はイベント付きの場合でもこれを出さない
		if(DataEvent.Instance.GetMasterData().CurrencyData != null && DataEvent.Instance.GetMasterData().CurrencyData.Count != 0
		   && !DataUserInfo.Data.IsTutorial)
		{
			_eventItemWindow.SetActive(true);

			// Only the first event currency entry is shown; its icon is set, made pixel-perfect
			// and scaled to 0.9.
			int itemId = DataEvent.Instance.GetMasterData().CurrencyData[0].m_item_id;
			UISprite icon = null;
			
			icon = transform.FindChild("EventItem/EventItemIcon").GetComponent<UISprite>();
			DataCommon.Data.SetIcon_Item(ref icon, itemId, 500);
			icon.MakePixelPerfect();
			icon.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			
			UILabel lbl	= transform.FindChild("EventItem/EventItemText").GetComponent<UILabel>();
			lbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocEventScheam1 , 1);
		}
		else
		{ 
			_eventItemWindow.SetActive(false);
		}
	}

	/// <summary>
	/// Redraws every part of the panel. The weak attribute sprite name is "zokusei_" plus
	/// weakness_id, so weakness_id 2 selects "zokusei_2".
	/// </summary>
	public void UpdateParam()
	{
		// IDと名称
		_questIdLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocStoryId, DataCommon.Data.Quest.StoryID);
		_questNameLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocStoryName, DataCommon.Data.Quest.StoryID);

		_staminaValue.text = _questWindow.CurrentQuestData.stamina.ToString();

		// 報酬アイコンフレーム
		if(_questWindow.CurrentQuestData.drop_reward!=null){
			if(_questWindow.CurrentQuestData.drop_reward.Count>0){

				DataMaster.Item itemData =null;
				
				for(int i=0; i<_rewordIcons.Length; i++){
					
					// A reward slot is shown only when a reward exists at that index and is not
					// null. With five slots and two rewards, slots 0 and 1 are filled and 2 to 4
					// are hidden.
					if(i<_questWindow.CurrentQuestData.drop_reward.Count && _questWindow.CurrentQuestData.drop_reward[i]!=null){
						_rewordIcons[i].transform.parent.gameObject.SetActive(true);

						DataCommon.Data.SetIcon_Item(ref _rewordIcons[i], _questWindow.CurrentQuestData.drop_reward[i].Item_id, _questWindow.CurrentQuestData.drop_reward[i].Item_type_id);
						
						itemData = DataMaster.GetItemData(_questWindow.CurrentQuestData.drop_reward[i].Item_type_id, _questWindow.CurrentQuestData.drop_reward[i].Item_id );
						// If an item has no master data, the whole method returns here, leaving
						// later reward slots, enemies, stars and the story button as they were
						// from the previous draw.
						if(itemData==null){
							return;
						}
						
						// フレーム
						_rewordFrames[i].spriteName = DataCommon.Data.GetFrameName(_questWindow.CurrentQuestData.drop_reward[i].Item_type_id, itemData.m_rare_id);
						_rewordKiras[i].spriteName = DataCommon.Data.GetKiraName(_questWindow.CurrentQuestData.drop_reward[i].Item_type_id, itemData.m_rare_id);

						_rewordIcons[i].MakePixelPerfect();
						// The icon is made pixel-perfect first, then its scale is multiplied by
						// 0.65.
						_rewordIcons[i].transform.localScale *= SCALE_ITEMICON;
					}else{
						_rewordIcons[i].transform.parent.gameObject.SetActive(false);
					}
				}
				_rewordGrid.Reposition();
			}else{
				// A null or empty reward list hides the whole reward area.
				_rewordGrid.transform.parent.gameObject.SetActive(false);
			}
		}else{
			_rewordGrid.transform.parent.gameObject.SetActive(false);
		}
		
		// 登場する敵一覧
		int i2=0;
		int enemyIconID = 0;
		// One slot per enemy, in order, with surplus slots hidden. The first child of an enemy
		// icon is the boss marker, shown only when is_boss is 1.
		for(i2=0; i2<_enemyIcons.Length; i2++){
			
			if(i2<_questWindow.CurrentQuestData.enemy_data.Count){
				_enemyIcons[i2].transform.parent.gameObject.SetActive(true);

				enemyIconID = DataMaster.GetCharaInfo(_questWindow.CurrentQuestData.enemy_data[i2].char_id).icon_m_char_id;
				DataCommon.Data.SetIcon_Chara(ref _enemyIcons[i2], enemyIconID);
				
				// BOSSフラグ
				if(_questWindow.CurrentQuestData.enemy_data[i2].is_boss==1){
					_enemyIcons[i2].transform.GetChild(0).gameObject.SetActive(true);
				}else{
					_enemyIcons[i2].transform.GetChild(0).gameObject.SetActive(false);
				}
			}else{
				_enemyIcons[i2].transform.parent.gameObject.SetActive(false); 
			}
		}
		
		// 有効属性
		_weekness.spriteName = SPRNAME_ATTR + _questWindow.CurrentQuestData.weakness_id.ToString();


		int i4=0;

		// The first max_star stars get the on sprite and the rest, up to QST_MAX_STAR_NUM, get the
		// off sprite; with max_star 2, stars 0 and 1 are on.
		for(i4=0; i4<_questWindow.CurrentQuestData.max_star; ++i4){
			_stars[i4].spriteName = Define.QST_SPRNAME_STAR_ON;
		}
		for(; i4<Define.QST_MAX_STAR_NUM; ++i4){
			_stars[i4].spriteName = Define.QST_SPRNAME_STAR_OFF;
		}

		// ストーリーボタンの有効化
		SetStoryBtnEnable(DataCommon.Data.Quest.IsNewQuest ? false : true);
	}

	private void SetStoryBtnEnable(bool isEnabled)
	{
		// For a new quest the button is disabled, its label gets the dark outline and the lock
		// icon shows; the lock's handler explains that the story opens after one attempt.
		_storyBtn.isEnabled			= isEnabled;
		_storyBtnLbl.effectColor	= isEnabled ? COL_OUTLINE_ENABLE : COL_OUTLINE_DISABLE;
		_storyBtnLock.SetActive(!isEnabled);
	}
	

	//----------------------------------------------------------------
	// クエストを遊ぶ
	//----------------------------------------------------------------
	public void OnReleaseQuest()
	{
		if(!_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable()){
			return;
		}

		// Pressing play while a story message is pending releases that message instead of starting
		// the quest.
		if(!StoryBase.IsWaitTrigger){
			StoryBase.MessageRelease();
			return;
		}

		// スタミナ不足チェック
		if(_questWindow.CurrentQuestData.stamina>DataUserInfo.Data.User.Stamina){
			// When the quest costs more stamina than the user has, only the stamina window opens
			// and events are not blocked.
			_questWindow.ShortageStamina();
		}else{
			_questWindow.SyvoraUIEvtMgr.UIEventReject = true;
			
			// 効果音
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
			
			_questWindow.UpdateContents(UIQuestWindow.eContent.Helper, () =>{
				_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
			});
			StoryBase.Skip();
		}
	}
	
	//----------------------------------------------------------------
	// ストーリー確認
	//----------------------------------------------------------------
	public void OnReleaseStory()
	{
		if(!_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable()){
			return;
		}
		
		// Replays an already played story with isNew false and no battle flag, so the StoryPart
		// parameter is only the story id.
		_questWindow.ReadStory(false, DataCommon.Data.Quest.StoryID);
	}
	
	//----------------------------------------------------------------
	// ストーリーボタン選択不可
	//----------------------------------------------------------------
	public void OnReleaseStoryLLock()
	{
		if(!_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable()){
			return;
		}
		
		CommonDialogManager.Instance.ShowBalloonPopup(_storyBtn.gameObject, Vector3.zero, "クエストに一度挑戦すると\nストーリーを見ることができるようになります", 1.5f, NGUIText.Alignment.Center);
	}
	
	//----------------------------------------------------------------
	// ★
	//----------------------------------------------------------------
	public void OnReleaseStar(GameObject obj)
	{
		if(!_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable()){
			return;
		}
		
		CommonDialogManager.Instance.ShowBalloonPopup(obj, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText48), 3f, NGUIText.Alignment.Left);
	}
	
	//---------------------------------------------------------------
	//	ウィンドウオープン
	//---------------------------------------------------------------
	public void OnOpenDlg()
	{
		// Re-enables UI events as soon as the panel opens, in addition to the callback of the
		// transition that opened it.
		_questWindow.SyvoraUIEvtMgr.UIEventReject = false;
		StartCoroutine(CrStartTutorial());
	}

	private IEnumerator CrStartTutorial()
	{
		// Both tutorial steps target the same _obj9902 and differ only in story id and prefab.
		if(DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest1)
		{
			yield return null;
			List<GameObject> enable = new List<GameObject>();
			enable.Add(_obj9902);
			GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9902, enable, _obj9902, _pref9902));
		}

		if(DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest2)
		{
			yield return null;
			List<GameObject> enable = new List<GameObject>();
			enable.Add(_obj9902);
			GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9922, enable, _obj9902, _pref9922));
		}
	}

	public void OpenEventConfilmWindow()
	{
		GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
		// The confirmation dialog prefab is loaded from Resources on each call and added under the
		// UI root.
		GameObject result = Resources.Load<GameObject>("Prefabs/MetaGame/Event/EventQuestConfirmDialog");
		GameObject go = NGUITools.AddChild(uiRoot, result);
		go.GetComponent<EventQuestConfilmDialog>().Init();
	}
}
