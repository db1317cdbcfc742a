/*
 * Scene-wide singleton that builds common popups under a UIRoot: coroutine-driven message dialogs,
 * item-use confirmations, a shortage dialog, the purchase window, a single balloon popup and
 * character status windows. CrMessageDialogEx, CrMessageDialog_OK and CrMessageDialog_YesNo all
 * run CrMessageDialog, which adds a CommonDialog and yields each frame until the dialog's SelBtn
 * leaves None. Each then runs the matching callback and yields the chosen button as its last
 * value. When no UIRoot is given, one is instantiated from a prefab and destroyed when the dialog
 * ends. Title and icon sprites come from string arrays indexed by enum ordinal, so the enum order
 * and the array order must match.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ダイアログを簡単に出すためのマネージャクラス
/// 表示する時には、インタプリタ上から下記の文を実行する
/// yield return new WaitWhile((CommonDialog.eSelectBtn)yield.Current ==  CommonDialog.eSelectBtn.None);
/// </summary>
public class CommonDialogManager : LanritecSingletonMonoBehaviour
{
    public class ButtonSetting {
        public string Label;
        public System.Action OnPush;
    }

    /// <summary>
    /// The ordinal indexes both CONFIRM_TITLE_SPRNAME and CONFIRM_ITEM_SPRNAME, so a new member
    /// needs an entry at the same position in each array.
    /// </summary>
    public enum eConfirmType
    {
        UseDia,
        UseFp,
        Update,
        ShortCoin,
    }

    /// <summary>
    /// The ordinal indexes TITLE_SPRNAME, whose 19 entries line up with these 19 members. Non maps
    /// to the first entry, and Title_AgreeTerms maps to the name that CommonDialog checks to swap
    /// the OK sprite.
    /// </summary>
    public enum eTitleKind
    {
        Non,
        Error,
        Confirm,
        PurchaseComplete,
        AgeVerification,
        EnhancementContent,
        AwakeningContent,
        Confirm_Withdrawal,
        Friend_Regist,
        Friend_Cancel,
        Friend_Refuse,
        Friend_Request,
        Friend_ReqCancel,
        Block_Cancel,
        Multi_Confirm,
        Title_CacheClear,
        Title_TakeOver,
        Title_Maintenance,
        Title_AgreeTerms,
    }

    /// <summary>
    /// The first instance sets this in Awake; ShowConfirmDialog's OK callback reaches the manager
    /// through it.
    /// </summary>
    public static CommonDialogManager Instance;

    [SerializeField]
    private GameObject _dialogPrefab;
    [SerializeField]
    private GameObject _confirmPrefab;
    [SerializeField]
    private GameObject _balloonPrefab;
    [SerializeField]
    private GameObject _uiRootPrefab;
    [SerializeField]
    private GameObject _shortDialogPref;
    [SerializeField]
    private GameObject _diaWdwPref;
    [SerializeField]
    private GameObject _statesWindowPref;

	

    [Header("--- 足りないことだけを知らせるウィンドウ ---")]
    [SerializeField]
    private GameObject _shortDialog_NoPchPref;



    /// <summary>
    /// The balloon currently shown, if any; ShowBalloonPopup keeps at most one alive.
    /// </summary>
    GameObject _lastBalloon;

    private readonly string _tagLog = "CommonDialogManager";


	private readonly string[] TITLE_SPRNAME = {
        "",                                         /* 空白  */
        "midashi_txt_error",                        /* エラー */
        "midashi_txt_kakuninn",                     /* 確認  */
        "midashi_txt_kanryo",                       /* 完了 */
        "midashi_txt_nenrei",                       /* 年齢   */
        "midashi_kyokanaiyou",                      /*強化内容*/
        "midashi_txt_kakuseinaiyou",                /*覚醒内容*/
        "midashi_txt_tettai",                       /* 退会   */
        "midashi_txt_frtoroku",                     /* 申請中の登録   */
        "midashi_txt_frkaijyo",                     /* 登録解除   */
        "midashi_txt_frkyohi",                      /* 申請を拒否   */
        "midashi_txt_frsinsei",                     /* フレンド申請完了   */
        "midashi_txt_frtorikesi",                   /* フレンド申請取消   */
        "midashi_txt_blkaijyo",                     /* ブロック解除   */
        "midashi_txt_multikakunin",                 /* クエスト選択確認   */
        "midashi_cacheclear",                       /* キャッシュ削除 */
        "midashi_detahikitsugi",                    /* データ引き継ぎ */
        "midashi_mente",                            /* メンテナンス   */
        "midashi_riyoukiyaku",                      /* 利用規約       */
    };

    /// <summary>
    /// This array and the next are both indexed by eConfirmType; for example, ShortCoin takes the
    /// fourth entry of each.
    /// </summary>
    private readonly string[] CONFIRM_TITLE_SPRNAME = {
        "midashi_txt_daiya",                        /*ダイヤ*/
        "midashi_txt_itemsyohi",                    /*アイテム消費*/
        "midashi_txt_koushin",                      /*タイトル作成*/
        "midashi_txt_tsukafusoku",                  /* 使用回数不足*/
    };

    private readonly string[] CONFIRM_ITEM_SPRNAME = { 
        "icon_diamond",                       /*ダイヤ*/
        "icon_friendcoin",                    /*アイテム消費*/
        "icon_diamond",                      /*タイトル作成*/
        "icon_coin",                        /*使用回数*/
    };


    /// <summary>
    /// アウェイクでインスタンス作成
    /// </summary>
    void Awake(){
        // A second copy destroys its own GameObject and leaves Instance pointing at the first.
        if(Instance != null){
            LanritecDebug.LogError("シングルトン二重起動", "?");
            GameObject.Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Start() {
        FinishInitialize();
    }

    /// <summary>
    /// ダイアログを表示する・メッセージ付き・コルーチンで呼ぶ
    /// </summary>
    /// <param name="uiRootObj">UIのルートオブジェクト.nullなら自動割り当て</param>
    /// <param name="titleSprName">タイトルスプライト名</param>
    /// <param name="text">表示したい文字列</param>
    /// <param name="addCloseBtn">閉じるボタンをつけるかどうか</param>
    /// <param name="leftLabel">左ボタンの文字列</param>
    /// <param name="rightLabel">右ボタンの文字列</param>
    /// <param name="isSEPlay">開く時と閉じる時にダイアログSEを流すか</param>
    /// <returns>eSelectBtn １なら閉じる、２なら左、３なら右</returns>
    public IEnumerator CrMessageDialogEx(GameObject uiRootObj,
        CommonDialogManager.eTitleKind titleSprName, string text, bool addCloseBtn,
        System.Action onPushClose = null,
        string leftLabel = null,    System.Action onPushLeft = null,
        string rightLabel = null,   System.Action onPushRight = null,
        bool permitConnecting = false, bool isSEPlay = true)
    {
        //コルーチン
        var cr = CrMessageDialog(uiRootObj, titleSprName, text, addCloseBtn, leftLabel, rightLabel, permitConnecting, isSEPlay);
        // This waits until CrMessageDialog has finished, after which its Current holds the last
        // value it yielded, the chosen button.
        yield return StartCoroutine(cr);

        // The finished choice is passed to its callback: Left runs onPushLeft, Right runs
        // onPushRight and Close runs onPushClose, and each branch breaks out of the loop.
        while (true){
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Left){
                if(onPushLeft != null) onPushLeft();
                break;
            }
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Right){
                if (onPushRight != null) onPushRight();
                break;
            }
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Close){
                if (onPushClose != null) onPushClose();
                break;
            }
        }

        // The same button is yielded again, so a caller that wraps this coroutine can read the
        // result from its own Current.
        yield return (CommonDialog.eSelectBtn)cr.Current;
    }


    /// <summary>
    /// ダイアログを表示する・OKボタン専用・コルーチンで呼ぶ
    /// </summary>
    /// <param name="uiRootObj">UIのルートオブジェクト.nullなら自動割り当て</param>
    /// <param name="titleSprName">タイトルスプライト名</param>
    /// <param name="text">表示したい文字列</param>
    /// <param name="addCloseBtn">閉じるボタンをつけるかどうか</param>
    /// <returns>eSelectBtn １なら閉じる、３なら右(OK)</returns>
    public IEnumerator CrMessageDialog_OK(GameObject uiRootObj,
        CommonDialogManager.eTitleKind titleSprName, string text, bool addCloseBtn = true,
        System.Action onPushClose = null, System.Action onPushOk = null,
        bool permitConnecting = false)
    {
        //コルーチン
        var cr = CrMessageDialog(uiRootObj, titleSprName, text, addCloseBtn, null,
           LocalizeText.GetLocalizeErrTextFormat((int)LocalizeText.eLocTextErrNum.Button_Ok), permitConnecting, true);
        yield return StartCoroutine(cr);

        // Only the right button gets a label, so the dialog shows a single centred OK button. A
        // Left result is therefore logged as an error.
        while (true){
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Left){
                LanritecDebug.LogErrorContinue("ボタンエラー", _tagLog);
                break;
            }
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Right){
                if(onPushOk != null) onPushOk();
                break;
            }
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Close){
                if (onPushClose != null) onPushClose();
                break;
            }
        }

        yield return (CommonDialog.eSelectBtn)cr.Current;
    }

    /// <summary>
    /// ダイアログを表示する・YesNoボタン専用・コルーチンで呼ぶ
    /// </summary>
    /// <param name="uiRootObj">UIのルートオブジェクト.nullなら自動割り当て</param>
    /// <param name="titleSprName">タイトルスプライト</param>
    /// <param name="text">表示したい文字列</param>
    /// <param name="addCloseBtn">閉じるボタンをつけるかどうか</param>
    /// <returns>eSelectBtn １なら閉じる、２なら左(No)、３なら右(Yes)</returns>
    public IEnumerator CrMessageDialog_YesNo(GameObject uiRootObj,
        CommonDialogManager.eTitleKind titleSprName, string text, bool addCloseBtn,
        System.Action onPushClose = null, System.Action onPushYes = null, System.Action onPushNo = null)
    {
        //コルーチン
        var cr = CrMessageDialog(uiRootObj, titleSprName, text, addCloseBtn,
            LocalizeText.GetLocalizeErrTextFormat((int)LocalizeText.eLocTextErrNum.Bottun_No),
            LocalizeText.GetLocalizeErrTextFormat((int)LocalizeText.eLocTextErrNum.Bottun_Yes), false, true);
        yield return StartCoroutine(cr);
        // No goes on the left and Yes on the right, so No is reported as Left and Yes as Right.
        while (true){
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Left){
                if(onPushNo != null) onPushNo();
                break;
            }
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Right){
                if (onPushYes != null) onPushYes();
                break;
            }
            if ((CommonDialog.eSelectBtn)cr.Current == CommonDialog.eSelectBtn.Close){
                if (onPushClose != null) onPushClose();
                break;
            }
        }
        yield return (CommonDialog.eSelectBtn)cr.Current;
    }

    /// <summary>
    /// ダイアログを表示する・メッセージ付き・コルーチンで呼ぶ
    /// </summary>
    /// <param name="uiRootObj">UIのルートオブジェクト.nullなら自動割り当て</param>
    /// <param name="titleSprName">タイトルスプライト</param>
    /// <param name="text">表示したい文字列</param>
    /// <param name="addCloseBtn">閉じるボタンをつけるかどうか</param>
    /// <param name="strLeftBtn">左ボタンの文字列</param>
    /// <param name="strRightBtn">右ボタンの文字列</param>
    /// <param name="isSEPlay">開く時と閉じる時にダイアログSEを流すか</param>
    /// <returns>eSelectBtn １なら閉じる、２なら左、３なら右</returns>
    public IEnumerator CrMessageDialog(GameObject uiRootObj,
        CommonDialogManager.eTitleKind titleSprName, string text, bool addCloseBtn, 
        string strLeftBtn = null, string strRightBtn = null, 
        bool permitConnecting = false, bool isSEPlay = true)
    {
        // destroyRoot records that the root was created here, so it is destroyed when the dialog
        // ends instead of being left in the scene.
        bool destroyRoot = false;
        if (uiRootObj == null ){
            uiRootObj = Instantiate(_uiRootPrefab);
            destroyRoot = true;
        }
        // The dialog must sit under a UIRoot; otherwise an error is logged and the coroutine ends
        // without yielding a button.
        if(uiRootObj.GetComponent<UIRoot>() == null) {
            LanritecDebug.LogError("UIRootの指定が不正", _tagLog);
            yield break;
        }

        // The title kind is turned into a sprite name by its ordinal; for example,
        // eTitleKind.Error has ordinal 1 and selects TITLE_SPRNAME[1].
        GameObject dlg = NGUITools.AddChild(uiRootObj, _dialogPrefab);
        var dlgClass = dlg.GetComponent<CommonDialog>();

        //タイトルはスプライトだから番号渡して変換する
        dlgClass.SetParam(TITLE_SPRNAME[(int)titleSprName], text, addCloseBtn, strLeftBtn, strRightBtn, permitConnecting, isSEPlay);
        // This polls once per frame. Because SelBtn is set only when the dialog finishes popping
        // down, the loop ends after the window has closed.
        while (dlgClass.SelBtn == CommonDialog.eSelectBtn.None) {
            yield return null;
        }
        if (destroyRoot) {
            Destroy(uiRootObj);
        }
        // This final yielded value is the result that callers read from Current.
        yield return dlgClass.SelBtn;
    }


    /// <summary>
    /// 確認ダイアログを表示する
    /// </summary>
    /// <param name="uiRootObj">UIのルートオブジェクト.nullなら自動割り当て</param>
    /// <param name="confirmType">確認ダイアログのタイトルやアイコンを決める</param>
    /// <param name="descStr">コメント</param>
    /// <param name="useNum">消費アイテムの個数</param>
    /// <param name="closeAfterBtn">trueはokかcloseを押したらウィンドウを閉じる</param>
    public void ShowConfirmDialog(GameObject uiRootObj, eConfirmType confirmType, string descStr, int useNum, UnityEngine.Events.UnityAction onPushBtn,
        UnityEngine.Events.UnityAction onPushClose = null, bool addClosebtn = true, bool closeAfterBtn = true)
    {
        // The root is handled as in CrMessageDialog, except that here it is destroyed from inside
        // the dialog's callbacks.
        bool destroyRoot = false;
        if (uiRootObj == null){
            uiRootObj = Instantiate(_uiRootPrefab);
            destroyRoot = true;
        }
        if (uiRootObj.GetComponent<UIRoot>() == null){
            LanritecDebug.LogError("UIRootの指定が不正", _tagLog);
            return;
        }

        GameObject dlg = NGUITools.AddChild(uiRootObj, _confirmPrefab);
        var dlgClass = dlg.GetComponent<CommonConfirmDialog>();

        // Only the diamond-type confirmations, UseDia and Update, can set this flag. When owned
        // diamonds fall short, the OK button stays enabled and opens the shortage dialog; for
        // ShortCoin and UseFp, a shortfall simply disables the button.
        bool shortageBtnEnable = false;
        int num;
        if(confirmType == eConfirmType.ShortCoin){
            num = DataUserInfo.Data.GetCoinNum();
        }else if(confirmType == eConfirmType.UseFp){
            num = DataUserInfo.Data.GetFriendPointNum();
        }else{
            num = DataUserInfo.Data.GetDiaNum();

            // For example, 5 diamonds with useNum 10 sets the flag, while 10 with 10 does not.
            if (num < useNum) {
                shortageBtnEnable = true;
            }
        }
        //タイトルはスプライトだから番号渡して変換する
        dlgClass.SetParam(CONFIRM_TITLE_SPRNAME[(int)confirmType], CONFIRM_ITEM_SPRNAME[(int)confirmType], num, descStr, useNum,
            () => { 
                //ダイヤ不足ダイアログ
                if (shortageBtnEnable){
                    // The shortage dialog opens under the same root. The confirm dialog is
                    // destroyed here only when it would close after the press anyway and the root
                    // was created by this call.
                    Instance.ShowShortageDialog(uiRootObj, useNum);      
                    if (closeAfterBtn && destroyRoot) {
                        Destroy(dlg);
                    }
                }else{
                    // When enough is held, the caller's action runs and a root created here is
                    // dropped. PushOK then closes the dialog if closeAfterBtn is true.
                    if (onPushBtn != null) onPushBtn(); 
                    if (destroyRoot){
                        Destroy(uiRootObj);
                    }
                }
            }, () => { 
                // Close always runs the caller's callback first, then drops a root created here.
                if (onPushClose != null) onPushClose(); 
                if (destroyRoot){ 
                    Destroy(uiRootObj); 
                } 
            }, addClosebtn, shortageBtnEnable, closeAfterBtn);
    }


    /// <summary>
    /// バルーンポップアップを表示する
    /// </summary>
    /// <param name="parentObj">親オブジェクト.UIRootオブジェクトの、その子、同じかもしくは離れたところ</param>
    /// <param name="localPos">表示するローカル座標</param>
    /// <param name="text">表示したい文字列</param>
    /// <param name="duration">表示時間</param>
    /// <param name="alignment">文字揃え</param>
    public void ShowBalloonPopup(
        GameObject parentObj, Vector3 localPos, string text,
        float duration = 1.5f,
        NGUIText.Alignment alignment = NGUIText.Alignment.Center)
    {
        // A null parent only logs an error, and any existing balloon is left as it is.
        if(parentObj == null){
            LanritecDebug.LogError("親オブジェクトが無い", "CmnBalloon");
            return;
        }
        //出現中のバルーンは破棄する
        DestroyBalloonPopup();
        _lastBalloon = NGUITools.AddChild(parentObj, _balloonPrefab);

        //ローカル座標を設定してから初期化
        _lastBalloon.transform.localPosition = localPos;
        _lastBalloon.GetComponent<CommonBalloonPopup>().Init(text, duration, alignment);
    }

    /// <summary>
    /// バルーンポップアップの破棄
    /// </summary>
    public void DestroyBalloonPopup(){
        // Clearing the field makes a repeated call do nothing.
        if(_lastBalloon != null){
            Destroy(_lastBalloon);
            _lastBalloon = null;
        }
    }

    // 足りないダイアログ
    public void ShowShortageDialog(GameObject parentObj, int useNum)
    {
        // The shortage dialog receives the same parent and the required count.
        var shortDlg = NGUITools.AddChild(parentObj, _shortDialogPref).GetComponent<UIDiaShortageDialog>();
        shortDlg.SetParam(parentObj, useNum, null);
    }

    // ダイヤショップフロー
    // パラメータはとくにない
    // Parent = ヘッダにある、UIRootと、イベントブロッカーの子
    public void DiaShopFlow(GameObject parentObj, System.Action OnOpenedDlg = null)
    {
        // The purchase window is moved to the Depth400 layer plus 20. OnOpenedDlg then runs right
        // after the window is created.
        NGUITools.AddChild(parentObj, _diaWdwPref).GetComponent<UIPurchaseWindow_Jem>().ChangeDepth(SnkpPopWindow.eDepthLayer.Depth400, 20);
        if(OnOpenedDlg != null) OnOpenedDlg();
    }

    // キャラステータスウィンドウ
    public void ShowCharaStatusWindow(DataMaster.Char mChar, ApiDef.t_charData tChar, GameObject uiRootObj, System.Action onFinishEvent = null, bool withoutLoad = false, bool isSkillChangable = true,
        bool tutorialCancel = false)
    {
        //チュートリアルではキャンセル
        if (tutorialCancel && DataUserInfo.Data.IsTutorial) {
            // tutorialCancel lets a caller suppress the window while the tutorial is running.
            return;
        }

        if (mChar == null){
            LanritecDebug.LogError("キャラ指定が不正", "?");
            return;
        }
        // The tChar passed in is replaced by the user's own record for this character, looked up
        // by mChar.id.
        tChar = DataUserInfo.Data.GetTCharaData(mChar.id);
        if (!withoutLoad){
            // Unless withoutLoad is set, the character card's asset bundle is loaded first. Its
            // completion callback builds the window, runs onFinishEvent and then calls ReleaseDic.
            StartCoroutine(ABLoaderCharaCard.CrLoadAssetBundle(mChar.id, () =>{
                NGUITools.AddChild(uiRootObj, _statesWindowPref).GetComponent<CharaStatesWindow>().Init(mChar, tChar, isSkillChangable);
                if(onFinishEvent != null) onFinishEvent();
                ABLoaderCharaCard.ReleaseDic();
            }));
        }else{
            // With withoutLoad the window is built at once, which assumes the card assets are
            // already available.
            NGUITools.AddChild(uiRootObj, _statesWindowPref).GetComponent<CharaStatesWindow>().Init(mChar, tChar, isSkillChangable);
            if (onFinishEvent != null) onFinishEvent();
        }
    }

    //他ユーザーのキャラ詳細から作る
    public void ShowOtherCharaStatusWindow(ApiDef.help_userData otherUserData, GameObject uiRootObj, System.Action onFinishEvent = null,
        bool withoutLoad = false, bool isSkillChangable = false)
    {
        // Unlike ShowCharaStatusWindow, this method always returns during the tutorial, with no
        // flag to change that.
        if (DataUserInfo.Data.IsTutorial) {
            return;
        }

        if (otherUserData == null) {
            LanritecDebug.LogError("ユーザーデータ指定が不正", "?");
            return;
        }

        if (!withoutLoad){
            // The bundle is loaded by the other user's character id, and the window is built from
            // that user's data through InitOtherChar.
            StartCoroutine(ABLoaderCharaCard.CrLoadAssetBundle(otherUserData.CharData.m_char.id, () =>{
                NGUITools.AddChild(uiRootObj, _statesWindowPref).GetComponent<CharaStatesWindow>().InitOtherChar(otherUserData, false);
                if (onFinishEvent != null) onFinishEvent();
                ABLoaderCharaCard.ReleaseDic();
            }));
        }else{
            NGUITools.AddChild(uiRootObj, _statesWindowPref).GetComponent<CharaStatesWindow>().InitOtherChar(otherUserData, false);
            if (onFinishEvent != null) onFinishEvent();
        }
    }
}
