/*
 * Shows one real-money store product. Init checks that the product carries both a store-side API
 * entry and an in-app purchase entry, then fills the name, description, bonus, price or time left,
 * the sale badge and the end date. On a click, kind 2 products go through a dialog first: those
 * with a set expire get an error dialog and are not bought, while the others need confirmation
 * before the window's PushItem runs. Other kinds go straight to PushItem.
 */
using System;
using UnityEngine;

/// <summary>
/// A button of item to purchase in Jem Shop.
/// </summary>
public class UIPurchaseItem_Jem : MonoBehaviour
{	
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UILabel _nameLbl;
	[SerializeField]
	private UILabel _descLbl;
	[SerializeField]
	private UILabel _otokuLbl;
	[SerializeField]
	private UILabel _priceLbl;

	[SerializeField]
	private GameObject _zouryou; //increased-quantity sale


	[SerializeField]private GameObject _timeLimit;
	[SerializeField]private UILabel _timeLabel;


	IAPManager.AppProductList	_itemData;
	UIPurchaseWindow_Jem	_pWdw;
	
	/// <summary>
	/// Returns false, storing nothing, when any of the three objects is null, so the caller can
	/// tell when a row was not set up.
	/// </summary>
	public bool Init( IAPManager.AppProductList itemData , UIPurchaseWindow_Jem pWdw)
	{
		if (itemData == null)
		{
			LanritecDebug.LogError( "itemDataがnull" , "diaItem" );
			return false;
		}
		if (itemData.apiProduct == null)
		{
			LanritecDebug.LogError( "apiProductがnull" , "diaItem" );
			return false;
		}
		if (itemData.iapProduct == null)
		{
			LanritecDebug.LogError( "iapProductがnull" , "diaItem" );
			return false;
		}

		_itemData = itemData;

		_pWdw = pWdw;
		_icon.spriteName = _itemData.apiProduct.icon_name;
		_icon.MakePixelPerfect();
		_nameLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocStoreItemsName, _itemData.apiProduct.id);
		_descLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocStoreItemsDescription, _itemData.apiProduct.id);

		// The bonus text is set only when a reward exists; otherwise the label keeps its existing
		// text.
		if((_itemData.apiProduct.reward != null)
		   && (_itemData.apiProduct.reward.Count > 0))
		{
			_otokuLbl.text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.ShopDiamondText10 , _itemData.apiProduct.reward[0].Num);
		}

		// Kind 1 always shows the localized store price. Other kinds show the price only while
		// expire is negative, and otherwise show the time left in the same label.
		if(_itemData.apiProduct.kind == 1)
		{
			_priceLbl.text = _itemData.iapProduct.Metadata.localizedPriceString;
		}
		//----------限定アイテムなら有効時間を取得する-----------
		else
		{
			if(_itemData.apiProduct.expire < 0)
			{
				_priceLbl.text = _itemData.iapProduct.Metadata.localizedPriceString;
			}
			else
			{
				// The value from GetLeftTime is taken as seconds. For example, 90000 seconds is 1
				// day 1 hour, which shows the days text with 1; 3700 seconds has 0 days and shows
				// "01:01".
				TimeSpan gap = new TimeSpan(0 , 0 ,LanritecUtilSmallThings.GetLeftTime(_itemData.apiProduct.expire));

				if(gap.Days != 0)
				{
					_priceLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText12 , gap.Days);
				}
				else
				{
					string time = gap.Hours.ToString("00") + ":" + gap.Minutes.ToString("00");
					_priceLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText13 , time);
				}
			}
		}
		//----increased-quantity sale-----
		_zouryou.SetActive( (itemData.apiProduct.sale_state == 2) ? true : false );

		//-------限定商品の表示期間を表示--------
		if(itemData.apiProduct.end != 0)
		{
			_timeLimit.SetActive(true);
			_timeLabel.text = LanritecUtilSmallThings.UnixTime2DateTime(itemData.apiProduct.end).ToString("MM/dd HH:mm");
		}
		else
		{
			_timeLimit.SetActive(false);
		}

		return true;
	}
	
	public void OnClick()
	{
		if(!_pWdw.SyvoraUIEvtMgr.IsUIEventAcceptable( true , false ))
		{
			return;
		}

		//---------期間限定アイテムはすでに買ったかを示すポップを表示----
		if(_itemData.apiProduct.kind == 2)
		{
			//----期間が制限されている-----
			if(_itemData.apiProduct.expire >= 0)
			{
				// The flag blocks other UI input while the error dialog is open. Both dialog
				// callbacks clear it, and this branch never calls PushItem.
				_pWdw.SyvoraUIEvtMgr.UIEventReject = true;
				GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(null , 
				                                                                                    CommonDialogManager.eTitleKind.Error , 
				                                                                                    LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText15), true ,
				                                                                                    () => { _pWdw.SyvoraUIEvtMgr.UIEventReject = false;}, 
				                                                                                    ()=>{ _pWdw.SyvoraUIEvtMgr.UIEventReject = false;}));
			}
			//---今後、継続するアイテムならば確認して買えるようにする--
			else
			{
				// Both callbacks clear the flag, but only the second one goes on to PushItem.
				_pWdw.SyvoraUIEvtMgr.UIEventReject = true;
				GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(null , 
				                                                                                    CommonDialogManager.eTitleKind.Confirm , 
				                                                                                    LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopDiamondText14), true ,
				                                                                                    () => { _pWdw.SyvoraUIEvtMgr.UIEventReject = false;}, 
				                                                                                    ()=>{ _pWdw.SyvoraUIEvtMgr.UIEventReject = false;
					_pWdw.PushItem(_itemData);
					}));
			}
		}
		else
		{
			_pWdw.PushItem(_itemData);
		}
	}
}
