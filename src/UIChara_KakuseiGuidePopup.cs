/*
 * Shows a confirmation popup for awakening the current character, with the owned and required
 * awake items, combat power before and after, and the next awake stage's icon. InitWindow reads
 * everything from the UICharaManager found by tag, and the awake item shown is chosen by the
 * character's rarity. Confirming closes the popup and starts awakening on the power-up panel's
 * awake content.
 */
using UnityEngine;
using System.Collections.Generic;
using static CommonForm;

using static DataMaster;
using static DataMaster.EnumExtend;
using static ApiDef;

public class UIChara_KakuseiGuidePopup : SnkpPopWindow
{
#pragma warning disable 649
	[SerializeField]
	private List< GameObject > _NowSelectKakuseiItems;
	[SerializeField]
	private UILabel _NowSelectKakuseiItemNum;
	[SerializeField]
	private UILabel _UseSelectKakuseiItemNum;
	[SerializeField]
	private UILabel _playerNowCombatLabel;
	[SerializeField]
	private UILabel _playerUpCombatLabel;

	private readonly string _tagLog = "UIChara_DiaLvUpGuidePopup";





	private UICharaManager _UiCharMgr;
	[SerializeField]
	private CommonCharaIcon _icon1;
	[SerializeField]
	private CommonCharaIcon _icon2;
#pragma warning restore 649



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



		//今の覚醒アイテムゲット
		SetAwakeItemSprite();
		var itemData								= DataUserInfo.Data.GetItemData( eItemScope.CharaAwake , (int)_UiCharMgr.CurrentMChar.m_rare_id );
		// If the user owns none of this item, the owned label keeps its previous text.
		if( itemData != null ) { this._NowSelectKakuseiItemNum.text		= itemData.Num.ToString(); }
		var charAwake								= DataMaster.GetCharaAwakeData( _UiCharMgr.CurrentTChar.CharId , _UiCharMgr.CurrentTChar.AwakeId , false );
		// The required count comes from the awake data for the character's current awake stage.
		var awakeItem								= DataMaster.GetCharaAwakeItem( charAwake.id );
		_UseSelectKakuseiItemNum.text				= awakeItem.value.ToString();






		//今の戦闘力
		_playerNowCombatLabel.text			= _UiCharMgr.CurrentTChar.Lerp.CombatPoint.ToString();
		// The preview raises only the awake ID by one and keeps the level and evolution.
		var upStat							= ApiDef.GetLerpCharDataPlayerLevel( _UiCharMgr.CurrentTChar , _UiCharMgr.CurrentTChar.Level , _UiCharMgr.CurrentTChar.EvolutionId , _UiCharMgr.CurrentTChar.AwakeId + 1 );
		_playerUpCombatLabel.text			= upStat.CombatPoint.ToString();

		var m_char							= DataMaster.mChar.Find( c => c.id == _UiCharMgr.CurrentTChar.CharId );
		_icon1.Init( _UiCharMgr.CurrentTChar.CharId , _UiCharMgr.CurrentTChar.Id );
		// The second icon is built from master data at the next awake stage, while the first shows
		// the owned character.
		_icon2.Init( m_char , _UiCharMgr.CurrentTChar.AwakeId + 1 , _UiCharMgr.CurrentTChar.EvolutionId );
	}

	public void Init()
	{
	}

	protected override void SetDepth(int addDepth)
	{
		this._transformPopwindow.GetComponent< UIWidget >().depth += addDepth;
	}

	private void SetAwakeItemSprite()
	{
		var uiManager						= this._UiCharMgr;

		// Every object in the list gets the same icon and sparkle frame for the character's
		// rarity, and each must have children with exactly these names.
		foreach( var itemObj in this._NowSelectKakuseiItems )
		{
			var itemSpr						= itemObj.transform.FindChild( "KakuseiSozaiIcon" ).GetComponent< UISprite >();
			DataCommon.Data.SetIcon_Item( ref itemSpr , (int)uiManager.CurrentMChar.m_rare_id , (int)eItemScope.CharaAwake );

			var frameSpr					= itemObj.transform.FindChild( "KakuseiSozaiKiraFrame" ).GetComponent< UISprite >();
			frameSpr.spriteName				= DataCommon.Data.GetKiraName( (int)eItemScope.CharaAwake , (int)uiManager.CurrentMChar.m_rare_id );
		}
	}


	public void OnPushAwakeBtn()
	{
		// Closes first, then hands off to the awake content's start handler.
		this.CloseWindow();
		this._UiCharMgr._powup._awake._contentObj_Awake.StartAwakeBtn();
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
