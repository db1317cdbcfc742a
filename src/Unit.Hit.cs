/*
 * Reacts to a battle unit's animation hit events, settles absorption healing once an attack ends,
 * applies queued status conditions with staggered floating labels, handles down and win endings,
 * and runs the one-second input windows for rush and special follow-ups plus the enemy
 * special-gauge charge. Hit dispatches on the event tag and raises StAttackHitFlg and
 * RushLastAttackHitFlg. The rush and special countdown coroutines read those flags to decide
 * whether a press starts the follow-up at once or waits for that hit. In multiplayer the client
 * whose unit is active judges the input and broadcasts the end of the window by RPC, while other
 * clients count down and wait on BattleManager flags. DamageAllEnd clears isDamage, which
 * ConditionEnd reads, so damage-cancelled conditions are removed only while that flag is still
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Unit : MonoBehaviour {

//ヒットした際の処理
	public void Hit(SpineManager.TagName _HitCategory) {
		// Hits are ignored during the boss phase-start wait and whenever the player controller has
		// no active unit.
		if (b_Mgr.state == BattleManager.State.ProductionWaitBossPhaseStart) return;
		if (p_Con.GetActiveUnit() == null) return;

		// While an active-skill selection is pending, the closing hit of a normal attack is
		// handled as an active-skill hit, so it falls into the skhit branch below instead of
		// sthitlast.
		if (b_Mgr.InputPlayerActiveSkillSelect > 0 && _HitCategory == SpineManager.TagName.sthitlast) {
			_HitCategory = SpineManager.TagName.skhit;
		}

		// HitAbility gets the possibly remapped tag and runs before the target check, so it is
		// called even when AttackTargetObj is null; the sounds, flags and effects in the switch
		// need a target.
		HitAbility(_HitCategory);
		if (AttackTargetObj != null) {
			switch (_HitCategory) {
	        case SpineManager.TagName.rhit:
	            // Hit sounds and the critical camera shake are suppressed during the two combine
	            // attack phases; the same two-state test guards most feedback below.
	            if (b_Mgr.state != BattleManager.State.CombineAttackPhase && b_Mgr.state != BattleManager.State.CombineAttackFinishPhase) {
					Unit_Base.UnitAttackHitSE(Param.RushHitType, _HitCategory, isBoss, Ability_Base.eAbilityType.Attack);
					if (isCritical) {
						Camera.main.GetComponent<CameraController>().ShakeCamera(0.1f, 0.1f, 0.1f, 0.25f);
					}
            	
            	}
				// Here the flag is cleared by each rush or special hit and set again by rhit_last
				// and sphit_last, so it is true only for the first hit after a finished sequence.
				if(isFirstRushOrSPHit == true){
					//連続ヒット表示の判定
					isFirstRushOrSPHit = false;
				}
	            break;

	        case SpineManager.TagName.rhit_last:
				// RushLastAttackHitFlg tells RushSpecialInputCountDown that the final rush hit has
				// landed, so a special input can start the special at once.
				RushLastAttackHitFlg = true;
				isFirstRushOrSPHit = true;
                if (b_Mgr.state != BattleManager.State.CombineAttackPhase && b_Mgr.state != BattleManager.State.CombineAttackFinishPhase) {
					Unit_Base.UnitAttackHitSE(Param.RushHitType, _HitCategory, isBoss, Ability_Base.eAbilityType.Attack);

					// Only the unit whose UnitMID equals this Define constant plays a rush-finish
					// voice line.
					if (Param.UnitMID == Define.MORISAWA) {
						VoiceController.Instance.PlayVoice(Param.UnitMID, VoiceController.eVoiceCategory.RushFinish);
					}
				}

				if (isEnemy == false) {
					if (b_Mgr.state != BattleManager.State.CombineAttackPhase && b_Mgr.state != BattleManager.State.CombineAttackFinishPhase) {
						// A client watching another player's unit moves its own state to
						// PlayerRushAttackWaitPhase when that unit's rush ends; the owning client
						// changes phase from its countdown instead.
						if (b_Mgr.isMultiPlay) {
							if (!b_Mgr.isGetActiveUnitisMyUnit()) {
								b_Mgr.ChangeStatePhase(BattleManager.State.PlayerRushAttackWaitPhase);
							}
						}
					}
				}

	            if (b_Mgr.state != BattleManager.State.CombineAttackPhase && b_Mgr.state != BattleManager.State.CombineAttackFinishPhase && isCritical) {
	                // On a critical, a smash effect is placed under this unit at 1.25 times the
	                // collider height, for example y = 2 + 2/4 = 2.5 for a collider 2 units tall,
	                // then reparented to this unit's parent; assigning Transform.parent keeps the
	                // world position, so the effect stays put instead of following the unit.
	                GameObject effObj = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_" + "smash")
	                         , this.gameObject.transform.position, Quaternion.identity) as GameObject;
	                effObj.transform.parent = this.transform;
	                effObj.transform.localPosition = new Vector3(0,
	                        this.GetComponent<BoxCollider>().size.y + this.GetComponent<BoxCollider>().size.y / 4, 0);
	                effObj.transform.parent = this.transform.parent;
	            }
	            break;

	        case SpineManager.TagName.sthit:
				// A mid-stance hit reuses the rush hit sound by passing rhit as the tag.
				Unit_Base.UnitAttackHitSE(Param.RushHitType, SpineManager.TagName.rhit, isBoss, Ability_Base.eAbilityType.Attack);
	            break;

	        case SpineManager.TagName.sthitlast:
				// StAttackHitFlg is what RushInputCountDown waits for before a rush input may call
				// RushStart; that coroutine clears it when the window opens.
				StAttackHitFlg = true;
				if (isEnemy == false) {
					if (b_Mgr.state != BattleManager.State.CombineAttackPhase && b_Mgr.state != BattleManager.State.CombineAttackFinishPhase) {
						// A watching client moves to PlayerAttackWaitPhase when another player's
						// stance attack ends.
						if (b_Mgr.isMultiPlay) {
						if (!b_Mgr.isGetActiveUnitisMyUnit()) {
	                        b_Mgr.ChangeStatePhase(BattleManager.State.PlayerAttackWaitPhase);
	                    }
                    }
						// The SP gain and sound sit outside the multiplayer test, so every player
						// unit gets them whenever the combine phases are not running; enemies get
						// only the sound.
						AddPlayerSPGauge(GetPlayerAttackSP());
						Unit_Base.UnitAttackHitSE(Param.RushHitType, SpineManager.TagName.rhit, isBoss, Ability_Base.eAbilityType.Attack);
					}
				} else {
					Unit_Base.UnitAttackHitSE(Param.RushHitType, SpineManager.TagName.rhit, isBoss, Ability_Base.eAbilityType.Attack);
				}
	            if (b_Mgr.state != BattleManager.State.CombineAttackPhase && b_Mgr.state != BattleManager.State.CombineAttackFinishPhase && isCritical) {
	                GameObject effObj = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_" + "smash")
	                        , this.gameObject.transform.position, Quaternion.identity) as GameObject;
	                effObj.transform.parent = this.transform;
	                effObj.transform.localPosition = new Vector3(0,
	                        this.GetComponent<BoxCollider>().size.y + this.GetComponent<BoxCollider>().size.y / 4, 0);
	                effObj.transform.parent = this.transform.parent;
	            }
	            break;

	        case SpineManager.TagName.sphit:
				// One hit sound plays for each Attack entry in the special ability's parameter
				// list.
				UnitAbility useAbility = GetHitAbility(_HitCategory);
				for (int i = 0; i < useAbility.UnitAbilityParams.Count; i++) {
					switch (useAbility.UnitAbilityParams[i].AbilityCategory) {
					case Ability_Base.eAbilityType.Attack:
						Unit_Base.UnitAttackHitSE(Param.SPHitType, _HitCategory, isBoss, useAbility.UnitAbilityParams[i].AbilityCategory);
						break;

					case Ability_Base.eAbilityType.Recovery:
						if (useAbility.HitType == UnitAbility.eHit.HEAL) {
						}
						break;

					default:
						if (useAbility.HitType == UnitAbility.eHit.OTHER) {
						}
						break;
					}
				}
				if(isFirstRushOrSPHit == true){
					//連続ヒット表示の判定
					isFirstRushOrSPHit = false;
				}
	            break;

	        case SpineManager.TagName.sphit_last:
				// The last special hit re-arms isFirstRushOrSPHit, plays one sound per Attack
				// entry and, on a critical, adds a smash effect and a hit stop for each such
				// entry.
				isFirstRushOrSPHit=true;
                UnitAbility useRushAbility = GetHitAbility(_HitCategory);
                for (int i = 0; i < useRushAbility.UnitAbilityParams.Count; i++) {
					switch (useRushAbility.UnitAbilityParams[i].AbilityCategory) {
					case Ability_Base.eAbilityType.Attack:
						Unit_Base.UnitAttackHitSE(Param.SPHitType, _HitCategory, isBoss, useRushAbility.UnitAbilityParams[i].AbilityCategory);
						if (isCritical) {
		                    GameObject effObj = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_" + "smash")
		                             , this.gameObject.transform.position, Quaternion.identity) as GameObject;
		                    effObj.transform.parent = this.transform;
		                    effObj.transform.localPosition = new Vector3(0,
		                            this.GetComponent<BoxCollider>().size.y + this.GetComponent<BoxCollider>().size.y / 4, 0);
		                    effObj.transform.parent = this.transform.parent;

							// Unlike the rush cases, this effect is moved to the UnitUI layer, and
							// HitStop runs as a coroutine on this unit against the target and
							// itself for 0.25.
							effObj.SetLayer(LayerMask.NameToLayer("UnitUI"), true);
		                    StartCoroutine(HitStop(AttackTargetObj, this.gameObject, 0.25f));
		                }
						break;

					case Ability_Base.eAbilityType.Recovery:
						if (useRushAbility.HitType == UnitAbility.eHit.HEAL) {
						}
						break;

					default:
						if (useRushAbility.HitType == UnitAbility.eHit.OTHER) {
						}
						break;
					}
                }
				// SP gain here has no state or side check, so it applies to enemies and during
				// combine phases too.
				AddPlayerSPGauge(GetPlayerAttackSP());

	            break;

	        case SpineManager.TagName.skhit://ActiveSkill
	            UnitAbility useActiveSkillAbility = GetHitAbility(_HitCategory);
	            // Only Attack entries of the active skill produce a hit sound; other categories do
	            // nothing here.
	            for (int i = 0; i < useActiveSkillAbility.UnitAbilityParams.Count; i++) {
	                Ability_Base.eAbilityType skacategory = useActiveSkillAbility.UnitAbilityParams[i].AbilityCategory;
	                switch (skacategory) {
	                case Ability_Base.eAbilityType.Attack:
	                    Unit_Base.UnitAttackHitSE(Param.SPHitType, _HitCategory, isBoss, useActiveSkillAbility.UnitAbilityParams[i].AbilityCategory);
	                    break;

	                default:
	                    break;
	                }
	            }
	            break;
	        }
	    }
	}

//攻撃のすべて終了した際にダメージを与える
	public void AttackAllEnd() {
		//吸収
		int abso = 0;
		// Each Absorption entry heals a share of its ability's accumulated damage: w is capped at
		// 100 and read as a percentage, and the product is truncated. For TotalDamage 1234 and w
		// 30, (int)(1234*30/100) adds 370; a w of 150 is capped and returns the full 1234. Shares
		// from all four abilities are summed.
		if (AtkAbility.IsUse) {
			foreach (Ability_Base.AbilityParam a in AtkAbility.UnitAbilityParams) {
				if (a.AbilityCategory == Ability_Base.eAbilityType.Absorption) {
					float v = Mathf.Min(a.w, 100f);
					abso += (int)(AtkAbility.TotalDamage * v / 100f);
				}
			}
		}
		if (SAtkAbility.IsUse) {
			foreach (Ability_Base.AbilityParam a in SAtkAbility.UnitAbilityParams) {
				if (a.AbilityCategory == Ability_Base.eAbilityType.Absorption) {
					float v = Mathf.Min(a.w, 100f);
					abso += (int)(SAtkAbility.TotalDamage * v / 100f);
				}
			}
		}
		if (SpAbility.IsUse) {
			foreach (Ability_Base.AbilityParam a in SpAbility.UnitAbilityParams) {
				if (a.AbilityCategory == Ability_Base.eAbilityType.Absorption) {
					float v = Mathf.Min(a.w, 100f);
					abso += (int)(SpAbility.TotalDamage * v / 100f);
				}
			}
		}
		// The active-skill ability may be null; its IsUse is cleared inside this block.
		if (UseActiveSkill.UseAbility != null && UseActiveSkill.UseAbility.IsUse) {
			foreach (Ability_Base.AbilityParam a in UseActiveSkill.UseAbility.UnitAbilityParams) {
				if (a.AbilityCategory == Ability_Base.eAbilityType.Absorption) {
					float v = Mathf.Min(a.w, 100f);
					abso += (int)(UseActiveSkill.UseAbility.TotalDamage * v / 100f);
				}
			}
			UseActiveSkill.UseAbility.IsUse = false;
		}
		// Heal runs only for a positive total, so no absorption entry or zero damage skips it.
		if (abso > 0) {
			Heal(abso);
		}
		// Clearing use flags and damage totals after the heal makes the next attack start from
		// zero, so absorption is paid once per attack.
		AtkAbility.IsUse = false;
		SAtkAbility.IsUse = false;
		SpAbility.IsUse = false;

		AtkAbility.TotalDamage = 0;
		SAtkAbility.TotalDamage = 0;
		SpAbility.TotalDamage = 0;

		// In multiplayer only the client owning the active unit disables its attack button; solo
		// play always does.
		if (b_Mgr.isMultiPlay) {
			if (b_Mgr.isGetActiveUnitisMyUnit()) {
				p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable);
			}
		} else {
			p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable);
		}
	}
//ダメージが終わった際の処理。受けたトータルダメージに応じて何か処理する
	public void DamageAllEnd() {
		MoveEnd();
		isDamage = false;
	}

	public void ConditionEnd() {
		//被ダメージで解除するものを削除する
		if (isDamage) {
			_baseCondition.RemoveConditionWithDamage();
		}

		//オーラなどの追加
		AddRsvCondition();
	}


	/// <summary>
	/// Moves each queued condition in rsvCondition onto the unit, then refreshes condition
	/// animation. A unit at 0 HP or less skips the loop and keeps its queue, yet
	/// CheckConditionAnimation still runs.
	/// </summary>
	public void AddRsvCondition() {
		//生きているもののみ
		if (Param.HP > 0) {

			float createDelay = 0;
			foreach (var condition in rsvCondition) {
				// Burn, Curse, Freezing, Stan and AttrDown never stack: if one of the same type is
				// already active, the queued one is skipped entirely, with no label and no added
				// delay.
				if (condition.UnitBuffDebuff == Condition_Base.eConditionType.Burn
				    || condition.UnitBuffDebuff == Condition_Base.eConditionType.Curse
				    || condition.UnitBuffDebuff == Condition_Base.eConditionType.Freezing
				    || condition.UnitBuffDebuff == Condition_Base.eConditionType.Stan
				    || condition.UnitBuffDebuff == Condition_Base.eConditionType.AttrDown) {
					bool isDuplicate = false;
					foreach (var ncondition in _baseCondition.UnitConditionParams) {
						if (ncondition.UnitBuffDebuff == condition.UnitBuffDebuff) {
							isDuplicate = true;
							break;
						}
					}
					if (isDuplicate) continue;
				//重複はOKだが、リフレッシュ扱いにする・・・速度ダウン、攻撃力ダウン、防御力ダウン。
				//IDがあればリフレッシュする。
				} else if (condition.UnitBuffDebuff == Condition_Base.eConditionType.SpeedDebuff
				           || condition.UnitBuffDebuff == Condition_Base.eConditionType.DamageDebuff
				           || condition.UnitBuffDebuff == Condition_Base.eConditionType.DefenseDebuff) {
					// For the three stat debuffs, the first active entry with the same
					// enchanter_id and type is removed and the new one added below, which
					// refreshes it; breaking right after Remove keeps the foreach from continuing
					// over a modified list.
					foreach (var ncondition in _baseCondition.UnitConditionParams) {
						if (ncondition.enchanter_id == condition.enchanter_id
						    && ncondition.type == condition.type) {
							_baseCondition.UnitConditionParams.Remove(ncondition);
							break;
						}
					}
					
				}
				//属性ダウン状態の時のエフェクトを発生させる。
				if(condition.UnitBuffDebuff == Condition_Base.eConditionType.AttrDown){
					StartRedFlashIcon(true);
				}
				//特殊能力があるもの以外を設定
				if (condition.UnitBuffDebuff == Condition_Base.eConditionType.STRecovery) {
					_baseCondition.RemoveBadCondition();
				} else if (condition.UnitBuffDebuff == Condition_Base.eConditionType.BuffClear) {
					_baseCondition.RemoveGoodCondition();
				} else if (condition.UnitBuffDebuff == Condition_Base.eConditionType.SPDown) {
					ReduceSPGauge(condition.Pow1);
				} else if (condition.UnitBuffDebuff == Condition_Base.eConditionType.SPHeal) {
					AddPlayerSPGauge(condition.Pow1);
				} else {
					_baseCondition.AddCondition(
						_baseCondition.CreateContidion(condition.UnitBuffDebuff, condition.Time, condition.Pow1,
						                               condition.Pow2, condition.Pow3, 0));
				}

				// Labels are staggered 1.5 seconds apart: the first shows at once, the second
				// after 1.5 and the third after 3.0.
				DisplayCondition(condition.UnitBuffDebuff, createDelay);
				createDelay += 1.5f;
			}
			// Clearing after the loop ensures each queued condition is applied once.
			rsvCondition.Clear();
		}
		_baseCondition.CheckConditionAnimation();
	}

	private void DisplayCondition(Condition_Base.eConditionType con, float delay) {
		// The label is created from a coroutine that is handed the delay, so this call returns at
		// once.
		StartCoroutine(LanritecUtil.Instance.DelayAction(delay, () => { 
			CreateConditionTxt(con);
		}));
	}
	/// <summary>
	/// Picks the label sprite name for a condition type and whether it is a favourable effect;
	/// favourable ones get the yellow frame and up text, the rest the red frame and down text.
	/// </summary>
	private void CreateConditionTxt(Condition_Base.eConditionType type) {
		GameObject conObj;
		GameObject conTxtObj;
		string conTxt = string.Empty;
		bool isUpDown = false; //状態異常
		switch (type) {
		case Condition_Base.eConditionType.Barrier:
			conTxt = "txt_shield";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.BuffClear:
			conTxt = "txt_buff_kaijo";
			break;

		case Condition_Base.eConditionType.Burn:
			conTxt = "txt_yakedo";
			break;

		case Condition_Base.eConditionType.CriticalBuff:
			conTxt = "txt_critical_up";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.CriticalDebuff:
			conTxt = "txt_critical_down";
			break;

		case Condition_Base.eConditionType.KnockBackBuff:
			conTxt = "txt_fukitobasi_up";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.KnockBackDebuff:
			conTxt = "txt_fukitobasi_down";
			break;

		case Condition_Base.eConditionType.ResistDebuffUp:
			conTxt = "txt_resist_debuff_up";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.ResistDebuffDown:
			conTxt = "txt_resist_debuff_down";
			break;

		case Condition_Base.eConditionType.Curse:
			conTxt = "txt_noroi";
			break;

		case Condition_Base.eConditionType.DamageBuff:
			conTxt = "txt_kogeki_up";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.DamageDebuff:
			conTxt = "txt_kogeki_down";
			break;

		case Condition_Base.eConditionType.Decoy:
			conTxt = "txt_hikiuke";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.DefenseBuff:
			conTxt = "txt_bogyo_up";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.DefenseDebuff:
			conTxt = "txt_bogyo_down";
			break;

		case Condition_Base.eConditionType.Freezing:
			conTxt = "txt_hyoketsu";
			break;

		case Condition_Base.eConditionType.Hide:
			conTxt = "txt_sorasi";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.Reflect:
			conTxt = "txt_counter";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.Regeneration:
			conTxt = "txt_shizen_kaifuku";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.SPDown:
			conTxt = "txt_hisatsu_down";
			break;

		case Condition_Base.eConditionType.SpeedBuff:
			conTxt = "txt_sokudo_up";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.SpeedDebuff:
			conTxt = "txt_sokudo_down";
			break;

		case Condition_Base.eConditionType.SPHeal:
			conTxt = "txt_hisatsu_up";
			isUpDown = true;
			break;

		case Condition_Base.eConditionType.Stan:
			conTxt = "txt_stan";
			break;

		case Condition_Base.eConditionType.STRecovery:
			conTxt = "txt_jyotai_kaifuku";
			isUpDown = true;

			// Status recovery also plays a UI sound when its label is created.
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_031, LanritecSndGroup.eSubGroup.Non);
			break;

		// Types without a case keep isUpDown false, so they get the red frame and down text.
		default:
			break;
		}

		//デバフはフレームとテキスト
		if (isUpDown) {
			conObj = (GameObject)Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_active_yellow"));
			conTxtObj = (GameObject)Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_CONDITION_PATH + "Eff_active_up/Eff_active_up"));
		} else {
			conObj = (GameObject)Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_active_red"));
			conTxtObj = (GameObject)Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_CONDITION_PATH + "Eff_active_down/Eff_active_down"));
		}
		//大きさの調整
		GetComponent<UnitCondition>().SetParticleScale(conObj, GetComponent<UnitCondition>().CalcParticleSize(true), isEnemy);

		// The frame sits at local y 1 above the unit for favourable effects and at 0 otherwise.
		float scl = 1f;
		if (!isUpDown) scl = 0;
		//表示位置調整
		conObj.transform.SetParent(this.transform, false);
		conObj.transform.localPosition = new Vector3(0, scl, 0);
		conTxtObj.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load(Define.BATTLE_CONDITION_TEXTURE_PATH + conTxt, typeof(Sprite)) as Sprite;
		// The label goes under the damage canvas object, and SetParent with false keeps the
		// prefab's local position rather than its world one.
		conTxtObj.transform.SetParent(_CnvsDamageObj.transform, false);
	}
	
//ダメージやられなどの処理
	public virtual void DamageEnd() {
	}

//死亡した際の処理、味方なら座標の初期化、敵ならそのまま削除
	void DownEnd(bool instant = false) {
		// Enemies are destroyed; a boss that is not removed instantly first gets an explosion
		// effect at ground height (y 0 under its position) and a sound.
		if (isEnemy) {
			if (isBoss && !instant) {
				Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_BossBakuhatsu(honoo_itimaie"),
				            new Vector3(transform.position.x, 0, transform.position.z), Quaternion.identity);
				LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_013_s, LanritecSndGroup.eSubGroup.Non); 
			}
			// When every enemy is dead, only a unit flagged with a long down animation ends the
			// phase; two tutorial steps route to their own handlers instead.
			if (b_Mgr.isDeadAllEnemy && isLongDownTimeAnimationUnit) {
				if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2
					&& b_Mgr.tuto_state == BattleManager.eTutoState.Tutorial54_2) {
					b_Mgr.TutoCombineToDownEnd();
				} else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2
				           && b_Mgr.tuto_state == BattleManager.eTutoState.TutorialActiveSkill4) {
					b_Mgr.TutoSkillToDownEnd();
				} else {
					b_Mgr.ChangeStatePhase(BattleManager.State.PhaseEnd);
				}
			}
			Destroy(gameObject);
		} else {
			// Player units return to UnitDefaultPos and are hidden, except in Tutorial1, where
			// they keep their place and stay active.
			if (BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1) {
				gameObject.transform.position = UnitDefaultPos;
			}
			gameObject.SetActive(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1);
		}
	}

	//勝利ポーズが繰り返し再生されるのを防ぐ
	public void WinEnd() {
		// Only when the current animation loops and matches the name built from 11 and win2 is
		// win2 set again through SetUnitAnimation.
		if(_spineManager.isNowAnimationIsLoop)
		{
			if(_spineManager.CheckAnimationName(11.ToString() + "_" + SpineManager.eUnitMotion.win2.ToString(), false))
			{
				_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.win2, true);
			}
		}
	}

	public virtual void SE() {
	}

	public bool IsRushOK() {
		return isRushOkFlg;
	}

	public bool IsRushSpecialOK() {
		// The special may be started only while its input window is open and SpOkFlg is set.
		return (isRushSpecialOkFlg && SpOkFlg == true);
	}

	/// <summary>
	/// Opens a one-second rush input window and resets the input and stance-hit flags before
	/// showing the gauge at the target.
	/// </summary>
	public IEnumerator RushInputCountDown() {
		RushInputTime = 1f;
		isRushOkFlg = true;
		isRushInputNowFlg = false;
		StAttackHitFlg = false;
		p_Con.EnableRushGauge(AttackTargetObj);
		if (b_Mgr.isMultiPlay) {
			if (b_Mgr.isGetActiveUnitisMyUnit()) {
				// The owning client waits for isAlreadyInputFlg; on input it grades the timing,
				// closes the gauge and moves to PlayerAttackWaitPhase.
				while (RushInputTime >= 0) {
					if (isAlreadyInputFlg) {
						CheckTiming(RushInputTime);
						p_Con.DisableRushGauge(this, false);
						isRushOkFlg = false;
						isAlreadyInputFlg = false;
						b_Mgr.ChangeStatePhase(BattleManager.State.PlayerAttackWaitPhase);
						yield break;
					}
					RushInputTime -= Time.deltaTime;
					if (RushInputTime <= 0f) {
						CheckTiming(RushInputTime);
						p_Con.DisableRushGauge(this, true);
						isRushOkFlg = false;
						isAlreadyInputFlg = false;

                        // On timeout the owner grades the expired timing, closes the gauge and
                        // broadcasts SendRushInputEndToAll to every client.
                        b_Mgr.GetComponent<PhotonView>().RPC("SendRushInputEndToAll", PhotonTargets.All, false);
                        yield break;
                    }
                    yield return null;
                }
            } else {
                // Other clients count down in parallel; they stop if the active unit has entered
                // ComboAttack, and on timeout either call AttackEnd when RushInputEndActiveUnit is
                // already set, or set RushInputEndOtherUnit to record that they timed out first.
                while (RushInputTime >= 0) {
                    RushInputTime -= Time.deltaTime;

					if (p_Con.GetActiveUnit().GetComponent<Unit>()._unitState == Unit_Base.eUnitState.ComboAttack) {
						yield break;
					}
                    if (RushInputTime <= 0f && b_Mgr.RushInputEndActiveUnit) {
                        AttackEnd();
                        b_Mgr.RushInputEndActiveUnit = false;
                        yield break;
                    }
                    if (RushInputTime <= 0f && !b_Mgr.RushInputEndActiveUnit) {
                        b_Mgr.RushInputEndOtherUnit = true;
                        yield break;
                    }
                    yield return null;
                }
            }
        } else {
            float isAutoTimingTime = 0.0f;
            bool isAutoModeAttackEnd = false;
			if (p_Con.isAutoModeRPG) {
                // Auto mode picks its press time once: Range(0, 2) returns 0 or 1, so half the
                // time it presses with 0.1 to 0.5 seconds left and otherwise with 0.6 to 0.9 left.
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    isAutoTimingTime = UnityEngine.Random.Range(0.1f, 0.5f);

                } else {
                    isAutoTimingTime = UnityEngine.Random.Range(0.6f, 0.9f);
                }
            }
            while (RushInputTime >= 0) {
				if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1) {
					// In these Tutorial1 steps each loop spends an extra frame but subtracts only
					// one deltaTime, so the window runs at about half speed.
					if (b_Mgr.tuto_state > BattleManager.eTutoState.ActionByBase && b_Mgr.tuto_state <= BattleManager.eTutoState.Tutorial_3_4) {
						yield return null;
					}
				}
                // An auto press acts like a player press and fires once, guarded by
                // isAutoModeAttackEnd.
                if (p_Con.isAutoModeRPG && RushInputTime <= isAutoTimingTime && !isAutoModeAttackEnd) {
                    CheckTiming(RushInputTime);
                    p_Con.DisableRushGauge(this, false);
                    isRushOkFlg = false;
                    isAutoModeAttackEnd = true;
                    isRushInputNowFlg = true;
                    if (StAttackHitFlg) {
                        RushStart();
                        isRushInputNowFlg = false;

                        yield break;
                    }
                }
                // A press grades the timing and closes the window; isRushOkFlg going false stops
                // this block repeating. If the stance hit has landed, RushStart runs at once.
                if (isRushInputNowFlg && isRushOkFlg) {
                    CheckTiming(RushInputTime);
                    p_Con.DisableRushGauge(this, false);
                    isRushOkFlg = false;
                    //もし既に当たっていたらトドメを刺す
                    if (StAttackHitFlg) {
                        RushStart();
                        isRushInputNowFlg = false;
                        yield break;
                    }
                }
                // If the press came before the hit, the rush waits until the hit lands and no more
                // than 0.2 seconds remain: pressed at 0.7 with the hit at 0.5, the rush starts
                // when the timer reaches 0.2.
                if (RushInputTime <= 0.2 && isRushInputNowFlg && StAttackHitFlg) {
                    //もし既に当たっていたらトドメを刺す
                    RushStart();
                    isRushInputNowFlg = false;
                    yield break;
                }
                RushInputTime -= Time.deltaTime;
                // With no rush started by the end of the window, the attack ends through
                // AttackEnd.
                if (RushInputTime <= 0f) {
                    CheckTiming(RushInputTime);
                    p_Con.DisableRushGauge(this, true);
                    isRushOkFlg = false;
                    AttackEnd();
                    yield break;
                }
                yield return null;
            }
        }
        yield return null;
    }

	public void StartActiveSkillAttackCountDown() {
		StartCoroutine(ActiveSkillCountDown());
	}

	/// <summary>
	/// Gives the active skill a fixed one-second wait before AttackEnd, with no input check.
	/// </summary>
	public IEnumerator ActiveSkillCountDown() {
        float ActiveSkillTime = 1f;
        while (ActiveSkillTime >= 0) {
			ActiveSkillTime -= Time.deltaTime;
			if (ActiveSkillTime <= 0f) {
                AttackEnd();
                yield break;
            }
            yield return null;
        }
    }

    public void StartRushInputCount() {
        b_Mgr.ChangeStatePhase(BattleManager.State.PlayerRushAttackInputPhase);
        // Stopping the stored coroutine first means only one rush window runs at a time, even if
        // this is called again before the last one finished.
        if (RushCoroutine != null) StopCoroutine(RushCoroutine);
        RushCoroutine = RushInputCountDown();
        StartCoroutine(RushCoroutine);
    }

	/// <summary>
	/// Works like the rush window, but for the special after a rush: RushLastAttackHitFlg plays the
	/// role of the stance hit, and a successful press starts the special dash instead of RushStart.
	/// </summary>
	public IEnumerator RushSpecialInputCountDown() {
		RushSpecialInputTime = 1f;
		isRushSpecialOkFlg = true;
		RushLastAttackHitFlg = false;
		isRushSpecialInputNowFlg = false;

		p_Con.EnableRushGauge(AttackTargetObj);
		if (b_Mgr.isMultiPlay) {
			if (b_Mgr.isGetActiveUnitisMyUnit()) {
				while (RushSpecialInputTime >= 0) {
					if (isAlreadyInputFlg) {
						CheckTiming(RushSpecialInputTime);
						p_Con.DisableRushGauge(this, false);
						isRushSpecialOkFlg = false;
						isAlreadyInputFlg = false;

						b_Mgr.ChangeStatePhase(BattleManager.State.PlayerRushAttackWaitPhase);
						yield break;
					}
					RushSpecialInputTime -= Time.deltaTime;
					if (RushSpecialInputTime <= 0f) {
						CheckTiming(RushSpecialInputTime);
						p_Con.DisableRushGauge(this, true);
						isRushSpecialOkFlg = false;
						isAlreadyInputFlg = false;
                        
						b_Mgr.GetComponent<PhotonView>().RPC("SendSpecialAttackInputEndToAll", PhotonTargets.All, false);
						yield break;
					}
					yield return null;
				}
			} else {
				// Watching clients stop early once the active unit is in SpAttack; timeout
				// handling matches the rush window and uses the same BattleManager flags.
				while (RushSpecialInputTime >= 0) {
					RushSpecialInputTime -= Time.deltaTime;
					if (p_Con.GetActiveUnit().GetComponent<Unit>()._unitState == Unit_Base.eUnitState.SpAttack) {
						yield break;
					}
					if (RushSpecialInputTime <= 0f && b_Mgr.RushInputEndActiveUnit) {
						AttackEnd();
						b_Mgr.RushInputEndActiveUnit = false;
						yield break;
					}
					if (RushSpecialInputTime <= 0f && !b_Mgr.RushInputEndActiveUnit) {
						b_Mgr.RushInputEndOtherUnit = true;
						yield break;
					}
					yield return null;
				}
			}
		} else {
			float isAutoTimingTime = 0.0f;
			bool isAutoModeAttackEnd = false;
			// Auto mode presses only if IsSpOK holds; otherwise the window runs out and the attack
			// ends.
			if (p_Con.isAutoModeRPG && IsSpOK()) {
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    isAutoTimingTime = UnityEngine.Random.Range(0.1f, 0.5f);

                } else {
                    isAutoTimingTime = UnityEngine.Random.Range(0.6f, 0.9f);
                }
			}
			while (RushSpecialInputTime >= 0) {
	            if (p_Con.isAutoModeRPG && IsSpOK() && RushSpecialInputTime <= isAutoTimingTime && !isAutoModeAttackEnd) {
	                CheckTiming(RushSpecialInputTime);
                    p_Con.DisableRushGauge(this, false);
                    isRushSpecialOkFlg = false;
                    isAutoModeAttackEnd = true;
                    isRushSpecialInputNowFlg = true;
                    if (RushLastAttackHitFlg) {
                        // Starting the special records this unit as the special user, marks it as
                        // a combo special and starts the dash toward the target.
                        p_Con.UseSpUnit = this;
                        isComboSpecial = true;
                        StartSPDashUnitAnimation(AttackTargetObj);
                        isRushSpecialInputNowFlg = false;

                        yield break;
                    }
                }
                if (isRushSpecialInputNowFlg && isRushSpecialOkFlg) {
                    CheckTiming(RushSpecialInputTime);
					p_Con.DisableRushGauge(this, false);
                    isRushSpecialOkFlg = false;
                    //もし既に当たっていたらトドメを刺す
                    if (RushLastAttackHitFlg) {
                        p_Con.UseSpUnit = this;
                        isComboSpecial = true;
                        StartSPDashUnitAnimation(AttackTargetObj);
                        isRushSpecialInputNowFlg = false;

                        yield break;
                    }
                }

                if (RushSpecialInputTime <= 0.2 && isRushSpecialInputNowFlg && RushLastAttackHitFlg) {
                    //もし既に当たっていたらトドメを刺す
                    p_Con.UseSpUnit = this;
                    isComboSpecial = true;
                    StartSPDashUnitAnimation(AttackTargetObj);
                    isRushSpecialInputNowFlg = false;
                    yield break;
                }
                RushSpecialInputTime -= Time.deltaTime;
                if (RushSpecialInputTime <= 0f) {
                    CheckTiming(RushSpecialInputTime);
                    p_Con.DisableRushGauge(this, true);
                    isRushSpecialOkFlg = false;
                    AttackEnd();
                    yield break;
                }
                yield return null;
            }
        }
        yield return null;
    }

	public void StartRushSpecialInputCount() {
		b_Mgr.ChangeStatePhase(BattleManager.State.PlayerRushAttackInputPhase);
		// As with the rush window, the earlier special coroutine is stopped so two never run
		// together.
		if (SPRushCoroutine != null) StopCoroutine(SPRushCoroutine);
		SPRushCoroutine = RushSpecialInputCountDown();
		StartCoroutine(SPRushCoroutine);
    }

	//奥義ゲージをカウントして、満タンだったら発動可能（敵用）
	public IEnumerator EnemySpCountDown(bool isInitCount = false) {
		// Charges the enemy special gauge to 1000 during BattlePhase only. A normal call resumes
		// from Param.SPGauge; an initial call first waits for BattlePhase and keeps the current
		// _spCont.
		b_Mgr.SetUnitNextAttackDetail(this);
		if (!isInitCount) {
			_spCont = Param.SPGauge;
		} else {
			while(b_Mgr.state != BattleManager.State.BattlePhase) {
				yield return null;
			}
		}
		while (_spCont <= 1000) {
			if (b_Mgr.state == BattleManager.State.BattlePhase) {
				// Tutorial1 leaves the loop at once, so enemies never charge there.
				if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1) {
					break;
				}
				// Charge rate is 0.3 times GetPlayerAttackSP per second: at 100 that is 30 per
				// second, about 33 seconds from 0 to 1000. The value is copied into Param.SPGauge
				// each frame.
				_spCont += Time.deltaTime * GetPlayerAttackSP() * 3 / 10;
				Param.SPGauge = _spCont;
				if (_spCont >= 1000) {
					if (SPMaxGauge != null) {
						SPMaxGauge.SetActive(true);
					}
					// In multiplayer only the master client sends SendEnemySPChargeData with the
					// enemy's index, so all clients mark the same enemy; other clients just stop
					// charging. Solo play sets the ready state directly.
					if (b_Mgr.isMultiPlay) {
						if (b_Mgr.p_Mgr.GetisMasterClient) {
							int EnemyIndex = b_Mgr.GetEnemyIndex(this.gameObject);

							b_Mgr.GetComponent<PhotonView>().RPC("SendEnemySPChargeData", PhotonTargets.All, EnemyIndex);
						}
					} else {
						SpOkFlg = true;
						p_Con.SetCharaSpReady(this.gameObject, true);
						b_Mgr.SetUnitNextAttackDetail(this);
					}
					yield break;
				}
			}
			yield return null;
		}
	}

	public void StopEnemySPCharge() {
		// Stops the coroutine stored in EnemySpDownCoroutine, if one was stored.
		if (EnemySpDownCoroutine != null) {
			StopCoroutine(EnemySpDownCoroutine);
		}
	}
}
