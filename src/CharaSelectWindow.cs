/*
 * A character encyclopedia pop-up with a scrollable icon grid and a detail pane, run in
 * hero-change, hero-dex or villain-dex mode. Init stores the mode, whether unowned characters
 * appear and an optional master id to open on. InitWindow then builds the grid for that mode and
 * sets the title and mode-button sprites. Toggling an icon loads that character's card asset
 * bundle and fills the names, voice, profile and card once it arrives, blocking input meanwhile.
 * The mode button clears the grid and rebuilds it in the other dex, fetching the enemy book from
 * the server first when going to villains.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// キャラ図鑑
/// </summary>
public class CharaSelectWindow : SnkpPopWindow
{
    public enum sTitleType
    {
        /// <summary>
        /// The values are used as indices into SPRNAME_TTLTXT.
        /// </summary>
        ChangeHero  = 0,  // ProfileSheet
        HeroDex,
        VillDex,
    }
    [SerializeField]
    UISprite _titleSprite;

    [SerializeField]
    UILabel _nameJp;
    [SerializeField]
    UILabel _nameEn;
    [SerializeField]
    UnitCard _card;

    [SerializeField]
    UILabel _profileTabLabel;
    [SerializeField]
    UIScrollView _profileScroll;
    [SerializeField]
    UILabel _charaHeroCV;
    [SerializeField]
    UILabel _charaName;
    [SerializeField]
    UILabel _charaStory;

    [SerializeField]
    UIGrid _charaIconGrid;
    [SerializeField]
    UIScrollView _charaIconScView;
    [SerializeField]
    GameObject _charaIconPrefab;

    [SerializeField]
    UIScrollBar _charaScrollBar;

    [SerializeField]
    UIEventTrigger _changeMode;
    [SerializeField]
    UISprite _namePlateMode;

    /// <summary>
    /// Amount passed to UIScrollView.Scroll on each button press; up uses it as is and down uses it
    /// negated.
    /// </summary>
    [SerializeField]
    float scrollDelta = 1;

    int _currentMCharaId;
    [CheckOnly]
    public int SelectMCharaId;
    bool _questionShowFlg;	// 未取得のキャラも表示する

    /// <summary>
    /// 0 means no preset, in which case the first icon created is selected instead.
    /// </summary>
    private int _firstCharaMid;   // 最初に表示するキャラMID
    /// <summary>
    /// Transform of the icon selected when the grid is built; it is reset each time InitCharaView
    /// runs.
    /// </summary>
    private Transform _firstObj;   // 表示中の最初の一人

    /// <summary>
    /// Title sprite names in sTitleType order: ChangeHero, HeroDex, VillDex.
    /// </summary>
    readonly string[] SPRNAME_TTLTXT = { "midashi_henkou",
                                         "midashi_hzukan",
                                         "midashi_txt_villainsdic",
                                         };
    private sTitleType _type;

    protected override void InitWindow()
    {
        // Depends on _type, _questionShowFlg and _firstCharaMid stored by Init, and runs again on
        // each mode switch.
        InitCharaView(_type);
        _profileTabLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText33);   // "PROFILE";
        _profileScroll.ResetPosition();
        _profileScroll.OnScrollBar();


        if (_type == sTitleType.HeroDex)
        {
            _titleSprite.spriteName = SPRNAME_TTLTXT[(int)sTitleType.HeroDex];
            _titleSprite.MakePixelPerfect();
            // The mode button shows the icon of the other dex: villains in the hero dex and heroes
            // in the villain dex.
            _changeMode.GetComponent<UISprite>().spriteName = "icon_dictionary_villains";
            _namePlateMode.spriteName = "syosai_pnl_chrname";
        }
        else if (_type == sTitleType.VillDex)
        {
            _titleSprite.spriteName = SPRNAME_TTLTXT[(int)sTitleType.VillDex];
            _titleSprite.MakePixelPerfect();
            _changeMode.GetComponent<UISprite>().spriteName = "icon_dictionary_hero";
            _namePlateMode.spriteName = "syosai_pnl_kaijinname";
        }
        else
        {
            _titleSprite.spriteName = SPRNAME_TTLTXT[(int)sTitleType.ChangeHero];
            _titleSprite.MakePixelPerfect();
            _namePlateMode.spriteName = "syosai_pnl_chrname";
        }
    }

    public void Init(sTitleType title, bool questionShow, int mCharId = 0)
    {
        // Sets the title right away; InitWindow sets it again from _type.
        _titleSprite.spriteName = SPRNAME_TTLTXT[(int)title];
        _titleSprite.MakePixelPerfect();
        _questionShowFlg = questionShow;
        _firstCharaMid = mCharId;
        _type = title;
        if (title == sTitleType.ChangeHero)
        {
            // Hero-change mode has no dex to switch to, so the mode button is hidden.
            _changeMode.gameObject.SetActive(false);
        }
        else
        {
            _changeMode.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// キャラリストの生成
    /// 
    /// </summary>
    /// <param name="type">表示する図鑑の種類</param>
    private void InitCharaView(sTitleType type )
    {
        DataMaster.Char charInfo = null;
        _firstObj = null;
        // Hero modes walk the master table and keep only kind 1 entries.
        if( type == sTitleType.ChangeHero || type == sTitleType.HeroDex )
        {
            for (int i = 0; i < DataMaster.mChar.Count; i++)
            {
                charInfo = DataMaster.mChar[i];
                if (charInfo.kind != 1) continue;//主人公のみ

                ApiDef.t_charData charData = DataUserInfo.Data.GetTCharaData( charInfo.id );
                // Owned characters get a live icon. Unowned ones appear as blank, untappable icons
                // only when questionShow was set, and are left out otherwise.
                if (charData != null)
                {
                    // アイコン
                    SetCharaView(charInfo, charData);
                }
                else
                {
                    if (_questionShowFlg)
                    {
                        SetCharaViewNone(charInfo);
                    }
                }
            }
        }
        else if (type == sTitleType.VillDex)
        {
            //　獲得済み
            for(int i =0; i < DataUserInfo.Data.EnemyBook.Count;i++)
            {
                // Villain mode makes two passes over the enemy book, so all unlocked entries
                // (is_enable not 0) are created before all locked ones.
                ApiDef.char_book_listData charData = DataUserInfo.Data.EnemyBook[i];
                charInfo = DataMaster.mChar.Find(a => a.id == charData.m_char_id);
                              
                if (charData != null && charData.is_enable != 0 )
                {
                    // アイコン
                    SetCharaView(charInfo, null);
                }
            }
            // 未入手
            for (int i = 0; i < DataUserInfo.Data.EnemyBook.Count; i++)
            {
                ApiDef.char_book_listData charData = DataUserInfo.Data.EnemyBook[i];
                charInfo = DataMaster.mChar.Find(a => a.id == charData.m_char_id);

                if (charData == null || charData.is_enable == 0 )
                {
                    SetCharaViewNone(charInfo);
                }
            }
        }
        // Lays out the newly added icons and returns the icon list to its start.
        _charaIconGrid.GetComponent<UIGrid>().Reposition();
        _charaIconScView.ResetPosition();
    }
    void Update()
    {
        base.Update();
        // Keeps the profile text pinned at the top whenever it fits without vertical scrolling.
        if (!_profileScroll.shouldMoveVertically)
        {
            _profileScroll.ResetPosition();
        }
    }

    private void SetCharaView(DataMaster.Char mChar, ApiDef.t_charData tChar)
    {
        GameObject obj;
        
        // キャラアイテム
        obj = NGUITools.AddChild(_charaIconGrid.gameObject, _charaIconPrefab);
        // Each icon is named by its master id, whether it is live or blank.
        obj.name = mChar.id.ToString();
        if (tChar != null)
        {
            obj.GetComponent<UIChara_Icon>().Init(mChar.id, tChar.Id);
        }
        else
        {
            // Without user data, which is the case for every villain entry, the icon gets user id
            // 0 and its button component is disabled while the toggle remains.
            obj.GetComponent<UIChara_Icon>().Init(mChar.id, 0);
            obj.GetComponent<LanritecUIButton>().enabled = false;   // Prefabを参照してるとだめみたい。。
        }

        // Set replaces any existing onChange handlers with a single call to OnChangeChara. Its one
        // parameter is bound to this icon, so the handler knows which character was toggled.
        EventDelegate delegateMethod = new EventDelegate(this, "OnChangeChara");
        EventDelegate.Set(obj.GetComponent<UIToggle>().onChange, delegateMethod);
        obj.GetComponent<UIToggle>().onChange[0].parameters[0].obj = obj;


        // With a preset id only the matching icon is selected; with none, the first icon created
        // here is selected.
        if (_firstCharaMid != 0)
        {
            if (_firstCharaMid == mChar.id)
            {
                _firstObj = obj.transform;
                obj.GetComponent<UIToggle>().value = true;
            }
        }
        else if(_firstObj == null)
        {
            // 最初の一人を表示
            _firstObj = obj.transform;
            obj.GetComponent<UIToggle>().value = true;
        }
    }
    private void SetCharaViewNone(DataMaster.Char mChar)
    {
        GameObject obj;

        // キャラアイテム
        obj = NGUITools.AddChild(_charaIconGrid.gameObject, _charaIconPrefab);
        obj.name = mChar.id.ToString();
        obj.GetComponent<UIChara_Icon>().Init(0, 0);
        // The icon is initialised with ids 0 and its collider is turned off, so it cannot be
        // tapped.
        obj.GetComponent<Collider>().enabled = false;       // ボタン不能

    }

    public void ChangeChara(DataMaster.Char mChar, ApiDef.t_charData tChar)
    {
        if (mChar == null)
        {
            LanritecDebug.LogErrorContinue("キャラデータ不正", "CharaSel");
            return;
        }
        // Stored before the load so that the callback and OnFinishedPopdown use this id.
        _currentMCharaId = mChar.id;
        // Input stays blocked until the asset bundle callback has filled the pane.
        _syvoraUIEventMgr.UIEventReject = true;
        StartCoroutine( ABLoaderCharaCard.CrLoadAssetBundle( _currentMCharaId,
            ()=>
            {
                _nameJp.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp, _currentMCharaId);
                _nameEn.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_en, _currentMCharaId);
                _charaHeroCV.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharCV, _currentMCharaId);
                _charaName.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharRealName, _currentMCharaId);
                _charaStory.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharDesc, _currentMCharaId);
                _card.SetUp(mChar, tChar, 0);
                _syvoraUIEventMgr.UIEventReject = false;
                // The scroll bar is reset to 0 and the profile scroll bars are refreshed for the
                // new text.
                _charaScrollBar.value = 0;


                _profileScroll.UpdateScrollbars();
            }));
    }
    public void OnChangeChara(GameObject chara)
    {
        // Toggle changes fire for icons switched off as well as on; only the icon switched on
        // loads its character.
        if( !chara.GetComponent<UIToggle>().value )
        {
            return;
        }

        UIChara_Icon charaIcon = chara.GetComponent<UIChara_Icon>();
        // User data is null for characters the player does not own, such as villains, and
        // ChangeChara passes that null through to the card.
        ChangeChara(DataMaster.GetCharaInfo(charaIcon.MCharaID), DataUserInfo.Data.GetTCharaData(charaIcon.MCharaID));
    }


    /// <summary>
    /// 上ボタン押下
    /// </summary>
    public void OnCPushUp()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false)) { return; }
        _charaIconScView.Scroll(scrollDelta);
    }


    /// <summary>
    /// 下ボタン押下
    /// </summary>
    public void OnCPushDown()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false)) { return; }
        // Scrolls the icon list the opposite way from OnCPushUp by the same amount.
        _charaIconScView.Scroll(scrollDelta * -1);
    }
    protected override void SetDepth(int addDepth)
    {
        // Raises the window widget and both scroll panels by the same amount to keep their order.
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
        _profileScroll.gameObject.GetComponent<UIPanel>().depth += addDepth;
        _charaIconScView.gameObject.GetComponent<UIPanel>().depth += addDepth;

    }

    public void OnCPushChange()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false)) { return; }

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

        // The hero dex switches to villains through the server fetch, the villain dex switches
        // back to heroes locally, and hero-change mode does nothing.
        switch (_type)
        {
            case sTitleType.HeroDex:
                StartCoroutine(ApiEnemyBookGet());
                break;
            case sTitleType.VillDex:
                StartCoroutine(RemoveScrollView());
                break;
            default:
                break;
        }
    }
    void ChangeModeHero()
    {
        _type = sTitleType.HeroDex;
        // InitWindow rebuilds the grid for the new type and refreshes the title and button
        // sprites.
        InitWindow();
    }
    void ChangeModeEnemy()
    {
        _type = sTitleType.VillDex;
        InitWindow();
    }

    IEnumerator RemoveIcons()
    {
        // The result includes the grid's own transform and its nested children; the grid itself is
        // kept and every other object is destroyed.
        Transform[] objs = _charaIconGrid.GetComponentsInChildren<Transform>();
        for(int i = 0; i < objs.Length; i++)
        {
            if (objs[i].gameObject != _charaIconGrid.gameObject)
            {
                DestroyObject(objs[i].gameObject);
            }
        }
        // Finishes in the same frame; callers wait on it only to keep clearing ahead of
        // rebuilding.
        yield break;
    }

    IEnumerator ApiEnemyBookGet()
    {
        // Input is blocked through the scene-level event manager for the length of the request.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        IEnumerator cr = Api_24001_BookGet.CrApiComm();
        yield return GameManager.Instance.StartCoroutine(cr);
        // The response is read from the enumerator's last yielded value once the request coroutine
        // has finished.
        LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

        int handlingCode = res.HandlingCode;
        switch (handlingCode)
        {
            // On success the hero icons are cleared and the grid is rebuilt in villain mode; any
            // other code keeps the hero grid and logs an error.
            case 0:	// 成功
                yield return StartCoroutine(RemoveIcons());
                ChangeModeEnemy();
                yield break;
            default:	// その他エラー
                
                break;
        }
        LanritecDebug.LogError("APIのエラーハンドリングが無い", "enemy_book");
        yield break;
    }

    IEnumerator RemoveScrollView()
    {
        yield return StartCoroutine(RemoveIcons());
        ChangeModeHero();
    }

    /// <summary>
    /// はい・だめ押下時
    /// </summary>
    public void PushOK()
    {
        CloseWindow();
    }
    public void PushCancel()
    {
        CloseWindow();
    }

    public void OnFinishedPopup()
    {
    }

    public void OnFinishedPopdown()
    {
        // Publishes the last character shown in the detail pane.
        SelectMCharaId = _currentMCharaId;
    }


}
