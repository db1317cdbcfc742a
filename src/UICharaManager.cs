/*
 * Controls the character screen, switching between the character list panel and the powup panel
 * and tracking which one is shown in _sceneState. Start fills a per-character cache of badge
 * flags. It then reads the scene data to jump straight to a powup or awake page, and it starts a
 * tutorial story when the progress calls for it. The back key and buttons go through BackScene,
 * which either returns to the list or leaves the scene. Guide popups wait on an item search
 * request while UI events are rejected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class UICharaManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _rootObj;
    public GameObject RootObj
    {
        get { return _rootObj; }
    }

    static readonly string _tagLog = "UICharaManager";
    /// <summary>
    /// CharaList shows the list panel; PowUp and Awake both show the powup panel.
    /// </summary>
    public enum eSceneState
    {
        CharaList,
        PowUp,
        Awake,
    }

    public SortCharList.eSortCondition Sort;

    [HideInInspector]
    public eSceneState _sceneState = eSceneState.CharaList;
    /// <summary>
    /// None means the scene was entered without a shortcut; then back from the powup or awake page
    /// returns to the list, otherwise back leaves the scene.
    /// </summary>
    UIChara_PowupPanel.eContentType _shortcutType;

    [SerializeField]
    private UIChara_CharaListPanel _charalist;
    [SerializeField]
    public UIChara_PowupPanel _powup;
    
    [SerializeField]
    private GameObject _guidePopupPref;

    [SerializeField]
    private GameObject _guideDiaLvUpPopupPref;


    /// <summary> キャラボタンと選択しているキャラ情報用 </summary>
    public GameObject UpDownBtn;
    /// <summary>
    /// Set from an id by ToPowupContent, ToAwakeContent and ShowDiaLvUpPopup_Item; UpdateTCharaData
    /// must follow so that CurrentTChar and CurrentPartsNum match it. CurrentTChar is null when the
    /// user does not own the character.
    /// </summary>
    public DataMaster.Char CurrentMChar;
    public ApiDef.t_charData CurrentTChar;
    public int CurrentPartsNum;

    [SerializeField]
    private GameObject _objUIRoot;
    [SerializeField]
    private GameObject _pref9911;    // キャラ強化の最初のチュートリアル
    [SerializeField]
    private GameObject _pref9841;    // 進化のチュートリアル
    
    /// <summary>
    /// While true, BackScene does nothing, so the back key and the home button are ignored with the
    /// menu open.
    /// </summary>
    private bool _isMenuOn = false;

    private readonly string SPRNAME_MENU_UP  = "frm_btn_menuopn02";
    private readonly string SPRNAME_MENU_DWN = "frm_btn_menuopn01";

    private static Dictionary<String, int> _position_to_sort_value_table;

    /// <summary>
    /// あかぽち状態を保持しておく   
    /// シーンの中で調べるのにコストがかかるため初期化時に一度調べる   
    /// 他の処理でキャラ強化、覚醒、進化をした場合あかぽちのアクティブ関数を通すか
    /// InitAkapotiCheckを呼んでください  
    /// ※片方の処理のキャッシュのみを削除しても残りの処理によってはキャラ単位で削除されるキャッシュがあります
    /// </summary>
    public Dictionary<int, AkapotiInfo> CharaAkapotiDic = new Dictionary<int, AkapotiInfo>();

    /// <summary>
    /// Flags are indexed by eAkapotiFlgIndex, and the array length is FlagNum, which is 4.
    /// </summary>
    public class AkapotiInfo
    {
        //mCharaIdはDicのキーと同じなのでいらないとは思うが一応
        public int mCharId;

        public bool[] AkapotiFlg = new bool[(int)eAkapotiFlgIndex.FlagNum];
    }

    /// <summary>
    /// Keep FlagNum last: it sizes the flag array and is not a flag itself.
    /// </summary>
    public enum eAkapotiFlgIndex
    {
        Get,   // 未所持のキャラクターが強化ボタンを光らせるフラグ
        Powup, // キャラ強化可能フラグ
        Ougi,  // 覚醒可能フラグ
        Awake, // 覚醒(奥義)可能フラグ
        FlagNum
    }

    // Use this for initialization
    void Start()
    {
        // Runs first so the cache is filled before the list panel initialises and before any page
        // is opened.
        InitAkapotiCheck();

        _charalist.Init();

        if (GameManager.SceneData != null)
        {
            if (GameManager.SceneData.Param != null)
            {
                int charID;
                // A character id passed as scene detail takes precedence over the currently
                // selected character.
                if (GameManager.SceneData.InsideInfo is int)
                {
                    // 詳細情報にキャラIDが入っていたら、そのキャラを指定する
                    charID = (int)GameManager.SceneData.InsideInfo;
                }
                else
                {
                    // そうでないなら、現在のキャラを指定する
                    charID = CurrentMChar.id;
                }

                // Each known value sets the content type and opens the page for charID. An unknown
                // value stays on the list but sets Level, so a later ToPowupContent passes Level
                // to the panel and back from there leaves the scene.
                switch (GameManager.SceneData.Param[0])
                {
                    case "Level":
                        _shortcutType = UIChara_PowupPanel.eContentType.Level;
                        ToPowupContent(charID);
                        break;
                    case "PowUp":
                        _shortcutType = UIChara_PowupPanel.eContentType.Powup;
                        ToPowupContent(charID);
                        break;
                    case "Skill":
                        _shortcutType = UIChara_PowupPanel.eContentType.Skill;
                        ToPowupContent(charID);
                        break;
                    case "Ougi":
                        _shortcutType = UIChara_PowupPanel.eContentType.Ougi;
                        ToPowupContent(charID);
                        break;
                    case "Awake":
                        _shortcutType = UIChara_PowupPanel.eContentType.Awake;
                        ToAwakeContent(charID);
                        break;
                    default:
                        _shortcutType = UIChara_PowupPanel.eContentType.Level;
                        break;
                }
            }
            else
            {
                // Parameters are absent, so this is a normal entry.
                _shortcutType = UIChara_PowupPanel.eContentType.None;
            }
        }
        else
        {
            _shortcutType = UIChara_PowupPanel.eContentType.None;
        }


        // キャラ強化の最初のチュートリアルが始まる
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.LevelUp)
        {
            // Both checks read the same progress value, so at most one tutorial starts.
            GameManager.Instance.StartCoroutine(CrTutorial9911());
        }

        // 進化のチュートリアル
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Evolution)
        {
            GameManager.Instance.StartCoroutine(CrTutorial9841());
        }

    }

    /// <summary>
    /// 主にシーン開始時の初期化で使うあかぽち状態記録の初期化、外部から使う場合はClearなど必要かも
    /// </summary>
    private void InitAkapotiCheck()
    {
        // A non-empty cache means it was already built; a second call only warns and keeps the old
        // flags.
        if (CharaAkapotiDic.Count != 0)
        {
            LanritecDebug.LogWarning("あかぽちフラグ初期化が複数回呼ばれましたので確認してください");
            return;
        }

        // Only entries with kind 1 get a cache entry; IsAkapoti on any other id logs an error and
        // returns false. These ids must be unique, since Dictionary.Add throws on a duplicate key.
        for (int i = 0; i < DataMaster.mChar.Count; i++)
        {
            //味方キャラのみを対象とする
            if (DataMaster.mChar[i].kind == 1)
            {
                var ak = new AkapotiInfo();   
                
                //キャラIDはDicでキーにしているので一応いれておくがいらないかも
                ak.mCharId = DataMaster.mChar[i].id;

                //フラグリストを取得、初期化後、Dicにリストを入れる
                CharaAkapotiDic.Add(DataMaster.mChar[i].id, ak);
                // The entry is added before the check because AkapotiCheck writes through
                // CharaAkapotiDic[id].
                AkapotiCheck(DataMaster.mChar[i].id);
            }
        }
    }

    /// <summary>
    /// あかぽちチェックした後の情報を取得する
    /// </summary>
    /// <param name="mCharaId">キャラID</param>
    /// <param name="indexType">どのチェック結果か(eAkapotiFlgIndex参照)</param>
    public bool IsAkapoti(int mCharaId, UICharaManager.eAkapotiFlgIndex indexType)
    {
        if (!CharaAkapotiDic.ContainsKey(mCharaId))
        {
            LanritecDebug.LogErrorContinue("mCharaIDが不正", _tagLog);
            return false;
        }

        // indexType must be a real flag; FlagNum would fall outside the array.
        return CharaAkapotiDic[mCharaId].AkapotiFlg[(int)indexType];
    }

    /// <summary>
    /// 全キャラをあかぽちチェックする
    /// </summary>
    public void AkapotiCheckAll()
    {
        // AkapotiCheck only changes the flag arrays, never the dictionary itself, so enumerating
        // Keys is not disturbed.
        foreach (var value in CharaAkapotiDic.Keys)
        {
            AkapotiCheck(value);
        }
    }

    /// <summary>
    /// idの指定が不正であればログを吐く
    /// </summary>
    /// <param name="mCharaId">キャラID</param>
    public void AkapotiCheck(int mCharaId)
    {
        var chara = DataMaster.GetCharaInfo(mCharaId);
        if (chara == null)
        {
            LanritecDebug.LogErrorContinue("キャラ指定が不正)", _tagLog);
        }

        AkapotiCheck(chara);
    }

    /// <summary>
    /// 強化・進化・奥義強化・覚醒のチェック
    /// </summary>
    public void AkapotiCheck(DataMaster.Char mChara)
    {
        // An unowned character can only have Get set, and only when the owned parts reach
        // required_value: for example, 50 of 50 gives true and 49 of 50 gives false.
        var tChara = DataUserInfo.Data.GetTCharaData(mChara.id);
        if (tChara == null)
        {
            //未所持であるかフラグをチェックする
            int partsNum = GetCharaPartsNum(mChara.id);
            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Get] =
                (partsNum >= mChara.required_value) ? true : false;

            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Powup] = false;

            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Awake] = false;

            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Ougi] = false;
        }
        else
        {
            bool flg;

            // 強化チェック
            flg = false;
            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Get] = false;

            // Powup needs EvolutionId below 20, enough coins for the current evolution row, a
            // level at least the next stage's require_level, and every listed item in sufficient
            // number; an empty item list passes.
            if (tChara.EvolutionId >= 20)
            {
                // MAX進化度までいっているので強化できない
                flg = false;
            }
            else
            {
                var mChEvo = DataMaster.GetCharEvoInfo(tChara.CharId,tChara.EvolutionId);
                // The level requirement comes from stage EvolutionId + 1, while the coin cost
                // comes from the character's current evolution row.
                var mEvo = DataMaster.GetEvoInfo(tChara.EvolutionId + 1);

                // 石チェック
                if(mChEvo.require_value > DataUserInfo.Data.GetCoinNum())
                {
                    flg = false;
                }
                // レベルチェック
                else if (tChara.Level < mEvo.require_level)
                {
                    flg = false;
                }
                //アイテムチェック
                else
                {
                    List<DataMaster.CharEvolutionItem> mEvoItems = DataMaster.GetCharEvoItems(mChEvo.id);

                    flg = true;
                    // Stops at the first item that is missing or short; for example, needing 3
                    // with 2 owned clears the flag.
                    for (int items_i = 0; items_i < mEvoItems.Count; items_i++)
                    {
                        var tItem = DataUserInfo.Data.GetItemData(mEvoItems[items_i].m_item_type_id, mEvoItems[items_i].m_item_id);
                        if (tItem == null || mEvoItems[items_i].value > tItem.Num)
                        {
                            flg = false;
                            break;
                        }
                    }
                }
            }
            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Powup] = flg;

            // 覚醒強化チェック
            flg = false;

            // スペシャルスキルLvカンストで覚醒強化可能
            if (tChara.MaxAwake == 0)
            {
                // Ougi is only considered while MaxAwake is 0, and then needs coins, level 70 or
                // more and the one item of awake row 0; otherwise the flag stays false.
                var mAwake = DataMaster.GetCharaAwakeData(tChara.CharId, 0, true);

                // 石チェック
                if (mAwake.require_value > DataUserInfo.Data.GetCoinNum())
                {
                    flg = false;
                }
                // レベルチェック
                else if (tChara.Level < 70)
                {
                    flg = false;
                }
                else
                {
                    DataMaster.CharAwakeItem mAwakeItem = DataMaster.GetCharaAwakeItem(mAwake.id);

                    // アイテムチェック
                    var tItem = DataUserInfo.Data.GetItemData(mAwakeItem.m_item_type_id, mAwakeItem.m_item_id);

                    if (tItem == null || mAwakeItem.value > tItem.Num)
                    { 
                        flg = false;
                    }
                    else
                    {
                        flg = true;
                    }

                }
            }
            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Ougi] = flg;

            // 覚醒(進化)チェック
            if (tChara.AwakeId >= 6)
            {
                flg = false;
            }
            else
            {
                // Below AwakeId 6 (6 and up leave the flag false), awake needs only coins and the
                // single item of the current awake row; unlike Ougi there is no level check.
                var mAwake = DataMaster.GetCharaAwakeData(tChara.CharId, tChara.AwakeId, false);

                // 石チェック
                if (mAwake.require_value > DataUserInfo.Data.GetCoinNum())
                {
                    flg = false;
                }
                else
                {
                    DataMaster.CharAwakeItem mAwakeItem = DataMaster.GetCharaAwakeItem(mAwake.id);

                    // アイテムチェック
                    var tItem = DataUserInfo.Data.GetItemData(mAwakeItem.m_item_type_id, mAwakeItem.m_item_id);
                    if (tItem == null ||mAwakeItem.value > tItem.Num)
                    {
                        flg = false;
                    }
                    else
                    {
                        flg = true;
                    }

                }
            }
            CharaAkapotiDic[mChara.id].AkapotiFlg[(int)eAkapotiFlgIndex.Awake] = flg;
            
        }
    }

    /// <summary>
    /// キャラ強化の最初のチュートリアルを行う
    /// </summary>
    IEnumerator CrTutorial9911()
    {
        // 1フレーム待つ
        yield return null;

        // The story UI parent is set before the story starts; Obj9911 is passed both in the
        // enabled list and as the next argument.
        StoryBase.SetUIObjectParent(_rootObj);

        List<GameObject> enable = new List<GameObject>();
        enable.Add(_charalist.Obj9911);

        // 9911  チュートリアル1
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9911, enable, _charalist.Obj9911, _pref9911, null, false));

    }

    /// <summary>
    /// 進化のチュートリアル
    /// </summary>
    IEnumerator CrTutorial9841()
    {
        // 1フレーム待つ
        yield return null;

        StoryBase.SetUIObjectParent(_rootObj);

        List<GameObject> enable = new List<GameObject>();
        // The evolution tutorial reuses the list panel's Obj9911 and differs only in its story id
        // and _pref9841.
        enable.Add(_charalist.Obj9911);

        // 9841  チュートリアル1
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9841, enable, _charalist.Obj9911, _pref9841, null, false));
    }

    /// <summary>
    /// ヘルプアイコンからのGuidePopup表示  素材収集へ飛ぶリンクつき
    /// </summary>
    public void ShowGuidePopup_Item(DataMaster.Item mItem, ApiDef.t_itemData tItem, int requie)
    {
        // UI events stay rejected until the search finishes and the popup has been added; the
        // callback clears the flag.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        StartCoroutine(CrItemSearchAPI(
          mItem.m_item_type_id,
          mItem.id,
          () =>
          {
              {
                  // INゲーム、OUTゲームのルートオブジェクトを検索
                  GameObject rootObject = GameObject.FindGameObjectWithTag("UIRoot");

                  var obj = NGUITools.AddChild(rootObject, _guidePopupPref);

                  var sc = obj.GetComponent<UIChara_GuidePopup>();
                  // The popup receives the current character's id along with the item and the
                  // required count.
                  sc.Init(mItem, tItem, requie, CurrentMChar.id);
              }
              MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
          })
        );
    }

    /// <summary>
    /// ヘルプアイコンからのGuidePopup表示  コインを加算するボタンつき
    /// </summary>
    public void ShowGuidePopup_Coin(int requie)
    {
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        // Searches item type 52, id 1, and builds the popup with the same type and the required
        // count.
        StartCoroutine(CrItemSearchAPI(
            52,
            1,
            () =>
            {
                {
                    // INゲーム、OUTゲームのルートオブジェクトを検索
                    GameObject rootObject = GameObject.FindGameObjectWithTag("UIRoot");

                    var obj = NGUITools.AddChild(rootObject, _guidePopupPref);

                    var sc = obj.GetComponent<UIChara_GuidePopup>();
                    sc.Init(52, requie);
                }
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
            })
        );

    }


    /// <summary>
    /// ヘルプアイコンからのGuidePopup表示  ダイヤレベルを上げるボタンつき
    /// </summary>
    public void ShowDiaLvUpPopup_Item(int mCharID)
    {
        // INゲーム、OUTゲームのルートオブジェクトを検索
        GameObject rootObject = GameObject.FindGameObjectWithTag("UIRoot");
        var obj = NGUITools.AddChild(rootObject, _guideDiaLvUpPopupPref);
        var sc = obj.GetComponent<UIChara_DiaLvUpGuidePopup>();
        // No search request is made here, so events are accepted again straight away.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        
        // 再抽選されたものを持ってくる
        CurrentMChar = DataMaster.GetCharaInfo(mCharID);
        // The selection is reloaded from mCharID and the owned data is refreshed after the popup
        // is added.
        UpdateTCharaData();
    }



    /// <summary>
    /// 強化ページへ移動する
    /// </summary>
    public void ToPowupContent(int mCharID)
    {
        // An id of 0 falls back to character 13.
        if (mCharID == 0)
        {
            mCharID = 13; //マユリ
        }

        // ゲーム内キャラクター管理データの選択ID設定
        CurrentMChar = DataMaster.GetCharaInfo(mCharID);
        UpdateTCharaData();

        _sceneState = eSceneState.PowUp;
        _charalist.gameObject.SetActive(false);
        _powup.gameObject.SetActive(true);
        // Passes the shortcut type, so a normal entry hands None to the panel.
        _powup.SetParam(_shortcutType);
    }

    /// <summary>
    /// 覚醒ページへ移動する
    /// </summary>
    public void ToAwakeContent(int mCharID)
    {
        if (mCharID == 0)
        {
            mCharID = 13; //マユリ
        }

        // ゲーム内キャラクター管理データの選択ID設定
        CurrentMChar = DataMaster.GetCharaInfo(mCharID);
        UpdateTCharaData();

        _sceneState = eSceneState.Awake;
        _charalist.gameObject.SetActive(false);
        _powup.gameObject.SetActive(true);
        // Always opens Awake content, whatever the shortcut type.
        _powup.SetParam(UIChara_PowupPanel.eContentType.Awake);
    }


    void Update()
    {
        // The back key calls BackScene directly, without the event-acceptance and story checks
        // that OnPushHome makes.
        if (MetaSceneManager.SyvoraUIEvtMgr.CheckPressBackkey())
        {
            BackScene();
        }
    }

    /// <summary>
    /// 魔法石が変わった場合、より奥にあるパネルのコインの表示を更新したいのでここで呼んでおく
    /// </summary>
    public void UpdateCurrency()
    {
        // Only the panel shown for the current state is refreshed.
        switch (_sceneState)
        {
            case eSceneState.CharaList:
                _charalist.UpdateParam();
                break;
            case eSceneState.PowUp:
            case eSceneState.Awake:
                _powup.UpdateParam();
                break;
            default:
                break;
        }
    }

    private void BackScene()
    {
        if (_isMenuOn)
        {
            return;
        }

        // From the list, back pops the scene stack and rejects further UI events for the
        // transition.
        if (_sceneState == eSceneState.CharaList)
        {
            //チーム編成へ戻る
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
            GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop);
            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        }
        else
        {
            // On a page opened normally, back refreshes the list and shows it again.
            if (_shortcutType == UIChara_PowupPanel.eContentType.None)
            {
                //チーム一覧表示に戻る
                _sceneState = eSceneState.CharaList;
                _powup.gameObject.SetActive(false);

                _charalist.UpdateParam();
                _charalist.gameObject.SetActive(true);

                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003, LanritecSndGroup.eSubGroup.Non);
            }
            else
            {
                //編成へ戻る
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
                // A shortcut entry leaves for the quest state, passing the scene name, the
                // shortcut type's name and the current character id.
                GameManager.FinishGameState(GameManager.eDicideNextGameState.ToQuest, new GameMgrSceneStack.SceneData("Chara", _shortcutType.ToString(), CurrentMChar.id));
            }
        }
    }

    public void UpdateTCharaData()
    {

            // CurrentMChar must be set before this call; CurrentTChar becomes null for an unowned
            // character.
            CurrentTChar = DataUserInfo.Data.GetTCharaData(CurrentMChar.id);
            CurrentPartsNum = GetCharaPartsNum(CurrentMChar.id);
    }

    public void OnPushHome()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
        {
            return;
        }

        // While a story is not waiting on a trigger, the press advances its message instead of
        // navigating.
        if (!StoryBase.IsWaitTrigger)
        {
            StoryBase.MessageRelease();
            return;
        }

        // Once both checks pass, home uses the same logic as the back key.
        BackScene();
    }

    public void OnPushQuest()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
        {
            return;
        }

        if (!StoryBase.IsWaitTrigger)
        {
            StoryBase.MessageRelease();
            return;
        }

        //編成へ戻る
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
        // The quest button always leaves for the quest state, whatever page or shortcut is active.
        GameManager.FinishGameState(GameManager.eDicideNextGameState.ToQuest);
    }


    /// <summary>
    /// Returns how many of the character's required item the user owns, or 0 when the id is unknown
    /// or the user has no such item.
    /// </summary>
    public static int GetCharaPartsNum(int mid)
    {
        DataMaster.Char m_char = DataMaster.GetCharaInfo(mid);
        if(m_char==null)
        {
            return 0;
        }

        var m_item_type_id = m_char.required_m_item_type_id;
        var m_item_id = m_char.required_m_item_id;

        var item_data = DataUserInfo.Data.GetItemData(m_item_type_id,m_item_id);

        if (item_data == null)
        {
            return 0;
        }

        return item_data.Num;
    }

    /// <summary>
    /// Shows the connecting indicator for the request and runs act only after it ends; the response
    /// itself is not examined here.
    /// </summary>
    public IEnumerator CrItemSearchAPI(int itemType, int itemId, System.Action act)
    {
        // 送信情報の作成
        Loading.StartConnecting();

        // WEBリクエスト
        yield return GameManager.Instance.StartCoroutine(Api_07004_QuestSearch.CrApiComm(itemType, itemId));

        // 背景画像を消してから次へ
        Loading.FinishConnecting();

        if (act != null)
        {
            act();
        }
    }

    /// <summary>
    /// Toggles the menu: opening sets the down-arrow sprite and shows the mask, and closing
    /// reverses both.
    /// </summary>
    public void MoveMenuBar(LanritecUIButton menubarArrow,GameObject maskObj)
    {
        //メニューバーが閉じているとき
        if (!_isMenuOn)
        {
            menubarArrow.normalSprite = SPRNAME_MENU_DWN;
            maskObj.SetActive(true);
            _isMenuOn = true;
        }
        else
        {
            menubarArrow.normalSprite = SPRNAME_MENU_UP;
            maskObj.SetActive(false);
            _isMenuOn = false;
        }
    }

    public void OnPushMenuMask(LanritecUIButton menubarArrow,GameObject maskObj,UIPlayTween tw)
    {
        // Plays the tween in reverse and forces the closed state, whatever the flag was.
        tw.Play(false);

        menubarArrow.normalSprite = SPRNAME_MENU_UP;
        maskObj.SetActive(false);
        _isMenuOn = false;
    }
}
