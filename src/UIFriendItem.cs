/*
 * Drives one row of the friend screen. Init finds the UIFriendManager and fills the row through
 * SetParam, which shows the profile's character icon, name, level and last-login time, and chooses
 * the buttons for the tab. Each button handler first checks that UI events are accepted, then runs
 * a confirmation coroutine on GameManager.Instance that sets UIEventReject. The dialog's first and
 * Cancel callbacks clear it at once, while OK starts the matching UIFriendManager request and
 * clears it only when that request finishes.
 */
using UnityEngine;
using System.Collections ;
using static ApiDef;


/// <summary>
/// フレンド一覧アイテム
/// </summary>
public class UIFriendItem : MonoBehaviour 
{
    /// <summary>
    /// The row's whole user record, which the status window receives on a long hold.
    /// </summary>
    private help_userData _userData;
    /// <summary>
    /// Profile part of _userData; its Name and UserId feed the dialogs and server calls.
    /// </summary>
    private profileData _prof;
    #region 各種UI参照

    /// <summary>
    /// Filled from the profile's profile_char together with its master character info.
    /// </summary>
    [SerializeField]
    private CommonCharaIcon _charaIcon;

    [SerializeField]
    private UILabel _rankLbl;

    [SerializeField]
    private UILabel _nameLbl;

    [SerializeField]
    private UILabel _timeLbl;



    [SerializeField]
    private GameObject _leftBtn;
    [SerializeField]
    private GameObject _rightBtn;


    [SerializeField]
    private GameObject _centerBtn;


    private UIFriendManager _fMgr;

    /// <summary>
    /// Saved in SetParam; decides which buttons SetBtnUI shows and which action each handler takes.
    /// </summary>
    private UIFriendManager.eFriendTab _tab;

    private GameObject _uiroot;

    #endregion

    void Awake()
    {
        // Looked up once and used as the parent for every dialog and the status window.
        _uiroot = GameObject.FindGameObjectWithTag("UIRoot");
    }
    void Start()
    {
       
    }

    void Update()
    {
    }

    /// <summary>
    /// アイテムの初期化
    /// </summary>
    /// <param name="tab"></param>
    public void Init(help_userData dat,UIFriendManager.eFriendTab tab)
    {
        // A null record only logs an error; _fMgr stays unset and SetParam isn't run.
        if (dat == null)
        {
            LanritecDebug.LogError("ユーザー情報が無い", "?");
            return;
        }


        // The button actions use _fMgr, so Init must run before SetParam is used on its own.
        _fMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIFriendManager>();


        // 時間の見出し文字
        GameObject t_time = this.transform.Find("Time").gameObject;
        t_time.GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText2);

        SetParam(dat, tab);
    }
    /// <summary>
    /// パラメーター設定
    /// </summary>
    public void SetParam(help_userData dat, UIFriendManager.eFriendTab tab)
    {
        _userData = dat;
        _prof = dat.profile_data;

        _tab = tab;

        _charaIcon.Init(DataMaster.GetCharaInfo(_prof.profile_char.CharId), _prof.profile_char);
        _nameLbl.text = _prof.Name;
        // The profile's Level is the format argument for FriendText1.
        _rankLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText1, _prof.Level);

        // LoginTimeDiff is taken as seconds, and only the largest non-zero unit is shown: 90000
        // gives 1 day, 3700 gives 1 hour, and 59 gives 59 seconds.
        System.TimeSpan t_timespan = new System.TimeSpan(0, 0, _prof.LoginTimeDiff);
        if (t_timespan.Days > 0)
        {
            _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText1, t_timespan.Days);
        }
        else if (t_timespan.Hours > 0)
        {
            _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText2, t_timespan.Hours);
        }
        else if (t_timespan.Minutes > 0)
        {
            _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText3, t_timespan.Minutes);
        }
        else
        {
            _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText4, t_timespan.Seconds);
        }

        SetBtnUI();
    }

    /// <summary>
    /// 表示UI切り替え
    /// </summary>
    private void SetBtnUI()
    {
        // FirendList shows no buttons, Received shows left and right, Send shows right only, and
        // Search and Block show the center one with different labels; any other tab leaves the
        // buttons as they were.
        switch (_tab)
        {
            case UIFriendManager.eFriendTab.FirendList:
                _leftBtn.SetActive(false);
                _rightBtn.SetActive(false);
                _centerBtn.SetActive(false);
                break;
            case UIFriendManager.eFriendTab.Received:
                _leftBtn.SetActive(true);
                _rightBtn.SetActive(true);
                _centerBtn.SetActive(false);
                _leftBtn.transform.GetChild(0).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText16 );
                _rightBtn.transform.GetChild(0).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText17 );
                break;
            case UIFriendManager.eFriendTab.Send:
                _leftBtn.SetActive(false);
                _rightBtn.SetActive(true);
                _centerBtn.SetActive(false);
                _rightBtn.transform.GetChild(0).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText18 );
                break;
            case UIFriendManager.eFriendTab.Search:
                _leftBtn.SetActive(false);
                _rightBtn.SetActive(false);
                _centerBtn.SetActive(true);
                _centerBtn.transform.GetChild(0).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText3 );
                break;
            case UIFriendManager.eFriendTab.Block:
                _leftBtn.SetActive(false);
                _rightBtn.SetActive(false);
                _centerBtn.SetActive(true);
                _centerBtn.transform.GetChild(0).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat( eLocTextNum.FriendText19 );
                break;
        }
    }


    #region ボタンコール

    /// <summary>
    /// ステータス画面表示
    /// </summary>
    public void OnHoldCharaIcon()
    {
        // Unlike the other handlers, this one doesn't check IsUIEventAcceptable; input stays
        // rejected until the status window's callback clears it.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        CommonDialogManager.Instance.ShowOtherCharaStatusWindow(this._userData, _uiroot,
            ()=>{
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
            }
            );
        
    }

    /// <summary>
    /// プロフィール画面表示
    /// </summary>
    public void OnClick()
    {
        
        // Opens the profile through the manager found in Init.
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false))
        {
            return;
        }

        _fMgr.ShowProfile(_prof);

    }
    /// <summary>
    /// 左ボタンコール(受諾)
    /// </summary>
    public void OnPushLeftBtn()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false))
        {
            return;
        }

        if (_tab == UIFriendManager.eFriendTab.Received)
        {
            // With exactly 100 friends, shows a balloon at the button's local position and sends
            // nothing.
            if (DataUserInfo.Data.Friends.Count == 100)
            {
                CommonDialogManager.Instance.ShowBalloonPopup(gameObject, this._leftBtn.transform.localPosition, LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText15), 1.5f, NGUIText.Alignment.Center);
                return;

            }

            // Started on GameManager.Instance rather than on this row, so the coroutine is tied to
            // GameManager's object and not to this row's.
            GameManager.Instance.StartCoroutine(CrOnPushLeftBtn());
        }
        else
        {
            LanritecDebug.LogError("タブ不正:" + _tab.ToString(),"LeftBtn");
            return;
        }

    }
    /// <summary>
    /// 左ボタンコール(受諾)
    /// </summary>
    private IEnumerator CrOnPushLeftBtn()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        // The first and Cancel callbacks clear UIEventReject at once; OK starts
        // CrOnPushLeftBtnApi, so input stays rejected until the accept request returns.
        yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_uiroot, CommonDialogManager.eTitleKind.Friend_Regist, LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText12, _prof.Name), true,
            ()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnCancel),()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnOk),()=>{GameManager.Instance.StartCoroutine(CrOnPushLeftBtnApi());},
            false, true));


    }
    private IEnumerator CrOnPushLeftBtnApi()
    {
        yield return GameManager.Instance.StartCoroutine(_fMgr.ApiAgreeFriend(this._prof.UserId));
        // Runs after ApiAgreeFriend finishes; its result isn't checked here.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }
    /// <summary>
    /// 右ボタンコール(拒否、申請取消)
    /// </summary>
    public void OnPushRightBtn()
    {
        // Tabs other than Received and Send only log an error.
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false))
        {
            return;
        }

        if (_tab == UIFriendManager.eFriendTab.Received)
        {
            // Received rows decline the incoming request; Send rows withdraw the one this user
            // sent.
            GameManager.Instance.StartCoroutine(CrOnPushRightBtnDenial());


        }
        else if (_tab == UIFriendManager.eFriendTab.Send)
        {
            GameManager.Instance.StartCoroutine(CrOnPushRightBtnCancel());
        }
        else
        {
            LanritecDebug.LogError("タブ不正:" + _tab.ToString(),"RightBtn");
            return;
        }

    }
    /// <summary>
    /// 右ボタンコール(拒否)
    /// </summary>
    private IEnumerator CrOnPushRightBtnDenial()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        // Same dialog pattern as accepting: Cancel clears the rejection now, while OK keeps it
        // until ApiDenialFriend ends.
        yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_uiroot, CommonDialogManager.eTitleKind.Friend_Refuse,
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText14, _prof.Name), true,
            ()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnCancel),()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
            LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnOk),()=>{GameManager.Instance.StartCoroutine(CrOnPushRightBtnDenialApi());},
            false, true));

    }
    private IEnumerator CrOnPushRightBtnDenialApi()
    {
        yield return GameManager.Instance.StartCoroutine(_fMgr.ApiDenialFriend(this._prof.UserId));
                // Cleared only after the decline request completes.
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

    }

    private IEnumerator CrOnPushRightBtnCancel()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
             // Same pattern, with OK running ApiChancelRequest for this profile's UserId.
             yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_uiroot, CommonDialogManager.eTitleKind.Friend_ReqCancel,
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText6, _prof.Name), true,
                ()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnCancel),()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnOk),()=>{GameManager.Instance.StartCoroutine(CrOnPushRightBtnCancelApi());},
                false, true));

    }
    private IEnumerator CrOnPushRightBtnCancelApi()
    {
        yield return GameManager.Instance.StartCoroutine(_fMgr.ApiChancelRequest(this._prof.UserId));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

    }
    /// <summary>
    /// 中央ボタンコール（申請、解除)
    /// </summary>
    public void OnPushCenterBtn()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false))
        {
            return;
        }

        if (_tab == UIFriendManager.eFriendTab.Search)
        {
            // The same 100-friend check guards sending a request from the search tab; unblocking
            // has no such check.
            if (DataUserInfo.Data.Friends.Count == 100)
            {
                CommonDialogManager.Instance.ShowBalloonPopup(gameObject, this._centerBtn.transform.localPosition, LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText15), 1.5f, NGUIText.Alignment.Center);
                return;

            }


            GameManager.Instance.StartCoroutine(CrOnPushCenterBtnRequest());
        }
        else if (_tab == UIFriendManager.eFriendTab.Block)
        {
            GameManager.Instance.StartCoroutine(CrOnPushCenterBtnBlockChancel());
        }
        else
        {
            LanritecDebug.LogError("タブ不正:" + _tab.ToString(),"CenterBtn");
            return;
        }

    }
    /// <summary>
    /// 中央ボタンコール（申請)
    /// </summary>
    private IEnumerator CrOnPushCenterBtnRequest()
    {
        // Input stays rejected from here until one of the dialog callbacks or the request
        // coroutine clears it.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
           yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_uiroot, CommonDialogManager.eTitleKind.Friend_Request,
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText4, _prof.Name), true,
                ()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnCancel),()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnOk),()=>{GameManager.Instance.StartCoroutine(CrOnPushCenterBtnRequestApi());},
                false, true));


    }
    private IEnumerator CrOnPushCenterBtnRequestApi()
    {
        // Called on the UIFriendManager class itself, not through _fMgr.
        yield return GameManager.Instance.StartCoroutine(UIFriendManager.ApiSendRequest(this._prof.UserId));
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

    }
    /// <summary>
    /// 中央ボタンコール（解除）
    /// </summary>
    private IEnumerator CrOnPushCenterBtnBlockChancel()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        // The Block_Cancel dialog's message doesn't include the profile name; OK runs
        // ApiBlockChancel.
        yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialogEx(_uiroot, CommonDialogManager.eTitleKind.Block_Cancel,
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.FriendText8), true,
                ()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnCancel),()=>{MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;},
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnOk),()=>{GameManager.Instance.StartCoroutine(CrOnPushCenterBtnBlockChancelApi());},
                false, true));

    }
    private IEnumerator CrOnPushCenterBtnBlockChancelApi()
    {
        yield return GameManager.Instance.StartCoroutine(_fMgr.ApiBlockChancel(this._prof.UserId));
        // Reached after ApiBlockChancel finishes, releasing the input that the handler rejected.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }
    #endregion
}
