/*
 * One owned skill in the swap popup's grid: its icon, one star per stage, a tap to equip it, and a
 * hold that shows details. SetGray marks the entry as not equipable, so OnClick ignores it from
 * then on. During a hold, UI events are blocked; Update closes the detail box and lifts the block
 * on the next mouse press.
 */
using UnityEngine;

public class UIChara_SkillDamaItem : MonoBehaviour
{
	private ApiDef.t_skillData _tSkill;

	private UIChara_SkillChangePopup _skillChangePopup;

	[SerializeField]
	private UISprite _iconSprite;

	[SerializeField]
	private UISprite[] _star;

	private SkillBox _skillBox;

	private bool is_not_equip;

	public void Init(ApiDef.t_skillData tSkill, UIChara_SkillChangePopup scp, SkillBox skillBox)
	{
		_tSkill = tSkill;
		DataCommon.Data.SetIcon_Skill(ref _iconSprite, _tSkill.SkillId, _tSkill.Type);
		// The object is named after the user skill id.
		base.gameObject.name = _tSkill.Id.ToString();
		_skillChangePopup = scp;
		_skillBox = skillBox;
		int num = 0;
		num = ((tSkill.Type != ApiDef.eSkillMaster.Passive) ? DataMaster.GetActiveSkillInfo(tSkill.SkillId).stage : DataMaster.GetPassiveSkillInfo(tSkill.SkillId).stage);
		for (int i = 0; i < _star.Length; i++)
		{
			_star[i].gameObject.SetActive(i < num);
		}
	}

	public void OnClick()
	{
		if (_skillChangePopup.SyvoraUIEvtMgr.IsUIEventAcceptable() && !is_not_equip)
		{
			_skillChangePopup.SelectSkillDama(_tSkill);
		}
	}

	/// <summary>
	/// There is no counterpart to undo this, so the grey state lasts until the grid is rebuilt.
	/// </summary>
	public void SetGray()
	{
		_iconSprite.color = Define.COLOR_ENABLE_GLAY;
		is_not_equip = true;
	}

	public void PushHoldIcon()
	{
		if (!_skillChangePopup.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}
		_skillChangePopup.SyvoraUIEvtMgr.UIEventReject = true;
		if (_tSkill.Type == ApiDef.eSkillMaster.Active)
		{
			_skillBox.SetUpDetailActiveSkill(DataMaster.GetActiveSkillInfo(_tSkill.SkillId), _tSkill.Level, _tSkill.Lerp.parameter, false);
		}
		else
		{
			_skillBox.SetUpDetailPassiveSkill(DataMaster.GetPassiveSkillInfo(_tSkill.SkillId), _tSkill.Level, _tSkill.Lerp.parameter, false);
		}
		_skillBox.gameObject.SetActive(true);
	}

	/// <summary>
	/// Any left press while the detail box is open closes it and re-enables UI events.
	/// </summary>
	private void Update()
	{
		if (_skillBox.gameObject.activeSelf && Input.GetMouseButtonDown(0))
		{
			_skillBox.gameObject.SetActive(false);
			_skillChangePopup.SyvoraUIEvtMgr.UIEventReject = false;
		}
	}
}
