/*
 * Opens a guide listing where a material item or a currency can be obtained, showing the owned
 * count, the icon and one row per scene. It depends on one of the two Init overloads having set
 * its data: a nonzero currency ID selects the currency layout, and otherwise the item master data
 * is required. Both layouts spawn a UIChara_GuideItem for each entry of
 * DataQuest.Data.GetItemScene and pass this popup, so rows can reach its event manager and
 * CurrentMCharaID. On the level power-up screen it can also offer buying levels with diamonds,
 * closing itself and opening that popup.
 */
using UnityEngine;

using static DataMaster;
using static ApiDef;
using static DataMaster.EnumExtend;

public class UIChara_GuidePopup : SnkpPopWindow
{
#pragma warning disable 649

	[SerializeField]
	private UISprite _iconSprite;
	[SerializeField]
	private UISprite _iconFrame;
	[SerializeField]
	private UISprite _iconKira;
	[SerializeField]
	private UILabel _nameLabel;
	[SerializeField]
	private UILabel _numLabel;
	[SerializeField]
	private UIScrollView _scroll;
	[SerializeField]
	private GameObject _scrollbarObj;
	[SerializeField]
	private GameObject _gridObj;
	[SerializeField]
	private GameObject _itemPref;

	[SerializeField]
	private UILabel _noContentsLabel;

	[SerializeField]
	private GameObject _diaLevelUpBtn;
			///< レベル上限を超えていない場合はダイヤレベルアップボタンを表示しない

	private readonly string _tagLog					= "UIChara_GuidePopup";

#pragma warning restore 649

	/// <summary>
	/// Zero means item mode; any other value switches InitWindow to the currency layout.
	/// </summary>
	private int			_currencyId				= 0;

	// ガイドを行いたいアイテムのマスターデータ
	private Item		_mItem;
	// ガイドを行いたいアイテムのユーザーデータ
	private t_itemData	_tItem;
	// 【検有申請 1035】ガイドポップアップを開いた画面のキャラIDを保持しておく
	public	int			CurrentMCharaID						= 0;






	public SyvoraUIEventMgr		SyvoraUIEvtMgr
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

		var uiCharMgr						= GameObject.FindWithTag( "UIManager" ).GetComponent< UICharaManager >();
		// The diamond level-up button appears only on the power-up screen's level content, and
		// only while the character is below its awake max level.
		if( uiCharMgr._sceneState == UICharaManager.eSceneState.PowUp &&
			uiCharMgr._powup._powup.CurrentContent == UIChara_PowupPanel.eContentType.Level &&
			uiCharMgr.CurrentTChar.Level < DataMaster.GetAwakeInfo( uiCharMgr.CurrentTChar.AwakeId ).max_level )///< 強化のレベルでカンストしていないなら
		{
			this._diaLevelUpBtn.SetActive( true );
		}
		else
		{
			this._diaLevelUpBtn.SetActive( false );
		}

		if( _currencyId != 0)
		{
			// In currency mode the count is the user's coin total, and the item frame and sparkle
			// are hidden.
			_numLabel.text			= "×" + DataUserInfo.Data.GetCoinNum();
			DataCommon.Data.SetIcon_Item( ref this._iconSprite , (int)eItemScope.Coin , this._currencyId );
			this._iconFrame.gameObject.SetActive( false );
			this._iconKira.gameObject.SetActive( false );
			this._nameLabel.text					= LocalizeText.GetLocalizeTextItemName( this._currencyId , (int)eItemScope.Coin );

			var getItemScene						= DataQuest.Data.GetItemScene;
			var count								= getItemScene.Count;
			for( var i = 0 ; i < count ; ++i )
			{
				var sozaiObj						= NGUITools.AddChild( this._gridObj , this._itemPref );
				var dropItemScript					= sozaiObj.GetComponent< UIChara_GuideItem >();
				dropItemScript.Init( getItemScene[ i ] , this );
			}
		}
		else
		{
			// Item mode cannot build its header without master data, so it logs and stops, leaving
			// the list unfilled.
			if( _mItem == null )
			{
				LanritecDebug.LogError( "mItemがnull" , this._tagLog );
				return;
			}

			if( _tItem != null )
			{
				// A missing user item means none owned, so it shows ×0.
				_numLabel.text						= "×" + _tItem.Num;
			}
			else
			{
				_numLabel.text						= "×0";
			}

			DataCommon.Data.SetIcon_Item( ref _iconSprite , _mItem.id , _mItem.m_item_type_id );
			this._iconSprite.MakePixelPerfect();
			this._iconFrame.spriteName				= DataCommon.Data.GetFrameName( _mItem.m_item_type_id , _mItem.m_rare_id );
			this._iconFrame.MakePixelPerfect();
			this._iconKira.spriteName				= DataCommon.Data.GetKiraName( _mItem.m_item_type_id , _mItem.m_rare_id );
			this._nameLabel.text					= LocalizeText.GetLocalizeTextItemName( _mItem.m_item_type_id , _mItem.id );

			var getItemScene						= DataQuest.Data.GetItemScene;
			var count								= getItemScene.Count;
			for( var i = 0 ; i < count ; ++i )
			{
				var sozaiObj						= NGUITools.AddChild( this._gridObj , this._itemPref );
				var dropItemScript					= sozaiObj.GetComponent< UIChara_GuideItem >();
				dropItemScript.Init( getItemScene[ i ] , this );
			}
		}

		// リストにコンテンツが無い
		if( this._gridObj.transform.childCount == 0 )
		{
			// An empty list hides the scroll view and its bar and shows a no-content message
			// instead.
			this._scroll.gameObject.SetActive( false );
			this._scrollbarObj.SetActive( false );
			this._noContentsLabel.gameObject.SetActive( true );
			this._noContentsLabel.text					= LocalizeText.GetLocalizeTextFormat( eLocTextNum.HeroText64 );
		}
		else
		{
			this._scroll.gameObject.SetActive( true );
			this._scrollbarObj.SetActive( true );
			this._noContentsLabel.gameObject.SetActive( false );

			// UpdateAnchors とすると位置を正しく更新しない
			this._gridObj.GetComponent< UIGrid >().Reposition();
			// The scroll view is reset after the grid lays out its children, so it measures the
			// new rows.
			this._scroll.ResetPosition();
			this._scroll.OnScrollBar();
		}
	}

	/// <summary>
	/// アイテム
	/// </summary>
	public void Init( Item mItem , t_itemData tItem , int requie , int mCharaId )
	{
		// Stores the item to guide for and the screen's chara ID, which rows later put into the
		// Chara scene when navigating.
		_mItem								= mItem;
		_tItem								= tItem;
		// 【検有申請 1035】ガイドポップアップを開いた画面のキャラIDを保持しておく
		this.CurrentMCharaID				= mCharaId;

		// アイテムだったな
		if( this._mItem.m_item_type_id == (int)eItemScope.Roomna || this._mItem.m_item_type_id == (int)eItemScope.LvupProduct )
		{
			// Only these two item types are written into the shared quest target, together with
			// the required count; PushClose resets it.
			DataCommon.Data.Quest.TargetItem.ItemType				= this._mItem.m_item_type_id;
			DataCommon.Data.Quest.TargetItem.ItemId					= this._mItem.id;
			DataCommon.Data.Quest.TargetItem.Requie					= requie;
		}
	}

	/// <summary>
	/// 通貨
	/// </summary>
	public void Init(int currencyId, int requie)
	{
		// Only the currency ID is kept; the count comes from the user's coin total in InitWindow.
		_currencyId							= currencyId;
	}

	protected override void SetDepth(int addDepth)
	{
		this._transformPopwindow.GetComponent< UIWidget >().depth			+= addDepth;

		// The scroll view has its own panel, so it is raised by the same amount to stay in line
		// with the popup's widgets.
		var scroll						= this._transformPopwindow.FindChild( "Contents/Scroll View" ).GetComponent< UIPanel >();
		scroll.depth					+= addDepth;
	}

	public void OnPushDaiaLvUpBtn()
	{
		var chara						= GameObject.FindWithTag( "UIManager" ).GetComponent< UICharaManager >();

		// Does nothing for a character already at its awake max level.
		if( chara.CurrentTChar.Level == DataMaster.GetAwakeInfo( chara.CurrentTChar.AwakeId ).max_level )		return;

		chara.ShowDiaLvUpPopup_Item( chara.CurrentMChar.id );
		// Closing through PushClose also resets the quest target item and switches on event
		// rejection after the level-up popup is requested.
		this.PushClose();

	}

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
