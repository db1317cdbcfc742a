using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Linq;

public partial class BattleManager : MonoBehaviour
{
	// State, BattleEndType, eTutoState: the copies in BattleManager.Enums.cs build; these are used nowhere
#if BATTLE_UNUSED_COPY
    public enum State
    {
        Start,
        BattleWaitLoading,
		BattlePhase,
		SPAttackPhase,
		AttackInitPhase,
		PlayerInputPhase,
		PlayerAttackPhase,
		PlayerActiveSkillWaitPhase,
		EnemyAttackPhase,
		AttackResultPhase,
		PhaseEnd,
		QuestClear,
		QuestFail,
	}

	public enum BattleEndType 
	{
		AttackCnt_Type, 
		TimeCnt_Type, 
	}

	public enum eTutoState
	{
        Tutorial28 = 28,
        Tutorial29,
        Tutorial32,
        Tutorial33,
        Tutorial50,
        Tutorial51,
        Tutorial52,
        Tutorial53,
	}
#endif

	#region PlayerAttackDataSet
	// UnitATKData: the copy in BattleManager.Loading.cs builds; this one lacks UnitID and [Serializable]
#if BATTLE_UNUSED_COPY
	public class UnitATKData
	{ 
		public GameObject UnitObj;
		public Unit Unit;
		public string UnitName;
		public string UnitCode;
		public float CountDownNum;
		public string UnitAttackName;
	}
#endif

	public void PlayerAttackStartDataSetSingle()
	{
		foreach (UnitATKData unitData in UnitAttackDatas)
		{
			if (unitData.Unit == AttackUnit[0])
			{
				p_Con.SetCharaSpReady(AttackUnit[0].gameObject, false);
				p_Con.SetActiveUnit(unitData.UnitObj);
				unitData.Unit.TurnCirecle.SetActive(false);
				GameObject NearAttackUnit = null;
				if (AttackTargetObjBT == null || AttackTargetObjBT.GetComponent<Unit>().isDead)
				{
					NearAttackUnit = ReturnNearAttackTimeUnit(false);
				}
				else
				{
					NearAttackUnit = AttackTargetObjBT;
				}
				if (NearAttackUnit != null)
				{
					AttackUnit[0].AttackTargetObj = NearAttackUnit;

					AttackUnit[0].StartMoveUnitAttackAnimation(NearAttackUnit, Unit_Base.eAttackMoveCategory.NormalAttackMove, AttackUnit[0].AtkAbility);
					isNowPlayerAttack = true;


					ChangeStatePhase(BattleManager.State.PlayerAttackPhase, false);
				}
				isInputPlayerAttackSelect = false;
				break;
			}
		}
	}

	public void PlayerActiveSkillStartDataSetSingle()
	{
		foreach (UnitATKData unitData in UnitAttackDatas)
		{
			if (unitData.Unit == AttackUnit[0])
			{
				if (InputPlayerActiveSkillSelect <= 0)
					continue;
				
				p_Con.SetCharaSpReady(AttackUnit[0].gameObject, false);
				p_Con.SetActiveUnit(unitData.UnitObj);
				unitData.Unit.TurnCirecle.SetActive(false);
				GameObject NearAttackUnit = null;
				if (AttackTargetObjBT == null || AttackTargetObjBT.GetComponent<Unit>().isDead)
				{
					NearAttackUnit = ReturnNearAttackTimeUnit(false);
				}
				else
				{
					NearAttackUnit = AttackTargetObjBT;
				}
				if (NearAttackUnit != null)
				{
					AttackUnit[0].AttackTargetObj = NearAttackUnit;

					if (AttackUnit[0].UseActiveSkill.ActionType == Skill_Base.eSkillActionType.Attack)
					{
						AttackUnit[0].StartSkillDashUnitAnimation(NearAttackUnit, AttackUnit[0].UseActiveSkill.UseAbility);
						isNowPlayerAttack = true;
					}
					else
					{
						AttackUnit[0].StartActiveSkill(AttackUnit[0].UseActiveSkill.UseAbility);
						ChangeStatePhase(BattleManager.State.PlayerActiveSkillWaitPhase, false);
					}
				}
				break;
			}
		}
	}

	public void PlayerAttackStartDataSetMulti()
	{
		p_Con.SetCharaSpReady(AttackUnit[0].gameObject, false);
		p_Con.SetActiveUnit(AttackUnit[0].gameObject);
		GameObject NearAttackUnit = null;
		p_Con.GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();
		if (AttackUnit[0].isSPReady == false)
		{
			int attackIndex = GetPlayerIndex(AttackUnit[0].gameObject);
			int SelectTID = PlayerSelectEnemyTID[attackIndex];
			if (SelectTID != -1)
			{
				for (int i = 0; i < EnemysList.Count; i++)
				{
					if (EnemysList[i].GetComponent<Unit>().Param.UnitID == SelectTID)
					{
						NearAttackUnit = EnemysList[i];
						break;
					}
					else if (i == EnemysList.Count - 1)
					{
						NearAttackUnit = ReturnNearAttackTimeUnit(false);
						break;
					}
				}
			}
			else
			{
				NearAttackUnit = ReturnNearAttackTimeUnit(false);
			}
			if (AttackUnit[0].AttackTargetObj != null && AttackUnit[0].AttackTargetObj.GetComponent<Unit>().isDead)
			{
				NearAttackUnit = ReturnNearAttackTimeUnit(false);
			}
			if (NearAttackUnit != null)
			{
				AttackUnit[0].AttackTargetObj = NearAttackUnit;

                AttackUnit[0].StartMoveUnitAttackAnimation(NearAttackUnit, Unit_Base.eAttackMoveCategory.NormalAttackMove, AttackUnit[0].AtkAbility);
				isNowPlayerAttack = true;

				ChangeStatePhase(BattleManager.State.PlayerAttackPhase, false);
				AttackUnit[0].TurnCirecle.SetActive(false);
			}
		}
		else
		{
			p_Con.OnSpPush(AttackUnit[0]);
			ChangeStatePhase(BattleManager.State.SPAttackPhase, false);

			AttackUnit[0].TurnCirecle.SetActive(false);
		}
		AttackUnit[0].isSPReady = false;
	}

	public void PlayerActiveSkillStartDataSetMulti()
	{
		p_Con.SetActiveUnit(AttackUnit[0].gameObject);
		p_Con.UseActiveSkill(MultiPlayerUseSkillIndex, false);
		p_Con.GetActiveUnit().GetComponent<Unit>().TurnCirecle.SetActive(false);
		p_Con.SetCharaSpReady(AttackUnit[0].gameObject, false);
		GameObject NearAttackUnit = null;
		isNowActiveSkill = true;

		if (AttackUnit[0].UseActiveSkill.ActionType == Skill_Base.eSkillActionType.Attack)
		{
			p_Con.GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();
		}

		int attackIndex = GetPlayerIndex(AttackUnit[0].gameObject);
		int SelectTID = PlayerSelectEnemyTID[attackIndex];
		if (SelectTID != -1)
		{
			for (int i = 0; i < EnemysList.Count; i++)
			{
				if (EnemysList[i].GetComponent<Unit>().Param.UnitID == SelectTID)
				{
					NearAttackUnit = EnemysList[i];
					break;
				}
				else if (i == EnemysList.Count - 1)
				{
					NearAttackUnit = ReturnNearAttackTimeUnit(false);
					break;
				}
			}
		}
		else
		{
			NearAttackUnit = ReturnNearAttackTimeUnit(false);
		}
		if (AttackUnit[0].AttackTargetObj != null && AttackUnit[0].AttackTargetObj.GetComponent<Unit>().isDead)
		{
			NearAttackUnit = ReturnNearAttackTimeUnit(false);
		}
		if (NearAttackUnit != null)
		{
			AttackUnit[0].AttackTargetObj = NearAttackUnit;
			if (AttackUnit[0].UseActiveSkill.ActionType == Skill_Base.eSkillActionType.Attack)
			{
				AttackUnit[0].StartSkillDashUnitAnimation(NearAttackUnit, AttackUnit[0].UseActiveSkill.UseAbility);
				isNowPlayerAttack = true;
			}
			else
            {
				AttackUnit[0].StartActiveSkill(AttackUnit[0].UseActiveSkill.UseAbility);
				ChangeStatePhase(BattleManager.State.PlayerActiveSkillWaitPhase, false);
			}
		}
	}

	public void EnemyAttackStartDataSet()
	{
		AttackUnit[0].GetComponent<Unit>().AttackSetType = Unit.eAttackSetType.None;
		UnityEngine.Random.InitState(RundumEnemyMotionSeed);
		AddEnemyMotionRundumSeed();
		if (UnityEngine.Random.Range(0, 10) <= 3)
		{
			AttackUnit[0].GetComponent<Unit>().AttackSetType = Unit.eAttackSetType.RushAttack;
		}
		else
		{
			AttackUnit[0].GetComponent<Unit>().AttackSetType = Unit.eAttackSetType.StAttack;
		}
		if (AttackUnit[0].IsSpOK())
		{
			AttackUnit[0].GetComponent<Unit>().AttackSetType = Unit.eAttackSetType.SpAttack;
		}
		p_Con.SetActiveUnit(AttackUnit[0].gameObject);
		AttackUnit[0].SetPosIconObj(0, true);
		foreach (UnitATKData unitData in UnitAttackDatas)
		{
			if (unitData.Unit == AttackUnit[0])
			{
				GameObject NearAttackUnit = null;
				NearAttackUnit = h_Con.GetTargetPlayerUnit(unitData.UnitObj);
				if (NearAttackUnit == null)
				{
					NearAttackUnit = ReturnNearAttackTimeUnit(true);
				}
				if (NearAttackUnit != null)
				{
					AttackUnit[0].AttackTargetObj = NearAttackUnit;

					switch (AttackUnit[0].GetComponent<Unit>().AttackSetType)
					{
					case Unit.eAttackSetType.StAttack:
						AttackUnit[0].StartMoveUnitAttackAnimation(NearAttackUnit, Unit_Base.eAttackMoveCategory.NormalAttackMove, AttackUnit[0].AtkAbility);
						break;
					case Unit.eAttackSetType.RushAttack:
						AttackUnit[0].StartMoveUnitAttackAnimation(NearAttackUnit, Unit_Base.eAttackMoveCategory.NormalAttackMove, AttackUnit[0].SAtkAbility);
						break;
					case Unit.eAttackSetType.SpAttack:
						AttackUnit[0].StartMoveUnitAttackAnimation(NearAttackUnit, Unit_Base.eAttackMoveCategory.SPAttackMove, AttackUnit[0].SpAbility);
						break;
					default:
						break;
					}
				}
				if (NearAttackUnit == null)
				{
					// 攻撃対象がいないときは攻撃終了として扱う
					ChangeStatePhase(BattleManager.State.EnemyAttackEndPhase, false);
					if (!isMultiPlay)
					{
						ResetUnitAttackPhase(Unit_Base.eAttackMoveCategory.NormalAttackMove, false);
					}
					break;
				}
				NearAttackUnit.GetComponent<Unit>().SubDecoy();
				if (AttackUnit[0].isEnemy)
				{
					for (int i = 0; i < PlayersList.Count; i++)
					{
						PlayersList[i].GetComponent<Unit>().SubHide();
					}
				}
				if (isMultiPlay)
				{
					ChangeStatePhase(BattleManager.State.EnemyAttackPhase, false);
				}
				else
				{
                    _state = BattleManager.State.EnemyAttackPhase;
				}
				break;
			}
		}
	}

	public GameObject ReturnNearAttackTimeUnit(bool isEnemy)
	{
		GameObject NearTimeUnit = null;
		float TimeCount = 200;
		if (!isEnemy)
		{
			foreach (UnitATKData child in UnitAttackDatas)
			{
				if (child.Unit == null)
					continue;
				if (child.Unit.isEnemy)
				{
					if (child.Unit.isDead)
						continue;
					if (TimeCount >= child.CountDownNum)
					{
						NearTimeUnit = child.UnitObj;
						TimeCount = child.CountDownNum;
					}
				}
			}
		}
		else
		{
			foreach (UnitATKData child in UnitAttackDatas)
			{
				if (child.Unit == null)
					continue;
				if (!child.Unit.isEnemy)
				{
					if (child.Unit.isDead)
						continue;
					if (TimeCount >= child.CountDownNum)
					{
						NearTimeUnit = child.UnitObj;
						TimeCount = child.CountDownNum;
					}
				}
			}
		}
		return NearTimeUnit;
	}

	#endregion

	#region  AttackCountDownMethod
	private void InitAttackCountDown(GameObject unit_obj, bool isPlayerInit = true)
	{
		UnitATKData unitData = new UnitATKData();
		unitData.UnitObj = unit_obj;
		unitData.Unit = unit_obj.GetComponent<Unit>();
		unitData.UnitName = unit_obj.GetComponent<Unit>().Param.UnitName;
		unitData.UnitCode = null;
		if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
		{ 
			if (unit_obj.GetComponent<Unit>().isEnemy)
			{
				unitData.CountDownNum = 200;
			}
			else
			{
				unitData.CountDownNum = GetInitCount(unitData.Unit);
			}
		}
		else
		{
			unitData.CountDownNum = GetInitCount(unitData.Unit, isPlayerInit);
		}
		if (unit_obj.GetComponent<Unit>().isEnemy)
		{ 
			if (unit_obj.GetComponent<Unit>().Param.SpCoolTime >= 0)
			{
				unitData.UnitAttackName = unit_obj.GetComponent<Unit>().Param.AtkName;
			}
			else
			{
 				unitData.UnitAttackName = unit_obj.GetComponent<UnitSp>().SpData.Name;
			}
		}
		UnitAttackDatas.Add(unitData);
		IEnumerator coroutine = AttackCountDown(unit_obj.GetComponent<Unit>());

        UnitAttackCoroutines.Add(unit_obj.GetComponent<Unit>(), coroutine);

		unit_obj.GetComponent<Unit>().SetPosIconObj(unitData.CountDownNum, true);
	}
		
	void ClearAttackCountDownAllEnemy()
	{
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (child.Unit.isEnemy)
			{
				child.CountDownNum = GetInitCount(child.Unit);
			}
		}
	}

	void StartAttackCountDownAll(bool isPlayerInit = true , bool isEnemyInit = true)
	{
		StartTimeLimitCountDown();

		if (!isMultiPlay)
		{
			foreach (GameObject Player in PlayersList)
			{
				StartAttackCountDown(Player.GetComponent<Unit>(), isPlayerInit);
			}
			foreach (GameObject Enemy in EnemysList)
			{
				StartAttackCountDown(Enemy.GetComponent<Unit>(), isEnemyInit);
			}
		}
		else
		{
			foreach (GameObject Player in PlayersList)
			{
				StartAttackCountDown(Player.GetComponent<Unit>(), isPlayerInit);
			}
			foreach (GameObject Enemy in EnemysList)
			{
				StartAttackCountDown(Enemy.GetComponent<Unit>(), isEnemyInit);
			}
		}
	}

	void StopAttackCountDownAll()
	{
		StopTimeLimitCountDown();
		foreach (GameObject Player in PlayersList)
		{
			StopAttackCountDown(Player.GetComponent<Unit>());
		}
		foreach (GameObject Enemy in EnemysList)
		{
			StopAttackCountDown(Enemy.GetComponent<Unit>());
		}
	}

	public void StartTimeLimitCountDown()
	{
		if (EndType != BattleEndType.TimeCnt_Type)
		{ 
			return;
		}
		if (TimeLimitCoroutine != null)
		{
			StopCoroutine(TimeLimitCoroutine);
			TimeLimitCoroutine = null;
		}
		TimeLimitCoroutine = TimeLimitCountDown();
		StartCoroutine(TimeLimitCoroutine);
	}

	public void StopTimeLimitCountDown()
	{
		if (EndType != BattleEndType.TimeCnt_Type)
		{ 
			return;
		}
		if (TimeLimitCoroutine != null)
		{
			StopCoroutine(TimeLimitCoroutine);
			TimeLimitCoroutine = null;
		}
	}

	public void StartAttackCountDown(Unit unit , bool IsTimeInit = true)
	{
		if (unit.isDead)
		{
			return;
		}
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (child.Unit == unit)
			{
				foreach (KeyValuePair<Unit, IEnumerator> child2 in UnitAttackCoroutines)
				{
					if (child2.Key == unit)
					{
						if (UnitAttackCoroutines[unit] != null)
						{
							StopCoroutine(UnitAttackCoroutines[unit]);
							UnitAttackCoroutines[unit] = null;
						}

						if (IsTutoContinueAttack())
						{
							child.CountDownNum = 0;
						}
						else if (IsTimeInit)
						{
							child.CountDownNum = 200;
						}
						UnitAttackCoroutines[unit] = AttackCountDown(unit);
						StartCoroutine(UnitAttackCoroutines[unit]);
						break;
					}
				}
				break;
			}
		}
	}

	public void StopAttackCountDown(Unit unit)
	{
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (child.Unit == unit)
			{
				foreach (KeyValuePair<Unit, IEnumerator> child2 in UnitAttackCoroutines)
				{
					if (child2.Key == unit)
					{
						if (UnitAttackCoroutines[unit] != null)
						{
							StopCoroutine(UnitAttackCoroutines[unit]);
							UnitAttackCoroutines[unit] = null;
						}
						break;
					}
				}
				break;
			}
		}
	}

	private float GetInitCount(Unit unit, bool isPlayerInit = true)
	{
		float ReturnTimeLine = 0;
		if (unit.isEnemy)
		{
			ReturnTimeLine = (0.55f * unit.Param.Fast + Mathf.Min(unit.GetFastBuff() - 0.55f * PlayersAntiFastAll, 100));
			if (ReturnTimeLine <= 0)
			{
				ReturnTimeLine = 0;
			}
		}
		else
		{ 
			if (!isPlayerInit)
			{
				if (unit.gameObject == p_Con.GetActiveUnit())
				{
					ReturnTimeLine = 200;
					return ReturnTimeLine;
				}
				float time_line_fast_sta = PlayersFastAll - EnemysAntiFastAll;
				if (time_line_fast_sta <= 0)
				{
					ReturnTimeLine = unit.UnitTimeLine - time_line_fast_sta;
				}
				else
				{
					ReturnTimeLine = unit.UnitTimeLine + 0.1f;
				}
				if (ReturnTimeLine >= 200)
				{
					ReturnTimeLine = 200;
				}
				if (ReturnTimeLine <= 0)
				{
					ReturnTimeLine = 0.1f;
				}
				return ReturnTimeLine;
			}
			else
			{
				ReturnTimeLine = (0.55f * unit.Param.Fast + Mathf.Min(unit.GetFastBuff() - 0.55f * EnemysAntiFastAll, 100));
				if (ReturnTimeLine <= 0)
				{
					ReturnTimeLine = 0;
				}
			}


		}
		return 200 - ReturnTimeLine;

	}

	private float GetCountDownRate(Unit unit)
	{
		float speed = 0.55f * unit.Param.Speed * unit.GetSpeedBuff();
		return Time.deltaTime * speed;
	}
    IEnumerator TimeLimitCountDown()
    {
        while (BattleEndTypeTimeCntNum > 0)
        {
            if (_state == State.BattlePhase)
            {
                BattleEndTypeTimeCntNum -= Time.deltaTime;
                if (BattleEndTypeTimeCntNum < 0)
                {
                    BattleEndTypeTimeCntNum = 0;
                }
                p_Con.UpdateTime();
				if(APIBattleData.ExtraQuestTypeId == 1 && APIBattleData.RewardEndure.Count >= 1)
				{
					float range = (float)APIBattleData.QuestTimeCount / (float)APIBattleData.RewardEndure.Count;
					if(BattleEndTypeTimeCntNum <= (BattleEndTypeAttackCntNum -1)*range)
					{
						EnemysList[0].GetComponent<Unit>().AttackedDropMaterial(APIBattleData.RewardEndure.Count - BattleEndTypeAttackCntNum+1);
						BattleEndTypeAttackCntNum--;
					}
				}
            }
            yield return null;
        }

        ChangeStatePhase(State.PhaseEnd, false);
    }
	IEnumerator AttackCountDown(Unit unit_base)
	{
		bool isMultiCheckFlg = false;
		UnitATKData unit_data = new UnitATKData();
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (child.Unit == unit_base)
			{
				unit_data = child;
			}
		}

		if (!isMultiPlay)
		{ 
			while (unit_data.CountDownNum >= 0)
			{
				if (_state == State.BattlePhase)
				{
					unit_data.CountDownNum -= GetCountDownRate(unit_data.Unit);
					if (unit_data.CountDownNum <= 0)
					{
						if (_state == State.BattlePhase)
						{
							isAttackCountDownEnd = true;
                            yield break;
						}
						else
						{ 
							yield return null;
						}
					}
				}
				unit_data.Unit.SetPosIconObj(unit_data.CountDownNum, false);
				yield return null;
			}
		}
		else
		{ 
			while (unit_data.CountDownNum >= 0 && isMultiCheckFlg == false)
			{
				if (_state == State.BattlePhase)
				{
					unit_data.CountDownNum -= GetCountDownRate(unit_data.Unit);
					if (unit_data.CountDownNum <= 0)
					{
						if (_state == State.BattlePhase)
						{
							isAttackCountDownEnd = true;
							isMultiCheckFlg = true;
							yield break;
						}
						else
						{
							yield return null;
						}
					}
				}
				if (p_Mgr.GetisMasterClient)
				{
					unit_data.Unit.SetPosIconObj(unit_data.CountDownNum, false);
				}
				yield return null;
			}
		}
	}

	#region LateUpdate

	void LateUpdate()
	{
		if (isAttackCountDownEnd)
		{
			isAttackCountDownEnd = false;
			_state = BattleManager.State.AttackInitPhase;
		}
	}
	#endregion


	#endregion

	#region CommonMethod

	void NumberlingUnitCode()
	{
		List<int> UnitMIDList = new List<int>();
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (!child.Unit.isEnemy)
				continue;
			if (!UnitMIDList.Contains(child.Unit.Param.UnitMID))
			{
				UnitMIDList.Add(child.Unit.Param.UnitMID);
			}
			if (child.Unit.isBoss)
			{
				child.Unit.SetIconCode("boss");
			}
		}

		foreach (int checkID in UnitMIDList)
		{
			List<UnitATKData> WhereData = UnitAttackDatas.Where(x => x.Unit.Param.UnitMID == checkID).ToList();

			if (WhereData.Count > 1)
			{
				int LoopCnt = 0;
				foreach (UnitATKData child in WhereData)
				{
					if (!child.Unit.isEnemy)
						continue;
					child.UnitCode = GetColumnName(LoopCnt);
					child.Unit.SetIconCode(child.UnitCode);
					LoopCnt++;
				}
			}
		}
	}

	private string GetColumnName(int index)
	{
		var alphabet = 'a' + index;
		var result = string.Empty;
		result = ((char)(alphabet)).ToString();
		return result.ToUpper();
	}

	public void SetUnitNextAttackDetail(Unit unit)
	{
		if (unit.isEnemy)
		{
			foreach (UnitATKData child in UnitAttackDatas)
			{
				if (child.Unit == unit)
				{
					if (unit._spCont <= 1000)
					{
						child.UnitAttackName = unit.Param.AtkName;
						unit.UnitAttackName = child.UnitAttackName;
					}
					else
					{ 
						child.UnitAttackName = unit.GetComponent<UnitSp>().SpData.Name;
						unit.UnitAttackName = unit.GetComponent<UnitSp>().SpData.Name;
					}
				}
			}
		}
	}

	public float AddAtkCountDown(Unit add_unit, Unit atk_unit, bool isSkillKnockBack  = false)
	{
		p_Con.EnableDisableUITOP(true);
		float ActionTimeDamage = 0;
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (child.Unit == add_unit)
			{
				ActionTimeDamage = add_unit.Param.AntiNockBack + add_unit.Param.AntiNockBackAdd;
				if (ActionTimeDamage >= 200)
				{
					ActionTimeDamage = 200;
				}
				add_unit.Param.AntiNockBack = ActionTimeDamage;

				if (!isSkillKnockBack)
				{
					ActionTimeDamage = (atk_unit.Param.AtkSmashPower * atk_unit.GetBlowBuff() * GetTimingRigorRate(atk_unit.lastTiming)) - ActionTimeDamage;
				}
				else
				{
					float kb = 2f;
					ActionTimeDamage = atk_unit.Param.AtkSmashPower * atk_unit.GetBlowBuff() * kb - ActionTimeDamage;
				}
				if (ActionTimeDamage <= 0)
				{
					ActionTimeDamage = 0;
				}
				child.CountDownNum = child.CountDownNum + ActionTimeDamage;
				if (child.CountDownNum >= 200)
				{
					child.CountDownNum = 200;
				}
				if (child.CountDownNum >= 0)
				{
					add_unit.MovePosIconObj(child.CountDownNum);
				}

				for (int i = 0; i < AttackUnit.Count; i++)
				{
					if (AttackUnit[i] == add_unit)
					{
						if (child.CountDownNum <= 0)
						{
							continue;
						}
						AttackUnit.Remove(add_unit);
						child.CountDownNum = child.CountDownNum + 0.1f;
						StartAttackCountDown(add_unit, false);
					}
				}
			}
		}
		return ActionTimeDamage;
	}

    public void AddAtkCountDownValue(Unit add_unit, float AddTime)
    {
        p_Con.EnableDisableUITOP(true);
        float ActionTimeDamage = 0;
        foreach (UnitATKData child in UnitAttackDatas)
        {
            if (child.Unit == add_unit)
            {
                ActionTimeDamage = AddTime;
                if (ActionTimeDamage >= 200)
                {
                    ActionTimeDamage = 200;
                }

                if (ActionTimeDamage <= 0)
                {
					ActionTimeDamage = 0;
                }

                child.CountDownNum = child.CountDownNum + ActionTimeDamage;
                if (child.CountDownNum >= 200)
                {
                    child.CountDownNum = 200;
                }

                add_unit.MovePosIconObj(child.CountDownNum);

                for (int i = 0; i < AttackUnit.Count; i++)
                {
                    if (AttackUnit[i] == add_unit)
                    {
                        AttackUnit.Remove(add_unit);
                        child.CountDownNum = child.CountDownNum + 0.1f;
                        StartAttackCountDown(add_unit, false);
                    }
                }
            }
        }
    }

	public bool CheckInActionTime(Unit unit)
	{
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (child.Unit == unit)
			{
				if (child.CountDownNum <= 40)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}

	public bool GetThisUnitIsTimeLineZero(Unit unit)
	{
		foreach (UnitATKData child in UnitAttackDatas)
		{
			if (child.Unit == unit)
			{
				if (child.CountDownNum <= 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		return false;
	}

	public bool AddHitCount(int add = 1)
	{
		bool returnFlg = false;

		_HitCount += add;

		if (_HitCount >= 10)
		{
			returnFlg = true;
		}
		_HitCount %= 10;

		return returnFlg;
	}

	public float GetTimingDamageRate(Unit.eTiming timing)
	{
		switch (timing)
		{
            case Unit.eTiming.Miss:
                return 1.0f;
            case Unit.eTiming.Good:
                return 1.1f;
            case Unit.eTiming.Great:
                return 1.15f;
            case Unit.eTiming.Perfect:
                return 1.2f;
            default:
                break;
		}
		return 1.0f;
	}

	public float GetTimingRigorRate(Unit.eTiming timing)
	{
		switch (timing)
		{
            case Unit.eTiming.Miss:
                return 0;
            case Unit.eTiming.Good:
                return 1.1f;
            case Unit.eTiming.Great:
                return 1.15f;
            case Unit.eTiming.Perfect:
                return 2.0f;
            default:
                break;
		}
		return 1.0f;
	}
	#endregion

	#region UIMethod
	public void AddCoin()
	{
		p_Con.SetEnableUICoinValue(ReqGetCoin);
		ReqGetCoin = 0;
	}

	public void AddTresure(int add, int rarity)
	{ 
		GetTresureList[rarity] += add;
		int GetTresure = GetTresureList[rarity];

		_reqBox[rarity] -= add;
		rarity = 0;
		GetTresure = GetTresureList[0] + GetTresureList[1] + GetTresureList[2];
		p_Con.SetEnableUITresureValue(GetTresure, rarity);
	}

	public void AddReqTresure(int add, int rarity)
	{
		_reqBox[rarity] += add;
	}

	public int GetTresure(int rarity)
	{ 
		return GetTresureList[rarity];
	}

	public  int GetReqTresure(int rarity)
	{
		return _reqBox[rarity];
	}

	public float AddTransformGauge(float add_gauge)
	{
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
        {
            if (tuto_state == eTutoState.Tutorial53)
            {
                add_gauge *= 5f;
            }
        }

        if (!isMultiPlay)
		{
			_TransformGauge += add_gauge;
		}
		else if (p_Mgr.GetisMasterClient)
		{
			_TransformGauge += add_gauge;
		}

		if (_TransformGauge >= 1000f)
		{
			_TransformGauge = 1000f;
		}
		return add_gauge;
	}

	public void ReduceTransformGauge(float reduce_gauge)
	{
		_TransformGauge -= reduce_gauge;
		if (_TransformGauge <= 0)
		{
			_TransformGauge = 0;
		}
	}

	public void ResetTransformGauge()
	{
		_TransformGauge = 0;
		p_Con.ReSetTFGaugeValue();
	}
		 
	public int SetCunInCombineData()
	{
		isNowCombineAttack = true;
		isNowCombineCutIn = true;
		if(NoAttackInputCountDownCorutine != null)
		{
			StopCoroutine(NoAttackInputCountDownCorutine);
		}
		p_Con.InputCountDownLabel.SetActive(false);
		p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable, true);
		CombineCutInDataUnit.Clear();
		Camera.main.gameObject.GetComponent<CameraController>().CombineCamera.gameObject.SetActive(true);
		foreach (GameObject child in PlayersList)
		{
			if (!child.GetComponent<Unit>().isDead && !child.GetComponent<UnitCondition>().IsImmobile())
			{
				if (CombineAttackMainUnit == null)
				{
					CombineAttackMainUnit = child;
				}
				CombineCutInDataUnit.Add(child);
			}
		}
		return CombineCutInDataUnit.Count;
	}
		

	#endregion
}
