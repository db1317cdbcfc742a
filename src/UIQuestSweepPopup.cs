/*
 * Plays the sweep result sequence. SetEnemySweep lays out a bonus header and one EnemySweeper row
 * per raid reward. StartEnemySweep then opens the rows' boxes one by one, scrolls the list and
 * ends with LevelUp. SkipEnemySweep shortens the remaining waits and shows every box's item at
 * once. Closing the popup also calls LevelUp, whose flag lets the rank-up popup appear once. In
 * the quest state, InitWindow also lists the event characters and their multipliers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using static CommonDialogManager_NS;

public class UIQuestSweepPopup : SnkpPopWindow
{
	[SerializeField] private UIGrid _grid = null;
	[SerializeField] private UIScrollView _scroll = null;
	[SerializeField] private EnemySweeper _sweepPref = null;
	[SerializeField] private GameObject _sweepEffPref = null;
	[SerializeField] private EnemySweeper _sweepBonusPref = null;
	[SerializeField] private GameObject _rankUpPrefab = null;
	[SerializeField] private UIScrollBar _scrollBar = null;

	private List<EnemySweeper> _sweepList = null;
	/// <summary>
	/// Row heights in creation order: index 0 is the bonus header, then one entry per reward row;
	/// these set the scroll steps.
	/// </summary>
	private List<float> _scrollHeight = null;
	private float offsetY = 0;
	private float _maxHeight = 0;
	/// <summary>
	/// Set by the first LevelUp call, so the rank-up popup appears once even though both the end of
	/// the sequence and closing call LevelUp.
	/// </summary>
	private bool _levelUpCheck = false;
	private bool _isSkip = false;
	private int _stamina;

	[SerializeField] private GameObject _frontMask = null;

	[SerializeField] private GameObject _eventBonusObj = null;
	[SerializeField] private UIGrid _eventGrid = null;
	[SerializeField] private UITexture[] _eventChara = null;
	[SerializeField] private UILabel[] _eventCrossLbl = null;
	[SerializeField] private UILabel[] _eventMgnLbl = null;

	// 演出用定数
	private float _waitTime = 0.5f;

	private readonly Color COL_EVTLBL_ON_TOP	= new Color( 1f      ,1f     ,1f );		// ミッション有効・トップ
	private readonly Color COL_EVTLBL_ON_BTM	= new Color( 0.84f   ,0.69f  ,0.00f );	// ミッション有効・ボトム
	private readonly Color COL_EVTLBL_OFF		= new Color( 0.42f   ,0.42f  ,0.42f );	// ミッション無効

	protected override void InitWindow()
	{
		if( GameManager.Instance.GetNowState() == GameManager.eGameState.Quest )
		{
			SetEventChara();
		}
	}

	public void SetEnemySweep( int stamina )
	{
		// The front mask covers the popup during the sequence and is lowered by LevelUp and at the
		// sequence's end.
		_frontMask.SetActive( true );
		_stamina = stamina;
		float height = 0f;
		_maxHeight = 0;
		_scrollHeight = new List<float>();
		_sweepList = new List<EnemySweeper>();

		EnemySweeper obj = NGUITools.AddChild( _grid.gameObject,_sweepBonusPref.gameObject).GetComponent<EnemySweeper>();
		obj.transform.localPosition = new Vector3( 0, offsetY + 20, 0);
		height = obj.SetUpBonus() + 10;
		offsetY += height;
		_maxHeight += height;
		_scrollHeight.Add(height);

		// A note with the run count is shown only for 2 to 9 runs, e.g. 7; a single run or a full
		// 10 shows none.
		if(DataBattle.BattleRaid.raid_reward.Count < 10 && DataBattle.BattleRaid.raid_reward.Count > 1)
		{
			obj.LowStaminaLabel.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.QuestText10, DataBattle.BattleRaid.raid_reward.Count);
		}
		else
		{
			obj.LowStaminaLabel.text = string.Empty;
		}

		// Reward rows are created from the last reward down to the first, each placed at the
		// running offsetY.
		for( int i = DataBattle.BattleRaid.raid_reward.Count -1; i >= 0; i-- )
		{
			EnemySweeper enemy = NGUITools.AddChild( _grid.gameObject,_sweepPref.gameObject).GetComponent<EnemySweeper>();
			enemy.transform.localPosition = new Vector3( 0, offsetY, 0);
			height = enemy.SetUp( i );
			offsetY += height;
			_maxHeight += height;
			_scrollHeight.Add(height);
			_sweepList.Add(enemy);
		}
		// Takes the header's share out of the running totals: with a header height of 210, offsetY
		// drops by 110 and _maxHeight by 300.
		offsetY -= _scrollHeight[0] - 100;
		_maxHeight -= (_scrollHeight[0] * 2) - 20 - 100;

		_scroll.ResetPosition();
		// With one reward or none there is nothing to scroll, so the scroll view is turned off.
		if( DataBattle.BattleRaid.raid_reward.Count <= 1)
		{
			_scroll.enabled = false;
		}
		
		StartCoroutine( StartEnemySweep() );
	}

	public IEnumerator StartEnemySweep()
	{
		yield return new WaitForSeconds( 0.5f );
		// Each row waits _waitTime before its box opens, so SkipEnemySweep's 0.1 speeds up the
		// rows still to come.
		for( int i = DataBattle.BattleRaid.raid_reward.Count - 1; i >= 0; i-- )
		{
			yield return new WaitForSeconds( _waitTime );
			_sweepList[i].BoxOpen();
			// The last row processed gets the sweep effect, placed 90 lower per full line of
			// rewards: 7 rewards with maxPerLine 5 give -155 - 90 = -245.
			if( i == 0 )
			{
				// スイープ演出
				LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_025 );	// ”ストンッ”っていう演出音
				GameObject sweepObj = NGUITools.AddChild( _sweepList[i].gameObject,_sweepEffPref);
				sweepObj.transform.localPosition = new Vector3( 0, -155 - ( 90 * (DataBattle.BattleRaid.raid_reward[i].reward_list.Count / _grid.maxPerLine )), 0 );
			}
			else
			{
				// ボックス開ける音
				LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_bt_020 );
				yield return new WaitForSeconds( _waitTime * 2 );
				float valueFrom = _scrollBar.value;
				float valueTo = _scrollBar.value;
				if(DataBattle.BattleRaid.raid_reward.Count > 1)
				{
					if( i != 0 )
					{
						valueTo = _scrollBar.value + ( _scrollHeight[i] / _maxHeight);
					}
					else
					{
						valueTo = _scrollBar.value + ( ( _scrollHeight[i] -70 ) / _maxHeight);
					}
				}
				// iTween calls SetValue by name on each update, moving the scroll bar by the row's
				// share of _maxHeight with a spring ease.
				iTween.ValueTo( gameObject, iTween.Hash( "from", valueFrom, "to", valueTo, "time", _waitTime, "easeType", iTween.EaseType.spring, "onupdate", "SetValue") );
				offsetY -= _scrollHeight[i];
			}
		}
		yield return new WaitForSeconds( 0.5f );
		LevelUp();
		_frontMask.SetActive(false);
	}
	
	private void SetValue( float value )
	{
		_scrollBar.value = value;
	}
	
	public void SkipEnemySweep()
	{
		_isSkip = true;
		_waitTime = 0.1f;
		for(int i = 0; i < _sweepList.Count; i++)
		{
			BoxOpen[] boxOpen = _sweepList[i].GetComponentsInChildren<BoxOpen>();
			for(int j = 0; j < boxOpen.Length; j++)
			{
				// Each box is switched straight to its opened look: box and effect hidden, item
				// and item background shown.
				boxOpen[j].transform.FindChild("Box").gameObject.SetActive(false);
				boxOpen[j].transform.FindChild("Effect").gameObject.SetActive(false);
				boxOpen[j].transform.FindChild("Effect").GetComponent<UISprite>().enabled = false;
				boxOpen[j].transform.FindChild("Item").gameObject.SetActive(true);
				boxOpen[j].transform.FindChild("ItemBg").GetComponent<UISprite>().enabled = true;
			}
		}
	}

	public void LevelUp()
	{
		_syvoraUIEventMgr.UIEventReject = true ;
		_frontMask.SetActive( false );
		if( _levelUpCheck )
		{
			return;
		}
		// Only the first call checks is_levelup; later calls return above.
		_levelUpCheck = true;
		if( DataBattle.BattleRaid.user_levelup.is_levelup != 0 )
		{
			GameObject obj = GameObject.FindGameObjectWithTag( "UIRoot" );

			// The stamina from before the sweep, kept by SetEnemySweep, goes to the rank-up popup.
			NGUITools.AddChild( obj ,_rankUpPrefab ).GetComponent< UICommon_RankUpPopup >().Init( UICommon_RankUpPopup.Type.SWEEP ,_stamina );
		}
		_syvoraUIEventMgr.UIEventReject = false ;
	}

	void SetEventChara()
	{
		DataEvent.Master masterData = DataEvent.Instance.GetMasterData();

		if( masterData.CharData != null )
		{
			bool isPossess = false;

			for( int i = 0 ; i < masterData.CharData.Count ; i++ )
			{
				_eventChara[i].gameObject.SetActive(true);
				
				isPossess = DataUserInfo.Data.HasChara( masterData.CharData[ i ].m_char_id );
				_eventChara[i].mainTexture = ABLoaderEvent.GetEffectCharaIcon( masterData.CharData[ i ].m_char_id ,isPossess ) ;
				// 倍率（例：☓5）
				_eventMgnLbl[i].text = masterData.CharData[ i ].magnification.ToString( string.Empty );
				// Owned characters get the white-to-gold gradient on both labels; characters not
				// owned get flat grey.
				if( isPossess )
				{
					_eventCrossLbl[i].gradientTop = _eventMgnLbl[i].gradientTop = COL_EVTLBL_ON_TOP;
					_eventCrossLbl[i].gradientBottom = _eventMgnLbl[i].gradientBottom = COL_EVTLBL_ON_BTM;
				}
				else
				{
					_eventCrossLbl[i].gradientTop = _eventMgnLbl[i].gradientTop = COL_EVTLBL_OFF;
					_eventCrossLbl[i].gradientBottom = _eventMgnLbl[i].gradientBottom = COL_EVTLBL_OFF;
				}
			}
			_eventBonusObj.SetActive(true);
			_eventGrid.Reposition();
		}
	}

	//==================================================================================================
	//	UIEvent
	//==================================================================================================
	public void OnPushClose()
	{
		CloseWindow();
		// LevelUp also runs on close, so closing before the sequence finishes still shows any
		// rank-up popup.
		LevelUp();
	}
	public void OnFinishedPopup()
	{

	}
	public void OnFinishedPopdown()
	{
	}
}
