/*
 * Confirmation popup for the Tamaka step on one skill slot. Init stores the skill, the slot number
 * and the owning skill screen, and InitWindow fills the name, description, level and icon from
 * that skill. OnPushBtn opens a yes/no dialog. Its second callback asks the skill screen to run
 * PowupChara_SkillTamaka for the slot, and when that completes this window closes and StartTamaka
 * runs. The first and third callbacks clear UIEventReject.
 */
using UnityEngine;
using System;

/// <summary>
/// 玉化項確認ポップアップ
/// </summary>
public class UIChara_SkillTamakaPopup : SnkpPopWindow
{
    private ApiDef.t_skillData _tSkill;
    private int _skillSlot;
    private UICharaContants_Skill _skillContent;

    [SerializeField] private UISprite _iconSprite;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _lvLabel;
    [SerializeField] private UILabel _descLabel;

    protected override void InitWindow()
    {
        SetParam();
    }

    /// <summary>
    /// Only stores data; the labels are filled when InitWindow calls SetParam.
    /// </summary>
    public void Init(ApiDef.t_skillData skill,int slotNo, UICharaContants_Skill sklCnt)
    {
        _tSkill = skill;
        _skillContent = sklCnt;
        _skillSlot = slotNo;
    }

    private void SetParam()
    {
        if (_tSkill.Type == ApiDef.eSkillMaster.Passive)
        {
            _nameLabel.text = LocalizeText.GetLocalizeText(eLocalizeText.LocPassiveSkillName, _tSkill.SkillId);
        }
        else
        {
            _nameLabel.text = LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, _tSkill.SkillId);
        }

        // The description uses the skill's own type and the parameter stored on its Lerp.
        _descLabel.text = LocalizeText.GetSkillDesc(_tSkill.SkillId, _tSkill.Type, _tSkill.Lerp.parameter);

        _lvLabel.text = "[FFF600FF]Lv.[-]" + _tSkill.Level.ToString();
        DataCommon.Data.SetIcon_Skill(ref _iconSprite, _tSkill.SkillId, _tSkill.Type);
    }

    public void OnPushBtn()
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false))
            return;

        // The dialog is attached to this window's parent, and the request is skipped while the UI
        // event manager refuses input.
        GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_YesNo(transform.parent.gameObject, CommonDialogManager.eTitleKind.Confirm,
                LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText26),true,
                () =>
                {
                    _syvoraUIEventMgr.UIEventReject = false;
                },
                () =>
                {
                    _skillContent.PowupChara_SkillTamaka(_skillSlot, () =>
                    {
                        // The window closes before StartTamaka is called with the same skill and
                        // slot.
                        CloseWindow();
                        _skillContent.StartTamaka(_tSkill,_skillSlot);
                    });
                },
                () =>
                {
                    _syvoraUIEventMgr.UIEventReject = false;
                }
                ));
    }

    protected override void SetDepth(int addDepth)
    {
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
    }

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
