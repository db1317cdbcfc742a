/*
 * Shows a purchase confirmation popup for one shop item. SetParam must be called before
 * InitWindow, because InitWindow reads _item to fill in the icon, name, description, owned count
 * and price. When the buy button is pressed, onPushBuy compares what the player holds of the price
 * currency against the price. It then either opens a shortage dialog or starts the shop purchase
 * request. Both request callbacks record the outcome in isBuy and close the window, and
 * OnFinishedPopdown plays the sold-out effect and refreshes the shop only when the purchase
 * succeeded.
 */
using UnityEngine;

public class UIShopBuyDialog : SnkpPopWindow {

	private UIShopManager _sMgr;

	[SerializeField] private UISprite _icon;
	[SerializeField] private UISprite _iconFrame;
	[SerializeField] private UISprite _iconKira;

	[SerializeField] private UILabel _name;
	[SerializeField] private UILabel _num;

	[SerializeField] private UILabel _desc;
	[SerializeField] private UILabel _buyLabel;

	[SerializeField] private UISprite _useicon;
	[SerializeField] private UILabel _useNum;
	[SerializeField] private UILabel _btnLabel;

	private ApiDef.shop_itemData _item;
	private GameObject _soldOutObj;
	private GameObject _saleObj;

	[SerializeField] private GameObject _shortDialogPref;

	private GameObject _root;

	/// <summary>
	/// Set only by the purchase callbacks and read in OnFinishedPopdown; it stays false when the
	/// window closes without sending a request.
	/// </summary>
	private bool isBuy;

	private readonly float SCALE_ITEMICON = 0.647f;

	protected override void InitWindow() {
		DataCommon.Data.SetIcon_Item (ref _icon, _item.item_id, _item.item_type_id);
		_name.text = LocalizeText.GetLocalizeTextItemName (_item.item_type_id, _item.item_id);
		_desc.text = LocalizeText.GetLocalizeTextItemDesc (_item.item_type_id, _item.item_id);

		// Currency types show the player's matching balance with thousands separators (12345
		// becomes "12,345") and hide the rarity frame and sparkle.
		switch (_item.item_type_id) {
		case 52:	// コイン
			_num.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText2, DataUserInfo.Data.GetCoinNum ().ToString ("#,0"));
			_iconFrame.gameObject.SetActive (false);
			_iconKira.gameObject.SetActive (false);
			break;
		case 54:	// クリスタルコイン
			_num.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText2, DataUserInfo.Data.GetCrystalCoinNum ().ToString ("#,0"));
			_iconFrame.gameObject.SetActive (false);
			_iconKira.gameObject.SetActive (false);
			break;
		case 50:	// ダイヤ
			_num.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText2, DataUserInfo.Data.GetDiaNum ().ToString ("#,0"));
			_iconFrame.gameObject.SetActive (false);
			_iconKira.gameObject.SetActive (false);
			break;
		case 53:	// フレンドポイント
			_num.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText2, DataUserInfo.Data.GetFriendPointNum ().ToString ("#,0"));
			_iconFrame.gameObject.SetActive (false);
			_iconKira.gameObject.SetActive (false);
			break;
		case 51:	// マルチコイン
			_num.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText2, DataUserInfo.Data.GetMultiCoinNum ().ToString ("#,0"));
			_iconFrame.gameObject.SetActive (false);
			_iconKira.gameObject.SetActive (false);
			break;


		// These types show no owned count and no frame or sparkle.
		case 101:
		case 102:
		case 103:
		case 200:
		case 201:
			_num.text = string.Empty;
			_iconFrame.gameObject.SetActive (false);
			_iconKira.gameObject.SetActive (false);
			break;
		default:
			// Other types match the player's stack by both id and type, so a missing entry shows a
			// count of 0; the frame and sparkle follow the item's master rarity.
			ApiDef.t_itemData userItem = DataUserInfo.Data.ItemList.Find (
				x => x.ItemId == _item.item_id && x.ItemType == _item.item_type_id);

			//--- フレームとキラスプライトを指定
			int rareId = DataMaster.GetItemData (_item.item_type_id, _item.item_id).m_rare_id;
			_iconFrame.spriteName = DataCommon.Data.GetFrameName (_item.item_type_id, rareId);
			_iconKira.spriteName = DataCommon.Data.GetKiraName (_item.item_type_id, rareId);
			
			if (userItem == null) {
				_num.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText2, 0);
			} else {
				_num.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText2, userItem.Num);
			}
			break;
		}




		// The icon is first sized to its sprite's native pixels and then shrunk by SCALE_ITEMICON.
		_icon.MakePixelPerfect ();
		_icon.transform.localScale *= SCALE_ITEMICON;

		DataCommon.Data.SetIcon_Item (ref _useicon, _item.price.item_id, _item.price.item_type_id);

		_buyLabel.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopCoinText11, _item.num.ToString ("#,0"));

		_useNum.text = _item.price.num.ToString ("#,0");
		_btnLabel.text = LocalizeText.GetLocalizeTextFormat (eLocTextNum.ShopText4);
	}

	protected override void SetDepth(int addDepth) {
		// Raises the popup's root widget depth by addDepth.
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
	}



	/// <summary>
	/// The soldOutObj passed here needs a first child with a TweenScale, which is used after a
	/// successful purchase; saleObj may be null.
	/// </summary>
	public void SetParam(ApiDef.shop_itemData item, UIShopManager sMgr, GameObject soldOutObj, GameObject saleObj, GameObject root) {
		_item = item;
		_sMgr = sMgr;
		_soldOutObj = soldOutObj;
		_saleObj = saleObj;
		_root = root;
	}

	//--- 購入
	public void onPushBuy() {
		if( !_syvoraUIEventMgr.IsUIEventAcceptable(true, false) ) return;

		//--- チェック
		int useCnt = 0;
		// Reads the player's holding of whatever the price is paid in; a price item the player
		// does not own counts as 0.
		switch (_item.price.item_type_id) {
		case 52:	// コイン
			useCnt = DataUserInfo.Data.GetCoinNum ();
			break;
		case 50:	// ダイヤ
			useCnt = DataUserInfo.Data.GetDiaNum ();
			break;
		case 53:	// フレンドポイント
			useCnt = DataUserInfo.Data.GetFriendPointNum ();
			break;
		case 51:	// マルチコイン
			useCnt = DataUserInfo.Data.GetMultiCoinNum ();
			break;
		case 54:	// クリスタルコイン
			useCnt = DataUserInfo.Data.GetCrystalCoinNum ();
			break;
		default:
			ApiDef.t_itemData userItem = DataUserInfo.Data.GetItemData (_item.price.item_type_id, _item.price.item_id);
			if (userItem != null) {
				useCnt = userItem.Num;
			} else {
				useCnt = 0; 
			}
			break;
		}

		//--- 足りる？
		if (useCnt < _item.price.num) {
			// Holding 80 against a price of 100 opens a dialog here and sends no request. Type 50
			// uses the common shortage dialog, and other types instantiate _shortDialogPref under
			// _root with the held and required counts.
			if (_item.price.item_type_id == 50) {
				CommonDialogManager.Instance.ShowShortageDialog(_root, _item.price.num);
			} else {
				NGUITools.AddChild (_root, _shortDialogPref)
					.GetComponent<UIShopShortageDialog> ()
					.SetParam (_item.price.item_type_id, _item.price.item_id
			           , useCnt, _item.price.num, null);
			}
			return;
		}

		// Blocks further UI input while the request is in flight, so the purchase cannot be sent
		// twice.
		_syvoraUIEventMgr.UIEventReject = true;

		// Success and failure both close the window; only the value stored in isBuy differs.
		StartCoroutine (UIShopManager.ApiShopBuy(_item.id,
			() => {
				isBuy = true;
				CloseWindow();
			},
			() => {
				isBuy = false;
				CloseWindow();
			}
		));
	}

	public void OnFinishedPopup() {
	}

	public void OnFinishedPopdown() {
		if (isBuy) {

			//--- 売り切れ表記の演出
			_soldOutObj.transform.GetChild (0).localScale *= 2f;
			_soldOutObj.transform.GetChild (0).GetComponent<TweenScale> ().enabled = true;
			_soldOutObj.SetActive (true);

			if (_saleObj != null) {
				_saleObj.SetActive(false);
			}

			_sMgr.ShowSerif(UIShopManager.eSerifKind.BuyItem);

			_sMgr.SetCurrency ();

			// Runs on GameManager rather than on this popup, so the sound does not depend on this
			// popup's object staying active.
			GameManager.Instance.StartCoroutine (_sMgr.CrSoldOutSEPlay ());
		}
	}
}
