/*
 * Shows one quest row in the quest list and starts either the quest or a sweep from it. Init keeps
 * the quest data and fills the labels, the reward icons (as many as there are icon slots), the
 * star row and a new/cleared/completed badge. It enables both sweep buttons only for a quest with
 * every star. OnReleaseQuest writes the chosen quest into DataCommon.Data.Quest and switches the
 * window to its QuestInfo content. The sweep handlers run ApiSweepOne with a count of 1 or 10; it
 * calls the raid API, then opens a UIQuestSweepPopup or an error dialog. Each action sets
 * UIEventReject and relies on a callback to clear it.
 */
using UnityEngine;
using System.Collections;

using static ApiDef;
/*===========================================================================*/
/*!
    @file   UIQuestItem_Quest.cs
    @brief  UIQuestWindow QuestList CS.
*/
/*===========================================================================*/
public class UIQuestItem_Quest : MonoBehaviour
{
	//================================================================================
	// メンバー変数
	//================================================================================
	//---------------------------------------------
	// Serialize
	//---------------------------------------------
	[SerializeField] private UISprite _progressSpr	= null;
	[SerializeField] private UILabel  _questIdLbl	= null;
	[SerializeField] private UILabel  _questNameLbl	= null;
	[SerializeField] private UISprite[] _stars		= null;
	[SerializeField] private UILabel _staminaValue	= null;
	/// <summary>
	/// _rewordIcons, _rewordFrames and _rewordKiras are indexed together, one entry per reward
	/// slot.
	/// </summary>
	[SerializeField] private UISprite[] _rewordIcons	= null;
	[SerializeField] private UISprite[] _rewordFrames	= null;
	[SerializeField] private UISprite[] _rewordKiras	= null;
	[SerializeField] private UIGrid _grid			= null;
	[SerializeField] private LanritecUIButton _sweepOneBtn = null;
	[SerializeField] private LanritecUIButton _sweepTenBtn = null;
	[SerializeField] private UIQuestSweepPopup _questSweepWindow = null;
	[SerializeField] private GameObject _targetFrame = null;

	//---------------------------------------------
	// Private
	//---------------------------------------------
	private ApiDef.t_questData _tQuest			= null;
	private UIQuestWindow _questWindow			= null;
	private UIQuest_Quest _questContaint		= null;
	/// <summary>
	/// True only when the quest is flagged is_new and its story id isn't in the read-story list
	/// yet; copied into DataCommon when the quest starts.
	/// </summary>
	private bool _isNewQuest					= false;
	/// <summary>
	/// UIRoot found in Init; it is the parent for the sweep popup and the error dialogs, so
	/// sweeping needs Init to have run.
	/// </summary>
	private GameObject _rootObj					= null;
	private int _storyId						= 0;

	private readonly float SCALE_ITEMICON = 0.5f ;
	//================================================================================
	// 関数
	//================================================================================

	//---------------------------------------------------------------------------
	/*!	@brief   初期化
		@param   quest : クエストデータ
		@param   uqw   : UIQuestWindowインスタンス
	*/
	//---------------------------------------------------------------------------
	public void Init( ApiDef.t_questData quest
	                 ,UIQuestWindow uqw
	                 ,UIQuest_Quest questContaint
	                 ,int storyId )
	{
		_tQuest				= quest;
		_questWindow		= uqw;
		_questContaint		= questContaint;
		_storyId			= storyId;

		_rootObj = GameObject.FindGameObjectWithTag( "UIRoot" );

		_questIdLbl.text	= LocalizeText.GetLocalizeTextFormat( eLocalizeText.LocStoryId ,_storyId );
		_questNameLbl.text	= LocalizeText.GetLocalizeTextFormat( eLocalizeText.LocStoryName ,_storyId );
		_staminaValue.text	= _tQuest.stamina.ToString();

		// A missing reward list hides the whole reward area (the grid's parent); an empty list
		// does the same below.
		if( _tQuest.drop_reward == null )
		{
			_grid.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if( _tQuest.drop_reward.Count > 0 )
			{
				DataMaster.Item tItem = null;
				// Rewards beyond the number of icon slots aren't shown: with 3 icons and 5 rewards
				// only the first 3 appear.
				for( int i = 0 ; i < _rewordIcons.Length && i < _tQuest.drop_reward.Count ; i++)
				{
					_rewordIcons[i].transform.parent.gameObject.SetActive(true);
					DataCommon.Data.SetIcon_Item( ref _rewordIcons[i], _tQuest.drop_reward[i].Item_id, _tQuest.drop_reward[i].Item_type_id	);

					tItem = DataMaster.GetItemData( _tQuest.drop_reward[i].Item_type_id, _tQuest.drop_reward[i].Item_id );
					if( tItem == null )
					{
						return ;
					}
					_rewordFrames[i].spriteName = DataCommon.Data.GetFrameName( tItem.m_item_type_id ,tItem.m_rare_id );
					_rewordKiras[i].spriteName	= DataCommon.Data.GetKiraName ( tItem.m_item_type_id ,tItem.m_rare_id );
					// Pixel-perfect sizing comes first, so the half scale is applied to the
					// sprite's native size.
					_rewordIcons[i].MakePixelPerfect();
					_rewordIcons[i].transform.localScale *= SCALE_ITEMICON;
				}
				_grid.Reposition();
			}
			else
			{
				_grid.transform.parent.gameObject.SetActive(false);
			}
		}

		int num = 0;
		// 取得スター
		for( num = 0 ; num < _tQuest.max_star ; num++ )
		{
			_stars[ num ].spriteName = Define.QST_SPRNAME_STAR_ON;
		}
		
		// 未取得スター
		for( ; num < Define.QST_MAX_STAR_NUM ; num++ )
		{
			_stars[ num ].spriteName = Define.QST_SPRNAME_STAR_OFF;
		}

		// An is_new quest shows the new badge only while its story is unread, and no badge after
		// that. A quest with every star shows the completed badge, and any other quest shows the
		// cleared badge. Sweeping is enabled only in the all-stars case.
		if( _tQuest.is_new == 1 )
		{
			if( DataQuest.Data.ReadStory.Exists( (ApiDef.read_storyData x)=> x.story_id == _storyId ) )
			{
				_isNewQuest = false;
				_progressSpr.gameObject.SetActive(false);
			}
			else
			{
				_isNewQuest = true;
				_progressSpr.gameObject.SetActive(true);
				_progressSpr.spriteName = "btn_quest_txt_new";
			}

			SetSweepButton( _sweepOneBtn, false );
			SetSweepButton( _sweepTenBtn, false );

		}
		else if( _tQuest.max_star == Define.QST_MAX_STAR_NUM )
		{
			_isNewQuest = false;
			_progressSpr.gameObject.SetActive(true);
			_progressSpr.spriteName = "btn_quest_txt_com";
			SetSweepButton( _sweepOneBtn, true );
			SetSweepButton( _sweepTenBtn, true );
		}
		else
		{
			_isNewQuest = false;
			_progressSpr.gameObject.SetActive(true);
			_progressSpr.spriteName = "btn_quest_txt_cle";
			SetSweepButton( _sweepOneBtn, false );
			SetSweepButton( _sweepTenBtn, false );
		}
		_progressSpr.MakePixelPerfect();

		// Highlights the row whose group matches the target group kept in DataCommon.
		_targetFrame.SetActive( DataCommon.Data.Quest.TargetGroupId == _tQuest.group_id );
	}

	/*===================================================
	  UIEvent
	===================================================*/
	//---------------------------------------------------------------------------
	// クエスト開始
	public void OnReleaseQuest()
	{
		if( !_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) )
		{
			return;
		}
		if( !StoryBase.IsWaitTrigger )
		{
			StoryBase.MessageRelease();
			return;
		}
		// Blocked here and released by the UpdateContents callback once the QuestInfo content is
		// in place.
		_questWindow.SyvoraUIEvtMgr.UIEventReject = true ;
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002 );
		DataCommon.Data.Quest.QuestId				= _tQuest.quest_id;
		DataCommon.Data.Quest.GroupId				= _tQuest.group_id;
		DataCommon.Data.Quest.StoryID				= _storyId;
		DataCommon.Data.Quest.IsNewQuest			= _isNewQuest;
		// The story id is also written to PlayerPrefs under "storyID", so it persists outside this
		// session.
		PlayerPrefs.SetInt( "storyID", _storyId );

		// Reset first so a previous quest's ending doesn't carry over. The container's ending
		// story is attached only when _endingPlayStory is set and the story id ends in 3, e.g. 253
		// but not 254.
		DataCommon.Data.Quest.EndingID = 0;
		if( _questContaint._endingPlayStory && (_storyId % 10) == 3 )
		{
			DataCommon.Data.Quest.EndingID = _questContaint._endingStoryID;
		}
		
		_questWindow.CurrentQuestData = _tQuest;
		_questWindow.UpdateContents( UIQuestWindow.eContent.QuestInfo
		                            ,()=>{ _questWindow.SyvoraUIEvtMgr.UIEventReject = false ; } );

		StoryBase.Skip();
	}

	public void OnReleaseSweepOne()
	{
		if( !_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) )
		{
			return;
		}
		// Only one run's stamina cost is checked here. A shortage reported by the API comes back
		// as E_STAMINA and is handled in ApiSweepOne.
		if( _tQuest.stamina > DataUserInfo.Data.User.Stamina )
		{
			// スタミナがたりないの。
			_questWindow.ShortageStamina();
			return ;
		}
		_questWindow.SyvoraUIEvtMgr.UIEventReject = true ;
		// The player's stamina from before the sweep is passed along and ends up in the result
		// popup's SetEnemySweep.
		GameManager.Instance.StartCoroutine( ApiSweepOne( _tQuest.quest_id
	                                                    ,1
	                                                    ,DataUserInfo.Data.User.Stamina
	                                                    ,()=>{
		                                                        // This callback refreshes the menu dock rewards,
		                                                        // re-enables input and updates the container's
		                                                        // target item count.
		                                                        GameManager.Instance.StartCoroutine( UIMenuDock.RewardsRenew() );
			                                                    _questWindow.SyvoraUIEvtMgr.UIEventReject = false ;
		                                                        _questContaint.SetTargetItemNum();
		                                                      } ) );
	}

	public void OnReleaseSweepTen()
	{
		if( !_questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) )
		{
			return;
		}
		// Same check as the single sweep: one run's cost is compared, while the count of 10 goes
		// to the API.
		if( _tQuest.stamina > DataUserInfo.Data.User.Stamina )
		{
			// スタミナがたりないの。
			_questWindow.ShortageStamina();
			return ;
		}
		_questWindow.SyvoraUIEvtMgr.UIEventReject = true ;
		GameManager.Instance.StartCoroutine( ApiSweepOne( _tQuest.quest_id
	                                                    ,10
	                                                    ,DataUserInfo.Data.User.Stamina
	                                                    ,()=>{
		                                                        GameManager.Instance.StartCoroutine( UIMenuDock.RewardsRenew() );
			                                                    _questWindow.SyvoraUIEvtMgr.UIEventReject = false ;
		                                                        _questContaint.SetTargetItemNum();
		                                                      } ) );
	}

	/*===================================================
	  関数
	===================================================*/
	public static void SetSweepButton( LanritecUIButton button ,bool enable)
	{
		// Static and shared by both buttons. Besides toggling the button, it recolours the first
		// child UILabel: white text with a dark outline when enabled, and a muted pair of fixed
		// colours when disabled.
		button.isEnabled = enable;
		if(enable)
		{
			button.GetComponentInChildren<UILabel>().color = Color.white;
			button.GetComponentInChildren<UILabel>().effectColor = new Color( 0.45490196f, 0.08627451f, 0.0000f );
		}
		else
		{
			button.GetComponentInChildren<UILabel>().color = new Color( 0.57254905f, 0.5764706f, 0.7647059f );
			button.GetComponentInChildren<UILabel>().effectColor = new Color( 0.09803922f, 0.09803922f, 0.14117648f );
		}
	}
	private IEnumerator ApiSweepOne( int qid,int cnt,int stamina,System.Action act )
	{
		// The connecting indicator stays up until the callback has run.
		Loading.StartConnecting(false);
		IEnumerator cr = Api_09004_BattleRaid.CrApiComm( qid, cnt );

		yield return GameManager.Instance.StartCoroutine( cr );
		// Once the API coroutine has finished, its last yielded value is read as the response.
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		// act runs before the result is checked, so input is re-enabled and rewards refreshed even
		// when an error dialog follows.
		if( act!= null ){ act(); }
		Loading.FinishConnecting();

		// Fallback text for codes not listed below; those codes are also logged.
		eLocTextNum textNum = eLocTextNum.CharaErr5;

		switch( (LanritecApi.HC)res.HandlingCode )
		{
			// Success opens the sweep result popup under UIRoot and stops here without a dialog.
			case LanritecApi.HC.NORMAL_FINISH:
				UIQuestSweepPopup qsp = NGUITools.AddChild( _rootObj ,_questSweepWindow.gameObject).GetComponent<UIQuestSweepPopup>();
				qsp.SetEnemySweep( stamina );
				yield break;
			case (LanritecApi.HC)ApiDef.eResultCode.E_STAMINA:
				// スタミナが足りない
				textNum = eLocTextNum.QuestErrText3;
				break;
			// These raid codes fall through to one shared message, BattleErr1.
			case (LanritecApi.HC)ApiDef.eResultCode.E_RAID_TARGET:
				// キャラがターゲット
			case (LanritecApi.HC)ApiDef.eResultCode.E_RAID_WAVE:
				// ウェーブ数マックス
			case (LanritecApi.HC)ApiDef.eResultCode.E_RAID_RANKING:
				// ランキング圏外
			case (LanritecApi.HC)ApiDef.eResultCode.E_RAID_REWARD_SHORT:
				// アイテム在庫が足りない
			case (LanritecApi.HC)ApiDef.eResultCode.E_RAID_USER_LVUP:
				// ユーザLvUP
			case (LanritecApi.HC)ApiDef.eResultCode.E_RAID_REWARD_OVER:
				// アイテム在庫オーバー
				textNum = eLocTextNum.BattleErr1;
				break;
			default:
				LanritecDebug.LogError( string.Empty, this.GetType().Name );
				break;
		}
		// Waits until the player closes the OK dialog before the coroutine ends.
		yield return GameManager.Instance.StartCoroutine( CommonDialogManager.Instance.CrMessageDialog_OK( _rootObj
		                                                                                                  ,CommonDialogManager.eTitleKind.Error
		                                                                                                  ,LocalizeText.GetLocalizeTextFormat( textNum )
		                                                                                                  ) );
	}
}
