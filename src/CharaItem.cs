/*
 * Icon cell for CharaCommonWindow. Init stores tCharID and the window and draws the icon from
 * mCharID; a press forwards tCharID to the window's SetCharaID, which fires OnSelectItem.
 */
using UnityEngine;


public class CharaItem : MonoBehaviour
{
    protected int _tCharID;
    UISprite _iconSprite;
    CharaCommonWindow _commonWdw;

    //生成直後
    void Awake(){ }
    //Wake直後
    void Start(){ }
    //毎フレーム
    void Update(){ }


    public void Init(int tCharID, int mCharID, CharaCommonWindow ccw){
        _tCharID = tCharID;
        _commonWdw = ccw;
        _iconSprite = gameObject.GetComponent<UISprite>();
        DataCommon.Data.SetIcon_Chara(ref _iconSprite, mCharID);
    }

    public void OnPushItem(){
        _commonWdw.SetCharaID(_tCharID);
    }
}
