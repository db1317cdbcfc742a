/*
 * Fills a battle unit's stats, hit-effect types, collider, sprite scale and ability and skill
 * lists from one of three sources. When the communication flag is off, player-side units read
 * player character data and enemy units read the enemy master tables. When the flag is on, units
 * read the manager's local unit, ability and skill tables. Each path writes into the shared Param,
 * the ability holders (AtkAbility, SAtkAbility, SpAbility) and _baseSkill. It then resets the SP
 * counter and snapshots Param into DefaultParam. Afterwards the status and damage canvases are
 * placed from the final collider size, and any exception puts the battle manager into its error
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public partial class Unit : MonoBehaviour {

	/// <summary>
	/// Param.UnitMID must already be set before this runs, because it is read here for names and
	/// lookups but never assigned. The ability and skill lists are only appended to, so calling
	/// this twice on one unit adds each entry twice. c_data and s_data only matter for player
	/// units: c_data is used in multiplayer, and s_data picks which skill loop runs.
	/// </summary>
	public void UnitDataSet( ApiDef.t_charData c_data = null ,ApiDef.t_skillData[] s_data = null )
	{
		// Every path below looks rows up with Find and then reads fields from them without a null
		// check, and also calls Enum.Parse on master strings. A missing row or an unknown enum
		// name throws, and the catch at the end handles it. Fields assigned before the throw keep
		// their values.
		try {
				// With the flag off, data comes from the player and master tables. With it on, the
				// else branch reads b_Mgr's local data lists for every unit, whether ally or
				// enemy.
				if (!DataCommon.Data.Common.NotCommApi) {
						// Player-side units take this branch, and enemies take the master-data
						// branch further down.
						if (!isEnemy) {
								//頭目設定。フレンドならそのフレンドデータを採用。それ以外なら自分のデータを採用。
								DataUserInfo.CharDtatRef UnitData;
								// The friend check comes first, so a friend unit always uses the
								// helper's data, even in multiplayer or the tutorial.
								if (isFriendUnit) {
										//フレンド係だったら
										UnitData = b_Mgr.APIBattleData.HelpUser.CharData;

								} else if (!b_Mgr.isMultiPlay || c_data == null) {


										//自分自身のキャラ情報をリロード
										if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1) {
												//チュートリアルバトルなら専用のデータを参考に
												UnitData = DataUserInfo.GetCharDtatRefTuto (b_Mgr.PlayerID [0]);
										} else {
												// For your own unit outside the tutorial, the data
												// comes from UnitTID.
												UnitData = DataUserInfo.GetCharDtatRef (UnitTID);
										}
								} else {
										// This is reached only when multiplay is on and c_data is
										// non-null. The character is then built from the supplied
										// server data and skills rather than from local user data.
										UnitData = DataUserInfo.GetCharDtatRef (c_data, s_data);
								}


		
								// ユニットに反映
								Param.UnitID = UnitData.t_char.Id;
										
								// The object name and the display name come from the same
								// localized lookup keyed by UnitMID, so the two always match.
								gameObject.name = LocalizeText.GetLocalizeText (eLocalizeText.LocCharName_jp, Param.UnitMID);
								Param.UnitName = LocalizeText.GetLocalizeText (eLocalizeText.LocCharName_jp, Param.UnitMID);//↑と同じ文字数制限をかけるなら

								// The numeric attack_length from master data is cast straight to
								// the unit-type enum, so its integer must match an enum member's
								// value.
								_UnitType = (Unit_Base.eUnitType)UnitData.m_char.attack_length;
								// Attribute id is cast the same way: no range check happens.
								Param.UnitAttribute = (Unit_Base.eAttribute)UnitData.m_char.m_attribute_id;



								// 頭目ステータス設定
								Param.MAXHP = UnitData.t_char.Lerp.Hp;
								// HP starts equal to MAXHP, so every unit enters battle at full
								// health.
								Param.HP = UnitData.t_char.Lerp.Hp;
								// The combat stats are copied from t_char.Lerp, which holds the
								// values already computed for this character. Nothing is scaled
								// here.
								Param.AtkPower = UnitData.t_char.Lerp.Attack;
								Param.RAtkPower = UnitData.t_char.Lerp.Rush;
								Param.CAtkpower = UnitData.t_char.Lerp.FusionAttack;
								// Critical, defense and fusion-defense cut keep the same units the
								// Lerp data uses.
								Param.Critical = UnitData.t_char.Lerp.Critical;
								Param.Defense = UnitData.t_char.Lerp.Defence;
								Param.CDefense = UnitData.t_char.Lerp.FusionDefCut;
								// Speed, Rapid and AntiRapid map onto Speed, Fast and AntiFast
								// under different names.
								Param.Speed = UnitData.t_char.Lerp.Speed;
								Param.Fast = UnitData.t_char.Lerp.Rapid;
								Param.AntiFast = UnitData.t_char.Lerp.AntiRapid;
								// Smash power feeds knock-back, together with AntiNockBack below.
								Param.AtkSmashPower = UnitData.t_char.Lerp.SmashPower;
								
								// The hit-sound/effect types for normal, rush and SP attacks come
								// from master data, not Lerp, so they do not change with level.
								Param.NormalHitType = UnitData.m_char.hit_se_normal;
								Param.RushHitType = UnitData.m_char.hit_se_rush;
								Param.SPHitType = UnitData.m_char.hit_se_sp;
								
								// AntiSmash and AntiSmashAdd map to AntiNockBack and
								// AntiNockBackAdd.
								Param.AntiNockBack = UnitData.t_char.Lerp.AntiSmash;
								Param.AntiNockBackAdd = UnitData.t_char.Lerp.AntiSmashAdd;
								// Special-effect id, SP gain per hit and timing-effect type also
								// come from master data.
								Param.SpID = UnitData.m_char.m_special_effect_id;
								Param.SpGetPoint = UnitData.m_char.sp_get_point;
								// TimingEffectType is set for player units and in the local-data
								// path. It is not set in the enemy master branch.
								Param.TimingEffectType = UnitData.m_char.timing_effect_type;

								// A boss enemy raises this to 2 in the other branches, but player
								// units stay at 1.
								Param.AttackCount = 1;//基本的には攻撃回数１

								if( isEnemy ){
										Param.AtkName = string.Empty;
								}
								else{
										// 男女アビリティ差分
										Param.AtkName = string.Empty;
								}

								//コライダーサイズ調整
								Param.AttackRange = new Vector3 (UnitData.m_char.rect_x, UnitData.m_char.rect_y, 0.1f);
								// The box collider takes the master rect size. Its center y is
								// half the height, so the box's bottom sits on the unit's pivot:
								// rect_y 2 gives center 1, and the box spans 0 to 2.
								GetComponent <BoxCollider> ().size = Param.AttackRange;
								GetComponent <BoxCollider> ().center = new Vector3 (0.0f, Param.AttackRange.y / 2, 0.1f);

								// A scale other than 1 multiplies both spine skeleton transforms
								// and the collider together, so the visuals and the hit box stay
								// in proportion.
								if( UnitData.m_char.scale != 1.0f ){
										// This scales the existing localScale rather than
										// replacing it, so any scale already on the skeleton
										// object is kept and multiplied.
										GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale = new Vector3(
												GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.x * UnitData.m_char.scale,
												GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.y * UnitData.m_char.scale,
												GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.z * UnitData.m_char.scale);

										// The effect skeleton is scaled by the same factor so that
										// effects line up with the body.
										GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale = new Vector3(
												GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.x * UnitData.m_char.scale,
												GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.y * UnitData.m_char.scale,
												GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.z * UnitData.m_char.scale);
										
										// The collider is resized after the rect was applied
										// above. For example, rect_y 2 with scale 1.5 gives size.y
										// 3.
										GetComponent <BoxCollider>().size = new Vector3(
												GetComponent <BoxCollider>().size.x * UnitData.m_char.scale,
												GetComponent <BoxCollider>().size.y * UnitData.m_char.scale,
												GetComponent <BoxCollider>().size.z * UnitData.m_char.scale);
										
										// Center y is scaled by the same factor, so the box still
										// starts at the pivot: 1 × 1.5 = 1.5 for a height of 3.
										// Center z becomes 0 here instead of the 0.1 used above.
										GetComponent <BoxCollider> ().center = new Vector3 ( 0.0f, GetComponent <BoxCollider> ().center.y * UnitData.m_char.scale, 0.0f);

								}

								// The cut-in pivot is stored for the special-attack cut-in
								// display.
								Param.CutInPivot = new Vector2(UnitData.m_char.cut_in_pivot_x,UnitData.m_char.cut_in_pivot_y);
								// AwakeId is read again below through GetAwakeInfo to decide how
								// many skill slots are unlocked.
								Param.EvolutionId = UnitData.t_char.EvolutionId;
								Param.AwakeId = UnitData.t_char.AwakeId;
			
		

								//アビリティパラメータセット
								DataMaster.Ability mA = DataMaster.mAbility.Find(a => a.id == UnitData.m_ability_attack.id);
								
								// The normal attack gets one ability entry, built from the ability
								// master row matched by id.
								Ability_Base.AbilityParam mAP = new Ability_Base.AbilityParam();

								// Category, range and target are stored as strings in master data
								// and parsed by enum name. Enum.Parse is case-sensitive, and an
								// unknown name throws.
								mAP.AbilityCategory      = (Ability_Base.eAbilityType)Enum.Parse(typeof(Ability_Base.eAbilityType), mA.ability_category);
								// The effect name is copied as a plain string.
								mAP.AbilityEffectName = mA.ability_effect_name;
								mAP.RangeType                 = (Ability_Base.eRange)Enum.Parse(typeof(Ability_Base.eRange), mA.range_type);
								mAP.TargetType                = (Ability_Base.eTargetType)Enum.Parse(typeof(Ability_Base.eTargetType), mA.target_type);
								// The four ability values use the _min columns of the master row.
								mAP.x = mA.x_min;
								mAP.y = mA.y_min;
								mAP.z = mA.z_min;
								// Only x, y, z and w are filled. TargetAttr is left at its default
								// in this path.
								mAP.w = mA.w_min;
								//最大LVのパラ値を参照
								AtkAbility.UnitAbilityParams.Add(mAP);

								//突進型アビリティ設定
								DataMaster.Ability mA_2 = DataMaster.mAbility.Find(a => a.id == UnitData.m_ability_rush.id);
								
								// The rush attack follows the same pattern with m_ability_rush,
								// and its entry goes into SAtkAbility.
								Ability_Base.AbilityParam mAP_2 = new Ability_Base.AbilityParam();

								// As with the normal attack, an unknown category, range or target
								// name throws and ends setup in the catch.
								mAP_2.AbilityCategory    = (Ability_Base.eAbilityType)Enum.Parse(typeof(Ability_Base.eAbilityType), mA_2.ability_category);
								mAP_2.AbilityEffectName  = mA_2.ability_effect_name;
								mAP_2.RangeType          = (Ability_Base.eRange)Enum.Parse(typeof(Ability_Base.eRange), mA_2.range_type);
								mAP_2.TargetType         = (Ability_Base.eTargetType)Enum.Parse(typeof(Ability_Base.eTargetType), mA_2.target_type);

								// Rush values also use the _min columns.
								mAP_2.x = mA_2.x_min;
								mAP_2.y = mA_2.y_min;
								mAP_2.z = mA_2.z_min;
								mAP_2.w = mA_2.w_min;
								
								//最大LVのパラ値を参照
								SAtkAbility.UnitAbilityParams.Add(mAP_2);


								// A character with MaxAwake 0 uses the normal SP ability list and
								// SpAttack values. Any other value switches to the max list and
								// EvoSpAttack.
								if (UnitData.t_char.MaxAwake == 0) {
										//SP攻撃型アビリティ設定
										for (int i = 0; i < UnitData.m_ability_sp.Length; i++) {
												// Null slots are skipped without adding an entry, so
												// later abilities move up in SpAbility while still
												// reading Lerp values at their original index i.
												if (UnitData.m_ability_sp [i] == null)
														continue;
												// The master row gives the ability's kind. Its
												// strength comes from the character's Lerp values
												// below.
												DataMaster.Ability mA_3 = DataMaster.mAbility.Find (a => a.id == UnitData.m_ability_sp [i].id);

												// One entry is added per non-null SP slot, in slot
												// order.
												Ability_Base.AbilityParam mAP_3 = new Ability_Base.AbilityParam ();

												// The string columns are parsed the same way as for
												// the normal attack.
												mAP_3.AbilityCategory = (Ability_Base.eAbilityType)Enum.Parse (typeof(Ability_Base.eAbilityType), mA_3.ability_category);
												mAP_3.AbilityEffectName = mA_3.ability_effect_name;
												mAP_3.RangeType = (Ability_Base.eRange)Enum.Parse (typeof(Ability_Base.eRange), mA_3.range_type);
												mAP_3.TargetType = (Ability_Base.eTargetType)Enum.Parse (typeof(Ability_Base.eTargetType), mA_3.target_type);

												// When Lerp, SpAttack or index i is missing, x to w
												// keep the AbilityParam defaults instead of
												// throwing.
												if (UnitData.t_char.Lerp != null && UnitData.t_char.Lerp.SpAttack != null && UnitData.t_char.Lerp.SpAttack.Count > i) {
														// Each SpAttack row holds the four values in x, y,
														// z, w order.
														mAP_3.x = UnitData.t_char.Lerp.SpAttack [i] [0];
														mAP_3.y = UnitData.t_char.Lerp.SpAttack [i] [1];
														mAP_3.z = UnitData.t_char.Lerp.SpAttack [i] [2];
														mAP_3.w = UnitData.t_char.Lerp.SpAttack [i] [3];
												}
												// The master ability id is kept on the entry. The
												// enemy and local-data paths do not set it.
												mAP_3.ability_id = UnitData.m_ability_sp [i].id;
												// The entry goes into SpAbility at the next list
												// position, which can differ from i when slots were
												// skipped.
												SpAbility.UnitAbilityParams.Add (mAP_3);

										}
								} else {
										//SP攻撃型アビリティ設定
										for (int i = 0; i < UnitData.m_max_ability_sp.Length; i++) {
												// Same null-slot skip, but over the max SP ability
												// list.
												if (UnitData.m_max_ability_sp [i] == null)
														continue;
												// This looks up the max-list ability's master row.
												DataMaster.Ability mA_3 = DataMaster.mAbility.Find (a => a.id == UnitData.m_max_ability_sp [i].id);

												// The entry is built exactly like the MaxAwake 0
												// case, only from the other list.
												Ability_Base.AbilityParam mAP_3 = new Ability_Base.AbilityParam ();

												// The string columns are parsed the same way.
												mAP_3.AbilityCategory = (Ability_Base.eAbilityType)Enum.Parse (typeof(Ability_Base.eAbilityType), mA_3.ability_category);
												mAP_3.AbilityEffectName = mA_3.ability_effect_name;
												mAP_3.RangeType = (Ability_Base.eRange)Enum.Parse (typeof(Ability_Base.eRange), mA_3.range_type);
												mAP_3.TargetType = (Ability_Base.eTargetType)Enum.Parse (typeof(Ability_Base.eTargetType), mA_3.target_type);

												// Values come from EvoSpAttack at the same index,
												// with the same default fallback when it is absent.
												if (UnitData.t_char.Lerp != null && UnitData.t_char.Lerp.EvoSpAttack != null && UnitData.t_char.Lerp.EvoSpAttack.Count > i) {
														// Row layout is x, y, z, w, as in SpAttack.
														mAP_3.x = UnitData.t_char.Lerp.EvoSpAttack [i] [0];
														mAP_3.y = UnitData.t_char.Lerp.EvoSpAttack [i] [1];
														mAP_3.z = UnitData.t_char.Lerp.EvoSpAttack [i] [2];
														mAP_3.w = UnitData.t_char.Lerp.EvoSpAttack [i] [3];
												}
												// The max-list ability id is stored on the entry.
												mAP_3.ability_id = UnitData.m_max_ability_sp [i].id;
												// The entry is appended to SpAbility after any
												// earlier entries.
												SpAbility.UnitAbilityParams.Add (mAP_3);

										}
								}

								// With no supplied skill data, skills come from the ids on
								// t_char.Skill. Otherwise the s_data loop below uses the supplied
								// ids.
								if( s_data == null ){
										//スキル情報反映
										for(int i = 0 ; i < UnitData.t_char.Skill.Length ; i++ )
										{
												// An id of 0 marks an empty slot.
												if( UnitData.t_char.Skill[i] == 0 )
														continue;

												// Slots at or past the awake level's unlocked count
												// end the loop. With unlock 3, indices 0, 1 and 2
												// are read and the loop stops at 3.
												if ( DataMaster.GetAwakeInfo( UnitData.t_char.AwakeId ).unlock_m_char_skill_slot <= i )
												{
														// The loop uses break rather than continue, because
														// every slot after the first locked one is also
														// locked.
														break;
												}

												// Odd indices are passive skills and even ones are
												// active: 0 and 2 are active, 1 and 3 are passive.
												ApiDef.t_skillData t_skill;

												//アクティブスキルかパッシブスキルか
												if ( i % 2 != 0 ) 
												{						//"****" SKILL_PASSIVE **** //
														// Friends read the skill instance straight from
														// UnitData.t_skill at the same index. Your own units
														// look it up in the user's skill list.
														DataMaster.SkillPassive m_skill;
														if( isFriendUnit ){
																// A friend's t_skill array must be at least as long
																// as Skill, or this indexing throws.
																t_skill = UnitData.t_skill[i];
																// A missing instance skips the slot, and nothing is
																// added for it.
																if(	t_skill == null ){
																		continue;
																}
																// The instance's SkillId selects the passive master
																// row.
																m_skill = DataMaster.mSkillPassive.Find(a => a.id == t_skill.SkillId);
														}else{
																// For your own unit, Skill[i] holds the owned
																// skill's instance Id, not the master id. SkillId on
																// the found instance gives the master id.
																t_skill = DataUserInfo.Data.SkillList.Find(a => a.Id == UnitData.t_char.Skill[i] );
																// A skill that is no longer owned skips this slot.
																if(	t_skill == null ){
																		continue;
																}

																// The master row is looked up the same way as for a
																// friend.
																m_skill = DataMaster.mSkillPassive.Find(a => a.id == t_skill.SkillId);

														}

														// If the skill is not in the passive master table,
														// nothing is added for this slot.
														if( m_skill == null ){
																continue;
														}

														// The passive entry combines the master row's
														// category, target and method params with the
														// instance's Lerp power.
														UnitSkill.PassiveSkillParam pass = new UnitSkill.PassiveSkillParam();
														// The category and target strings are parsed by enum
														// name.
														pass.SkillCategory = (Skill_Base.eSkillCategory)Enum.Parse(typeof(Skill_Base.eSkillCategory), m_skill.category);
														pass.TargetType = (Skill_Base.eTargetType)Enum.Parse(typeof(Skill_Base.eTargetType), m_skill.target);

														// There are always three method params in this path,
														// even when some are unused.
														pass.SkillParamsNum = new List<int>();

														// The params are stored in the master's column
														// order.
														pass.SkillParamsNum.Add( m_skill.method_param_1);
														pass.SkillParamsNum.Add( m_skill.method_param_2);
														pass.SkillParamsNum.Add( m_skill.method_param_3);

														if( isFriendUnit )
																pass.SkillPow = t_skill.Lerp.parameter;
														else
																pass.SkillPow = t_skill.Lerp.parameter;

														// PowType tells later code how SkillPow is applied.
														// It comes from the instance's Lerp data.
														pass.PowType = t_skill.Lerp.type;
														
														// Passive skills are added in slot order to
														// _baseSkill.
														_baseSkill.PassiveSkillList.Add(pass);

												}
												else 
												{							//"****" SKILL_ACTIVE **** //

														// Active skills use the same instance and master
														// resolution, but against the active master table.
														DataMaster.SkillActive m_skill;
														if( isFriendUnit ){
																// Friend units again read the instance directly from
																// t_skill.
																t_skill = UnitData.t_skill[i];
																if(	t_skill == null ){
																		continue;
																}
																// This looks up the active master row by the
																// instance's SkillId.
																m_skill = DataMaster.mSkillActive.Find(a => a.id == t_skill.SkillId);

														}else{
																// Your own unit resolves the instance from its owned
																// skill list.
																t_skill = DataUserInfo.Data.SkillList.Find(a => a.Id == UnitData.t_char.Skill[i] );
																if(	t_skill == null ){
																		continue;
																}

																// Then it finds the active master row.
																m_skill = DataMaster.mSkillActive.Find(a => a.id == t_skill.SkillId);

														}
														// If no master row exists, nothing is added and no
														// ability is converted.
														if( m_skill == null ){
																continue;
														}
														
														// Timing, action and camera types come from the
														// master row, while id and level come from the
														// instance.
														UnitSkill.ActiveSkillParam act = new UnitSkill.ActiveSkillParam();
														act.SkillEffectTime = m_skill.skill_effect_time;
														// The action and camera strings are parsed by enum
														// name.
														act.SkillActionType = (Skill_Base.eSkillActionType)Enum.Parse(typeof(Skill_Base.eSkillActionType), m_skill.skill_action_type);
														act.SkillCameraType = (Skill_Base.eSkillCameraType)Enum.Parse(typeof(Skill_Base.eSkillCameraType), m_skill.skill_camera_type);
														// SkillID is the master id, not the instance Id.
														act.SkillID = t_skill.SkillId;
														act.SkillLv = t_skill.Level;

														// Like passives, there are exactly three method
														// params.
														act.SkillParamsNum = new List<int>();

														act.SkillParamsNum.Add( m_skill.method_param_1);
														act.SkillParamsNum.Add( m_skill.method_param_2);
														act.SkillParamsNum.Add( m_skill.method_param_3);

														// For active skills, the Lerp parameter is stored as
														// SkillCount.
														if( isFriendUnit )
																act.SkillCount = t_skill.Lerp.parameter;
														else
																act.SkillCount = t_skill.Lerp.parameter;
														
														// Active slot i is paired with activeSkillAbility[i
														// / 2], so slots 0, 2 and 4 map to abilities 0, 1
														// and 2. ConvSkillToAbility then writes the skill's
														// settings into that ability by ref.
														_baseSkill.ActiveSkillList.Add(act);
														
														//それぞれに対するアビリティ設定
														UnitAbility ability = activeSkillAbility[ i / 2 ];//スキル番号を付与
														
														//最初のやつはLv1スキルで登録しちゃう
														UnitSkill.ConvSkillToAbility(ref ability, act );
												}
										}
								}else{
										//スキル情報反映
										for(int i = 0 ; i < s_data.Length ; i++ )
										{
												// This loop follows the supplied s_data array. It
												// still reads level and Lerp from UnitData.t_skill
												// at the same index, so both arrays must line up.
												if( s_data[i] == null ){
														continue;
												}

												// A SkillId of 0 is an empty slot, the same as 0 in
												// t_char.Skill above.
												if( s_data[i].SkillId == 0 )
														continue;

												// The same unlock cutoff as the other loop applies.
												if ( DataMaster.GetAwakeInfo( UnitData.t_char.AwakeId ).unlock_m_char_skill_slot <= i )
												{
														break;
												}

												//アクティブスキルかパッシブスキルか
												if ( i % 2 != 0 ) 
												{						//"****" SKILL_PASSIVE **** //
													
														// Here the supplied SkillId is already the master
														// id, so no owned-skill lookup happens.
														DataMaster.SkillPassive m_skill = DataMaster.mSkillPassive.Find(a => a.id == s_data[i].SkillId);
														
														// An unknown master id skips the slot.
														if( m_skill == null ){
																continue;
														}

														// The entry is built like the other loop's passive
														// entry.
														UnitSkill.PassiveSkillParam pass = new UnitSkill.PassiveSkillParam();
														pass.SkillCategory = (Skill_Base.eSkillCategory)Enum.Parse(typeof(Skill_Base.eSkillCategory), m_skill.category);
														pass.TargetType = (Skill_Base.eTargetType)Enum.Parse(typeof(Skill_Base.eTargetType), m_skill.target);

														// Three method params, in column order.
														pass.SkillParamsNum = new List<int>();

														pass.SkillParamsNum.Add( m_skill.method_param_1);
														pass.SkillParamsNum.Add( m_skill.method_param_2);
														pass.SkillParamsNum.Add( m_skill.method_param_3);

														// A null UnitData.t_skill[i] throws here and ends
														// setup in the catch.
														pass.SkillPow = UnitData.t_skill[i].Lerp.parameter;

														// PowType comes from the same Lerp data as SkillPow.
														pass.PowType = UnitData.t_skill[i].Lerp.type;
														
														// The passive entry is appended to _baseSkill.
														_baseSkill.PassiveSkillList.Add(pass);
														
												}else{							//"****" SKILL_ACTIVE **** //
													
														// This looks up the active master row from the
														// supplied id.
														DataMaster.SkillActive m_skill = DataMaster.mSkillActive.Find(a => a.id == s_data[i].SkillId);
														// An unknown id adds neither a skill nor an ability
														// conversion.
														if( m_skill == null ){
																continue;
														}
														
														// The active entry is built like the other loop's,
														// with id and level taken from UnitData.t_skill.
														UnitSkill.ActiveSkillParam act = new UnitSkill.ActiveSkillParam();
														// Effect time comes from master data.
														act.SkillEffectTime = m_skill.skill_effect_time;
														act.SkillActionType = (Skill_Base.eSkillActionType)Enum.Parse(typeof(Skill_Base.eSkillActionType), m_skill.skill_action_type);
														act.SkillCameraType = (Skill_Base.eSkillCameraType)Enum.Parse(typeof(Skill_Base.eSkillCameraType), m_skill.skill_camera_type);
														// SkillID is read from UnitData.t_skill, not s_data,
														// so both must hold the same skill at index i.
														act.SkillID = UnitData.t_skill[i].SkillId;
														act.SkillLv = UnitData.t_skill[i].Level;

														// Three method params, in column order.
														act.SkillParamsNum = new List<int>();

														act.SkillParamsNum.Add( m_skill.method_param_1);
														act.SkillParamsNum.Add( m_skill.method_param_2);
														act.SkillParamsNum.Add( m_skill.method_param_3);

														// SkillCount comes from the instance's Lerp
														// parameter.
														act.SkillCount = UnitData.t_skill[i].Lerp.parameter;
														
														// The active entry is appended, and the matching
														// ability is converted from it afterwards.
														_baseSkill.ActiveSkillList.Add(act);
														
														//それぞれに対するアビリティ設定
														UnitAbility ability = activeSkillAbility[ i / 2 ];//スキル番号を付与
														
														//最初のやつはLv1スキルで登録しちゃう
														UnitSkill.ConvSkillToAbility(ref ability, act );
												}
										}
								}


						} else {
								// --- 個人バトル以外 ---
								//敵マスタデータ取得
								DataMaster.Char EnemyData = DataMaster.mChar.Find(a => a.id == Param.UnitMID);


								//デフォルト値
								Param.UnitID = b_Mgr.EnemyId;		//自分のIDを渡す
								// Param.UnitID takes EnemyId before AddEnemyId is called, so it
								// gets the value from before the call. If EnemyData was not found,
								// the next dereference throws.
								b_Mgr.AddEnemyId();					//カウントアップ

								// Enemy names come from the same localized lookup used for player
								// units.
								gameObject.name = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp,Param.UnitMID);
								Param.UnitName = LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp, Param.UnitMID);//↑と同じ文字数制限をかけるなら

								// As with players, the type and attribute ids are cast straight to
								// their enums.
								_UnitType = (Unit_Base.eUnitType)EnemyData.attack_length;
								Param.UnitAttribute = (Unit_Base.eAttribute)EnemyData.m_attribute_id;


								//状態異常の耐性を設定(現在敵のみだが、後に頭目も設定する予定)
								Param.RegistBurn = EnemyData.anti_heat;
								// Status resistances are copied here and in no other branch, so
								// player units keep their existing Regist values.
								Param.RegistFreeze = EnemyData.anti_freeze;
								Param.RegistCurse = EnemyData.anti_curse;
								Param.RegistStun = EnemyData.anti_stun;
								Param.RegistSpeedDebuff = EnemyData.anti_speed_debuff;
								// The master column name is spelled anti_damege_debuff, and that
								// exact spelling is read here.
								Param.RegistDamageDebuff = EnemyData.anti_damege_debuff;
								Param.RegistDefenseDebuff = EnemyData.anti_defence_debuff;
								Param.RegistCriticalDebuff = EnemyData.anti_critical_debuff;
								// The SP-down resistance is the last resistance field.
								Param.RegistSPDown = EnemyData.anti_special_point_down;



								//最終ステータスを求める 本来ならエディタ上で
								if (EnemyLerpData != null){
										// Without EnemyLerpData, all these stats keep whatever
										// Param held before. HP is then not reset to full either.
										Param.MAXHP = EnemyLerpData.Hp;
										Param.HP = EnemyLerpData.Hp;
										Param.AtkPower = EnemyLerpData.Attack;
										// Attack stats map the same way as in the player branch.
										Param.RAtkPower = EnemyLerpData.Rush;
										Param.CAtkpower = EnemyLerpData.FusionAttack;
										Param.Critical = EnemyLerpData.Critical;
										// Defense stats map the same way.
										Param.Defense = EnemyLerpData.Defence;
										Param.CDefense = EnemyLerpData.FusionDefCut;
										// Speed and rapid stats map the same way.
										Param.Speed = EnemyLerpData.Speed ;
										Param.Fast = EnemyLerpData.Rapid ;
										Param.AntiFast = EnemyLerpData.AntiRapid;
										// Smash power for knock-back.
										Param.AtkSmashPower = EnemyLerpData.SmashPower;

										// Knock-back resistance stats.
										Param.AntiNockBack = EnemyLerpData.AntiSmash;
										Param.AntiNockBackAdd = EnemyLerpData.AntiSmashAdd;
								}

								// Hit types are set even when EnemyLerpData is missing.
								Param.NormalHitType = EnemyData.hit_se_normal;
								Param.RushHitType = EnemyData.hit_se_rush;
								Param.SPHitType = EnemyData.hit_se_sp;

								// The default is one attack.
								Param.AttackCount = 1;//基本的には攻撃回数１

								// Bosses attack twice per attack turn.
								if( isBoss )
										Param.AttackCount = 2;

								// Special-effect id and SP gain come from the enemy master row.
								Param.SpID = EnemyData.m_special_effect_id;
								Param.SpGetPoint = EnemyData.sp_get_point;
								// EnergyBall is set only for enemies and in the local-data path.
								Param.EnergyBall = EnemyData.energey_ball;
								// Both arms set an empty attack name.
								if( isEnemy ){
										Param.AtkName = string.Empty;
								}
								else{
										// 男女アビリティ差分
										Param.AtkName = string.Empty;
								}

								//コライダーサイズ調整
								Param.AttackRange = new Vector3 (EnemyData.rect_x, EnemyData.rect_y, 0.1f);
								// The collider is sized as for players, with the center at half
								// the height.
								GetComponent <BoxCollider> ().size = Param.AttackRange;
								GetComponent <BoxCollider> ().center = new Vector3 (0.0f, Param.AttackRange.y / 2, 0.1f);

								// Scaling works as in the player branch, but uses the enemy master
								// scale.
								if( EnemyData.scale != 1.0f ){
										// Multiplies the body skeleton's current scale.
										GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale = new Vector3(
												GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.x * EnemyData.scale,
												GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.y * EnemyData.scale,
												GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.z * EnemyData.scale);

										// The effect skeleton gets the same factor.
										GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale = new Vector3(
												GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.x * EnemyData.scale,
												GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.y * EnemyData.scale,
												GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.z * EnemyData.scale);
										
										// The collider size is scaled after the rect was applied.
										GetComponent <BoxCollider>().size = new Vector3(
												GetComponent <BoxCollider>().size.x * EnemyData.scale,
												GetComponent <BoxCollider>().size.y * EnemyData.scale,
												GetComponent <BoxCollider>().size.z * EnemyData.scale);
										
										// Center y is scaled to keep the box on the pivot, and
										// center z becomes 0.
										GetComponent <BoxCollider> ().center = new Vector3 ( 0.0f, GetComponent <BoxCollider> ().center.y * EnemyData.scale, 0.0f);

								}




								//アビリティデータ
								DataMaster.Ability mA = DataMaster.mAbility.Find(a => a.id == EnemyData.attack_kind);
								
								// The enemy's normal attack comes from attack_kind, the rush from
								// rush_kind, and both use the ability master's _min values.
								Ability_Base.AbilityParam mAP = new Ability_Base.AbilityParam();

								// The strings are parsed by enum name. An unknown name or a
								// missing row ends in the catch.
								mAP.AbilityCategory      = (Ability_Base.eAbilityType)Enum.Parse(typeof(Ability_Base.eAbilityType), mA.ability_category);
								mAP.AbilityEffectName = mA.ability_effect_name;
								mAP.RangeType                 = (Ability_Base.eRange)Enum.Parse(typeof(Ability_Base.eRange), mA.range_type);
								mAP.TargetType                = (Ability_Base.eTargetType)Enum.Parse(typeof(Ability_Base.eTargetType), mA.target_type);
								// Values are taken from the master _min columns.
								mAP.x = mA.x_min;
								mAP.y = mA.y_min;
								mAP.z = mA.z_min;
								mAP.w = mA.w_min;						
								// Exactly one entry is added to AtkAbility.
								AtkAbility.UnitAbilityParams.Add(mAP);

								//突進アビリティ設定
								DataMaster.Ability mA_2 = DataMaster.mAbility.Find(a => a.id == EnemyData.rush_kind);
								
								// The rush entry is built the same way.
								Ability_Base.AbilityParam mAP_2 = new Ability_Base.AbilityParam();

								// The rush strings are parsed the same way.
								mAP_2.AbilityCategory    = (Ability_Base.eAbilityType)Enum.Parse(typeof(Ability_Base.eAbilityType), mA_2.ability_category);
								mAP_2.AbilityEffectName = mA_2.ability_effect_name;
								mAP_2.RangeType          = (Ability_Base.eRange)Enum.Parse(typeof(Ability_Base.eRange), mA_2.range_type);
								mAP_2.TargetType         = (Ability_Base.eTargetType)Enum.Parse(typeof(Ability_Base.eTargetType), mA_2.target_type);

								// Rush values also use the _min columns.
								mAP_2.x = mA_2.x_min;
								mAP_2.y = mA_2.y_min;
								mAP_2.z = mA_2.z_min;
								mAP_2.w = mA_2.w_min;						

								//最大LVのパラ値を参照
								SAtkAbility.UnitAbilityParams.Add(mAP_2);

								//SP攻撃型アビリティ設定
								for(int i = 0 ; i < EnemyData.sp_attack_type.Count ; i++ )
								{
										// A negative id marks an empty SP slot. For example, [-1,
										// 12] adds one entry, which reads SpAttack[1].
										if( EnemyData.sp_attack_type[i] < 0 )
												continue;
										
										// This looks up the SP ability's master row.
										DataMaster.Ability mA_3 = DataMaster.mAbility.Find(a => a.id == EnemyData.sp_attack_type[i]);
										
										// The SP entry is built and its strings are parsed as
										// above.
										Ability_Base.AbilityParam mAP_3 = new Ability_Base.AbilityParam();
										mAP_3.AbilityCategory      = (Ability_Base.eAbilityType)Enum.Parse(typeof(Ability_Base.eAbilityType), mA_3.ability_category);
										mAP_3.AbilityEffectName = mA_3.ability_effect_name;
										mAP_3.RangeType                 = (Ability_Base.eRange)Enum.Parse(typeof(Ability_Base.eRange), mA_3.range_type);
										mAP_3.TargetType                = (Ability_Base.eTargetType)Enum.Parse(typeof(Ability_Base.eTargetType), mA_3.target_type);

										// Without lerp data for index i, the entry keeps default
										// values.
										if (EnemyLerpData != null && EnemyLerpData.SpAttack != null && EnemyLerpData.SpAttack.Count > i)
										{
												// The row layout is x, y, z, w.
												mAP_3.x = EnemyLerpData.SpAttack[i][0];
												mAP_3.y = EnemyLerpData.SpAttack[i][1];
												mAP_3.z = EnemyLerpData.SpAttack[i][2];
												mAP_3.w = EnemyLerpData.SpAttack[i][3];
										}
										
										
										// Skipped slots leave no gap in SpAbility.
										SpAbility.UnitAbilityParams.Add(mAP_3);
										
								}

								//スキル情報反映
								for(int i = 0 ; i < EnemyData.skill.Count ; i++ )
								{
										// All enemy skills are treated as passive. Negative ids
										// are empty.
										if( EnemyData.skill[i] < 0 )
												continue;
										
										// This is the passive master row. If no row is found,
										// ePassive is null and the next line throws.
										DataMaster.SkillPassive ePassive = DataMaster.mSkillPassive.Find(a => a.id == EnemyData.skill[i] );
										UnitSkill.PassiveSkillParam pass = new UnitSkill.PassiveSkillParam();
										// There is a stray extra semicolon after the target parse,
										// which has no effect.
										pass.SkillCategory = (Skill_Base.eSkillCategory)Enum.Parse(typeof(Skill_Base.eSkillCategory), ePassive.category);
										pass.TargetType = (Skill_Base.eTargetType)Enum.Parse(typeof(Skill_Base.eTargetType), ePassive.target); ;

										// Three method params, as for players.
										pass.SkillParamsNum = new List<int>();
										pass.SkillParamsNum.Add( ePassive.method_param_1 );
										pass.SkillParamsNum.Add( ePassive.method_param_2 );
										pass.SkillParamsNum.Add( ePassive.method_param_3 );

										if(EnemySkillLerpData != null)
										{
												// The loop scans every lerp entry without breaking,
												// so if a skill id appears twice, the last match
												// sets the power.
												for(int q = 0; q < EnemySkillLerpData.Count; q++)
												{
														if (EnemyData.skill[i] == EnemySkillLerpData[q].skill_id )
														{
																// When nothing matches, SkillPow and PowType stay at
																// their defaults.
																pass.SkillPow = EnemySkillLerpData[q].parameter;
																pass.PowType = EnemySkillLerpData[q].type;
														}

												}
										}
										
										// The passive entry is appended whether or not lerp data
										// matched.
										_baseSkill.PassiveSkillList.Add(pass);
								}



						}

						//SP初期化
						_spCont = 0f;

						//最後にデフォルト値をセット(カスタマイズの値を正規化する)
						DefaultParam = (Unit_Base.UnitParam)Param.Clone();
				} else {
						//リストの取り出し
		
						List<UnitData.Param> _uParam = b_Mgr.unitData.param;
						//敵キャラクターのパラメータを取り出す
						UnitData.Param Unit = _uParam.Find (x => x.mUnitID == Param.UnitMID);//参照させてもエラー(Find自体は参照型だが、リスト自体を切り替えるので安全かと)
				
				
						//デフォルト値
						Param.UnitID = b_Mgr.EnemyId;		//自分のIDを渡す
						// Same ordering as the enemy branch: the id is read first, then the
						// counter advances.
						b_Mgr.AddEnemyId();					//カウントアップ
				
						// The name comes straight from the row, with no localization.
						gameObject.name = Unit.UnitName;
						Param.UnitName = Unit.UnitName;//↑と同じ文字数制限をかけるなら
				
						
						// The row already holds typed enums, so nothing is parsed here.
						_UnitType = Unit._UnitType;
						Param.UnitAttribute = Unit._Attribute;
				
						//リストから取り出したものを参照させるとnullが入る(はず)なのでやめましょう
						Param.MAXHP = Unit.HP;
						// HP starts full.
						Param.HP = Unit.HP;
						// The combat stats are copied one-for-one from the row's fields.
						Param.AtkPower = Unit.ATK;
						Param.RAtkPower = Unit.RATK;
						Param.CAtkpower = Unit.CATK;
						// Critical and defense values.
						Param.Critical = Unit.Critical;
						Param.Defense = Unit.DEF;
						Param.CDefense = Unit.CDEF;
						// Speed and rapid values.
						Param.Speed = Unit.SPD;
						Param.Fast = Unit.FAST;
						Param.AntiFast = Unit.ANTI_FAST;
						// Smash power, SP id and SP gain.
						Param.AtkSmashPower = Unit.AtkSmashPower;
						// The special id comes from the row.
						Param.SpID = Unit.SpID;
						// SP gain per hit.
						Param.SpGetPoint = Unit.SpGetPoint;
						// Hit types.
						Param.NormalHitType = Unit.NormalHitType;
						Param.RushHitType = Unit.RushHitType;
						Param.SPHitType = Unit.SPHitType;
						// Knock-back resistances.
						Param.AntiNockBack = Unit.AntiNockBack;
						Param.AntiNockBackAdd = Unit.AntiNockBackAdd;
						// The timing-effect type is set here as in the player branch.
						Param.TimingEffectType = Unit.TimingEffectType;
				
						// The default is one attack.
						Param.AttackCount = 1;//基本的には攻撃回数１
				
						// This path also builds allies, so isEnemy is checked together with
						// isBoss.
						if( isEnemy && isBoss )
								Param.AttackCount = 2;
				
						//コライダーサイズ調整
						Param.AttackRange = new Vector3 (Unit.AttackRangeX, Unit.AttackRangeY, 0.1f);
						// The collider is sized from the row's attack range, centered at half the
						// height.
						GetComponent <BoxCollider> ().size = Param.AttackRange;
						// The center y sits at half the height.
						GetComponent <BoxCollider> ().center = new Vector3 (0.0f, Param.AttackRange.y / 2, 0.1f);
				
						// The same proportional scaling as the other branches, using the row's
						// Scale.
						if( Unit.Scale != 1.0f ){
								// Body skeleton scale.
								GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale = new Vector3(
										GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.x * Unit.Scale,
										GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.y * Unit.Scale,
										GetComponent <SpineManager> ().UnitSkeletonObj.transform.localScale.z * Unit.Scale);
				
								// Effect skeleton scale.
								GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale = new Vector3(
										GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.x * Unit.Scale,
										GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.y * Unit.Scale,
										GetComponent <SpineManager> ().EffectSkeletonObj.transform.localScale.z * Unit.Scale);
								
								// The collider size is scaled.
								GetComponent <BoxCollider>().size = new Vector3(
										GetComponent <BoxCollider>().size.x * Unit.Scale,
										GetComponent <BoxCollider>().size.y * Unit.Scale,
										GetComponent <BoxCollider>().size.z * Unit.Scale);
								
								// The center y is scaled.
								GetComponent <BoxCollider> ().center = new Vector3 ( 0.0f, GetComponent <BoxCollider> ().center.y * Unit.Scale, 0.0f);
				
						}
				
						// The cut-in pivot comes from the row.
						Param.CutInPivot = new Vector2(Unit.CutInPivotX,Unit.CutInPivotY);
						// EvolutionId and AwakeId are fixed numbers here rather than read from the
						// row.
						Param.EvolutionId = 5;
						// AwakeId is fixed as well.
						Param.AwakeId = 2;
						// EnergyBall comes from the row.
						Param.EnergyBall = Unit.EnergyBall;
				


						//アビリティ型設定
						Ability_Base.AbilityParam mAP = new Ability_Base.AbilityParam ();
				
						//リストに代入するのではなく、リストから参照できるようにしておく
						//リストから取り出したものを参照させるとnullが入る(はず)なのでやめましょう
						AbilityData.Param aParam = b_Mgr.abilityData.param.Find (a => a.ID == Unit.NormalAbilityID);
				

						// Unlike the other branches, a missing ability row is skipped instead of
						// throwing.
						if (aParam != null) {

							// The local ability rows hold typed enums, so nothing is parsed.
							mAP.AbilityCategory = aParam._AbilityCategory;
							// Target type.
							mAP.TargetType  = aParam._TargetType;
							// Range type.
							mAP.RangeType  = aParam._RangeType;
							// Effect name.
							mAP.AbilityEffectName  = aParam.AbilityEffectName;
							// TargetAttr is set only in this path.
							mAP.TargetAttr  = aParam._Attr;
							// Values come from the row's min_ columns.
							mAP.w = aParam.min_w;
							// x.
							mAP.x = aParam.min_x;
							// y.
							mAP.y = aParam.min_y;
							// z.
							mAP.z = aParam.min_z;
							
							
							//最大LVのパラ値を参照
							AtkAbility.UnitAbilityParams.Add (mAP); 
				
						}

				
						//突進アビリティ型設定
				
						mAP = new Ability_Base.AbilityParam ();
				
				
						// mAP was replaced with a new instance above, so the rush entry does not
						// reuse the normal entry's object.
						aParam = b_Mgr.abilityData.param.Find (a => a.ID == Unit.RushAbilityID);
						// A missing rush row adds nothing.
						if (aParam != null) {
							// The fields are copied the same way as the normal ability.
							mAP.AbilityCategory = aParam._AbilityCategory;
							// Target type.
							mAP.TargetType  = aParam._TargetType;
							// Range type.
							mAP.RangeType  = aParam._RangeType;
							// Effect name.
							mAP.AbilityEffectName  = aParam.AbilityEffectName;
							// Target attribute.
							mAP.TargetAttr  = aParam._Attr;
		
							// min_ values.
							mAP.w = aParam.min_w;
							// x.
							mAP.x = aParam.min_x;
							// y.
							mAP.y = aParam.min_y;
							// z.
							mAP.z = aParam.min_z;
							
							//最大LVのパラ値を参照
							SAtkAbility.UnitAbilityParams.Add (mAP);
						}
				
						//SP1アビリティ型設定
						mAP = new Ability_Base.AbilityParam ();
				
				
						// SP1 is looked up by SPAbilityID1 and appended to SpAbility only if it is
						// found.
						aParam = b_Mgr.abilityData.param.Find (a => a.ID == Unit.SPAbilityID1);
						// If the row is missing, the slot is dropped and SP2 and SP3 move up in
						// the list.
						if (aParam != null) {
							// Category.
							mAP.AbilityCategory = aParam._AbilityCategory;
							// Target type.
							mAP.TargetType  = aParam._TargetType;
							// Range type.
							mAP.RangeType  = aParam._RangeType;
							// Effect name.
							mAP.AbilityEffectName  = aParam.AbilityEffectName;
							// Target attribute.
							mAP.TargetAttr  = aParam._Attr;
		
							// min_ values.
							mAP.w = aParam.min_w;
							// x.
							mAP.x = aParam.min_x;
							// y.
							mAP.y = aParam.min_y;
							// z.
							mAP.z = aParam.min_z;
							
							//最大LVのパラ値を参照
							SpAbility.UnitAbilityParams.Add (mAP);
						}
				
						//SP2アビリティ型設定
						mAP = new Ability_Base.AbilityParam ();
				
				
						// SP2, handled the same way.
						aParam = b_Mgr.abilityData.param.Find (a => a.ID == Unit.SPAbilityID2);
						// Appended only if it is found.
						if (aParam != null) {
							// Category.
							mAP.AbilityCategory = aParam._AbilityCategory;
							// Target type.
							mAP.TargetType  = aParam._TargetType;
							// Range type.
							mAP.RangeType  = aParam._RangeType;
							// Effect name.
							mAP.AbilityEffectName  = aParam.AbilityEffectName;
							// Target attribute.
							mAP.TargetAttr  = aParam._Attr;
		
							// min_ values.
							mAP.w = aParam.min_w;
							// x.
							mAP.x = aParam.min_x;
							// y.
							mAP.y = aParam.min_y;
							// z.
							mAP.z = aParam.min_z;
							
							//最大LVのパラ値を参照
							SpAbility.UnitAbilityParams.Add (mAP);
						}

						//SP3アビリティ型設定
						mAP = new Ability_Base.AbilityParam ();
						
						
						// SP3, handled the same way.
						aParam = b_Mgr.abilityData.param.Find (a => a.ID == Unit.SPAbilityID3);
						// Appended only if it is found.
						if (aParam != null) {
							// Category.
							mAP.AbilityCategory = aParam._AbilityCategory;
							// Target type.
							mAP.TargetType  = aParam._TargetType;
							// Range type.
							mAP.RangeType  = aParam._RangeType;
							// Effect name.
							mAP.AbilityEffectName  = aParam.AbilityEffectName;
							// Target attribute.
							mAP.TargetAttr  = aParam._Attr;
		
							// min_ values.
							mAP.w = aParam.min_w;
							// x.
							mAP.x = aParam.min_x;
							// y.
							mAP.y = aParam.min_y;
							// z.
							mAP.z = aParam.min_z;
							
							//最大LVのパラ値を参照
							SpAbility.UnitAbilityParams.Add (mAP);
						}



						//アクティブスキルパラメータ設定
						for (int i = 0; i < Unit.ActiveSkill.Length; i++) 
						{
								//リストから取り出したものを参照させるとnullが入る(はず)なのでやめましょう
								ActiveSkillData.Param SAParam = b_Mgr.ASkillData.param.Find (a => a.SkillID == Unit.ActiveSkill [i]);

								// Unknown active skill ids are skipped.
								if (SAParam == null)
										continue;
						
						
								// In this path, active skills are not converted into
								// activeSkillAbility entries.
								UnitSkill.ActiveSkillParam act = new UnitSkill.ActiveSkillParam ();

								// Effect time comes from the skill row.
								act.SkillEffectTime = SAParam.SkillEffectTime;
						
								// SkillCount uses the row's minimum count.
								act.SkillCount = SAParam.SkillCountMin;// パラメータの数値。↑のパラメータで分岐や計算などをする。例えば味方３人爆発。敵２体氷漬け．
								// The row's id is kept on the entry.
								act.SkillID = Unit.ActiveSkill [i];		//管理用の値。わざわざParam分けたので、Paramに入れましょう。
								// The level is always 1 here.
								act.SkillLv = 1;//とりあえずLv1固定
								//↓の２つの値はスキル用で、アビリティ側はアビリティ側のパラがあるので混同しないように。こっちは侵入なので注意。
								act.SkillCameraType = SAParam._SkillCameraType;
								// The action type comes from the skill row.
								act.SkillActionType = SAParam._SkillActionType;

						
						
								//設定配置は、使い回しているものは個数が変わるのでListにしてとりあえず保管しておくべき
								act.SkillParamsNum = new List<int> ();
								// Every method param is copied, so the count follows the row's
								// array length instead of being fixed at three.
								for (int q = 0; q < SAParam.MethodParam.Length; q++) {
										// The params are kept in array order.
										act.SkillParamsNum.Add (SAParam.MethodParam [q]);
								}
					
								// Active skills are appended in ActiveSkill order.
								_baseSkill.ActiveSkillList.Add (act);
						}

						//パッシブスキルパラメータ設定
						for (int i = 0; i < Unit.PassiveSkill.Length; i++) 
						{
								//リストから取り出したものを参照させるとnullが入る(はず)なのでやめましょう
								PassiveSkillData.Param pSAParam = b_Mgr.PSkillData.param.Find (a => a.SkillID == Unit.PassiveSkill [i]);
				
								// Unknown passive ids are skipped.
								if (pSAParam == null)
										continue;
				
				
								// The category and target are copied already typed.
								UnitSkill.PassiveSkillParam pass = new UnitSkill.PassiveSkillParam ();
								// Category.
								pass.SkillCategory = pSAParam._SkillCategory;
	
								// Target type.
								pass.TargetType = pSAParam.TargetType;
				
								//設定配置は、使い回しているものは個数が変わるのでListにしてとりあえず保管しておくべき
								pass.SkillParamsNum = new List<int> ();
								// The loop runs over the skill's param count but reads the unit's
								// PassiveSkillPow. Every passive skill therefore gets the same
								// leading values, and a shorter PassiveSkillPow throws.
								for (int q = 0; q < pSAParam.MethodParam.Length; q++) {
										//最初にデフォルトで取り込んでしまう
										pass.SkillParamsNum.Add (Unit.PassiveSkillPow [q]);
								}

								// The power comes from the row's minimum. PowType is always 0 in
								// this path.
								pass.SkillPow = pSAParam.SkillParamMin;						
								// PowType is fixed at 0.
								pass.PowType = 0;

								// Passive skills are appended in PassiveSkill order.
								_baseSkill.PassiveSkillList.Add (pass);
						}


						//SP初期化
						_spCont = 0f;
				
						//最後にデフォルト値をセット(カスタマイズの値を正規化する)
						DefaultParam = (Unit_Base.UnitParam)Param.Clone ();
				}




				// Canvas offsets are divided by the parent's y scale so they land in collider
				// units. A parent scale of 2 gives 0.5, and a scale of 0 would make this infinite.
				float _InverseScaleVal = 1.0f / _CnvsObj.transform.parent.localScale.y;
				//BOSSによって攻撃力補正が位置に乗るので、自動でリポジションさせる
				_CnvsObj.transform.localPosition = new Vector3(-0.1f * _InverseScaleVal,GetComponent<BoxCollider>().size.y * _InverseScaleVal,0.0f);

				// The status canvas sits at the collider's top, and the damage canvas at its
				// center height. Both are shifted -0.1 on x before the inverse scale is applied.
				_CnvsDamageObj.transform.localPosition = new Vector3(-0.1f * _InverseScaleVal,GetComponent<BoxCollider>().center.y * _InverseScaleVal,0.0f);
		
		} catch (Exception e) {
			//エラーだった場合 データが足りないなどなら、メインメニューに戻す。
			{
				// The log includes UnitMID and the full exception text, so a missing master row
				// can be traced to a unit.
				LanritecDebug.LogError ("ユニットデータ初期化失敗 UnitDataSet:" + Param.UnitMID+ " Error:"+e.ToString(), "?");
				// Setting the manager's state to Error is the only signal of failure, since the
				// method returns nothing.
				b_Mgr._state = BattleManager.State.Error;
				// Everything after the throw is skipped, including the DefaultParam snapshot and
				// the canvas placement.
				return;
			}		
			
		}
	}

}
