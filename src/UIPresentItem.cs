/*
 * Displays one present row. Init fills in the name, quantity, receipt time and description from
 * the present's first item, sets the icon and its rarity frame, and labels or hides the receive
 * button depending on whether the row is history. Pressing receive, when the box's UI event
 * manager accepts input, passes the same data to the box's ShowConfirm.
 */
using UnityEngine;

public class UIPresentItem : MonoBehaviour {
	[SerializeField]
	UISprite _iconSpr;
	[SerializeField]
	UISprite _iconFrame;
	[SerializeField]
	UISprite _iconKira;
    [SerializeField]
    UILabel _nameLbl;
    [SerializeField]
    UILabel _numLbl;
    [SerializeField]
    UILabel _expLbl;
	[SerializeField]
	UILabel _timeLbl;

	UIPresentBoxWindow _presentBox;

    ApiDef.t_presentData _dat;

	readonly float ICON_SCALE = 0.78f;

	public void Init(ApiDef.t_presentData dat,bool isHst,UIPresentBoxWindow upbw){
		_dat = dat;
        _nameLbl.text = LocalizeText.GetLocalizeTextItemName(_dat.Item[0].Item_type_id, _dat.Item[0].Item_id);
        _numLbl.text = "×" + _dat.Item[0].Num.ToString();
		// PresentReceiptAt is Unix time, shown as year/month/day hour:minute.
		_timeLbl.text = LanritecUtilSmallThings.UnixTime2DateTime (_dat.PresentReceiptAt).ToString("yyyy/MM/dd HH:mm");
		_expLbl.text = _dat.PresentDescription;

		//アイテム画像の適用
        int itemId = _dat.Item[0].Item_id;
        int typeId = _dat.Item[0].Item_type_id;

		DataCommon.Data.SetIcon_Item(ref _iconSpr, itemId, typeId);
		// The listed type ids show only the icon, with no frame or kira sprite. Other types take
		// both from the item's rarity in master data.
		if (typeId == 50 ||
			typeId == 51 ||
			typeId == 52 ||
			typeId == 53 ||
			typeId == 54 ||
			typeId == 101 ||
			typeId == 102 ||
			typeId == 103 ||
			typeId == 200 ||
			typeId == 201)
		{
			//枠なしの設定をするだけ
			_iconFrame.gameObject.SetActive(false);
			_iconKira.gameObject.SetActive(false);
		}
		else
		{
			DataMaster.Item tDat = DataMaster.GetItemData(typeId,itemId);

			// With no master data the method returns here, before the button setup and before the
			// box is stored.
			if(tDat == null)
				return;

			_iconFrame.spriteName = DataCommon.Data.GetFrameName( typeId, tDat.m_rare_id);
			_iconKira.spriteName = DataCommon.Data.GetKiraName( typeId, tDat.m_rare_id);

			_iconSpr.MakePixelPerfect();
			_iconFrame.MakePixelPerfect();

			// Applied after MakePixelPerfect, so the icon ends at 0.78 of its pixel-perfect size
			// inside the frame.
			_iconSpr.transform.localScale *= ICON_SCALE;
		}

		if(isHst){
			//受け取り済み
			this.transform.Find("Receive Btn").gameObject.SetActive(false);
		}else{
			this.transform.Find("Receive Btn/Label").gameObject.GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText4);
		}

		_presentBox = upbw;
	}

	public void OnReleaseReceive(){
		if ( !_presentBox.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false) ) return ;

		_presentBox.ShowConfirm (_dat);
	}
}
