/*
 * One selectable cell in the board-icon picker, set up for either a character or an equippable
 * icon item by one of the two Init overloads. Each Init draws the sprite. When the entry matches
 * the user's current board setting, Init turns on the cell's UIToggle and reports the entry to the
 * owning BbsIconSelectWindow as the pending choice. A click reports the cell to that window, then
 * asks the window to commit and close.
 */
using UnityEngine;


public class BbsIconItem : MonoBehaviour
{
    [SerializeField]
    UISprite _itemIcon = null;
    [SerializeField]
    UISprite _frameIcon = null;
    [SerializeField]
    UISprite _kiraIcon = null;
    int _mCharaId;
    DataMaster.IconItem _bbsIconDat;
    BbsIconSelectWindow _selWdw;
    readonly float SCL_ICON = 0.785f;

    void Start() {
        // Start runs once per instance, so the prefab's scale shrinks only once; for example, a
        // scale of 1.0 becomes 0.785.
        transform.localScale *= SCL_ICON;
    }

    /// <summary>
    /// インスタンス作成時・キャラアイコン用
    /// </summary>
    public void Init(int mCharaID, BbsIconSelectWindow wdw){
        _mCharaId = mCharaID;
        _selWdw = wdw;

        DataCommon.Data.SetIcon_Chara(ref _itemIcon, _mCharaId);
        _itemIcon.MakePixelPerfect();
        _frameIcon.gameObject.SetActive(false);
        _kiraIcon.gameObject.SetActive(false);

        // Pre-selecting here means the window already holds the current choice if the user closes
        // it without clicking.
        if (DataUserInfo.Data.User.bbs_m_char_id == _mCharaId) {
            gameObject.GetComponent<UIToggle>().value = true;
            _selWdw.SetCharaID(_mCharaId);
        }
    }

    /// <summary>
    /// インスタンス作成時・装備可能なアイコン用
    /// </summary>
    public void Init(DataMaster.IconItem bbsIconData, BbsIconSelectWindow wdw){
        _bbsIconDat = bbsIconData;
        _selWdw = wdw;

        DataCommon.Data.SetIcon_Item(ref _itemIcon, _bbsIconDat.m_item_id, _bbsIconDat.m_item_type_id);
        _itemIcon.MakePixelPerfect();

        // The listed type ids get no frame or sparkle overlay. Every other type takes both sprite
        // names from its master record's rarity.
        switch (_bbsIconDat.m_item_type_id){
        case 50:
        case 51:
        case 52:
        case 53:
        case 54:
        case 101:
        case 102:
        case 103:
        case 200:
        case 201:
            _frameIcon.gameObject.SetActive(false);
            _kiraIcon.gameObject.SetActive(false);
            break;

        default:
            var itemDat = DataMaster.GetItemData(_bbsIconDat.m_item_type_id, _bbsIconDat.m_item_id);
            // With no master record the method returns here. The overlays stay as the prefab has
            // them, and the pre-selection check below is skipped.
            if (itemDat == null) { return; }
            _frameIcon.spriteName = DataCommon.Data.GetFrameName(_bbsIconDat.m_item_type_id, itemDat.m_rare_id);
            _frameIcon.MakePixelPerfect();
            _kiraIcon.spriteName = DataCommon.Data.GetKiraName(_bbsIconDat.m_item_type_id, itemDat.m_rare_id);
            break;
        }

        if (DataUserInfo.Data.User.bbs_m_icon_item_id == _bbsIconDat.m_item_id){
            gameObject.GetComponent<UIToggle>().value = true;
            _selWdw.SetCharaID(_bbsIconDat);
        }
    }

    public void OnClick() {
        //アイテムウィンドウ処理中
        if (!_selWdw.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) {
            return;
        }

        //キャラか装備品はどちらか排他的
        if (_mCharaId != 0) {
            // Only the character overload of Init sets _mCharaId, so an item cell keeps 0 and
            // takes the else branch.
            _selWdw.SetCharaID(_mCharaId);
        }else {
            _selWdw.SetCharaID(_bbsIconDat);
        }
        // This commits the choice and closes the window, so one click both selects and ends the
        // picker.
        _selWdw.PushCancel();
    }
}
