/*
 * Settles the aftermath of each attack for the battle manager. It resets per-attack flags and
 * damage totals, sends surviving units back to their default positions, starts down animations for
 * units that fell, and picks the next battle state through ChangeStatePhase, often from a short
 * DelayAction coroutine. Attack targets come either from the smallest countdown in UnitAttackDatas
 * or from attribute compatibility with a reseeded UnityEngine.Random. Display helpers switch each
 * unit's "Canvas/Status" and "Canvas/Buff" children, its skeleton MeshRenderer and its
 * "Character"/"CharacterHide" layer across PlayersList and EnemysList, which most methods here
 * read as shared state. SetUnitsParam rebuilds every unit's Param from DefaultParam plus skill
 * bonuses, and IsAchieveStar tests star conditions against the players' HP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class BattleManager : MonoBehaviour {

    /// <summary>
    /// 攻撃終了後のユニット・ステート処理
    /// </summary>
    /// <param name="_AttackCategory">攻撃カテゴリ</param>
    /// <param name="isEnemy">敵側の処理か</param>
    public void ResetUnitAttackPhase (Unit_Base.eAttackMoveCategory _AttackCategory, bool isEnemy)
    {
        // Only in multiplay are the two rush-input end flags cleared; single play leaves them as
        // they are.
        if (isMultiPlay)
        {
            RushInputEndActiveUnit = false;
            RushInputEndOtherUnit = false;
        }
        // Clears the attack and active-skill flags and the skill selection, hides the skill name,
        // re-enables the UI, and puts every unit back on the "Character" layer. All of this
        // happens before the state decision below, so every outcome path starts from the same
        // reset UI.
        isNowPlayerAttack = false;
        isNowActiveSkill = false;
        InputPlayerActiveSkillSelect = 0;
        p_Con.SetSkillName(false, null);
        p_Con.SetUIEnable(true);
        p_Con.CheckTransformButtonMode(false);
        AllUnitLayerChange();
        ResetFirstDamageFlg();

        // MoveEndNum counts surviving units that still have to walk back to UnitDefaultPos. Both
        // later branches choose the same next state; only the zero case also replays condition
        // animations.
        int MoveEndNum = 0;
        // A ConditionAttackMove does not advance PassageTurn; every other category adds exactly
        // one turn.
        if (_AttackCategory != Unit_Base.eAttackMoveCategory.ConditionAttackMove)
        {
            PassageTurn++;
        }


        // Collects units of whichever side is checked below (players too, in the player branch)
        // whose HP is at or below 0 but which are not yet marked isDead.
        List<Unit> TempDeadEnemy = new List<Unit>();

        // In ExStage 2 only, each enemy with damage this attack drops coins in proportion to its
        // TotalDamage. This has to run before the totals are zeroed just below, otherwise every
        // drop would see 0.
        if (GetExStageId() == 2)
        {
            foreach (var eEnemy in EnemysList)
            {
                var EnemyUnit = eEnemy.GetComponent<Unit>();
                if (EnemyUnit && EnemyUnit.isEnemy)
                {
                    if (EnemyUnit.TotalDamage > 0)
                    {
                        EnemyUnit.DamageDropCoins(EnemyUnit.TotalDamage);
                    }
                }
            }
        }

        // Zeroes TotalDamage on all players and enemies so the next attack starts its tally from
        // nothing.
        foreach (var playerList in PlayersList)
        {
            Unit _TempUnit = playerList.GetComponent<Unit>();
            if (_TempUnit != null)
            {
                _TempUnit.TotalDamage = 0;
            }
        }

        foreach (var eEnemy in EnemysList)
        {
            Unit _TempUnit = eEnemy.GetComponent<Unit>();
            if (_TempUnit != null)
            {
                _TempUnit.TotalDamage = 0;
            }
            // Each enemy also starts SyncHPSliderRed as a coroutine owned by this manager.
            StartCoroutine(_TempUnit.SyncHPSliderRed());
        }

        // Outside Tutorial1, every player's lastTiming is reset to None.
        if (BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1)
        {
            foreach (var playerList in PlayersList)
            {
                playerList.GetComponent<Unit>().lastTiming = Unit.eTiming.None;
            }
        }
        // Runs ConditionEnd on every unit that took part in the attack data, skipping entries
        // whose Unit is null.
        foreach (var _AttackedUnit in UnitAttackDatas)
        {

            if (_AttackedUnit.Unit == null)
                continue;

            _AttackedUnit.Unit.ConditionEnd();
        }

        // When isEnemy is true, enemies are checked for deaths and the PlayerAttackCnt_Type
        // counter is lowered. When it is false, players are checked and the EnemmyAttackCnt_Type
        // counter is lowered.
        if (isEnemy)
        {
            if (EndType == BattleEndType.PlayerAttackCnt_Type)
            {
                BattleEndTypeAttackCntNum--;
            }

            // An enemy at HP 0 or below that is not yet dead goes into TempDeadEnemy. A living
            // enemy away from UnitDefaultPos is animated back over 0.25 seconds and counted in
            // MoveEndNum; one already in place gets MoveEnd at once.
            foreach (var eEnemy in EnemysList)
            {
                if (eEnemy.GetComponent<Unit>().Param.HP <= 0)
                {
                    if (!eEnemy.GetComponent<Unit>().isDead)
                        TempDeadEnemy.Add(eEnemy.GetComponent<Unit>());
                }
                else
                {
                    if (eEnemy.transform.position != eEnemy.GetComponent<Unit>().UnitDefaultPos)
                    {
                        eEnemy.GetComponent<Unit>().DamageEndMoveUnitAnimation(eEnemy.GetComponent<Unit>().UnitDefaultPos, 0.25f);
                        MoveEndNum++;
                    }
                    else
                    {
                        eEnemy.GetComponent<Unit>().MoveEnd();
                    }
                }
            }

            // DownStart runs only after the whole scan, so every HP check sees the units before
            // any down animation begins.
            foreach (var _Unit in TempDeadEnemy)
            {
                _Unit.DownStart();
            }

            // In Tutorial1 the state goes straight to Tutorial. In Tutorial2 at step Tutorial54 it
            // also sets isDeadAllEnemy. Every other mode sets isDeadAllEnemy and clears
            // isBattlePhaseinit without changing state here. The return skips every delayed
            // transition below.
            if (CheckEnemyAllDead(TempDeadEnemy))
            {
                if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
                {
                    ChangeStatePhase(State.Tutorial);
                }
                else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 && tuto_state == eTutoState.Tutorial54)
                {
                    isDeadAllEnemy = true;
                    ChangeStatePhase(State.Tutorial);
                }
                else
                {
                    isDeadAllEnemy = true;
                    isBattlePhaseinit = false;
                }

                return;
            }
            else
            {
                // While in ContinueMode no further transition is scheduled.
                if (_state == State.ContinueMode)
                {
                    return;
                }
                // The state switches to ProductionWaitPhase at once, then 0.5 seconds later to the
                // end-check state for the attack category. SPAttackMove goes to
                // SPAttackEndCheckPhase and CombineAttackMove goes to CombineAttackEndCheckPhase.
                // NormalAttackMove and any other value, ConditionAttackMove included, go to
                // AttackEndCheckPhase.
                if (MoveEndNum == 0)
                {
                    ChangeStatePhase(State.ProductionWaitPhase);
                    StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f, () =>
                    {
                        switch (_AttackCategory)
                        {
                            case Unit_Base.eAttackMoveCategory.NormalAttackMove:
                            default:
                                ChangeStatePhase(State.AttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.SPAttackMove:
                                ChangeStatePhase(State.SPAttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.CombineAttackMove:
                                ChangeStatePhase(State.CombineAttackEndCheckPhase);
                                break;
                        }
                        // Only here, with no unit walking back, does the delayed action also
                        // replay the enemies' condition animations (argument true); a
                        // ConditionAttackMove skips that replay.
                        if (_AttackCategory != Unit_Base.eAttackMoveCategory.ConditionAttackMove)
                        {
                            ConditionAnimationCheck(true);
                        }
                    }
                    ));
                }
                else
                {
                    // With at least one unit walking back, the same delayed transition runs but
                    // ConditionAnimationCheck is never called.
                    ChangeStatePhase(State.ProductionWaitPhase);
                    StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f, () =>
                    {
                        switch (_AttackCategory)
                        {
                            case Unit_Base.eAttackMoveCategory.NormalAttackMove:
                            default:
                                ChangeStatePhase(State.AttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.SPAttackMove:
                                ChangeStatePhase(State.SPAttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.CombineAttackMove:
                                ChangeStatePhase(State.CombineAttackEndCheckPhase);
                                break;
                        }
                    }
                ));
                }
            }
        }
        else
        {
            // Each enemy attack lowers the remaining count, and the first AttackUnit drops
            // material for the number of attacks taken so far. For example, with
            // RewardEndure.Count 5 and the counter now at 3, the argument is 5 - 3 = 2.
            if (EndType == BattleEndType.EnemmyAttackCnt_Type)
            {
                BattleEndTypeAttackCntNum--;

                AttackUnit[0].AttackedDropMaterial(APIBattleData.RewardEndure.Count - BattleEndTypeAttackCntNum);
            }

            // Same scan as the enemy branch, applied to players; fallen players are gathered in
            // the same TempDeadEnemy list.
            foreach (var ePlayer in PlayersList)
            {
                if (ePlayer.GetComponent<Unit>().Param.HP <= 0)
                {
                    if (!ePlayer.GetComponent<Unit>().isDead)
                        TempDeadEnemy.Add(ePlayer.GetComponent<Unit>());
                }
                else
                {
                    if (ePlayer.transform.position != ePlayer.GetComponent<Unit>().UnitDefaultPos)
                    {
                        ePlayer.GetComponent<Unit>().DamageEndMoveUnitAnimation(ePlayer.GetComponent<Unit>().UnitDefaultPos, 0.25f);
                        MoveEndNum++;
                    }
                    else
                    {
                        ePlayer.GetComponent<Unit>().MoveEnd();
                    }
                }
            }

            foreach (var _Unit in TempDeadEnemy)
            {
                _Unit.DownStart();
            }

            // Once every player is down, all attack countdowns stop and no end-check state is
            // scheduled.
            if (CheckPlayerAllDead())
            {
                StopAttackCountDownAll();

                // With ExtraQuestTypeId 0 outside multiplay, the camera-fixed production phase
                // starts. After 2 seconds the enemies loop their win motion and the state becomes
                // ContinueMode; after 4 seconds the continue window is created.
                if (GetBattleData().ExtraQuestTypeId == 0 && !isMultiPlay)
                {
                    ChangeStatePhase(State.ProductionNoCameraMovePhase);

                    StartCoroutine(LanritecUtil.Instance.DelayAction(2, () =>
                        {
                            for (int i = 0; i < EnemysList.Count; i++)
                            {
                                // Null slots in EnemysList are skipped so the win motion only
                                // reaches enemies that still exist.
                                if (EnemysList[i] == null)
                                    continue;
                                EnemysList[i].GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.win, true);
                            }
                            ChangeStatePhase(State.ContinueMode);
                        }
                        ));
                    StartCoroutine(LanritecUtil.Instance.DelayAction(4, () =>
                        {
                            // The null check means at most one continue window instance is created
                            // by this path, even if it runs again.
                            if (_cWindowIns == null)
                            {
                                _cWindowIns = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), ContinueWindowPrefab).GetComponent<UIContinueWindow>();
                            }
                        }
                        ));
                }
                else
                {
                    // In every other case PhaseEnd is set immediately. Two seconds later the
                    // enemies play the looping win motion and MultiPlayQuestFailedFlg is raised.
                    StartCoroutine(LanritecUtil.Instance.DelayAction(2, () =>
                        {
                            for (int i = 0; i < EnemysList.Count; i++)
                            {
                                if (EnemysList[i] == null)
                                    continue;
                                EnemysList[i].GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.win, true);
                            }
                            MultiPlayQuestFailedFlg = true;
                        }
                        ));
                    ChangeStatePhase(State.PhaseEnd);
                }

                return;
            }
            else
            {
                // While players survive, p_Con reinitialises the transform button before the next
                // state is chosen.
                p_Con.InitTransformButton();
                if (MoveEndNum == 0)
                {
                    ChangeStatePhase(State.ProductionWaitPhase);
                    StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f, () =>
                    {
                        switch (_AttackCategory)
                        {
                            case Unit_Base.eAttackMoveCategory.NormalAttackMove:
                            default:
                                ChangeStatePhase(State.AttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.SPAttackMove:
                                ChangeStatePhase(State.SPAttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.CombineAttackMove:
                                ChangeStatePhase(State.CombineAttackEndCheckPhase);
                                break;
                        }
                        if (_AttackCategory != Unit_Base.eAttackMoveCategory.ConditionAttackMove)
                        {
                            // The argument is left at its default false, so on this side the
                            // players' condition animations are replayed.
                            ConditionAnimationCheck();
                        }
                    }
                    ));
                }
                else
                {
                    ChangeStatePhase(State.ProductionWaitPhase);
                    StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f, () =>
                    {
                        switch (_AttackCategory)
                        {
                            case Unit_Base.eAttackMoveCategory.NormalAttackMove:
                            default:
                                ChangeStatePhase(State.AttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.SPAttackMove:
                                ChangeStatePhase(State.SPAttackEndCheckPhase);
                                break;
                            case Unit_Base.eAttackMoveCategory.CombineAttackMove:
                                ChangeStatePhase(State.CombineAttackEndCheckPhase);
                                break;
                        }
                    }
                ));
                }
            }
        }
    }


    /// <summary>
    /// 追加連続攻撃対象反映
    /// </summary>
    /// <param name="AttackObj">The attack object.</param>
    /// <param name="TargetObj">The target object.</param>
    public void StartSubComboAttack(GameObject AttackObj, GameObject TargetObj)
    {
        // Takes only the first living player that is not AttackObj, points its AttackTargetObj at
        // TargetObj, and breaks, so ComboUnit holds at most one unit. If no such player exists,
        // nothing is started.
        List<GameObject> ComboUnit = new List<GameObject>();
        foreach (var sPL in PlayersList)
        {
            if (sPL.GetComponent<Unit>().isDead)
                continue;

            if (sPL != AttackObj)
            {
                sPL.GetComponent<Unit>().AttackTargetObj = TargetObj;
                ComboUnit.Add(sPL);
                break;
            }
        }
        if (ComboUnit.Count == 0)
            return;

        StartCoroutine(DelayCombo(ComboUnit, TargetObj));
    }
    /// <summary>
    /// Counts ComboUnitCount up to the list size, then yields a single frame and ends.
    /// </summary>
    private IEnumerator DelayCombo(List<GameObject> ComboUnit, GameObject TargetObj)
    {
        int ComboUnitCount = 0;
        while (ComboUnitCount != ComboUnit.Count)
        {
            ComboUnitCount++;
        }
        yield return null;
    }

    /// <summary>
    /// バトル開始演出スキップ
    /// </summary>
    public void SkipStartPhase()
    {
        // The skip is refused in multiplay, on any wave after the first (NowWave not 0), or once
        // isEndSetChangeNextState is set.
        if (isMultiPlay)
            return;

        if (NowWave != 0)
            return;

        if (isEndSetChangeNextState)
            return;
        
        // Each player ends its move and snaps to PlayerFirstPosition at the same index, so that
        // list needs at least as many entries as PlayersList. The main camera is then reset and
        // SetChangeNextState advances the phase.
        for (int i = 0; i < PlayersList.Count; i++)
        {
            PlayersList[i].GetComponent<Unit>().MoveEnd();
            PlayersList[i].transform.position = PlayerFirstPosition[i];
        }
        Camera.main.GetComponent<CameraController>().ResetCameraPos();

        SetChangeNextState();
    }


    /// <summary>
    /// 不要な敵を削除
    /// </summary>
    private void CheckDustEnemy()
    {
        // Any object tagged "EnemyUnit" that is missing from EnemysList is destroyed; objects in
        // the list are left alone.
        var DustEnemy = GameObject.FindGameObjectsWithTag("EnemyUnit");

        for (int i = 0; i < DustEnemy.Length; i++)
        {
            if (!EnemysList.Contains(DustEnemy[i]))
                Destroy(DustEnemy[i]);
        }
    }

    /// <summary>
    /// 敵攻撃時に使用　次に攻撃をする対象を取得
    /// </summary>
    /// <returns>次の攻撃対象</returns>
    public GameObject GetNextAttackEnemy()
    {
        // Returns the living enemy in UnitAttackDatas with the smallest CountDownNum. Because the
        // test is >=, a later entry wins a tie: counts 5, 3, 3 pick the third entry. MaxValue
        // starts at 200, so a unit whose count is above 200 is never chosen. The result is null
        // when no living enemy qualifies.
        GameObject TempGameObj = null;
        float MaxValue = 200;

        foreach (var unitAttackData in UnitAttackDatas)
        {
            if (unitAttackData.Unit == null)
                continue;
            if (unitAttackData.Unit.isEnemy)
            {
                if (unitAttackData.Unit.isDead)
                    continue;

                if(MaxValue >= unitAttackData.CountDownNum)
                {
                    TempGameObj = unitAttackData.UnitObj;
                    MaxValue = unitAttackData.CountDownNum;
                }
            }
        }
        return TempGameObj;
    }

    /// <summary>
    /// 敵攻撃時に使用　次に攻撃をする対象を取得
    /// </summary>
    /// <returns>次の攻撃対象</returns>
    public GameObject GetNextAttackPlayer(bool is_hide_check)
    {
        // Same smallest-countdown choice among living players, with ties going to the later entry
        // and a starting bound of 200. With is_hide_check, players whose UnitCondition reports
        // IsHide are also skipped.
        GameObject TempGameObj = null;
        float MaxValue = 200;

        foreach (var unitAttackData in UnitAttackDatas)
        {
            if (unitAttackData.Unit == null)
                continue;
            if (!unitAttackData.Unit.isEnemy)
            {
                if (unitAttackData.Unit.isDead)
                    continue;

                if (is_hide_check)
                {
                    if (unitAttackData.UnitObj.GetComponent<UnitCondition>().IsHide())
                        continue;
                }

                if (MaxValue >= unitAttackData.CountDownNum)
                {
                    TempGameObj = unitAttackData.UnitObj;
                    MaxValue = unitAttackData.CountDownNum;
                }
            }
        }
        return TempGameObj;
    }

    /// <summary>
    /// 敵が攻撃をするときに属性を見て相性のいいやつを返す
    /// </summary>
    /// <param name="AttackUnit"></param>
    /// <returns></returns>
    public GameObject ReturnGoodAttributeCompatibility(GameObject AttackUnit, bool isEnemy, bool is_hide_check = false)
    {
        // Gathers living units on the opposing side whose attribute compatibility with the
        // attacker is 1, optionally leaving out hidden ones. The opposing side is PlayersList when
        // isEnemy is true and EnemysList otherwise. One of them is then picked at random.
        GameObject TempResult = null;

        List<GameObject> TempGameObjectList = new List<GameObject>();

        if (isEnemy)
        {
            foreach (var eEnemy in PlayersList)
            {
                if (eEnemy.GetComponent<Unit>().isDead)
                    continue;

                if (is_hide_check)
                {
                    if (eEnemy.GetComponent<UnitCondition>().IsHide())
                        continue;
                }

                // Compatibility is computed from the attacker's UnitAttribute against the
                // defender's; only a result of exactly 1 makes the defender a candidate.
                var _Com = Unit_Base.ReturnAttributeCompatibility(AttackUnit.GetComponent<Unit>().Param.UnitAttribute, eEnemy.GetComponent<Unit>().Param.UnitAttribute);
                if (_Com == 1)
                {
                    TempGameObjectList.Add(eEnemy);
                }
            }
        }
        else
        {
            foreach (var ePlayer in EnemysList)
            {
                if (ePlayer.GetComponent<Unit>().isDead)
                    continue;

                if (is_hide_check)
                {
                    if (ePlayer.GetComponent<UnitCondition>().IsHide())
                        continue;
                }

                var _Com = Unit_Base.ReturnAttributeCompatibility(AttackUnit.GetComponent<Unit>().Param.UnitAttribute, ePlayer.GetComponent<Unit>().Param.UnitAttribute);
                if (_Com == 1)
                {
                    TempGameObjectList.Add(ePlayer);
                }
            }
        }
        // With no compatible candidate, random indices are drawn over the whole opposing list
        // until a living unit is found (and, when checked, one that is not hidden). The loop gives
        // up after 30 draws, and the result then stays null.
        if (TempGameObjectList.Count == 0)
        {
            if (isEnemy)
            {
                int MaxCount = 0;

                while (true)
                {
                    // Reseeding the global UnityEngine.Random from
                    // RundumEnemyAttackTypeAttributeSeed before each draw makes that draw
                    // repeatable for a given seed value. AddEnemyAttackTypeAttributeRundumSeed is
                    // called after every reseed. The reseed also sets the state seen by any other
                    // code using UnityEngine.Random.
                    Random.InitState(RundumEnemyAttackTypeAttributeSeed);
                    AddEnemyAttackTypeAttributeRundumSeed();
                    int iData = 0;

                    iData = Random.Range(0, PlayersList.Count);
                    if (!PlayersList[iData].GetComponent<Unit>().isDead)
                    {
                        if (is_hide_check)
                        {
                            if (!PlayersList[iData].GetComponent<UnitCondition>().IsHide())
                            {
                                TempResult = PlayersList[iData];
                                break;
                            }
                        }
                        else
                        {
                            TempResult = PlayersList[iData];
                            break;
                        }

                    }

                    MaxCount++;
                    // Thirty failed draws, for example when every opposing unit is dead or hidden,
                    // end the loop with TempResult null.
                    if (MaxCount >= 30)
                        break;
                }
            }
            else
            {
                int MaxCount = 0;

                while (true)
                {
                    Random.InitState(RundumEnemyAttackTypeAttributeSeed);
                    AddEnemyAttackTypeAttributeRundumSeed();
                    int iData = 0;

                    iData = Random.Range(0, EnemysList.Count);
                    if (!EnemysList[iData].GetComponent<Unit>().isDead)
                    {
                        if (is_hide_check)
                        {
                            if (!EnemysList[iData].GetComponent<UnitCondition>().IsHide())
                            {
                                TempResult = EnemysList[iData];
                                break;
                            }
                        }
                        else
                        {
                            TempResult = EnemysList[iData];
                            break;
                        }

                    }

                    MaxCount++;
                    if (MaxCount >= 30)
                        break;
                }
            }
        }
        else
        {
            // With compatible candidates there is a single seeded draw. Random.Range with ints
            // excludes the upper bound, so the index runs from 0 to Count - 1.
            Random.InitState(RundumEnemyAttackTypeAttributeSeed);
            AddEnemyAttackTypeAttributeRundumSeed();
            int iData = 0;

            iData = Random.Range(0, TempGameObjectList.Count);

            TempResult = TempGameObjectList[iData];
        }

        return TempResult;
    }

    /// <summary>
    /// 全ユニットHPバーを見えなくする
    /// </summary>
    /// <param name="isOn"></param>
    public void EnableAllUnitCanvasUI(bool isOn = false)
    {
        // Both branches pass isOn straight through. The default false hides every player's and
        // enemy's "Canvas/Status" child, and true shows them.
        if (isOn)
        {
            for (int i = 0; i < PlayersList.Count; i++)
            {
                PlayersList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
            }
            for (int i = 0; i < EnemysList.Count; i++)
            {
                EnemysList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
            }
        }
        else
        {
            for (int i = 0; i < PlayersList.Count; i++)
            {
                PlayersList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
            }
            for (int i = 0; i < EnemysList.Count; i++)
            {
                EnemysList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
            }
        }

    }

    /// <summary>
    /// 全ユニットバフ表示処理
    /// </summary>
    /// <param name="isOn">バフを表示するか</param>
    public void EnableAllUnitBaffUI(bool isOn = false)
    {
        // Same pattern for the "Canvas/Buff" child of every player and enemy: false hides the buff
        // display, true shows it.
        if (isOn)
        {
            for (int i = 0; i < PlayersList.Count; i++)
            {
                PlayersList[i].transform.FindChild("Canvas/Buff").gameObject.SetActive(isOn);
            }
            for (int i = 0; i < EnemysList.Count; i++)
            {
                EnemysList[i].transform.FindChild("Canvas/Buff").gameObject.SetActive(isOn);
            }
        }
        else
        {
            for (int i = 0; i < PlayersList.Count; i++)
            {
                PlayersList[i].transform.FindChild("Canvas/Buff").gameObject.SetActive(isOn);
            }
            for (int i = 0; i < EnemysList.Count; i++)
            {
                EnemysList[i].transform.FindChild("Canvas/Buff").gameObject.SetActive(isOn);
            }
        }
    }

    /// <summary>
    /// プレイヤーHPバーを見えなくする
    /// </summary>
    /// <param name="isOn"></param>
    public void EnablePlayerUnitCanvasUI(bool isOn = false)
    {
        // Only players' "Canvas/Status" children are switched; enemies keep their current state.
        if (isOn)
        {
            for (int i = 0; i < PlayersList.Count; i++)
            {
                PlayersList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
            }
        }
        else
        {
            for (int i = 0; i < PlayersList.Count; i++)
            {
                PlayersList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
            }
        }
    }

    /// <summary>
    /// 特定ユニット体力バー表示
    /// </summary>
    /// <param name="Obj">The object.</param>
    /// <param name="isOn">if set to <c>true</c> [is on].</param>
    public void EnableUnitCanvasUI(GameObject Obj, bool isOn = false)
    {
        // Switches the "Canvas/Status" child of the single given object to isOn.
        if (isOn)
        {
            Obj.transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
        }
        else
        {
            Obj.transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
        }
    }

    /// <summary>
    /// ターゲットユニットHPバー表示
    /// </summary>
    /// <param name="AttackObj">The attack object.</param>
    /// <param name="isOn">if set to <c>true</c> [is on].</param>
    public void EnableTargetUnitCanvasUI(GameObject AttackObj, bool isOn = false)
    {
        // Walks AttackObj's nested _attackTargetObjs and keeps each target once. Only targets on
        // the opposite side from the attacker are kept, so any ally in the lists keeps its current
        // HP-bar state.
        List<GameObject> TempObjList = new List<GameObject>();
        for (int i = 0; i < AttackObj.GetComponent<Unit>()._attackTargetObjs.Count; i++)
        {
            for (int j = 0; j < AttackObj.GetComponent<Unit>()._attackTargetObjs[i].Count; j++)
            {
                if (!TempObjList.Contains(AttackObj.GetComponent<Unit>()._attackTargetObjs[i][j]))
                {
                    // The two clauses together are true exactly when target and attacker differ in
                    // isEnemy.
                    if (AttackObj.GetComponent<Unit>()._attackTargetObjs[i][j].GetComponent<Unit>().isEnemy && !AttackObj.GetComponent<Unit>().isEnemy ||
                        !AttackObj.GetComponent<Unit>()._attackTargetObjs[i][j].GetComponent<Unit>().isEnemy && AttackObj.GetComponent<Unit>().isEnemy)
                    {
                        TempObjList.Add(AttackObj.GetComponent<Unit>()._attackTargetObjs[i][j]);
                    }
                }
            }
        }
        foreach (var _Obj in TempObjList)
        {
            _Obj.transform.FindChild("Canvas/Status").gameObject.SetActive(isOn);
        }
    }

    /// <summary>
    /// AttackObjのAttackTargetObj以外のキャラを扱えなくし半透明にする
    /// </summary>
    /// <param name="AttackObj"></param>
    public void UnitLayerChangeAttackObj(GameObject AttackObj)
    {
        // Every unit first goes to "CharacterHide", then the attacker and its single
        // AttackTargetObj return to "Character". Reversing the order would let
        // AllUnitLayerChange(false) overwrite the two exceptions.
        AllUnitLayerChange(false);
        AttackObj.GetComponent<Unit>().AttackTargetObj.gameObject.SetLayer(LayerMask.NameToLayer("Character"),true);
        AttackObj.gameObject.SetLayer(LayerMask.NameToLayer("Character"),true);
    }

    /// <summary>
    /// AttackObjの対象者たち以外のキャラを扱えなくし半透明にする
    /// </summary>
    /// <param name="AttackObj"></param>
    public void UnitLayerChangeTargetsObjs(GameObject AttackObj)
    {
        // Same hide-then-restore order, but every object in the nested _attackTargetObjs is
        // restored along with the attacker, allies in the lists included.
        AllUnitLayerChange(false);

        AttackObj.gameObject.SetLayer(LayerMask.NameToLayer("Character"), true);
        for (int i = 0; i < AttackObj.GetComponent<Unit>()._attackTargetObjs.Count; i++)
        {
            for (int j = 0; j < AttackObj.GetComponent<Unit>()._attackTargetObjs[i].Count; j++)
            {
                AttackObj.GetComponent<Unit>()._attackTargetObjs[i][j].gameObject.SetLayer(LayerMask.NameToLayer("Character"), true);
            }
        }
    }

    /// <summary>
    /// 全てのキャラのレイヤーをキャラにする
    /// </summary>
    /// <param name="isOn"></param>
    public void AllUnitLayerChange(bool isOn = true)
    {
        // True puts every unit in both lists on "Character", and false puts them on
        // "CharacterHide". ResetUnitAttackPhase uses the true form to undo the two targeting
        // helpers above.
        if (isOn)
        {
            foreach (var pL in PlayersList)
            {
                pL.gameObject.SetLayer(LayerMask.NameToLayer("Character"), true);
            }
            foreach (var eL in EnemysList)
            {
                eL.gameObject.SetLayer(LayerMask.NameToLayer("Character"), true);
            }
        }
        else
        {
            foreach (var pL in PlayersList)
            {
                pL.gameObject.SetLayer(LayerMask.NameToLayer("CharacterHide"), true);
            }
            foreach (var eL in EnemysList)
            {
                eL.gameObject.SetLayer(LayerMask.NameToLayer("CharacterHide"), true);
            }
        }
    }

    /// <summary>
    /// 合体時のプレイヤーのレイヤー変更処理
    /// </summary>
    /// <param name="obj">対象物</param>
    /// <param name="isOn">オンか</param>
    public void PlayerUnitLayerChangeForCombine(GameObject obj, bool isOn = false)
    {
        // True puts obj back on "Character". False hides obj, then restores only its direct
        // children tagged "PlayerUnit", since iterating a Transform yields its immediate children.
        if (isOn)
        {
            obj.SetLayer(LayerMask.NameToLayer("Character"), true);
        }
        else
        {
            obj.SetLayer(LayerMask.NameToLayer("CharacterHide"), true);
            foreach (Transform item in obj.transform)
            {
                if (item.CompareTag("PlayerUnit"))
                {
                    item.gameObject.SetLayer(LayerMask.NameToLayer("Character"), true);
                }
            }
        }


    }

    /// <summary>
    /// 選択している敵を残して敵を半透明にする
    /// </summary>
    /// <param name="NonDisableEnemy"></param>
    public void DisableEnemyUnit(GameObject NonDisableEnemy)
    {
        // Every enemy except NonDisableEnemy loses its HP bar and has the MeshRenderer on
        // "UnitSkeletonAnimation" disabled. EnableAllUnit or EnableEnemyAllUnit turns both back
        // on.
        for (int i = 0; i < EnemysList.Count; i++)
        {
            if (EnemysList[i] != NonDisableEnemy)
            {
                EnemysList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(false);
                EnemysList[i].transform.FindChild("UnitSkeletonAnimation").GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }


    /// <summary>
    /// 敵キャラを全て半透明を解除する
    /// </summary>
    public void EnableAllUnit()
    {
        // Re-enables the HP bar and skeleton renderer of every player and then every enemy,
        // whatever state they were left in.
        for (int i = 0; i < PlayersList.Count; i++)
        {
            PlayersList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(true);
            PlayersList[i].transform.FindChild("UnitSkeletonAnimation").GetComponent<MeshRenderer>().enabled = true;
        }
        for (int i = 0; i < EnemysList.Count; i++)
        {
            EnemysList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(true);
            EnemysList[i].transform.FindChild("UnitSkeletonAnimation").GetComponent<MeshRenderer>().enabled = true;
        }
    }

    /// <summary>
    /// 敵キャラを半透明を解除する
    /// </summary>
    public void EnableEnemyAllUnit()
    {
        // Same restore as EnableAllUnit, limited to enemies.
        for (int i = 0; i < EnemysList.Count; i++)
        {
            EnemysList[i].transform.FindChild("Canvas/Status").gameObject.SetActive(true);
            EnemysList[i].transform.FindChild("UnitSkeletonAnimation").GetComponent<MeshRenderer>().enabled = true;
        }
    }

    /// <summary>
    /// Condition持ちを初期化処理
    /// </summary>
    /// <param name="isEnemy"></param>
    private void ConditionAnimationCheck(bool isEnemy = false)
    {
        // True replays StartConditionAnimation for each condition of each enemy; false does the
        // same for players. Each listed unit needs a UnitCondition component, and units with an
        // empty UnitConditionParams are passed over.
        if (isEnemy)
        {
            foreach (var eEnemy in EnemysList)
            {
                if (eEnemy.GetComponent<UnitCondition>().UnitConditionParams.Count != 0)
                {
                    foreach (var Con in eEnemy.GetComponent<UnitCondition>().UnitConditionParams)
                    {
                        eEnemy.GetComponent<UnitCondition>().StartConditionAnimation(Con);
                    }
                }
            }
        }
        else
        {
            foreach (var ePlayer in PlayersList)
            {
                if (ePlayer.GetComponent<UnitCondition>().UnitConditionParams.Count != 0)
                {
                    foreach (var Con in ePlayer.GetComponent<UnitCondition>().UnitConditionParams)
                    {
                        ePlayer.GetComponent<UnitCondition>().StartConditionAnimation(Con);
                    }
                }
            }
        }

    }

    /// <summary>
    /// 各ユニットへスキル効果を反映
    /// </summary>
    public void SetUnitsParam()
    {
        // Runs two passes: first players with enemies as the opposing side, then enemies with
        // players as the opposing side.
        for (int index = 0; index < 2; index++)
        {
            List<GameObject> self;
            List<GameObject> side;
            if (index == 0)
            {
                self = PlayersList;
                side = EnemysList;
            }
            else
            {
                self = EnemysList;
                side = PlayersList;
            }

            foreach (var puli in self)
            {

                Unit PuliUnit = puli.GetComponent<Unit>();

                // Regene and pinch-regene conditions from the unit's skills are added to its
                // UnitCondition and their animation starts on every call of this method.
                foreach (var conditionParam in PuliUnit.GetRegeneCondition())
                {
                    PuliUnit.GetComponent<UnitCondition>().AddCondition(conditionParam);
                    PuliUnit.GetComponent<UnitCondition>().StartConditionAnimation(conditionParam);
                }
                foreach (var conditionParam in PuliUnit.GetPinchRegeneCondition())
                {
                    PuliUnit.GetComponent<UnitCondition>().AddCondition(conditionParam);
                    PuliUnit.GetComponent<UnitCondition>().StartConditionAnimation(conditionParam);
                }

                // Each total starts from the unit's own Fr_Single bonuses.
                int atkUp = PuliUnit.GetBaseAtkUpPow(Skill_Base.eTargetType.Fr_Single);
                int defUp = PuliUnit.GetBaseDefUpPow(Skill_Base.eTargetType.Fr_Single);
                int speedUp = PuliUnit.GetBaseSpdUpPow(Skill_Base.eTargetType.Fr_Single);
                int vitUp = PuliUnit.GetBaseVitUpPow(Skill_Base.eTargetType.Fr_Single);
                int overHealUp = PuliUnit.GetOverHealPow(Skill_Base.eTargetType.Fr_Single);

                int burnResist = PuliUnit.GetBaseRgstBurnPow(Skill_Base.eTargetType.Fr_Single);
                int freezeResist = PuliUnit.GetBaseRgstFreezePow(Skill_Base.eTargetType.Fr_Single);
                int stanResist = PuliUnit.GetBaseRgstStunPow(Skill_Base.eTargetType.Fr_Single);
                int curseResist = PuliUnit.GetBaseRgstCursePow(Skill_Base.eTargetType.Fr_Single);
                int debufResist = PuliUnit.GetBaseRgstDebufPow(Skill_Base.eTargetType.Fr_Single);

                // Adds the Fr_Group bonuses of every unit on the same side, the unit itself
                // included; there is no isDead check, so fallen allies still contribute.
                for (var i = 0; i < self.Count; ++i)
                {
                    var m_Unit = self[i].GetComponent<Unit>();

                    atkUp += m_Unit.GetBaseAtkUpPow(Skill_Base.eTargetType.Fr_Group);
                    defUp += m_Unit.GetBaseDefUpPow(Skill_Base.eTargetType.Fr_Group);
                    speedUp += m_Unit.GetBaseSpdUpPow(Skill_Base.eTargetType.Fr_Group);
                    vitUp += m_Unit.GetBaseVitUpPow(Skill_Base.eTargetType.Fr_Group);
                    overHealUp += m_Unit.GetOverHealPow(Skill_Base.eTargetType.Fr_Group);

                    burnResist += m_Unit.GetBaseRgstBurnPow(Skill_Base.eTargetType.Fr_Group);
                    freezeResist += m_Unit.GetBaseRgstFreezePow(Skill_Base.eTargetType.Fr_Group);
                    stanResist += m_Unit.GetBaseRgstStunPow(Skill_Base.eTargetType.Fr_Group);
                    curseResist += m_Unit.GetBaseRgstCursePow(Skill_Base.eTargetType.Fr_Group);
                    debufResist += m_Unit.GetBaseRgstDebufPow(Skill_Base.eTargetType.Fr_Group);
                }
                // Adds the En_All bonuses of every unit on the opposing side, again without
                // checking isDead.
                foreach (var sd in side)
                {
                    var m_Unit = sd.GetComponent<Unit>();
                    atkUp += m_Unit.GetBaseAtkUpPow(Skill_Base.eTargetType.En_All);
                    defUp += m_Unit.GetBaseDefUpPow(Skill_Base.eTargetType.En_All);
                    speedUp += m_Unit.GetBaseSpdUpPow(Skill_Base.eTargetType.En_All);
                    vitUp += m_Unit.GetBaseVitUpPow(Skill_Base.eTargetType.En_All);
                    overHealUp += m_Unit.GetOverHealPow(Skill_Base.eTargetType.En_All);

                    burnResist += m_Unit.GetBaseRgstBurnPow(Skill_Base.eTargetType.En_All);
                    freezeResist += m_Unit.GetBaseRgstFreezePow(Skill_Base.eTargetType.En_All);
                    stanResist += m_Unit.GetBaseRgstStunPow(Skill_Base.eTargetType.En_All);
                    curseResist += m_Unit.GetBaseRgstCursePow(Skill_Base.eTargetType.En_All);
                    debufResist += m_Unit.GetBaseRgstDebufPow(Skill_Base.eTargetType.En_All);
                }

                // Scales default stats by percentage. For example, DefaultParam.AtkPower 250 with
                // atkUp 30 gives 250 * 130 / 100 = 325, and a total of -100 brings the stat to 0.
                // RAtkPower shares atkUp.
                PuliUnit.Param.AtkPower = PuliUnit.DefaultParam.AtkPower * (atkUp + 100) / 100;
                PuliUnit.Param.RAtkPower = PuliUnit.DefaultParam.RAtkPower * (atkUp + 100) / 100;
                PuliUnit.Param.Defense = PuliUnit.DefaultParam.Defense * (defUp + 100) / 100;
                PuliUnit.Param.MAXHP = PuliUnit.DefaultParam.MAXHP * (vitUp + 100) / 100;
                // HP is refilled to the new MAXHP only while NowWave is 0 or below; later waves
                // keep the current HP even when MAXHP changes.
                if (NowWave <= 0)
                {
                    PuliUnit.Param.HP = PuliUnit.Param.MAXHP;
                }
                PuliUnit.Param.Speed = PuliUnit.DefaultParam.Speed * (speedUp + 100) / 100;
                // OverHeal is a percentage of the already scaled MAXHP: MAXHP 1000 with overHealUp
                // 20 gives 200.
                PuliUnit.Param.OverHeal = PuliUnit.Param.MAXHP * overHealUp / 100;

                // Resistances are flat additions to the defaults, not percentages: a default of 10
                // with a total of 15 gives 25.
                PuliUnit.Param.RegistBurn = PuliUnit.DefaultParam.RegistBurn + burnResist;
                PuliUnit.Param.RegistFreeze = PuliUnit.DefaultParam.RegistFreeze + freezeResist;
                PuliUnit.Param.RegistStun = PuliUnit.DefaultParam.RegistStun + stanResist;
                PuliUnit.Param.RegistCurse = PuliUnit.DefaultParam.RegistCurse + curseResist;
                PuliUnit.Param.ResistDebuff = PuliUnit.DefaultParam.ResistDebuff + debufResist;
            }
        }
    }

    /// <summary>
    /// ★評価の条件に達しているかを確認する
    /// </summary>
    public bool IsAchieveStar (int idx)
    {
        // When GetArriveUnitNum is 0 or below, no star is granted regardless of idx.
        if (GetArriveUnitNum() <= 0)
        {
            return false;
        }

        switch (idx)
        {
            // ★その１： 敵の全滅
            case 0:
                // For star 0, every value of ExtraQuestTypeId passes except 3, which depends on
                // IsDefeatAllEnemy.
                if (GetBattleData().ExtraQuestTypeId == 1) // 緊急クエスト(敵から攻撃を受けた回数)
                {
                    return true;
                }

                if (GetBattleData().ExtraQuestTypeId == 2) // 緊急クエスト(プレイヤーの攻撃回数)
                {
                    return true;
                }

                if (GetBattleData().ExtraQuestTypeId == 3) // 緊急クエスト(WAVE10終了時に敵が全滅しているか)
                {
                    return IsDefeatAllEnemy();
                }

                return true;
            // ★その２： 脱落者２名以内(控え要員は脱落者の数に入らない)
            case 1:
                // Counts players at HP 0 or below across PlayersList and fails on the third, so
                // two fallen players still pass.
                int deathCounter = 0;
                foreach (var player in PlayersList)
                {
                    if (player.GetComponent<Unit>().Param.HP <= 0)
                    {
                        ++deathCounter;
                        if (deathCounter > 2)
                        {
                            return false;
                        }
                    }
                }
                return true;
            // ★その３ ：脱落者ゼロ(控え要員は脱落者の数に入らない)
            case 2:
                // A single player at HP 0 or below fails this star.
                foreach (var player in PlayersList)
                {
                    if (player.GetComponent<Unit>().Param.HP <= 0)
                    {
                        return false;
                    }
                }
                return true;
        }

        // An idx outside 0 to 2 always returns false.
        return false;
    }
}
