/*
 * Shows one skill slot on a character detail screen. Init and ChangeSkill fill in the icon,
 * localized name, stage stars and level text, and on the enhancement screen an action button, all
 * from master data; a zero skill id shows an empty slot. Init stores the slot kind and three
 * callbacks, and GetMaxLv picks the main or sub level cap from the active or passive master
 * record. A long press (OnHold) opens the detail box and sets UIEventReject, and Update closes it
 * and clears the flag on the next mouse press. OnReleaseIcon and OnPushBtn hand the held skill to
 * the change, power-up or Tamaka callback.
 */
using UnityEngine;
using System;

/// <summary>
/// キャラ詳細：共通スキルアイテム
/// </summary>
public class UIChara_SkillItem : MonoBehaviour {
    /// <summary>
    /// Icon sprite; if this object also has a LanritecUIButton, that button's normalSprite is kept
    /// equal to this sprite's name.
    /// </summary>
    [SerializeField] private UISprite _skillIcon;
    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _level;
    /// <summary>
    /// Parent of the stage stars; its first `stage` children are shown and the rest are hidden.
    /// </summary>
    [SerializeField] private Transform _starsTf;
    /// <summary>
    /// Detail box opened by OnHold and closed by Update on the next mouse press.
    /// </summary>
    [SerializeField] private SkillBox _skillBox;
    [Header("--- 以下サブスキルで使用 -------")]
    [SerializeField] private GameObject _limitStarObj;
    [SerializeField] private Transform _limitStarGridTf;
    [Header("--- 以下スキル強化画面で使用 -------")]
    [SerializeField] private LanritecUIButton _btn;
    [SerializeField] private UILabel _btnLabel;
    /// <summary>
    /// Button sprite for the power-up state; Init applies it first and swaps in SPRNAME_BTN_TMK
    /// when a main skill is at its cap.
    /// </summary>
    private const string SPRNAME_BTN_PWUP = "btn_kyoka_sita";
    private const string SPRNAME_BTN_TMK = "btn_henkou02_sita";

    /// <summary>
    /// Slot kind set by Init. Main selects the main level caps and lets a capped skill switch to
    /// Tamaka; any other kind uses the sub caps and disables the button at the cap.
    /// </summary>
    private Define.eSkillType _type;
    /// <summary>
    /// Used only for icon lookups, in both Init and ChangeSkill; holds Active until Init runs.
    /// </summary>
    private ApiDef.eSkillMaster _master = ApiDef.eSkillMaster.Active;
    /// <summary>
    /// Null for an empty slot or a skill the character has no data for; OnHold, OnPushBtn and
    /// GetMaxLv() read it.
    /// </summary>
    private ApiDef.t_skillData _tSkill;

    /// <summary>
    /// Cap for the held skill. _tSkill.Type chooses the active or passive record and _type chooses
    /// the main or sub column: a Main passive reads max_level, and a Sub active reads
    /// skill_max_sub_level. _tSkill must be non-null.
    /// </summary>
    public int GetMaxLv()
    {
        int ret = 0;
        if(_type == Define.eSkillType.Main)
        {
            if(_tSkill.Type == ApiDef.eSkillMaster.Active)
            {
                ret = DataMaster.GetActiveSkillInfo(_tSkill.SkillId).skill_max_level;
            }
            else
            {
                ret = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId).max_level;
            }
        }
        else
        {
            if(_tSkill.Type == ApiDef.eSkillMaster.Active)
            {
                ret = DataMaster.GetActiveSkillInfo(_tSkill.SkillId).skill_max_sub_level;
            }
            else
            {
                ret = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId).max_sub_level;
            }
        }

        return ret;
    }

    /// <summary>
    /// Same selection from explicit arguments, used when no per-character skill data is available.
    /// </summary>
    public int GetMaxLv(int skillID,Define.eSkillType sType,ApiDef.eSkillMaster mType)
    {
        int ret = 0;
        if (sType == Define.eSkillType.Main)
        {
            if (mType == ApiDef.eSkillMaster.Active)
            {
                ret = DataMaster.GetActiveSkillInfo(skillID).skill_max_level;
            }
            else
            {
                ret = DataMaster.GetPassiveSkillInfo(skillID).max_level;
            }
        }
        else
        {
            if (mType == ApiDef.eSkillMaster.Active)
            {
                ret = DataMaster.GetActiveSkillInfo(skillID).skill_max_sub_level;
            }
            else
            {
                ret = DataMaster.GetPassiveSkillInfo(skillID).max_sub_level;
            }
        }

        return ret;
    }
    /// <summary>
    /// アイテムの初期化
    /// </summary>
    public void Init(ApiDef.eSkillMaster master,int mSkillId,ApiDef.t_skillData tSkill,Define.eSkillType type,int awakeId, _skillEvent onPowupSkill = null,_skillEvent onChangeSkill = null, _skillEvent onTamakaSkill = null)
    {
        // Slot context and callbacks are stored first because GetMaxLv() and the button handlers
        // read them later.
        _master = master;
        _type = type;
        OnPowupSkill = onPowupSkill;
        OnChangeSkill = onChangeSkill;
        OnTamakaSkill = onTamakaSkill;

        // Only prefabs with a limit-star row run this; an awakeId of 0 hides the row.
        if (_limitStarObj != null)
        {//白豆の数
            if (awakeId != 0)
            {
                int limitNum = 0;
                // The awake record holds separate counts: equip_m_skill_stage_1 for Active slots
                // and equip_m_skill_stage_2 for the rest.
                if (master == ApiDef.eSkillMaster.Active)
                {
                    limitNum = DataMaster.GetAwakeInfo(awakeId).equip_m_skill_stage_1;
                }
                else
                {
                    limitNum = DataMaster.GetAwakeInfo(awakeId).equip_m_skill_stage_2;
                }

                if (limitNum > 0)
                {
                    _limitStarObj.SetActive(true);
                    // Shows the first limitNum grid children. With limitNum 2 and five children,
                    // children 0 and 1 show and 2 to 4 hide; a count above childCount shows them
                    // all.
                    for (int i = 0; i < _limitStarGridTf.childCount; i++)
                    {
                        _limitStarGridTf.GetChild(i).gameObject.SetActive(i < limitNum);
                    }
                }
                else
                {
                    _limitStarObj.SetActive(false);
                }
            }
            else
            {
                _limitStarObj.SetActive(false);
            }
        }

        // Empty slot: the icon is set for id 0 and name, level, stars and button are hidden.
        // _tSkill is cleared so OnHold does nothing.
        if (mSkillId == 0)
        {
            _tSkill = null;
            DataCommon.Data.SetIcon_Skill(ref _skillIcon, 0,_master);

            if(this.gameObject.GetComponent<LanritecUIButton>() != null) this.gameObject.GetComponent<LanritecUIButton>().normalSprite = _skillIcon.spriteName;

            _name.gameObject.SetActive(false);
            _level.gameObject.SetActive(false);
            _starsTf.gameObject.SetActive(false);

            //サブスロであれば強化、変化の文字を消す
            if (_btn != null)
            {
                _btn.gameObject.SetActive(false);
                _btnLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            _name.gameObject.SetActive(true);
            _level.gameObject.SetActive(true);
            _starsTf.gameObject.SetActive(true);

            //サブスロであれば強化、変化のボタン
            if (_btn!=null)
            {
                _btn.gameObject.SetActive(true);
                // Resets the sprite and label colour to the power-up look, because an earlier Init
                // on this item may have left the Tamaka sprite or the grey colour.
                _btn.normalSprite = SPRNAME_BTN_PWUP;
                _btnLabel.gameObject.SetActive(true);
                _btnLabel.color = Color.white;
            }

            DataCommon.Data.SetIcon_Skill(ref _skillIcon, mSkillId, _master); 
            if (this.gameObject.GetComponent<LanritecUIButton>() != null) this.gameObject.GetComponent<LanritecUIButton>().normalSprite = _skillIcon.spriteName;

            if (master == ApiDef.eSkillMaster.Passive)
            {
                DataMaster.SkillPassive master_passive = DataMaster.GetPassiveSkillInfo(mSkillId);
                _name.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillName, mSkillId);
                // Lights the first `stage` stars, using the same prefix rule as the limit stars.
                for (int i = 0; i < _starsTf.childCount; i++)
                {
                    _starsTf.GetChild(i).gameObject.SetActive(i < master_passive.stage);
                }
            }
            else
            {
                DataMaster.SkillActive master_data = DataMaster.GetActiveSkillInfo(mSkillId);
                _name.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocActiveSkillName, mSkillId);
                for (int i = 0; i < _starsTf.childCount; i++)
                {
                    _starsTf.GetChild(i).gameObject.SetActive(i < master_data.stage);
                }
            }
            // A null tSkill means the skill has no per-character data. The level then reads as 1
            // out of the cap from the argument overload, and the button is hidden.
            _tSkill = tSkill;
            if(_tSkill != null)
            {
                _level.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText136, _tSkill.Level, GetMaxLv());

                if (_btn != null)
                {
                    _btn.gameObject.SetActive(true);

                    // At the cap, a main skill turns the button into Tamaka (new sprite and
                    // label), while a sub skill keeps the power-up label, disabled and greyed.
                    // Below the cap the button stays the enabled power-up button. OnPushBtn
                    // repeats this level-equals-cap test to pick its callback.
                    if (_tSkill.Level == GetMaxLv())
                    {
                        if (_type == Define.eSkillType.Main)
                        {
                            _btn.isEnabled = true;
                            _btn.normalSprite = SPRNAME_BTN_TMK;

                            _btnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText29);
                        }
                        else
                        {
                            _btn.isEnabled = false;
                            _btnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText27);
                            _btnLabel.color = Define.COLOR_ENABLE_GLAY;
                        }
                    }
                    else
                    {
                        _btn.isEnabled = true;
                        _btnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText27);
                    }
                }
            }
            else
            {
                _level.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText136, 1, GetMaxLv(mSkillId,_type,master));
                if (_btn != null)
                {
                    _btn.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the visuals after the slot's skill changes. It leaves _type, _master, the
    /// callbacks and the limit stars alone, and it does not reset the button sprite, enabled state
    /// or label text. A non-zero mSkillId reads tSkill.Level, so tSkill must then be set.
    /// </summary>
    public void ChangeSkill(ApiDef.eSkillMaster master, int mSkillId, ApiDef.t_skillData tSkill)
    {
        _tSkill = tSkill;
        // Empty-slot path mirrors Init, except that _tSkill keeps the passed tSkill instead of
        // being cleared.
        if (mSkillId == 0)
        {
            DataCommon.Data.SetIcon_Skill(ref _skillIcon, 0,_master);
            if (this.gameObject.GetComponent<LanritecUIButton>() != null) this.gameObject.GetComponent<LanritecUIButton>().normalSprite = _skillIcon.spriteName;

            _name.gameObject.SetActive(false);
            _level.gameObject.SetActive(false);
            _starsTf.gameObject.SetActive(false);

            //サブスロであれば強化、変化の文字を消す
            if (_btn != null)
            {
                _btn.gameObject.SetActive(false);
                _btnLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            _name.gameObject.SetActive(true);
            _level.gameObject.SetActive(true);
            _starsTf.gameObject.SetActive(true);

            //サブスロであれば強化、変化のボタン
            if (_btn != null)
            {
                _btn.gameObject.SetActive(true);
                _btnLabel.gameObject.SetActive(true);
            }

            // The icon uses the _master stored by Init, while the name and stars below branch on
            // the master argument.
            DataCommon.Data.SetIcon_Skill(ref _skillIcon, mSkillId, _master);
            if (this.gameObject.GetComponent<LanritecUIButton>() != null) this.gameObject.GetComponent<LanritecUIButton>().normalSprite = _skillIcon.spriteName;

            if (master == ApiDef.eSkillMaster.Passive)
            {
                DataMaster.SkillPassive master_passive = DataMaster.GetPassiveSkillInfo(mSkillId);
                _name.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocPassiveSkillName, mSkillId);
                for (int i = 0; i < _starsTf.childCount; i++)
                {
                    _starsTf.GetChild(i).gameObject.SetActive(i < master_passive.stage);
                }
            }
            else
            {
                DataMaster.SkillActive master_data = DataMaster.GetActiveSkillInfo(mSkillId);
                _name.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocActiveSkillName, mSkillId);
                for (int i = 0; i < _starsTf.childCount; i++)
                {
                    _starsTf.GetChild(i).gameObject.SetActive(i < master_data.stage);
                }
            }

            _level.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText136, _tSkill.Level, GetMaxLv());
        }
    }

    /// <summary>
    /// Callbacks receive the item's current _tSkill, which OnReleaseIcon passes even when it is
    /// null.
    /// </summary>
    public delegate void _skillEvent(ApiDef.t_skillData tSkill);
    public _skillEvent OnPowupSkill = null;
    public _skillEvent OnChangeSkill = null;
    public _skillEvent OnTamakaSkill = null;


    /// <summary>
    /// Set by OnHold and cleared by OnReleaseIcon, so the release that ends a long press does not
    /// also fire OnChangeSkill.
    /// </summary>
    bool _isHold = false;
    /// <summary>
    /// Checked every frame: while the detail box is open, any left mouse press closes it and lifts
    /// the UI event block that OnHold set.
    /// </summary>
    void Update()
    {
        if (_skillBox.gameObject.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {
                _skillBox.gameObject.SetActive(false);
                MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
            }
        }
    }

    public void OnHold()
    {
        // The flag is set even on an empty slot, so releasing after a hold there still skips the
        // change callback.
        _isHold = true;

        if (_tSkill != null)
        {
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002,LanritecSndGroup.eSubGroup.Non);
            MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
            if (_tSkill.Type == ApiDef.eSkillMaster.Active)
            {
                DataMaster.SkillActive _dataActive = DataMaster.GetActiveSkillInfo(_tSkill.SkillId);
                // The box gets the master record, the current level and the interpolated parameter
                // from _tSkill.Lerp.
                _skillBox.SetUpDetailActiveSkill(_dataActive, _tSkill.Level, _tSkill.Lerp.parameter, false);
            }
            else
            {
                DataMaster.SkillPassive _dataPassive = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId);
                _skillBox.SetUpDetailPassiveSkill(_dataPassive, _tSkill.Level, _tSkill.Lerp.parameter, false);
            }
            _skillBox.gameObject.SetActive(true);
        }
    }

    public void OnReleaseIcon()
    {
        // A plain tap, with no hold before it, goes to OnChangeSkill, but only while the UI event
        // manager accepts input.
        if (_isHold == false)
        {
            if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
                return;

            if (OnChangeSkill != null)
                OnChangeSkill(_tSkill);
        }
        // Always cleared so the next press starts as a tap.
        _isHold = false;
    }

    /// <summary>
    /// 強化/玉化処理
    /// </summary>
    public void OnPushBtn()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
            return;

        // At the cap the Tamaka callback fires; otherwise the power-up callback fires. Init only
        // shows the button when _tSkill is set, and it disables the button for capped sub skills.
        if (_tSkill.Level == GetMaxLv())
        {
            if (OnTamakaSkill != null)
                OnTamakaSkill(_tSkill);
        }
        else
        {
            if (OnPowupSkill != null)
                OnPowupSkill(_tSkill);
        }
    }
}
