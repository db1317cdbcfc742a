/*
 * Runs the scripted battle tutorials by moving the tuto_state field through eTutoState values.
 * TutorialStep advances the script one step per call, mostly by queuing a numbered story with
 * SetTutorialBattleStory, naming the battle state to enter afterwards and sometimes a UI object to
 * highlight. The public hooks react to attack, hit and rush events: they either move tuto_state or
 * call ChangeStatePhase(State.Tutorial). The Is… predicates read tuto_state,
 * BattlePrePost.ModeDetail, NowWave and the StoryBase flags to decide what the player or the
 * enemies may do at that moment. InitTutorialUnitData replaces unit stats with fixed values at set
 * points in the script.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class BattleManager : MonoBehaviour {

    /// <summary>
    /// Overwrites stats of PlayersList[0] and EnemysList[0] with fixed values chosen by type. Only
    /// types 0 to 3 change anything; other values do nothing. Only index 0 of each list is touched,
    /// so each list that a branch uses must hold at least one object with a Unit component.
    /// TutorialStep calls it with 2 at Tutorial21 and with 3 at TutorialActiveSkill1.
    /// </summary>
    private void InitTutorialUnitData(int type)
    {
        // Type 0 sets up both sides. HP is set equal to MAXHP so each unit starts at full health,
        // and both units get the Fire attribute.
        if (type == 0)
        {
            PlayersList[0].GetComponent<Unit>().Param.AtkSmashPower = 90.0f;
            PlayersList[0].GetComponent<Unit>().Param.MAXHP = 500;
            PlayersList[0].GetComponent<Unit>().Param.HP = 500;
            PlayersList[0].GetComponent<Unit>().Param.Fast = 100.0f;
            PlayersList[0].GetComponent<Unit>().Param.AtkPower = 100;
            PlayersList[0].GetComponent<Unit>().Param.RAtkPower = 40;
            PlayersList[0].GetComponent<Unit>().Param.Defense = 0;
            PlayersList[0].GetComponent<Unit>().Param.Speed = 100.0f;
            PlayersList[0].GetComponent<Unit>().Param.AwakeId = 1;
            PlayersList[0].GetComponent<Unit>().Param.EvolutionId = 1;
            PlayersList[0].GetComponent<Unit>().Param.UnitAttribute = Unit_Base.eAttribute.Fire;
            EnemysList[0].GetComponent<Unit>().Param.HP = 630;
            EnemysList[0].GetComponent<Unit>().Param.MAXHP = 630;
            EnemysList[0].GetComponent<Unit>().Param.Defense = 0;
            EnemysList[0].GetComponent<Unit>().Param.Fast = 0.0f;
            EnemysList[0].GetComponent<Unit>().Param.Speed = 40.0f;
            EnemysList[0].GetComponent<Unit>().Param.AntiNockBack = 0.0f;
            EnemysList[0].GetComponent<Unit>().Param.AwakeId = 1;
            EnemysList[0].GetComponent<Unit>().Param.EvolutionId = 1;
            EnemysList[0].GetComponent<Unit>().Param.EnergyBall = 0;
            EnemysList[0].GetComponent<Unit>().Param.UnitAttribute = Unit_Base.eAttribute.Fire;
        }
        else if (type == 1)
        {

            // Type 1 gives the enemy 100000 HP and Defense 100. SpAbility.UnitAbilityParams[0] is
            // overwritten one component at a time, so element 0 must already exist.
            PlayersList[0].GetComponent<Unit>().Param.AtkSmashPower = 20.0f;
            PlayersList[0].GetComponent<Unit>().Param.MAXHP = 500;
            PlayersList[0].GetComponent<Unit>().Param.HP = 500;
            PlayersList[0].GetComponent<Unit>().Param.Fast = 100.0f;
            PlayersList[0].GetComponent<Unit>().Param.AtkPower = 100;
            PlayersList[0].GetComponent<Unit>().Param.RAtkPower = 20;
            PlayersList[0].GetComponent<Unit>().SpAbility.UnitAbilityParams[0].x = 0.0f;
            PlayersList[0].GetComponent<Unit>().SpAbility.UnitAbilityParams[0].y = 0.0f;
            PlayersList[0].GetComponent<Unit>().SpAbility.UnitAbilityParams[0].z = 0.0f;
            PlayersList[0].GetComponent<Unit>().SpAbility.UnitAbilityParams[0].w = 200.0f;
            PlayersList[0].GetComponent<Unit>().Param.Defense = 0;
            PlayersList[0].GetComponent<Unit>().Param.Speed = 90.0f;
            EnemysList[0].GetComponent<Unit>().Param.HP = 100000;
            EnemysList[0].GetComponent<Unit>().Param.MAXHP = 100000;
            EnemysList[0].GetComponent<Unit>().Param.Fast = 50.0f;
            EnemysList[0].GetComponent<Unit>().Param.Speed = 100.0f;
            EnemysList[0].GetComponent<Unit>().Param.AtkPower = 800;
            EnemysList[0].GetComponent<Unit>().Param.RAtkPower = 200;
            EnemysList[0].GetComponent<Unit>().Param.Defense = 100;
            EnemysList[0].GetComponent<Unit>().Param.AwakeId = 1;
            EnemysList[0].GetComponent<Unit>().Param.EvolutionId = 1;
            EnemysList[0].GetComponent<Unit>().Param.UnitAttribute = Unit_Base.eAttribute.Fire;
            
        }
        else if (type == 2)
        {
            // Type 2 changes only the player. The enemy keeps whatever values it already has. It
            // runs at Tutorial21 right after TransformStart, which raises the player to 10000 HP
            // and AtkPower 500.
            PlayersList[0].GetComponent<Unit>().Param.AtkSmashPower = 20.0f;
            PlayersList[0].GetComponent<Unit>().Param.MAXHP = 10000;
            PlayersList[0].GetComponent<Unit>().Param.HP = 10000;
            PlayersList[0].GetComponent<Unit>().Param.Fast = 100.0f;
            PlayersList[0].GetComponent<Unit>().Param.AtkPower = 500;
            PlayersList[0].GetComponent<Unit>().Param.RAtkPower = 120;
            PlayersList[0].GetComponent<Unit>().Param.Defense = 300;
            PlayersList[0].GetComponent<Unit>().Param.Speed = 100.0f;
        }
        else if (type == 3)
        {
			// Type 3 changes nothing except the first enemy's EnergyBall, which becomes 200.
			EnemysList[0].GetComponent<Unit>().Param.EnergyBall = 200;
        }
    }

    /// <summary>
    /// Decides whether the current tutorial step lets an attack go ahead. It has two branches.
    /// While a message is waiting, it returns true only when the story is waiting for its trigger
    /// and the step is one of four listed steps. In any other battle state, it returns false while
    /// in State.Tutorial and true for the listed step ranges.
    /// </summary>
    public bool IsTutoAttack()
    {
        // Returns false for every step while a story is still loading.
        if (StoryBase.IsLoadStory)
        {
            return false;
        }

        if (state == State.MessageWait)
        {
            if (StoryBase.IsWaitTrigger == false)
            {
                return false;
            }

            if (tuto_state == eTutoState.Tutorial9)
            {
                return true;
            }
            else if (tuto_state == eTutoState.Tutorial13_2)
            {
                return true;
            }
            else if (tuto_state == eTutoState.Tutorial16)
            {
                return true;
            }
            else if (tuto_state == eTutoState.Tutorial51_3)
            {
                return true;
            }
        }
        else
        {
            if (state == State.Tutorial)
            {
                return false;
            }
            else if (tuto_state >= eTutoState.Tutorial23 && tuto_state < eTutoState.Tutorial23_3)
            {
                return true;
            }
            else if (tuto_state == eTutoState.Tutorial25_2)
            {
                return true;
            }
            else if (tuto_state == eTutoState.Tutorial26)
            {
                return true;
            }
            else if (tuto_state == eTutoState.Tutorial16_2)
            {
                return true;
            }
            else if (tuto_state == eTutoState.Tutorial20)
            {
                return true;
            }
            else if (tuto_state >= eTutoState.Tutorial50 && tuto_state != eTutoState.Tutorial51_3)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called after an attack. Depending on the mode and step, it sends the battle back to
    /// State.Tutorial so the script can continue. In Tutorial3 or any other mode it does nothing.
    /// </summary>
    public void TutorialAttackStep(bool is_enemy)
    {
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
            // In the Tutorial23 to Tutorial23_3 range, only a player attack at Tutorial23_3 ends
            // the phase. TutorialAttackedStep sets Tutorial23_3 when a player attack lands at
            // Tutorial23.
            if (tuto_state >= eTutoState.Tutorial23 && tuto_state <= eTutoState.Tutorial23_3)
            {
                if (tuto_state == eTutoState.Tutorial23_3 && !is_enemy)
                {
                    ChangeStatePhase(BattleManager.State.Tutorial);
                }
                else
                {
                    // 特に何も処理しない
                }
            }
            else if (tuto_state == eTutoState.Tutorial13_3 ||
                     tuto_state == eTutoState.Tutorial16_2 ||
                     tuto_state == eTutoState.Tutorial20_2 ||
                     tuto_state == eTutoState.Tutorial25_2)
            {
                // 特に何も処理しない
            }
            else
            {
                // Every Tutorial1 step not matched above returns to State.Tutorial after any
                // attack. The four steps just above are left to the rush and hit hooks instead.
                ChangeStatePhase(BattleManager.State.Tutorial);
            }
        }
        else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
        {
            if (tuto_state == eTutoState.Tutorial51)
            {
                // At Tutorial51, the phase ends only when the first attacking unit's UnitMID is
                // 15.
                if (AttackUnit[0].GetComponent<Unit>().Param.UnitMID == 15)
                {
					ChangeStatePhase(BattleManager.State.Tutorial);
                }
            }
            else if (tuto_state == eTutoState.Tutorial53)
            {
				// At Tutorial53, only a player attack during wave 2 ends the phase.
				if (NowWave == 2)
				{
					if (!is_enemy)
					{
						ChangeStatePhase(BattleManager.State.Tutorial);
					}
				}
            }
			else if (tuto_state == eTutoState.TutorialActiveSkill1)
			{
				// At TutorialActiveSkill1, the phase ends only during wave 1 and only when the
				// attacker has UnitMID 13. IsTutoSkillOK uses the same test.
				if (NowWave == 1)
				{
					if (AttackUnit[0].GetComponent<Unit>().Param.UnitMID == 13)
					{
						ChangeStatePhase(BattleManager.State.Tutorial);
					}
				}
			}
        }
    }

    /// <summary>
    /// Fires the story trigger and then advances the script once no story is running or loading.
    /// While a story is busy, it schedules itself again through DelayAction with 0.1 seconds. Each
    /// retry fires SetTrigger again, and the retries have no limit.
    /// </summary>
    private void ChangeNextScript()
    {
        StoryBase.SetTrigger();
        if (StoryBase.IsRunStory == false && StoryBase.IsLoadStory == false)
        {
            TutorialStep();
        }
        else
        {
			StartCoroutine(LanritecUtil.Instance.DelayAction( 0.1f,()=>
            {
				ChangeNextScript();
            }));
        }
    }

    /// <summary>
    /// Moves tuto_state according to how the player's last rush went. Only Tutorial13_3 advances
    /// unconditionally and drives the script at once through ChangeNextScript.
    /// </summary>
    public void TutorialRushSuccessCheck()
    {
        // Tutorial13_3 is set by TutoAttackHit. Leaving it for Tutorial13_4 lets the next
        // TutorialStep show the timeline story 9008.
        if (tuto_state == eTutoState.Tutorial13_3)
        {
            tuto_state = eTutoState.Tutorial13_4;
            ChangeNextScript();
        }
        else if (tuto_state == eTutoState.Tutorial16_2)
        {
            // Any lastTiming other than Miss moves on to Tutorial17. On a Miss the state stays at
            // Tutorial16_2, and TutorialStep then replays story 9009 and AttackInitPhase for
            // another try.
            if (PlayersList[0].GetComponent<Unit>().lastTiming != Unit.eTiming.Miss)
            {
                tuto_state = eTutoState.Tutorial17;
            }
        }
        else if (tuto_state == eTutoState.Tutorial25_2)
        {
            if (PlayersList[0].GetComponent<Unit>().lastTiming != Unit.eTiming.Miss)
            {
                tuto_state = eTutoState.Tutorial26;
            }
            else
            {
                // This assigns the value the state already has, so after a Miss the 25_2 retry
                // loop keeps running.
                tuto_state = eTutoState.Tutorial25_2;
            }
        }
        else if (tuto_state == eTutoState.Tutorial26 &&
            PlayersList[0].GetComponent<Unit>().lastTiming == Unit.eTiming.Miss)
        {
            // A Miss after reaching Tutorial26 drops back to Tutorial25_2. The player can
            // therefore move back and forth between the two steps depending on each rush result.
            tuto_state = eTutoState.Tutorial25_2;
        }
    }

    /// <summary>
    /// At Tutorial13_5 this pauses time and builds an empty marker object over the first enemy.
    /// Story 9020 then points at that marker, and the state moves to Tutorial13_6, where
    /// TutoAttackHit takes over.
    /// </summary>
    public void TutorialRushStartInterrupt()
    {
        if (tuto_state == eTutoState.Tutorial13_5)
        {
            LanritecTimeScale.Instance.Pause();
            List<GameObject> tmp_objs = new List<GameObject>();
            // The UI camera is found under the object tagged UIRoot. Both FindWithTag lookups must
            // succeed, or the following calls fail on a null reference.
            Camera camera = GameObject.FindWithTag("UIRoot").transform.FindChild("Camera").GetComponent<Camera>();
            var atkObj = new GameObject();
            atkObj.transform.parent = GameObject.FindWithTag("UIRoot").transform;
            atkObj.transform.localScale = Vector3.one;
            // Converts the enemy's world position into the main camera's viewport, where x and y
            // run from 0 to 1. For example, an enemy at the screen centre gives x = 0.5 and y =
            // 0.5.
            atkObj.transform.position = Camera.main.WorldToViewportPoint(EnemysList[0].transform.position);
            // Keeps the viewport x and y and replaces z, which was the distance from the main
            // camera, with -0.3 before mapping the point back through the UI camera.
            atkObj.transform.position = new Vector3(atkObj.transform.position.x, atkObj.transform.position.y, -0.3f);
            atkObj.transform.position = camera.ViewportToWorldPoint(atkObj.transform.position);
            tmp_objs.Add(atkObj);
            // The same marker is passed both in the object list and as the focus object of story
            // 9020. The story then switches to State.Tutorial.
            SetTutorialBattleStory(9020, BattleManager.State.Tutorial, tmp_objs, tmp_objs[0], attentionObj[3]);
            tuto_state = eTutoState.Tutorial13_6;
        }
    }

    /// <summary>
    /// Called when an attack lands. Most listed steps simply return to State.Tutorial so
    /// TutorialStep can continue. Tutorial14 fires the story trigger first. Tutorial23 only records
    /// a player hit by moving to Tutorial23_3, without changing the phase.
    /// </summary>
    public void TutorialAttackedStep(bool is_enemy)
    {
        if (tuto_state == eTutoState.Tutorial14)
        {
            StoryBase.SetTrigger();
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        else if (tuto_state == eTutoState.Tutorial11)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        else if (tuto_state == eTutoState.Tutorial16_2)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        else if (tuto_state == eTutoState.Tutorial20)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        else if (tuto_state == eTutoState.Tutorial20_2)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        else if (tuto_state == eTutoState.Tutorial23)
        {
            if (!is_enemy)
            {
                tuto_state = eTutoState.Tutorial23_3;
            }
        }
        else if (tuto_state == eTutoState.Tutorial25_2)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        else if (tuto_state == eTutoState.Tutorial26)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        else if (tuto_state == eTutoState.Tutorial52)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
        }
        
    }

    /// <summary>
    /// Only at Tutorial54 does this end the phase, and it returns true. The return value tells the
    /// caller whether the event was consumed by the tutorial.
    /// </summary>
    public bool TutorialTfAttackedStep()
    {
        if (tuto_state == eTutoState.Tutorial54)
        {
            ChangeStatePhase(BattleManager.State.Tutorial);
            return true;
        }

        return false;
    }

    /// <summary>
    /// At Tutorial13_6 this pauses time, highlights the attack button with story 9021, and moves to
    /// Tutorial13_3. It returns true only in that case. The full Tutorial1 rush sequence is:
    /// TutorialStep moves 13_2 to 13_5, TutorialRushStartInterrupt moves it to 13_6, this method
    /// moves it to 13_3, TutorialRushSuccessCheck moves it to 13_4, and TutorialStep then moves it
    /// to 14.
    /// </summary>
    public bool TutoAttackHit()
    {
        if (tuto_state == eTutoState.Tutorial13_6)
        {
            List<GameObject> tmp_objs = new List<GameObject>();
            tmp_objs.Add(p_Con.AttackButtonBack.transform.parent.gameObject);
            LanritecTimeScale.Instance.Pause();
            SetTutorialBattleStory(9021, BattleManager.State.PlayerRushAttackInputPhase, tmp_objs, tmp_objs[0], attentionObj[3]);
            tuto_state = eTutoState.Tutorial13_3;
            return true;
        }
        return false;
    }

    /// <summary>
    /// チュートリアル中に敵が倒されていいかを判定(true : 倒されてはだめ。(倒れる間際で体力を固定していい))
    /// </summary>
    /// <param name="is_enemy"></param>
    public bool IsTutoEnemyNotDeath(bool is_enemy)
    {
        // In Tutorial1, units are protected at every step, except at Tutorial17 and except when
        // is_enemy is false at Tutorial20_2. In Tutorial2, everything is protected up to
        // Tutorial52 and through the wave 1 active-skill steps before TutorialActiveSkill3; after
        // that, only calls with is_enemy false are protected. In Tutorial3, only calls with
        // is_enemy false are protected, and any other mode returns false.
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
            if (is_enemy == false && tuto_state == eTutoState.Tutorial20_2)
            {
                return false;
            }
            if (tuto_state == eTutoState.Tutorial17)
            {
                return false;
            }
            return true;
        }
        else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
        {
            if (tuto_state <= eTutoState.Tutorial52)
            {
                return true;
            }
            if ((NowWave == 1) && (tuto_state >= eTutoState.TutorialActiveSkill1 && tuto_state < eTutoState.TutorialActiveSkill3))
            {
                return true;
            }
            if (is_enemy == false)
            {
                return true;
            }
        }
        else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3)
        {
            if (is_enemy == false)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only in Tutorial2 during wave 1 from TutorialActiveSkill3 onwards. This range starts
    /// exactly where the wave 1 protection in IsTutoEnemyNotDeath ends.
    /// </summary>
    public bool IsEnemyMustDie()
    {
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
        {
            if ((NowWave == 1) && (tuto_state >= eTutoState.TutorialActiveSkill3))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// チュートリアルで2回攻撃しなければならないか
    /// </summary>
    /// <returns></returns>
    public bool IsTutoContinueAttack()
    {
        // A Miss forces another attack at Tutorial26 or later, but only in Tutorial1. A Miss at
        // Tutorial16_2 forces another attack in any mode. These match the steps where
        // TutorialRushSuccessCheck keeps or restores a retry state after a Miss.
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
            if (tuto_state >= eTutoState.Tutorial26)
            {
                if (PlayersList[0].GetComponent<Unit>().lastTiming ==Unit.eTiming.Miss)
                {
                    return true;
                }
            }
        }
        if (tuto_state == eTutoState.Tutorial16_2)
        {
            if (PlayersList[0].GetComponent<Unit>().lastTiming ==Unit.eTiming.Miss)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Outside Tutorial1 and Tutorial2, skills are always allowed. Inside them, skills are blocked
    /// before TutorialActiveSkill1 and allowed after it. At TutorialActiveSkill1 itself, they are
    /// allowed only for wave 1 and the first attacking unit with UnitMID 13.
    /// </summary>
    public bool IsTutoSkillOK()
    {
        if (BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1 &&
            BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial2)
        {
            return true;
        }

        if (tuto_state < eTutoState.TutorialActiveSkill1)
        {
            return false;
        }

        if (tuto_state == eTutoState.TutorialActiveSkill1)
        {
            if (AttackUnit[0].GetComponent<Unit>().Param.UnitMID == 13 &&
				NowWave == 1)
            {
                return true;
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// In Tutorial1 and Tutorial2, this allows the skill press only at exactly
    /// TutorialActiveSkill3. The story must also be running, waiting for its trigger and not
    /// loading. The two range checks leave TutorialActiveSkill3 as the only value that reaches the
    /// story test.
    /// </summary>
    public bool IsTutoSkillPushOK()
    {
        if (BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1 &&
            BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial2)
        {
            return true;
        }

        if (tuto_state < eTutoState.TutorialActiveSkill3)
        {
            return false;
        }

        if (tuto_state > eTutoState.TutorialActiveSkill3)
        {
            return false;
        }

        if (tuto_state == eTutoState.TutorialActiveSkill3)
        {
            if (StoryBase.IsWaitTrigger == false ||
                StoryBase.IsRunStory == false ||
                StoryBase.IsLoadStory == true)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Special moves are blocked in Tutorial1 before Tutorial25, which is the step where
    /// TutorialStep fills the SP gauge. Every other mode allows them.
    /// </summary>
    public bool IsTutoSpOK()
    {
        if (BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1)
        {
            return true;
        }

        if (tuto_state < eTutoState.Tutorial25)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Energy balls are never allowed in Tutorial1. In Tutorial2 they are allowed only after
    /// Tutorial54, and every other mode allows them.
    /// </summary>
    public bool IsTutoEnergyBallOK()
    {
		if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
		{
			return false;
		}

		if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
		{
			if (tuto_state <= eTutoState.Tutorial54)
			{
				return false;
			}
		}
        return true;
    }

    /// <summary>
    /// Tutorial1 always returns false. Tutorial2 needs a step of at least Tutorial54, the
    /// MessageWait state, a story waiting for its trigger, and no story loading. Any other mode
    /// returns true.
    /// </summary>
    public bool IsTutoOK()
    {
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
            return false;
        }

        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
        {
			if (tuto_state < eTutoState.Tutorial54)
            {
                return false;
            }
			if (state == BattleManager.State.MessageWait)
			{
				if (!StoryBase.IsWaitTrigger || StoryBase.IsLoadStory)
				{
					return false;
				}
			}
			else
			{
				return false;
			}

        }
        return true;
    }

    /// <summary>
    /// True only while a story runs, at Tutorial14 in Tutorial1 or at TutorialActiveSkill1 in
    /// Tutorial2. Both states are reached right after a story that highlights p_Con.TimeLine: story
    /// 9008 and story 9103.
    /// </summary>
    public bool IsTutoTimelineDepth()
    {
        if (!StoryBase.IsRunStory)
        {
            return false;
        }
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
			if (tuto_state == eTutoState.Tutorial14)
			{
				return true;
			}
        }
        else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
        {
			if (tuto_state == eTutoState.TutorialActiveSkill1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Performs the action for the current step and sets the next one, so each call moves the
    /// script forward at most one step. The empty cases Tutorial13_3, Tutorial21_2, Tutorial23 and
    /// TutorialActiveSkill4 wait for a hook or a delayed callback to change tuto_state. Values with
    /// no case, such as Tutorial27_2 or Tutorial56, do nothing.
    /// </summary>
    public void TutorialStep()
    {
        List<GameObject> tmp_objs;
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
            // In Tutorial1, every player's lastTiming is cleared to None, so the Miss checks in
            // the rush and continue-attack methods see only the next rush.
            foreach (var player in PlayersList)
            {
                player.GetComponent<Unit>().lastTiming = Unit.eTiming.None;
            }
        }
        switch (tuto_state)
        {
            // The first two steps skip straight to Tutorial3 without showing a story.
            case BattleManager.eTutoState.Tutorial1:
            case BattleManager.eTutoState.Tutorial2:
                tuto_state = eTutoState.Tutorial3;
                break;

            case BattleManager.eTutoState.Tutorial3:
                SetTutorialBattleStory(9000, BattleManager.State.Tutorial);
                tuto_state = eTutoState.Tutorial4;
                break;

            case BattleManager.eTutoState.Tutorial4:
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.TimeLine);
                // This is the highlight pattern used throughout. The list holds the objects to
                // emphasise, its first element is the focus, and an attentionObj entry picks the
                // marker. attentionObj must hold at least as many entries as the highest index
                // used, which is 5.
                SetTutorialBattleStory(9001, BattleManager.State.BattlePhase, tmp_objs, tmp_objs[0], attentionObj[0]);
                tuto_state = eTutoState.Tutorial5;
                break;

            case BattleManager.eTutoState.Tutorial5:
            case BattleManager.eTutoState.Tutorial6:
                tuto_state = eTutoState.Tutorial7;
                break;

            case BattleManager.eTutoState.Tutorial7:
                SetTutorialBattleStory(9002, BattleManager.State.Tutorial);
                tuto_state = eTutoState.Tutorial8;
                break;

            case BattleManager.eTutoState.Tutorial8:
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.AttackButtonBack.transform.parent.gameObject);
                SetTutorialBattleStory(9003, BattleManager.State.Tutorial, tmp_objs, tmp_objs[0], attentionObj[1]);
                tuto_state = eTutoState.Tutorial9;
                break;

            case BattleManager.eTutoState.Tutorial9:
                tuto_state = eTutoState.Tutorial10;
                break;

            case BattleManager.eTutoState.Tutorial10:
                // Starts a single player attack. TutorialAttackedStep at Tutorial11 then returns
                // the battle to State.Tutorial so the next step can run.
                PlayerAttackStartDataSetSingle();
                tuto_state = eTutoState.Tutorial11;
                break;

            case BattleManager.eTutoState.Tutorial11:
                // Story 9005 takes no object list and focuses on UIRoot with applauseObj[0]. A
                // sound effect plays, and KamihubukiPrefab is spawned under UIRoot.
                SetTutorialBattleStory(9005, BattleManager.State.Tutorial, null, p_Con.UIRoot, applauseObj[0]);
                tuto_state = eTutoState.Tutorial12;
                LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_009 , LanritecSndGroup.eSubGroup.Non );
                NGUITools.AddChild(p_Con.UIRoot, KamihubukiPrefab);
                break;

            case BattleManager.eTutoState.Tutorial12:
                SetTutorialBattleStory(9006, BattleManager.State.BattlePhase);
                tuto_state = eTutoState.Tutorial13;
                break;

            case BattleManager.eTutoState.Tutorial13:
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.AttackButtonBack.transform.parent.gameObject);
                SetTutorialBattleStory(9007, BattleManager.State.Tutorial, tmp_objs, tmp_objs[0], attentionObj[1]);
                tuto_state = eTutoState.Tutorial13_2;
                break;

            case BattleManager.eTutoState.Tutorial13_2:
                // Moves to Tutorial13_5 rather than Tutorial13_3, so the rush-start interrupt runs
                // next.
                PlayerAttackStartDataSetSingle();
                tuto_state = eTutoState.Tutorial13_5;
                break;

            case BattleManager.eTutoState.Tutorial13_3:
                break;

            case BattleManager.eTutoState.Tutorial13_4:
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.TimeLine);
                SetTutorialBattleStory(9008, BattleManager.State.Tutorial, tmp_objs, tmp_objs[0], attentionObj[0]);
                tuto_state = eTutoState.Tutorial14;
                break;

            case BattleManager.eTutoState.Tutorial14:
                if (StoryBase.IsRunStory)
                {
                    // While a story is still running, this returns without advancing, so
                    // tuto_state stays at Tutorial14 for a later call.
                    return;
                }
                SetTutorialBattleStory(9010, BattleManager.State.BattlePhase);
                tuto_state = eTutoState.Tutorial15;
                break;

            case BattleManager.eTutoState.Tutorial15:
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.AttackButtonBack.transform.parent.gameObject);
                SetTutorialBattleStory(9011, BattleManager.State.Tutorial, tmp_objs, tmp_objs[0], attentionObj[1]);
                tuto_state = eTutoState.Tutorial16;
                break;

            case BattleManager.eTutoState.Tutorial16:
                PlayerAttackStartDataSetSingle();
                tuto_state = eTutoState.Tutorial16_2;
                break;

            case BattleManager.eTutoState.Tutorial16_2:
                // Reassigning the same state makes this a retry loop. Each pass replays story 9009
                // and AttackInitPhase until a rush that is not a Miss moves the state to
                // Tutorial17.
                SetTutorialBattleStory(9009, BattleManager.State.AttackInitPhase);
                tuto_state = eTutoState.Tutorial16_2;
                break;

            case BattleManager.eTutoState.Tutorial17:
                SetTutorialBattleStory(9012, BattleManager.State.Tutorial, null, p_Con.UIRoot, applauseObj[1]);
                tuto_state = eTutoState.Tutorial17_2;
                LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_ui_home_009 , LanritecSndGroup.eSubGroup.Non );
                NGUITools.AddChild(p_Con.UIRoot, KamihubukiPrefab);
                break;

            case BattleManager.eTutoState.Tutorial17_2:
                SetTutorialBattleStory(9022, BattleManager.State.PhaseEnd);
                tuto_state = eTutoState.Tutorial18;
                break;

            case BattleManager.eTutoState.Tutorial18:
                tuto_state = eTutoState.Tutorial19;
                break;

            case BattleManager.eTutoState.Tutorial19:
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.AttackButtonBack.transform.parent.gameObject);
                // Story 9013 is given no highlight objects, and it switches to
                // PlayerAttackSelectPhase afterwards.
                SetTutorialBattleStory(9013, BattleManager.State.PlayerAttackSelectPhase, null, null, null);
                tuto_state = eTutoState.Tutorial20;
                break;

            case BattleManager.eTutoState.Tutorial20:
                SetTutorialBattleStory(9014, BattleManager.State.BattlePhase);
                tuto_state = eTutoState.Tutorial20_2;
                break;

            case BattleManager.eTutoState.Tutorial20_2:
                SetTutorialBattleStory(9015, BattleManager.State.Tutorial);
                tuto_state = eTutoState.Tutorial21;
                break;

            // Hides the normal UI and starts the cinematic transform of the first player.
            // Tuto_state is set to Tutorial21_2 at once, so calls in the meantime hit the empty
            // Tutorial21_2 case. The callback passed to DelayAction with 2.50 seconds then sets
            // Tutorial22.
            case BattleManager.eTutoState.Tutorial21:
                p_Con.SetUIEnable(false);
                p_Con.SetCinemaEnable(true);
                p_Con.SetEnableUIAllUnit(false);
                PlayersList[0].GetComponent<Unit>().UnitState = Unit_Base.eUnitState.Wait;
                PlayersList[0].GetComponent<Unit>().TransformStart(false);
                StartCoroutine( LanritecUtil.Instance.DelayAction( 2.50f , ()=>
                {
					tuto_state = eTutoState.Tutorial22;
                }));
                // After the transform starts, the player's stats, face icon, timeline icon texture
                // and the names of every entry in UnitAttackDatas are replaced.
                InitTutorialUnitData(2);
                tuto_state = eTutoState.Tutorial21_2;
                DataCommon.Data.SetIcon_Chara(ref p_Con.GetFaceIcon(0).GetComponentInChildren<UISpButton>().CharIconTexture, 13);
                PlayersList[0].GetComponent<Unit>().UpdateIconObj(Resources.Load(Define.BATTLE_TUTO_TEXTURE_PATH + "timeline_icon") as Texture);
                foreach (var tmp_player in UnitAttackDatas)
                {
                    tmp_player.Unit.SetName(tmp_player.UnitCode);
                }
                break;
            case BattleManager.eTutoState.Tutorial21_2:
                break;

            case BattleManager.eTutoState.Tutorial22:
                GameObject tmp_o = GameObject.FindGameObjectWithTag("CineSco");
                // The CineSco-tagged object is optional. Its tween is played only if the lookup
                // finds one.
                if (tmp_o != null)
                {
                    tmp_o.GetComponent<UIPlayTween>().Play(true);
                }
                SetTutorialBattleStory(9016, BattleManager.State.Tutorial);
                tuto_state = eTutoState.Tutorial22_2;
                break;

            case BattleManager.eTutoState.Tutorial22_2:
                // Restores the UI and battle phase. From Tutorial23 on, the attack hooks drive the
                // steps: a player hit moves 23 to 23_3, the attack-step hook returns to
                // State.Tutorial, and this method then moves 23_3 to 24.
                ChangeStatePhase(BattleManager.State.BattlePhase);
                p_Con.SetUIEnable(true);
                p_Con.SetEnableUIAllUnit(true);
                tuto_state = eTutoState.Tutorial23;
                break;

            case BattleManager.eTutoState.Tutorial23:
                // ここに来たらおかしいよ
                break;

            case BattleManager.eTutoState.Tutorial23_3:
                tuto_state = eTutoState.Tutorial24;
                break;

            case BattleManager.eTutoState.Tutorial24:
                tuto_state = eTutoState.Tutorial25;
                break;

            case BattleManager.eTutoState.Tutorial25:	// 分岐：必殺技に進むか再度攻撃コマンドへ
                // Marks special moves as allowed, fills SPGauge to 1.0, sets _spCont to 1000 and
                // shows the player as SP-ready. Tutorial25_2 repeats this refill, so every retry
                // after a Miss starts with a full gauge.
                PlayersList[0].GetComponent<Unit>().SpOkFlg = true;
                PlayersList[0].GetComponent<Unit>().Param.SPGauge = 1.0f;
                PlayersList[0].GetComponent<Unit>()._spCont = 1000.0f;
                p_Con.SetCharaSpReady(PlayersList[0].gameObject, true);
                SetTutorialBattleStory(9017, BattleManager.State.PlayerAttackSelectPhase);
                tuto_state = eTutoState.Tutorial25_2;
                break;

            case BattleManager.eTutoState.Tutorial25_2:
                PlayersList[0].GetComponent<Unit>().SpOkFlg = true;
                PlayersList[0].GetComponent<Unit>().Param.SPGauge = 1.0f;
                PlayersList[0].GetComponent<Unit>()._spCont = 1000.0f;
                p_Con.SetCharaSpReady(PlayersList[0].gameObject, true);
                SetTutorialBattleStory(9009, BattleManager.State.AttackInitPhase);
                tuto_state = eTutoState.Tutorial25_2;
                break;

            case BattleManager.eTutoState.Tutorial26:
                SetTutorialBattleStory(9019, BattleManager.State.Tutorial);
                tuto_state = eTutoState.Tutorial27;
                break;

            case BattleManager.eTutoState.Tutorial27:
				// Ends the battle and moves to the Tut03_PostOp scene. Because Tutorial27_2 has no
				// case, any further calls change nothing.
				GameManager.FinishGameState(GameManager.eDicideNextGameState.Shortcut, null, true, new GameMgrSceneStack.SceneData("Tut03_PostOp", string.Empty, null, false), false);
				tuto_state = eTutoState.Tutorial27_2;
                break;
			// Begins the 50-series steps, which the Tutorial2 branches of the hooks and predicates
			// test.
			case BattleManager.eTutoState.Tutorial50:
				SetTutorialBattleStory(9100, BattleManager.State.BattlePhase);
				tuto_state = eTutoState.Tutorial51;
				break;

            case BattleManager.eTutoState.Tutorial51:
                SetTutorialBattleStory(9101, BattleManager.State.Tutorial);
                tuto_state = eTutoState.Tutorial51_2;
                break;

            case BattleManager.eTutoState.Tutorial51_2:
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.AttackButtonBack.transform.parent.gameObject);
                SetTutorialBattleStory(9102, BattleManager.State.Tutorial, tmp_objs, tmp_objs[0], attentionObj[1]);
                tuto_state = eTutoState.Tutorial51_3;
                break;

            case BattleManager.eTutoState.Tutorial51_3:	// 攻撃できていないとき
                PlayerAttackStartDataSetSingle();
                tuto_state = eTutoState.Tutorial52;
                break;

            case BattleManager.eTutoState.Tutorial52:	// 攻撃後
                tmp_objs = new List<GameObject>();
                tmp_objs.Add(p_Con.TimeLine);
                SetTutorialBattleStory(9103, BattleManager.State.BattlePhase, tmp_objs, tmp_objs[0], attentionObj[0]);
                // Story 9103 highlights the timeline and then goes to BattlePhase. The wave 1
                // attack by UnitMID 13 at TutorialActiveSkill1 brings the script back here.
                tuto_state = eTutoState.TutorialActiveSkill1;
				break;

			case BattleManager.eTutoState.TutorialActiveSkill1:
				// Gives the first enemy 200 energy balls before the active-skill stories. Story
				// 9108 is passed no list, only ActiveSkillIcon[0] as its focus, so ActiveSkillIcon
				// must not be empty.
				InitTutorialUnitData(3);
				tmp_objs = new List<GameObject>();
				tmp_objs.Add(p_Con.ActiveSkillIcon[0].gameObject);
				SetTutorialBattleStory(9108, BattleManager.State.Tutorial, null, tmp_objs[0], attentionObj[5]);
				tuto_state = eTutoState.TutorialActiveSkill2;
				break;

			case BattleManager.eTutoState.TutorialActiveSkill2:
				tmp_objs = new List<GameObject>();
				tmp_objs.Add(p_Con.ActiveSkillIcon[0].gameObject);
				// Highlights the same icon with attentionObj[4]. The next step,
				// TutorialActiveSkill3, is the only one at which IsTutoSkillPushOK lets the skill
				// be pressed.
				SetTutorialBattleStory(9109, BattleManager.State.Tutorial, tmp_objs, tmp_objs[0], attentionObj[4]);
				tuto_state = eTutoState.TutorialActiveSkill3;
				break;

			case BattleManager.eTutoState.TutorialActiveSkill3:	// 攻撃できていないとき
				// Starts the active skill directly, then parks at TutorialActiveSkill4, which has
				// an empty case.
				PlayerActiveSkillStartDataSetSingle();
				tuto_state = eTutoState.TutorialActiveSkill4;
				break;

			case BattleManager.eTutoState.TutorialActiveSkill4:	// 攻撃後
				break;


			case BattleManager.eTutoState.Tutorial53:
				// Story 9104 runs in State.Tutorial. At this step, TutorialAttackStep reacts only
				// to a player attack in wave 2.
				SetTutorialBattleStory( 9104 , BattleManager.State.Tutorial );
				tuto_state = eTutoState.Tutorial53_2;
				break;

			case BattleManager.eTutoState.Tutorial53_2:
				tmp_objs = new List<GameObject>();
				tmp_objs.Add(p_Con.TransformGaugeObj);
				// Moves every particle renderer under TransformGaugeObj, except the one named
				// back_howa, to the Obi sorting layer while story 9107 highlights the gauge.
				ParticleSystemRenderer[] pr = p_Con.TransformGaugeObj.GetComponentsInChildren<ParticleSystemRenderer>();
				for (int i = 0; i < pr.Length; i++)
				{
					if ( pr[i].name != "back_howa" )
					{
						pr[i].sortingLayerName = "Obi";
					}
				}
				SetTutorialBattleStory( 9107 , BattleManager.State.CombineCutInPhase, tmp_objs, tmp_objs[0], attentionObj[2]);
				tuto_state = eTutoState.Tutorial54;

				break;

			case BattleManager.eTutoState.Tutorial54:
				{
					// Puts every gauge particle renderer, back_howa included, on the Default
					// sorting layer. The braces keep this array local to the case.
					ParticleSystemRenderer[] gaugeRenderers = p_Con.TransformGaugeObj.GetComponentsInChildren<ParticleSystemRenderer>();
					for (int i = 0; i < gaugeRenderers.Length; i++)
					{
						gaugeRenderers[i].sortingLayerName = "Default";
					}	
				}
				tuto_state = eTutoState.Tutorial54_2;
				break;

			case BattleManager.eTutoState.Tutorial54_2:
				// Resumes BattlePhase only while enemies remain. If all enemies are dead,
				// tuto_state stays at Tutorial54_2.
				if (isDeadAllEnemy == false)
				{
					ChangeStatePhase(BattleManager.State.BattlePhase);
				}
				break;

			case BattleManager.eTutoState.Tutorial55:
				// Story 9106 hands control back to BattlePhase, and Tutorial56 has no case after
				// it.
				SetTutorialBattleStory( 9106 , BattleManager.State.BattlePhase );
				tuto_state = eTutoState.Tutorial56;
				break;
        }
    }

}
