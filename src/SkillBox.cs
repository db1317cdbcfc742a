using UnityEngine;

/// <summary>
/// スキル説明BOX（長押しで開くスキル詳細、バトル中のスキル名表示にも使う）
/// </summary>
public class SkillBox : MonoBehaviour
{
	[SerializeField] private UISprite _skillIcon;
	[SerializeField] private UILabel _nameLabel;
	[SerializeField] private UILabel _lvLabel;
	[SerializeField] private UILabel _descLabel;
	[SerializeField] private UILabel _countLabel;	// 使用回数
	private bool _isTamaka;	// 玉化の結果表示中：タッチで閉じ、操作を戻す

	#region 詳細表示
	/// <summary>
	/// アクティブスキルの詳細
	/// </summary>
	/// <param name="isTamaka">玉化の結果表示：BOXを自ら開く</param>
	public void SetUpDetailActiveSkill(DataMaster.SkillActive mSkill, int level, int skillCount, bool isTamaka)
	{
		if (mSkill == null)
		{
			LanritecDebug.LogError("アクティブスキル指定が不正", GetType().Name);
			return;
		}
		SetIcon(mSkill.id, ApiDef.eSkillMaster.Active);
		SetName(LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, mSkill.id));
		SetLevel(level, mSkill.skill_max_level);
		SetDesc(GetActiveSkillDesc(mSkill, level));
		SetCount("使用回数" + skillCount.ToString());

		_isTamaka = isTamaka;
		if (isTamaka)
			gameObject.SetActive(true);
	}

	/// <summary>
	/// パッシブスキルの詳細
	/// </summary>
	/// <param name="isTamaka">玉化の結果表示：BOXを自ら開く</param>
	public void SetUpDetailPassiveSkill(DataMaster.SkillPassive mSkill, int level, int skillPow, bool isTamaka)
	{
		if (mSkill == null)
		{
			LanritecDebug.LogError("パッシブスキル指定が不正", GetType().Name);
			return;
		}
		SetIcon(mSkill.id, ApiDef.eSkillMaster.Passive);
		SetName(LocalizeText.GetLocalizeText(eLocalizeText.LocPassiveSkillName, mSkill.id));
		SetLevel(level, mSkill.max_level);
		SetDesc(LocalizeText.GetSkillDesc(mSkill.id, ApiDef.eSkillMaster.Passive, skillPow));
		SetCount(string.Empty);

		_isTamaka = isTamaka;
		if (isTamaka)
			gameObject.SetActive(true);
	}

	/// <summary>
	/// バトル中：ユニットのidx番目のアクティブスキルの詳細（残り使用回数つき）
	/// </summary>
	public void SetUpDetail(Unit unit, int idx)
	{
		UnitSkill.ActiveSkillParam act = GetActiveSkill(unit, idx);
		if (act == null)
			return;

		DataMaster.SkillActive mSkill = DataMaster.GetActiveSkillInfo(act.SkillID);
		if (mSkill == null)
		{
			LanritecDebug.LogError("アクティブスキル指定が不正 " + act.SkillID, GetType().Name);
			return;
		}
		SetIcon(mSkill.id, ApiDef.eSkillMaster.Active);
		SetName(LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, mSkill.id));
		SetLevel(act.SkillLv, mSkill.skill_max_level);
		SetDesc(GetActiveSkillDesc(mSkill, act.SkillLv));

		int remNum = (idx < unit.activeSkillAbility.Count && unit.activeSkillAbility[idx] != null) ? unit.activeSkillAbility[idx].RemNum : act.SkillCount;
		SetCount("使用回数" + remNum.ToString() + "/" + act.SkillCount.ToString());
	}

	/// <summary>
	/// バトル中：発動したスキルの名前だけ表示
	/// </summary>
	public void SetUpName(Unit unit, int idx)
	{
		UnitSkill.ActiveSkillParam act = GetActiveSkill(unit, idx);
		if (act == null)
			return;

		SetIcon(act.SkillID, ApiDef.eSkillMaster.Active);
		SetName(LocalizeText.GetLocalizeText(eLocalizeText.LocActiveSkillName, act.SkillID));
	}
	#endregion

	#region 内部処理
	void Update()
	{
		// 玉化の結果：StartTamakaが止めたタッチを、BOXを閉じるタッチで戻す
		if (_isTamaka && Input.GetMouseButtonDown(0))
		{
			_isTamaka = false;
			gameObject.SetActive(false);
			MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		}
	}

	private UnitSkill.ActiveSkillParam GetActiveSkill(Unit unit, int idx)
	{
		if (unit == null || unit.BaseSkill == null || idx < 0 || idx >= unit.BaseSkill.ActiveSkillList.Count)
		{
			LanritecDebug.LogError("スキル番号不正 " + idx, GetType().Name);
			return null;
		}
		return unit.BaseSkill.ActiveSkillList[idx];
	}

	/// <summary>
	/// アクティブスキルの説明文：スキルが持つアビリティ(最大3つ)の説明をレベルに応じた値で並べる
	/// </summary>
	private static string GetActiveSkillDesc(DataMaster.SkillActive mSkill, int level)
	{
		string desc = string.Empty;
		int[] abilityIds = { mSkill.method_param_1, mSkill.method_param_2, mSkill.method_param_3 };
		foreach (int abilityId in abilityIds)
		{
			if (abilityId <= 0)
				continue;
			ApiDef.LerpActiveSkill lerp = ApiDef.LerpActiveSkillLevel(abilityId, level, mSkill.skill_max_level);
			if (lerp == null || lerp.Ability == null)
				continue;
			if (desc.Length > 0)
				desc += "\n";
			desc += LocalizeText.GetAbilityDesc(abilityId, lerp.x, lerp.y, lerp.z, lerp.w);
		}
		return desc;
	}

	private void SetIcon(int mSkillId, ApiDef.eSkillMaster type)
	{
		if (_skillIcon != null)
			DataCommon.Data.SetIcon_Skill(ref _skillIcon, mSkillId, type);
	}

	private void SetName(string name)
	{
		if (_nameLabel != null)
			_nameLabel.text = name;
	}

	private void SetLevel(int level, int maxLevel)
	{
		if (_lvLabel != null)
			_lvLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText136, level, maxLevel);
	}

	private void SetDesc(string desc)
	{
		if (_descLabel != null)
			_descLabel.text = desc;
	}

	private void SetCount(string count)
	{
		if (_countLabel != null)
			_countLabel.text = count;
	}
	#endregion
}
