/*
 * One shop tab button. Init stores the shop id and manager and builds the text sprite names from
 * the two-digit type; for example, type 3 gives "tab_txt_03_01" and "tab_txt_03_02". InitwithLock
 * greys the tab, shows the lock, and prepares the message that OnPushLock shows in a balloon.
 * OnPushTab and SelectTab both go to UIShopManager.ChangeTab. Only the tap path asks for the
 * UI-acceptance check.
 */
using UnityEngine;

public class UIShopTab : MonoBehaviour {
	private int _shopID;
	private UIShopManager _sMgr;
	[SerializeField] private UISprite	_tabSprite;
	[SerializeField] private GameObject _lockSprite;
	[SerializeField] private UISprite	_tabTxtSprite;
	[SerializeField] private UISprite _selectTxtSprite;
	private string _lockstr = string.Empty;
	private readonly string SPRNAME_TABTXT = "tab_txt_";

	#region Unity function
	void Awake () {
	
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	#endregion

	#region Public function
	/// <summary>
	/// Only this path stores _shopID and _sMgr, which OnPushTab and SelectTab use.
	/// </summary>
	public void Init(ApiDef.shopData shop, UIShopManager sMgr){
		_shopID = shop.id;
		_tabTxtSprite.spriteName		= SPRNAME_TABTXT + shop.type.ToString("00") + "_01";
		_selectTxtSprite.spriteName 	= SPRNAME_TABTXT + shop.type.ToString("00") + "_02";
		_sMgr = sMgr;
	}
	/// <summary>
	/// The type-3 message is formatted with level 8, the level at which UIShopManager.Start unlocks
	/// that tab.
	/// </summary>
	public void InitwithLock(int shopType, UIShopManager sMgr){
		_tabTxtSprite.spriteName		= SPRNAME_TABTXT + shopType.ToString("00") + "_01";
		_tabTxtSprite.color				= Define.COLOR_ENABLE_GLAY;
		_tabSprite.spriteName			= "box_midashi_s_03";
		_lockSprite.SetActive(true);
		switch (shopType){
			case 3: _lockstr = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText1, 8);	break;
			case 8: _lockstr = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText2);	break;
			default: _lockstr = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText3);	break;
		}
	}
	#endregion

	#region Unity function
	public void OnPushTab(){
		// Passes isEvent true, so ChangeTab ignores the tap while UI events are not accepted.
		_sMgr.ChangeTab(_shopID, gameObject, true);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
	}
	public void OnPushLock(){
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;
		CommonDialogManager.Instance.ShowBalloonPopup(gameObject, new Vector3(-80f, 0f), _lockstr, 1.5f, NGUIText.Alignment.Center);
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
	}
	#endregion

	#region Private
	public void SelectTab(){ _sMgr.ChangeTab(_shopID, gameObject, false); }
	#endregion
}
