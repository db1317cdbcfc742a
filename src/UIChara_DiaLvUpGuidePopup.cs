/*
 * Shows a popup where the player picks how many levels to buy for the current character with
 * diamonds, previewing the level, combat power and diamond cost before handing the chosen level
 * gain to the level-up panel. InitWindow reads the character from the UICharaManager found by the
 * "UIManager" tag and starts the target one level above the current one. The plus and minus
 * buttons, tapped or held, all go through ChangeLevel, which rebuilds every preview. The handlers
 * keep NowSetLevel between current level + 1 and MaxLevel, and NowUseDia holds the cost that is
 * checked on confirm.
 */
using UnityEngine;
using System.Collections.Generic;
using static CommonForm;

using static DataMaster;
using static DataMaster.EnumExtend;
using static ApiDef;

public class UIChara_DiaLvUpGuidePopup : SnkpPopWindow
{
#pragma warning disable 649
	private Item _mItem;

	[SerializeField]
	private UILabel _NowDiaNum;
	[SerializeField]
	private UILabel _UseDiaNum;
	[SerializeField]
	private UILabel _playerNowLvLabel;
	[SerializeField]
	private UILabel _playerUpLvLabel;
	[SerializeField]
	private UILabel _playerNowCombatLabel;
	[SerializeField]
	private UILabel _playerUpCombatLabel;
	[SerializeField]
	private LanritecUIButton _playerNowLvUpBtn;
	[SerializeField]
	private LanritecUIButton _playerNowLvDownBtn;
	[SerializeField]
	private CommonCharaIcon _icon1;

	private readonly string _tagLog = "UIChara_DiaLvUpGuidePopup";

#pragma warning restore 649

	private UICharaManager _UiCharMgr;
	/// <summary>
	/// Level the player is about to reach; the plus and minus handlers keep it between current
	/// level + 1 and MaxLevel.
	/// </summary>
	private int NowSetLevel;
	private int MaxLevel;
	/// <summary>
	/// Diamond cost for NowSetLevel, refreshed whenever the target changes and compared with the
	/// held diamonds in OnPushLvUpBtn.
	/// </summary>
	private int NowUseDia;
	private bool				_isHold						= false;
	/// <summary>
	/// Running hold-to-repeat coroutine, kept so that a new hold stops the previous one and two
	/// loops never step the level at the same time.
	/// </summary>
	private Coroutine			_crHoldBtn;





	public SyvoraUIEventMgr SyvoraUIEvtMgr
	{
		get
		{
			return _syvoraUIEventMgr;
		}
	}

	protected override void InitWindow()
	{
		// 【03_15 追加】02_22 のリファクタリングを反映できていなかったので修正
		if( DataQuest.Data.GetItemScene == null )
		{
			LanritecDebug.LogError( "GetItemSceneがnull" , this._tagLog );
			return;
		}
		_UiCharMgr	= GameObject.FindWithTag( "UIManager" ).GetComponent< UICharaManager >();
		if( _UiCharMgr == null )
		{
			LanritecDebug.LogError( "UICharaManagerがnull" , this._tagLog );
			return;
		}

		var data				= DataUserInfo.Data.GetDiaNum();
		_NowDiaNum.text			= data.ToString();



        // The level cap comes from the awake data, so it depends on the character's current awake
        // stage.
        MaxLevel                    = DataMaster.GetAwakeInfo(_UiCharMgr.CurrentTChar.AwakeId).max_level;

		// A character already at the cap has nothing to buy, so the popup closes itself at once.
		if( _UiCharMgr.CurrentTChar.Level == this.MaxLevel )
		{
			LanritecDebug.LogErrorContinue( "最大レベルのキャラで開かれた" , _tagLog );
			this.CloseWindow();
			return;
		}

		//今のレベル
		_playerNowLvLabel.text				= _UiCharMgr.CurrentTChar.Level.ToString();
		// The preview starts one level up, the smallest possible purchase.
		NowSetLevel							= _UiCharMgr.CurrentTChar.Level + 1;
		_playerUpLvLabel.text				= NowSetLevel.ToString();
		//今の戦闘力
		_playerNowCombatLabel.text			= _UiCharMgr.CurrentTChar.Lerp.CombatPoint.ToString();
		// Combat power for the target is computed for that level rather than read from the
		// character.
		ApiDef.LerpCharData upStatus				= ApiDef.GetLerpCharDataPlayerLevel( _UiCharMgr.CurrentTChar , NowSetLevel );
		_playerUpCombatLabel.text			= upStatus.CombatPoint.ToString();

		//ダイヤ消費
		this.NowUseDia						= GetNeedDiamond( this._UiCharMgr.CurrentTChar , NowSetLevel - _UiCharMgr.CurrentTChar.Level , this.MaxLevel );
		this._UseDiaNum.text				= this.NowUseDia.ToString();

		_icon1.Init( _UiCharMgr.CurrentTChar.CharId , _UiCharMgr.CurrentTChar.Id );





		// ーボタン
		this._playerNowLvDownBtn.isEnabled	= false;
		// ＋ボタン
		if( this.NowSetLevel == this.MaxLevel )
		{
			// At init the minus button is disabled because the target is already the minimum; plus
			// is disabled only when a single level reaches the cap.
			this._playerNowLvUpBtn.isEnabled	= false;
		}
	}

	protected override void SetDepth(int addDepth)
	{
		// Raises the popup root widget's depth by addDepth so it draws above what it is stacked
		// on.
		this._transformPopwindow.GetComponent< UIWidget >().depth += addDepth;
	}

	public void OnPushDiaLvUpBtn()
	{
		// Guards against a tap on a stale button state, so the target never goes past MaxLevel.
		if( NowSetLevel >= MaxLevel )
		{
			LanritecDebug.LogErrorContinue( "最高レベルで+ボタンが押された" , this._tagLog );
			return;
		}

		ChangeLevel( 1 );
	}

	public void OnPushDiaLvDownBtn()
	{
		// The lowest allowed target is one level above the current level, so the purchase is never
		// zero levels.
		if( NowSetLevel <= _UiCharMgr.CurrentTChar.Level + 1 )
		{
			LanritecDebug.LogErrorContinue( "最低レベルで-ボタンが押された" , this._tagLog );
			return;
		}

		ChangeLevel( -1 );
	}

	private void ChangeLevel( int diff )
	{
		// Every preview and both button states are rebuilt from NowSetLevel, so callers only pass
		// a step of +1 or -1.
		this.NowSetLevel				+= diff;
		this._playerUpLvLabel.text		= NowSetLevel.ToString();
		ApiDef.LerpCharData upStatus			= ApiDef.GetLerpCharDataPlayerLevel( _UiCharMgr.CurrentTChar , NowSetLevel );
		_playerUpCombatLabel.text		= upStatus.CombatPoint.ToString();


		// Cost takes the number of levels gained; for example, current level 10 and target 13 give
		// addLevel 3.
		this.NowUseDia					= GetNeedDiamond( this._UiCharMgr.CurrentTChar , NowSetLevel - _UiCharMgr.CurrentTChar.Level , this.MaxLevel );
		this._UseDiaNum.text			= this.NowUseDia.ToString();

		// ＋ボタン
		SetBtnEnabled( this._playerNowLvUpBtn , this.NowSetLevel == this.MaxLevel ? false : true );
		// ーボタン
		SetBtnEnabled( this._playerNowLvDownBtn , this.NowSetLevel == _UiCharMgr.CurrentTChar.Level + 1 ? false : true );
	}

	public void OnHoldDiaLvUpBtn()
	{
		if( this._crHoldBtn != null )	this.StopCoroutine( _crHoldBtn );
		// Stops any earlier hold loop first so that up and down holds cannot run together.
		this._crHoldBtn		= this.StartCoroutine( this.CrHoldBtn( true ) );
	}

	public void OnHoldDiaLvDownBtn()
	{
		if( this._crHoldBtn != null )	this.StopCoroutine( _crHoldBtn );
		this._crHoldBtn		= this.StartCoroutine( this.CrHoldBtn( false ) );
	}

	private System.Collections.IEnumerator CrHoldBtn( bool isUp )
	{
		// A single WaitForSeconds is reused, so each repeat waits 0.1 s.
		var waitSec					= new WaitForSeconds( 0.1f );

		this._isHold				= true;
		int diff;
		if( isUp )
		{
			diff					= 1;
			while( this.NowSetLevel < this.MaxLevel )
			{
				// The first step runs before the hold check, so even a brief hold moves the level
				// once; after that it repeats every 0.1 s until the button is released or the
				// limit is reached.
				this.ChangeLevel( diff );
				yield return waitSec;

				if( !this._playerNowLvUpBtn.isHold ) yield break;
			}
		}
		else
		{
			diff					= -1;
			// Mirror of the up loop, stopping at one level above the current level.
			while( this.NowSetLevel > this._UiCharMgr.CurrentTChar.Level + 1 )
			{
				this.ChangeLevel( diff );
				yield return waitSec;

				if( !this._playerNowLvDownBtn.isHold ) yield break;
			}
		}
	}

	private void SetBtnEnabled( LanritecUIButton btn , bool btEnable )
	{
		btn.isEnabled				= btEnable;
	}

	// ダイヤ消費量を計算する
	private int GetNeedDiamond( t_charData t_char , int addLevel , int maxLevel )
	{
		// A request past the cap logs an error and reports a cost of 0.
		if( t_char.Level + addLevel > maxLevel )
		{
			LanritecDebug.LogError( "最大レベルを超える要求" , this.GetType().Name );
			return 0;
		}

		var exp1					= t_char.Exp;

		var level2					= t_char.Level + addLevel;
		// The missing experience is the exp value stored for the target level minus the
		// character's current Exp.
		var exp2					= DataMaster.GetLevelInfo( (int)eStatusLv.PlayerLv , level2 ).exp;

		var needExp					= exp2 - exp1;



		// Each started block of 100 exp costs one diamond, rounded up; for example, Exp 1250 and a
		// stored value of 1480 give needExp 230, then 2.3, so 3 diamonds.
		int costDia					= Mathf.CeilToInt( needExp / 100.0f );



		return costDia;
	}

	public void OnPushLvUpBtn()
	{
		if( !this._syvoraUIEventMgr.IsUIEventAcceptable( true , false ) )	return;






		// With too few diamonds it shows the shortage dialog under the popup's parent and leaves
		// this popup open.
		if( DataUserInfo.Data.GetDiaNum() < NowUseDia )
		{
			CommonDialogManager.Instance.ShowShortageDialog( this.transform.parent.gameObject , NowUseDia );
		}
		else
		{
			// The popup closes first, and then the level panel receives the number of levels to
			// gain, not the target level.
			this.CloseWindow();
			this._UiCharMgr._powup._powup._level.OnPushDiause( this.NowSetLevel - this._UiCharMgr.CurrentTChar.Level );
		}

	}
	/// <summary>
	/// OK and Cancel only close; unlike PushClose, they keep the quest target item and leave event
	/// rejection as it is.
	/// </summary>
	public void PushOK()
	{
		CloseWindow();
	}
	public void PushCancel()
	{
		CloseWindow();
	}
	public void PushClose()
	{
		//アイテムの情報リセット
		DataCommon.Data.Quest.TargetItem.Reset();
		CloseWindow();
		// Sets rejection on the shared event manager after closing, the same flag the guide rows
		// set before navigating.
		this._syvoraUIEventMgr.UIEventReject		= true;
	}
	public void OnFinishedPopup()
	{
	}
	public void OnFinishedPopdown()
	{
	}
}
