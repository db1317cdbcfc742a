/*
 * Photon RPC handlers and phase-transition helpers for the battle. They keep every client's turn
 * queue, HP, cut-ins and error state in step. Units travel over the network as integer positions
 * in PlayersList, EnemysList and UnitAttackDatas, so every client must hold those lists in the
 * same order. InsertAttackUnitToAll appends to the shared AttackUnit queue. SetAttackUnitDataToAll
 * and SetAttackEndUnitDataToAll read the queue's head to pick PlayerAttackSelectPhase,
 * EnemyAttackSelectPhase or, once it is empty, BattlePhase. The To* methods move _state through
 * the battle's ending: result API, finish cut-ins, scene change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using DeckCellIndex = DataDeck.DeckCellIndex;

public partial class BattleManager : MonoBehaviour
{
    /// <summary>
    /// The combo count comes from the caller, and SetCunInCombineData's return is ignored. Unlike
    /// SendStartCombineAttackToAll, this schedules no StartHeroCombineAttack and does not reset the
    /// transform gauge.
    /// </summary>
    [PunRPC]
    public void StartCombineAttackSecoundToAll(int CombineAttackCount)
    {
        //コンバインはバトル中で一番早いので最初のフェイズを強制的にする
        ChangeStatePhase(State.CombineCutInPhase);//stateにしたら最初のステートから始まる
        //多重コンボとして演出が揃う人間がいくら存在するかを数える
        SetCunInCombineData();

        //カットインの時呼ばれる
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_018_s, LanritecSndGroup.eSubGroup.Non);
        //多重コンボ数で一度処理を振り分ける
        switch (CombineAttackCount)
        {
            // A count of 1 only gets the phase change and sound effect; no multi-person cut-in is
            // started.
            case 1:
                break;
            case 2:
                //一瞬で黒セピア
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().StartTwoPersonCutIn();
                break;
            case 3:
                //一瞬で黒セピア
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().TwoPersonCutIn.SetActive(false);
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().StartThreePersonCutIn();
                break;
            case 4:
                //一瞬で黒セピア
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().ThreePersonCutIn.SetActive(false);
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().StartFourPersonCutIn();
                break;
            // Any count outside 1 to 4 starts no cut-in, but the phase change and sound effect
            // above have already happened.
            default:
                break;
        }
    }

    /// <summary>
    /// コンバインアタックの開始を全員に通達する
    /// </summary>
    [PunRPC]
    public void SendStartCombineAttackToAll()
    {
        ChangeStatePhase(State.CombineCutInPhase);//stateにしたら最初のステートから始まる
        // The count is taken from this client's own SetCunInCombineData result, not from an
        // argument.
        int CombineAttackCount = this.SetCunInCombineData();//多重コンボとして演出が揃う人間がいくら存在するかを数える

        //カットインの時呼ばれる
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_018_s, LanritecSndGroup.eSubGroup.Non);
        //多重コンボ数で一度処理を振り分ける
        switch (CombineAttackCount)
        {
            case 1:
                break;
            case 2:
                //一瞬で黒セピア
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().StartTwoPersonCutIn();
                break;
            case 3:
                //瞬間にすりかえ
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().TwoPersonCutIn.SetActive(false);
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().StartThreePersonCutIn();
                break;
            case 4:
                //瞬間にすりかえ
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().ThreePersonCutIn.SetActive(false);
                (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().StartFourPersonCutIn();
                break;
            default:
                break;
        }
        // After a 2-second delay the cut-ins are destroyed through the object tagged
        // CombineController, and then the hero combine attack starts.
        StartCoroutine(LanritecUtil.Instance.DelayAction(2f, () =>
        {
            GameObject.FindWithTag("CombineController").GetComponent<CombineManager>().DestractAllCutIn();
            this.StartHeroCombineAttack();
        }));

        // Runs straight away, before the 2-second delayed action fires, not after the combine
        // attack.
        ResetTransformGauge();
    }

    [PunRPC]
    public void StartCountDownCombineTime()
    {
    }

    /// <summary>
    /// コンバインアタック(メイン演出中も止まらないヤツ)を実行させるよ
    /// </summary>
    [PunRPC]
    public void StartCombineAttackToAll()
    {
        //迷わず演出を消してしまう
        (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.GetComponent<CombineManager>().DestractAllCutIn();
        (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.SetActive(false);
        // Starts the attack at once, after destroying the cut-ins and disabling the combine
        // camera, with none of the delay SendStartCombineAttackToAll uses.
        this.StartHeroCombineAttack();
    }


    /// <summary>
    /// isEnemy chooses whether AddAttackUnitIndex is a position in PlayersList or in EnemysList.
    /// </summary>
    [PunRPC]
    public void InsertAttackUnitToAll(int AddAttackUnitIndex, bool isEnemy)
    {
        // Every exception is swallowed. The type test only picks an early return, and the method
        // ends on both paths since nothing follows the catch.
        try
        {
            Unit tmpUnit;
            if (!isEnemy)
            {
                tmpUnit = this.PlayersList[AddAttackUnitIndex].GetComponent<Unit>();
            }
            else
            {
                tmpUnit = this.EnemysList[AddAttackUnitIndex].GetComponent<Unit>();
            }
            // The unit is appended, so it acts after every unit already queued. Nothing stops the
            // same unit being added twice.
            AttackUnit.Add(tmpUnit);
        }
        catch (Exception ex)
        {
            if ((
              (ex is NullReferenceException) || (ex is ArgumentException)))
            {
                return;
            }
        }
    }
    /// <summary>
    /// ゲストに接続直後("b"ボタン経由ではなく)の情報を与える場合はこっちを使えばよいよ.
    /// </summary>
    /// <param name="AddAttackUnitIndex"></param>
    /// <param name="isEnemy"></param>
    /// <param name="UnitTimeLines"></param>
    [PunRPC]
    public void SetAttackUnitDataToAll(int AddAttackUnitIndex, bool isEnemy, float[] UnitTimeLines)
    {
        // There is no try block here, so an index outside the chosen list throws to the caller.
        Unit tmpUnit;
        //引数によって敵か自分のユニットを現在選択しているか振り分けて次ステートに変えていく
        if (!isEnemy)
        {
            tmpUnit = this.PlayersList[AddAttackUnitIndex].GetComponent<Unit>();
        }
        else
        {
            tmpUnit = this.EnemysList[AddAttackUnitIndex].GetComponent<Unit>();
        }

        //追加ダメージ倒したのを反動でリセット
        p_Con.RemoveTotalDamage();

        // The Unit's own isEnemy flag decides this branch, not the isEnemy argument.
        if (!tmpUnit.isEnemy)
        {
            List<GameObject> pList = GetMyUnit();
            // tf is true only when this client owns the unit, meaning it is in GetMyUnit. Only
            // then are the attack button and the no-input countdown set up. The turn circle, voice
            // and turn effect below play on every client.
            bool tf = false;
            for (int i = 0; i < pList.Count; i++)
            {
                if (tmpUnit.gameObject == pList[i])
                {
                    tf = true;
                    break;
                }
            }
            if (tf)
            {
                p_Con.SetAttackButton(PlayerController.eAttackButtonState.Enable, true);
                if (NoAttackInputCountDownCorutine != null)
                {
                    // The earlier countdown is stopped first, so at most one
                    // NoAttackInputCountDown runs on this client.
                    StopCoroutine(NoAttackInputCountDownCorutine);
                }
                NoAttackInputCountDownCorutine = NoAttackInputCountDown();
                StartCoroutine(NoAttackInputCountDownCorutine);
            }
            tmpUnit.TurnCirecle.SetActive(true);
            VoiceController.Instance.PlayVoice(tmpUnit.GetComponent<Unit>().Param.UnitMID, VoiceController.eVoiceCategory.Turn);
            GameObject tmpTurnEff = (GameObject)Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_trunPrefab"), this.transform.position, Quaternion.identity);
            tmpTurnEff.GetComponent<TurnEffectScript>().SetUp(tmpUnit._atkPosIconInstance, tmpUnit.gameObject);
            // The selected unit gets 0 and true. The loop below passes each unit's countdown value
            // and false.
            tmpUnit.SetPosIconObj(0.0f, true);
        }
        else
        {
            tmpUnit.SetPosIconObj(0.0f, true);
        }

        //データをセットし直した上それを同時に送信する
        for (int i = 0; i < this.UnitAttackDatas.Count; i++)
        {
            // UnitTimeLines is matched to UnitAttackDatas by position. An array shorter than
            // UnitAttackDatas.Count throws IndexOutOfRangeException, and later entries are
            // ignored.
            this.UnitAttackDatas[i].CountDownNum = UnitTimeLines[i];
        }
        //全ユニットのアイコン位置をリセットする
        for (int i = 0; i < this.UnitAttackDatas.Count; i++)
        {
            //gest
            this.UnitAttackDatas[i].Unit.SetPosIconObj(this.UnitAttackDatas[i].CountDownNum, false);
        }

        // The next phase follows the queue head, not the unit in the arguments. If AttackUnit
        // holds [enemy, player] and a player index is passed, the phase becomes
        // EnemyAttackSelectPhase.
        if (AttackUnit.Count != 0)
        {
            if (!AttackUnit[0].isEnemy)
            {
                // An auto unit skips the selection phase. PlayerAttackStartDataSetHost gets its
                // player index, and the return also skips SetActiveUnit.
                if (AttackUnit[0].isAutoUnit)
                {
                    PlayerAttackStartDataSetHost(GetPlayerIndex(AttackUnit[0].gameObject), 0, true);
                    return;
                }
                ChangeStatePhase(State.PlayerAttackSelectPhase);
                p_Con.CheckTransformButtonMode();
                // 1000 is the value SendEnemySPChargeData writes to _spCont when it marks a unit
                // SP-ready. Reaching it here sets the same ready flag and UI.
                if (AttackUnit[0]._spCont >= 1000)
                {
                    AttackUnit[0].SpOkFlg = true;
                    p_Con.SetCharaSpReady(AttackUnit[0].gameObject, true);
                }
            }
            else
            {
                ChangeStatePhase(State.EnemyAttackSelectPhase);
            }
            p_Con.SetActiveUnit(AttackUnit[0].gameObject);
        }
        else
        {
            // An empty queue sends the battle back to BattlePhase, and no unit is made active.
            this.ChangeStatePhase(State.BattlePhase);
        }
    }


    [PunRPC]
    public void SetAttackEndUnitDataToAll()
    {
        //次行動ゲージを全員 カウンター減らして上げる
        foreach (var t in this.UnitAttackDatas)
        {
            // Units that are null, including Unity objects already destroyed, are skipped so
            // DamageAllEnd is only called on live units.
            if (t.Unit == null)
            {
                continue;
            }
            t.Unit.DamageAllEnd();
        }
        if (AttackUnit.Count != 0)
        {
            // AttackCount is the number of actions the head has left. At 1 the unit finishes:
            // countdown started, AttackAllEnd, AttackCount restored from DefaultParam, removed
            // from the queue. For example, AttackCount 3 keeps the head for two calls (3 to 2, 2
            // to 1), and the third call removes it.
            if (AttackUnit[0].GetComponent<Unit>().Param.AttackCount == 1)
            {
                StartAttackCountDown(AttackUnit[0]);
                AttackUnit[0].AttackAllEnd();
                AttackUnit[0].GetComponent<Unit>().Param.AttackCount = AttackUnit[0].GetComponent<Unit>().DefaultParam.AttackCount;
                AttackUnit.RemoveAt(0);
            }
            else
            {
                // A count of 0 or below becomes negative here and is then raised back to 1. The
                // unit stays at the head until the next call.
                AttackUnit[0].GetComponent<Unit>().Param.AttackCount = AttackUnit[0].GetComponent<Unit>().Param.AttackCount - 1;
                if (AttackUnit[0].GetComponent<Unit>().Param.AttackCount <= 1)
                {
                    AttackUnit[0].GetComponent<Unit>().Param.AttackCount = 1;
                }
            }
        }

        // Empty after any removal above: back to BattlePhase, and the active unit is cleared with
        // null.
        if (AttackUnit.Count == 0)
        {
            this.ChangeStatePhase(State.BattlePhase);
            p_Con.SetActiveUnit(null);
        }
        else
        {
            //追加ダメージ倒したのを反射でリセット
            p_Con.RemoveTotalDamage();

            if (!AttackUnit[0].isEnemy)
            {
                // An auto-controlled head is started through PlayerAttackStartDataSetHost straight
                // away, with the same early return as in SetAttackUnitDataToAll.
                if (AttackUnit[0].isAutoUnit)
                {
                    int tmpIndex = GetPlayerIndex(AttackUnit[0].gameObject);
                    PlayerAttackStartDataSetHost(tmpIndex, 0, true);
                    return;
                }
                ChangeStatePhase(State.PlayerAttackSelectPhase);
                List<GameObject> pList = GetMyUnit();
                bool tf = false;
                for (int i = 0; i < pList.Count; i++)
                {
                    if (AttackUnit[0].gameObject == pList[i])
                    {
                        tf = true;
                        break;
                    }
                }
                // The attack button, transform-button check and no-input countdown are only set up
                // on the client that owns the head unit.
                if (tf)
                {
                    p_Con.SetAttackButton(PlayerController.eAttackButtonState.Enable, true);
                    p_Con.CheckTransformButtonMode();
                    GameObject tmpTurnEff = (GameObject)Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_trunPrefab"), this.transform.position, Quaternion.identity);
                    tmpTurnEff.GetComponent<TurnEffectScript>().SetUp(AttackUnit[0]._atkPosIconInstance, AttackUnit[0].gameObject);
                    p_Con.SetAttackButton(PlayerController.eAttackButtonState.Enable, true);
                    if (NoAttackInputCountDownCorutine != null)
                    {
                        StopCoroutine(NoAttackInputCountDownCorutine);
                    }
                    NoAttackInputCountDownCorutine = NoAttackInputCountDown();
                    StartCoroutine(NoAttackInputCountDownCorutine);
                }
                // The turn circle, voice and turn effect below run on every client, owner or not.
                AttackUnit[0].TurnCirecle.SetActive(true);
                VoiceController.Instance.PlayVoice(AttackUnit[0].Param.UnitMID, VoiceController.eVoiceCategory.Turn);
                GameObject tmpTurn = (GameObject)Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_trunPrefab"), this.transform.position, Quaternion.identity);
                tmpTurn.GetComponent<TurnEffectScript>().SetUp(AttackUnit[0]._atkPosIconInstance, AttackUnit[0].gameObject);

                AttackUnit[0].SetPosIconObj(0f, true);
            }
            else
            {
                ChangeStatePhase(State.EnemyAttackSelectPhase);
            }
            // Unity's overloaded == treats a destroyed Unit as null, so a head destroyed during
            // the calls above stops here before SetActiveUnit.
            if (AttackUnit[0] == null)
            {
                return;
            }
            p_Con.SetActiveUnit(AttackUnit[0].gameObject);
        }
    }


    /// <summary>
    /// EnemyIndex is a position in EnemysList, and the same swallow-all exception handling as
    /// InsertAttackUnitToAll applies.
    /// </summary>
    [PunRPC]
    public void SendEnemySPChargeData(int EnemyIndex)
    {
        try
        {
            Unit tmpEnemy = this.EnemysList[EnemyIndex].GetComponent<Unit>();
            tmpEnemy.SpOkFlg = true;
            // This matches the >= 1000 check that SetAttackUnitDataToAll uses to mark a unit
            // SP-ready.
            tmpEnemy._spCont = 1000;
            p_Con.SetCharaSpReady(tmpEnemy.gameObject, true);
            // Called after SpOkFlg and _spCont are set, so any read of them inside sees the
            // charged state.
            this.SetUnitNextAttackDetail(tmpEnemy);
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_007, LanritecSndGroup.eSubGroup.Non);
        }
        catch (Exception ex)
        {
            if ((
              (ex is NullReferenceException) || (ex is ArgumentException)))
            {
                return;
            }
        }
    }

    /// <summary>
    /// 指定した状態をUnitから削除させる
    /// </summary>
    /// <param name="UnitIndex"></param>
    /// <param name="isEnemy"></param>
    /// <param name="RemoveConditionIndex"></param>
    [PunRPC]
    public void SendUnitConditionRemoveData(int UnitIndex, bool isEnemy, int RemoveConditionIndex)
    {
        // RemoveConditionIndex is a position in the unit's UnitConditionParams.
        // StartRemoveCondition runs before RemoveCondition on the same entry, which is looked up
        // again for each call.
        try
        {
            if (!isEnemy)
            {
                PlayersList[UnitIndex].GetComponent<UnitCondition>().StartRemoveCondition(PlayersList[UnitIndex].GetComponent<UnitCondition>().UnitConditionParams[RemoveConditionIndex]);
                PlayersList[UnitIndex].GetComponent<UnitCondition>().RemoveCondition(PlayersList[UnitIndex].GetComponent<UnitCondition>().UnitConditionParams[RemoveConditionIndex]);
            }
            else
            {
                EnemysList[UnitIndex].GetComponent<UnitCondition>().StartRemoveCondition(EnemysList[UnitIndex].GetComponent<UnitCondition>().UnitConditionParams[RemoveConditionIndex]);
                EnemysList[UnitIndex].GetComponent<UnitCondition>().RemoveCondition(EnemysList[UnitIndex].GetComponent<UnitCondition>().UnitConditionParams[RemoveConditionIndex]);
            }
        }
        catch (Exception ex)
        {
            if ((
               (ex is NullReferenceException) || (ex is ArgumentException)))
            {
                return;
            }
        }
    }

    [PunRPC]
    public void SendUnitAutoMode(int PlayerIndex)
    {
        // Only sets the flag. Auto play takes effect when this unit next reaches the head of
        // AttackUnit in the turn methods above.
        this.PlayersList[PlayerIndex].GetComponent<Unit>().isAutoUnit = true;
    }
    [PunRPC]
    public void SendEnableTimingUI()
    {
        // Works on the unit PlayerController holds as active, which the turn methods above set
        // with SetActiveUnit.
        p_Con.DisableRushGauge(p_Con.GetActiveUnit().GetComponent<Unit>(), false);
    }

    /// <summary>
    /// バトルデータを更新し同じものをバトルフェイズにして送る
    /// </summary>
    /// <param name="PlayersHP"></param>
    /// <param name="EnemysHP"></param>
    /// <param name="AttackType"></param>
    [PunRPC]
    public void SyncBattleData(int[] PlayersHP, int[] EnemysHP, int AttackType = 0, float TransformGauge = 0, bool isEnemy = false)
    {

        // HP arrays are matched to the lists by position and need at least as many entries as each
        // list. Enemy HP is written before player HP.
        for (int i = 0; i < this.EnemysList.Count; i++)
        {
            this.EnemysList[i].GetComponent<Unit>().Param.HP = EnemysHP[i];
        }

        for (int i = 0; i < this.PlayersList.Count; i++)
        {
            this.PlayersList[i].GetComponent<Unit>().Param.HP = PlayersHP[i];
        }

        // A caller that leaves out TransformGauge sets _TransformGauge to its default of 0.
        _TransformGauge = TransformGauge;

        // The int attack type is cast back to Unit_Base.eAttackMoveCategory, so both ends must use
        // the same enum values.
        ResetUnitAttackPhase((Unit_Base.eAttackMoveCategory)AttackType, isEnemy);
    }

    [PunRPC]
    public void SendBattleError()
    {
        // BattleError already sets State.Error. Multiplay is then turned off, and the connecting
        // indicator is closed.
        this.BattleError();
        this.isMultiPlay = false;
        _state = State.Error;
        Loading.FinishConnecting();
    }

    [PunRPC]
    public void SendStopAttack(int AttackPlayerIndex)
    {
        PlayersList[AttackPlayerIndex].GetComponent<Unit>().AttackEnd();
        // The stopped attack is always treated as NormalAttackMove with true when HP is synced and
        // the attack phase is reset.
        UseHostOnlySyncAllHPDataAndResetUnitAttack(Unit_Base.eAttackMoveCategory.NormalAttackMove, true);
    }

    [PunRPC]
    public void SendChangeGameSpeedToGest(float ChangeSpeedTime)
    {
        p_Con.ChangeGameSpeedMultiGest(ChangeSpeedTime);
    }

    public void BattleError()
    {
        // The sound, pause, error window and camera disable happen only when the game is not
        // already paused, so a second call while paused adds no window. _state becomes Error
        // either way.
        if (!LanritecTimeScale.Instance.IsPause())
        {
            LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
            LanritecTimeScale.Instance.Pause();
            UIBattleErrorWindow _errorWindow = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), this._uiBattleErrorWindowPref).GetComponent<UIBattleErrorWindow>();
            //戦闘画面の処理を完全に止める為巡の中に入ってセットする
            (Camera.main.GetComponent<CameraController>().CombineCamera).gameObject.SetActive(false);
        }

        _state = State.Error;

    }



    [PunRPC]
    public void SetTimeLineIConViewID(int[] PhotonViewPlayerID, int[] PhotonViewEnemyID)
    {
        // View IDs are matched to units by list position, players and enemies separately.
        for (int i = 0; i < PlayersList.Count; i++)
        {
            this.PlayersList[i].GetComponent<Unit>().SetPhotonViewIconID(PhotonViewPlayerID[i]);
        }
        for (int i = 0; i < EnemysList.Count; i++)
        {
            this.EnemysList[i].GetComponent<Unit>().SetPhotonViewIconID(PhotonViewEnemyID[i]);
        }
    }

    void ToBattlePhase()
    {
        p_Con.SetEnableUIAllUnit(false);
        foreach (var tmp in EnemysList)
        {
            // Enemies whose UnitMID allows transformation are returned from transformed form with
            // TransformEnd(0.0f) before the phase restarts.
            if (ABLoaderSpineChar.isTransformChangePossible(tmp.GetComponent<Unit>().Param.UnitMID))
            {
                tmp.GetComponent<Unit>().TransformEnd(0.0f);
            }
        }
        ChangeStatePhase(State.PhaseStart);
        TransitionFade.FadeOut(1f);

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_024, LanritecSndGroup.eSubGroup.Non);
    }

    void ToResultApiPhase()
    {
        // Stamina is captured into clear_stamina and all iTween tweens are cleared before
        // SetBattleEnd(false) runs.
        _state = State.ResultApi;
        clear_stamina = DataUserInfo.Data.User.Stamina;
        iTween.tweens.Clear();
        this.isLastEnemy = false;
        SetBattleEnd(false);
    }

    /// <summary>
    /// バトル終了後カメラやユニットのフェイスカットインを動かしバトルエンドに移行させる
    /// </summary>
    void ToFinishPhase()
    {
        // IsAchieveStar(0) chooses between the win and fail paths. NowWave is used 1-based, so it
        // must be at least 1 to index AllBattleData.
        if (IsAchieveStar(0))
        {
            // A stage with bgm_004 in either slot gets bgm_005, one with bgm_007 gets bgm_006, and
            // any other gets bgm_005. bgm_004 is checked first. Enum.Parse ignores case and throws
            // if the name is not in eName.
            if (APIBattleData.AllBattleData[NowWave - 1].StageBGM == "bgm_004" || APIBattleData.AllBattleData[NowWave - 1].StageBGM2 == "bgm_004")
            {
                LanritecSndChannel.Instance.PlayBGM((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_005", true), LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);
            }
            else if (APIBattleData.AllBattleData[NowWave - 1].StageBGM == "bgm_007" || APIBattleData.AllBattleData[NowWave - 1].StageBGM2 == "bgm_007")
            {
                LanritecSndChannel.Instance.PlayBGM((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_006", true), LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);
            }
            else
            {
                LanritecSndChannel.Instance.PlayBGM((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_005", true), LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);
            }

            for (int i = 0; i < PlayersList.Count; i++)
            {
                // Null entries in PlayersList are skipped, so only units still present play the
                // win motion.
                if (PlayersList[i] == null)
                {
                    continue;
                }
                PlayersList[i].GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.win, true);
            }

            // The win voice plays only when an active unit exists.
            if (p_Con.GetActiveUnit() != null)
                VoiceController.Instance.PlayVoice(p_Con.GetActiveUnit().GetComponent<Unit>().Param.UnitMID, VoiceController.eVoiceCategory.Win);

            BattleFinishCutIn = (GameObject)Instantiate(Resources.Load(Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlefinish"), Vector3.zero, Quaternion.identity);
            // Parented to the BattleUnitUICamera, then placed at local z 5 with unit scale so it
            // shows in front of that camera.
            BattleFinishCutIn.transform.parent = (Camera.main.GetComponent<CameraController>().BattleUnitUICamera).transform;
            BattleFinishCutIn.transform.localPosition = new Vector3(0, 0, 5);
            BattleFinishCutIn.transform.localScale = new Vector3(1, 1, 1);
            this.EnableAllUnitCanvasUI(false);
        }
        else
        {
            // On failure the BGM group volume is changed before the fail cut-in appears, and
            // bgm_038_1 then replaces the track.
            LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, 0f, -0.5f, false);
            BattleFailedCutIn = (GameObject)Instantiate(Resources.Load(Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlefailed"), Vector3.zero, Quaternion.identity);
            BattleFailedCutIn.transform.parent = (Camera.main.GetComponent<CameraController>().BattleUnitUICamera).transform;
            BattleFailedCutIn.transform.localPosition = new Vector3(0, 0, 5);
            BattleFailedCutIn.transform.localScale = new Vector3(1, 1, 1);
            this.EnableAllUnitCanvasUI(false);
            LanritecSndChannel.Instance.PlayBGM((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_038_1", true), LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);
        }
    }



    void ToInnerJoinPhase()
    {
        // Only hands over to NextPhaseInit through ChangeStatePhase.
        ChangeStatePhase(State.NextPhaseInit);
    }

    public void BigBang()
    {
    }


    static void ToGamePage()
    {
        // Static, so it needs no BattleManager instance. It asks GameManager to return home.
        GameManager.FinishGameState(GameManager.eDicideNextGameState.ToHome);
    }

    void ToChangeScene()
    {
        // UI is disabled before the Result sub-scene loads, and _state becomes GameEnd.
        this.p_Con.SetUIDisable();
        LanritecSceneManager.Instance.LoadSubScene("Result", true, true);
        _state = BattleManager.State.GameEnd;
    }

    void ToGameFinishPhaseEx()
    {
        // Uses StackPop rather than ToHome, then marks the battle GameEnd.
        GameManager.FinishGameState(GameManager.eDicideNextGameState.StackPop);
        _state = BattleManager.State.GameEnd;
    }

    public void BattleReset()
    {
    }

    void DisableAttackButton()
    {
        p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable, false);
    }

    static void ResetTimeScale()
    {
        // Restores normal game speed.
        Time.timeScale = 1f;
    }

    static void PlayButtonSE()
    {
        // Uses the string overload of PlaySE rather than an eName value.
        LanritecSndChannel.Instance.PlaySE("se_ui_bt_030", LanritecSndGroup.eSubGroup.Non);
    }
}
