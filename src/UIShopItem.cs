/*
 * Fills one shop entry's icon, name, price and markers from a shop item record and forwards taps
 * to the shop manager. Init must run before OnPushItem, because the tap handler passes on the
 * record and manager that Init stores.
 */
using UnityEngine;

public class UIShopItem : MonoBehaviour
{
	private ApiDef.shop_itemData _shopItemDat;
	private UIShopManager _sMgr;

	[SerializeField] private LanritecUIButton _itemBtn;
	[SerializeField] private UISprite _iconSprite;
	[SerializeField] private UISprite _iconFrame;
	[SerializeField] private UISprite _iconKira;
	[SerializeField] private UILabel _itemNum;
	[SerializeField] private GameObject _saleObj;
	[SerializeField] private GameObject _poti;
	[SerializeField] private UILabel _name;
	[SerializeField] private UISprite _useIconSprite;
	[SerializeField] private UILabel _useValue;
	[SerializeField] private GameObject _soldoutObj;

	private readonly string SPRNAME_SALE_FRAME = "window_kakoi_red";
	private readonly float SCALE_ITEMICON = 0.64f;

	public void Init(ApiDef.shop_itemData shopItem, UIShopManager sMgr)
	{
		this._shopItemDat = shopItem;
		this._sMgr = sMgr;

		DataCommon.Data.SetIcon_Item(ref this._iconSprite, shopItem.item_id, shopItem.item_type_id);
		this._iconSprite.MakePixelPerfect();
		// The scale is applied after pixel-perfect sizing, so the icon ends at 0.64 of its native
		// size, e.g. 100 px becomes 64 px.
		this._iconSprite.transform.localScale *= SCALE_ITEMICON;

		// The "#,0" format groups thousands, so 12345 shows as "12,345" and 0 shows as "0".
		this._itemNum.text = shopItem.num.ToString("#,0");

		// The listed type ids skip the rarity lookup and hide the frame and kira sprites. Every
		// other type takes both sprite names from the master-data rarity.
		if(shopItem.item_type_id == 52 || 
			shopItem.item_type_id == 50 ||
			shopItem.item_type_id == 53 ||
			shopItem.item_type_id == 51 ||
			shopItem.item_type_id == 54 ||
			shopItem.item_type_id == 101 ||
			shopItem.item_type_id == 102 ||
			shopItem.item_type_id == 103 ||
			shopItem.item_type_id == 200 ||
			shopItem.item_type_id == 201)
		{
			this._iconFrame.gameObject.SetActive(false);
			this._iconKira.gameObject.SetActive(false);
		}
		else
		{
			int rareId = DataMaster.GetItemData(shopItem.item_type_id, shopItem.item_id).m_rare_id;
			this._iconFrame.spriteName = DataCommon.Data.GetFrameName(shopItem.item_type_id, rareId);
			this._iconKira.spriteName = DataCommon.Data.GetKiraName(shopItem.item_type_id, rareId);
		}

		this._name.text = LocalizeText.GetLocalizeTextItemName(shopItem.item_type_id, shopItem.item_id, new object[0]);

		DataCommon.Data.SetIcon_Item(ref this._useIconSprite, shopItem.price.item_id, shopItem.price.item_type_id);

		this._useValue.text = shopItem.price.num.ToString("#,0");

		// A sold-out entry shows only the sold-out marker. The sale and poti objects keep whatever
		// state the prefab gave them.
		if(shopItem.soldout == 1)
		{
			this._soldoutObj.SetActive(true);
		}
		else
		{
			if(shopItem.sale == 1)
			{
				this._saleObj.SetActive(true);
				this._itemBtn.normalSprite = this.SPRNAME_SALE_FRAME;
			}

			// The poti marker appears only when both the type id and the item id match a stored
			// entry.
			if(DataStore.Data.MidoripotiItems.Exists(x => x.TypeId == shopItem.item_type_id && x.ItemId == shopItem.item_id))
			{
				this._poti.SetActive(true);
			}
			else
			{
				this._poti.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The marker objects are passed along with the record so the manager can act on them.
	/// </summary>
	public void OnPushItem()
	{
		this._sMgr.OnPushItem(this._shopItemDat, this._soldoutObj, this._saleObj);
	}
}
