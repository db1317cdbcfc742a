/*
 * Shows a confirmation popup for evolving the current character with diamonds, previewing combat
 * power and the icon one evolution stage up, then starting the evolution on the power-up panel.
 * The price is not computed here: InitWindow displays whatever NeedUseDia holds, and
 * OnPushDiaPowUpBtn compares that same value with the held diamonds.
 */
using UnityEngine;
using static CommonForm;

using static DataMaster;
using static ApiDef;

public class UIChara_DiaPowUpGuidePopup : SnkpPopWindow
{
	[SerializeField]
	private UILabel _playerNowCombatLabel;
	[SerializeField]
	private UILabel _playerUpCombatLabel;
	[SerializeField]
	private UILabel _NowDiaNum;
	[SerializeField]
	private UILabel _NeedDiaNum;

	private readonly string _tagLog = "UIChara_DiaLvUpGuidePopup";





	private UICharaManager	_UiCharMgr;
	[SerializeField]
	private CommonCharaIcon _icon1;
	[SerializeField]
	private CommonCharaIcon _icon2;

	/// <summary>
	/// Public so the opener can set the price; this class only reads it.
	/// </summary>
	public int NeedUseDia;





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
		_UiCharMgr	= GameObject.FindWithTag( "UIManager" ).GetComponent< UICharaManager >();
		if( _UiCharMgr == null )
		{
			LanritecDebug.LogError( "UICharaManagerがnull" , this._tagLog );
			return;
		}

		var data				= DataUserInfo.Data.GetDiaNum();
		_NowDiaNum.text			= data.ToString();






		//今の戦闘力
		_playerNowCombatLabel.text			= _UiCharMgr.CurrentTChar.Lerp.CombatPoint.ToString();
		// The preview keeps the level and awake stage and raises only the evolution ID by one.
		var upStat							= ApiDef.GetLerpCharDataPlayerLevel( _UiCharMgr.CurrentTChar , _UiCharMgr.CurrentTChar.Level , _UiCharMgr.CurrentTChar.EvolutionId + 1 , _UiCharMgr.CurrentTChar.AwakeId );
		_playerUpCombatLabel.text			= upStat.CombatPoint.ToString();


		_NeedDiaNum.text					= this.NeedUseDia.ToString();

		var m_char							= DataMaster.mChar.Find( c => c.id == _UiCharMgr.CurrentTChar.CharId );
		_icon1.Init( _UiCharMgr.CurrentTChar.CharId , _UiCharMgr.CurrentTChar.Id );
		// The second icon is built from master data for the next evolution stage, while the first
		// shows the owned character.
		_icon2.Init( m_char , _UiCharMgr.CurrentTChar.AwakeId , _UiCharMgr.CurrentTChar.EvolutionId + 1 );


	}

	public void Init()
	{
	}

	protected override void SetDepth(int addDepth)
	{
		this._transformPopwindow.GetComponent< UIWidget >().depth += addDepth;
	}

	public void OnPushDiaPowUpBtn()
	{
		if( !this._syvoraUIEventMgr.IsUIEventAcceptable( true , false ) )	return;

		// With too few diamonds it shows the shortage dialog and keeps this popup open; otherwise
		// it closes before starting the evolution.
		if( DataUserInfo.Data.GetDiaNum() < NeedUseDia )
		{
			CommonDialogManager.Instance.ShowShortageDialog( this.transform.parent.gameObject , NeedUseDia );
		}
		else
		{
			this.CloseWindow();
			this._UiCharMgr._powup._powup._powup.StartCharPowUpByDia();
		}
	}
	/// <summary>
	/// OK and Cancel only close; PushClose also resets the quest target item and sets event
	/// rejection.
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
		this._syvoraUIEventMgr.UIEventReject		= true;
	}
	public void OnFinishedPopup()
	{
	}
	public void OnFinishedPopdown()
	{
	}
}
