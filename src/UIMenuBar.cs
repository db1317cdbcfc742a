/*
 * Drives the fixed bottom menu bar: scene buttons, lock overlays on shop and multi, notification
 * dots, and a ticker that cycles comments through three labels. Ticker progress lives in static
 * fields (the list, the current index and the running coroutine), so it carries over when the bar
 * is rebuilt in a new scene. Static entry points find the live bar by its MenuBar tag and forward
 * to instance methods. With no tagged bar they return, though UpdateSoliloquy still stores the
 * list first. The ticker walks the list from its last entry down to index 0, one entry every five
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 下部固定メニューバースクリプト
/// </summary>
public class UIMenuBar : MonoBehaviour
{
    /// <summary>
    /// Size of the label ring; the wrap content must have at least this many children with UILabel
    /// components.
    /// </summary>
    private static readonly int LABEL_NUM = 3;

    UILabel[] _soliloquyLabels = new UILabel[LABEL_NUM];
    /// <summary>
    /// Label in the ring currently showing text, advanced modulo LABEL_NUM.
    /// </summary>
    int _labelIndex = 0;
    Transform _wrapcontentTF;
    UICenterOnChild _center;

    private GameObject _akapotiObj_Log;
    private GameObject _akapotiObj_Multi;

    [SerializeField]
    GameObject _messageLogWindowPref;
    [SerializeField]
    LanritecUIButton _btn_Home;
    [SerializeField]
    LanritecUIButton _btn_Quest;
    [SerializeField]
    LanritecUIButton _btn_Event;
    [SerializeField]
    LanritecUIButton _btn_Multi;
    [SerializeField]
	LanritecUIButton _btn_Chara;
	[SerializeField]
	LanritecUIButton _btn_Gacha;
    [SerializeField]
    LanritecUIButton _btn_Shop;
    [SerializeField]
    GameObject _multiLock;
    [SerializeField]
    GameObject _shopLock;

    GameObject _uiroot;
    GameObject _logWdwObj;
    
    /// <summary>アカ運営書き込み</summary>
    private static Coroutine _crNextSoliloquy = null;
    /// <summary>書き込みインデックス</summary>
    private static int _soliloquyListIndex = 0;

    public static List<ApiDef.bbs_commentData> SoliloquyList = new List<ApiDef.bbs_commentData>();


    void Awake()
    {
        if (transform.Find("Log Btn/akapoti") != null)
        {
            _akapotiObj_Log = transform.Find("Log Btn/akapoti").gameObject;
            _akapotiObj_Log.SetActive(false);
        }

        _wrapcontentTF = transform.Find("Soliloquy Lines/WrapContent");
        if (_wrapcontentTF != null)
        {
            _center = _wrapcontentTF.gameObject.GetComponent<UICenterOnChild>();

            for (int i = 0; i < LABEL_NUM; ++i)
            {
                _soliloquyLabels[i] = _wrapcontentTF.GetChild(i).GetComponent<UILabel>();
            }
        }

        if (transform.Find("BackGround/Multi/akapoti") != null)
        {
            _akapotiObj_Multi = transform.Find("BackGround/Multi/akapoti").gameObject;
            // The multi dot is on whenever IsFriendMulti is non-zero.
            _akapotiObj_Multi.SetActive((DataUserInfo.Data.IsFriendMulti == 0) ? false : true);
        }

        // UIルートを検索。
        _uiroot = GameObject.FindGameObjectWithTag("UIRoot");
        if (_uiroot == null)
        {
            LanritecDebug.LogError("ルートオブジェクト無し");
            return;
        }
    }

    public void Start()
    {
        // Unlock flags are applied first; the switch below then disables the current scene's own
        // button, even when it is unlocked.
        _btn_Shop.isEnabled = DataUserInfo.Data.UnlockFlag.shop;
        _shopLock.SetActive(!_btn_Shop.isEnabled);

        _btn_Multi.isEnabled = DataUserInfo.Data.UnlockFlag.multi;
        _multiLock.SetActive(!_btn_Multi.isEnabled);

        switch (GameManager.Instance.GetNowState())
        {
            case GameManager.eGameState.Home:
                _btn_Home.isEnabled = false;
                break;
            case GameManager.eGameState.Quest:
                _btn_Quest.isEnabled = false;
                break;
			case GameManager.eGameState.ExtraQuest:
				_btn_Event.isEnabled = false;
				break;
            case GameManager.eGameState.MultiMain:
                _btn_Multi.isEnabled = false;
                break;
            case GameManager.eGameState.Chara:
                _btn_Chara.isEnabled = false;
                break;
            case GameManager.eGameState.Gacha:
                _btn_Gacha.isEnabled = false;
                break;
            case GameManager.eGameState.Shop:
                _btn_Shop.isEnabled = false;
                break;
        }

        if (_wrapcontentTF != null)
        {
            // 入れ替え動作中に画面遷移が入ると、アカ運営コルーチンがおかしくなるので対策
            if (_crNextSoliloquy != null)
            {
                // A rotation left running by an earlier bar is stopped and restarted here, so it
                // drives this bar's labels from the current index.
                StopCoroutine(_crNextSoliloquy);
                _crNextSoliloquy = StartCoroutine(CrNextSoliloquy());
            }
            else
            {
                if (SoliloquyList.Count == 0)
                {
                    // An empty list returns before the saved ticker setting below is applied.
                    return;
                }
                if (_soliloquyListIndex >= 0)
                {
                    // No rotation is running, so the entry at the current index is shown
                    // statically in the current label.
                    _soliloquyLabels[_labelIndex].text = SoliloquyList[_soliloquyListIndex].comment;
                }
            }
        }

        SoliloquyEnable(PlayerPrefsMgr.GetBool(PlayerPrefsMgr.eKey.Config_Soliloquy, true));
    }


    void Update()
    {

    }

    void OnDestroy()
    {
        // A finished rotation leaves the index at -1; it is reset to 0 so the next bar's Start
        // shows entry 0, the last one displayed.
        if (_soliloquyListIndex < 0)
        {
            _soliloquyListIndex = 0;
            if (_crNextSoliloquy != null)
            {
                StopCoroutine(_crNextSoliloquy);
                _crNextSoliloquy = null;
            }
        }
    }

    public void MoveScene(GameObject btn)
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        // While story text is still running, a tap only releases the message and does not change
        // scene.
        if (!StoryBase.IsWaitTrigger)
        {
            StoryBase.MessageRelease();
            return;
        }

        // The button's GameObject name doubles as the scene name and the switch key; tapping the
        // current scene's button does nothing.
        if (LanritecSceneManager.Instance.GetActiveScene().name != btn.name)
        {
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);

            switch (btn.name)
            {
                case "Home":
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.ToHome);
                    break;
                case "Quest":
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.ToQuest);
                    break;
                case "Event":
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.ToExtraQuest);
                    break;

                case "Multi":
                    // Copies the IsFriendMulti state into IsFriendMultiJoin before the transition.
                    DataUserInfo.Data.IsFriendMultiJoin = (DataUserInfo.Data.IsFriendMulti == 0) ? false : true;
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMulti);
                    break;
                case "Charactor":
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.ToChar);
                    break;
                case "Gacha":
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.ToGacha);
                    break;
                case "Shop":
                    GameManager.FinishGameState(GameManager.eDicideNextGameState.ToShop);
                    break;
                default:
                    LanritecDebug.LogError("ボタン名が不正:" + btn.name, "MenuBar");
                    break;
            }
            // Runs after every handled tap on another scene's button, including the unknown-name
            // branch.
            UIHomeManager.TutorialSkip();
        }

    }

    public void OnReleaseLock(GameObject obj)
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        // Only the multi and shop buttons have lock balloons; the number passed is inserted into
        // the localized text, and the shop balloon is offset 75 units to the right.
        if (obj == _btn_Multi.gameObject)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(obj, Vector3.zero, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText1, 8), 1.5f);
        }
        if (obj == _btn_Shop.gameObject)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(obj, new Vector3(75.0f, 0.0f), LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText1, 5), 1.5f);
        }
    }

    ///=============================
    /// アカ運営書き込み
    ///=============================
    public void GetSoliloquyLog()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        _akapotiObj_Log.SetActive(false);

        // The log window is kept in _logWdwObj so later comment updates reach it while it is open.
        _logWdwObj = NGUITools.AddChild(_uiroot, _messageLogWindowPref);
        _logWdwObj.GetComponent<UIMessageLogWindow>().Init(true);
    }

    /// <summary>
    /// アカ運営書き込み 次ログ送り
    /// </summary>
    /// <returns></returns>
    IEnumerator CrNextSoliloquy()
    {
        WaitForSeconds wfs = new WaitForSeconds(5.0f);

        yield return null;

        _soliloquyLabels[0].RemoveAnchors();
        _soliloquyLabels[1].RemoveAnchors();
        _soliloquyLabels[2].RemoveAnchors();

        while (_soliloquyListIndex >= 0)
        {
            // Writes into the next label of the ring and centers on it; for example, with four
            // entries the index shows 3, 2, 1 and 0 across four steps, then the loop exits at -1
            // and clears the handle.
            _labelIndex = (_labelIndex + 1) % LABEL_NUM;
            _soliloquyLabels[_labelIndex].text = SoliloquyList[_soliloquyListIndex].comment;
           _center.CenterOn(_center.transform.GetChild(_labelIndex));

            _soliloquyListIndex--;

            // wfs is created once and reused for every five-second wait.
            yield return wfs;
        }

        _crNextSoliloquy = null;
    }

    /// <summary>
    /// アカ運営コメントを全て更新
    /// </summary>
    public static void UpdateSoliloquy(List<ApiDef.bbs_commentData> soliloquyList, bool isRenew)
    {
        // The list is stored before the tag lookup, so a bar created later still finds it in its
        // Start.
        SoliloquyList = soliloquyList;
        GameObject menuBar = GameObject.FindGameObjectWithTag("MenuBar");
        if (menuBar == null) return;
        menuBar.GetComponent<UIMenuBar>().SetSoliloquyLog_All(isRenew);
    }
    /// <summary>
    /// アカ運営コメントを全て更新
    /// </summary>
    private void SetSoliloquyLog_All(bool isRenew)
    {
        // An empty list leaves the current ticker untouched.
        if (SoliloquyList.Count > 0)
        {// あかぼちょが新着あり
            if (_crNextSoliloquy != null)
            {
                StopCoroutine(_crNextSoliloquy);
            }
            // Restarts the countdown from the newest end of the list and lets an open log window
            // offer its update button.
            _soliloquyListIndex = SoliloquyList.Count - 1;
            _crNextSoliloquy = StartCoroutine(CrNextSoliloquy());

            if (_logWdwObj != null)
            {
                _logWdwObj.GetComponent<UIMessageLogWindow>().ShowUpdateLogBtn();
            }
        }
    }

    /// <summary>
    /// アカ運営コメントを最新のものに更新
    /// </summary>
    public static void RenewSoliloquy()
    {
        GameObject menuBar = GameObject.FindGameObjectWithTag("MenuBar");
        if (menuBar == null) return;
        menuBar.GetComponent<UIMenuBar>().SetSoliloquyLog_Solo();
    }
    /// <summary>
    /// アカ運営コメントを最新のものに更新
    /// </summary>
    private void SetSoliloquyLog_Solo()
    {
        // With no log window open, only the dot is raised. Otherwise the open window blocks its
        // input, marks its own dot and reloads, re-enabling input in the callback once the list
        // arrives.
        if (_logWdwObj == null)
        {// あかぼちょが新着あり
            _akapotiObj_Log.SetActive(true);
        }
        else
        {// あかぼちょが閲覧中
            var logWindow = _logWdwObj.GetComponent<UIMessageLogWindow>();
            logWindow.SyvoraUIEventMgr.UIEventReject = true;
            logWindow.SetPrivateAkapoti(true);
            StartCoroutine(logWindow.ApiGetLogList(() =>
                {
                    logWindow.SyvoraUIEventMgr.UIEventReject = false;
                })
                );
        }
    }

    public static void SetSoliloquyEnable(bool enabled)
    {
        GameObject menuBar = GameObject.FindGameObjectWithTag("MenuBar");
        if (menuBar == null) return;
        menuBar.GetComponent<UIMenuBar>().SoliloquyEnable(enabled);
    }

    void SoliloquyEnable(bool enabled)
    {
        // Hides or shows the whole ticker; this needs the wrap content found in Awake.
        _wrapcontentTF.gameObject.SetActive(enabled);
    }
}
