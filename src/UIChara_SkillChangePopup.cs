/*
 * Popup for swapping the skill in one slot of a character. It shows the current skill and a sorted
 * grid of owned skills of the slot's kind, plus a release entry that empties the slot. Picking an
 * entry calls the skill-equip API in a coroutine. On success the header and grid are rebuilt; on
 * failure the server code is mapped to an error message. InitWindow calls SetParam before
 * UpdateList, so the release entry does not exist yet during the first SetParam.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIChara_SkillChangePopup : SnkpPopWindow
{
	private int _tCharaId;

	private ApiDef.t_skillData _tCurrentSkill;

	private int _skillSlot;

	private UIChara_SkillDamaRelease _releaseTama;

	/// <summary>
	/// Highest skill stage this slot accepts; it caps the sort's "equipable" test and sets how many
	/// limit stars show.
	/// </summary>
	private int _equipableStageID = 1;

	private UICharaContants_Skill _skillContent;

	/// <summary>
	/// Static because the static comparer reads it; UpdateList assigns it just before sorting.
	/// </summary>
	private static int limit_lv = 0;

	[SerializeField]
	private UISprite _iconSprite;

	[SerializeField]
	private UILabel _nameLabel;

	[SerializeField]
	private UILabel _lvLabel;

	[SerializeField]
	private UISprite _type;

	[SerializeField]
	private UISprite[] _star;

	[SerializeField]
	private UISprite[] _limitStar;

	[SerializeField]
	private GameObject _itemPref;

	[SerializeField]
	private GameObject _releasePref;

	[SerializeField]
	private GameObject _grid;

	[SerializeField]
	private UIScrollView _scroll;

	[SerializeField]
	private SkillBox _skillBox;

	public SyvoraUIEventMgr SyvoraUIEvtMgr
	{
		get
		{
			return _syvoraUIEventMgr;
		}
	}

	/// <summary>
	/// Scores each skill as (stage above limit ? -10,000,000 : 0) + stage×1,000,000 + level×10,000
	/// − SkillId, then sorts by descending score. Equipable skills come first, then higher stage,
	/// higher level and lower SkillId. With limit 2, a skill of stage 2, level 5, id 30 scores
	/// 2,049,970 and one of stage 3, level 1, id 10 scores −6,990,010, so the first one sorts
	/// ahead. The stage is looked up by a's type for both skills.
	/// </summary>
	private static int ComparePriority(ApiDef.t_skillData a, ApiDef.t_skillData b)
	{
		int num = 0;
		int num2 = 0;
		int num3;
		int num4;
		if (a.Type == ApiDef.eSkillMaster.Passive)
		{
			num3 = DataMaster.GetPassiveSkillInfo(a.SkillId).stage;
			num4 = DataMaster.GetPassiveSkillInfo(b.SkillId).stage;
		}
		else
		{
			num3 = DataMaster.GetActiveSkillInfo(a.SkillId).stage;
			num4 = DataMaster.GetActiveSkillInfo(b.SkillId).stage;
		}
		if (num3 > limit_lv)
		{
			num -= 10000000;
		}
		if (num4 > limit_lv)
		{
			num2 -= 10000000;
		}
		num = num + num3 * 1000000;
		num2 = num2 + num4 * 1000000;
		num = num + a.Level * 10000;
		num2 = num2 + b.Level * 10000;
		num -= a.SkillId;
		num2 -= b.SkillId;
		return num2 - num;
	}

	protected override void InitWindow()
	{
		SetParam();
		UpdateList();
	}

	public void Init(ApiDef.t_skillData skill, int slotNo, int equipableStageID, int tCharaId, UICharaContants_Skill sklCnt)
	{
		_tCurrentSkill = skill;
		_skillSlot = slotNo;
		_equipableStageID = equipableStageID;
		_tCharaId = tCharaId;
		_skillContent = sklCnt;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the old children are detached as well;
	/// otherwise Reposition would still lay them out. The release entry is always added first.
	/// </summary>
	private void UpdateList()
	{
		foreach (Transform item in _grid.transform)
		{
			Object.Destroy(item.gameObject);
		}
		_grid.transform.DetachChildren();
		_releaseTama = NGUITools.AddChild(_grid, _releasePref).GetComponent<UIChara_SkillDamaRelease>();
		_releaseTama.Init(this);
		_releaseTama.GetComponent<UIDragScrollView>().scrollView = _scroll;
		List<ApiDef.t_skillData> list;
		// Slot 1 lists active skills; every other slot lists passive skills.
		if (_skillSlot == 1)
		{
			list = DataUserInfo.Data.GetActiveSkillBallList();
		}
		else
		{
			list = DataUserInfo.Data.GetPassiveSkillBallList();
		}
		if (list.Count != 0)
		{
			limit_lv = _equipableStageID;
			list.Sort(ComparePriority);
			foreach (ApiDef.t_skillData item2 in list)
			{
				UIChara_SkillDamaItem component = NGUITools.AddChild(_grid, _itemPref).GetComponent<UIChara_SkillDamaItem>();
				component.Init(item2, this, _skillBox);
				// Greyed entries are still listed but ignore clicks.
				if (item2.Type == ApiDef.eSkillMaster.Passive)
				{
					if (DataMaster.GetPassiveSkillInfo(item2.SkillId).stage > limit_lv)
					{
						component.SetGray();
					}
				}
				else if (DataMaster.GetActiveSkillInfo(item2.SkillId).stage > limit_lv)
				{
					component.SetGray();
				}
				component.GetComponent<UIDragScrollView>().scrollView = _scroll;
			}
		}
		// Release is disabled when the slot is already empty, that is, no skill or a non-positive
		// id.
		if (_tCurrentSkill == null || _tCurrentSkill.Id <= 0)
		{
			_releaseTama.SetGray();
		}
		else
		{
			_releaseTama.SetNormal();
		}
		_grid.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// The filled stars count the current skill's stage (0 when empty); the limit stars count
	/// _equipableStageID.
	/// </summary>
	private void SetParam()
	{
		int num = 0;
		if (_tCurrentSkill != null)
		{
			if (_tCurrentSkill.Type == ApiDef.eSkillMaster.Passive)
			{
				_nameLabel.text = LocalizeText.GetLocalizeText(eLocalizeText.LocPassiveSkillName, _tCurrentSkill.SkillId);
				num = DataMaster.GetPassiveSkillInfo(_tCurrentSkill.SkillId).stage;
				_type.spriteName = "midashi_passive";
			}
			else
			{
				_nameLabel.text = LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, _tCurrentSkill.SkillId);
				num = DataMaster.GetActiveSkillInfo(_tCurrentSkill.SkillId).stage;
				_type.spriteName = "midashi_active";
			}
			_lvLabel.text = "[FFF600FF]Lv.[-]" + _tCurrentSkill.Level;
			DataCommon.Data.SetIcon_Skill(ref _iconSprite, _tCurrentSkill.SkillId, _tCurrentSkill.Type);
		}
		else
		{
			_nameLabel.text = string.Empty;
			_lvLabel.text = string.Empty;
			if (_skillSlot == 1)
			{
				DataCommon.Data.SetIcon_Skill(ref _iconSprite, 0, ApiDef.eSkillMaster.Active);
				_type.spriteName = "midashi_active";
			}
			else
			{
				DataCommon.Data.SetIcon_Skill(ref _iconSprite, 0, ApiDef.eSkillMaster.Passive);
				_type.spriteName = "midashi_passive";
			}
		}
		for (int i = 0; i < _star.Length; i++)
		{
			_star[i].enabled = i < num;
		}
		for (int j = 0; j < _limitStar.Length; j++)
		{
			_limitStar[j].gameObject.SetActive(j < _equipableStageID);
		}
		// Null during the first InitWindow call; UpdateList applies the same rule once it creates
		// the entry.
		if (_releaseTama != null)
		{
			if (_tCurrentSkill == null || _tCurrentSkill.Id <= 0)
			{
				_releaseTama.SetGray();
			}
			else
			{
				_releaseTama.SetNormal();
			}
		}
	}

	/// <summary>
	/// The selection is stored before the call, so the SetParam after success shows the new skill.
	/// </summary>
	public void SelectSkillDama(ApiDef.t_skillData tSkill)
	{
		_tCurrentSkill = tSkill;
		GameManager.Instance.StartCoroutine(ApiSkillChange(_tCurrentSkill.Id));
	}

	/// <summary>
	/// Sending id 0 asks the server to empty the slot.
	/// </summary>
	public void SelectReleaseDama()
	{
		_tCurrentSkill = null;
		GameManager.Instance.StartCoroutine(ApiSkillChange(0));
	}

	/// <summary>
	/// Raises the grid's scroll panel along with the window so the list stays layered with the
	/// popup.
	/// </summary>
	protected override void SetDepth(int addDepth)
	{
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
		_transformPopwindow.FindChild("Contents/Scroll View").GetComponent<UIPanel>().depth += addDepth;
	}

	private IEnumerator ApiSkillChange(int skill_id)
	{
		Loading.StartConnecting(false);
		IEnumerator cr = Api_06002_SkillEquip.CrApiComm(_tCharaId, _skillSlot, skill_id);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		Loading.FinishConnecting();
		// Codes not listed below keep this generic error.
		eLocTextNum textNum = eLocTextNum.CommonErr2;
		switch (res.HandlingCode)
		{
		// Success refreshes both the header and the list and exits without showing a dialog.
		case 0:
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_008, LanritecSndGroup.eSubGroup.Non);
			SetParam();
			UpdateList();
			yield break;
		case 6002001:
			textNum = eLocTextNum.CharaErr11;
			break;
		case 6002002:
			textNum = eLocTextNum.CharaErr12;
			break;
		case 6002003:
			textNum = eLocTextNum.HeroText68;
			break;
		case 6002004:
			textNum = eLocTextNum.CharaErr20;
			break;
		case 6002005:
			textNum = eLocTextNum.CharaErr21;
			break;
		case 6002006:
			textNum = eLocTextNum.CharaErr14;
			break;
		case 6002007:
			textNum = eLocTextNum.CharaErr8;
			break;
		}
		// The UI block is cleared only after the error dialog is closed.
		yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(base.transform.parent.gameObject, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(textNum)));
		_syvoraUIEventMgr.UIEventReject = false;
	}

	public void PushOK()
	{
		CloseWindow();
	}

	/// <summary>
	/// Unlike PushOK, this also refreshes the power panel of the skill content when one was given.
	/// </summary>
	public void PushCancel()
	{
		CloseWindow();
		if (_skillContent != null)
		{
			_skillContent.PwPanel.UpdateParam();
		}
	}

	public void OnFinishedPopup()
	{
	}

	public void OnFinishedPopdown()
	{
	}
}
