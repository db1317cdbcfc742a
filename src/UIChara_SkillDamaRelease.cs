/*
 * Entry that empties the skill slot. SetGray blocks taps, and SetNormal re-enables them with a
 * yellow label.
 */
using UnityEngine;

public class UIChara_SkillDamaRelease : MonoBehaviour
{
	private UIChara_SkillChangePopup _skillChangePopup;

	[SerializeField]
	private UISprite _iconSprite;

	[SerializeField]
	private UILabel _label;

	private bool is_not_push;

	public void Init(UIChara_SkillChangePopup scp)
	{
		// Uses the empty-skill icon of the active kind.
		DataCommon.Data.SetIcon_Skill(ref _iconSprite, 0, ApiDef.eSkillMaster.Active);
		_skillChangePopup = scp;
	}

	public void OnClick()
	{
		if (_skillChangePopup.SyvoraUIEvtMgr.IsUIEventAcceptable() && !is_not_push)
		{
			_skillChangePopup.SelectReleaseDama();
		}
	}

	public void SetGray()
	{
		Color color = Define.COLOR_ENABLE_GLAY;
		_label.color = color;
		_iconSprite.color = color;
		is_not_push = true;
	}

	public void SetNormal()
	{
		_iconSprite.color = Color.white;
		_label.color = Color.yellow;
		is_not_push = false;
	}
}
