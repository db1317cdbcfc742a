/*
 * Generic popup with a title sprite, a body text, an optional close button and up to two labelled
 * buttons, all laid out by SetParam. Each button handler records its choice in _selBtn and closes
 * the window. The choice is copied to the public SelBtn only when the pop-down finishes, and
 * CommonDialogManager polls SelBtn every frame, so SelBtn stays None until the window has fully
 * closed.
 */
using UnityEngine;


public class CommonDialog : SnkpPopWindow
{
    /// <summary>
    /// None means undecided. Close, Left and Right have the values 1, 2 and 3 that
    /// CommonDialogManager's coroutines report.
    /// </summary>
    public enum eSelectBtn
    {
        None,
        Close,
        Left,
        Right,
    }

    private eSelectBtn _selBtn = eSelectBtn.None;
    /// <summary>
    /// CommonDialogManager reads this field; it is written only in SetParam and OnFinishedPopdown.
    /// </summary>
    public eSelectBtn SelBtn = eSelectBtn.None;

    public bool PermitConnecting = false;       /// 通信中でも表示を許可する


    #region 座標定数
    /// <summary>
    /// The two-button positions mirror each other about x = 0 at the same height, and a single
    /// button takes the centre.
    /// </summary>
    private readonly Vector3 BTNPOS_LEFT   = new Vector3(-188.0f, -176.0f, 0.0f);
    private readonly Vector3 BTNPOS_RIGHT  = new Vector3( 188.0f, -176.0f, 0.0f);
    private readonly Vector3 BTNPOS_CENTER = new Vector3(   0.0f, -176.0f, 0.0f);
    #endregion 座標定数


    /// <summary>
    /// 初期化関数(PopWindowから)
    /// </summary>
    override protected void InitWindow(){
        _transformPopwindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// ダイアログのdepth設定(PopWindowから)
    /// </summary>
    /// <param name="addDepth"></param>
    override protected void SetDepth(int addDepth) {
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
    }

    /// <summary>
    /// 右ボタン押下時に呼ぶ
    /// </summary>
    public void PushRightt() {
        // SetParam puts the OK button on the right with the right label, so this is the result
        // reported for OK.
        _selBtn = eSelectBtn.Right;
        CloseWindow();
    }

    /// <summary>
    /// 左ボタン押下時に呼ぶ
    /// </summary>
    public void PushLeft()
    {
        _selBtn = eSelectBtn.Left;
        CloseWindow();
    }

    /// <summary>
    /// 閉じるを押した・ダイアログ外を押したら、ダイアログを閉じる
    /// ダイアログ外の暗転エリアを押すと、このメソッドが飛んでくる
    /// </summary>
    public void PushClose() {
        _selBtn = eSelectBtn.Close;
        CloseWindow();
    }

    /// ポップ終了時に呼ばれてる
    public void OnFinishedPopup() {
    }

    /// ポップ終了時に呼ばれてる
    public void OnFinishedPopdown(){
        //CommonDialogMangerの仕様によりコルーチンが動かないから、
        //シーンからウィンドが無くなられるより前に結果を書き込まないといけない。
        SelBtn = _selBtn;
    }

    /// <summary>
    /// ダイアログの初期化関数
    /// </summary>
    public void SetParam(string titleSprName, string text, bool addCloseBtn, string strLeftBtn = null, string strRightBtn = null, bool permitConnecting = false, bool isSEPlay = true)
    {
        // Both fields are reset so that a result left from an earlier use cannot end the manager's
        // wait at once.
        SelBtn = _selBtn = eSelectBtn.None;
        var titleSpr = _transformPopwindow.Find("Contents/Title").GetComponent<UISprite>();
        titleSpr.spriteName = titleSprName;
        // Resizing to the sprite is skipped when no title sprite name is given.
        if(titleSprName != string.Empty){
            titleSpr.MakePixelPerfect();
        }
        _transformPopwindow.Find("Contents/Text").GetComponent<UILabel>().text = text;
        _transformPopwindow.Find("Button/Close").gameObject.SetActive(addCloseBtn);
        // With both labels, OK goes to (188, -176) with the right label and Cancel goes to (-188,
        // -176) with the left label. With one label, only that button is added, at the centre.
        // With none, neither button is added. The _add flags belong to the base window.
        if (strLeftBtn != null && strRightBtn != null) {
            _addOKButton = true;
            _addCancelButton = true;
            _transformPopwindow.Find("Button/ButtonOK").localPosition = BTNPOS_RIGHT;
            _transformPopwindow.Find("Button/ButtonOK/Label").GetComponent<UILabel>().text = strRightBtn;
            _transformPopwindow.Find("Button/ButtonCancel").localPosition = BTNPOS_LEFT;
            _transformPopwindow.Find("Button/ButtonCancel/Label").GetComponent<UILabel>().text = strLeftBtn;
            // The terms-of-use title also swaps the OK button's sprite.
            if(titleSprName == "midashi_riyoukiyaku")
            {
                _transformPopwindow.Find("Button/ButtonOK").GetComponent<UISprite>().spriteName = "btn_sita_or";
            }
        }
        else if (strLeftBtn != null) {
            _addOKButton = false;
            _addCancelButton = true;
            _transformPopwindow.Find("Button/ButtonCancel").localPosition = BTNPOS_CENTER;
            _transformPopwindow.Find("Button/ButtonCancel/Label").GetComponent<UILabel>().text = strLeftBtn;
        }
        else if (strRightBtn != null) {
            _addOKButton = true;
            _addCancelButton = false;
            _transformPopwindow.Find("Button/ButtonOK").localPosition = BTNPOS_CENTER;
            _transformPopwindow.Find("Button/ButtonOK/Label").GetComponent<UILabel>().text = strRightBtn;
        }
        else {
            _addOKButton = false;
            _addCancelButton = false;
        }

        // Both values are kept on the dialog for the base window to use.
        PermitConnecting = permitConnecting;
        _isSEPlay = isSEPlay;
    }
}
