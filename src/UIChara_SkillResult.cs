/*
 * Popup that shows a skill before and after a level change. Init stores the skill, the old level
 * and the new level (taken from skill.Level), and SetParam fills the name, the two level labels
 * and two description columns. SetParam looks up the interpolated parameter for both levels, then
 * calls the passive or active formatter once for the before column and once for the after column.
 * The after column receives both new and old values plus a [00f708] tag. InitWindow also calls
 * SetParam, which reads _tSkill, so it depends on Init's data.
 */
using UnityEngine;
using System;

/// <summary>
/// 強化/玉化結果ポップアップ
/// </summary>
public class UIChara_SkillResult : SnkpPopWindow
{
    private ApiDef.t_skillData _tSkill;
    /// <summary>
    /// Levels shown on each side; after_lv always comes from the skill record.
    /// </summary>
    private int before_lv;
    private int after_lv;
    /// <summary>
    /// Interpolated skill parameter at each level. Passive descriptions use it, and active skills
    /// show it as the usage count.
    /// </summary>
    private int before_pow;
    private int after_pow;

    private UICharaContants_Skill _skillContent;


    [SerializeField] private UILabel _nameLabel;

    [SerializeField] private UILabel _lvLabelBefore;
    [SerializeField] private UILabel _lvLabelAfter;
    [SerializeField] private UILabel _descLabelBefore;
    [SerializeField] private UILabel _descLabelAfter;
    [SerializeField] private UILabel _limitLabelBefore;
    [SerializeField] private UILabel _limitLabelAfter;

    protected override void InitWindow()
    {
        SetParam();
    }

    public void Init(ApiDef.t_skillData skill, int prev_lv, UICharaContants_Skill sklCnt)
    {
        _tSkill = skill;
        _skillContent = sklCnt;

        // The caller supplies the old level because the skill record already holds the new one.
        // With prev_lv 3 and skill.Level 4, the labels read "Lv.3" and "4".
        before_lv = prev_lv;
        after_lv = skill.Level;

        SetParam();
    }

    /// <summary>
    /// 値の受け渡し
    /// </summary>
    private void SetParam()
    {
        if (_tSkill.Type == ApiDef.eSkillMaster.Passive)
        {
            _nameLabel.text = "「" + LocalizeText.GetLocalizeText(eLocalizeText.LocPassiveSkillName, _tSkill.SkillId) + "」";
            // Two lookups against the same skill id give the parameter at the old level and at the
            // new level.
            ApiDef.LerpSkillData skill_pow = ApiDef.GetLerpSkillData(_tSkill.SkillId, before_lv, ApiDef.eSkillMaster.Passive);
            before_pow = skill_pow.parameter;
            skill_pow = ApiDef.GetLerpSkillData(_tSkill.SkillId, after_lv, ApiDef.eSkillMaster.Passive);
            after_pow = skill_pow.parameter;

            SetPassiveSkillParam(true);
            SetPassiveSkillParam(false);
        }
        else
        {
            _nameLabel.text = "「" + LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, _tSkill.SkillId) + "」";
            ApiDef.LerpSkillData skill_pow = ApiDef.GetLerpSkillData(_tSkill.SkillId, before_lv, ApiDef.eSkillMaster.Active);
            before_pow = skill_pow.parameter;
            skill_pow = ApiDef.GetLerpSkillData(_tSkill.SkillId, after_lv, ApiDef.eSkillMaster.Active);
            after_pow = skill_pow.parameter;

            SetActiveSkillParam(true);
            SetActiveSkillParam(false);
        }
        _lvLabelBefore.text = "Lv." + before_lv.ToString();
        _lvLabelAfter.text = after_lv.ToString();
    }

    /// <summary>
    /// The flag picks the before or after label pair. Passive skills have no usage-count line, so
    /// the limit label is emptied.
    /// </summary>
    public void SetPassiveSkillParam(bool before)
    {
        DataMaster.SkillPassive SkillMaster = DataMaster.GetPassiveSkillInfo(_tSkill.SkillId);
        UILabel _skillLabel, _skillLabelLimit;
        if (before)
        {
            _skillLabel = _descLabelBefore;
            _skillLabelLimit = _limitLabelBefore;
        }
        else
        {
            _skillLabel = _descLabelAfter;
            _skillLabelLimit = _limitLabelAfter;
        }

        if (before)
        {
            _skillLabel.text = LocalizeText.GetSkillDesc(SkillMaster.id, ApiDef.eSkillMaster.Passive, before_pow);
        }
        else
        {
            // The after text gets the new and old parameter together with the tag, so the
            // description can show both.
            _skillLabel.text = LocalizeText.GetSkillDesc(SkillMaster.id, ApiDef.eSkillMaster.Passive, after_pow, before_pow, "[00f708]");
        }
        _skillLabelLimit.text = string.Empty;
    }

    /// <summary>
    /// Writes descriptions for up to three abilities, named by method_param_1 to method_param_3.
    /// Each id above 0 adds one line, with "\n" between lines.
    /// </summary>
    public void SetActiveSkillParam(bool before)
    {
        DataMaster.SkillActive SkillMaster = DataMaster.GetActiveSkillInfo(_tSkill.SkillId);
        int ability_num = SkillMaster.method_param_1;
        UILabel _skillLabel, _skillLabelLimit;
        if (before)
        {
            _skillLabel = _descLabelBefore;
            _skillLabelLimit = _limitLabelBefore;
        }
        else
        {
            _skillLabel = _descLabelAfter;
            _skillLabelLimit = _limitLabelAfter;
        }
        // The first ability replaces the label text; the second and third append to it.
        if (ability_num > 0)
        {
            DataMaster.Ability ability = DataMaster.GetAbilityInfo(SkillMaster.method_param_1);
            // Ability values x, y, z and w are interpolated for a level against the skill's max
            // level. The old values are computed for both columns because the after column
            // compares against them.
            ApiDef.LerpActiveSkill LerpOld = ApiDef.LerpActiveSkillLevel(ability.id, before_lv, SkillMaster.skill_max_level);
            if (before)
            {
                _skillLabel.text = LocalizeText.GetAbilityDesc(ability.id, LerpOld.x, LerpOld.y, LerpOld.z, LerpOld.w);
            }
            else
            {
                ApiDef.LerpActiveSkill LerpNew = ApiDef.LerpActiveSkillLevel(ability.id, after_lv, SkillMaster.skill_max_level);
                _skillLabel.text = LocalizeText.GetAbilityDesc(ability.id, LerpNew.x, LerpNew.y, LerpNew.z, LerpNew.w, LerpOld.x, LerpOld.y, LerpOld.z, LerpOld.w, "[00f708]");
            }
        }
        ability_num = SkillMaster.method_param_2;
        if (ability_num > 0)
        {
            DataMaster.Ability ability = DataMaster.GetAbilityInfo(ability_num); ApiDef.LerpActiveSkill LerpOld = ApiDef.LerpActiveSkillLevel(ability.id, before_lv, SkillMaster.skill_max_level);
            if (before)
            {
                _skillLabel.text += "\n" + LocalizeText.GetAbilityDesc(ability.id, LerpOld.x, LerpOld.y, LerpOld.z, LerpOld.w);
            }
            else
            {
                ApiDef.LerpActiveSkill LerpNew = ApiDef.LerpActiveSkillLevel(ability.id, after_lv, SkillMaster.skill_max_level);
                _skillLabel.text += "\n" + LocalizeText.GetAbilityDesc(ability.id, LerpNew.x, LerpNew.y, LerpNew.z, LerpNew.w, LerpOld.x, LerpOld.y, LerpOld.z, LerpOld.w, "[00f708]");
            }
        }
        ability_num = SkillMaster.method_param_3;
        if (ability_num > 0)
        {
            DataMaster.Ability ability = DataMaster.GetAbilityInfo(ability_num);
            ApiDef.LerpActiveSkill LerpOld = ApiDef.LerpActiveSkillLevel(ability.id, before_lv, SkillMaster.skill_max_level);
            if (before)
            {
                _skillLabel.text += "\n" + LocalizeText.GetAbilityDesc(ability.id, LerpOld.x, LerpOld.y, LerpOld.z, LerpOld.w);
            }
            else
            {
                ApiDef.LerpActiveSkill LerpNew = ApiDef.LerpActiveSkillLevel(ability.id, after_lv, SkillMaster.skill_max_level);
                _skillLabel.text += "\n" + LocalizeText.GetAbilityDesc(ability.id, LerpNew.x, LerpNew.y, LerpNew.z, LerpNew.w, LerpOld.x, LerpOld.y, LerpOld.z, LerpOld.w, "[00f708]");
            }
        }

        // The after column wraps the new count in the tag only when it changed: 2 to 3 shows a
        // tagged 3, and 2 to 2 shows a plain 2.
        if (before)
        {
            _skillLabelLimit.text = "使用回数" + before_pow.ToString();
        }
        else
        {
            if (before_pow == after_pow)
            {
                _skillLabelLimit.text = "使用回数" + after_pow.ToString();
            }
            else
            {
                _skillLabelLimit.text = "使用回数[00f708]" + after_pow.ToString() + "[-]";
            }
            
        }
    }






	/// <summary>
	/// Raises the window widget's depth by addDepth on top of its current depth.
	/// </summary>
	protected override void SetDepth(int addDepth)
	{
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
	}

    /// <summary>
    /// OK and Cancel both just close the popup.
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
    }
}
