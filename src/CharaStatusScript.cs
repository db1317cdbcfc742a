/*
 * Fills a character detail panel whose four pages are stats, special attack, skills and profile.
 * The data comes from master data and, when present, the character's owned record. SetParam covers
 * either the player's own character or a master-only preview (tChara null). SetOtherParam covers
 * another user's character taken from help data. The tab handlers show one page at a time. Sub
 * skill slots open a change popup through a coroutine that runs on GameManager, then refresh the
 * slot from user data once the popup is gone.
 */
using UnityEngine;
using System.Collections;

public class CharaStatusScript : MonoBehaviour {
	/// <summary>
	/// UI root found by tag in SetParam; used as the parent for the skill change popup and the
	/// message dialog. SetOtherParam does not assign it.
	/// </summary>
	private GameObject _rootObj;

	//[<summary>--- ステータス ---</summary>
	[Header("--- ステータス ---") ]
	[SerializeField]
	private GameObject _statesObj;
	//----------------------------------------------------------
	[SerializeField]
	private LanritecUIButton _statesTab;
	//----------------------------------------------------------
	[SerializeField]
	private UILabel _statesTabLabel;

	/// <summary>
	/// Initialised from both the master and the owned record, so it can reflect owned state.
	/// </summary>
	[SerializeField]
	private CommonCharaIcon _charaIcon;					//<summary>アイコン</summary>
	//----------------------------------------------------------
	[SerializeField]
	private UILabel _type;
	[SerializeField]
	private UILabel _typeValue;
	[SerializeField]
	private UILabel _level;		//<summary>レベル／限界</summary>
	[SerializeField]
	private UILabel _levelValue;
	[SerializeField]
	private UILabel _levelLimitValue;
	[SerializeField]
	private UISlider _expGauge;			//<summary>経験値ゲージ</summary>
	[SerializeField]
	private UILabel _expValue;
	[SerializeField]
	private UILabel _expNextValue;
	[SerializeField]
	private UILabel _combat;			//<summary>戦闘力</summary>
	[SerializeField]
	private UILabel _combatValue;
	[SerializeField]
	private UILabel _hp;				//<summary>ＨＰ</summary>
	[SerializeField]
	private UILabel _hpValue;
	[SerializeField]
	private UILabel _atk;				//<summary>攻撃</summary>
	[SerializeField]
	private UILabel _atkValue;
	[SerializeField]
	private UILabel _def;				//<summary>防御</summary>
	[SerializeField]
	private UILabel _defValue;
	[SerializeField]
	private UILabel _rushAtk;			// ラッシュ攻撃
	[SerializeField]
	private UILabel _rushAtkValue;
	[SerializeField]
	private UILabel _speed;				//<summary>速さ</summary>
	[SerializeField]
	private UILabel _speedValue;
	[SerializeField]
	private UILabel _blow;				//<summary>衝撃力</summary>
	[SerializeField]
	private UILabel _blowValue;
	[SerializeField]
	private UILabel _critical;			//<summary>クリティカル</summary>
	[SerializeField]
	private UILabel _criticalValue;
	[SerializeField]
	private UILabel _prm;				//<summary>ランク</summary>
	[SerializeField]
	private UILabel _prmValue;
	[SerializeField]
	private UILabel _prmDef;			//<summary>ランク防備</summary>
	[SerializeField]
	private UILabel _prmDefValue;

	//[<summary>--- 必殺技 ---</summary>
	[Header("--- 必殺技 ---") ]
	[SerializeField]
	private GameObject _specialObj;
	//----------------------------------------------------------
	[SerializeField]
	private LanritecUIButton _specialTab;
	//----------------------------------------------------------
	[SerializeField]
	private UILabel _specialTabLabel;
	[SerializeField]
	private UILabel _specialName;			//<summary>名称</summary>
	[SerializeField]
	private UILabel _specialNameVal;
	[SerializeField]
	private UILabel _specialDesc;			//<summary>説明</summary>

	//[<summary>--- スキル ---</summary>
	[Header("--- スキル ---") ]
	[SerializeField]
	private GameObject _skillObj;
	//----------------------------------------------------------
	[SerializeField]
	private LanritecUIButton _skillTab;
	//----------------------------------------------------------
	[SerializeField]
	private UIChara_SkillItem[] _skillItems;
	/// <summary>
	/// Instantiated under _rootObj by CrSkillChange for sub slots 3 and 4.
	/// </summary>
	[SerializeField]
	private GameObject _changeWindowPref;
	/// <summary>
	/// Lock overlays on the sub skill slots; shown below level 20 and for master-only previews.
	/// </summary>
	[SerializeField]
	private GameObject _skillLock_SubA;
	[SerializeField]
	private GameObject _skillLock_SubP;

	//[<summary>--- パラメータ ---</summary>
	[Header("--- パラメータ ---") ]
	[SerializeField]
	private GameObject _profileObj;
	//----------------------------------------------------------
	[SerializeField]
	private LanritecUIButton _profileTab;
	//----------------------------------------------------------
	[SerializeField]
	private UILabel _profileTabLabel;

	[SerializeField]
	private UIScrollView _profileScroll;
	[SerializeField]
	private UILabel _charaRealName;
	[SerializeField]
	private UILabel _charaCV;
	[SerializeField]
	private UILabel _charaStory;


	/// <summary>
	/// When set, SkillChangeOther and OnPushLock ask it whether UI events are accepted; when null,
	/// that check is skipped.
	/// </summary>
	private SyvoraUIEventMgr _evtMgr;

	private ApiDef.help_userData _otherUserData;

	/// <summary>
	/// Handle of the running skill change coroutine, which is owned by GameManager; the coroutine
	/// clears it when it ends normally.
	/// </summary>
	private Coroutine _crSkillChange;
	/// <summary>
	/// When false, skill slot taps and lock taps are ignored.
	/// </summary>
	[HideInInspector]
	public bool IsSkillChangable = true;



	//--------------------------------------------------------------------------------------
	public SyvoraUIEventMgr EvtMgr	{ set { _evtMgr = value; }}

	//--------------------------------------------------------------------------------------
	private void LocalizeLabels() {
		// Static headings; both setters call this before filling in values.
		_statesTabLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText31);
		_specialTabLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText32);
		_profileTabLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText33);

		_type.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText87);
		_level.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText34);
		_combat.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText35);
		_hp.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText36);
		_atk.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText37);
		_def.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText38);
		_rushAtk.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText67);
		_blow.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText39);
		_critical.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText40);
		_speed.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText41);
		_prm.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText42);
		_prmDef.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText43);

		_specialName.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText47);
	}



	//--------------------------------------------------------------------------------------
	// パラメータセット
	public void SetParam(DataMaster.Char mChar, ApiDef.t_charData tChara, SyvoraUIEventMgr evtMgr) {
		_evtMgr = evtMgr;
		_rootObj = GameObject.FindGameObjectWithTag("UIRoot");

		LocalizeLabels();


		_charaIcon.Init(mChar, tChara);
		_typeValue.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocCharType, mChar.id);
		_charaRealName.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharRealName, mChar.id);
		_charaCV.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharCV, mChar.id);
		_charaStory.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharDesc, mChar.id);


		if (tChara != null) {
			// The limit comes from the character's current awake stage, so it changes as the stage
			// rises.
			int maxLevel = DataMaster.GetAwakeInfo(tChara.AwakeId).max_level;

			// At the cap the gauge is full and the exp text is blank; _expNextValue keeps whatever
			// it held before.
			if (tChara.Level == maxLevel) {
				// 限界レベルなら
				int currentExp = 0;
				_expGauge.value = 1.0f;
				_expValue.text = string.Empty;
			} else {
				// Exp is counted from the start of the current level, using table 2's threshold.
				// Example: Exp 1500 with a level threshold of 1200 gives 300. If the next level is
				// at 1800, the gauge reads 0.5 and the labels read "300" and "/600".
				int currentExp = (int)(tChara.Exp - DataMaster.GetLevelInfo(2, tChara.Level).exp);
				int maxExp = GetRelativeExp(tChara.Level, maxLevel);
				_expGauge.value = (float)currentExp / maxExp;
				_expValue.text = currentExp.ToString("#,0");
				_expNextValue.text = "/" + maxExp.ToString("#,0");
			}


			_levelValue.text = tChara.Level.ToString();
			// "00" pads single digits, so 9 shows as "/09" and 50 as "/50"; "#,0" groups
			// thousands, so 12345 shows as "12,345".
			_levelLimitValue.text = "/" + maxLevel.ToString("00");
			_combatValue.text = tChara.Lerp.CombatPoint.ToString("#,0");
			_hpValue.text = tChara.Lerp.Hp.ToString("#,0");
			_atkValue.text = tChara.Lerp.Attack.ToString("#,0");
			_defValue.text = tChara.Lerp.Defence.ToString("#,0");
			_rushAtkValue.text = tChara.Lerp.Rush.ToString("#,0");
			// Ratios use "#,0.00", so 1.5 shows as "1.50"; critical also gets a "%" suffix.
			_blowValue.text = tChara.Lerp.SmashPower.ToString("#,0.00");
			_criticalValue.text = tChara.Lerp.Critical.ToString("#,0.00") + "%";
			_speedValue.text = tChara.Lerp.Speed.ToString("#,0.00");
			_prmValue.text = tChara.Lerp.Rapid.ToString("#,0.00");
			_prmDefValue.text = tChara.Lerp.AntiRapid.ToString("#,0.00");

			string str;
			// MaxAwake 0 uses the normal special; any other value uses the evolved name, ability
			// types and EvoSpAttack values. The first ability is always described. The second and
			// third are added on new lines only when their type is above 0. Each row passes four
			// parameters.
			if (tChara.MaxAwake == 0) {
				_specialNameVal.text = LocalizeText.GetLocalizeText(eLocalizeText.LocSpAttackName, mChar.id);
				str = LocalizeText.GetAbilityDesc(mChar.sp_attack_type[0], tChara.Lerp.SpAttack[0][0], tChara.Lerp.SpAttack[0][1], tChara.Lerp.SpAttack[0][2], tChara.Lerp.SpAttack[0][3]);
				if (0 < mChar.sp_attack_type[1]) {
					str += ("\n" + LocalizeText.GetAbilityDesc(mChar.sp_attack_type[1], tChara.Lerp.SpAttack[1][0], tChara.Lerp.SpAttack[1][1], tChara.Lerp.SpAttack[1][2], tChara.Lerp.SpAttack[1][3]));
				}
				if (0 < mChar.sp_attack_type[2]) {
					str += ("\n" + LocalizeText.GetAbilityDesc(mChar.sp_attack_type[2], tChara.Lerp.SpAttack[2][0], tChara.Lerp.SpAttack[2][1], tChara.Lerp.SpAttack[2][2], tChara.Lerp.SpAttack[2][3]));
				}
				_specialDesc.text = str;
			} else {
				_specialNameVal.text = LocalizeText.GetLocalizeText(eLocalizeText.LocEvoSpAttackName, mChar.id);
				str = LocalizeText.GetAbilityDesc(mChar.evo_sp_attack_type[0], tChara.Lerp.EvoSpAttack[0][0], tChara.Lerp.EvoSpAttack[0][1], tChara.Lerp.EvoSpAttack[0][2], tChara.Lerp.EvoSpAttack[0][3]);
				if (0 < mChar.evo_sp_attack_type[1]) {
					str += ("\n" + LocalizeText.GetAbilityDesc(mChar.evo_sp_attack_type[1], tChara.Lerp.EvoSpAttack[1][0], tChara.Lerp.EvoSpAttack[1][1], tChara.Lerp.EvoSpAttack[1][2], tChara.Lerp.EvoSpAttack[1][3]));
				}
				if (0 < mChar.evo_sp_attack_type[2]) {
					str += ("\n" + LocalizeText.GetAbilityDesc(mChar.evo_sp_attack_type[2], tChara.Lerp.EvoSpAttack[2][0], tChara.Lerp.EvoSpAttack[2][1], tChara.Lerp.EvoSpAttack[2][2], tChara.Lerp.EvoSpAttack[2][3]));
				}
				_specialDesc.text = str;
			}


			int skillId = 0;
			// Looks up the user's skill records for the character's four equipped ids; a slot with
			// no match gets null.
			ApiDef.t_skillData[] _skills = new ApiDef.t_skillData[]{
				DataUserInfo.Data.SkillList.Find((ApiDef.t_skillData x) => { return x.Id == tChara.Skill[0]; }),
				DataUserInfo.Data.SkillList.Find((ApiDef.t_skillData x) => { return x.Id == tChara.Skill[1]; }),
				DataUserInfo.Data.SkillList.Find((ApiDef.t_skillData x) => { return x.Id == tChara.Skill[2]; }),

				DataUserInfo.Data.SkillList.Find((ApiDef.t_skillData x) => { return x.Id == tChara.Skill[3]; })
			};

			// Main slots take their skill id from master data. Each callback passes a 1-based slot
			// number, so slots 1 and 2 only show a balloon in SkillChange.
			_skillItems[0].Init(ApiDef.eSkillMaster.Active, mChar.skill[0], _skills[0], Define.eSkillType.Main, tChara.AwakeId, null, (tSkill)=>{ SkillChange(tSkill, tChara, 1); }, null);
			_skillItems[1].Init(ApiDef.eSkillMaster.Passive, mChar.skill[1], _skills[1], Define.eSkillType.Main, tChara.AwakeId, null, (tSkill) => { SkillChange(tSkill, tChara, 2); }, null);

			// Sub slots show the owned record's SkillId, or 0 when nothing is equipped.
			skillId = _skills[2] == null ? 0 : _skills[2].SkillId;
			_skillItems[2].Init(ApiDef.eSkillMaster.Active, skillId, _skills[2], Define.eSkillType.Sub, tChara.AwakeId, null, (tSkill) => { SkillChange(tSkill, tChara, 3); }, null);

			skillId = _skills[3] == null ? 0 : _skills[3].SkillId;
			_skillItems[3].Init(ApiDef.eSkillMaster.Passive, skillId, _skills[3], Define.eSkillType.Sub, tChara.AwakeId, null, (tSkill) => { SkillChange(tSkill, tChara, 4); }, null);

			// The level 20 threshold here matches the 20 passed to the lock message in OnPushLock;
			// change both together.
			if (tChara.Level < 20) {
				// スキル固定
				_skillLock_SubA.SetActive(true);
				_skillLock_SubP.SetActive(true);
			} else {
				_skillLock_SubA.SetActive(false);
				_skillLock_SubP.SetActive(false);
			}
		} else {
			// Preview uses awake stage 1's cap and shows level 1 with base master stats.
			int maxLevel = DataMaster.GetAwakeInfo(1).max_level;

			// Preview has no exp, so the gauge is hidden.
			_expGauge.gameObject.SetActive(false);

			_levelValue.text = "1";
			_levelLimitValue.text = "/" + maxLevel.ToString("00");
			_combatValue.text = mChar.CombatPoint.ToString("#,0");
			_hpValue.text = mChar.hp.ToString("#,0");
			_atkValue.text = mChar.attack.ToString("#,0");
			_defValue.text = mChar.defence.ToString("#,0");
			_rushAtkValue.text = mChar.rush.ToString("#,0");
			_blowValue.text = mChar.attack_smash_power.ToString("#,0.00");
			_criticalValue.text = mChar.critical.ToString("#,0.00") + "%";
			_speedValue.text = mChar.speed.ToString("#,0.00");
			_prmValue.text = mChar.rapid.ToString("#,0.00");
			_prmDefValue.text = mChar.anti_rapid.ToString("#,0.00");


			_specialNameVal.text = LocalizeText.GetLocalizeText(eLocalizeText.LocSpAttackName, mChar.id);
			// Preview descriptions use the ability master's minimum x, y, z and w values instead
			// of leveled ones.
			string str = LocalizeText.GetAbilityDesc(mChar.sp_attack_type[0], DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).x_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).y_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).z_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[0]).w_min);
			if (0 < mChar.sp_attack_type[1]) {
				str += ("\n" + LocalizeText.GetAbilityDesc(mChar.sp_attack_type[1], DataMaster.GetAbilityInfo(mChar.sp_attack_type[1]).x_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[1]).y_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[1]).z_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[1]).w_min));
			}
			if (0 < mChar.sp_attack_type[2]) {
				str += ("\n" + LocalizeText.GetAbilityDesc(mChar.sp_attack_type[2], DataMaster.GetAbilityInfo(mChar.sp_attack_type[2]).x_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[2]).y_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[2]).z_min, DataMaster.GetAbilityInfo(mChar.sp_attack_type[2]).w_min));
			}
			_specialDesc.text = str;


			// Preview slots get no user record, awake 0 and no tap callback; both sub slots are
			// empty.
			_skillItems[0].Init(ApiDef.eSkillMaster.Active, mChar.skill[0], null, Define.eSkillType.Main, 0, null, null, null);
			_skillItems[1].Init(ApiDef.eSkillMaster.Passive, mChar.skill[1], null, Define.eSkillType.Main, 0, null, null, null);
			_skillItems[2].Init(ApiDef.eSkillMaster.Active, 0, null, Define.eSkillType.Sub, 0, null, null, null);
			_skillItems[3].Init(ApiDef.eSkillMaster.Passive, 0, null, Define.eSkillType.Sub, 0, null, null, null);

			// スキル固定
			_skillLock_SubA.SetActive(true);
			_skillLock_SubP.SetActive(true);
		}

		// Moves the profile scroll back to the top and updates its bar after the profile text
		// changes.
		_profileScroll.ResetPosition();
		_profileScroll.OnScrollBar();
	}

	// パラメータセット
	public void SetOtherParam(ApiDef.help_userData otherUserData, SyvoraUIEventMgr evtMgr) {
		_otherUserData = otherUserData;

		DataMaster.Char mChar = _otherUserData.CharData.m_char;
		ApiDef.t_charData tChara = _otherUserData.CharData.t_char;

		// Without an owned record, the method logs and returns, leaving the panel unchanged; there
		// is no preview fallback here.
		if (tChara == null) {
			LanritecDebug.LogError("キャラ指定が不正", "?");
			return;
		}

		_charaIcon.Init(mChar, tChara);
		_typeValue.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocCharType, mChar.id);

		_evtMgr = evtMgr;
		LocalizeLabels();

		_charaRealName.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharRealName, mChar.id);
		_charaCV.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharCV, mChar.id);
		_charaStory.text = LocalizeText.GetLocalizeText(eLocalizeText.LocCharDesc, mChar.id);

		// Despite its name, this holds the maximum level of the current awake stage.
		int maxAwake = DataMaster.GetAwakeInfo(tChara.AwakeId).max_level;

		// Another user's exp is not shown, so the gauge is hidden.
		_expGauge.gameObject.SetActive(false);

		_levelValue.text = tChara.Level.ToString();
		_levelLimitValue.text = "/" + maxAwake.ToString("00");
		_combatValue.text = tChara.Lerp.CombatPoint.ToString("#,0");
		_hpValue.text = tChara.Lerp.Hp.ToString("#,0");
		_atkValue.text = tChara.Lerp.Attack.ToString("#,0");
		_defValue.text = tChara.Lerp.Defence.ToString("#,0");
		_rushAtkValue.text = tChara.Lerp.Rush.ToString("#,0");
		_blowValue.text = tChara.Lerp.SmashPower.ToString("#,0.00");
		_criticalValue.text = tChara.Lerp.Critical.ToString("#,0.00") + "%";
		_speedValue.text = tChara.Lerp.Speed.ToString("#,0.00");
		_prmValue.text = tChara.Lerp.Rapid.ToString("#,0.00");
		_prmDefValue.text = tChara.Lerp.AntiRapid.ToString("#,0.00");

		string str;
		if (tChara.MaxAwake == 0) {
			_specialNameVal.text = LocalizeText.GetLocalizeText(eLocalizeText.LocSpAttackName, mChar.id);
			str = LocalizeText.GetAbilityDesc(mChar.sp_attack_type[0], tChara.Lerp.SpAttack[0][0], tChara.Lerp.SpAttack[0][1], tChara.Lerp.SpAttack[0][2], tChara.Lerp.SpAttack[0][3]);
			if (0 < mChar.sp_attack_type[1]) {
				str += ("\n" + LocalizeText.GetAbilityDesc(mChar.sp_attack_type[1], tChara.Lerp.SpAttack[1][0], tChara.Lerp.SpAttack[1][1], tChara.Lerp.SpAttack[1][2], tChara.Lerp.SpAttack[1][3]));
			}
			if (0 < mChar.sp_attack_type[2]) {
				str += ("\n" + LocalizeText.GetAbilityDesc(mChar.sp_attack_type[2], tChara.Lerp.SpAttack[2][0], tChara.Lerp.SpAttack[2][1], tChara.Lerp.SpAttack[2][2], tChara.Lerp.SpAttack[2][3]));
			}
			_specialDesc.text = str;
		} else {
			_specialNameVal.text = LocalizeText.GetLocalizeText(eLocalizeText.LocEvoSpAttackName, mChar.id);
			str = LocalizeText.GetAbilityDesc(mChar.evo_sp_attack_type[0], tChara.Lerp.EvoSpAttack[0][0], tChara.Lerp.EvoSpAttack[0][1], tChara.Lerp.EvoSpAttack[0][2], tChara.Lerp.EvoSpAttack[0][3]);
			if (0 < mChar.evo_sp_attack_type[1]) {
				str += ("\n" + LocalizeText.GetAbilityDesc(mChar.evo_sp_attack_type[1], tChara.Lerp.EvoSpAttack[1][0], tChara.Lerp.EvoSpAttack[1][1], tChara.Lerp.EvoSpAttack[1][2], tChara.Lerp.EvoSpAttack[1][3]));
			}
			if (0 < mChar.evo_sp_attack_type[2]) {
				str += ("\n" + LocalizeText.GetAbilityDesc(mChar.evo_sp_attack_type[2], tChara.Lerp.EvoSpAttack[2][0], tChara.Lerp.EvoSpAttack[2][1], tChara.Lerp.EvoSpAttack[2][2], tChara.Lerp.EvoSpAttack[2][3]));
			}
			_specialDesc.text = str;
		}

		_profileScroll.ResetPosition();
		_profileScroll.OnScrollBar();


		// The other user's skills come from the help data; every slot's callback routes to
		// SkillChangeOther, which only shows a refusal.
		_skillItems[0].Init(ApiDef.eSkillMaster.Active, mChar.skill[0], _otherUserData.skills[0], Define.eSkillType.Main, 0, null, (tSkill)=>{ SkillChangeOther(tSkill); }, null);
		_skillItems[1].Init(ApiDef.eSkillMaster.Passive, mChar.skill[1], _otherUserData.skills[1], Define.eSkillType.Main, 0, null, (tSkill) => { SkillChangeOther(tSkill); }, null);
		_skillItems[2].Init(ApiDef.eSkillMaster.Active, _otherUserData.skills[2] == null ? 0 : _otherUserData.skills[2].SkillId, _otherUserData.skills[2], Define.eSkillType.Sub, 0, null, (tSkill) => { SkillChangeOther(tSkill); }, null);
		_skillItems[3].Init(ApiDef.eSkillMaster.Passive, _otherUserData.skills[3] == null ? 0 : _otherUserData.skills[3].SkillId, _otherUserData.skills[3], Define.eSkillType.Sub, 0, null, (tSkill) => { SkillChangeOther(tSkill); }, null);

		// スキル固定
		_skillLock_SubA.SetActive(false);
		_skillLock_SubP.SetActive(false);
	}


	//--------------------------------------------------------------------------------------
	private int GetRelativeExp(int currentLevel, int maxLevel) {
		// Returns the exp span from currentLevel to the next level, or 0 at the cap; SetParam
		// calls it only below the cap.
		int exp = 1;
		if (currentLevel == maxLevel) {
			exp = 0;
		} else {
			exp = (int)(DataMaster.GetLevelInfo(2, (currentLevel+1)).exp - DataMaster.GetLevelInfo(2, currentLevel).exp);
		}

		// A negative span from the level table is logged and replaced by 1, so the caller's
		// division stays positive.
		if (exp < 0) {
			LanritecDebug.LogErrorContinue("最大経験値取得エラー", "StatesWindow");
			return 1;
		} else {
			return exp;
		}
	}

	//--------------------------------------------------------------------------------------
	public void OnPushStatesTab() {
		// Each tab handler shows only its own page and disables only its own button while that
		// page is visible.
		_statesObj.SetActive(true);
		_statesTab.isEnabled = false;

		_specialObj.SetActive(false);
		_specialTab.isEnabled = true;

		_skillObj.SetActive(false);
		_skillTab.isEnabled = true;

		_profileObj.SetActive(false);
		_profileTab.isEnabled = true;

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}

	//--------------------------------------------------------------------------------------
	public void OnPushSpecialsTab() {
		_statesObj.SetActive(false);
		_statesTab.isEnabled = true;

		_specialObj.SetActive(true);
		_specialTab.isEnabled = false;

		_skillObj.SetActive(false);
		_skillTab.isEnabled = true;

		_profileObj.SetActive(false);
		_profileTab.isEnabled = true;

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}

	//--------------------------------------------------------------------------------------
	public void OnPushSkillTab() {
		_statesObj.SetActive(false);
		_statesTab.isEnabled = true;

		_specialObj.SetActive(false);
		_specialTab.isEnabled = true;

		_skillObj.SetActive(true);
		_skillTab.isEnabled = false;

		_profileObj.SetActive(false);
		_profileTab.isEnabled = true;

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}

	//--------------------------------------------------------------------------------------
	public void OnPushProfileTab() {
		_statesObj.SetActive(false);
		_statesTab.isEnabled = true;

		_specialObj.SetActive(false);
		_specialTab.isEnabled = true;

		_skillObj.SetActive(false);
		_skillTab.isEnabled = true;

		_profileObj.SetActive(true);
		_profileTab.isEnabled = false;

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
	}


	//--------------------------------------------------------------------------------------
	private void SkillChange(ApiDef.t_skillData tSkill, ApiDef.t_charData tChara, int slotNo) {
		// Gate ahead of both branches; unlike SkillChangeOther, the event manager is not consulted
		// here.
		if (!IsSkillChangable)	return;

		// Sub slots 3 and 4 open the change popup; main slots 1 and 2 play a sound and show the
		// HeroText128 balloon.
		if (3 <= slotNo) {
			// Stops any previous run before a new one is started and stored.
			if (_crSkillChange != null)	StopCoroutine(_crSkillChange);
			// The coroutine belongs to GameManager, so deactivating this panel does not stop it.
			_crSkillChange = GameManager.Instance.StartCoroutine(CrSkillChange(tSkill, tChara, slotNo));
		} else {
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			CommonDialogManager.Instance.ShowBalloonPopup(gameObject, Vector3.zero,
				LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText128), 1.5f, NGUIText.Alignment.Center);
		}
	}

	private IEnumerator CrSkillChange(ApiDef.t_skillData tSkill, ApiDef.t_charData tChara, int slotNo) {
		// For the popup, no is the sub slot index (1 or 2) and st is the awake stage's value for
		// that slot.
		int no = 0;
		int st = 0;
		int tCharaId = tChara.Id;

		switch (slotNo) {
		case 3:
			no = 1;
			st = DataMaster.GetAwakeInfo(tChara.AwakeId).equip_m_skill_stage_1;
			break;
		case 4:
			no = 2;
			st = DataMaster.GetAwakeInfo(tChara.AwakeId).equip_m_skill_stage_2;
			break;
		default:
			// Any other slot number logs and ends without opening a popup.
			LanritecDebug.LogError("スロット番号不正 " + slotNo, "?");
			yield break;
		}

		var go = NGUITools.AddChild(_rootObj, _changeWindowPref);
		UIChara_SkillChangePopup sup = go.GetComponent<UIChara_SkillChangePopup>();
		sup.Init(tSkill, no, st, tCharaId, null);
		// Waits a frame at a time until the popup is destroyed; Unity's null check becomes true
		// after Destroy.
		while (sup != null) {
			yield return null;
		}

		// Reads the character's current record again by id; slot 3 maps to index 2 and slot 4 to
		// index 3.
		var skl = DataUserInfo.GetCharDtatRef(tCharaId).t_skill[slotNo-1];
		// The casts force a reference comparison, so the slot refreshes only when a different
		// record, or none, is now equipped.
		if ((object)skl != (object)tSkill) {
			if (skl != null) {
				_skillItems[slotNo-1].ChangeSkill(skl.Type, skl.SkillId, skl);
			} else {
				// Empties the slot and keeps the previous skill's type.
				_skillItems[slotNo-1].ChangeSkill(tSkill.Type, 0, null);
			}
		}

		_crSkillChange = null;
	}

	private void SkillChangeOther(ApiDef.t_skillData tSkill) {
		if (!IsSkillChangable)	return;
		// Both gates must pass before the refusal dialog appears.
		if (_evtMgr != null && !_evtMgr.IsUIEventAcceptable(true))	return;

		// The dialog coroutine runs on GameManager and is parented to _rootObj.
		GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
			_rootObj, CommonDialogManager.eTitleKind.Confirm, "(仮)他者のヒーローのスキルを\n変更することはできません"));

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
	}

	//--------------------------------------------------------------------------------------
	// スキル開放条件説明
	public void OnPushLock() {
		if (!IsSkillChangable)	return;
		if (_evtMgr != null && !_evtMgr.IsUIEventAcceptable(true))	return;

		// The 20 formatted into HeroText129 is the same level threshold SetParam uses for the
		// locks.
		CommonDialogManager.Instance.ShowBalloonPopup(gameObject, Vector3.zero,
			LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText129, 20), 1.5f, NGUIText.Alignment.Center);

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
	}
}
