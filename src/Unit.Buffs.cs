/*
 * Runs on a battle unit to spawn coin and material pickup effects on special stages and to total
 * the unit's buff values. Most getters add three sources: the unit's own passive skills for
 * Fr_Single, every non-null ally's skills for Fr_Group (allies come from EnemysList when isEnemy,
 * otherwise from PlayersList), and the timed entries in _baseCondition.UnitConditionParams.
 * Percentage sums start at 100 and are divided by 100, so an unbuffed unit gets 1.0. Barrier,
 * Decoy and Hide conditions act as counters that are used up, and spent entries are removed.
 * Random rolls reseed Unity's global Random from b_Mgr.RundumEnchantSeed and move the seed on each
 * time, so results depend on the order and number of rolls.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Unit : MonoBehaviour
{

	public void DamageDropCoins(int damage)
	{
		// Coin drops happen only on extra stage id 2; on any other stage this method does nothing.
		if (b_Mgr.GetExStageId() == 2)
		{
			// The cast truncates, so damage 999 with a coefficient of 0.5 gives 499, not 499.5.
			int Coin = (int)(damage * b_Mgr.damage_coefficient);
			// When the stage pool can't cover the amount, Coin is cut to what remains and the pool
			// is left as it is. Otherwise the pool is reduced by Coin.
			if (b_Mgr.GetBattleData().StageDropCoinNum - Coin < 0)
			{
				Coin = b_Mgr.GetBattleData().StageDropCoinNum;
			}
			else{
				b_Mgr.GetBattleData().StageDropCoinNum -= Coin;
			}
			// Both counters grow by the raw damage, not by the coin amount worked out above.
			b_Mgr.ReqGetCoin += damage;
			b_Mgr.TotalDropCoin += damage;

			// One effect ball per 1000 coins. The round-up test uses damage's remainder, not
			// Coin's: damage 2500 with coefficient 1 gives 2 plus 1 = 3 balls, while damage 1000
			// with coefficient 2.5 gives Coin 2500 and only 2 balls.
			Coin = Coin / 1000;
			if (damage % 1000 != 0)
			{
				Coin++;
			}

			// At most 100 coin effects are spawned per hit, whatever the damage.
			Coin = Mathf.Min(Coin, 100);

			for (int j = 0; j < Coin; j++)
			{
				GameObject energyBall_coin = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_coin"), transform.position, Quaternion.identity) as GameObject;
				if (energyBall_coin != null)
				{
					Vector3 pos = transform.position;
					// Each ball starts half the unit's BoxCollider height above its pivot and 0.3
					// back on z. The unit must have a BoxCollider or this line throws.
					pos.y += GetComponent<BoxCollider>().size.y / 2;
					pos.z -= 0.3f;
					energyBall_coin.transform.position = pos;
					// The ball is set up as a coin that flies from this unit toward the object
					// tagged PauseBtn.
					energyBall_coin.GetComponent<EnergyBallScript>().SetUp(EnergyBallScript.Type.COIN, this.gameObject, GameObject.FindWithTag("PauseBtn"), 0, null, 0);
				}
			}
		}

	}

	public void AttackedDropMaterial(int cnt)
	{
		// ItemList and Num are parallel lists: the entry at each index is an item and the amount
		// of it gained at this endure count.
		List<DataMaster.Item> ItemList = new List<DataMaster.Item>();
		List<int> Num = new List<int>();

		// RareMax starts at 1 and rises to the highest rarity found. It bounds the rarity loop
		// below, so items of rarity 1 or 0 are still drawn when nothing rarer dropped.
		int RareMax = 1;

		// All materials in one call share a budget of 20 effect balls.
		int EnergyBallCnt = 20;


		// Material drops happen only on extra stage id 1. On other stages the lists stay empty and
		// no balls spawn.
		if (b_Mgr.GetExStageId() == 1)
		{
			for (int i = 0; i < b_Mgr.GetBattleData().RewardEndure.Count; i++)
			{
				// Only the reward tier whose endure_count equals cnt produces drops.
				if (cnt == b_Mgr.GetBattleData().RewardEndure[i].endure_count)
				{
					for (int j = 0;j < b_Mgr.GetBattleData().RewardEndure[i].reward.Count;j++)
					{
						ApiDef.t_rewardData data = b_Mgr.GetBattleData().RewardEndure[i].reward[j];
						ApiDef.t_rewardData beforedata = null;
						// For every tier after the first, the previous tier's entry for the same
						// item id and type is looked up. Tier rewards are cumulative, so only the
						// increase is shown.
						if (i-1 >= 0)
						{
							beforedata = b_Mgr.GetBattleData().RewardEndure[i - 1].reward.Find(
								delegate(ApiDef.t_rewardData a) {
									return a.Item_id == data.Item_id && a.Item_type_id == data.Item_type_id;
								});
						}
						if (beforedata != null)
						{
							// Example: previous tier 5 and this tier 12 gives 7. If the amount
							// didn't grow, the item adds nothing.
							if (data.Num > beforedata.Num)
							{
								DataMaster.Item item = DataMaster.GetItemData(data.Item_type_id,data.Item_id);
								ItemList.Add(item);
								Num.Add(data.Num - beforedata.Num);
								if (RareMax < item.m_rare_id)
								{
									RareMax = item.m_rare_id;
								}
							}
						}
						else
						{
							// The item is new at this tier, or this is the first tier, so its
							// whole amount counts.
							DataMaster.Item item = DataMaster.GetItemData(data.Item_type_id, data.Item_id);
							ItemList.Add(item);
							Num.Add(data.Num);
							if (RareMax < item.m_rare_id)
							{
								RareMax = item.m_rare_id;
							}
						}
					}
				}
			}
		}


		// Rarities are walked from RareMax down to 0, so rarer items use the 20-ball budget first.
		// Items with a negative rarity are never drawn.
		for (int ii = RareMax; ii >= 0; ii--)
		{
			for (int i = 0; i < ItemList.Count; i++)
			{
				if (ItemList[i].m_rare_id == ii)
				{
					// One ball per 10 units, with at least one for any positive amount: 25 gives
					// 2, 7 gives 1, and 0 gives none.
					int current_num = Num[i] / 10;

					if (Num[i] >= 1)
					{
						if (current_num == 0)
						{
							current_num = 1;
						}
					}

					// When the request goes over the budget, only the remaining budget is spawned
					// and the budget is not reduced. For example, a budget of 3 and a request of 5
					// spawns 3 and leaves the budget at 3.
					if (EnergyBallCnt - current_num < 0)
					{
						current_num = EnergyBallCnt;
					}
					else
					{
						EnergyBallCnt -= current_num;
					}

					for (int j = 0; j < current_num; j++)
					{
						GameObject energyBall_coin = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_material"), transform.position, Quaternion.identity) as GameObject;
						if (energyBall_coin != null)
						{
							Vector3 pos = transform.position;
							pos.y += GetComponent<BoxCollider>().size.y / 2;
							pos.z -= 0.3f;
							energyBall_coin.transform.position = pos;

							// The sprite is chosen by rarity minus one in material_drops, and only
							// when that index is in range. Otherwise the prefab's own sprite
							// stays.
							if (b_Mgr.material_drops.Count > ItemList[i].m_rare_id - 1 && (ItemList[i].m_rare_id-1) >= 0)
							{
								energyBall_coin.GetComponentInChildren<SpriteRenderer>().sprite = b_Mgr.material_drops[ItemList[i].m_rare_id-1];
							}
							energyBall_coin.GetComponent<EnergyBallScript>().SetUp(EnergyBallScript.Type.MATERIAL, this.gameObject, GameObject.FindWithTag("PauseBtn"), 0, null, 0);
						}
					}

				}
			}
		}


	}


	/// <summary>
	/// Dead units ignore regeneration ticks. Live ones pass the condition parameters on to
	/// ConditionRegeneHP.
	/// </summary>
	public virtual void ConditionRegene(Condition_Base.UnitConditionParam p)
	{
		if (isDead) return;

		ConditionRegeneHP(p);
	}

	/// <summary>
	/// Healing from an ability is ignored for dead units, so a heal can't bring a unit back.
	/// </summary>
	public virtual void Heal(GameObject AttackUnit, Ability_Base.AbilityParam AbilityParam, SpineManager.TagName _HitCategory)
	{
		if (isDead) return;

		HealHP(AttackUnit, AbilityParam, _HitCategory);
	}

	/// <summary>
	/// Direct heal by a fixed amount, also ignored once the unit is dead.
	/// </summary>
	public void Heal(int heal)
	{
		if (isDead) return;

		HealHP(heal);
	}

	/// <summary>
	/// These Base getters read only this unit's own skill values for the given target type. Unlike
	/// the buff totals below, they don't add allies' skills or conditions.
	/// </summary>
	public int GetBaseAtkUpPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetBaseAtkUp(type);
	}
	public int GetBaseDefUpPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetBaseDefUp(type);
	}
	public int GetBaseVitUpPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetBaseVitUp(type);
	}
	public int GetBaseSpdUpPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetBaseSpdUp(type);
	}
	public int GetBaseRgstBurnPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetRgstBurn(type);
	}
	public int GetBaseRgstFreezePow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetRgstFreeze(type);
	}
	public int GetBaseRgstStunPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetRgstStun(type);
	}
	public int GetBaseRgstCursePow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetRgstCurse(type);
	}
	
	public int GetBaseRgstDebufPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetRgstDebuf(type);
	}
	public int GetOverHealPow(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetOverHeal(type);
	}
	public int GetFirstHate(Skill_Base.eTargetType type)
	{
		return _baseSkill.GetFirstHate(type);
	}
	
	
	/// <summary>
	/// Unlike the multiplier getters, this starts at 0, so it returns an added fraction. Own 20
	/// plus an ally's group 10 returns 0.3.
	/// </summary>
	public float GetWeekBoostBuff()
	{
		float BuffPow = 0;
		BuffPow += _baseSkill.GetWeakBoost(Skill_Base.eTargetType.Fr_Single);
		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				if (mem != null)
				{
					BuffPow += mem.GetComponent<Unit>()._baseSkill.GetWeakBoost(Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				if (mem != null)
				{
					BuffPow += mem.GetComponent<Unit>()._baseSkill.GetWeakBoost(Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		return BuffPow / 100;
	}
	
	/// <summary>
	/// The switch picks the per-attribute skill getter. Any attribute outside the five listed
	/// returns 0 without summing anything.
	/// </summary>
	public float GetDmgUpAttrBuff(Unit_Base.eAttribute attr)
	{
		System.Func<Unit, Skill_Base.eTargetType, int> Funcs;
		switch (attr)
		{
			case Unit_Base.eAttribute.Fire:
				Funcs = (u, t) => u._baseSkill.GetDmgUpFire(t);
				break;
			case Unit_Base.eAttribute.Water:
				Funcs = (u, t) => u._baseSkill.GetDmgUpWater(t);
				break;
			case Unit_Base.eAttribute.Wood:
				Funcs = (u, t) => u._baseSkill.GetDmgUpWood(t);
				break;
			case Unit_Base.eAttribute.Light:
				Funcs = (u, t) => u._baseSkill.GetDmgUpLight(t);
				break;
			case Unit_Base.eAttribute.Darkness:
				Funcs = (u, t) => u._baseSkill.GetDmgUpDark(t);
				break;
			default:
				return 0;

		}
		// Summed the same way as the weak boost: own Fr_Single value plus each non-null ally's
		// Fr_Group value, divided by 100.
		float BuffPow = 0;
		BuffPow += Funcs(this, Skill_Base.eTargetType.Fr_Single);
		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				if (mem != null)
				{
					BuffPow += Funcs(mem.GetComponent<Unit>(), Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				if (mem != null)
				{
					BuffPow += Funcs(mem.GetComponent<Unit>(), Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		return BuffPow / 100;
	}

	/// <summary>
	/// Works like GetDmgUpAttrBuff but reads each attribute's resistance-up values, and also
	/// returns 0 for unlisted attributes.
	/// </summary>
	public float GetRegistUpBuff(Unit_Base.eAttribute attr)
	{
		System.Func<Unit, Skill_Base.eTargetType, int> Funcs;
		switch (attr)
		{
			case Unit_Base.eAttribute.Fire:
				Funcs = (u, t) => u._baseSkill.GetRgstUpFire(t);
				break;
			case Unit_Base.eAttribute.Water:
				Funcs = (u, t) => u._baseSkill.GetRgstUpWater(t);
				break;
			case Unit_Base.eAttribute.Wood:
				Funcs = (u, t) => u._baseSkill.GetRgstUpWood(t);
				break;
			case Unit_Base.eAttribute.Light:
				Funcs = (u, t) => u._baseSkill.GetRgstUpLight(t);
				break;
			case Unit_Base.eAttribute.Darkness:
				Funcs = (u, t) => u._baseSkill.GetRgstUpDark(t);
				break;
			default:
				return 0;

		}

		float BuffPow = 0;
		BuffPow += Funcs(this, Skill_Base.eTargetType.Fr_Single);
		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				if (mem != null)
				{
					BuffPow += Funcs(mem.GetComponent<Unit>(), Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				if (mem != null)
				{
					
					BuffPow += Funcs(mem.GetComponent<Unit>(), Skill_Base.eTargetType.Fr_Group);
				}
			}
		}


		return BuffPow / 100;
	}
	
	/// <summary>
	/// Only conditions with Time above 0 count. Example: 100 plus skills 20 plus a DamageBuff of 30
	/// minus a DamageDebuff of 50 gives 100, which returns 1.0.
	/// </summary>
	public float GetAttackBuff()
	{
		float BuffPow = 100;
		BuffPow += _baseSkill.GetAtkUp(Skill_Base.eTargetType.Fr_Single);
		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				if (mem != null)
				{
					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetAtkUp(Skill_Base.eTargetType.Fr_Group);

				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				if (mem != null)
				{

					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetAtkUp(Skill_Base.eTargetType.Fr_Group);
				}
			}
		}

		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.DamageBuff && list.Time > 0)
			{
				BuffPow += list.Pow1;
			}
		}
		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.DamageDebuff && list.Time > 0)
			{
				BuffPow -= list.Pow1;
			}
		}

        // Clamping keeps the multiplier between 0 and 99.99, so heavy debuffs can't make attack
        // negative.
        BuffPow = Mathf.Clamp(BuffPow,0,9999);
		return BuffPow / 100;
	}

	/// <summary>
	/// Same sum as the attack multiplier, but using defense skills and DefenseBuff and
	/// DefenseDebuff conditions, clamped to 0 through 9999 before dividing by 100.
	/// </summary>
	public float GetDefenseBuff()
	{
		float BuffPow =100;
		BuffPow += _baseSkill.GetDefUp(Skill_Base.eTargetType.Fr_Single);
		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				if (mem != null)
				{
					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetDefUp(Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				if (mem != null)
				{
					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetDefUp(Skill_Base.eTargetType.Fr_Group);
				}
			}
		}


		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.DefenseBuff && list.Time > 0)
			{
				BuffPow += list.Pow1;
			}
		}
		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.DefenseDebuff && list.Time > 0)
			{
				BuffPow -= list.Pow1;
			}
		}

		BuffPow = Mathf.Clamp(BuffPow, 0, 9999);
		return BuffPow / 100;
	}

	/// <summary>
	/// Returns the defense stat itself. Only active Freezing conditions whose animation has already
	/// been set lower it. Example: Defense 200 with a freeze of 30 gives 140. Unlike the
	/// multipliers, this is not clamped.
	/// </summary>
	public float GetDefense()
	{
		float BuffPow = 100;
		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.Freezing && list.Time > 0 && list.isSetAnimationAlready)
			{
				BuffPow -= list.Pow1;
			}
		}

		return Param.Defense * BuffPow / 100;
	}

	
	/// <summary>
	/// Barriers are used in list order. The first one holding more than the remaining damage
	/// absorbs all of it. A barrier holding exactly the damage or less is used up and removed.
	/// Example: barriers of 30 and 50 against 60 damage: the first is removed and 30 damage
	/// remains, then the second drops to 20 and 0 is returned.
	/// </summary>
	public int BarrierEffect(int damage, bool is_barrier_effect)
	{
		int return_damage = damage; 

		// FindAll returns a separate list, so the loop doesn't run over UnitConditionParams while
		// entries are removed from it.
		List<Condition_Base.UnitConditionParam> targetBarrierList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j) {
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Barrier;
		});
		
		foreach (Condition_Base.UnitConditionParam list in targetBarrierList)
		{
			if ((int)list.Pow1 - damage > 0)
			{
				list.Pow1 -= damage;
				// With is_barrier_effect false, barriers are still drained, but the caller gets
				// back the original damage.
				if (is_barrier_effect)
				{
					return 0;
				}
				else{
					return return_damage;
				}
			}
			else
			{
				damage -= (int)list.Pow1;
				list.Time = 0;
				list.isSetDeleteFlg = true;
				// In multiplayer only the master client sends the removal. Other clients leave the
				// marked entry alone here. Offline, the entry is removed and its removal is
				// started locally.
				if (b_Mgr.isMultiPlay)
				{
					if (b_Mgr.p_Mgr.GetisMasterClient)
					{
						_baseCondition.SendMultiPlayRemoveCondition(list);
					}
				}
				else
				{
					_baseCondition.RemoveCondition(list);
					_baseCondition.StartRemoveCondition(list);
				}
			}
		}
		// The damage left after every barrier was used up, or the untouched original when
		// is_barrier_effect is false.
		if (is_barrier_effect)
		{
			return damage;
		}
		else{
			return return_damage;
		}
		
	}

	
	/// <summary>
	/// Each Decoy condition loses one charge per call. Those reaching zero are removed locally, and
	/// there is no multiplayer branch here.
	/// </summary>
	public void SubDecoy()
	{
		List<Condition_Base.UnitConditionParam> targetDecoyList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j) {
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Decoy;
		});
		
		foreach (Condition_Base.UnitConditionParam list in targetDecoyList)
		{
			list.Pow1--;
			if ((int)list.Pow1 <= 0)
			{
				list.Time = 0;
				list.isSetDeleteFlg = true;
				_baseCondition.RemoveCondition(list);
				_baseCondition.StartRemoveCondition(list);
			}
		}
	}
	/// <summary>
	/// Total Decoy charges left. 0 means the unit has no decoy.
	/// </summary>
	public int GetDecoy()
	{
		int tmppow = 0;
		List<Condition_Base.UnitConditionParam> targetDecoyList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j) {
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Decoy;
		});
		foreach (Condition_Base.UnitConditionParam list in targetDecoyList)
		{
			tmppow += (int)list.Pow1;
		}
		return tmppow;
	}

	/// <summary>
	/// Like SubDecoy for Hide charges, but it also asks for a buff icon refresh whenever any Hide
	/// condition exists.
	/// </summary>
	public void SubHide()
	{
		List<Condition_Base.UnitConditionParam> targetDecoyList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j) {
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Hide;
		});
		
		foreach (Condition_Base.UnitConditionParam list in targetDecoyList)
		{
			list.Pow1--;
			if ((int)list.Pow1 <= 0)
			{
				list.Time = 0;
				list.isSetDeleteFlg = true;
				_baseCondition.RemoveCondition(list);
				_baseCondition.StartRemoveCondition(list);
			}
			isReqUpdateBuffIcon = true;
		}
	}
	/// <summary>
	/// Total Hide charges left across all Hide conditions.
	/// </summary>
	public int GetHide()
	{
		int tmppow = 0;
		List<Condition_Base.UnitConditionParam> targetDecoyList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j) {
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Hide;
		});
		foreach (Condition_Base.UnitConditionParam list in targetDecoyList)
		{
			tmppow += (int)list.Pow1;
		}
		return tmppow;
	}

	/// <summary>
	/// True if any Regeneration, PRegeneration or Recovery condition is present, whatever its Time.
	/// </summary>
	public bool IsRegene()
	{
		List<Condition_Base.UnitConditionParam> targetReGeneList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j)
		{
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Regeneration;
		});

		List<Condition_Base.UnitConditionParam> targetpReGeneList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j)
		{
			return j.UnitBuffDebuff == Condition_Base.eConditionType.PRegeneration;
		});

		List<Condition_Base.UnitConditionParam> targetRecoveryList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j)
		{
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Recovery;
		});

		return 0 < targetReGeneList.Count + targetpReGeneList.Count + targetRecoveryList.Count;
	}

	/// <summary>
	/// Each DMG_CUT_RATE skill rolls 0 to 99 and succeeds below SkillPow, so SkillPow 30 succeeds
	/// 30% of the time and then adds its first parameter. Unlike the buff sums, list members are
	/// not null-checked here.
	/// </summary>
	public int GetDamageCut()
	{
		int tmppow = 0;
		foreach (UnitSkill.PassiveSkillParam list in _baseSkill.GetSkills(Skill_Base.eSkillCategory.DMG_CUT_RATE, Skill_Base.eTargetType.Fr_Single))
		{
			// Reseeding from the shared seed before every roll and then moving it on makes each
			// roll depend only on the seed and the order of calls.
			UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
			b_Mgr.AddRundumEnchantSeed();
			int kakuritsu = UnityEngine.Random.Range(0, 100);
			if (kakuritsu < list.SkillPow)
			{
				tmppow += list.SkillParamsNum[0];
			}
		}

		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.DMG_CUT_RATE, Skill_Base.eTargetType.Fr_Group))
				{
					UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
					b_Mgr.AddRundumEnchantSeed();
					int kakuritsu = UnityEngine.Random.Range(0, 100);
					if (kakuritsu < list.SkillPow)
					{
						tmppow += list.SkillParamsNum[0];
					}
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.DMG_CUT_RATE, Skill_Base.eTargetType.Fr_Group))
				{
					UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
					b_Mgr.AddRundumEnchantSeed();
					int kakuritsu = UnityEngine.Random.Range(0, 100);
					if (kakuritsu < list.SkillPow)
					{
						tmppow += list.SkillParamsNum[0];
					}
				}
			}
		}
		return tmppow;
	}

	/// <summary>
	/// Sums every Reflect condition's Pow2 amount, with no chance roll and no Time check.
	/// </summary>
	public int GetReflectBuff()
	{
		int tmppow = 0;
		List<Condition_Base.UnitConditionParam> targetReflectList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j) {
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Reflect;
		});
		foreach (Condition_Base.UnitConditionParam list in targetReflectList)
		{
			tmppow += (int)list.Pow2;
		}
		return tmppow;		
	}
	/// <summary>
	/// Reflect conditions use Pow1 as a percent chance and Pow2 as the amount. Skills use SkillPow
	/// as the chance and their first parameter as the amount. offset lowers every chance: Pow1 60
	/// with offset 20 succeeds on rolls 0 to 39. An offset at or above the chance never succeeds.
	/// </summary>
	public int GetReflectDamage(int offset)
	{
		int tmppow = 0;
		List<Condition_Base.UnitConditionParam> targetReflectList = _baseCondition.UnitConditionParams.FindAll(delegate(Condition_Base.UnitConditionParam j) {
			return j.UnitBuffDebuff == Condition_Base.eConditionType.Reflect;
		});
		foreach (Condition_Base.UnitConditionParam list in targetReflectList)
		{
			UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
			b_Mgr.AddRundumEnchantSeed();
			int kakuritsu = UnityEngine.Random.Range(0, 100);
			if (kakuritsu < list.Pow1 - offset)
			{
				tmppow += (int)list.Pow2;
			}
		}
		foreach (UnitSkill.PassiveSkillParam list in _baseSkill.GetSkills(Skill_Base.eSkillCategory.REFRECT, Skill_Base.eTargetType.Fr_Single))
		{
			UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
			b_Mgr.AddRundumEnchantSeed();
			int kakuritsu = UnityEngine.Random.Range(0, 100);
			if (kakuritsu < list.SkillPow - offset)
			{
				tmppow += list.SkillParamsNum[0];
			}
		}

		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.REFRECT, Skill_Base.eTargetType.Fr_Group))
				{
					UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
					b_Mgr.AddRundumEnchantSeed();
					int kakuritsu = UnityEngine.Random.Range(0, 100);
					if (kakuritsu < list.SkillPow - offset)
					{
						tmppow += list.SkillParamsNum[0];
					}
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.REFRECT, Skill_Base.eTargetType.Fr_Group))
				{
					UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
					b_Mgr.AddRundumEnchantSeed();
					int kakuritsu = UnityEngine.Random.Range(0, 100);
					if (kakuritsu < list.SkillPow - offset)
					{
						tmppow += list.SkillParamsNum[0];
					}
				}
			}
		}
		return tmppow;
	}

	/// <summary>
	/// Adds up REFRECT_JAMMER SkillPow from the unit and its allies' group skills, with no roll.
	/// </summary>
	public int GetOffReflect()
	{
		int tmppow = 0;
		
		foreach (UnitSkill.PassiveSkillParam list in _baseSkill.GetSkills(Skill_Base.eSkillCategory.REFRECT_JAMMER, Skill_Base.eTargetType.Fr_Single))
		{
			tmppow += list.SkillPow;
		}

		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.REFRECT_JAMMER, Skill_Base.eTargetType.Fr_Group))
				{
					tmppow += list.SkillPow;
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.REFRECT_JAMMER, Skill_Base.eTargetType.Fr_Group))
				{
					tmppow += list.SkillPow;
				}
			}
		}

		return tmppow;
	}

	

	/// <summary>
	/// Builds a new Recovery condition for each REGENERATION skill, the unit's own and its allies'
	/// group ones. Each is given a time of 9.999999E+6 and is created through this unit's
	/// UnitCondition. The list is only returned and is not added to the unit.
	/// </summary>
	public List<Condition_Base.UnitConditionParam> GetRegeneCondition()
	{
		List<Condition_Base.UnitConditionParam> tmp = new List<Condition_Base.UnitConditionParam>();

		foreach (UnitSkill.PassiveSkillParam list in _baseSkill.GetSkills(Skill_Base.eSkillCategory.REGENERATION, Skill_Base.eTargetType.Fr_Single))
		{
			float regeneValue = list.SkillPow;
			// PowType 1 turns the percentage into a fraction, so SkillPow 5 becomes 0.05. Other
			// types keep the raw amount.
			if (list.PowType == 1)
			{
				regeneValue = regeneValue / 100;
			}

			Condition_Base.UnitConditionParam newRegene = this.GetComponent<UnitCondition>().CreateContidion(Condition_Base.eConditionType.Recovery, 9.999999E+6f, list.SkillParamsNum[0], 0f, regeneValue ,0);
			tmp.Add(newRegene);
		}

		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.REGENERATION, Skill_Base.eTargetType.Fr_Group))
				{
					float regeneValue = list.SkillPow;
					if (list.PowType == 1)
					{
						regeneValue = regeneValue / 100;
					}

					Condition_Base.UnitConditionParam newRegene = this.GetComponent<UnitCondition>().CreateContidion(Condition_Base.eConditionType.Recovery, 9.999999E+6f, list.SkillParamsNum[0], 0f, regeneValue, 0);
					tmp.Add(newRegene);
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				Unit target = mem.GetComponent<Unit>();
				foreach (UnitSkill.PassiveSkillParam list in target._baseSkill.GetSkills(Skill_Base.eSkillCategory.REGENERATION, Skill_Base.eTargetType.Fr_Group))
				{
					float regeneValue = list.SkillPow;
					if (list.PowType == 1)
					{
						regeneValue = regeneValue / 100;
					}

					Condition_Base.UnitConditionParam newRegene = this.GetComponent<UnitCondition>().CreateContidion(Condition_Base.eConditionType.Recovery, 9.999999E+6f, list.SkillParamsNum[0], 0f, regeneValue, 0);
					tmp.Add(newRegene);
				}
			}
		}
		return tmp;
	}


	/// <summary>
	/// Reads only this unit's own PINCH_REGENERATION skills. It builds PRegeneration conditions
	/// that also take the skill's second parameter.
	/// </summary>
	public List<Condition_Base.UnitConditionParam> GetPinchRegeneCondition()
	{
		List<Condition_Base.UnitConditionParam> tmp = new List<Condition_Base.UnitConditionParam>();
		foreach (UnitSkill.PassiveSkillParam list in _baseSkill.GetSkills(Skill_Base.eSkillCategory.PINCH_REGENERATION, Skill_Base.eTargetType.Fr_Single))
		{
			float regeneValue = list.SkillPow;
			if (list.PowType == 1)
			{
				regeneValue = regeneValue / 100;
			}

			Condition_Base.UnitConditionParam newRegene = this.GetComponent<UnitCondition>().CreateContidion(Condition_Base.eConditionType.PRegeneration, 9.999999E+6f, list.SkillParamsNum[0], list.SkillParamsNum[1], regeneValue, 0);
			tmp.Add(newRegene);
		}
		return tmp;
	}
	

	/// <summary>
	/// Base 100 plus SP charge skills from the unit and its allies. There are no conditions and no
	/// clamp here, so a negative skill total can give a multiplier below 0.
	/// </summary>
	public float GetSPBuff()
	{
		float BuffPow = 100;
		BuffPow += _baseSkill.GetSPCharge(Skill_Base.eTargetType.Fr_Single);
		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				if (mem != null)
				{
					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetSPCharge(Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				if (mem != null)
				{
					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetSPCharge(Skill_Base.eTargetType.Fr_Group);
				}
			}
		}
		return BuffPow / 100;
	}


	/// <summary>
	/// Same shape as the attack multiplier, using speed skills and SpeedBuff and SpeedDebuff
	/// conditions, clamped to 0 through 9999 before dividing by 100.
	/// </summary>
	public float GetSpeedBuff()
	{
		float BuffPow = 100;
		BuffPow += _baseSkill.GetSpdUp(Skill_Base.eTargetType.Fr_Single);
		if (isEnemy)
		{
			foreach (GameObject mem in b_Mgr.EnemysList)
			{
				if (mem != null)
				{
					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetSpdUp(Skill_Base.eTargetType.Fr_Group);

				}
			}
		}
		else
		{
			foreach (GameObject mem in b_Mgr.PlayersList)
			{
				if (mem != null)
				{
					Unit target = mem.GetComponent<Unit>();
					BuffPow += target._baseSkill.GetSpdUp(Skill_Base.eTargetType.Fr_Group);

				}
			}
		}

		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.SpeedBuff && list.Time > 0)
			{
				BuffPow += list.Pow1;
			}
		}
		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.SpeedDebuff && list.Time > 0)
			{
				BuffPow -= list.Pow1;
			}
		}

        BuffPow = Mathf.Clamp(BuffPow, 0, 9999);
		return BuffPow / 100;
	}

	/// <summary>
	/// Always returns 1.0. Nothing changes this multiplier.
	/// </summary>
	public float GetFastBuff()
	{
		float BuffPow = 100;
		return BuffPow / 100;
	}

	/// <summary>
	/// Uses only KnockBackBuff and KnockBackDebuff conditions with Time above 0, with no skills,
	/// clamped and divided by 100.
	/// </summary>
	public float GetBlowBuff()
	{
		float BuffPow = 100;

		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.KnockBackBuff && list.Time > 0)
			{
				BuffPow += list.Pow1;
			}
		}
		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.KnockBackDebuff && list.Time > 0)
			{
				BuffPow -= list.Pow1;
			}
		}


        BuffPow = Mathf.Clamp(BuffPow, 0, 9999);
		return BuffPow / 100;
	}

	/// <summary>
	/// Uses only CriticalBuff and CriticalDebuff conditions with Time above 0, clamped to 0 through
	/// 9999 and divided by 100.
	/// </summary>
	public float GetCriticalBuff()
	{
		float BuffPow = 100;
		
		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.CriticalBuff && list.Time > 0)
			{
				BuffPow += list.Pow1;
			}
		}
		foreach (Condition_Base.UnitConditionParam list in _baseCondition.UnitConditionParams)
		{
			if (list.UnitBuffDebuff == Condition_Base.eConditionType.CriticalDebuff && list.Time > 0)
			{
				BuffPow -= list.Pow1;
			}
		}

        BuffPow = Mathf.Clamp(BuffPow, 0, 9999);
		return BuffPow / 100;
	}


}
