/*
 * Fills one confirm-list cell from a present's first item: its count label, its icon, and for
 * items with master data a rarity frame and sparkle.
 */
using UnityEngine;


public class UIPresentConfirmItem : MonoBehaviour
{	
	[SerializeField]	UISprite	_iconSpr		= null;
	[SerializeField]	UILabel		_numLbl			= null;
	[SerializeField]	UISprite	_iconFrame		= null;
	[SerializeField]	UISprite	_iconKira		= null;
	ApiDef.t_presentData _dat = null;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="dat">Dat.</param>
	public	void Init( ApiDef.t_presentData	dat )
	{
		_dat = dat;
		// Only Item[0] is shown; the label reads like "×5".
		_numLbl.text = "×" + _dat.Item[ 0 ].Num.ToString();

		DataCommon.Data.SetIcon_Item( ref _iconSpr, _dat.Item[ 0 ].Item_id, _dat.Item[ 0 ].Item_type_id );

		switch( _dat.Item[ 0 ].Item_type_id )
		{
		case	(int)ApiDef.CommonDef_Present.ItemType.LVUP_STONE:
		case	(int)ApiDef.CommonDef_Present.ItemType.RARE_UP_STONE:
		case	(int)ApiDef.CommonDef_Present.ItemType.FRIEND_POINT_RETURN_ITEM:
		case	(int)ApiDef.CommonDef_Present.ItemType.CAKE:
		case	(int)ApiDef.CommonDef_Present.ItemType.FRIEND_POINT_RETURN_ADD_ITEM:
		case	(int)ApiDef.CommonDef_Present.ItemType.STAMINA:
		case	(int)ApiDef.CommonDef_Present.ItemType.GOLD:
		case	(int)ApiDef.CommonDef_Present.ItemType.KEY_FREE:
		case	(int)ApiDef.CommonDef_Present.ItemType.KEY_CASH_PAID:
		case	(int)ApiDef.CommonDef_Present.ItemType.KEY_CASH_CHARGE:
			// These item types show a bare icon with no frame or sparkle.
			_iconFrame.gameObject.SetActive( false );
			_iconKira.gameObject.SetActive( false );
			break;
		
		default:
			DataMaster.Item itemData = DataMaster.GetItemData( _dat.Item[ 0 ].Item_type_id, _dat.Item[ 0 ].Item_id );
			// If master data is missing, the frame and sparkle keep whatever sprites they had and
			// the icon is not resized.
			if( null == itemData )
				return;
			
			_iconFrame.spriteName = DataCommon.Data.GetFrameName( _dat.Item[ 0 ].Item_type_id, itemData.m_rare_id );
			_iconKira.spriteName = DataCommon.Data.GetKiraName( _dat.Item[ 0 ].Item_type_id, itemData.m_rare_id );
			
			_iconSpr.MakePixelPerfect();
			// The native size is divided by 1.68 and truncated, e.g. 168 becomes 100 and 128
			// becomes 76.
			_iconSpr.width = (int)( _iconSpr.width / 1.68f );
			_iconSpr.height = (int)( _iconSpr.height / 1.68f );
			
			break;
		}
	}
}
