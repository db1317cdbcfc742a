/*
 * Shows a popup about the event's first currency item: its icon with frame and sparkle sprites,
 * the player's held count, its localized name and two description lines. Init fills the widgets,
 * but returns early and leaves them untouched when the event has no currency data. The back key,
 * OK and Cancel all close the window. The shop button ends the current game state and moves to the
 * shop, but only when UI events are being accepted.
 */
using UnityEngine;
using static ApiDef;
using Ccs = ApiDef.CommonCsApi;

public class EventQuestConfilmDialog : SnkpPopWindow
{

	[SerializeField]	GameObject	EventItemIcon;
	[SerializeField]	GameObject	EventItemName;
	[SerializeField]	GameObject	EventItemNum;
	[SerializeField]	GameObject	EventItemDetail;
	[SerializeField]	GameObject	EventItemDetail2;
	[SerializeField]	GameObject	ShopButton;

	/// <summary>
	/// The back key is handled as OK, so it also closes the window.
	/// </summary>
	protected override void OnPushBackKey() {
		
		PushOK();
	}

	protected override void InitWindow() {
		// メニュー表示
		_transformPopwindow.gameObject.SetActive( true );
	}

	public void Init() {
		

		// Index 0 is read below, so a null or empty list must return before any widget is touched.
		if ( DataEvent.Instance.GetMasterData().CurrencyData == null
		     || ( DataEvent.Instance.GetMasterData().CurrencyData.Count == 0) ) {
			
			return;
		}

		// イベントアイテムアイコン
		int eventItemID = DataEvent.Instance.GetMasterData().CurrencyData [ 0 ].m_item_id;
		// Each lookup expects a child with this exact name under EventItemIcon.
		UISprite icon = EventItemIcon.transform.FindChild ( "EventItemIcon" ).GetComponent<UISprite> ();
		// The same 500 goes with the item id into every icon, frame, sparkle, count and name
		// lookup.
		DataCommon.Data.SetIcon_Item( ref icon, eventItemID, 500 );
		UISprite icon_iconFrame = EventItemIcon.transform.FindChild ( "EventItemIconFrame" ).GetComponent<UISprite> ();
		icon_iconFrame.spriteName = DataCommon.Data.GetFrameName ( 500, eventItemID );
		UISprite icon_icinKira = EventItemIcon.transform.FindChild ( "EventItemIconKira" ).GetComponent<UISprite> ();
		icon_icinKira.spriteName = DataCommon.Data.GetKiraName ( 500, eventItemID );

		icon.MakePixelPerfect ();
		icon_iconFrame.MakePixelPerfect ();
		icon_icinKira.MakePixelPerfect ();

		//所持metaポイント
		ApiDef.t_itemData itemData = DataUserInfo.Data.GetItemData ( 500, eventItemID );
		// A missing item record shows 0 as the count.
		int chargeNum = 0;
		if ( itemData != null ) {
			chargeNum = itemData.Num;
			EventItemNum.GetComponent<UILabel> ().text = chargeNum.ToString ();
		} else {
			EventItemNum.GetComponent<UILabel> ().text = chargeNum.ToString ();
		}


		//イベントアイテム名
		UILabel itemName = null;
		itemName = EventItemName.GetComponent<UILabel> ();
		itemName.text = LocalizeText.GetLocalizeTextItemName ( 500, eventItemID );

		//説明文1
		UILabel descriptText_1 = null;
		descriptText_1 = EventItemDetail.GetComponent<UILabel> ();

		// Both detail labels use the same localize key and differ only in the second argument, 2
		// here and 3 below.
		descriptText_1.text = LocalizeText.GetLocalizeTextFormat ( eLocalizeText.LocEventScheam1, 2 );

		//説明文2
		UILabel descriptText_2 = null;
		descriptText_2 = EventItemDetail2.GetComponent<UILabel> ();
		descriptText_2.text = LocalizeText.GetLocalizeTextFormat ( eLocalizeText.LocEventScheam1, 3 );


	}

	//ショップへ
	public void OnPushShopButton() {

		// While UI events are not accepted, the tap is ignored, with no sound and no transition.
		if ( !MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable () ) {
			return;
		}

		LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non );

		//  決定後にショップ画面へ遷移
		GameManager.FinishGameState( GameManager.eDicideNextGameState.ToShop, null, true );
	}

	public void PushOK() {
		CloseWindow();
	}
	public void PushCancel() {
		CloseWindow();
	}

	public void OnFinishedPopup() {
	}

	public void OnFinishedPopdown() {

	}
}
