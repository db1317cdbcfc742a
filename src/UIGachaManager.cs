/*
 * Runs the gacha screen. Start creates one banner per gacha entry, selects the banner whose type
 * matches AnalyzeParam, and passes its id to UpdateTopContent. UpdateTopContent loads the banner
 * textures, sets up the pull buttons for that gacha type and restarts CrChangeContent, which
 * switches between the top view and pickup character details through ChangeContent. The pull
 * handlers check the player's currency, show a confirm dialog and start PlayGacha; its API
 * coroutine downloads reward assets and loads the direction subscene. UnloadDirection, called from
 * outside, frees those assets, redraws the top view and runs the stored _finishDirectionAct.
 * _currentMGacha is the state every handler reads, and UIEventReject blocks UI events while
 * dialogs, API calls or tutorial waits are pending.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public partial class UIGachaManager : MonoBehaviour
{
    /// <summary>
    /// Name of the direction subscene. Update ignores the back key while it is the active scene,
    /// ApiGachaPlay loads it and UnloadDirection unloads it.
    /// </summary>
    private readonly string SUBSCN_NAME = "Gacha_Direction";
    private readonly string _tagLog = "UIGachaManager";

    /// <summary>
    /// Looked up in Awake and used as the parent for the confirm, shortage and error dialogs.
    /// </summary>
    private GameObject _root; ////UI-Rootオブジェクト

    /// <summary>
    /// Start adds one _bannerItemPref child to _bannerGridObj per gacha. The grid's parent must
    /// carry the UIScrollView that Start resets.
    /// </summary>
    [SerializeField]
    private GameObject _bannerGridObj
        , _bannerItemPref
        ;

    /// <summary>
    /// Seconds each CrChangeContent wait lasts, so each view stays up for about this long before
    /// the next swap. OnNextContent can cut a wait short.
    /// </summary>
    [SerializeField]
    private float
        _chgInterval = 10f;

    [SerializeField]
    private UILabel _friendpointValue
        ;

    [SerializeField]
    private GameObject
              _detailWindowPref
            , _shortageWindowPref
            ;

    /// <summary>
    /// The two views that ChangeContent cross-fades between.
    /// </summary>
    [SerializeField, Header("ガチャトップ <=> キャラ紹介")]
    private GameObject
        _topContent
        , _charaContent
        ;
    /// <summary>
    /// Set to _topContent in Awake. ChangeContent fades this view out and uses its TweenAlpha
    /// duration as the delay before the other view fades in.
    /// </summary>
    private GameObject
        _currentContent
        ;
    [SerializeField, Header("ローカライズ用")]
    private UILabel
        _btnLabel_1
        , _btnLabel_10
        , _detailLabel
        ;
    /// <summary>
    /// _btnObj_10 serves two layouts: the ten-pull button for Rare and Friend, and the only step
    /// button for Stepup. SetBtnPos moves it between the two positions.
    /// </summary>
    [SerializeField, Header("ガチャトップに必要なものども")]
    private GameObject
        _btnObj_1
        , _btnObj_10
        ;
    [SerializeField]
    private UISprite
        _btnIcon_1
        , _btnIcon_10
        ;
    [SerializeField]
    private UILabel
        _btnValue_1
        , _btnValue_10
        ;
    [SerializeField]
    private UITexture
        _mainTexture
        , _textTexture;
    [SerializeField]
    private UILabel
        _commentLabel
        ;
    /// <summary>
    /// Shown only for step-up gachas, where _stepsLabel shows the user's next step.
    /// </summary>
    [SerializeField]
    private GameObject _steps;
    [SerializeField]
    private UILabel _stepsLabel;

    [SerializeField, Header("キャラ詳細に必要なものども")]
    private UITexture _charaTexture;
    [SerializeField]
    private UISprite
        _rarityIcon
        , _attribute;
    [SerializeField]
    private UILabel
        _charaName_Jp
        , _charaName_En
        , _specialName
        , _specialEff;
    [SerializeField]
    private UISprite _skillIcon;
    [SerializeField]
    private UILabel
        _skillName
        , _skillEff;


    private readonly string SPRNAME_DIAICON = "icon_diamond";
    private readonly string SPRNAME_FPICON = "icon_friendcoin";
    /// <summary>
    /// Prefix for rarity sprite names. UpdateCharaContent appends the rare id as two digits, so
    /// rare id 3 gives rare_txt_03.
    /// </summary>
    private readonly string SPRNAME_RARE = "rare_txt_";
    /// <summary>
    /// Local X values that SetBtnPos gives _btnObj_10 for the normal layout and the step-up layout.
    /// </summary>
    private readonly float POSX_BTN10_NML = 19f;
    private readonly float POSX_BTN10_STP = -117f;

    /// <summary>
    /// Master entry of the selected banner, set by UpdateTopContent. CrChangeContent, the button
    /// handlers and ApiGachaPlay all read it.
    /// </summary>
    private ApiDef.m_gachaData _currentMGacha;
    //アセット参照用ディクショナリ
    private Dictionary<string, Object> _assetDic;

    //チュートリアル用
    [SerializeField, Header("チュートリアル関連(9811)")]
    private GameObject _objUIRoot;
    /// <summary>
    /// Each tutorial prefab is passed, with its matching scene object, to the story starter in
    /// CrCtrlStory9811 or CrCtrlStory9812.
    /// </summary>
    [SerializeField]
    private GameObject _pref9811;
    [SerializeField]
    private GameObject _obj9811;
    [SerializeField, Header("チュートリアル関連(9812)")]
    private GameObject _pref9812;
    [SerializeField]
    private GameObject _obj9812;

    /// <summary>
    /// Countdown shared by every wait in CrChangeContent. OnNextContent sets it to zero, so the
    /// running wait ends on the next frame.
    /// </summary>
    private float _waitSec;
    /// <summary>
    /// _crChangeCnt is the CrChangeContent loop and _crDelayAct is the pending fade-in from
    /// ChangeContent. Both are stopped before a new banner loop starts and when a pull succeeds, so
    /// an old fade cannot land on new content.
    /// </summary>
    private Coroutine _crChangeCnt
        , _crDelayAct;

    /// <summary>
    /// Set by the pull handlers just before the confirm dialog opens. UnloadDirection runs it once
    /// and clears it, which re-enables UI events after the direction.
    /// </summary>
    private System.Action _finishDirectionAct;

    /// ガチャ種別
    public ApiDef.eGachaType CurrentGachaType { get { return _currentMGacha.type; } }


    void Awake()
    {
        _root = GameObject.FindGameObjectWithTag("UIRoot");

        // Done in Awake so ChangeContent has a view to fade even before Start's UpdateTopContent
        // runs.
        _currentContent = _topContent;

    }

    void Start()
    {
        // UI events start out accepted. The handlers below raise the flag while dialogs or API
        // calls are pending.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

        // A plain int, compared below with each entry's type cast to int.
        int bannerIndex = AnalyzeParam(); //ガチャ種別区分

        //画面を動的に作成していく
        GameObject bnnr = null;
		// Stays 0, the first banner, if no type matches. If several entries match, the last one
		// wins because the loop keeps overwriting it.
		int selectBannerIndex = 0;
        for (int i = 0; i < DataGacha.Data.GachaList.Count; i++)
        {
			// An entry with no steps logs an error and returns from Start. Later banners, the top
			// content, the labels and the tutorial check are then all skipped.
			if( DataGacha.Data.GachaList[i].steps.Count == 0 )
			{
				LanritecDebug.LogError( "ガチャデータが空(id:" + DataGacha.Data.GachaList[i].id + ")", _tagLog ); 
                return;
			}

            bnnr = NGUITools.AddChild(_bannerGridObj, _bannerItemPref);
            bnnr.GetComponent<UIGachaBanner>().Init
                (
                DataGacha.Data.GachaList[i].id, 
                this
                ) ;

            // 指定されたガチャ種別と一致するバナーを選択する
            if( bannerIndex == (int)DataGacha.Data.GachaList[i].type )
            {
                selectBannerIndex = i;
            }
        }
        // The custom comparator is attached only after all the children exist.
        _bannerGridObj.GetComponent<UIGrid>().onCustomSort = SortGrid;
        _bannerGridObj.transform.parent.GetComponent<UIScrollView>().ResetPosition();

        // Child index selectBannerIndex is taken to match the GachaList index recorded in the
        // loop.
        UpdateTopContent(_bannerGridObj.transform.GetChild(selectBannerIndex).GetComponent<UIGachaBanner>().GachaID);

        _btnLabel_1.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText1);
        _btnLabel_10.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText2);
        _detailLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText3);
        // The #,0 format adds group separators, e.g. 12345 becomes 12,345 under a culture that
        // uses commas.
        _friendpointValue.text = DataUserInfo.Data.GetFriendPointNum().ToString("#,0");

        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Gacha)
        {
            StoryBase.SetUIObjectParent(_objUIRoot);
            StartCoroutine(CrCtrlStory9811());
        }
    }
    /// <summary>
    /// Comparator for the banner grid. Stepup banners come first, latest start first; then Rare,
    /// then Friend, each with higher ids first. A negative result places a before b.
    /// </summary>
    public int SortGrid(Transform a, Transform b)
    {
        #region マスタ表記順に合わせる
        int ret = 0;
        int idA = a.GetComponent<UIGachaBanner>().GachaID;
        int idB = b.GetComponent<UIGachaBanner>().GachaID;

        ApiDef.m_gachaData ma = DataGacha.Data.GachaList.Find(x => x.id == idA);
        ApiDef.m_gachaData mb = DataGacha.Data.GachaList.Find(x => x.id == idB);

        switch (ma.type)
        {
            case ApiDef.eGachaType.Stepup:
                if (mb.type == ApiDef.eGachaType.Stepup)
                {
                    // The reversed comparison puts the later start first. For starts of 200 for a
                    // and 100 for b, 100.CompareTo(200) is -1, so a comes first.
                    ret = mb.start.CompareTo(ma.start);
                }
                else
                {
                    ret = -1;
                }
                break;
            // A Rare banner compared with a Tutorial banner matches no inner case, so ret stays 0.
            case ApiDef.eGachaType.Rare:
                switch (mb.type)
                {
                    case ApiDef.eGachaType.Stepup:
                        ret = 1;
                        break;
                    case ApiDef.eGachaType.Rare:
                        // Higher id first: with a = 5 and b = 8, 8.CompareTo(5) is 1, so b sorts
                        // ahead.
                        ret = idB.CompareTo(idA);
                        break;
                    case ApiDef.eGachaType.Friend:
                        ret = -1;
                        break;
                }
                break;
            case ApiDef.eGachaType.Friend:
                switch (mb.type)
                {
                    case ApiDef.eGachaType.Stepup:
                    case ApiDef.eGachaType.Rare:
                        ret = 1;
                        break;
                    case ApiDef.eGachaType.Friend:
                        ret = idB.CompareTo(idA);
                        break;
                }
                break;
            case ApiDef.eGachaType.Tutorial:
                ret = 0; // 1つなので判定は無い
                break;

        }
        #endregion

        return ret;
    }

    #region コルーチン

    /// <summary>
    /// チュートリアル関連(9811)用介入コルーチン
    /// </summary>
    private IEnumerator CrCtrlStory9811()
    {
        // UI events stay blocked while game-wide operation is prohibited, checked once per frame.
        // They are reopened before the story starts.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        while (GameManager.OperationProhibition)
        {
            yield return null;
        }
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

        List<GameObject> enable = new List<GameObject>();
        enable.Add(_obj9811);
        // Started on GameManager's instance, so the story coroutine's lifetime is tied to that
        // object rather than to this screen. The yield waits for it to finish.
        yield return GameManager.Instance.StartCoroutine(
            StoryBase.CrStartStory(9811, enable, _obj9811, _pref9811));
    }

    /// <summary>
    /// チュートリアル関連(9812)用介入コルーチン
    /// </summary>
    private IEnumerator CrCtrlStory9812()
    {
        // Same sequence as CrCtrlStory9811 but with the 9812 objects. UnloadDirection starts it
        // after a pull made during the tutorial.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
        while (GameManager.OperationProhibition)
        {
            yield return null;
        }
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

        List<GameObject> enable = new List<GameObject>();
        enable.Add(_obj9812);
        yield return GameManager.Instance.StartCoroutine(
            StoryBase.CrStartStory(9812, enable, _obj9812, _pref9812));
    }
    #endregion コルーチン

    #region スタート時引数

    /// <summary>
    /// 受領した引数からガチャ種別を判定
    /// </summary>
    private int AnalyzeParam()
    {
        GameMgrSceneStack.SceneData sd = GameManager.SceneData;

        bool isStepup = DataGacha.Data.GachaList.Exists(x => x.type == ApiDef.eGachaType.Stepup);

        // With no parameter, the default is 3 if any Stepup gacha exists and 1 otherwise.
        int gachaType = isStepup ? 3 : 1; //ステップアップがあればそちらを優先

       
        // Only the first scene parameter counts, matched case-insensitively through ToUpper. An
        // unrecognised string keeps the default.
        if (sd != null && sd.Param != null && sd.Param.Length != 0)
        {
            switch (sd.Param[0].ToUpper())
            {
                case "FRIEND":
                    gachaType = 2; //友情Poイベント
                    break;
                case "RARE":
                    gachaType = 1; //限定ユニット
                    break;
                case "STEPUP":
                    gachaType = 3; //ステップアップ
                    break;
                case "TUTORIAL":
                    gachaType = 4; //TP不足(初期ガチャ)
                    break;
            }
        }
        
        // The tutorial state overrides any parameter.
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Gacha)
        {
            gachaType = 4;
        }

        return gachaType;
    }
    #endregion スタート時引数

    #region Update

    void Update()
    {
        // The back key pops the scene stack only when no scene load is running and the direction
        // subscene is not active. UI events are then blocked so no button acts during the
        // transition.
        if (MetaSceneManager.SyvoraUIEvtMgr.CheckPressBackkey() && !LanritecSceneManager.Instance.IsLoading)
        {
            if (LanritecSceneManager.Instance.GetActiveScene().name != SUBSCN_NAME)
            {
                GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop);
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
            }
        }
    }

    /// <summary>コンテンツ変更</summary>
    /// <param name="charaID">キャラ詳細をアレする場合はキャラID</param>
    private void ChangeContent(int charaID)
    {
        // Fades the current view and both textures out over 0.5 s. After the current view's tween
        // duration, it either fills and fades in the character view or fades the top view back in.
        // In the top case the main texture fades back in at once.
        TweenAlpha.Begin(_currentContent, 0.5f, 0f);
        TweenAlpha.Begin(_charaTexture.gameObject, 0.5f, 0f);
        TweenAlpha.Begin(_mainTexture.gameObject, 0.5f, 0f);

        // Cancelling the previous delayed fade-in stops an older callback from fading in a view
        // after a newer switch.
        if (_crDelayAct != null) StopCoroutine(_crDelayAct);

        if (charaID != 0)
        {
            // The delay is read from the tween Begin just configured, so it is 0.5 s.
            _crDelayAct = StartCoroutine(LanritecUtil.Instance.DelayAction(_currentContent.GetComponent<TweenAlpha>().duration,
                () =>
            {
                UpdateCharaContent(charaID);
                TweenAlpha.Begin(_charaContent, 0.5f, 1f);
                TweenAlpha.Begin(_charaTexture.gameObject, 0.5f, 1f);
            }));
            // _currentContent switches at once, not after the delay, so a later call fades out the
            // view that is about to appear.
            _currentContent = _charaContent;
        }
        else
        {
            _crDelayAct = StartCoroutine(LanritecUtil.Instance.DelayAction(_currentContent.GetComponent<TweenAlpha>().duration,
                () =>
            {
                TweenAlpha.Begin(_topContent, 0.5f, 1f);
            }));
            TweenAlpha.Begin(_mainTexture.gameObject, 0.5f, 1f);
            _currentContent = _topContent;
        }
    }

    /// <summary>キャラ差し替えモーション</summary>
    IEnumerator CrChangeContent()
    {
        // Step-up gachas show the items of the user's next step; e.g. next step 3 reads steps[2].
        // A next step of 0, or any other gacha type, uses steps[0].
        int index = 0;
        if (_currentMGacha.type == ApiDef.eGachaType.Stepup && _currentMGacha.user_steps.next.step > 0)
        {
            index = _currentMGacha.user_steps.next.step - 1;
        }

        // isPickUp is never reset once true, so with at least one pickup item the cycle repeats
        // until the coroutine is stopped. With none, the coroutine ends after one pass.
        bool isPickUp = false;
        do
        {
            foreach (ApiDef.m_gacha_itemData item in _currentMGacha.steps[index].items)
            {
                // For each pickup item: wait, load the character's asset bundle, then switch to
                // its detail view.
                if (item.pickup == 1)
                {
                    _waitSec = _chgInterval;
                    while (_waitSec > 0f)
                    {
                        _waitSec -= Time.deltaTime;
                        yield return null;
                    }
                    yield return ABLoaderCharaGacha.CrLoadAssetBundle(item.item_id);
                    ChangeContent(item.item_id);
                    isPickUp = true;
                }
            }
            // After the last pickup item, wait once more and fade back to the top view before the
            // next cycle.
            if (isPickUp)
            {
                _waitSec = _chgInterval;
                while (_waitSec > 0)
                {
                    _waitSec -= Time.deltaTime;
                    yield return null;
                }
                ChangeContent(0);
            }
        }
        while (isPickUp);
    }
    public void OnNextContent()
    {
        // Setting _waitSec to zero ends CrChangeContent's current wait on its next frame, skipping
        // ahead to the next swap.
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

        _waitSec = 0f;
    }
    
    /// <summary>トップ画面の表記に更新</summary>
    /// <param name="gachaId">連動したガチャのマスタID</param>
    public void UpdateTopContent (int gachaId)
    {
        // An unknown id leaves _currentMGacha null and returns before any view, coroutine or
        // texture is touched.
        _currentMGacha = DataGacha.Data.GachaList.Find(x => x.id == gachaId);
        if (_currentMGacha == null)
        {
            LanritecDebug.LogError("ガチャID不正:" + gachaId,_tagLog);
            return;
        }

        _currentContent = _topContent;
        // Zero-duration tweens instantly show the top view and main texture and hide the character
        // view, so a banner switch never starts mid-fade.
        TweenAlpha.Begin(_charaContent, 0f, 0f);
        TweenAlpha.Begin(_charaTexture.gameObject, 0f, 0f);
        TweenAlpha.Begin(_topContent, 0f, 1f);
        TweenAlpha.Begin(_mainTexture.gameObject, 0f, 1f);

        // The delayed fade-in is stopped only when a banner loop already exists. Stopping both
        // keeps the old loop's pending swaps off the new banner.
        if (_crChangeCnt != null)
        {
            StopCoroutine(_crChangeCnt);
            if (_crDelayAct != null) StopCoroutine(_crDelayAct);
        }

        // The loop runs synchronously up to its first wait, and for a gacha without pickup items
        // it finishes right here.
        _crChangeCnt = StartCoroutine
            (
            CrChangeContent()
            );

        //アセットバンドルからテクスチャを取得
        _assetDic = ABLoaderGacha.GetAssetDicTop(gachaId);
        // The asset dictionary must contain main.png and text.png; the indexer throws on a missing
        // key.
        _mainTexture.mainTexture = _assetDic["main.png"] as Texture;
        _textTexture.mainTexture = _assetDic["text.png"] as Texture;

        _mainTexture.MakePixelPerfect();
        _textTexture.MakePixelPerfect();

        // Tutorial gachas share the Rare button layout.
        switch (_currentMGacha.type)
        {
            case ApiDef.eGachaType.Rare:
                UpdateUI_Rare();
                break;
            case ApiDef.eGachaType.Friend:
                UpdateUI_Friend();
                break;
            case ApiDef.eGachaType.Stepup:
                UpdateUI_StepUp();
                break;
            case ApiDef.eGachaType.Tutorial:
                UpdateUI_Rare();
                break;
        }

        _commentLabel.text = LocalizeText.GetLocalizeText(eLocalizeText.LocGachaDescription, _currentMGacha.id);
    }
    
    /// <summary>キャラ詳細に更新</summary>
    /// <param name="charaId">更新先のキャラID</param>
    public void UpdateCharaContent(int charaId)
    {
        // An unknown character id leaves the detail view unchanged.
        DataMaster.Char mChar = DataMaster.GetCharaInfo(charaId);
        if (mChar == null) return;

        _charaTexture.mainTexture = ABLoaderCharaGacha.GetCharaTexture(charaId);
        _charaTexture.MakePixelPerfect();

        _rarityIcon.spriteName = SPRNAME_RARE + mChar.m_rare_id.ToString("00");
        _rarityIcon.MakePixelPerfect();
        // The attribute id indexes the sprite name table directly.
        _attribute.spriteName = Define.UI_SPRNAME_ATTRIBUTE[mChar.m_attribute_id];

        _charaName_Jp.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp, charaId);
        _charaName_En.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_en, charaId);

        _specialName.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocSpAttackName, charaId);
        // The special attack text uses the first sp_attack_type and that ability's maximum x, y, z
        // and w values.
        _specialEff.text = LocalizeText.GetAbilityDesc(
                mChar.sp_attack_type[0],
                DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).x_max,
                DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).y_max,
                DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).z_max,
                DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).w_max);

        // Only the first skill is shown. skill_max_level is passed in both level positions, so the
        // effect text is built from that level's values.
        int mSkillId = mChar.skill[0];
        DataCommon.Data.SetIcon_Skill(ref _skillIcon, mSkillId, ApiDef.eSkillMaster.Active);
        _skillName.text = LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, mSkillId);
        DataMaster.SkillActive skillInfo = DataMaster.GetActiveSkillInfo(mSkillId);
        DataMaster.Ability abilityInfo = DataMaster.GetAbilityInfo(skillInfo.method_param_1);
        ApiDef.LerpActiveSkill lerpInfo = ApiDef.LerpActiveSkillLevel(abilityInfo.id, skillInfo.skill_max_level, skillInfo.skill_max_level);
        _skillEff.text = LocalizeText.GetAbilityDesc(
            abilityInfo.id,
            lerpInfo.x,
            lerpInfo.y,
            lerpInfo.z,
            lerpInfo.w);
    }
    /// <summary>
    /// Diamond costs. The single button shows steps[0]'s cost, and the ten button shows steps[1]'s
    /// when a second step exists; otherwise it is hidden.
    /// </summary>
    private void UpdateUI_Rare()
    {
        _btnIcon_1.spriteName = _btnIcon_10.spriteName = SPRNAME_DIAICON;
        _btnObj_1.SetActive(true);
        _btnObj_10.SetActive(true);

        _steps.SetActive(false);
        _stepsLabel.text = string.Empty;

        _btnValue_1.text = _currentMGacha.steps[0].details.num.ToString();
        // Positioned before the early return, so the hidden button is already in place if a later
        // banner shows it.
        SetBtnPos(false);
        if (_currentMGacha.steps.Count == 1)
        {
            _btnObj_10.SetActive(false);
            return;
        }
        _btnObj_10.GetComponent<LanritecUIButton>().isEnabled = true;
        _btnValue_10.text = _currentMGacha.steps[1].details.num.ToString();
    }

    /// <summary>
    /// Same layout as Rare but with friend coin icons. It needs at least two steps, since steps[1]
    /// is read with no count check.
    /// </summary>
    private void UpdateUI_Friend()
    {
        _btnIcon_1.spriteName = _btnIcon_10.spriteName = SPRNAME_FPICON;
        _btnObj_1.SetActive(true);
        _btnObj_10.SetActive(true);

        _steps.SetActive(false);
        _stepsLabel.text = string.Empty;

        _btnValue_1.text = _currentMGacha.steps[0].details.num.ToString();
        _btnObj_10.GetComponent<LanritecUIButton>().isEnabled = true;
        _btnValue_10.text = _currentMGacha.steps[1].details.num.ToString();
        SetBtnPos(false);
    }
    /// <summary>
    /// Only the step button remains, at the step-up X position. It shows the cost of the user's
    /// next step, and a next step of 0 hides it.
    /// </summary>
    private void UpdateUI_StepUp()
    {
        _btnIcon_1.spriteName = _btnIcon_10.spriteName = SPRNAME_DIAICON;
        _btnObj_1.SetActive(false);

        _steps.SetActive(true);

        SetBtnPos(true);

        int maxStep = 0;
        for (int i = 0; i < _currentMGacha.steps.Count; i++)
        {
            if (_currentMGacha.steps[i].step < maxStep)
            {
                break;
            }
            
            maxStep = _currentMGacha.steps[i].step;
        }

        // With a next step of 0, the button is hidden and _stepsLabel keeps the empty text from
        // earlier calls or its prior value.
        if (_currentMGacha.user_steps.next.step == 0)
        {
            _btnObj_10.SetActive(false);
            return;
        }

        _btnObj_10.SetActive(true);

        // The cost comes from the entry whose step number equals the user's next step, not from a
        // list index; e.g. next step 2 finds the entry with step == 2.
        ApiDef.m_gacha_stepData mGachaStep = _currentMGacha.steps.Find(x => x.step == _currentMGacha.user_steps.next.step);
        if (mGachaStep == null)
        {
            LanritecDebug.LogError("ガチャステップ数不正:" + _currentMGacha.user_steps.next.step,_tagLog);
            return;
        }

        _btnValue_10.text = mGachaStep.details.num.ToString();
        _stepsLabel.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocGachaDetail, _currentMGacha.user_steps.next.step);
    }

    #endregion Update

    /// <summary>ガチャ10回目アイコンのX座標変更</summary>
    /// <param name="isStp">ステップアップの場合のみtrue</param>
    private void SetBtnPos(bool isStp)
    {
        // Only X changes; Y and Z of the local position are kept.
        Vector3 pos = _btnObj_10.transform.localPosition;

        if (isStp)
        {
            pos.x = POSX_BTN10_STP;
        }
        else
        {
            pos.x = POSX_BTN10_NML;
        }

        _btnObj_10.transform.localPosition = pos;
    }

    #region ボタン系
    public void OnPushItemDetail()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

        int step;
        // Chooses which step's items the detail window lists. It is 0 for single-tier gachas. For
        // step-up it is the next step minus one, clamped so next step 0 gives 0; e.g. next step 3
        // gives index 2.
        switch (_currentMGacha.type)
        {
            case ApiDef.eGachaType.Rare:
            case ApiDef.eGachaType.Friend:
            case ApiDef.eGachaType.Tutorial: // DOC-17 仕様より
                step = 0;
                break;
            case ApiDef.eGachaType.Stepup:
                step = Mathf.Max(0, _currentMGacha.user_steps.next.step - 1);
                break;
            default:
                LanritecDebug.LogError("想定外の値",_tagLog);
            return;
        }

        // An index past the end of the step list logs an error and opens nothing.
        if (_currentMGacha.steps.Count <= step)
        {
            LanritecDebug.LogError("ステップ数オーバー",_tagLog);
            return;
        }

        GameObject detailWindow = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), _detailWindowPref);
        detailWindow.GetComponent<UIGachaDetailWindow>().StepData = _currentMGacha.steps[step];
        // Any nonzero pickup value counts as a pickup gacha.
        detailWindow.GetComponent<UIGachaDetailWindow>().IsPickUp = _currentMGacha.pickup == 0 ? false : true;
        detailWindow.GetComponent<UIGachaDetailWindow>()._GachaType = _currentMGacha.type;
    }
    public void OnPushGacha_1()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

        //通知中ならタップに反応する
        if(!StoryBase.IsWaitTrigger)
        {
            // While the story is not waiting for a trigger, a tap only releases the story message
            // and no pull happens.
            StoryBase.MessageRelease();
            return;
        }

        UIHomeManager.TutorialSkip();

        // Friend gachas are paid with friend points; all other types with diamonds.
        if (_currentMGacha.type == ApiDef.eGachaType.Friend)
        {
            // The check is inclusive: exactly the cost is enough, e.g. 200 points against a cost
            // of 200 passes.
            if (DataUserInfo.Data.GetFriendPointNum() >= _currentMGacha.steps[0].details.num)
            {
                // Events stay blocked while the dialog is open. Cancel reopens them directly;
                // confirm leaves them blocked until UnloadDirection runs _finishDirectionAct.
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
                _finishDirectionAct = () =>
                {
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                };

                CommonDialogManager.Instance.ShowConfirmDialog(_root.gameObject, CommonDialogManager.eConfirmType.UseFp, LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText6, 1),
                    _currentMGacha.steps[0].details.num
                    , () =>
                {
                    // The pull coroutine runs on this component, so it stops if this object is
                    // destroyed.
                    StartCoroutine(PlayGacha(_currentMGacha.steps[0].details.id));
                }
                ,() =>
                {
                    //= キャンセル時 ===========
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                });
            }
            else
            {
                ShortageItems(_currentMGacha.steps[0].details);
            }
        }
        else
        {
            if (DataUserInfo.Data.GetDiaNum() >= _currentMGacha.steps[0].details.num)
            {
                // The popup flag passed to the confirm dialog is turned off during the tutorial
                // pull.
                bool isUseSAPopup = true;
                if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Gacha)
                {
                    isUseSAPopup = false;
                }
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
                _finishDirectionAct = () =>
                {
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                };

                CommonDialogManager.Instance.ShowConfirmDialog(_root.gameObject, CommonDialogManager.eConfirmType.UseDia, LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText7, 1),
                    _currentMGacha.steps[0].details.num
                    , () =>
                {
                    StartCoroutine(PlayGacha(_currentMGacha.steps[0].details.id));
                }
                , () =>
                {
                    //= キャンセル時 ===========
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                }
                ,isUseSAPopup
                ,true);
            }
            else
            {
                ShortageItems(_currentMGacha.steps[0].details);
            }
        }
    }

    public void OnPushGacha_10()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false)) return;

        // Friend and Rare gachas take the ten-pull cost from steps[1].
        int step = 1;
        if (_currentMGacha.type == ApiDef.eGachaType.Friend)
        {
            if (DataUserInfo.Data.GetFriendPointNum() >= _currentMGacha.steps[step].details.num)
            {
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
                _finishDirectionAct = () =>
                {
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                };

                CommonDialogManager.Instance.ShowConfirmDialog(_root.gameObject, CommonDialogManager.eConfirmType.UseFp, LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText6, 10),
                   _currentMGacha.steps[step].details.num
                    , () =>
                {
                    StartCoroutine(PlayGacha(_currentMGacha.steps[step].details.id));
                }
                ,() =>
                {
                    //= キャンセル時 ===========
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                });
            }
            else
            {
                ShortageItems( _currentMGacha.steps[step].details);
            }
        }
        else
        {
            // UpdateUI_StepUp hides this button when the next step is 0, so through the button the
            // index is at least 0. It indexes by position, while UpdateUI_StepUp finds by step
            // number; the two agree when steps are stored in order from step 1.
            if (_currentMGacha.type == ApiDef.eGachaType.Stepup)
            {
                // MsrChg - ステップアップガチャ一回目入場時の確認を飛ばす
                step = _currentMGacha.user_steps.next.step - 1;
            }
            
            if (DataUserInfo.Data.GetDiaNum() >= _currentMGacha.steps[step].details.num)
            {
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
                _finishDirectionAct = () =>
                {
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                };

                CommonDialogManager.Instance.ShowConfirmDialog(_root.gameObject, CommonDialogManager.eConfirmType.UseDia, LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText7, 10), _currentMGacha.steps[step].details.num
                    , () =>
                {
                    StartCoroutine(PlayGacha(_currentMGacha.steps[step].details.id));
                }
                ,() =>
                {
                    //= キャンセル時 ===========
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                }
                ,true
                ,true
                );
            }
            else
            {
                ShortageItems( _currentMGacha.steps[step].details);
            }
        }
    }

    #endregion ボタン系

    #region その他処理

    /// <summary>
    /// Friend shortages open the shop shortage prefab with the item, current points and needed
    /// amount. Diamond shortages use the common shortage dialog. UI events are reopened in both
    /// cases.
    /// </summary>
    private void ShortageItems(ApiDef.m_gacha_detailData detail)
    {
        if (_currentMGacha.type == ApiDef.eGachaType.Friend)
        {
            NGUITools.AddChild(_root, _shortageWindowPref).GetComponent<UIShopShortageDialog>().SetParam(detail.item_type_id,
                detail.item_id, DataUserInfo.Data.GetFriendPointNum(), detail.num);
        }
        else
        {
            CommonDialogManager.Instance.ShowShortageDialog(_root, detail.num);
        }

        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
    }

    #endregion その他処理

    #region アセットバンドル関連

    /// <summary>演出専用アセットの解放</summary>
    public void UnloadDirection()
    {
        // Releases the spine and voice bundle groups and the card dictionary that ApiGachaPlay
        // loaded for the rewards.
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.SpineChar);
        LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.CharSeVo);
        ABLoaderCharaCard.ReleaseDic();

        // The subscene is unloaded only when no scene load is in progress; otherwise only unused
        // assets are freed.
        if (!LanritecSceneManager.Instance.IsLoading)
        {
            LanritecSceneManager.Instance.UnLoadSubScene(SUBSCN_NAME,true);
        }
        else
        {
            Resources.UnloadUnusedAssets();
        }

        // Rebuilds the top view from the current GachaList entry, which refreshes the button costs
        // and restarts the pickup loop that ApiGachaPlay stopped.
        UpdateTopContent(_currentMGacha.id);

        // The post-direction action runs at most once, because it is cleared right after.
        if (_finishDirectionAct != null) _finishDirectionAct();
        _finishDirectionAct = null;

        // During the tutorial, the follow-up story starts after the direction.
        if (DataUserInfo.Data.Tutorial.progress == Define.eTutorial.Gacha)
        {
            StoryBase.SetUIObjectParent(_objUIRoot);
            StartCoroutine(CrCtrlStory9812());
        }
    }
    #endregion アセットバンドル関連

    #region ガチャAPI

    public IEnumerator PlayGacha(int gachaID)
    {
        // Shows the connecting indicator before the API call. ApiGachaPlay hides it on both
        // success and error.
        Loading.StartConnecting(false);

        yield return ApiGachaPlay(gachaID);
    }

    IEnumerator ApiGachaPlay(int id)
    {
        // The API coroutine is kept in cr so that, once it finishes, its last yielded value in
        // cr.Current can be cast to the response.
        IEnumerator cr = Api_15002_GachaPlay.CrApiComm(id, _currentMGacha);
        yield return StartCoroutine(cr);

        // The BGM download runs before the response is checked, on success and on error alike.
        yield return StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_032));

        LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
        eLocTextNum textNum = eLocTextNum.GachaPlayErr1;
        // HandlingCode 0 is success. Each known error code selects a localized message; an unknown
        // code logs and keeps GachaPlayErr1.
        switch (res.HandlingCode)
        {
            case 0:
                VoiceController.Instance.ClearVoiceData();

                //バンドル取得
                bool isFreshman = false; //生徒自動取得判定フラグ
                // Rewards are handled in order, each bundle loaded before the next. Type 101
                // rewards are also registered through AddFreshman and get spine and voice data;
                // type 100 rewards get only the card bundle.
                for (int i = 0; i < DataGacha.Data.Rewards.Count; i++)
                {
                    if (DataGacha.Data.Rewards[i].Item_type_id == 101)
                    {
                        DataStudent.Instance.AddFreshman(DataGacha.Data.Rewards[i].Item_id);
                        isFreshman = true;

                        yield return ABLoaderCharaCard.CrLoadAssetBundle(DataGacha.Data.Rewards[i].Item_id);

                        // The bundle name pads the id to five digits, e.g. id 123 gives
                        // spine_00123.
                        yield return LanritecAssetBundleLoader.Instance.StartCoroutine(
                            LanritecAssetBundleLoader.CrLoadAssetBundle(
                                string.Format("spine_{0:00000}", DataGacha.Data.Rewards[i].Item_id)
                                , InterfaceABCache.eGroup.SpineChar));

                        //ボイス取得
                        string csvFileName = DataMaster.mChar.Find(c => c.id == DataGacha.Data.Rewards[i].Item_id).core_voice_name;
                        // A character with no voice file name skips the voice download and setup
                        // but keeps the bundles already loaded.
                        if (csvFileName == null) continue;
                        if (csvFileName == string.Empty) continue;


                        yield return StartCoroutine(SoundUtil.CrSoundDownload(
                            csvFileName
                            , InterfaceABCache.eGroup.CharSeVo));

                        VoiceController.Instance.InitVoiceData(DataGacha.Data.Rewards[i].Item_id);
                        VoiceController.Instance.SetVoiceData(DataGacha.Data.Rewards[i].Item_id , csvFileName);
                    }
                    else if (DataGacha.Data.Rewards[i].Item_type_id == 100)
                    {
                        yield return ABLoaderCharaCard.CrLoadAssetBundle(DataGacha.Data.Rewards[i].Item_id);
                    }
                }
                //フレッシュマン自動取得を保存
                if (isFreshman) PlayerPrefs.Save();

                //演出
                Scene scn = SceneManager.GetSceneByName(SUBSCN_NAME);
                // The direction subscene is loaded only if it is not already loaded, checking
                // every frame until the load finishes.
                if (!scn.isLoaded)
                {
                    LanritecSceneManager.Instance.LoadSubScene(SUBSCN_NAME, true, true);
                    while (LanritecSceneManager.Instance.IsLoading)
                    {
                        yield return null;
                    }
                }
                // Friend points are redrawn after a successful pull, since the pull may have spent
                // them.
                _friendpointValue.text = DataUserInfo.Data.GetFriendPointNum().ToString("#,0");
                Loading.FinishConnecting();

                // バナーエフェクトキャンセル
                if (_crChangeCnt != null)
                {
                    // Stops the banner loop and any delayed fade so they cannot swap content
                    // during the direction. Both handles are nulled, so the next UpdateTopContent
                    // starts fresh.
                    StopCoroutine(_crChangeCnt);
                    if (_crDelayAct != null) StopCoroutine(_crDelayAct);
                }
                _crChangeCnt = null;
                _crDelayAct = null;
                // Success returns here and skips the error dialog below.
                yield break;
            case 15002001:
                textNum = eLocTextNum.GachaPlayErr1;
                break;
            case 15002002:
                textNum = eLocTextNum.GachaPlayErr1;
                break;
            case 15002003:
                textNum = eLocTextNum.GachaPlayErr3;
                break;
            case 15002004:
                textNum = eLocTextNum.GachaPlayErr4;
                break;
            case 15002005:
                textNum = eLocTextNum.GachaPlayErr5;
                break;
            case 15002006:
                textNum = eLocTextNum.GachaPlayErr6;
                break;
            case 15002007:
                textNum = eLocTextNum.GachaPlayErr7;
                break;
            case 15002008:
                textNum = eLocTextNum.GachaPlayErr8;
                break;
            case 15002009:
                textNum = eLocTextNum.GachaPlayErr9;
                break;
            default:
                LanritecDebug.LogError("APIのエラーハンドリングが無い",_tagLog);
                break;
        }

        // On an error, the indicator is hidden first, then the OK error dialog is awaited.
        Loading.FinishConnecting();

        yield return StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_root.gameObject
            , CommonDialogManager.eTitleKind.Error
            , LocalizeText.GetLocalizeTextFormat(textNum)));

    }
    #endregion ガチャAPI
}
