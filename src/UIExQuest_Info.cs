/*
 * Fills the extra quest info panel for the difficulty stored in
 * DataCommon.Data.Quest.DifficultyId. When the panel is enabled it picks the first quest of that
 * difficulty in the manager's CurrentQuest. UpdateParam then draws the stamina cost, drop rewards,
 * enemies, weakness, stars and story button state. The start button copies quest data into shared
 * quest state and opens a quest window. The story button jumps to the story scene with a return
 * entry that reopens this panel.
 */
using UnityEngine;
using System;
using System.Linq;
using static ApiDef;
using Ccs = ApiDef.CommonCsApi;
using static LanritecApi;

/// <summary>
/// トップエクストラQメニュー
/// </summary>
public class UIExQuest_Info : MonoBehaviour
{
	private UIExQuestManager _qMgr;

	[SerializeField]
	LanritecUIButton	_storyBtn;
	[SerializeField]
	UILabel		_storyBtnLbl;
	[SerializeField]
	GameObject	_storyBtnLock;

	[SerializeField]
	UISprite 	_weekness;
	[SerializeField]
	UISprite[] 	_stars;
	[SerializeField]
	UILabel		_staminaValue;

	[Header("--- 報酬 -----")]
	[SerializeField]
	UISprite[]	_rewordIcons;
	[SerializeField]
	UISprite[]	_rewordFrames;
	[SerializeField]
	UISprite[]	_rewordKiras;
	[SerializeField]
	UIGrid		_rewordGrid;

	[Header("--- 敵一覧 -----")]
	[SerializeField]
	UISprite[]	_enemyIcons;

	/// <summary>
	/// First quest_list entry of the selected difficulty; set in OnEnable and read by the handlers
	/// below.
	/// </summary>
	private				ApiDef.t_questData	_currentQuest;

	[SerializeField]
	GameObject	_windowPrefab;

	readonly string _tagLog = "UIExQuest_Info";

	readonly Color COL_OUTLINE_ENABLE  = new Color ( 0.627f, 0.047f, 0.306f );
	readonly Color COL_OUTLINE_DISABLE = new Color ( 0.015f, 0.015f, 0.015f );

	void Awake () {
		_qMgr = GameObject.FindGameObjectWithTag ( "UIManager" ).GetComponent<UIExQuestManager> ();
	}

	void Start () {
	}

	void OnEnable () {
		quest_infoData qi = _qMgr.CurrentQuest.quest.Find (
					x => { return x.difficulty_id == DataCommon.Data.Quest.DifficultyId; } );
		// For an unknown difficulty the panel keeps whatever was drawn before.
		if ( qi == null ) {
			LanritecDebug.LogError ( "難易度不正 : " + DataCommon.Data.Quest.DifficultyId, _tagLog );
			return;
		}
		_currentQuest = qi.quest_list [ 0 ];

		UpdateParam ();
	}

	public void UpdateParam () {
		_staminaValue.text = _currentQuest.stamina.ToString ();

		if ( _currentQuest.drop_reward != null ) {
			DataMaster.Item idata = null;
			for ( int i = 0; i < _rewordIcons.Length; i++ ) {
				// A reward slot is shown only when a matching non-null drop_reward entry exists;
				// the remaining slots are hidden.
				if ( i < _currentQuest.drop_reward.Count && _currentQuest.drop_reward [ i ] != null ) {
					_rewordIcons [ i ].transform.parent.gameObject.SetActive ( true );
					DataCommon.Data.SetIcon_Item ( ref _rewordIcons [ i ], _currentQuest.drop_reward [ i ].Item_id, _currentQuest.drop_reward [ i ].Item_type_id );

					idata = DataMaster.GetItemData ( _currentQuest.drop_reward [ i ].Item_type_id, _currentQuest.drop_reward [ i ].Item_id );
					if ( idata == null ) {
						return;
					}
					_rewordFrames [ i ].spriteName = DataCommon.Data.GetFrameName ( _currentQuest.drop_reward [ i ].Item_type_id, idata.m_rare_id );
					_rewordKiras [ i ].spriteName = DataCommon.Data.GetKiraName ( _currentQuest.drop_reward [ i ].Item_type_id, idata.m_rare_id );

					_rewordIcons [ i ].MakePixelPerfect ();

					// Multiplies the icon's local scale by 0.65 after it was sized to the sprite's
					// native pixels, so a scale of 1 becomes 0.65.
					_rewordIcons [ i ].transform.localScale *= SCALE_ITEMICON;
				} else {
					_rewordIcons [ i ].transform.parent.gameObject.SetActive ( false );
				}

				_rewordGrid.Reposition ();
			}
		}

		int j = 0;
		int charaId = 0;
		for ( j = 0; j < _enemyIcons.Length; j++ ) {
			if ( j < _currentQuest.enemy_data.Count ) {
				_enemyIcons [ j ].transform.parent.gameObject.SetActive ( true );
				// Enemy icons use the character master's icon_m_char_id rather than the enemy's
				// own char_id.
				charaId = DataMaster.GetCharaInfo ( _currentQuest.enemy_data [ j ].char_id ).icon_m_char_id;
				DataCommon.Data.SetIcon_Chara ( ref _enemyIcons [ j ], charaId );
				// Child 0 of each enemy icon is the boss marker, shown only when is_boss is 1.
				if ( _currentQuest.enemy_data [ j ].is_boss == 1 ) {
					_enemyIcons [ j ].transform.GetChild ( 0 ).gameObject.SetActive ( true );
				} else {
					_enemyIcons [ j ].transform.GetChild ( 0 ).gameObject.SetActive ( false );
				}
			} else {
				_enemyIcons [ j ].transform.parent.gameObject.SetActive ( false );
			}
		}

		// For example, weakness_id 3 gives the sprite name "zokusei_3".
		_weekness.spriteName = SPRNAME_ATTR + _currentQuest.weakness_id.ToString ();

		int i2 = 0;
		for ( i2 = 0; i2 < _currentQuest.max_star; i2++ ) {
			_stars [ i2 ].spriteName = Define.QST_SPRNAME_STAR_ON;
		}
		for ( ; i2 < Define.QST_MAX_STAR_NUM; i2++ ) {
			_stars [ i2 ].spriteName = Define.QST_SPRNAME_STAR_OFF;
		}

		// The quest counts as new until its story_id appears in ReadStory, and the story button is
		// enabled only after that.
		DataCommon.Data.Quest.IsNewQuest = DataQuest.Data.ReadStory.Exists (
													x => x.story_id == _qMgr.CurrentQuest.story_id ) ? false : true;
		SetStoryBtnEnable ( !DataCommon.Data.Quest.IsNewQuest );
	}

	public void OnPushBtn () {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		// These values are stored in shared quest state before the quest window opens.
		DataCommon.Data.Quest.StageId = _currentQuest.group_id;
		DataCommon.Data.Quest.ExtraQuestData = _qMgr.CurrentQuest;

		DataCommon.Data.Quest.StoryID = _qMgr.CurrentQuest.story_id;
		DataCommon.Data.Quest.EndingID = 0;

		UIQuestWindow QuestWindow = NGUITools.AddChild ( GameObject.FindGameObjectWithTag ( "UIRoot" ), _windowPrefab ).GetComponent<UIQuestWindow> ();
		QuestWindow.InitExtra(_currentQuest);
	}

	public void OnPushStory () {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		DataCommon.Data.Quest.StoryID = _qMgr.CurrentQuest.story_id;

		// Shortcut gets two scene entries. The ExtraQuest entry carries a parameter string, such
		// as "0,12,1,2" for group 12 and difficulty 2, that lets UIExQuestManager.Start reopen the
		// info panel. The StoryPart entry carries the story id.
		GameManager.FinishGameState (
			GameManager.eDicideNextGameState.Shortcut
			, new GameMgrSceneStack.SceneData ( "ExtraQuest",
			                                    string.Format ( "0,{0},1,{1}", _qMgr.CurrentQuest.group_id, DataCommon.Data.Quest.DifficultyId ),
			                                   null, true )
			, false
			, new GameMgrSceneStack.SceneData ( "StoryPart",
			                                   _qMgr.CurrentQuest.story_id.ToString () )
		);
	}

	public void OnReleaseStar ( GameObject obj ) {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		CommonDialogManager.Instance.ShowBalloonPopup (
					obj,
					Vector3.zero,
					LocalizeText.GetLocalizeTextFormat ( eLocTextNum.ExQuestText5 ),
					3f,
					NGUIText.Alignment.Left
				);
	}

	/// <summary>
	/// When enabled, the button is active, the outline is coloured and the lock is hidden. When
	/// disabled, the outline is dark and the lock overlay is shown.
	/// </summary>
	private void SetStoryBtnEnable ( bool isEnabled ) {
		_storyBtn.isEnabled = isEnabled;
		_storyBtnLbl.effectColor = isEnabled ? COL_OUTLINE_ENABLE : COL_OUTLINE_DISABLE;
		_storyBtnLock.SetActive ( !isEnabled );
	}

	/// <summary>
	/// Pressed through the lock overlay; shows a balloon saying the story can be viewed after
	/// trying the quest once.
	/// </summary>
	public void OnPushStoryLLock () {
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		CommonDialogManager.Instance.ShowBalloonPopup (
					_storyBtn.gameObject,
					Vector3.zero,
					"クエストに一度挑戦すると\nストーリーを見ることができるようになります",
					1.5f,
					NGUIText.Alignment.Center
				);
	}

	readonly float SCALE_ITEMICON = 0.65f;
	readonly string SPRNAME_ATTR  = "zokusei_";
}
