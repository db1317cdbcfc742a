/*
 * Builds and refreshes the character list and the shared status area of the character screen: the
 * name, level, exp bar, combat power, stars, rhombus and frame sprites, rarity background and
 * portrait. Init either rebuilds the icon grid from the user's character list or only refreshes
 * each icon's akapoti badge. Picking an icon goes through the icon's UIToggle into OnChangeChara.
 * That loads the portrait bundle, then draws the portrait and background and calls back into the
 * power-up panel. While the load runs, UI events stay blocked. The static SetStars and SetRhombus
 * overloads take every transform as a parameter, so other screens can reuse them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIChara_CommonUIs : MonoBehaviour
{

    #region Declaration of variable

    // UIの参照
    [SerializeField] private UICharaManager _cMgr;
    [SerializeField] private UIChara_PowupPanel _pwPnl;

    [SerializeField] private UITexture _charaTexture;
    [SerializeField] private UILabel   _lvLabel;
    [SerializeField] private UILabel   _lvLimitLabel;
    [SerializeField] private UILabel   _powLabel;
    [SerializeField] private UISlider  _expBar;
    [SerializeField] public  UILabel   CharaJpnNameLbl;
    [SerializeField] public  UILabel   CharaEngNameLbl;
    [SerializeField] private GameObject _maxAwaked;
    [SerializeField] private GameObject _frameEffect;
    [SerializeField] private GameObject _charaParamObj;

    [SerializeField] private GameObject _akapoti_PowupTab;
    [SerializeField] private GameObject _akapoti_OugiTab;

    [SerializeField] private GameObject _charaTabGrid;
    [SerializeField] private GameObject _charaIconPrefab;

    private static System.Action bay;
    [SerializeField] private float scrollDelta = 1.0f;

    /// <summary>
    /// Stars row for awake levels up to 5 (and for 6 when no separate six-star object is given);
    /// child i is star number i+1.
    /// </summary>
    [SerializeField] private Transform  _starsTf;       // 星
    /// <summary>
    /// Separate six-star display, shown instead of the row when the awake level is exactly 6.
    /// </summary>
    [SerializeField] private UISprite   _stars6;
    [SerializeField] private Transform  _RhombusFrameTf;
    [SerializeField] private Transform  _RhombusTf;     // 周りのダイヤ演出
    [SerializeField] private Transform  _FrameTf;       // 周りの枠演出

    [SerializeField] private UISprite   _RarityBG;       //周りのアイコン

    private static readonly string _tagLog = "UIChara_CommonUIs";
    #endregion


    #region アイコン画像名
    /// <summary>
    /// Rows are indexed by evolution stage (0 to 5), column 0 is the filled rhombus sprite and
    /// column 1 its frame sprite; row 0 is empty because stage 0 shows no rhombus.
    /// </summary>
    public static readonly string[,] IMG_NAME_RHOMBUS  = 
        new string[,] 
        { 
            { string.Empty, string.Empty }, 
            { "hishi_1",    "hishi_waku_1" },
            { "hishi_2",    "hishi_waku_2" },
            { "hishi_3",    "hishi_waku_3" },
            { "hishi_4",    "hishi_waku_4" },
            { "hishi_5",    "hishi_waku_5" } 
        };

    /// <summary>
    /// Same layout as IMG_NAME_RHOMBUS; this large set is the one UpdateParam uses for the status
    /// panel.
    /// </summary>
    public static readonly string[,] IMG_NAME_RHOMBUS_L = 
        new string[,] 
        { 
            { string.Empty,            string.Empty },
            { "iks_chrpnl_hishi_wh",   "iks_chrpnl_hishi_waku_wh"  }, 
            { "iks_chrpnl_hishi_dou",  "iks_chrpnl_hishi_waku_dou" }, 
            { "iks_chrpnl_hishi_gin",  "iks_chrpnl_hishi_waku_gin" }, 
            { "iks_chrpnl_hishi_gld",  "iks_chrpnl_hishi_waku_gld" }, 
            { "iks_chrpnl_hishi_rbw",  "iks_chrpnl_hishi_waku_rbw" }       
        };

    /// <summary>
    /// Outer frame sprite indexed by evolution stage; entry 0 is also used when the evolution id is
    /// negative.
    /// </summary>
    public static readonly string[] IMG_NAME_FRAMES = 
        new string[]  
        { 
            "waku_0", 
            "waku_1", 
            "waku_2", 
            "waku_3", 
            "waku_4", 
            "waku_5" 
        };

    public static readonly string[] IMG_NAME_FRAMES_L = 
        new string[]        
        { 
            "iks_chrpnl_waku_hai", 
            "iks_chrpnl_waku_wh", 
            "iks_chrpnl_waku_dou", 
            "iks_chrpnl_waku_gin", 
            "iks_chrpnl_waku_gld", 
            "iks_chrpnl_waku_rbw" 
        };

    /// <summary>
    /// Indexed directly by rarity id, so entry 0 is empty and valid ids are 1 to 5.
    /// </summary>
    public static readonly string[] IMG_NAME_RARE_BG =
        new string[]
        {
            string.Empty,
            "iks_chrpnl_bg_n",
            "iks_chrpnl_bg_r",
            "iks_chrpnl_bg_sr",
            "iks_chrpnl_bg_ssr",
            "iks_chrpnl_bg_ur"
        };

    #endregion


    #region キャラ一覧初期化・更新
    public void Init()
    {
        // A child count that differs from the owned character count means the grid is stale, so it
        // is rebuilt; otherwise the existing icons are kept and only their badges are refreshed.
        if (_charaTabGrid.transform.childCount != DataUserInfo.Data.CharList.Count) // キャラ数と種族で共通
        {
            InitCharaView();
        }
        else
        {
            foreach (Transform child in _charaTabGrid.transform)
            {
                // アイコンの表示更新
                UIChara_Icon c = child.gameObject.GetComponent<UIChara_Icon>();
                // In awake mode the badge reflects only the awake flag; otherwise it is lit if
                // either the powup or the ougi flag is set.
                if (_pwPnl.IsAwake)
                {
                    c.SetAkapotiEnable(_cMgr.IsAkapoti(c.MCharaID, UICharaManager.eAkapotiFlgIndex.Awake));
                }
                else
                {
                    UICharaManager.AkapotiInfo ak = _cMgr.CharaAkapotiDic[c.MCharaID];
                    c.gameObject.GetComponent<UIChara_Icon>().SetAkapotiEnable(ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Powup] || ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Ougi]);
                }
            }
        }
        // 位置取りリセット
        _charaTabGrid.GetComponent<UIGrid>().Reposition();
        // The grid's parent must carry the UIScrollView, so the list scrolls back to its start
        // after relayout.
        _charaTabGrid.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
    }
    // キャラ一覧表示初期化
    private void InitCharaView()
    {
        GameObject charaIcon;
        ApiDef.t_charData tChar = null;
        DataMaster.Char mChar = null;
        foreach (Transform child in _charaTabGrid.transform)
        {
            // Destroy only takes effect at the end of the frame, so the old icons would still be
            // counted as children without the detach below.
            Destroy(child.gameObject);  // 子オブジェクト全削除
        }
        // Detaching right away keeps the old icons out of the sorting and Reposition that follow
        // in this same frame.
        _charaTabGrid.transform.DetachChildren();   // 子オブジェクト全解除
        for (int i = 0; i < DataUserInfo.Data.CharList.Count; ++i)
        {
            tChar = DataUserInfo.Data.CharList[i];
            mChar = DataMaster.GetCharaInfo(tChar.CharId);
            // タブボタン作成
            charaIcon = NGUITools.AddChild(_charaTabGrid, _charaIconPrefab);
            // Icons are named by master character id.
            charaIcon.name = mChar.id.ToString();
            charaIcon.GetComponent<UIChara_Icon>().Init(mChar.id, tChar.Id);
            if (_pwPnl.IsAwake)
            {
                charaIcon.GetComponent<UIChara_Icon>().SetAkapotiEnable(_cMgr.IsAkapoti(mChar.id, UICharaManager.eAkapotiFlgIndex.Awake));
            }
            else
            {
                UICharaManager.AkapotiInfo ak = _cMgr.CharaAkapotiDic[mChar.id];
                charaIcon.GetComponent<UIChara_Icon>().SetAkapotiEnable(ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Powup] || ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Ougi]);
            }
            // callback追加
            EventDelegate ed = new EventDelegate(this, "OnChangeChara");
            EventDelegate.Set(charaIcon.GetComponent<UIToggle>().onChange, ed);
            charaIcon.GetComponent<UIToggle>().onChange[0].parameters[0].obj = charaIcon;
        }
        // ソート
        List<int> optionSortTops = null;
        // During the tutorial a list holding 13 is passed to SortChar as optionSortTops; otherwise
        // null is passed and only the manager's sort mode applies.
        if (DataUserInfo.Data.IsTutorial)
        {
            optionSortTops = new List<int>() { 13 };
        }
        SortCharList.SortChar(_charaTabGrid.GetComponent<UIGrid>(), _cMgr.Sort, optionSortTops);
        // 位置取りリセット
        _charaTabGrid.GetComponent<UIGrid>().Reposition();
        _charaTabGrid.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
    }
    #endregion


    #region キャラ選択変更
    /// <summary>
    /// Re-initialises only the icon of the current character with its current user data, then
    /// refreshes the badge on every icon with the same awake/powup-ougi rule used in Init.
    /// </summary>
    public void UpdateCharaView()
    {
        // キャラ一覧更新
        UIChara_Icon ic = null;
        foreach (Transform child in _charaTabGrid.transform)
        {
            ic = child.GetComponent<UIChara_Icon>();
            if (ic.MCharaID == _cMgr.CurrentMChar.id)
            {
                ic.Init(_cMgr.CurrentMChar.id, _cMgr.CurrentTChar.Id);
            }
            // アイコンの表示更新
            if (_pwPnl.IsAwake)
            {
                ic.SetAkapotiEnable(_cMgr.IsAkapoti(ic.MCharaID, UICharaManager.eAkapotiFlgIndex.Awake));
            }
            else
            {
                UICharaManager.AkapotiInfo ak = _cMgr.CharaAkapotiDic[ic.MCharaID];
                ic.SetAkapotiEnable(ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Powup] || ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Ougi]);
            }
        }
    }
    #endregion


    // キャラステータス表示切り替え
    public void SetCharaParamEnable(bool isEnabled)
    {
        _charaParamObj.SetActive(isEnabled);
    }


    #region チャンネルボタン
    // キャラ変更
    public void OnChangeChara(GameObject chara)
    {
        // A toggle group also reports the icon being switched off; only the newly selected icon
        // continues.
        if (!chara.GetComponent<UIToggle>().value)
        {
            // value falseならコールバックスキップ
            return;
        }
        _cMgr.CurrentMChar = DataMaster.GetCharaInfo(chara.GetComponent<UIChara_Icon>().MCharaID);
		// UI events stay rejected until the portrait bundle has loaded and the completion callback
		// clears the flag together with the loading indicator.
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

		Loading.StartConnecting(false);
		StartCoroutine(ABLoaderCharaPortrait.CrLoadAssetBundle(_cMgr.CurrentMChar.id,
			() =>
			{
				SetCharaPortrait(_cMgr.CurrentMChar.id);

				// The callback reads CurrentMChar again when it runs, so it draws whichever
				// character is current once the load finishes.
				SetRarityBG(_cMgr.CurrentMChar.m_rare_id);

				_pwPnl.UpdateParam();

				MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

				Loading.FinishConnecting();
			}
		));

        // The sound plays at once, before the asynchronous load completes.
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
    }
    /// <summary>
    /// Setting the toggle to true fires its onChange and so runs OnChangeChara; tapping the already
    /// selected icon only plays the sound, with no reload.
    /// </summary>
    public void SelectChara(int mCharaId)
    {
        foreach (Transform child in _charaTabGrid.transform)
        {
            if (mCharaId == child.gameObject.GetComponent<UIChara_Icon>().MCharaID)
            {
                UIToggle tg = child.gameObject.GetComponent<UIToggle>();
                if (!tg.value)
                {
                    tg.value = true;
                }
                else
                {
                    // 選択中要素をタップした場合
                    // 効果音
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
                }
                return;
            }
        }
        // Reached only when no icon in the grid has the requested master id.
        LanritecDebug.LogError("キャラ指定が不正", _tagLog);
    }
    // ステータス表示更新
    public void UpdateParam()
    {
        // The rest of the method reads user data from CurrentTChar, so it stops here with an error
        // log when that is null.
        if (_cMgr.CurrentTChar == null)
        {
            LanritecDebug.LogError("キャラ不正", _tagLog);
            return;
        }
        // 名前
        CharaJpnNameLbl.text      = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp, _cMgr.CurrentMChar.id);
        CharaEngNameLbl.text      = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_en, _cMgr.CurrentMChar.id);
        _lvLabel.text             = _cMgr.CurrentTChar.Level.ToString();
        int awakeMaxLv    = DataMaster.GetAwakeInfo(_cMgr.CurrentTChar.AwakeId).max_level;
        // The cap is formatted to at least two digits, for example 8 becomes "/08".
        _lvLimitLabel.text        = "/" + awakeMaxLv.ToString("00");
        float relativeExp = GetRelativeExp(_cMgr.CurrentTChar.Level, awakeMaxLv);
        // GetRelativeExp returns 0 only at the level cap, and the bar is then shown full.
        if (relativeExp == 0.0f)
        {
            _expBar.value = 1.0f;
        }
        else
        {
            // Progress within the current level: with Exp 175, a level threshold of 100 and
            // relativeExp 150, the bar is (175-100)/150 = 0.5.
            _expBar.value = (_cMgr.CurrentTChar.Exp - DataMaster.GetLevelInfo(2, _cMgr.CurrentTChar.Level).exp) / relativeExp;
        }
        _powLabel.text            = ApiDef.GetLerpCharDataPlayerLevel(_cMgr.CurrentTChar, _cMgr.CurrentTChar.Level).CombatPoint.ToString("#,0");

        // 星
        SetStars    (_cMgr.CurrentTChar.AwakeId,      "iks_hoshi_gld");
        // ダイヤ
        SetRhombus(_cMgr.CurrentTChar.EvolutionId, IMG_NAME_RHOMBUS_L, IMG_NAME_FRAMES_L);
        // The max-awake marker shows only when MaxAwake is exactly 1.
        _maxAwaked.SetActive(_cMgr.CurrentTChar.MaxAwake == 1);
        // 雷演出
        if (DataMaster.GetEvoInfo(_cMgr.CurrentTChar.EvolutionId).stage >= 5)
        {
            _frameEffect.SetActive(true);
        }
        else
        {
            _frameEffect.SetActive(false);
        }

        // Akapoti
        UICharaManager.AkapotiInfo ak = _cMgr.CharaAkapotiDic[_cMgr.CurrentMChar.id];
        _akapoti_PowupTab.SetActive(ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Powup ]);
        _akapoti_OugiTab .SetActive(ak.AkapotiFlg[(int)UICharaManager.eAkapotiFlgIndex.Ougi  ]);
    }

    /// <summary>
    /// 最大経験値取得
    /// </summary>
    /// <param name="currentLevel"></param>
    /// <param name="maxLevel"></param>
    /// <returns></returns>
    public static int GetRelativeExp(int currentLevel, int maxLevel)
    {
        int relativeExp = 1;
        if (currentLevel == maxLevel)
        {
            relativeExp = 0;
        }
        else
        {
            relativeExp = (int)(DataMaster.GetLevelInfo(2, currentLevel + 1).exp - DataMaster.GetLevelInfo(2, currentLevel).exp);
        }
        if (relativeExp < 0)
        {
            LanritecDebug.LogErrorContinue("最大経験値取得エラー", _tagLog);
            return 1;
        }
        return relativeExp;
    }


    // //////////////////
    // キャラLv計算
    // //////////////////
    public int GetLabelLevel()
    {
        // Relies on UpdateParam or UpdateExp having written a plain integer to the label; any
        // other text makes int.Parse throw.
        return int.Parse(_lvLabel.text);
    }
    /// <summary>
    /// Shows a given level and exp state without changing stored data. The bar is 1 minus
    /// exp/relativeExp, so exp 30 with relativeExp 120 gives 0.75. Combat power is recomputed for
    /// the passed level rather than the stored one.
    /// </summary>
    public void UpdateExp(int exp, int relativeExp, int level)
    {
        _lvLabel.text = level.ToString();
        if (relativeExp == 0)
        {
            _expBar.value = 1.0f;
        }
        else
        {
            _expBar.value = 1.0f - exp / (float)relativeExp;
        }
        _powLabel.text = ApiDef.GetLerpCharDataPlayerLevel(_cMgr.CurrentTChar, level).CombatPoint.ToString("#,0");
    }

    // キャラ情報ボタン
    public void OnPushInfo()
    {
        // UIイベント受付可能かどうか
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) { return; }
        // UIイベント受付拒否を開始
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        CommonDialogManager.Instance.ShowCharaStatusWindow(_cMgr.CurrentMChar, _cMgr.CurrentTChar, _cMgr.RootObj,
            () =>
            {
                // ダイアログが閉じたあとにUIイベント受付拒否を解除
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
            });
    }

    // //////////////////
    // 星設定
    // //////////////////
    public void SetStars(int awakeID, string starName)
    {
        // The instance overloads fill in this screen's stars row; SetStarsEx passes no six-star
        // object, so awake level 6 shows six stars in the row instead.
        SetStars(awakeID, _starsTf, _stars6.gameObject, starName, _tagLog);
    }
    public void SetStarsEx(int awakeID, string starName)
    {
        SetStars(awakeID, _starsTf, null, starName, _tagLog);
    }
    /// <summary>
    /// awakeID 0 or below hides both displays, and above 6 logs an error and leaves them unchanged.
    /// With 5 row children and awakeID 3, children 0 to 2 are shown with starName and 3 to 4 are
    /// hidden; with awakeID 6 and a six-star object, only that object is shown.
    /// </summary>
    public static void SetStars(int awakeID, Transform starsTf, GameObject stars6, string starName, string tagLog)
    {
        if (awakeID > 0)
        {
            // 星
            if (awakeID > 6)
            {
                LanritecDebug.LogError("覚醒段階オーバー\n" + awakeID, tagLog);
                return;
            }
            if (awakeID == 6 && stars6 != null)
            {
                stars6.SetActive(true);
                starsTf.gameObject.SetActive(false);
            }
            else
            {
                if (stars6 != null) { stars6.SetActive(false); }
                starsTf.gameObject.SetActive(true);
                for (int i = 0; i < starsTf.childCount; ++i)
                {
                    if (i < awakeID)
                    {
                        starsTf.GetChild(i).gameObject.SetActive(true);
                        starsTf.GetChild(i).GetComponent<UISprite>().spriteName = starName;
                    }
                    else
                    {
                        starsTf.GetChild(i).gameObject.SetActive(false);
                    }
                }
                // If the row has a UIGrid, every child is made active, Reposition lays them all
                // out, and the children past awakeID are then hidden again.
                UIGrid starsGrid = starsTf.GetComponent<UIGrid>();
                if (starsGrid != null) {
                    for (int i = 0; i < starsTf.childCount; ++i)
                    {
                        starsTf.GetChild(i).gameObject.SetActive(true);
                    }
                    starsGrid.Reposition();
                    for (int i = 0; i < starsTf.childCount; ++i)
                    {
                        if (i < awakeID)
                        {
                            starsTf.GetChild(i).gameObject.SetActive(true);
                        }
                        else
                        {
                            starsTf.GetChild(i).gameObject.SetActive(false);
                        }
                    } 
                }
                starsTf.gameObject.SetActive(true);
            }
        }
        else
        {
            starsTf.gameObject.SetActive(false);
            if (stars6 != null) { stars6.SetActive(false); }
        }
    }

    // //////////////////
    // ダイヤ設定
    // //////////////////
    private void SetRhombus(int evolutionId, string[,] RhombusNameList, string[] FrameNameList)
    {
        // Uses this screen's rhombus, rhombus-frame and outer-frame transforms.
        SetRhombus(evolutionId, _RhombusFrameTf, _RhombusTf, _FrameTf, RhombusNameList, FrameNameList, _tagLog);
    }
    /// <summary>
    /// RhombusTf and RhombusFrameTf must have matching children and a UIGrid each; FrameTf is
    /// optional. The evolution entry's stage selects the sprite row and the number of visible
    /// slots, and substage the number of filled ones. With stage 3 and substage 2, slots 0 and 1
    /// are filled, slot 2 shows only its frame, and later slots are hidden. A negative id hides
    /// both rows and sets frame entry 0.
    /// </summary>
    public static void SetRhombus(int evolutionId, Transform RhombusFrameTf, Transform RhombusTf, Transform FrameTf, string[,] RhombusNameList, string[] FrameNameList, string tagLog)
    {
        if (evolutionId >= 0)
        {
            // ダイヤ
            if (evolutionId > 20)
            {
                LanritecDebug.LogError("進化段階オーバー\n" + evolutionId, tagLog);
                return;
            }
            DataMaster.Evolution e = DataMaster.GetEvoInfo(evolutionId);
            for (int i = 0; i < RhombusTf.childCount; ++i)
            {
                if (i < e.substage)
                {
                    RhombusTf.GetChild(i).gameObject.SetActive(true);
                    RhombusTf.GetChild(i).GetComponent<UISprite>().spriteName      = RhombusNameList[e.stage, 0];
                    RhombusFrameTf.GetChild(i).gameObject.SetActive(true);
                    RhombusFrameTf.GetChild(i).GetComponent<UISprite>().spriteName = RhombusNameList[e.stage, 1];
                }
                else if (i < e.stage)
                {
                    RhombusTf.GetChild(i).gameObject.SetActive(true);
                    // An empty sprite name leaves this slot with its frame drawn but no filled
                    // rhombus.
                    RhombusTf.GetChild(i).GetComponent<UISprite>().spriteName = string.Empty;
                    RhombusFrameTf.GetChild(i).gameObject.SetActive(true);
                    RhombusFrameTf.GetChild(i).GetComponent<UISprite>().spriteName = RhombusNameList[e.stage, 1];
                }
                else
                {
                    RhombusTf.GetChild(i).gameObject.SetActive(false);
                    RhombusFrameTf.GetChild(i).gameObject.SetActive(false);
                }
            }
            RhombusTf.GetComponent<UIGrid>().Reposition();
            RhombusTf.gameObject.SetActive(true);
            RhombusFrameTf.GetComponent<UIGrid>().Reposition();
            RhombusFrameTf.gameObject.SetActive(true);

            if (FrameTf != null)
            {
                FrameTf.GetComponent<UISprite>().spriteName = FrameNameList[e.stage];
            }
        }
        else
        {
            RhombusTf     .gameObject.SetActive(false);
            RhombusFrameTf.gameObject.SetActive(false);

            if (FrameTf != null)
            {
                FrameTf.GetComponent<UISprite>().spriteName = FrameNameList[0];
            }
        }
    }


    // //////////////////
    // ランクグラ設定
    // //////////////////
    public void SetRarityBG(int rarity)
    {
        // rarity indexes IMG_NAME_RARE_BG directly, so it must be between 0 and 5.
        _RarityBG.spriteName = IMG_NAME_RARE_BG[rarity];
    }
    #region プレハブ直接設定
    /// <summary>
    /// Both scroll buttons scroll the given view by scrollDelta, down using the negated value, and
    /// do nothing while UI events are not accepted.
    /// </summary>
    public void OnCPushUp(UIScrollView sc)
    {
        // UIイベント受付可能かどうか
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) { return; }
        sc.Scroll(this.scrollDelta);
    }

    public void OnCPushDown(UIScrollView sc)
    {
        // UIイベント受付可能かどうか
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) { return; }
        sc.Scroll(this.scrollDelta*-1);
    }
    #endregion

    // //////////////////
    // 立ち絵設定
    // //////////////////

    public void SetCharaPortrait(int mCharaId)
    {
		_charaTexture.mainTexture = ABLoaderCharaPortrait.GetCharaTexture(mCharaId);

        // The UV table is indexed from 0 while master character ids start at 1.
        int charaID = mCharaId - 1;
        Rect rec = new Rect();
		var uv = CharaUVRects.Instance.GetUvData(CharaUVRects.eUVKind.UVData_Team);
        rec.x = uv.param[charaID].x;
        rec.y = uv.param[charaID].y;
        rec.width = uv.param[charaID].width;
        rec.height = uv.param[charaID].hight;
        _charaTexture.uvRect = rec;

		// Scale is set from the UV width and height, so the texture's on-screen proportions follow
		// its UV region.
		Vector3 scale = Vector3.one;
		scale.x = rec.width;
		scale.y = rec.height;
		_charaTexture.transform.localScale = scale;
        _charaTexture.height=uv.param[charaID].size_h;
    }
    #endregion
}
