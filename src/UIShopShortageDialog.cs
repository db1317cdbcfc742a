/*
 * Popup shown when a shop balance is too low to pay. SetParam sets the icon, the held amount, and
 * a shortfall line whose text depends on the currency type; the shortfall is useNum minus hasNum,
 * so needing 300 with 120 held shows "180". The optional callback runs only through PushClose;
 * PushRight and PushLeft close without it.
 */
using UnityEngine;

public class UIShopShortageDialog : SnkpPopWindow {
	#region SerializeField
	[SerializeField] private UISprite		_icon;
	[SerializeField] private UILabel		_hasNum;
	[SerializeField] private UILabel		_desc;
	#endregion
	
	#region InnerVal
	private System.Action _onClosed;
	#endregion

	protected override void InitWindow(){}
	
	#region SnkpPopWindow
	/// <summary>
	/// Raises the popup widget's depth by addDepth so it draws over what is beneath it.
	/// </summary>
	protected override void SetDepth(int addDepth){
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
	}
	#endregion
	
	#region Public function
	public void SetParam(int itemTypeId, int itemId, int hasNum, int useNum, System.Action onClosed = null){
		DataCommon.Data.SetIcon_Item(ref _icon, itemId, itemTypeId);
		
		// 文章と所持数の更新
		switch (itemTypeId){
			case 52:
				_hasNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText5, hasNum.ToString("#,0"));
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText6, (useNum - hasNum).ToString("#,0"));
				break;
			case 53:
				_hasNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText5, hasNum.ToString("#,0"));
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText7, (useNum - hasNum).ToString("#,0"));
				break;
			case 51:
				_hasNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText5, hasNum.ToString("#,0"));
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText8, (useNum - hasNum).ToString("#,0"));
				break;
			case 54:
				_hasNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText5, hasNum.ToString("#,0"));
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText24, (useNum - hasNum).ToString("#,0"));
				break;
			default:
				_hasNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText5, hasNum.ToString("#,0"));
				_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText9, (useNum - hasNum).ToString("#,0")); // 通貨不足
				break;
		}
		// Stored last, replacing any earlier callback; with the default null, PushClose just
		// closes.
		_onClosed = onClosed;
	}
	#endregion

	#region Unity function
	public void PushRight(){
		CloseWindow();
	}
	public void PushLeft(){
		CloseWindow();
	}
	public void PushClose(){
		if(_onClosed != null) _onClosed();
		CloseWindow();
	}
	public void OnFinishedPopup(){
	}
	public void OnFinishedPopdown(){
	}
	#endregion
}
