/*
 * Shows one coin shop entry. Init fills it from the shop item and records the owning window. A
 * click, when UI events are accepted, asks that window to open the purchase confirmation.
 */
using UnityEngine;

/// <summary>
/// A button of item to purchase in Zeni Shop.
/// </summary>
public class UIPurchaseItem_Coin : MonoBehaviour
{
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UILabel _nameLbl;
	[SerializeField]
	private UILabel _numLbl;
	[SerializeField]
	private UILabel _otokuLbl;
	[SerializeField]
	private UILabel _priceLbl;

	ApiDef.shop_itemData	_itemData;
	UIPurchaseWindow_Coin	_pWdw;
	
	readonly string SPRNAME_COINICON		= "icon_coinset_";
	
	/// <summary>
	/// The icon is chosen by iconID with two digits, so 3 gives "icon_coinset_03". MakePixelPerfect
	/// resizes the sprite to its native size.
	/// </summary>
	public void Init( ApiDef.shop_itemData itemData , int iconID , UIPurchaseWindow_Coin pWdw)
	{
		_itemData = itemData;
		_pWdw = pWdw;
		_icon.spriteName = SPRNAME_COINICON + iconID.ToString("00");
		_icon.MakePixelPerfect();
		_nameLbl.text = LocalizeText.GetLocalizeTextItemName( _itemData.item_type_id , _itemData.item_id );
		_numLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopCoinText1 , _itemData.num);
		// The bonus label appears only when the item has at least one reward, and it shows the
		// first reward's Num.
		if(_itemData.rewards != null && _itemData.rewards.Count > 0) {
			_otokuLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopCoinText2 , _itemData.rewards[0].Num);
			_otokuLbl.gameObject.SetActive(true);
		} else {
			_otokuLbl.gameObject.SetActive(false);
		}
		_priceLbl.text = _itemData.price.num.ToString();
	}
	
	public void OnClick()
	{
		if(!_pWdw.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ))
		{
			return;
		}
		
		_pWdw.PushItem(_itemData);
	}
}
