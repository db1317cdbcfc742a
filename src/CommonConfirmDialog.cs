/*
 * Confirmation popup that shows how many of an item are owned and how many are needed, with a use
 * button; CommonDialogManager.ShowConfirmDialog sets it up through SetParam. The use button runs
 * the stored OK callback and may then close the window. The close button, or a tap on the dimmed
 * area, runs the close callback and always closes.
 */
using UnityEngine;


public class CommonConfirmDialog : SnkpPopWindow
{
    // 引数設定用
    [SerializeField] private UILabel _numValue;
    [SerializeField] private UILabel _desc;

    [SerializeField] private UISprite _titleSpr;
    [SerializeField] private UISprite _itemIcon;
    [SerializeField] private UISprite _btnIcon;
    [SerializeField] private UILabel _useNumValue;
    [SerializeField] private LanritecUIButton _btn;
    [SerializeField] private GameObject _closeBtn;

    [Header("以下ローカライズ用")]
    [SerializeField] private UILabel _possText;
    [SerializeField] private UILabel _btnText;

    /// <summary>
    /// デリゲート
    /// </summary>
    UnityEngine.Events.UnityAction OnPushOKBtn;
    /// <summary>
    /// Both callbacks stay null unless SetParam receives them, which is why PushOK and PushClose
    /// check for null before calling.
    /// </summary>
    UnityEngine.Events.UnityAction OnPushCloseBtn;
    //OK後にウィンドウを消すかどうか
    bool _closeAfterBtn = true;


    /// <summary>
    /// 初期化関数(PopWindowから)
    /// </summary>
    override protected void InitWindow() {
        // ローカライズ
        _possText.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiamondUseText4);
        _btnText.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnUse);
    }

    /// <summary>
    /// ダイアログ初期化
    /// </summary>
    /// <param name="titleSprName">タイトルスプライト名</param>
    /// <param name="iconName">アイコン用ベルスプライト名</param>
	/// <param name="itemNum">アイテム所持数</param>
    /// <param name="descStr">説明文</param>
	/// <param name="useNum">アイテム使用数</param>
	public void SetParam(string titleSprName, string iconName, int itemNum, string descStr, int useNum, UnityEngine.Events.UnityAction onPushBtn = null, UnityEngine.Events.UnityAction onPushClose = null, bool addClosebtn = true,
        bool shortageBtnEnable = false, bool closeAfterBtn = true)
    {
        _desc.text = descStr;
        _titleSpr.spriteName = titleSprName;
        _numValue.text = itemNum.ToString();
        // One sprite name is used for both the owned-item icon and the icon on the button.
        _itemIcon.spriteName = _btnIcon.spriteName = iconName;
        _useNumValue.text = useNum.ToString();
        _closeAfterBtn = closeAfterBtn;

        //クリックしたらダイヤ不足を出すのでボタンが押せないように
        if(onPushBtn != null){
            //不足するときは確認ボタン押せないように
            if(itemNum < useNum){
                // For example, owning 3 with 5 needed disables the button unless shortageBtnEnable
                // is true; the manager sets that flag when the press should open the shortage
                // dialog instead. When enough is owned, isEnabled is left as the prefab has it.
                _btn.isEnabled = shortageBtnEnable;
            }
            OnPushOKBtn = onPushBtn;
        }else{
            // Without an OK callback there is nothing to confirm, so the button is hidden
            // entirely.
            _btn.gameObject.SetActive(false);
        }
        if (!addClosebtn)
        {
            _closeBtn.SetActive(false);
        }
        if (onPushClose != null)
        {
            OnPushCloseBtn = onPushClose;
        }
	}

    /// <summary>
    /// ダイアログのdepth設定(PopWindowから)
    /// </summary>
    /// <param name="addDepth"></param>
    override protected void SetDepth(int addDepth) {
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
    }

    /// <summary>
    /// OKボタン押下時に呼ぶ
    /// </summary>
    public void PushOK(){
        if(OnPushOKBtn != null){
            OnPushOKBtn();
        }
        // With closeAfterBtn false the window stays open after the callback, and closing is left
        // to whoever supplied it.
        if(_closeAfterBtn){
            CloseWindow();
        }
    }

    /// <summary>
    /// 閉じるを押した・ダイアログ外を押したら、ダイアログを閉じる
    /// ダイアログ外の暗転エリアを押すと、このメソッドが飛んでくる
    /// </summary>
    public void PushClose(){
        if(OnPushCloseBtn != null){
            OnPushCloseBtn();
        }
        CloseWindow();
    }
}
