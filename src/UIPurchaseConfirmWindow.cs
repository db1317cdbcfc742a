/*
 * Shows a confirmation popup for one shop item and performs the purchase. Init must run first: it
 * stores the item that PushOK and UpdateParam later read, and fills the labels according to the
 * price's item_type_id. Types 50 and 9 are supported; any other type logs an error. PushOK runs
 * the shop purchase coroutine. On success it refreshes the current screen's data, plays a "+N"
 * effect, re-reads the balances through UpdateParam and fires OnPushOkAct. On failure it closes
 * the window. UIEventReject is set while the request runs so that other taps are ignored.
 */
using UnityEngine;

/// <summary>
/// A little window to confirm if we want to buy a product.
/// </summary>
public class UIPurchaseConfirmWindow : SnkpPopWindow
{
	[SerializeField]
	private UISprite		_labelSprite;
	[SerializeField]
	private UILabel			_numValue;

	[SerializeField]
	private UILabel			_buyNum;
	[SerializeField]
	private UILabel			_desc;
	[SerializeField]
	private GameObject		_coinIcon;
	[SerializeField]
	private UISprite		_itemIcon;
	[SerializeField]
	private UISprite		_btnIcon;

	[SerializeField]
	private UILabel			_useNumValue;

	[SerializeField]
	private LanritecUIButton	_btn;

	[SerializeField]
	private GameObject		_prEffect;
	[SerializeField]
	private UISprite		_prEffSprite;

	ApiDef.shop_itemData _item;

	/// <summary>
	/// Called after a successful purchase, once the balances shown in this window have been
	/// refreshed.
	/// </summary>
	public System.Action	OnPushOkAct = null;					// Add on push ok button


	readonly string SPRNAME_EF_COIN		= "icon_coinset_01";
	readonly string SPRNAME_EF_STMN		= "icon_stamina_l";

	readonly string SPRNAME_TXT_USEDIA	= "midashi_txt_daiya";
	readonly string SPRNAME_TXT_USEITEM	= "midashi_txt_itemsyohi";
	
	protected override void InitWindow()
	{

	}
	
	/// <summary>
	/// The payment icon is set first, because the button icon at the end copies its atlas and
	/// sprite.
	/// </summary>
	public void Init(ApiDef.shop_itemData item)
	{
		_item = item;
		DataCommon.Data.SetIcon_Item(ref _itemIcon, item.price.item_id, item.price.item_type_id);

		// For type 50 prices the balance shown is GetDiaNum(). Items of type 52 also show the coin
		// icon and use the coin texts, and other items use the stamina texts.
		if (item.price.item_type_id == 50) {

			_labelSprite.spriteName = SPRNAME_TXT_USEDIA;
			_numValue.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText1, DataUserInfo.Data.GetDiaNum()); 
			if (item.item_type_id == 52) {
				_coinIcon.SetActive(true);
				if(_item.rewards != null && _item.rewards.Count > 0) {
					// The amount shown includes the first reward as a bonus: num 100 with a reward
					// of 20 shows 120.
					_buyNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopCoinText11, item.num + _item.rewards[0].Num);
                } else {
					_buyNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopCoinText11, item.num);
				}
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopCoinText12); 

				_prEffSprite.spriteName = SPRNAME_EF_COIN;
			} else {
				_buyNum.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText6 , item.num);
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText7); 

				_prEffSprite.spriteName = SPRNAME_EF_STMN;
			}
		} else if (item.price.item_type_id == 9) {
			_labelSprite.spriteName = SPRNAME_TXT_USEITEM;
			ApiDef.t_itemData chcItem = null;
			// For type 9 prices the balance is the user's ItemList entry whose ItemType is 9.
			chcItem = DataUserInfo.Data.ItemList.Find(x => x.ItemType == 9);
			if(chcItem != null) {
				_numValue.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText1 , chcItem.Num);
				if(_item.rewards != null && _item.rewards.Count > 0) {
					_buyNum.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText6 , item.num + _item.rewards[0].Num);
				} else {
					_buyNum.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText6 , item.num);
				}
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText10);
			} else {
				_numValue.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText1 , 0);
				SetBtnEnable(false);
				if(_item.rewards != null && _item.rewards.Count > 0) {
					_buyNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText9, item.num + _item.rewards[0].Num);
				} else {
					_buyNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText9 , item.num);
				}
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText12);
			}

			_prEffSprite.spriteName = SPRNAME_EF_STMN;
		} else {
			// An unsupported price type returns before the button icon and the cost label are
			// filled.
			LanritecDebug.LogError("値段が不正:" + item.price.item_type_id , "PchConfWdw");
			return;
		}
		
		// The atlas is copied together with the sprite name, so the button shows the same icon as
		// _itemIcon even when it comes from a different atlas.
		_btnIcon.atlas = _itemIcon.atlas;
		_btnIcon.spriteName = _itemIcon.spriteName;

		_useNumValue.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopCoinText13 , item.price.num);
	}
	
	/// <summary>
	/// Runs after a successful purchase to show the new balances. For type 52 items it asks the
	/// UICharaManager tagged "UIManager" to redraw currency. Other type 50 items are re-read from
	/// shop group 3 by id, so the price label follows any price change. For type 9 it disables the
	/// button once the count reaches 0.
	/// </summary>
	void UpdateParam()
	{
		if(_item.price.item_type_id == 50)
		{
			_numValue.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText1 , DataUserInfo.Data.GetDiaNum());
			if(_item.item_type_id == 52)
			{
				GameObject target = GameObject.FindGameObjectWithTag("UIManager");
				if (target != null)
				{
					UICharaManager uiManager = target.GetComponent<UICharaManager>();
					if(uiManager != null)
					{
						uiManager.UpdateCurrency();
					}
				}
			}
			else
			{
				_item = DataStore.Data.ShopData.Find(x => x.group == 3).items.Find(y => y.id == _item.id);
				_useNumValue.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopCoinText13 , _item.price.num);
			}
		}
		else if (_item.price.item_type_id == 9)
		{
			ApiDef.t_itemData chcItem = null;
			chcItem = DataUserInfo.Data.ItemList.Find(x => x.ItemType == 9);
			if(chcItem != null) {
				_numValue.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText1 , chcItem.Num);
				if(chcItem.Num == 0) {
					SetBtnEnable(false);
				}
			} else {
				_numValue.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText1 , 0);
				SetBtnEnable(false);
			}
		} else {
			LanritecDebug.LogError("値段が不正:" + _item.price.item_type_id , "PchConfWdw");
			return;
		}
	}
	
	/// <summary>
	/// Raises the popup widget's depth by addDepth so that it draws above what it was stacked on.
	/// </summary>
	protected override void SetDepth (int addDepth)
	{
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
	}

	/**
	 * setup the button
	 */
	private void SetBtnEnable(bool isEnable) {
		if(isEnable) {
			_btn.isEnabled = true;
			// The chained assignment gives the button icon and the cost label the same colour.
			_btnIcon.color = _useNumValue.color = Color.white;
		} else {
			_btn.isEnabled = false;
			_btnIcon.color = _useNumValue.color = Define.COLOR_ENABLE_GLAY;
		}
    }
	
	public void PushOK()
	{
		// Blocks repeated taps while another UI event is in progress.
		if( !_syvoraUIEventMgr.IsUIEventAcceptable( true , false ) )
		{
			return;
		}
		
		// Set before any branch so a second tap cannot start another purchase. Each path that
		// finishes the flow inside this window clears it again.
		_syvoraUIEventMgr.UIEventReject = true;
		
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002 );
		
		// Only type 50 prices are checked on this side. When GetDiaNum() is below price.num, a
		// shortage dialog opens instead of a request.
		if(_item.price.item_type_id == 50 && DataUserInfo.Data.GetDiaNum() < _item.price.num) {
			CommonDialogManager.Instance.ShowShortageDialog( transform.parent.gameObject , _item.price.num );
			_syvoraUIEventMgr.UIEventReject = false;
		}
		else{
			StartCoroutine(UIShopManager.ApiShopBuy(_item.id, 
			                                        ()=>{ //---------成功した時-----------
								// After a success, the data refresh is chosen by the current game
								// state: Home, Quest, Mission or Campaign. The refresh coroutine
								// runs on GameManager so it keeps going even if this window is
								// destroyed.
								GameManager.eGameState state = GameManager.Instance.GetNowState();
								if(state == GameManager.eGameState.Home)
								{
									GameManager.Instance.StartCoroutine(UIHomeManager.RewardsRenew());
								}
								else if(state == GameManager.eGameState.Quest)
								{
									GameManager.Instance.StartCoroutine(UIMenuDock.RewardsRenew());
								}
								else if(state == GameManager.eGameState.Mission)
								{
									GameManager.Instance.StartCoroutine(UIMissionManager.RenewMissions());
								}
								else if(state == GameManager.eGameState.Campaign)
								{
									GameManager.Instance.StartCoroutine(UICampaignManager.RenewMissions());
								}
								if(_item.rewards != null && _item.rewards.Count > 0) {
									// The popup effect's first child label shows the gained amount
									// including the first reward bonus, for example "+120" for num
									// 100 plus reward 20.
									_prEffect.transform.GetChild(0).GetComponent<UILabel>().text = "+" + (_item.num + _item.rewards[0].Num);
                                } else {
                                    _prEffect.transform.GetChild(0).GetComponent<UILabel>().text = "+" + _item.num;
								}
								_prEffect.GetComponent<UIPlayTween>().Play(true);

								// Balances are refreshed before OnPushOkAct runs, so callers
								// already see the updated labels.
								UpdateParam();

								if(OnPushOkAct != null) OnPushOkAct();

								LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_006 );

								_syvoraUIEventMgr.UIEventReject = false;
							},
							()=>{ //------------失敗した時-------------
								// On a failed purchase the window closes.
								CloseWindow();
							}));
		}		
	}
	
	public void PushClose()
	{
		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_003 );
		// Plays the close sound, then closes without buying.
		CloseWindow();
	}
}
