/*
 * Shows one stamina shop entry. It displays the cost, the amount gained and the user's balance of
 * the paying currency, and masks the entry when that balance is zero. A click, when UI events are
 * accepted, passes the item to the owning window's PushItem.
 */
using UnityEngine;

/// <summary>
/// A button of item to purchase in Stamina Shop.
/// </summary>
public class UIPurchaseItem_Stamina : MonoBehaviour
{
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UILabel _nameLbl;
	[SerializeField]
	private UILabel _numLbl;
	[SerializeField]
	private UILabel _descLbl;
    [SerializeField]
    private GameObject _maskObj;

	ApiDef.shop_itemData _itemData;
	UIPurchaseWindow_Stamina _pWdw;
	
	public void Init(ApiDef.shop_itemData itemData , UIPurchaseWindow_Stamina pWdw)
	{
		_itemData = itemData;
		_pWdw = pWdw;
		DataCommon.Data.SetIcon_Item(ref _icon, _itemData.price.item_id, _itemData.price.item_type_id);
		_icon.MakePixelPerfect();
		_nameLbl.text = LocalizeText.GetLocalizeTextItemName( _itemData.price.item_type_id , _itemData.price.item_id);
		_descLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText2 , _itemData.price.num , _itemData.num);
		// Type 50 prices show GetDiaNum(). All other types show the count of the ItemList entry
		// with ItemType 9.
		if(_itemData.price.item_type_id == 50)
		{
			_numLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText1 , DataUserInfo.Data.GetDiaNum());
		}
		else
		{
			ApiDef.t_itemData chcItem = null;
			chcItem = DataUserInfo.Data.ItemList.Find(x => x.ItemType == 9);

			// A missing entry or a count of 0 shows the mask. Init never hides the mask.
			if(chcItem != null) {
				_numLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopStaminaText1 , chcItem.Num);
				if(chcItem.Num == 0) {
					_maskObj.SetActive(true);
                }
            } else {
                _numLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText1, 0);
				_maskObj.SetActive(true);
			}
		}
	}
	
	public void OnClick()
	{
		if( !_pWdw.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ) )
		{
			return;
		}

		_pWdw.PushItem(_itemData);

	}
}
