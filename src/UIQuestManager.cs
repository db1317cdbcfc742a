/*
 * Drives the quest map screen: it picks the map and difficulty, tweens a map transform to the
 * chosen map, lays out stage buttons and markers, shows star-reward progress and the target item,
 * and fires tutorial stories and pop-up windows. Start reads the stay values, or the scene
 * parameters when present, into the shared DataCommon.Data.Quest state, then calls
 * ChangeDifficult, which leads to SetMap. SetMap stores a completion callback in _finishAnimeAct,
 * and OnFinishJpnAnime rebuilds the screen and then runs that callback. Button handlers set
 * MetaSceneManager.SyvoraUIEvtMgr.UIEventReject to block input, and their callbacks clear it once
 * the map is redrawn.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class UIQuestManager : MonoBehaviour
{
    private readonly string _tagLog = "UIQuestManager"; //  デバッグ表示で使うタグ

    [SerializeField]
    private UILabel _mapName;

    [SerializeField]
    private GameObject _questContentObj;

    [SerializeField]
    private Transform _jpnMap;

    [SerializeField]
    private MapColorMgr _mapColMgr;

    [SerializeField]
    private GameObject _playerIcon;

    [SerializeField]
    private GameObject _playerCircle;

    [SerializeField]
    private Transform _stageListTF;

    [SerializeField]
    private Transform _bossIcon;

    [SerializeField]
    private LanritecUIButton _nextBtn;

    [SerializeField]
    private LanritecUIButton _prevBtn;

    [SerializeField]
    private UILabel _starValue;

    [SerializeField]
    private UISlider _starSlider;

    [SerializeField]
    private Transform[] _starTfs;

    /// <summary>
    /// Indexed by star-reward slot in SetStarState, so entry 0 is the box for the first reward
    /// slot, entry 1 the second, and so on; the closed set is used until the reward is taken.
    /// </summary>
    private readonly string[] SPRNAME_BOXCLOSE = new string[] { "takarabox_wh_00", "takarabox_ao_00", "takarabox_rd_00" };
    /// <summary>
    /// Open-box counterparts of SPRNAME_BOXCLOSE, using the same slot index; SetStarState switches
    /// to these in state 2 (reward taken).
    /// </summary>
    private readonly string[] SPRNAME_BOXOPEN = new string[] { "takarabox_wh_03", "takarabox_ao_03", "takarabox_rd_03" };

    /// <summary>
    /// Offset added to a boss stage button's local position to place _bossIcon above it.
    /// </summary>
    private readonly Vector3 POS_BOSSICON         = new Vector3(-5f, 93f);
    /// <summary>
    /// Offsets for the player marker on normal (NML) and boss stages. The icon offset is added to
    /// the stage button position. For example, a normal stage at (100, 200) puts the icon at (14,
    /// 204). The circle offsets are set as absolute local positions.
    /// </summary>
    private readonly Vector3 POS_PLAYERICON_NML   = new Vector3(-86f, 4f);
    private readonly Vector3 POS_PLAYERICON_BOSS  = new Vector3(-80f, 16f);
    private readonly Vector3 POS_PLAYERCIRCLE_NML = new Vector3(85f, 6f);
    private readonly Vector3 POS_PLAYERCIRCLE_BOSS = new Vector3(79f, -5f);

    [SerializeField]
    private UISprite _targetIcon;

    [SerializeField]
    private UISprite _targetIcon_Frame;

    [SerializeField]
    private UISprite _targetIcon_Kira;

    [SerializeField]
    private UILabel _targetNum;

    [SerializeField]
    private UILabel _targetRequire;

    private readonly float ICONSCALE = 0.6f; //引いて見せるため等倍で見切れてしまうので

    [SerializeField]
    private GameObject _starRwWindowPref;

    // ーー星報酬ウィンドウーー
    private GameObject _starRwWindowInstance;

    /// <summary>
    /// Divisor for the star slider, so holding 30 stars gives a slider value of 30 / 60 = 0.5.
    /// </summary>
    private readonly float MAX_STAR_NUM = 60f;                     // 最大星数
    private readonly string SPRNAME_STAR_ON = "hoshi_memori";      // 星取得済みのスプライト名
    private readonly string SPRNAME_STAR_OFF = "hoshi_memori_gray"; // 星未取得のスプライト名

    [SerializeField]
    private UISprite _diffBtnSpr;

    [SerializeField]
    private UILabel _diffBtnLbl;

    /// <summary>
    /// Indexed by difficulty id minus one in ChangeDifficult, so difficulty 1 uses entry 0. Both
    /// this array and COL_DFFLBL_OL hold three entries.
    /// </summary>
    private readonly string[] SPRNAME_DFFBTN = new string[] { "btn_nanidohenkou_sita_gr", "btn_nanidohenkou_sita_or", "btn_nanidohenkou_sita_rd" };
    private readonly Color[] COL_DFFLBL_OL = new Color[] { new Color(0.024f, 0.396f, 0.349f), new Color(0.396f, 0.169f, 0f), new Color(0.49f, 0.176f, 0.176f) };

    [SerializeField]
    private GameObject _difficultChangeWindowPref;

    // ーー難易度変更ウィンドウーー
    private GameObject _difficultChangeInstance;

    [SerializeField]
    private GameObject _diffOpenWindowPref;

    // ーー難易度解放ウィンドウーー
    private GameObject _diffOpenWindowInstance;

    /// <summary>
    /// Read by OnChangeStamina to refresh the open stage window's quest list; it is null when no
    /// window has been assigned.
    /// </summary>
    [System.NonSerialized]
    public GameObject QuestWindowInstace;

    // ーー他オブジェクトからアクセスするーー
    private DataMaster.Char _mChar;

    // ーー現在表示しているマップ（ステージボタン設定や各ステージの情報として使用する）ーー
    private ApiDef.m_mapData _mCurrentMap; // 画面に表示しているマップにしか使っていない

    /// <summary>このマップの報酬情報</summary>
    private ApiDef.map_star_reward_listData _mapStarRw;

    /// <summary>
    /// Filled from the current map's title_bg in OnFinishJpnAnime, and exposed publicly for other
    /// objects to read.
    /// </summary>
    [HideInInspector]
    public string QuestWindowMidashi = string.Empty;

    // ーーー森沢ーーー
    [SerializeField]
    [LabelSetAttribute("森沢ゲット")]
    private GameObject _morisawaIconObj;
    [LabelSetAttribute("森沢ゲットウィンドウ")]
    [SerializeField]
    private GameObject _morisawaPref;
    // ----------------


    #region ストーリー


    /// <summary>
    /// クリアしたら押したステージを開く
    /// </summary>
    private int _targetStageID;

    /// <summary>
    /// ストーリー用のUIルート
    /// </summary>
    [SerializeField]
    private GameObject _objUIRoot;

    /// <summary>
    /// Pairs of story prefab and target object, passed to StoryBase.CrStartStory in
    /// OnFinishJpnAnime according to tutorial progress.
    /// </summary>
    [SerializeField]
    private GameObject _pref9840;
    [SerializeField]
    private GameObject _obj9840;

    [SerializeField]
    private GameObject _pref9900;
    [SerializeField]
    private GameObject _obj9900;
    [SerializeField]
    private GameObject _obj9900_2;
    /// <summary>1-1ガールが出てくる</summary>
    [SerializeField]
    private GameObject _obj9910;
    [SerializeField]
    private GameObject _pref9910;

    [SerializeField]
    private GameObject _pref9920;


    /// <summary>ストーリーの共通UIがあるルート</summary>
    public GameObject GetUIRoot { get { return _objUIRoot ; } }

    #endregion ストーリー

    /// <summary>演出完了時に行う動作</summary>
    private System.Action _finishAnimeAct;

    /// <summary>
    /// Starts from the saved stay difficulty and stay map; scene parameters, when present, override
    /// the map, target stage, quest, difficulty and group ids in that order.
    /// </summary>
    private void Start()
    {
        // Without the map transform the tween in SetMap cannot run, so the whole setup is skipped.
        if (_jpnMap == null)
        {
            LanritecDebug.LogError("JpnMapがnull", _tagLog);
            return;
        }

        DataCommon.Data.Quest.DifficultyId = DataQuest.Data.StayDifficulty;
        var QuestMapID = DataQuest.Data.StayMap;

        // ーー森沢ーー
        if (DataQuest.Data.StayMap==1 && DataQuest.Data.LatestDifficultyId == 1)
        {
            _morisawaIconObj.SetActive(true);
        }
        else
        {
            _morisawaIconObj.SetActive(false);
        }

        if (GameManager.SceneData != null && GameManager.SceneData.Param != null)
        {

            // Each failed parse logs and returns, so Initialize, ChangeDifficult and Interrupt are
            // skipped and the screen stays unset; any earlier parameters that did parse are
            // already written into the shared quest data.
            if (!LanritecUtilSmallThings.Str2int(GameManager.SceneData.Param[0], out QuestMapID, false))
            {
                LanritecDebug.LogError("mapID変換失敗:" + GameManager.SceneData.Param[0], "?");
                return;
            }

            if (!LanritecUtilSmallThings.Str2int(GameManager.SceneData.Param[1], out _targetStageID, false))
            {
                LanritecDebug.LogError("stageID変換失敗:" + GameManager.SceneData.Param[1], "?");
                return;
            }

            if (!LanritecUtilSmallThings.Str2int(GameManager.SceneData.Param[2], out DataCommon.Data.Quest.QuestId, false))
            {
                LanritecDebug.LogError("questID変換失敗:" + GameManager.SceneData.Param[2], "?");
                return;
            }

            if (!LanritecUtilSmallThings.Str2int(GameManager.SceneData.Param[3], out DataCommon.Data.Quest.DifficultyId, false))
            {
                LanritecDebug.LogError("dffID変換失敗:" + GameManager.SceneData.Param[3], "?");
                return;
            }


            if (!LanritecUtilSmallThings.Str2int(GameManager.SceneData.Param[4], out DataCommon.Data.Quest.GroupId, false))
            {
                LanritecDebug.LogError("grpID変換失敗:" + GameManager.SceneData.Param[4], "?");
                return;
            }
        }

        // _mChar must be set before Initialize, which reads its id for the player icon.
        _mChar = DataUserInfo.GetCharDtatRef(DataUserInfo.Data.User.Profile_t_char_id).m_char;
        Initialize();
        // Applies the difficulty visuals and moves to QuestMapID; UI events remain rejected until
        // the map redraw's callback runs.
        ChangeDifficult(DataCommon.Data.Quest.DifficultyId, QuestMapID);

        Interrupt();
    }

    /// <summary>
    /// 開始時にチュートリアル系以外で何かを発生させる
    /// </summary>
    public void Interrupt()
    {
        if (!DataUserInfo.Data.IsTutorial)
        {

            if (StoryBase.IsRunStory || StoryBase.IsLoadStory)
            {
                return;
            }

            // The flag is cleared only after the tutorial and story checks pass, so Update keeps
            // calling this method every frame until that happens.
            DataCommon.Data.Common.is_interupt = false; //ストーリー強制終了後を考慮して

            // ーー難易度解放演出ーー
            var list = DataUserInfo.Data.CommonFlagList;
            for (int i = 0; i < list.Count; i++)
            {
                // A flag value of 99 marks a release that has not been shown; only the first match
                // opens a window on this call.
                if (list[i].value == 99)
                {
                    var pref = _diffOpenWindowPref;
                    _diffOpenWindowInstance = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), pref);

                    //　解放情報は再度見せない
                    _diffOpenWindowInstance.GetComponent<UIQuestDiffReleaseWindow>().Init(list[i].flag_no);
                    // Setting the value to 1 keeps the window from opening again on later calls.
                    list[i].value = 1;
                    return;
                }
            }

            // A negative result means no mission to announce; otherwise the id selects the
            // localized mission name for the clear sequence.
            int missionID = UIHomeManager.MissionClearCheck();
            if (missionID >= 0)
            {
                StartCoroutine(UIHomeManager.CrMissionClear7000(LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocMissionName, missionID), _objUIRoot));
                return;
            }
        }
    }

    private void Update()
    {
        // ーー他シーンからの離脱の場合この画面でInterrupt()実行出来ないときの処理
        if (DataCommon.Data.Common.is_interupt)
        {
            Interrupt();
        }
        else
        {
            // ーー終わりーー



            if(MetaSceneManager.SyvoraUIEvtMgr.CheckPressBackkey(true,false,false))
            {
                Back();
            }
        }
    }

    private void OnDestroy()
    {
        // Persists the stay difficulty when the screen is destroyed, so Start can restore it next
        // time.
        DataQuest.Data.SaveStayDifficulty();
    }

    /// <summary>
    /// Blocks further UI events before leaving, so repeated taps during the scene change are
    /// ignored, then pops the scene stack back to the previous screen.
    /// </summary>
    private void Back()
    {
        // ーー連打中ならば戻る動作行わないーー
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non); // self.anm.html 179(se_ui_home_002)

        // ーー戻るステートに変更、シーン読み込みを行う(遷移先はHOME画面)ーー
        GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop, new GameMgrSceneStack.SceneData(), false, null, false);
    }

    /// <summary>
    /// 各オブジェクトの初期化
    /// </summary>
    private void Initialize()
    {
        // The player marker expects a child named "Icon" that carries a UISprite.
        UISprite sprite = _playerIcon.transform.Find("Icon").gameObject.GetComponent<UISprite>();
        DataCommon.Data.SetIcon_Chara(ref sprite, _mChar.id);

        // ーー所持ターゲットアイテム表示ーー
        SetTargetItemNum();
    }

    # region SetMap

    /// <summary>
    /// マップ配置とマップ演出
    /// </summary>
    /// <param name="toMapId">マップID</param>
    private void SetMap(int toMapId, System.Action finishAnimeAct)
    {
        // ーー目的マップIDが指定されていなければ何もしないーー
        if (toMapId == 0)
        {
            LanritecDebug.LogError("目的マップIDが指定されていない", "?");
            return;
        }

        // Stored before any early return on the same-map path, so OnFinishJpnAnime can run this
        // callback.
        _finishAnimeAct = finishAnimeAct;

        // Both ids are written before the same-map check, so the stay map is updated even when the
        // map does not move.
        DataCommon.Data.Quest.MapId = toMapId;
        DataQuest.Data.StayMap = toMapId;

        // ーー同じマップならマップを移動しないーー
        if (_mCurrentMap != null && _mCurrentMap.map_id == DataCommon.Data.Quest.MapId)
        {
            OnFinishJpnAnime();
            return;
        }

        // ーーマップデータ取得ーー　目的のマップ情報
        _mCurrentMap = DataQuest.Data.GetMapData(DataCommon.Data.Quest.MapId);

        // ーーマップ取得失敗時エラーーー
        if (_mCurrentMap == null)
        {
            LanritecDebug.LogError("マップデータがありません:" + DataCommon.Data.Quest.MapId, _tagLog);
            return;
        }

        // ーーマップ移動演出ーー
        TweenPosition.Begin(_jpnMap.gameObject, 0.1f, new Vector3(_mCurrentMap.x, _mCurrentMap.y, 0f));
        TweenScale.Begin(_jpnMap.gameObject, 0.1f, new Vector3(_mCurrentMap.scale, _mCurrentMap.scale, 1f));
        _questContentObj.SetActive(false);
    }

    /// <summary>
    /// 日本マップのアニメーション完了時の処理
    /// </summary>
    public void OnFinishJpnAnime()
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject= true;

        // ーーステージボタン削除ーー
        foreach (Transform t in _stageListTF)
        {
            t.gameObject.SetActive(false);
        }

        Transform stageObj = null;

        // ーーマップのステージ情報からステージボタン設定ーー
        _playerIcon.SetActive(false);
        for (int i = 0; i < _mCurrentMap.stage.Count; i++)
        {
            stageObj = _stageListTF.GetChild(i);
            stageObj.gameObject.SetActive(true);
            stageObj.localPosition = new Vector3(_mCurrentMap.stage[i].x, _mCurrentMap.stage[i].y, 0f);
            // Compares each stage with the latest quest for the current difficulty, so switching
            // difficulty can move the marker or remove it from this map.
            if (_mCurrentMap.stage[i].stage_id == DataQuest.Data.GetLatestQuest(DataCommon.Data.Quest.DifficultyId).StageId)
            {
                _playerIcon.SetActive(true);

                // 現在のステージ座標にプレイヤーMARKの座標を設置
                if (_mCurrentMap.stage[i].is_boss == 0)
                {
                    _playerIcon.transform.localPosition = stageObj.localPosition + POS_PLAYERICON_NML;
                    _playerCircle.transform.localPosition = POS_PLAYERCIRCLE_NML;
                }
                else
                {
                    _playerIcon.transform.localPosition = stageObj.localPosition + POS_PLAYERICON_BOSS;
                    _playerCircle.transform.localPosition = POS_PLAYERCIRCLE_BOSS;
                }
            }

            // ーーステージボタンにクエストデータを渡すーーステージ内クエスト一覧と、ターゲット情報についても取得する。
            stageObj.gameObject.GetComponent<UIStageBtn>().SetStageParam(i, _mCurrentMap.stage[i]);

            // A boss stage puts _bossIcon at its button; with several boss stages the last one
            // wins.
            if (_mCurrentMap.stage[i].is_boss == 1)
            {
                _bossIcon.localPosition = stageObj.localPosition + POS_BOSSICON;
            }

            //	クリアしたら押したステージを開く
            if (_targetStageID == _mCurrentMap.stage[i].stage_id)
            {
                stageObj.GetComponent<UIStageBtn>().WindowOpen(_targetStageID);
                _targetStageID = 0;
            }
        }

        // ーーマップ名セットーー
        _mapName.text = LocalizeText.GetLocalizeText(eLocalizeText.LocMap, DataCommon.Data.Quest.MapId);
        QuestWindowMidashi = _mCurrentMap.title_bg;

        // ーーマップ切り替えボタンの有効調整ーー
        _prevBtn.gameObject.SetActive(DataCommon.Data.Quest.MapId > 1);
        _nextBtn.gameObject.SetActive(DataCommon.Data.Quest.MapId < DataQuest.Data.MapData.Count);

        // 最新報告済みマップと目的マップが同じなら NEXT ボタンを無効にする
        if (DataCommon.Data.Quest.MapId == DataQuest.Data.GetLatestQuest(DataCommon.Data.Quest.DifficultyId).MapId)
        {
            _nextBtn.isEnabled = false;
        }
        else
        {
            _nextBtn.isEnabled = true;
        }

        _questContentObj.SetActive(true);

        // ーー本マップの星報酬取得状況の更新ーー
        UpdUpdateStars();

        #region ストーリー

        //-1-------------------------1-------------------------
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest1)
        {
            // Each story is parented under _objUIRoot and started on GameManager.Instance, so the
            // coroutine runs on that object rather than on this component.
            StoryBase.SetUIObjectParent(this._objUIRoot);

            var list = new System.Collections.Generic.List<GameObject>();
            list.Add(_obj9900);
            list.Add(_obj9900_2);

            GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9900, list, _obj9900, _pref9900));
        }

        //-1-------------------------1-------------------------
        //トゥポルのボスマス通過後
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.LevelUp)
        {
            StoryBase.SetUIObjectParent(this._objUIRoot);

            var list = new System.Collections.Generic.List<GameObject>();
            list.Add(_obj9910);

            GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9910, list, _obj9910, _pref9910));
        }

        //-1-------------------------1-------------------------
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.SelectQuest2)
        {
            StoryBase.SetUIObjectParent(this._objUIRoot);

            var list = new System.Collections.Generic.List<GameObject>();
            list.Add(_obj9900);
            list.Add(_obj9900_2);

            // This progress step reuses the 9900 objects but with story 9920 and its own prefab.
            GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9920, list, _obj9900, _pref9920));
        }
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Evolution)
        {
            StoryBase.SetUIObjectParent(this._objUIRoot);

            var list = new System.Collections.Generic.List<GameObject>();
            list.Add(_obj9840);

            GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9840, list, _obj9840, _pref9840));
        }
        if (DataUserInfo.Data.FinishTutorial)
        {
            StoryBase.SetUIObjectParent(this._objUIRoot);

            GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9990));
            // The flag is reset after starting story 9990, so that story is started only once.
            DataUserInfo.Data.FinishTutorial = false;
        }

        #endregion ストーリー

        // The callback runs last, so input stays rejected until all the setup above has finished.
        if (_finishAnimeAct != null)
        {
            _finishAnimeAct();
        }

    }


    /// <summary>
    /// 星情報を更新
    /// </summary>
    public void UpdUpdateStars()
    {
        // Picks the reward entry whose difficulty matches the current one; if none is found, the
        // method returns and the previous display stays on screen.
        _mapStarRw = _mCurrentMap.map_star_reward.Find(x => x.difficulty_id == DataCommon.Data.Quest.DifficultyId);

        if (_mapStarRw == null)
        {
            LanritecDebug.LogError("星データ取得失敗", _tagLog);
            return;
        }

        if (_mapStarRw.star_reward == null)
        {
            LanritecDebug.LogError("星報酬データ取得失敗", _tagLog);
            return;
        }

        _starValue.text = _mapStarRw.map_have_star_count.ToString();
        _starSlider.value = (_mapStarRw.map_have_star_count / MAX_STAR_NUM);

        for (int i = 0; i < _mapStarRw.star_reward.Count; i++)
        {
            // ーー必要星数を所持していない場合取得済み、取得可能状態とも無し
            if (_mapStarRw.star_reward[i].star_count > _mapStarRw.map_have_star_count)
            {
                SetStarState(i, 0);
                continue;
            }

            // ーー必要星数に達していて、取得済み情報にこの星数情報が無い場合に取得可能状態にするーー
            if (!_mapStarRw.last_get_star_reward_count.Exists(x => x.reward_star_count == _mapStarRw.star_reward[i].star_count))
            {
                SetStarState(i, 1);
                continue;
            }

            // ーー上記以外(必要星数を所持していて、かつ取得済みならば)は取得済み状態にするーー
            SetStarState(i, 2);
        }
    }

    /// <summary>
    /// Expects each star transform to have a pop-up base at child 0 (with a button), two marker
    /// objects at children 1 and 2, and a box sprite at child 3; starNo indexes both _starTfs and
    /// the box sprite arrays.
    /// </summary>
    private void SetStarState(int starNo, int type)
    {
        UISprite parentSpr = _starTfs[starNo].gameObject.GetComponent<UISprite>();
        GameObject getPopBase=_starTfs[starNo].GetChild(0).gameObject;
        LanritecUIButton starZero = getPopBase.GetComponent<LanritecUIButton>();
        GameObject starOne=_starTfs[starNo].GetChild(1).gameObject;
        GameObject starTwo=_starTfs[starNo].GetChild(2).gameObject;
        UISprite starBoxSpr = _starTfs[starNo].GetChild(3).GetComponent<UISprite>();

        switch (type)
        {
            // ーー必要星数未達ーー
            case 0:
                // Assigns the parent sprite and the button's normal sprite together so the button
                // shows the same sprite while idle.
                parentSpr.spriteName = starZero.normalSprite = SPRNAME_STAR_ON;
                getPopBase.SetActive(false);
                starOne.SetActive(true);
                starTwo.SetActive(false);
                starBoxSpr.spriteName = SPRNAME_BOXCLOSE[starNo];
                break;
            // ーー取得可能ーー
            case 1:
                // Same as state 0 except that the claim pop-up is shown.
                parentSpr.spriteName = starZero.normalSprite = SPRNAME_STAR_ON;
                getPopBase.SetActive(true);
                starOne.SetActive(true);
                starTwo.SetActive(false);
                starBoxSpr.spriteName = SPRNAME_BOXCLOSE[starNo];
                break;
            // ーー取得済みーー
            case 2:
                // Taken rewards switch to the off star sprite, swap which marker child is shown,
                // and use the open-box sprite.
                parentSpr.spriteName = starZero.normalSprite = SPRNAME_STAR_OFF;
                getPopBase.SetActive(false);
                starOne.SetActive(false);
                starTwo.SetActive(true);
                starBoxSpr.spriteName = SPRNAME_BOXOPEN[starNo];
                break;
            // ーー防衛的コードーー
            default:
                LanritecDebug.LogError("星の設定がおかしい", _tagLog);
                break;
        }
    }

    public void OnPushPrevMap()
    {
        // The input guard runs first, so taps are ignored while a map move or scene change is in
        // progress.
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        if (DataCommon.Data.Quest.MapId > 1)
        {
            // ーーー{0ac82b53-2c09-447f-87bd-1f911e0d6836}参照　画面：クエスト選択UI2'/ボタン：前のページ、次のページボタンーーー
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

            // Set before SetMap and cleared only by the callback, which runs at the end of
            // OnFinishJpnAnime.
            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true; //マップ移動アニメ完了までアクションを弾く

            SetMap(DataCommon.Data.Quest.MapId - 1, () =>
            {
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
            });
        }
    }
    public void OnPushNextMap()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        // Upper bound matches the next button's visibility rule in OnFinishJpnAnime.
        if (DataCommon.Data.Quest.MapId < DataQuest.Data.MapData.Count)
        {
            // ーーー{0ac82b53-2c09-447f-87bd-1f911e0d6836}参照　画面：クエスト選択UI2'/ボタン：前のページ、次のページボタンーーー
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true; //マップ移動アニメ完了までアクションを弾く

            SetMap(DataCommon.Data.Quest.MapId + 1, () =>
            {
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
            });
        }
    }

    /// <summary>
    /// Opens the difficulty change window under the object tagged UIRoot, with no input guard and
    /// no sound.
    /// </summary>
    public void OnPushDifficultChangeBtn()
    {
        var obj = GameObject.FindGameObjectWithTag("UIRoot");
        var pref = _difficultChangeWindowPref;

        _difficultChangeInstance = NGUITools.AddChild(obj, pref);
    }

    /// <summary>
    /// Expects toDff to be 1-based. For example, toDff 3 uses entry 2 of the sprite and outline
    /// arrays.
    /// </summary>
    public void ChangeDifficult(int toDff, int toMapId)
    {
        // Set before SetMap so OnFinishJpnAnime and UpdUpdateStars read the new difficulty.
        DataCommon.Data.Quest.DifficultyId = toDff;

        _diffBtnSpr.spriteName = SPRNAME_DFFBTN[toDff - 1];
        _diffBtnLbl.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocDifficulty, toDff);
        _diffBtnLbl.effectColor = COL_DFFLBL_OL[toDff - 1];

        _mapColMgr.SetColor(DataCommon.Data.Quest.DifficultyId);

        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true; //マップ移動アニメ完了までアクションを弾く

        SetMap(toMapId, () =>
        {
            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        });
    }

    #endregion SetMap

    /// <summary>
    /// With no target item (ItemId 0) it moves to the character state; otherwise it pops back to
    /// the previous scene.
    /// </summary>
    public void OnPushTarget()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

        if (DataCommon.Data.Quest.TargetItem.ItemId == 0)
        {
            GameManager.FinishGameState(GameManager.eDicideNextGameState.ToChar);
        }
        else
        {
            GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop);
        }
    }

    /// <summary>
    /// 最新マップボタンイベント
    /// </summary>
    public void OnPushLatest()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        // Rejection is cleared by the SetMap callback.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

        // Storing the latest stage makes OnFinishJpnAnime open that stage's window once the latest
        // map is drawn.
        _targetStageID = DataQuest.Data.GetLatestQuest(DataCommon.Data.Quest.DifficultyId).StageId;

        SetMap(DataQuest.Data.GetLatestQuest(DataCommon.Data.Quest.DifficultyId).MapId, () =>
        {
            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        });
    }

    /// <summary>
    /// 戻るボタンイベント
    /// </summary>
    public void OnPushBack()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        Back();
    }

    /// <summary>
    /// ーー星報酬取得ウィンドウを開くーー
    /// </summary>
    /// <param name="star"></param>
    public void OnPushStar(GameObject star)
    {
        int selectedStarNo = 0;

        // star に格納された数字の名前を取得する
        if (!LanritecUtilSmallThings.Str2int(star.name, out selectedStarNo, false))
        {
            LanritecDebug.LogError("星名不正", _tagLog);
            return;
        }

        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        // 必要数に達していないなら、ーー開くウィンドウ無いーー
        if (_mapStarRw.star_reward[selectedStarNo].star_count > _mapStarRw.map_have_star_count)
        {
            LanritecDebug.LogError("星報酬受取条件未達成", _tagLog);
            return;
        }

        _starRwWindowInstance = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), _starRwWindowPref);
        _starRwWindowInstance.GetComponent<UIStarRewardsWindow>().Init(_mapStarRw.star_reward[selectedStarNo].star_count, _mapStarRw.star_reward[selectedStarNo].reward, selectedStarNo);
    }

    /// <summary>
    /// ーー星報酬受け取りAPI通信ーー
    /// </summary>
    /// <param name="selectStar">星報酬インスタンスから受け取った、選択した星のNUM</param>
    /// <returns></returns>
    public IEnumerator ApiGetStarRewards(int selectStar)
    {
        var ret = Api_07005_QuestAchievement.CrApiComm(_mCurrentMap.map_id, _mapStarRw.star_reward[selectStar].star_count, DataCommon.Data.Quest.DifficultyId);
        // Once the API coroutine finishes, its Current holds the last value it yielded, which is
        // read as the response.
        yield return GameManager.Instance.StartCoroutine(ret);
        LanritecApi.LanritecApiRes apires = (LanritecApi.LanritecApiRes)ret.Current;
        // Unknown handling codes keep this default text, and code 7005004 sets the same text
        // explicitly.
        var text = eLocTextNum.CommonErr1;

        switch (apires.HandlingCode)
        {
            case 0: //OK
                _starRwWindowInstance.GetComponent<UIStarRewardsWindow>().CloseWindow();
                _starRwWindowInstance = null;
                // Only this slot is redrawn as taken; the star counter and the other slots are not
                // recalculated here.
                SetStarState(selectStar, 2);
                yield return StartCoroutine(HomePrePost.ApiMyPageTop());
                yield break;
            case 7005001:
                //エラーコード一覧に定義なし	クリア報告できない状態
                text = eLocTextNum.QuestErrText2;//受け取れる報酬がありません。
                break;
            case 7005002:
                //クエスト要件未達成
                text = eLocTextNum.QuestErrText3;
                break;
            case 7005003:
                text = eLocTextNum.QuestErrText4;
                break;
            case 7005004:
                text = eLocTextNum.CommonErr1;
                break;
            case 7005005:
                //報酬受け取りで渡された星数/マップIDが、ユーザーが保持する星数/マップIDと合致しなかった
                text = eLocTextNum.QuestErrText5;
                break;
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog);
                break;
        }

        // ーーエラーウィンドウ表示
        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_objUIRoot.gameObject, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(text), true));
        _starRwWindowInstance.GetComponent<UIStarRewardsWindow>().CloseWindow();
        _starRwWindowInstance = null;
    }

    /// <summary>
    /// Refreshes the stage window's quest list after stamina changes; nothing happens if no window
    /// is held.
    /// </summary>
    public void OnChangeStamina()
    {
        // ーースタミナアイテム押された時にステージウィンドウの表示を更新するーー
        if (QuestWindowInstace != null)
        {
            QuestWindowInstace.GetComponent<UIQuestWindow>().UpdateQuestList();
        }
    }

    /// <summary>
    /// Refreshes the target-item display from the owned item list. An ItemId of 0 means no target,
    /// and every related sprite and label is cleared.
    /// </summary>
    public void SetTargetItemNum()
    {
        if (DataCommon.Data.Quest.TargetItem.ItemId != 0)
        {
            // Matches on both item id and item type; when the item is not owned, the count is set
            // to 0.
            var item = DataUserInfo.Data.ItemList.Find(x => x.ItemId == DataCommon.Data.Quest.TargetItem.ItemId && x.ItemType == DataCommon.Data.Quest.TargetItem.ItemType);

            if (item != null)
            {
                DataCommon.Data.Quest.TargetItem.Num = item.Num;
            }
            else
            {
                DataCommon.Data.Quest.TargetItem.Num = 0;
            }

            DataCommon.Data.SetIcon_Item(ref _targetIcon, DataCommon.Data.Quest.TargetItem.ItemId, DataCommon.Data.Quest.TargetItem.ItemType);
            _targetNum.text = DataCommon.Data.Quest.TargetItem.Num.ToString();

            // Shows the requirement only when it is positive. For example, owning 3 of 10 shows
            // "3" and "/10".
            if (DataCommon.Data.Quest.TargetItem.Requie > 0)
            {
                _targetRequire.text = "/" + DataCommon.Data.Quest.TargetItem.Requie.ToString();
            }
            else
            {
                _targetRequire.text = string.Empty;
            }

            // The frame and sparkle sprites are chosen from the master item's type and rarity.
            DataMaster.Item ms = DataMaster.GetItemData(DataCommon.Data.Quest.TargetItem.ItemType, DataCommon.Data.Quest.TargetItem.ItemId);
            _targetIcon_Frame.spriteName = DataCommon.Data.GetFrameName(ms.m_item_type_id, ms.m_rare_id);
            _targetIcon_Kira.spriteName = DataCommon.Data.GetKiraName(ms.m_item_type_id, ms.m_rare_id);

            _targetIcon.MakePixelPerfect();
            _targetIcon_Frame.MakePixelPerfect();
            // Applied after MakePixelPerfect, so the icon is shown at 0.6 of its pixel-perfect
            // scale.
            _targetIcon.transform.localScale *= ICONSCALE;
        }
        else
        {
            _targetIcon.spriteName = _targetNum.text = _targetRequire.text = _targetIcon_Frame.spriteName = _targetIcon_Kira.spriteName = string.Empty;
        }
    }

    /// <summary>
    /// Guarded like the other buttons, then leaves for the mission state with the common UI sound.
    /// </summary>
    public void OnReleaseMission()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

        GameManager.FinishGameState(GameManager.eDicideNextGameState.ToMission);
    }
    /// <summary>
    /// Opens the _morisawaPref window under the object tagged UIRoot, and does not block input
    /// while it is open.
    /// </summary>
    public void OnPushMorisawaget()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }
        NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), _morisawaPref);
    }
}
