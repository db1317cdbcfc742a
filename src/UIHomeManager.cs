/*
 * Runs the home screen: on start it builds the wandering character units from the static
 * LoadHomeSpine list, sets the background, badges, name, rank and team power, then calls Interrupt
 * to show at most one pending event (login bonus, mission-clear story, present box, news or
 * tutorial). Most actions go through MetaSceneManager's UIEventReject flag: code sets it true
 * before async work and clears it when that work ends, and button handlers check
 * IsUIEventAcceptable first. Tapping a unit slides the surrounding panels off-screen with iTween
 * and shows a single view unit plus its stats. PushProfBack reverses this, and the back key closes
 * what is open or returns to title.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using System.Collections.Generic;
using static DataStudent;
using System.Linq;

public class UIHomeManager : MonoBehaviour
{
    /// <summary>
    /// 並び順
    /// </summary>
    public static List<Student> LoadHomeSpine = new List<Student>();
    public const string PREFSKEY_NEWSREAD = "HomeNews";

    [SerializeField]
    GameObject _presentBoxWindowPref;

    [SerializeField]
    GameObject _newsWindowPrefab;

    /// <summary>
    /// True while CrOpenNews waits for the news window to close; Update will not call Interrupt
    /// during that time.
    /// </summary>
    bool _isOpenNewsNow;

    [SerializeField]
    LanritecUIButton _tapjoy_btn;

    /// <summary>
    /// Badge objects found by path in Awake rather than serialized; UpdateUIAkapochi shows or hides
    /// each one.
    /// </summary>
    GameObject _akapotiObj_Present;
    GameObject _akapotiObj_Mission;
    GameObject _akapotiObj_Campaign;
    GameObject _akapotiObj_News;
    GameObject _akapotiObj_Friend;

    [SerializeField]
    LanritecUIButton _missionBtn;

    [SerializeField]
    LanritecUIButton _campaignBtn;

    [SerializeField]
    LanritecUIButton _friendBtn;

    [SerializeField]
    GameObject _missionLock;

    [SerializeField]
    GameObject _campaignLock;

    [SerializeField]
    GameObject _friendLock;


    [SerializeField]
    UILabel _rankLbl;

    [SerializeField]
    UILabel _userNameLbl;

    /// <summary>
    /// チーム総合力数値
    /// </summary>
    [SerializeField]
    UILabel _teamPowValue;

    /// <summary>
    /// チーム総合力の文言部分
    /// </summary>
    [SerializeField]
    UILabel _teamPowLbl;

    [SerializeField]
    GameObject _profileWindowPref;

    [SerializeField]
    UITexture _charaTexture;

    [SerializeField]
    GameObject _topUIs;
    [SerializeField]
    GameObject _bottomUIs;
    [SerializeField]
    GameObject _leftUIs;
    [SerializeField]
    GameObject _rightUIs;

    [SerializeField]
    GameObject _leftParamUIs;
    [SerializeField]
    GameObject _rightParamUIs;

    [SerializeField]
    UILoginBonus _loginBonusObj;

    [SerializeField]
    GameObject _homebg;

    [SerializeField]
    GameObject _homeAddbg;

    //チュートリアル用
    [SerializeField]
    [Header("--- 以下チュートリアル用 ------------")]
    GameObject _objUIRoot;

    [SerializeField]
    GameObject _pref9810;
    [SerializeField]
    GameObject _obj9810;

    [SerializeField]
    GameObject _pref9750;
    [SerializeField]
    GameObject _obj9750;

    [SerializeField]
    GameObject _pref9760;
    [SerializeField]
    GameObject _obj9760;

    [SerializeField]
    GameObject _pref9770;
    [SerializeField]
    GameObject _obj9770;

    [SerializeField]
    GameObject _pref9780;
    [SerializeField]
    GameObject _obj9780;

    /// <summary>
    /// Set in Awake so the static GetUIRoot can reach the tutorial root; GetUIRoot throws if no
    /// instance has woken yet.
    /// </summary>
    static UIHomeManager Instance;
    public static GameObject GetUIRoot { get { return Instance._objUIRoot; } }

    [SerializeField]
    GameObject HomeUnit;
    public GameObject MotionViewSpine;
    /// <summary>
    /// True while the character profile view is open; MoveUIs sets it and Back uses it to decide
    /// what the back key closes.
    /// </summary>
    bool _isProf;

    [SerializeField]
    Camera SpineCamera;

    readonly string _tagLog = "UIHomeMgr";
    public List<GameObject> HomeSpineUnits = new List<GameObject>();
    /// <summary>
    /// Offset passed with every lock balloon shown by OnReleaseLock.
    /// </summary>
    readonly Vector3 POS_LOCKBLN = new Vector3(-125, 0);
    /// <summary>
    /// World position of the single view unit that CreateViewSpine makes when a unit is tapped.
    /// </summary>
    readonly Vector3 POS_VIEWSPINE = new Vector3(-2.6f, -0.66f, -2f);

    /// <summary>
    /// Transform.Find returns null for a missing path, so each badge path must exist under the
    /// parent or the .gameObject access throws here.
    /// </summary>
    void Awake()
    {
        Instance = this;
        _akapotiObj_Present = transform.parent.Find("RightUI/Present/akapoti").gameObject;
        _akapotiObj_Mission = transform.parent.Find("RightUI/Mission/akapoti").gameObject;
        _akapotiObj_Campaign = transform.parent.Find("RightUI/Campaign/akapoti").gameObject;
        _akapotiObj_News = transform.parent.Find("LeftUI/News/akapoti").gameObject;
        _akapotiObj_Friend = transform.parent.Find("RightUI/Friend/akapoti").gameObject;
        SetBtnsUnlock();
    }

    /// <summary>
    /// Each lock overlay is the inverse of its button's isEnabled. The campaign button is enabled
    /// only when at least one campaign exists and the user has it unlocked, so an empty campaign
    /// list locks it even for an unlocked user. OnReleaseLock uses that same empty-list case to
    /// choose its message.
    /// </summary>
    public void SetBtnsUnlock()
    {
        _missionBtn.isEnabled = DataUserInfo.Data.UnlockFlag.mission;
        _missionLock.SetActive(!_missionBtn.isEnabled);
        if (DataCampaign.Data.CampaignList.Count > 0)
        {
            _campaignBtn.isEnabled = DataUserInfo.Data.UnlockFlag.campaign;
        }
        else
        {
            _campaignBtn.isEnabled = false;
        }
        _campaignLock.SetActive(!_campaignBtn.isEnabled);
        _friendBtn.isEnabled = DataUserInfo.Data.UnlockFlag.friend;
        _friendLock.SetActive(!_friendBtn.isEnabled);
    }

    void Start()
    {
        // Blocks UI input from the first frame; Interrupt, StartTutorial or one of the coroutines
        // they start clears it later.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        // Reads the texture without loading its bundle first, unlike SetHomeChara, so the bundle
        // for the profile character is expected to be loaded already.
        _charaTexture.mainTexture = ABLoaderCharaHome.GetCharaTexture(DataUserInfo.Data.User.Profile_t_char_id);
        _charaTexture.MakePixelPerfect();
        InitHomeSpineData();
        InitHomeBGData();
        UpdateUIAkapochi();
        Interrupt();
        UpdateName();
        UpdateRank();
        _teamPowLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HomeText1);
        // Sums CombatPoint over non-null deck slots; for example 4200, an empty slot and 8145 give
        // 12345, shown as "12,345" by the "#,0" format.
        int pow = 0;
        foreach (var d in DataUserInfo.Data.GetActiveDeck().CharData)
        {
            if (d != null)
            {
                pow += d.t_char.Lerp.CombatPoint;
            }
        }
        _teamPowValue.text = pow.ToString("#,0");

    }

    /// <summary>
    /// Handles at most one pending event per call and returns after starting it. Order: login
    /// bonus, then mission-clear story, then the "Present" scene parameter, else news/tutorial.
    /// During tutorial only StartTutorial runs, and while a story is running or loading nothing
    /// happens. Update calls this again whenever is_interupt becomes true and the news window is
    /// not open, which is how later events get their turn.
    /// </summary>
    public void Interrupt()
    {
        if (!DataUserInfo.Data.IsTutorial)
        {
            if (StoryBase.IsRunStory || StoryBase.IsLoadStory)
            {
                return;
            }
            else
            {
                // Cleared before the checks, so the next Update does not re-enter unless something
                // sets the flag again.
                DataCommon.Data.Common.is_interupt = false;

                for (int i = 0; i < DataUserInfo.Data.LoginRewardList.Count; i++)
                {
                    // Picks the first reward entry with type 2 or more that the login bonus object
                    // reports as not yet received, stores its order under a per-id PlayerPrefs key
                    // and opens it. check_idx is 1-based, so entry 0 gives 1.
                    if (DataUserInfo.Data.LoginRewardList[i].type >= 2
                        && !_loginBonusObj.IsReceived(i, DataUserInfo.Data.LoginRewardList[i].order))
                    {
                        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
                        PlayerPrefs.SetInt("loginBonus" + DataUserInfo.Data.LoginRewardList[i].id.ToString(),
                            DataUserInfo.Data.LoginRewardList[i].order);
                        _loginBonusObj.check_idx = i + 1;
                        StartCoroutine(_loginBonusObj.Init(DataUserInfo.Data.LoginRewardList[i].id,
                            DataUserInfo.Data.LoginRewardList[i].order, true));
                        return;
                    }
                }

                // MissionClearCheck flags the mission it returns, so each cleared mission produces
                // this story once, one per Interrupt call.
                int clearedMissionId = MissionClearCheck();
                if (clearedMissionId >= 0)
                {
                    StartCoroutine(CrMissionClear7000(LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocMissionName, clearedMissionId), _objUIRoot));
                    return;
                }


                // A scene parameter of "Present" opens the present box in place of news and
                // tutorial, and the Tapjoy request below is skipped on this path.
                if (GameManager.SceneData != null && GameManager.SceneData.Param != null && GameManager.SceneData.Param[0] == "Present")
                {
                    NGUITools.AddChild(transform.parent.gameObject, _presentBoxWindowPref);
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                }
                else
                {
                    // On the first home visit (default true) news opens first and the tutorial
                    // starts only after the window closes. The coroutine runs on GameManager so it
                    // keeps going if this object is disabled, and the flag is saved right away so
                    // the news is not reopened.
                    if (PlayerPrefsMgr.GetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, true))
                    {
                        GameManager.Instance.StartCoroutine(CrOpenNews(() => StartTutorial()));
                        PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, false);
                        PlayerPrefs.Save();
                    }
                    else
                    {
                        StartTutorial();
                    }

                    if (SingletonMonoBehaviour<TapjoyMgr>.Instance != null)
                        SingletonMonoBehaviour<TapjoyMgr>.Instance.Request(_tapjoy_btn);
                }
            }
        }
        else
        {
            StartTutorial();
        }
    }

    /// <summary>
    /// Interrupt takes priority over the back key; the back key is checked only on frames where no
    /// interrupt is pending.
    /// </summary>
    void Update()
    {
        if (DataCommon.Data.Common.is_interupt && !_isOpenNewsNow)
        {
            Interrupt();
        }
        else if (MetaSceneManager.SyvoraUIEvtMgr.CheckPressBackkey(true) == true)
        {
            Back();
        }
    }

    /// <summary>
    /// The back key closes the most recent layer: skips the login bonus if it is showing, else
    /// leaves the profile view, else plays a sound and ends the state toward title with input
    /// blocked.
    /// </summary>
    void Back()
    {
        if (_loginBonusObj != null && _loginBonusObj.gameObject.activeSelf)
        {
            _loginBonusObj.PushSkip();
        }
        else if (_isProf)
        {
            PushProfBack();
        }
        else
        {
            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
            GameManager.FinishGameState(GameManager.eDicideNextGameState.ToTitle);
        }
    }
    /// <summary>
    /// Loads the asset bundle for the current profile character before reading its texture, so it
    /// works when that bundle is not yet loaded; the existing note says the bundle is kept, not
    /// released.
    /// </summary>
    public IEnumerator SetHomeChara()
    {
        //ロードしてテクスチャセット
        yield return StartCoroutine(ABLoaderCharaHome.CrLoadAssetBundle(DataUserInfo.Data.User.Profile_t_char_id));//ロード
        _charaTexture.mainTexture = ABLoaderCharaHome.GetCharaTexture(DataUserInfo.Data.User.Profile_t_char_id);
        _charaTexture.MakePixelPerfect();
        //リリースしない
    }

    /// <summary>
    /// Looks only at missions of kind 2 or 3 that are reached, not yet rewarded and not yet flagged
    /// in the "Mission" bit flags. It flags and saves the first match and returns its id, or -1 if
    /// none. Example: matches with ids 5 (already flagged) and 8 return 8; a second call then
    /// returns -1.
    /// </summary>
    public static int MissionClearCheck()
    {
        PlayerPrefsBitFlag mcf = new PlayerPrefsBitFlag("Mission");
        foreach (var dat in DataMission.Data.MissionList)
        {
            if (dat.kind == 2 || dat.kind == 3)
            {
                if (dat.reached != 0 && dat.get_reward == 0 && mcf.GetBitFlag(dat.id) == false)
                {
                    mcf.SetBitFlag(dat.id, true);
                    mcf.SaveBitFlags();
                    return dat.id;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Same filter as MissionClearCheck but flags every match and saves once, so later
    /// MissionClearCheck calls skip those missions and their clear story is not shown.
    /// </summary>
    public static void MissionClearFlgAll()
    {
        PlayerPrefsBitFlag mcf = new PlayerPrefsBitFlag("Mission");
        foreach (var dat in DataMission.Data.MissionList)
        {
            if (dat.kind == 2 || dat.kind == 3)
            {
                if (dat.reached != 0 && dat.get_reward == 0 && mcf.GetBitFlag(dat.id) == false)
                {
                    mcf.SetBitFlag(dat.id, true);
                }
            }
        }
        mcf.SaveBitFlags();
    }

    /// <summary>
    /// Static entry point for other screens: finds the object tagged "UIManager" and refreshes
    /// badges only if it has this component; otherwise does nothing.
    /// </summary>
    public static void RenewUIHome()
    {
        GameObject homeManagerObj = GameObject.FindGameObjectWithTag("UIManager");
        if (homeManagerObj != null)
        {
            UIHomeManager mgr = homeManagerObj.GetComponent<UIHomeManager>();
            if (mgr != null)
            {
                mgr.UpdateUIAkapochi();
            }
        }
    }
    private void UpdateUIAkapochi()
    {
        // The present badge shows the count in its first child's label, for example 3 presents
        // shows "3"; with none it is hidden.
        if (DataUserInfo.Data.Present.Count == 0)
        {
            _akapotiObj_Present.SetActive(false);
        }
        else
        {
            _akapotiObj_Present.SetActive(true);
            _akapotiObj_Present.transform.GetChild(0).GetComponent<UILabel>().text = DataUserInfo.Data.Present.Count.ToString();
        }

        bool f_Mission = false;
        if (DataUserInfo.Data.UnlockFlag.mission)
        {
            // The mission badge uses only element 0 of MissionPoti, and only when missions are
            // unlocked.
            f_Mission = DataMission.Data.MissionPoti[0];
        }
        _akapotiObj_Mission.SetActive(f_Mission);

        bool f_Campaign = false;
        // Campaigns of type 1 light the badge through missionPoti[3]; any other type lights it
        // while its campaign_id bit is not set in the "CmpPoti" flags. The loop stops at the first
        // campaign that lights it.
        PlayerPrefsBitFlag cpf = new PlayerPrefsBitFlag("CmpPoti");
        if (DataUserInfo.Data.UnlockFlag.campaign)
        {
            foreach (var campaign in DataCampaign.Data.CampaignList)
            {
                if (campaign.type == 1)
                {
                    if (campaign.missionPoti[3])
                    {
                        f_Campaign = true;
                        break;
                    }
                }
                else
                {
                    if (!cpf.GetBitFlag(campaign.campaign_id))
                    {
                        f_Campaign = true;
                        break;
                    }
                }
                if (f_Campaign)
                {
                    break;
                }
            }
        }
        _akapotiObj_Campaign.SetActive(f_Campaign);

        // Any difference between the latest and the read news id counts as unread; OpenNews makes
        // them equal through DataUserInfo.ReadNews.
        if (DataUserInfo.Data.NewsId != DataUserInfo.Data.NewsIdRead)
        {
            _akapotiObj_News.SetActive(true);
        }
        else
        {
            _akapotiObj_News.SetActive(false);
        }

        if (DataUserInfo.Data.UnlockFlag.friend)
        {
            _akapotiObj_Friend.SetActive(DataUserInfo.Data.IsFriendUpdate);
        }
        else
        {
            _akapotiObj_Friend.SetActive(false);
        }
    }

    /// <summary>
    /// Makes this object NGUI's fall-through target so touches no widget catches reach OnPress;
    /// OnDisable clears it.
    /// </summary>
    private void OnEnable()
    {
        UICamera.fallThrough = gameObject;
    }

    public void OnReleaseProfile()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        NGUITools.AddChild(transform.parent.gameObject, _profileWindowPref);
    }

    public void UpdateName()
    {
        _userNameLbl.text = DataUserInfo.Data.User.Name;
    }

    public void UpdateRank()
    {
        // Two-digit padding: level 7 shows "07", level 123 shows "123".
        _rankLbl.text = DataUserInfo.Data.User.Level.ToString("00");
    }

    public void OnReleaseFriend()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
        GameManager.FinishGameState(GameManager.eDicideNextGameState.ToFriend);
    }

    public void OnReleaseMenu()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
        GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMenu, new GameMgrSceneStack.SceneData(), false);
    }

    public void OnReleasePresent()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        ShowPresentBox();
    }

    /// <summary>
    /// Also used by Interrupt's path through the same prefab; skips any running story so the box is
    /// not covered by it.
    /// </summary>
    public void ShowPresentBox()
    {
        NGUITools.AddChild(transform.parent.gameObject, _presentBoxWindowPref);
        StoryBase.Skip();
    }

    public void OnReleaseMission()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMission, new GameMgrSceneStack.SceneData(), false);
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
        StoryBase.Skip();
    }

    public void OnReleaseCampaign()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        GameManager.FinishGameState(GameManager.eDicideNextGameState.ToCampaign, new GameMgrSceneStack.SceneData(), false);
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
        StoryBase.Skip();
    }

    public void OnReleaseNews()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        OpenNews();
    }

    /// <summary>
    /// Marks news read only when unread and hides the badge at once without waiting for the
    /// response, as the existing note says. The window is added under the parent and named after
    /// the prefab, and the new object is returned so CrOpenNews can watch it.
    /// </summary>
    public GameObject OpenNews()
    {
        //ここでApiを投げて開いたお知らせを次回から開かなくする処理
        //レスポンスを待つ必要はない
        if (DataUserInfo.Data.NewsId != DataUserInfo.Data.NewsIdRead)
        {
            DataUserInfo.ReadNews();
            _akapotiObj_News.SetActive(false);
        }

        GameObject go = NGUITools.AddChild(transform.parent.gameObject, _newsWindowPrefab);
        go.name = _newsWindowPrefab.name;
        return go;
    }

    /// <summary>
    /// Polls each frame until the window is destroyed; Unity's overloaded null check makes a
    /// destroyed object compare equal to null. Only then does it run onClose and clear
    /// _isOpenNewsNow, which lets Update resume calling Interrupt.
    /// </summary>
    public IEnumerator CrOpenNews(System.Action onClose)
    {
        _isOpenNewsNow = true;
        GameObject obj = OpenNews();
        while (obj != null)
        {
            yield return null;
        }
        if (onClose != null)
        {
            onClose();
        }
        _isOpenNewsNow = false;
    }

    /// <summary>
    /// Opens the first reward entry of type 2 or more regardless of received state, passing false
    /// where Interrupt passes true, and writes nothing to PlayerPrefs.
    /// </summary>
    public void OnReleaseCalendar()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        for (int i = 0; i < DataUserInfo.Data.LoginRewardList.Count; i++)
        {
            if (DataUserInfo.Data.LoginRewardList[i].type >= 2)
            {
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
                _loginBonusObj.check_idx = i + 1;
                StartCoroutine(_loginBonusObj.Init(DataUserInfo.Data.LoginRewardList[i].id,
                    DataUserInfo.Data.LoginRewardList[i].order, false));
                return;
            }
        }
    }

    public void OnReleaseTwitter()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        LanritecUtilSmallThings.BootBrowser("https://social.example/game_official");
    }

    public void OnReleaseTapjoy()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        if (SingletonMonoBehaviour<TapjoyMgr>.Instance != null)
            SingletonMonoBehaviour<TapjoyMgr>.Instance.Show();
    }

    /// <summary>
    /// Compares the tapped object against each button, so one handler serves all three locks. The
    /// campaign case chooses its message by whether any campaign exists, matching why SetBtnsUnlock
    /// disabled it.
    /// </summary>
    public void OnReleaseLock(GameObject obj)
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        if (obj == _missionBtn.gameObject)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(obj, POS_LOCKBLN, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText1, 2), 1.5f, NGUIText.Alignment.Center);
        }
        if (obj == _campaignBtn.gameObject)
        {
            if (DataCampaign.Data.CampaignList.Count == 0)
            {
                CommonDialogManager.Instance.ShowBalloonPopup(obj, POS_LOCKBLN, "開催中のキャンペーンはありません", 1.5f, NGUIText.Alignment.Center);
            }
            else
            {
                CommonDialogManager.Instance.ShowBalloonPopup(obj, POS_LOCKBLN, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText1, 3), 1.5f, NGUIText.Alignment.Center);
            }
        }
        if (obj == _friendBtn.gameObject)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(obj, POS_LOCKBLN, LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopTabText1, 1), 1.5f, NGUIText.Alignment.Center);
        }
    }

    /// <summary>
    /// Static, so it can run before this component exists. It first moves a user still at
    /// StoryOpening forward to Gacha through the progress API, then re-reads progress; at Gacha it
    /// creates a story that blocks buttons and loads story 9810's data. StartTutorial's Gacha
    /// branch starts that story with no load call of its own.
    /// </summary>
    public static IEnumerator InitLoadTutorial()
    {

        //チュートリアル経過状況
        Define.eTutorial s = DataUserInfo.Data.Tutorial.progress;
        switch (s)
        {
            case Define.eTutorial.StoryOpening:
                //現状ルシアのpivotがずれており、ガチャに飛ばない所まで進めないと落ちます
                yield return GameManager.Instance.StartCoroutine(Api_23001_TutorialProgress.CrApiComm_GeneralPurpose(Define.eTutorial.Gacha));
                break;
        }


        s = DataUserInfo.Data.Tutorial.progress;
        switch (s)
        {
            case Define.eTutorial.Gacha:
                //終わるまでボタン操作不能
                StoryBase.CreateStory(null, false);
                yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9810));
                break;
        }

    }

    /// <summary>
    /// Starts the Gacha story and every transition tutorial whose flag is set; several can start at
    /// once. Each started coroutine clears UIEventReject itself, so only when none starts is input
    /// released here.
    /// </summary>
    void StartTutorial()
    {
        bool f_tu = false;


        //チュートリアル経過状況
        Define.eTutorial s = DataUserInfo.Data.Tutorial.progress;
        switch (s)
        {
        //読込は終了
        case Define.eTutorial.Gacha://終わるまでボタン操作不能
            StoryBase.SetUIObjectParent(_objUIRoot);
            StartCoroutine(CrCtrlStory9810());
            f_tu = true;
            break;
        }

        //個別のチュートリアル
        if (DataUserInfo.Data.TransitionTutorialFlag.mission)
        {
            StartCoroutine(CrTutorial9750());
            f_tu = true;
        }

        if (DataUserInfo.Data.TransitionTutorialFlag.shop)
        {
            StartCoroutine(CrTutorial9760());
            f_tu = true;
        }

        if (DataUserInfo.Data.TransitionTutorialFlag.multi)
        {
            StartCoroutine(CrTutorial9770());
            f_tu = true;
        }

        // The campaign tutorial also needs at least one campaign, the same condition that enables
        // the campaign button.
        if (DataUserInfo.Data.TransitionTutorialFlag.campaign && DataCampaign.Data.CampaignList.Count > 0)
        {
            StartCoroutine(CrTutorial9780());
            f_tu = true;
        }

        if(!f_tu) MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

    }

    /// <summary>
    /// Waits until GameManager.OperationProhibition is false before enabling input and starting
    /// story 9810, with _obj9810 as the only object in the enable list.
    /// </summary>
    IEnumerator CrCtrlStory9810()
    {
        while (GameManager.OperationProhibition)
        {
            yield return null;
        }
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        List<GameObject> enable = new List<GameObject>();
        enable.Add(_obj9810);
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9810, enable, _obj9810, _pref9810));
    }

    /// <summary>
    /// 初回ミッションクリア演出
    /// </summary>
    /// <returns></returns>
    IEnumerator CrTutorial9750()
    {
        Loading.StartConnecting();
        StoryBase.CreateStory(null, true);
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9750));
        Loading.FinishConnecting();
        StoryBase.SetUIObjectParent(_objUIRoot);

        List<GameObject> enable = new List<GameObject>();
        enable.Add(_obj9750);
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9750, enable, _obj9750, _pref9750));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// ショップ選択演出
    /// </summary>
    /// <returns></returns>
    IEnumerator CrTutorial9760()
    {
        Loading.StartConnecting();
        StoryBase.CreateStory(null, true);
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9760));
        Loading.FinishConnecting();
        StoryBase.SetUIObjectParent(_objUIRoot);

        List<GameObject> enable = new List<GameObject>();
        enable.Add(_obj9760);
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9760, enable, _obj9760, _pref9760));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// マルチ選択演出
    /// </summary>
    /// <returns></returns>
    IEnumerator CrTutorial9770()
    {
        Loading.StartConnecting();
        StoryBase.CreateStory(null, true);
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9770));
        Loading.FinishConnecting();
        StoryBase.SetUIObjectParent(_objUIRoot);

        List<GameObject> enable = new List<GameObject>();
        enable.Add(_obj9770);
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9770, enable, _obj9770, _pref9770));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// キャンペーン選択演出
    /// </summary>
    /// <returns></returns>
    IEnumerator CrTutorial9780()
    {
        Loading.StartConnecting();
        StoryBase.CreateStory(null, true);
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9780));
        Loading.FinishConnecting();
        StoryBase.SetUIObjectParent(_objUIRoot);

        List<GameObject> enable = new List<GameObject>();
        enable.Add(_obj9780);
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9780, enable, _obj9780, _pref9780));
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    public static void TutorialSkip()
    {
        StoryBase.Skip();
    }

    /// <summary>
    /// Blocks both the global and the scene event flags, loads and starts story 7000 with the
    /// mission name as its last argument, then waits three frames before releasing both flags.
    /// Since the story start is not awaited, the release happens while the story is still running.
    /// </summary>
    public static IEnumerator CrMissionClear7000(string mission_name, GameObject _root)
    {
        SyvoraUIEventMgr.GlobalUIEventReject = true;
        Loading.StartConnecting();
        StoryBase.CreateStory(null, true);
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(7000));
        Loading.FinishConnecting();
        StoryBase.SetUIObjectParent(_root);
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(7000, null, null, null, null, false, "\n", mission_name));

        yield return null;
        yield return null;
        yield return null;
        SyvoraUIEventMgr.GlobalUIEventReject = false;
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// ホームSpine初期化
    /// </summary>
    private void InitHomeSpineData()
    {
        // Null entries are skipped but still use their index, so a null at index 1 leaves that
        // column empty. Index mod 4 picks an x band: 0 and 4 get -4 to -2, 1 and 5 get -2 to 0, 2
        // and 6 get 0 to 2, 3 and 7 get 2 to 4, all with z from -2.5 to 0. Indexes above 7 match
        // no case and keep the zero spawn position.
        for (int i = 0; i < LoadHomeSpine.Count; i++)
        {
            if (LoadHomeSpine[i] == null) continue;

            // HomeUnitオブジェクト生成
            GameObject UnitObj = Instantiate(HomeUnit, Vector3.zero, Quaternion.identity) as GameObject;

            // Spineデータセット
            ABLoaderSpineChar.SetSpineData(UnitObj, LoadHomeSpine[i].MCharId);

            // 生徒IDセット
            UnitObj.GetComponent<UIHomeSpineUnit>().UnitmID = LoadHomeSpine[i].MCharId;

            // 名前セット
            UnitObj.GetComponent<UIHomeSpineUnit>().CharacterNameText.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp, LoadHomeSpine[i].MCharId);

            // 新入生かどうか
            UnitObj.GetComponent<UIHomeSpineUnit>().IsFreshman = LoadHomeSpine[i].Type == DataStudent.SelectionType.Freshman;

            // リストに登録
            HomeSpineUnits.Add(UnitObj);

            // ポジション設定
            switch (i)
            {
                case 0:
                case 4:
                    UnitObj.transform.localPosition = new Vector3(Random.Range(-4.0f, -2.0f), 0, Random.Range(-2.5f, 0f));
                    break;
                case 1:
                case 5:
                    UnitObj.transform.localPosition = new Vector3(Random.Range(-2.0f, 0f), 0, Random.Range(-2.5f, 0f));
                    break;
                case 2:
                case 6:
                    UnitObj.transform.localPosition = new Vector3(Random.Range(0f, 2.0f), 0, Random.Range(-2.5f, 0f));
                    break;
                case 3:
                case 7:
                    UnitObj.transform.localPosition = new Vector3(Random.Range(2.0f, 4.0f), 0, Random.Range(-2.5f, 0f));
                    break;
            }

            // 移動
            UnitObj.GetComponent<UIHomeSpineUnit>().StartMoveUnit();
        }
    }

    // アルファ切り替え
    public void SwichViewSpine(bool isView = false)
    {
        // Hiding fades both skeleton children to alpha 0, hides the status canvas, stops movement
        // and disables the collider so hidden units cannot be tapped; showing reverses each step.
        float alpha = 0f;
        if (isView) alpha = 1f;
        for (int i = 0; i < HomeSpineUnits.Count; i++)
        {
            HomeSpineUnits[i].GetComponent<SpineManager>().SetSpineAlpha(HomeSpineUnits[i].transform.FindChild("UnitSkeletonAnimation").gameObject, alpha, 20f);
            HomeSpineUnits[i].GetComponent<SpineManager>().SetSpineAlpha(HomeSpineUnits[i].transform.FindChild("EffectSkeletonAnimation").gameObject, alpha, 20f);
            HomeSpineUnits[i].transform.FindChild("Canvas/Status").gameObject.SetActive(isView);

            if (isView)
            {
                HomeSpineUnits[i].GetComponent<UIHomeSpineUnit>().StartMoveUnit();
                HomeSpineUnits[i].GetComponent<Collider>().enabled = true;
            }
            else
            {
                HomeSpineUnits[i].GetComponent<UIHomeSpineUnit>().StopMoveUnit();
                HomeSpineUnits[i].GetComponent<Collider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Only one view unit exists at a time: any previous one is destroyed first. Its collider is
    /// removed so the tap raycast never hits it as a home unit. It stays inactive until
    /// OnCompleteCallback_Out shows it after the panels have slid out.
    /// </summary>
    void CreateViewSpine(int mCharID)
    {
        if (MotionViewSpine != null)
        {
            Destroy(MotionViewSpine);
            MotionViewSpine = null;
        }
        MotionViewSpine = Instantiate(HomeUnit, POS_VIEWSPINE, Quaternion.identity) as GameObject;
        Destroy(MotionViewSpine.GetComponent<Collider>());
        MotionViewSpine.GetComponent<UIHomeSpineUnit>().UnitmID = mCharID;
        MotionViewSpine.GetComponent<UIHomeSpineUnit>().isViewMode = true;
        MotionViewSpine.gameObject.name = "ViewSpine";
        MotionViewSpine.transform.localScale = new Vector3(1f, 1f, 1f);
        MotionViewSpine.transform.FindChild("Canvas").gameObject.SetActive(false);
        ABLoaderSpineChar.SetSpineData(MotionViewSpine, mCharID);
        MotionViewSpine.SetActive(false);
    }

    /// <summary>
    /// Destroys the spawned units and nulls their list slots, then unloads voice data and unused
    /// assets and removes the fall-through target set in OnEnable.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < HomeSpineUnits.Count; i++)
        {
            Destroy(HomeSpineUnits[i]);
            HomeSpineUnits[i] = null;
        }

        _homebg = null;
        _homeAddbg = null;

        VoiceController.Instance.UnloadVoiceData();
        Resources.UnloadUnusedAssets();
        UICamera.fallThrough = null;
    }

    /// <summary>
    /// Acts on release only; GetTapPointRay returns null when input is blocked or nothing is hit.
    /// Hits are sorted nearest first so the closest collider tagged "HomeUnit" is the one opened.
    /// </summary>
    void OnPress(bool isDown)
    {
        if (isDown == true) { return; }
        RaycastHit[] hits = GetTapPointRay();
        if (hits == null) { return; }
        hits = hits.OrderBy(a => a.distance).ThenBy(a => a.distance).ToArray();

        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.CompareTag("HomeUnit"))
            {
                OnTapSpine(hits[i].collider.gameObject.GetComponent<UIHomeSpineUnit>().UnitmID);
                break;
            }
        }
    }

    /// <summary>
    /// Blocks input, then removes the panels' NGUI anchors the first time (checked via the top
    /// panel) so the anchors no longer reposition the panels that iTween moves. Once the card
    /// bundle loads, the callback hides the roaming units, fills the status panel, slides the
    /// panels out and releases input.
    /// </summary>
    void OnTapSpine(int mCharaId)
    {
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        if (_topUIs.GetComponent<UIWidget>().isAnchored)
        {
            _topUIs.GetComponent<UIWidget>().RemoveAnchors();
            _bottomUIs.GetComponent<UIWidget>().RemoveAnchors();
            _leftUIs.GetComponent<UIWidget>().RemoveAnchors();
            _rightUIs.GetComponent<UIWidget>().RemoveAnchors();
            _leftParamUIs.GetComponent<UIWidget>().RemoveAnchors();
            _rightParamUIs.GetComponent<UIWidget>().RemoveAnchors();
        }

        // Spine生成
        CreateViewSpine(mCharaId);
        StartCoroutine(ABLoaderCharaCard.CrLoadAssetBundle(mCharaId, () =>
        {
            SwichViewSpine(false);
            _rightParamUIs.GetComponent<HomeCharaStatus>().SetParam(mCharaId);
            MoveUIs(false);
            ABLoaderCharaCard.ReleaseDic();

            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        }));
    }

    [SerializeField]
    float _tweentime = 0.3f;
    /// <summary>
    /// Where the parameter panels return to on the way home. MoveUIs overwrites both values with
    /// the panels' current x each time it slides out; the starting value is used only if a slide
    /// home comes first.
    /// </summary>
    float _leftposX = -637.5f;
    float _rightposX = -637.5f;
    /// <summary>
    /// Both directions block input until the right parameter panel's tween finishes and calls back
    /// on this object. The MoveBy amounts are equal and opposite (±1 on y, ±2 on x), so an out
    /// followed by a home returns the edge panels to where they were.
    /// </summary>
    void MoveUIs(bool toHome)
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        if (toHome)
        {
            _isProf = false;
            iTween.MoveBy(_topUIs, iTween.Hash("y", -1, "time", _tweentime, "easeType", iTween.EaseType.linear));
            iTween.MoveBy(_bottomUIs, iTween.Hash("y", 1, "time", _tweentime, "easeType", iTween.EaseType.linear));
            iTween.MoveBy(_leftUIs, iTween.Hash("x", 2, "time", _tweentime, "easeType", iTween.EaseType.linear));
            iTween.MoveBy(_rightUIs, iTween.Hash("x", -2, "time", _tweentime, "easeType", iTween.EaseType.linear));
            iTween.MoveTo(_leftParamUIs, iTween.Hash("x", _leftposX, "time", _tweentime, "easeType", iTween.EaseType.linear, "isLocal", true));
            iTween.MoveTo(_rightParamUIs, iTween.Hash("x", _rightposX, "time", _tweentime, "easeType", iTween.EaseType.linear, "isLocal", true,
                              "oncomplete", "OnCompleteCallback_In",
                              "oncompletetarget", gameObject));
        }
        else
        {
            _isProf = true;
            iTween.MoveBy(_topUIs, iTween.Hash("y", 1, "time", _tweentime, "easeType", iTween.EaseType.linear));
            iTween.MoveBy(_bottomUIs, iTween.Hash("y", -1, "time", _tweentime, "easeType", iTween.EaseType.linear));
            iTween.MoveBy(_leftUIs, iTween.Hash("x", -2, "time", _tweentime, "easeType", iTween.EaseType.linear));
            iTween.MoveBy(_rightUIs, iTween.Hash("x", 2, "time", _tweentime, "easeType", iTween.EaseType.linear));
            _leftposX = _leftParamUIs.transform.localPosition.x;
            _rightposX = _rightParamUIs.transform.localPosition.x;
            iTween.MoveTo(_leftParamUIs, iTween.Hash("x", 0.0f, "time", _tweentime, "easeType", iTween.EaseType.linear, "isLocal", true));
            iTween.MoveTo(_rightParamUIs, iTween.Hash("x", 0.0f, "time", _tweentime, "easeType", iTween.EaseType.linear, "isLocal", true,
                              "oncomplete", "OnCompleteCallback_Out",
                              "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// Called by iTween by name through oncomplete; renaming it would stop input from being
    /// released after the home slide.
    /// </summary>
    public void OnCompleteCallback_In()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    /// <summary>
    /// Called by name at the end of the outward slide; shows the view unit only after the panels
    /// have left the screen.
    /// </summary>
    public void OnCompleteCallback_Out()
    {
        MotionViewSpine.SetActive(true);
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    public void OnPushProfBack()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;
        PushProfBack();
    }

    /// <summary>
    /// Stops any character voice, slides the panels home, hides the view unit and brings back the
    /// roaming units; the view unit is hidden, not destroyed, until the next tap.
    /// </summary>
    public void PushProfBack()
    {
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
        //ボイスを止める
        LanritecSndChannel.Instance.StopMainGroup(LanritecSndGroup.eMainGroup.VOICE);
        MoveUIs(true);
        MotionViewSpine.SetActive(false);
        SwichViewSpine(true);
    }

    /// <summary>
    /// Uses the second touch's position when exactly two touches are down, otherwise the mouse
    /// position. Returns null for no hits so OnPress has one check for both cases.
    /// </summary>
    RaycastHit[] GetTapPointRay()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return null;
        // タッチ座標取得
        var touchCount = Input.touchCount;
        Vector3 pos;
        if (touchCount != 2)
        {
            pos = Input.mousePosition;
        }
        else
        {
            pos = Input.touches[1].position;
        }

        Ray ray = SpineCamera.ScreenPointToRay(pos);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        if (hits.Length == 0)
        {
            return null;
        }
        return hits;
    }

    /// <summary>
    /// Loads the base and effect textures by the prefix set on HomePrePost. If the base texture is
    /// missing it logs and returns, leaving both sprites as they were. Sprites use a 1136×640 rect
    /// from the texture's corner with a centered pivot.
    /// </summary>
    void InitHomeBGData()
    {
        string prefix = HomePrePost._loadhomeBG;
        SpriteRenderer spr = _homebg.GetComponent<SpriteRenderer>();
        SpriteRenderer sprAdd = _homeAddbg.GetComponent<SpriteRenderer>();
        Texture2D tex = null;
        Texture2D texAdd = null;
        tex = ABLoaderHome.GetBgTexture(prefix, "home_bg");
        texAdd = ABLoaderHome.GetBgTexture(prefix, "home_bg_ef");

        if (tex == null)
        {
            LanritecDebug.LogError("背景データ初期化失敗", _tagLog);
            return;
        }

        // スプライトセットしてreturn
        spr.sprite = Sprite.Create(tex, new Rect(0, 0, 1136f, 640f), new Vector2(0.5f, 0.5f));
        sprAdd.sprite = Sprite.Create(texAdd, new Rect(0, 0, 1136f, 640f), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Waits for HomePrePost's reward request to finish, then refreshes the badges through the
    /// tagged home manager if one exists.
    /// </summary>
    public static IEnumerator RewardsRenew()
    {
        yield return HomePrePost.ApiRewardsGet();
        RenewUIHome();
    }
}
