/*
 * Popup that lets the player feed level-up items to one skill and previews the resulting level,
 * experience and coin cost before sending the request. Init stores the skill, its slot and the
 * parent content, and resolves the main or sub type that GetMaxLv depends on, so it must run
 * before SetParam, which InitWindow also calls. SetParam rebuilds the item grid with one parts
 * child per eligible owned item. Each part calls AddItem or SubItem once per unit with its
 * experience value, shifting the shared preview fields _relExpCurrent, _relExpNext, _tmpLevel,
 * _relExtTotal and _useCoin. OnPushBtn collects the counts from the grid children and hands them
 * to the skill content, whose callback reloads the skill and runs SetParam again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIChara_SkillUpPopup : SnkpPopWindow
{
    readonly string _tagLog = "UIChara_SkillUpPopup";
    readonly Color TEXTCOL_DEFAULT = Color.white;
    readonly Color TEXTCOL_YELLOW = new Color(1.00f, 0.93f, 0.20f);
    readonly string LEVEL_LABEL = "Lv.";
    /// <summary>
    /// Sprite-name prefixes for the level-up animation; LevelUpEffect picks one by skill type.
    /// </summary>
    private const string ef_act_name = "ef_lvup_skilldama_act_";
    private const string ef_psv_name = "ef_lvup_skilldama_psv_";

    [SerializeField]
    private UISprite _iconSprite;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UILabel _lvLabel;
    [SerializeField]
    private UILabel _expLabel;
    [SerializeField]
    private UILabel _reqExpLabel;
    [SerializeField]
    private UISlider _expBar;
    [SerializeField]
    private UISprite[] _star;
    [SerializeField]
    private UILabel _coinCost;
    [SerializeField]
    private GameObject _coinObj;
    [SerializeField]
    private GameObject _itemPref;
    [SerializeField]
    private GameObject _LevelUpPref;
    [SerializeField]
    private GameObject _LevelUpTarget;
    [SerializeField]
    private LanritecUIButton _upBtn;
    [SerializeField]
    private GameObject _grid;
    [SerializeField]
    private UIScrollView _scroll;

    [SerializeField]
    private SkillBox _skillBox;

    [SerializeField]
    private GameObject _gaugeFlashObj;

    [SerializeField]
    private UILabel _lvMax;

    [SerializeField]
    private UISpriteAnimation _tamaAnim;

    ApiDef.t_skillData _tSkill;
    int _skillSlot;
    UICharaContants_Skill _skillContent;

    Define.eSkillType _type;

    /// <summary>
    /// Preview state: _relExpCurrent is experience inside the previewed level, _relExpNext is that
    /// level's span, _tmpLevel is the previewed level, and _relExtTotal is the experience added by
    /// all selected items.
    /// </summary>
    int _relExpCurrent;
    int _relExpNext;
    int _tmpLevel;
    int _relExtTotal;

    /// <summary>
    /// Coin cost of the current selection; OnPushBtn treats 0 as nothing selected.
    /// </summary>
    int _useCoin;

    /// <summary>
    /// AddItem indexes entries 0 and 1, so _gaugeFlashObj needs at least two TweenAlpha components.
    /// </summary>
    TweenAlpha[] _gaugeFlash;

    eBtnState _btnState;

    /// <summary>
    /// Count of single item units added across all parts; crossing between 0 and 1 toggles the
    /// button and the label colour.
    /// </summary>
    int _useItemSum;

    public SyvoraUIEventMgr SyvoraUIEvtMgr { get { return _syvoraUIEventMgr; } }

    enum eBtnState
    {
        Enable,
        ItemShortage,
        MaxLevel
    }

    protected override void InitWindow()
    {
        SetParam();
    }

    public void Init(ApiDef.t_skillData skill, int skillSlot, UICharaContants_Skill skillCnt)
    {
        _tSkill = skill;
        _skillSlot = skillSlot;
        _skillContent = skillCnt;
        _useCoin = 0;
        // Slots up to 2 are main and later slots are sub, which selects the max-level column
        // GetMaxLv reads; for example slot 2 is Main and slot 3 is Sub.
        if (skillSlot <= 2)
            _type = Define.eSkillType.Main;
        else
            _type = Define.eSkillType.Sub;

        _gaugeFlash = _gaugeFlashObj.GetComponents<TweenAlpha>();
    }

    //シーン毎に毎フレーム生存し、動作を司るルーチン
    protected override void Update()
    {
        base.Update();
        // While the detail box from PushHoldIcon is shown, any left click hides it and lifts the
        // event rejection PushHoldIcon set.
        if (_skillBox.gameObject.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {
                _skillBox.gameObject.SetActive(false);
                _syvoraUIEventMgr.UIEventReject = false;
            }
        }
    }

    public ApiDef.t_skillData GetTSkill()
    {
        return _tSkill;
    }

    public int GetNowLv()
    {
        return _tSkill.Level;
    }

    /// <summary>
    /// The max level comes from the active or passive master row, using the sub-level column when
    /// the slot is a sub slot.
    /// </summary>
    public int GetMaxLv()
    {
        int maxLv = 0;
        if (_type == Define.eSkillType.Main)
        {
            if (_tSkill.Type == ApiDef.eSkillMaster.Active)
                maxLv = DataMaster.GetActiveSkillInfo(_tSkill.SkillId).skill_max_level;
            else
                maxLv = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId).max_level;
        }
        else
        {
            if (_tSkill.Type == ApiDef.eSkillMaster.Active)
                maxLv = DataMaster.GetActiveSkillInfo(_tSkill.SkillId).skill_max_sub_level;
            else
                maxLv = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId).max_sub_level;
        }
        return maxLv;
    }

    public void SetParam()
    {
        // SetParam itself only ends in ItemShortage or MaxLevel; AddItem turns the button on
        // directly when the first unit is added.
        _btnState = eBtnState.ItemShortage;
        int starCount = 0;

        if (_tSkill.Type == ApiDef.eSkillMaster.Passive)
        {
            _nameLabel.text = LocalizeText.GetLocalizeText(eLocalizeText.LocPassiveSkillName, _tSkill.SkillId);
            starCount = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId).stage;
        }
        else
        {
            _nameLabel.text = LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, _tSkill.SkillId);
            starCount = DataMaster.GetActiveSkillInfo(_tSkill.SkillId).stage;
        }

        // Shows as many stars as the skill's stage, for example stage 3 lights the first three
        // sprites.
        for (int i = 0; i < _star.Length; i++)
            _star[i].enabled = i < starCount;

        DataCommon.Data.SetIcon_Skill(ref _iconSprite, _tSkill.SkillId, _tSkill.Type);

        // Destroy only takes effect at frame end, so DetachChildren removes the old parts at once;
        // otherwise Reposition and the grid loop in OnPushBtn would still see them.
        foreach (Transform trans in _grid.transform)
            GameObject.Destroy(trans.gameObject);

        _grid.transform.DetachChildren();

        if (_tSkill.Level == GetMaxLv())
        {
            _btnState = eBtnState.MaxLevel;
            _lvLabel.text = "[FFF600]Lv.[FFFFFF]" + _tSkill.Level;

            // At max level the item list is still built, but every entry is grayed.
            SetItemList(true);
            _coinObj.SetActive(false);
        }
        else
        {
            // Both the next-level and current-level rows are needed; if either is missing the
            // method returns with labels and button state untouched.
            var skillInfo = DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tSkill.Level + 1);
            if (skillInfo == null)
                return;
            var skillInfoBase = DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tSkill.Level);
            if (skillInfoBase == null)
                return;

            _lvLabel.text = "[FFF600]" + LEVEL_LABEL + "[FFFFFF]" + skillInfoBase.level;
            _lvMax.enabled = false;

            // Experience is shown relative to the current level; for example, a base of 100, a
            // next threshold of 250 and skill exp 160 give 60/150 and a bar of 0.4.
            _relExpCurrent = _tSkill.exp - skillInfoBase.exp;
            _relExpNext = skillInfo.exp - skillInfoBase.exp;
            _tmpLevel = _tSkill.Level;

            _expLabel.text = _relExpCurrent.ToString("#,0");
            _reqExpLabel.text = "/" + _relExpNext.ToString("#,0");

            // Guards the division below; returning here also skips the button state update.
            if (_relExpNext == 0)
            {
                LanritecDebug.LogError("経験値不正", _tagLog);
                return;
            }
            _expBar.value = (float)_relExpCurrent / (float)_relExpNext;
            _coinCost.text = _useCoin.ToString("#,0");

            SetItemList();
            _coinObj.SetActive(true);
        }

        switch (_btnState)
        {
            case eBtnState.Enable:
                _upBtn.isEnabled = true;
                _upBtn.EnableDark = false;
                break;

            case eBtnState.MaxLevel:
                _upBtn.isEnabled = true;
                _upBtn.EnableDark = true;
                break;

            case eBtnState.ItemShortage:
                _upBtn.isEnabled = false;
                _upBtn.EnableDark = false;
                break;
        }
    }

    public void SetItemList(bool is_lvmax = false)
    {
        ApiDef.t_itemData item;
        // Only items listed in the skill level item master with a nonzero count get a grid entry.
        foreach (ApiDef.t_itemData tItem in DataUserInfo.Data.ItemList)
        {
            item = tItem;
            var targetItem = DataMaster.mSkillLevelItem.Exists(x => x.m_item_type_id == item.ItemType && x.m_item_id == item.ItemId);
       
            if (targetItem && item.Num != 0)
            {
                UIChara_SpecalUpParts parts = NGUITools.AddChild(_grid, _itemPref).GetComponent<UIChara_SpecalUpParts>();
                parts.SetParam(item, this);
                if (is_lvmax)
                    parts.SetGray();
            }
        }

        // Children were just added, so the grid is laid out again and the scroll view is reset.
        _grid.GetComponent<UIGrid>().Reposition();
        _scroll.ResetPosition();
    }

    /// <summary>
    /// Restarts the sprite animation with the type's prefix; half a second later it plays a sound
    /// and spawns the level-up prefab under _LevelUpTarget.
    /// </summary>
    public void LevelUpEffect()
    {
        _tamaAnim.Reset();
        if (_tSkill.Type == ApiDef.eSkillMaster.Passive)
        {
            _tamaAnim.namePrefix = ef_psv_name;
        }
        else
        {
            _tamaAnim.namePrefix = ef_act_name;
        }
        _tamaAnim.enabled = true;

        StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f, () =>
        {
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_007, LanritecSndGroup.eSubGroup.Non);
            NGUITools.AddChild(_LevelUpTarget, _LevelUpPref);
        }));
    }

    private int GetSkillStage()
    {
        int stage = 0;
        if (_tSkill.Type == ApiDef.eSkillMaster.Active)
            stage = DataMaster.GetActiveSkillInfo(_tSkill.SkillId).stage;
        else
            stage = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId).stage;

        return stage;
    }

    //Button Event
    public void OnPushBtn()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable()) return;

        switch (_btnState)
        {
            case eBtnState.MaxLevel:
                CommonDialogManager.Instance.ShowBalloonPopup(base.gameObject, new Vector3(-4, 94, 0) + _upBtn.transform.localPosition, LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocBalloon, (int)Define.GeneralTxt.SkillLvMax), 1.5F, NGUIText.Alignment.Center);
                return;
        }

        // Shows the coin guide with the shortfall, for example a cost of 500 with 300 owned passes
        // 200.
        if (_useCoin > DataUserInfo.Data.GetCoinNum())
        {
            _skillContent.CMgr.ShowGuidePopup_Coin(_useCoin - DataUserInfo.Data.GetCoinNum());
            return;
        }

        // _useCoin stays 0 until an item unit is added, so no request is sent for an empty
        // selection.
        if (_useCoin == 0)
        {
            CommonDialogManager.Instance.ShowBalloonPopup(base.gameObject, new Vector3(-4, 94, 0) + _upBtn.transform.localPosition, LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocBalloon, (int)Define.GeneralTxt.SkillLvMax), 1.5F, NGUIText.Alignment.Center);
            return;
        }

        // Only parts with a count above zero are sent.
        List<ApiDef.tItemNum> itemList = new List<ApiDef.tItemNum>();
        foreach (Transform trans in _grid.transform)
        {
            ApiDef.tItemNum itemNum = trans.gameObject.GetComponent<UIChara_SpecalUpParts>().ItemNum;

            if (itemNum.num > 0)
                itemList.Add(itemNum);
        }

        // Totals are cleared so the next selection starts fresh; the callback's SetParam
        // recomputes the remaining preview fields from the reloaded skill.
        _useCoin = 0;
        _relExtTotal = 0;
        _useItemSum = 0;


        // Blocks UI input while the power-up request runs.
        _syvoraUIEventMgr.UIEventReject = true;
        _skillContent.PowupChara_Skill(_skillSlot, itemList, this
            , () =>
            {
                // Reloads the skill by Id from user data, then rebuilds this popup and the parent
                // content.
                _tSkill = DataUserInfo.Data.SkillList.Find(x => x.Id == _tSkill.Id);
                SetParam();
                _skillContent.UpdateParam();
            });
    }

    //Add,Subにはどちらもマイナス値を入れないようにすること。
    public bool AddItem(int exp)
    {
        // Refuses once the preview reaches max level; the calling part undoes its increment and
        // shows a balloon.
        if (_tmpLevel == GetMaxLv())
            return false;

        // Post-increment, so this is true only for the first unit of a selection.
        if (_useItemSum++ == 0)
        {
            _upBtn.isEnabled = true;
            _expLabel.color = TEXTCOL_YELLOW;
        }

        _relExpCurrent += exp;
        _relExtTotal += exp;

        // Carries overflow into following levels. Example: 60/150 plus 200 gives 260, which
        // becomes 110 at the next level, with the next span read from the level table.
        while (_relExpCurrent >= _relExpNext)
        {
            _relExpCurrent = _relExpCurrent - _relExpNext;
            _tmpLevel++;
            _lvLabel.text = "[FFF600]" + LEVEL_LABEL + "[FFFFFF]" + _tSkill.Level + " → [FFF600]" + LEVEL_LABEL + "[FFFFFF]" + _tmpLevel;

            // At max level the loop stops, leaving the overflow in _relExpCurrent and _relExpNext
            // unchanged.
            if (_tmpLevel < GetMaxLv())
                _relExpNext = DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tmpLevel + 1).exp - DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tmpLevel).exp;
            else
                break;

        }

        _expBar.value = (float)_relExpCurrent / (float)_relExpNext;
        _expLabel.text = _relExpCurrent.ToString("#,0");
        _reqExpLabel.text = "/" + _relExpNext.ToString("#,0");

        if (_tmpLevel < GetMaxLv())
        {
            // Cost is the next level's rate times all added experience, for example a rate of 2
            // and 200 exp cost 400.
            _useCoin = DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tmpLevel + 1).require_value * _relExtTotal;

        }
        else
        {
            _expLabel.text = _reqExpLabel.text = string.Empty;
            _expBar.value = 0;
            // At max level the overflow is not charged. Example: 300 added, 50 left over and a
            // rate of 2 cost 500.
            _useCoin = DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tmpLevel).require_value * (_relExtTotal - _relExpCurrent);
        }


        _coinCost.text = _useCoin.ToString("#,0");

        // The flash starts only when the second tween is not already running.
        if(!_gaugeFlash[1].enabled)
        {
            _gaugeFlash[0].PlayForward();
            _gaugeFlash[1].PlayForward();
        }
        return true;
    }

    //Add,Subにはどちらもマイナス値を入れないようにすること。
    public void SubItem(int exp)
    {
        // Pre-decrement, so removing the last unit turns the button off and restores the label
        // colour.
        if (--_useItemSum == 0)
        {
            _upBtn.isEnabled = false;
            _expLabel.color = TEXTCOL_DEFAULT;
        }

        _relExpCurrent -= exp;
        _relExtTotal -= exp;

        // Borrows from lower levels. Example: 20 exp at level 6 minus 50 gives -30, then level 5
        // with a span of 150 gives 120.
        while (_relExpCurrent < 0)
        {
            _tmpLevel--;
            _lvLabel.text = LEVEL_LABEL + _tmpLevel;
            if(_tmpLevel != _tSkill.Level)
            {
                _lvLabel.text = "[FFF600]" + LEVEL_LABEL + "[FFFFFF]" + _tSkill.Level + " → [FFF600]" + LEVEL_LABEL + "[FFFFFF]" + _tmpLevel;
            }
            else
            {
                _lvLabel.text = "[FFF600]" + LEVEL_LABEL + "[FFFFFF]" + _tSkill.Level;
            }
            
            _relExpNext = DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tmpLevel + 1).exp - DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tmpLevel).exp;
            _relExpCurrent += _relExpNext;
        }

        // If the preview is still at max level, the figures are hidden and the method returns
        // without recomputing _useCoin.
        if (_tmpLevel >= GetMaxLv())
        {
            _expLabel.text = _reqExpLabel.text = string.Empty;
            _expBar.value = 0;
            return;
        }

        _expBar.value = (float)_relExpCurrent / (float)_relExpNext;
        _expLabel.text = _relExpCurrent.ToString("#,0");
        _reqExpLabel.text = "/" + _relExpNext.ToString("#,0");

        _useCoin = DataMaster.GetSkillLevelInfo(GetSkillStage(), (int)_tSkill.Type, _tmpLevel + 1).require_value * _relExtTotal;
        _coinCost.text = _useCoin.ToString("#,0");             
    }

    public bool IsLevelUp()
    {
        return true;
    }

    /// <summary>
    /// Raises both the root widget and the scroll panel by the offset; the Contents/Scroll View
    /// child must exist.
    /// </summary>
    protected override void SetDepth(int addDepth)
    {
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
        _transformPopwindow.FindChild("Contents/Scroll View").GetComponent<UIPanel>().depth += addDepth;
    }

    /// <summary>
    /// Shows the skill detail box and rejects other input until Update hides it on the next click.
    /// </summary>
    public void PushHoldIcon()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable()) return;

        _syvoraUIEventMgr.UIEventReject = true;

        if (_tSkill.Type == ApiDef.eSkillMaster.Active)
            _skillBox.SetUpDetailActiveSkill(DataMaster.GetActiveSkillInfo(_tSkill.SkillId), _tSkill.Level, _tSkill.Lerp.parameter, false);
        else
            _skillBox.SetUpDetailPassiveSkill(DataMaster.GetPassiveSkillInfo(_tSkill.SkillId), _tSkill.Level, _tSkill.Lerp.parameter, false);

        _skillBox.gameObject.SetActive(true);
    }

    public void PushOK()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable()) return;
        CloseWindow();
    }

    public void PushCancel()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable()) return;
        CloseWindow();
    }

    //終了イベント呼び出し
    public void OnFinishedPopup()
    {
    }
    //終了イベント呼び出し
    public void OnFinishedPopdown()
    {
    }
}
