/*
 * Builds the end-of-battle request and keeps multiplayer clients in step over Photon. SetBattleEnd
 * fills the shared DataCommon.Data.ToBattleEnd record, and BattleEndApiWait sends it before moving
 * on to the result state. In multiplayer, ChangeStatePhase never switches state directly. The host
 * records each slot's requested state in MultiPlayersState, and once every active slot matches
 * UseHostOnlyNextState it broadcasts SendChangeStateToAllRPC, which applies the state on every
 * client. Attack, skill and combine requests are checked on the host against the AttackUnit queue
 * and mirrored to guests by RPC. The host also pushes HP values and the eight seed counters to all
 * clients after attacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class BattleManager : MonoBehaviour
{
    /// <summary>
    /// バトル終了情報設定
    /// </summary>
    private void SetBattleEnd(bool retired = false)
    {

		// Writes into the shared ToBattleEnd object in place, for BattleEndApiWait to send. A
		// retire always gives Retire. Otherwise the battle is a win only when star condition 0 is
		// met, so that first star works as the clear condition.
		DataCommon.Data.ToBattleEnd.quest_id		= APIBattleData.QuestId;

        if (retired) {	//途中終了
            DataCommon.Data.ToBattleEnd.battle_result = Api_09002_BattleEnd.eResult.Retire;	//リタイア
        }
		else if (IsAchieveStar(0)) {
			DataCommon.Data.ToBattleEnd.battle_result = Api_09002_BattleEnd.eResult.Win;	//勝利
		}
		else {
			DataCommon.Data.ToBattleEnd.battle_result = Api_09002_BattleEnd.eResult.Lose;	//敗戦
		}

		//獲得スター数を設定
        DataCommon.Data.ToBattleEnd.star = 0;
        // Stars are counted only when not retired. For example, if conditions 0 and 2 are met,
        // star ends at 2; retiring leaves it at 0 even if conditions were met.
        if (!retired)
        {
            for (int i1 = 0; i1 < 3; i1++)
            {
                if (IsAchieveStar(i1))
                {
                    DataCommon.Data.ToBattleEnd.star++;
                }
            }
        }

        // The list is cleared first so that a second call does not append twice. It then gets one
        // entry per PlayersList object in list order, with the HP stored at this moment, so dead
        // units are included too.
        DataCommon.Data.ToBattleEnd.hp.Clear();
		foreach( GameObject obj in (PlayersList) ) {
			ApiDef.tCharHp hp = new ApiDef.tCharHp(
				t_char_id: obj.GetComponent<Unit>().Param.UnitID,
				hp: obj.GetComponent<Unit>().Param.HP
				);
			DataCommon.Data.ToBattleEnd.hp.Add( hp );
		}

		// endure_count is 0 without communication and is left untouched when RewardEndure is null.
		// Otherwise it is the full reward count while any unit is alive and the player did not
		// retire. After a wipe or a retire it is reduced by BattleEndTypeAttackCntNum and clamped
		// at 0: 5 rewards minus 2 gives 3, and 1 reward minus 2 gives 0.
		if(DataCommon.Data.Common.NotCommApi) {
			DataCommon.Data.ToBattleEnd.endure_count	= 0;
		}
		else if( GetBattleData().RewardEndure != null ) {
			if( GetArriveUnitNum() <= 0 || retired ) {
				DataCommon.Data.ToBattleEnd.endure_count	= Mathf.Max( 0, GetBattleData().RewardEndure.Count - BattleEndTypeAttackCntNum  );
			}
			else {
				DataCommon.Data.ToBattleEnd.endure_count	= GetBattleData().RewardEndure.Count;
			}
			
		}
		// Dropped coins are reported whatever the result.
		DataCommon.Data.ToBattleEnd.damage_coin_num			= TotalDropCoin;
        // Retire and Lose treat boxes the same way. When ExtraQuestTypeId is 0 all three counts
        // are zeroed; otherwise the GetTresure counts are kept. A Win instead uses the GetBoxNum
        // getters.
        if (retired) {	//リタイア
            //ボックス獲得をリセット. エクストラクエストのみ
            if (GetBattleData().ExtraQuestTypeId == 0)
            {
                DataCommon.Data.ToBattleEnd.BoxNum_b = DataCommon.Data.ToBattleEnd.BoxNum_g = DataCommon.Data.ToBattleEnd.BoxNum_w = 0;
            }
            else
            {
                // GetTresure is indexed 1 for black, 2 for gold and 0 for white, so the indexes
                // deliberately do not follow the b/g/w field order.
                DataCommon.Data.ToBattleEnd.BoxNum_b = GetTresure(1);//宝箱数は0が白獲得用、1が黒獲得用、2が金獲得用なので注意
                DataCommon.Data.ToBattleEnd.BoxNum_g = GetTresure(2);
                DataCommon.Data.ToBattleEnd.BoxNum_w = GetTresure(0);
            }
        }
		else if (DataCommon.Data.ToBattleEnd.battle_result == Api_09002_BattleEnd.eResult.Win) { //勝利
			DataCommon.Data.ToBattleEnd.BoxNum_b	= GetBoxNumB();	//獲得宝箱数
			DataCommon.Data.ToBattleEnd.BoxNum_g	= GetBoxNumG();	//獲得宝箱数
			DataCommon.Data.ToBattleEnd.BoxNum_w	= GetBoxNumW();	//獲得宝箱数
            // The achievement unlock for this quest id happens only on a win.
            SingletonMonoBehaviour<GooglePlayManager>.Instance.Unlock(DataCommon.Data.ToBattleEnd.quest_id);
        }else if (DataCommon.Data.ToBattleEnd.battle_result == Api_09002_BattleEnd.eResult.Lose) { //敗北
            //ボックス獲得をリセット. エクストラクエストのみ
            if (GetBattleData().ExtraQuestTypeId != 0)
            {
                DataCommon.Data.ToBattleEnd.BoxNum_b = GetTresure(1);//宝箱数は0が白獲得用、1が黒獲得用、2が金獲得用なので注意
                DataCommon.Data.ToBattleEnd.BoxNum_g = GetTresure(2);
                DataCommon.Data.ToBattleEnd.BoxNum_w = GetTresure(0);
            }
            else
            {
                DataCommon.Data.ToBattleEnd.BoxNum_b = 0;
                DataCommon.Data.ToBattleEnd.BoxNum_g = 0;
                DataCommon.Data.ToBattleEnd.BoxNum_w = 0;
            }
        }

        // room_id is always written so that a single-player end does not carry a room id left over
        // from an earlier multiplayer battle.
        if (isMultiPlay)
        {
            DataCommon.Data.ToBattleEnd.room_id = _roomID;
        }
        else
        {
            DataCommon.Data.ToBattleEnd.room_id = string.Empty;
        }
    }

    
    /// <summary>
    /// The API coroutine runs on GameManager's instance and this coroutine waits for it to finish.
    /// The state moves to ToResult whether or not the call was made.
    /// </summary>
    IEnumerator BattleEndApiWait()
    {
        //通信するか
        if(!DataCommon.Data.Common.NotCommApi) {
            //通信する
            yield return GameManager.Instance.StartCoroutine( BattlePrePost.ApiBattleEnd() );
        }

        _state = State.ToResult;
    }
    
    /// <summary>
    /// After the revival API (skipped when NotCommApi is set), the continue window is closed with
    /// Continue selected and its wait is released. The move to ContinueMode then goes through
    /// ChangeStatePhase, so in multiplayer it waits for the host sync like any other state change.
    /// </summary>
    public IEnumerator BattleRevivalApiWait() {

        //通信するか
        if (!DataCommon.Data.Common.NotCommApi) {
            //通信する
            yield return GameManager.Instance.StartCoroutine( BattlePrePost.ApiBattleRivival() );
        }

            _cWindowIns.Sel = UIContinueWindow.eSelect.Continue;
            _cWindowIns.CloseWindow();
            _cWindowIns.is_wait = false;
            ChangeStatePhase(State.ContinueMode);
    }

    /// <summary>
    /// The parameter shadows the _state field, so only the slot in MultiPlayersState changes and
    /// nothing is synced.
    /// </summary>
    public void SetStateInMultiPlayersState(int index, State _state) {

        MultiPlayersState[index] = _state;


    }

    /// <summary>
    /// Each seed adder advances its counter by one. UseHostOnlySyncAllHPDataAndResetUnitAttack
    /// later broadcasts all counters through InitGestPlayer, so every client ends up with the
    /// host's values.
    /// </summary>
    public void AddRundmDamageSeed()
    {
        RundumDamageSeed++;

    }

    public void AddRundumHealSeed()
    {
        RundumHealSeed++;

    }

    public void AddRundumCriticalSeed()
    {
        RundumCriticalSeed++;

    }

    public void AddRundumEnchantSeed()
    {
        RundumEnchantSeed++;

    }

    public void AddRundumLotUnitSeed()
    {
        RundumLotUnitSeed++;

    }

    public void AddEnemyMotionRundumSeed() {
        RundumEnemyMotionSeed++;

    }

    public void AddEnemyAttackTypeRundumSeed() {
        RundumEnemyAttackTypeSeed++;

    }

    public void AddEnemyAttackTypeAttributeRundumSeed() {
        RundumEnemyAttackTypeAttributeSeed++;

    }

    /// <summary>
    /// Advances the shared enemy id counter by one per call.
    /// </summary>
    public void AddEnemyId() {
        EnemyId++;
    }

    /// <summary>
    /// On the writing side every PlayerSelectEnemyTID entry is sent in order; the reading side
    /// overwrites the same number of entries. Both sides skip ProductionWaitPhaseStart and
    /// PhaseStart, so reads and writes only line up when both clients have the same list length
    /// (set by InitMultiPlayer) and agree on the phase.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {

        if (stream.isWriting) {
            if (state != State.ProductionWaitPhaseStart && state != State.PhaseStart) {
                for (int i = 0; i < PlayerSelectEnemyTID.Count; i++) {
                    //自分用
                    stream.SendNext(PlayerSelectEnemyTID[i]);
                }
            }

        } else {
            if (state != State.ProductionWaitPhaseStart && state != State.PhaseStart) {
                for (int j = 0; j < PlayerSelectEnemyTID.Count; j++) {
                    //自分用
                    PlayerSelectEnemyTID[j] = (int)stream.ReceiveNext();
                }
            }
        }
    }

    /// <summary>
    /// Creates one slot per possible player, each starting at -1. Serialization and
    /// SendChangeTargetToHost index into this list, so it has to exist before they run.
    /// </summary>
    public void InitMultiPlayer() {
        PlayerSelectEnemyTID = new List<int>();
        for (int i = 0; i < Define.MULTI_MAXPLAYER_NUM; i++) {
            PlayerSelectEnemyTID.Add(-1);
        }
    }

    /// <summary>
    /// 誰かが残ってる時
    /// </summary>
    public void BattleInitEndAndHostInit() {

        //全員のバトル開始専用処理を受け取った
        for (int i = 0; i < MultiPlayersState.Count; i++) {
            //全員ログアウト
            if (MultiPlayersState[i] == State.LineDisconnected) {
                //autoサポートユニットを先に生成させる
                PlayersList[i].GetComponent<Unit>().isAutoUnit = true;
                // A slot in LineDisconnected has its unit switched to auto locally, and the slot
                // index is sent to the other clients through SendUnitAutoMode. This relies on
                // PlayersList and MultiPlayersState sharing the same slot order.
                GetComponent<PhotonView>().RPC("SendUnitAutoMode", PhotonTargets.Others, new object[] { i });
            }
        }
    }

    /// <summary>
    /// Re-requests the state this client last asked for in ChangeStatePhase's guest branch.
    /// </summary>
    public void ReInitHostPlayer() {
        ChangeStatePhase(UseGestOnlyBeforeState);
    }

    /// <summary>
    /// Overwrites all eight seed counters at once; an argument left out sets its counter to -1. The
    /// host sends this RPC to All, so the host also reapplies its own values.
    /// </summary>
    [PunRPC]
    public void InitGestPlayer(int DamageSeed = -1, int HealSeed = -1, int CriticalSeed = -1, int EnchantSeed = -1, int LotUnitSeed = -1
        , int EnemyMotionSeed = -1, int EnemyAttackTypeSeed = -1, int EnemyAttackTypeAttributeSeed = -1) {

        RundumDamageSeed = DamageSeed;
        RundumHealSeed = HealSeed;
        RundumCriticalSeed = CriticalSeed;
        RundumEnchantSeed = EnchantSeed;
        RundumLotUnitSeed = LotUnitSeed;
        RundumEnemyMotionSeed = EnemyMotionSeed;
        RundumEnemyAttackTypeSeed = EnemyAttackTypeSeed;
        RundumEnemyAttackTypeAttributeSeed = EnemyAttackTypeAttributeSeed;
    }

    /// <summary>
    /// In multiplayer no client switches straight to _ChangeState. The host parks in
    /// HostPlayerStateEndWait and records its own slot, while a guest reports to the host and parks
    /// in OtherPlayerLoadEndWait. The real switch happens when SendChangeStateToAllRPC arrives.
    /// Single player switches at once.
    /// </summary>
    public void ChangeStatePhase(State _ChangeState, bool isAutoUnitAttack = false) {

        //Hostはステートを送ってHostはステートが変更する

        //Guestはステートを送ってHostからの連絡が来たらステートが変更する

        if (isMultiPlay) {
            if (p_Mgr.GetisMasterClient) {
                _state = State.HostPlayerStateEndWait;
                UseHostOnlyNextState = _ChangeState;
                // MyMultiPosition is 1-based, so position 1 writes slot 0.
                MultiPlayersState[(int)r_Mgr.MyMultiPosition - 1] = _ChangeState;

            } else {
                SendChangeStateToHost(_ChangeState);
                _state = State.OtherPlayerLoadEndWait;
                UseGestOnlyBeforeState = _ChangeState;
            }

            // The fade flag is raised only on the way into PhaseStart and cleared when
            // SendChangeStateToAllRPC applies the state.
            if (_ChangeState == State.PhaseStart && !isFadeInNow) {
                //フェードインするかどうか
                isFadeInNow = true;
            }

        } else {
            _state = _ChangeState;
        }
    }
    
    public void SendChangeStateToHost(State _SendState) {

        // Only the master client gets the 0-based slot and the requested state.
        GetComponent<PhotonView>().RPC("SendChangeStateToHostRPC", PhotonTargets.MasterClient, new object[] { (int)r_Mgr.MyMultiPosition - 1, _SendState });
    }

    /// <summary>
    /// When every active slot matches, the host hides the loading overlay, stops the retry
    /// coroutine and clears its flag. It then broadcasts the next state to All, itself included.
    /// Otherwise the retry coroutine is started once; StartMoreRequestCoroutine stops repeated
    /// calls from restarting it.
    /// </summary>
    void CheckMultiPlayersStateHost() {

        //全員ステートが同じか
        if (CheckGestState()) {
            //もしローディングが出たままだったら消す
            if (SyncLoading.activeSelf) {
                SyncLoading.SetActive(false);
            }

            if (OneMoreRequestSendStateCoroutine != null) {
                StopCoroutine(OneMoreRequestSendStateCoroutine);
            }
            StartMoreRequestCoroutine = false;

            //Host以外も次のステートに移行
            GetComponent<PhotonView>().RPC("SendChangeStateToAllRPC", PhotonTargets.All, new object[] { UseHostOnlyNextState });

        } else {
            if (!StartMoreRequestCoroutine) {
                if (OneMoreRequestSendStateCoroutine != null) {
                    StopCoroutine(OneMoreRequestSendStateCoroutine);
                }

                OneMoreRequestSendStateCoroutine = OneMoreRequestSendState();
                StartCoroutine(OneMoreRequestSendStateCoroutine);
                StartMoreRequestCoroutine = true;
            }
        }
    }

    /// <summary>
    /// A guest only starts the retry loop, once; its state actually changes when the host's
    /// SendChangeStateToAllRPC arrives.
    /// </summary>
    void CheckMultiPlayersStateGest() {

        //同じなら自分だけ処理を飛ばす
        if (!StartMoreRequestCoroutine) {
            if (OneMoreRequestSendStateCoroutine != null) {
                StopCoroutine(OneMoreRequestSendStateCoroutine);
            }

            OneMoreRequestSendStateCoroutine = OneMoreRequestSendState();
            StartCoroutine(OneMoreRequestSendStateCoroutine);
            StartMoreRequestCoroutine = true;
        }
    }

    /// <summary>
    /// Gives the state sync a 120-second budget that only the host spends, in 5-second ticks. The
    /// host starts at 120 and re-requests guest states when the budget reads 115, 110, 100, 90, 60
    /// and 30, so the first re-request comes after 5 seconds. After 24 ticks it reaches 0 and an
    /// error goes out to everyone. Because 120 and 5 are exact in float, the equality checks hit.
    /// On a guest the loop only shows the overlay until its flag is cleared.
    /// </summary>
    IEnumerator OneMoreRequestSendState() {

        TimeOutTime = 120f;

        while (true) {

            yield return new WaitForSeconds(5.0f);

            // The overlay comes back on each tick and is turned off by CheckMultiPlayersStateHost
            // or SendChangeStateToAllRPC.
            SyncLoading.SetActive(true);


            // Clearing StartMoreRequestCoroutine elsewhere ends the loop at its next tick, even if
            // StopCoroutine was not reached.
            if (!StartMoreRequestCoroutine) {
                yield break;
            }

            if (p_Mgr.GetisMasterClient) {
                TimeOutTime -= 5.0f;


                if (TimeOutTime == 115f) {

                    if (p_Mgr.GetisMasterClient) {//Host

                        //Guestにリクエスト
                        GetComponent<PhotonView>().RPC("SendChangeStateToHostRequestRPC", PhotonTargets.Others, new object[] { });
                    }

                    yield return null;
                }

                if (TimeOutTime == 110f) {

                    if (p_Mgr.GetisMasterClient) {//Host

                        //Guestにリクエスト
                        GetComponent<PhotonView>().RPC("SendChangeStateToHostRequestRPC", PhotonTargets.Others, new object[] { });
                    }

                    yield return null;
                }

                if (TimeOutTime == 100f) {

                    if (p_Mgr.GetisMasterClient) {//Host

                        //Guestにリクエスト
                        GetComponent<PhotonView>().RPC("SendChangeStateToHostRequestRPC", PhotonTargets.Others, new object[] { });
                    }

                    yield return null;
                }

                if (TimeOutTime == 90f) {

                    if (p_Mgr.GetisMasterClient) {//Host

                        //Guestにリクエスト
                        GetComponent<PhotonView>().RPC("SendChangeStateToHostRequestRPC", PhotonTargets.Others, new object[] { });
                    }

                    yield return null;
                }

                if (TimeOutTime == 60f) {

                    if (p_Mgr.GetisMasterClient) {//Host

                        //Guestにリクエスト
                        GetComponent<PhotonView>().RPC("SendChangeStateToHostRequestRPC", PhotonTargets.Others, new object[] { });
                    }

                    yield return null;
                }

                if (TimeOutTime == 30f) {

                    if (p_Mgr.GetisMasterClient) {//Host

                        //Guestにリクエスト
                        GetComponent<PhotonView>().RPC("SendChangeStateToHostRequestRPC", PhotonTargets.Others, new object[] { });
                    }

                    yield return null;
                }

                // SendBattleError goes to All, the host included, and the loop ends.
                if (TimeOutTime <= 0f) {
                    //Errorに飛ばす

                    GetComponent<PhotonView>().RPC("SendBattleError", PhotonTargets.All, new object[] { });

                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// The attack is accepted only when both indexes are in range, the unit is alive and first in
    /// the AttackUnit queue, and no combine attack, cut-in or result is running. After that, the
    /// target is set, the no-input countdown is stopped and the state change is requested.
    /// </summary>
    public void PlayerAttackStartDataSetHost(int PlayerIndex, int AttackTargetEnemyIndex, bool isAutoUnitAttack = false) {

        //ターゲットしているユニットが存在しない場合
        if (!IsValidIndex(AttackTargetEnemyIndex, EnemysList.Count) || !IsValidIndex(PlayerIndex, PlayersList.Count)) {
            return;
        }

        Unit playerUnit = PlayersList[PlayerIndex].GetComponent<Unit>();

        if (playerUnit.isDead) {
            return;
        }

        //バトルで予約なし
        if (AttackUnit.Count == 0) {
            return;
        }
        //先頭がこのユニットじゃなかったら
        if (AttackUnit[0] != playerUnit) {
            return;
        }

        //5体目表示中で出せない
        if (isNowCombineAttack || isNowCombineCutIn) {
            return;
        }

        //リザルト中に行動を起こせない
        if (isNowResult) {
            return;
        }

        //ターゲットしているユニットが存在しない場合
        if (!IsValidIndex(AttackTargetEnemyIndex, EnemysList.Count)) {
            return;
        }

        // The target is assigned only after every check has passed, so a rejected request leaves
        // the old target in place.
        playerUnit.GetComponent<Unit>().AttackTargetObj = EnemysList[AttackTargetEnemyIndex];

        // Stopping the countdown keeps NoAttackInputCountDown from firing an automatic attack
        // after a real input.
        if (NoAttackInputCountDownCorutine != null) {
            StopCoroutine(NoAttackInputCountDownCorutine);
        }

        p_Con.InputCountDownLabel.SetActive(false);

        ChangeStatePhase(State.PlayerAttackStartWaitPhase, isAutoUnitAttack);
    }

    /// <summary>
    /// Applies only index checks. The queue, death and combine checks are only in the host version.
    /// </summary>
    public void PlayerAttackStartDataSetGest(int PlayerIndex, int AttackTargetEnemyIndex) {
        if (!IsValidIndex(PlayerIndex, PlayersList.Count) || !IsValidIndex(AttackTargetEnemyIndex, EnemysList.Count)) {
            return;
        }

        Unit playerUnit = PlayersList[PlayerIndex].GetComponent<Unit>();

        playerUnit.GetComponent<Unit>().AttackTargetObj = EnemysList[AttackTargetEnemyIndex];

        ChangeStatePhase(State.PlayerAttackStartWaitPhase, false);
    }

    /// <summary>
    /// Only an Attack-type skill needs a valid enemy index and gets a new target; other skill types
    /// keep whatever AttackTargetObj was already set. The skill index chosen is kept in
    /// MultiPlayerUseSkillIndex.
    /// </summary>
    public void PlayerActiveSkillStartDataSetHost(int PlayerIndex, int AttackTargetEnemyIndex, int SkillIndex = 0) {
        if (!IsValidIndex(PlayerIndex, PlayersList.Count)) {
            return;
        }

        Unit playerUnit = PlayersList[PlayerIndex].GetComponent<Unit>();

        //スキルゲージがMaxじゃなかったら
        p_Con.UseActiveSkill(SkillIndex, true);
        MultiPlayerUseSkillIndex = SkillIndex;

        //攻撃魔法なら
        if (playerUnit.UseActiveSkill.ActionType == Skill_Base.eSkillActionType.Attack) {
            //ターゲットしているユニットが存在しない場合
            if (!IsValidIndex(AttackTargetEnemyIndex, EnemysList.Count)) {
                return;
            }
        }

        //この時点でのそのユニットが生きてるか
        if (playerUnit.isDead) {
            return;
        }

        //バトルで予約がある
        if (AttackUnit.Count == 0) {
            return;
        }

        //先頭がこのユニットじゃなかったら
        if (AttackUnit[0] != playerUnit) {
            return;
        }

        //5体目表示中で出せない
        if (isNowCombineAttack || isNowCombineCutIn) {
            return;
        }

        //リザルト中に行動を起こせない
        if (isNowResult) {
            return;
        }

        //攻撃魔法なら
        if (playerUnit.UseActiveSkill.ActionType == Skill_Base.eSkillActionType.Attack) {
            //ターゲットしているユニットが存在しない場合
            if (!IsValidIndex(AttackTargetEnemyIndex, EnemysList.Count)) {
                return;
            }

            //ターゲットしているユニットが存在する場合
            playerUnit.GetComponent<Unit>().AttackTargetObj = EnemysList[AttackTargetEnemyIndex];
        }

        if (NoAttackInputCountDownCorutine != null) {
            StopCoroutine(NoAttackInputCountDownCorutine);
        }

        p_Con.InputCountDownLabel.SetActive(false);


        ChangeStatePhase(State.PlayerActiveSkillStartWaitPhase);
    }

    /// <summary>
    /// PlayerIndex is 1-based here, unlike the attack methods. The request is dropped if a unit
    /// with the same UnitID is already queued, or if that unit's UnitATKData countdown is not 0. A
    /// unit with no UnitATKData entry passes. The same 1-based index is then forwarded to the
    /// guests.
    /// </summary>
    public void PlayerSPAttackStartDataSetHost(int PlayerIndex) {

        if (!IsValidIndex(PlayerIndex - 1, PlayersList.Count)) {
            return;
        }

        //もう一回出しても無駄
        Unit playerUnit = PlayersList[PlayerIndex - 1].GetComponent<Unit>();
        // Matching is by Param.UnitID, not by object reference.
        foreach (Unit playerUnitInBattleScriptInAttackList in AttackUnit) {
            if (playerUnitInBattleScriptInAttackList.Param.UnitID == playerUnit.Param.UnitID) {
                //もう一回出しても無駄
                return;
            }
        }

        //二回目の連携スキル
        foreach (BattleManager.UnitATKData UnitAttackData in UnitAttackDatas) {
            if (UnitAttackData.Unit.Param.UnitID == playerUnit.Param.UnitID) {
                //まだ時間が経過してない
                if (UnitAttackData.CountDownNum != 0) {
                    return;
                }
            }
        }

        // The unit goes to the end of the queue, behind any attackers already waiting.
        playerUnit.GetComponent<Unit>().isSPReady = true;
        AttackUnit.Add(playerUnit.GetComponent<Unit>());

        GetComponent<PhotonView>().RPC("SendSpecialAttackDataToGest", PhotonTargets.Others, new object[] { PlayerIndex });
    }

    /// <summary>
    /// The guest mirror of the host method takes the same 1-based index but skips the duplicate and
    /// countdown checks.
    /// </summary>
    public void PlayerSpecialAttackStartDataSetGest(int PlayerIndex) {
        if (!IsValidIndex(PlayerIndex - 1, PlayersList.Count)) {
            return;
        }

        Unit playerUnit = PlayersList[PlayerIndex - 1].GetComponent<Unit>();
        playerUnit.isSPReady = true;
        AttackUnit.Add(playerUnit.GetComponent<Unit>());
    }

    //---連携スキルのみ呼ぶ-----
    public void PlayerSpecialAttackStartMulti(bool isRushSpecial, int PlayerIndex) {

        // PlayerIndex is 1-based. SetActiveUnit must run first, because the next lines read the
        // unit back through GetActiveUnit.
        p_Con.SetActiveUnit(PlayersList[PlayerIndex - 1]);

        //ターゲタイムタイムを決めるようにココで設置する
        p_Con.UseSpUnit = p_Con.GetActiveUnit().GetComponent<Unit>();

        //はじめたタイミングでアクティブユニットを決定
        p_Con.OnSpPush(p_Con.GetActiveUnit().GetComponent<Unit>());
        p_Con.GetActiveUnit().GetComponent<Unit>().isComboSpecial = isRushSpecial;
    }

    /// <summary>
    /// Slots in LineDisconnected, HostSubUnit or HostOnly are skipped; every other slot must equal
    /// UseHostOnlyNextState. For example, [PhaseStart, LineDisconnected, PhaseStart] with
    /// PhaseStart pending gives true, and an empty list also gives true.
    /// </summary>
    bool CheckGestState() {

        //ステートが変更できる全員しているか
        for (int i = 0; i < MultiPlayersState.Count; i++) {
            //全員ログアウトならスルー
            if (MultiPlayersState[i] == State.LineDisconnected) {

                continue;
            
                //仲間のサブユニットでの処理ならスルー

            }else if (MultiPlayersState[i] == State.HostSubUnit) {

                continue;

            //nullならスルー
            } else if (MultiPlayersState[i] == State.HostOnly) {


                continue;
            } else {

                //一人でもステートと違うなら
                if (MultiPlayersState[i] != UseHostOnlyNextState) {
                    return false;
                }
            }
        }

        return true;


    }

    /// <summary>
    /// On the host, the result is true only when the active unit is one of this actor's units and
    /// is not an auto unit. A guest makes no auto check but first runs a size check. At position 3
    /// with one unit, 1 &lt; 2 sends it to the error path; at position 2 with one unit, 1 &lt; 1 is
    /// false and it carries on.
    /// </summary>
    public bool isGetActiveUnitisMyUnit() {

        if (p_Mgr.GetisMasterClient) {//Host

            for (int i = 0; i < PlayersList.Count; i++) {
                if (PlayersList[i].GetComponent<Unit>().ActorID == MyActorID && p_Con.GetActiveUnit() == PlayersList[i]) {

                    //自分のアクティブユニットが生きているなかでサポートユニットなら
                    if (PlayersList[i].GetComponent<Unit>().isAutoUnit) {
                        return false;
                    }

                    return true;
                }
            }

            return false;

        } else {//Guest
            //自分のユニットはいるか
            if (PlayersList.Count < (int)r_Mgr.MyMultiPosition - 1 || PlayersList.Count == 0) {
                //Errorに飛ばす
                BattleError();
                // The error path drops multiplay, forces the Error state and ends the connecting
                // display before returning false.
                isMultiPlay = false;
                _state = State.Error;
                Loading.FinishConnecting();
                return false;
            }

            for (int i = 0; i < PlayersList.Count; i++) {
                if (PlayersList[i].GetComponent<Unit>().ActorID == MyActorID && p_Con.GetActiveUnit() == PlayersList[i]) {
                    return true;
                }
            }

            return false;
        }
    }

    //開催の順番は後ろのポジションからだから生きているんだったら大丈夫
    public List<GameObject> GetMyUnit() {
        // The host leaves out auto units, while a guest collects every unit with its ActorID. On
        // the guest error path null is returned instead of an empty list.
        List<GameObject> MyUnits = new List<GameObject>();

        if (p_Mgr.GetisMasterClient) {//Host

            for (int i = 0; i < PlayersList.Count; i++) {
                if (PlayersList[i].GetComponent<Unit>().ActorID == MyActorID) {
                    if (PlayersList[i].GetComponent<Unit>().isAutoUnit) {
                        continue;
                    }

                    MyUnits.Add(PlayersList[i]);
                }
            }

            return MyUnits;

        } else {//Guest
            //自分のユニットはいるか
            if (PlayersList.Count < (int)r_Mgr.MyMultiPosition - 1 || PlayersList.Count == 0) {
                //Errorに飛ばす
                BattleError();
                isMultiPlay = false;
                _state = State.Error;
                Loading.FinishConnecting();
                return null;
            }

            for (int i = 0; i < PlayersList.Count; i++) {

                if (PlayersList[i].GetComponent<Unit>().ActorID == MyActorID) {

                    MyUnits.Add(PlayersList[i]);
                }
            }

            return MyUnits;

        }
    }

    /// <summary>
    /// A linear search by reference. An object not in the list, null included, gives -1.
    /// </summary>
    public int GetEnemyIndex(GameObject EnemyObj) {
        int i = 0;

        for (i = 0; i < EnemysList.Count; i++) {
            if (EnemyObj == EnemysList[i]) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Checks the half-open range from 0 up to count; with count 0 it is false for every index.
    /// </summary>
    private static bool IsValidIndex(int index, int count) {
        return index >= 0 && index < count;
    }

    public int GetPlayerIndex(GameObject PlayerObj) {
        int i = 0;

        for (i = 0; i < PlayersList.Count; i++) {
            if (PlayerObj == PlayersList[i]) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Gives true if any UnitATKData for this object has a countdown at or below 0, and false if
    /// there is no entry for it.
    /// </summary>
    public bool UnitAttackDatasTimeisZero(GameObject UnitObj) {

        foreach (BattleManager.UnitATKData UnitAttackData in UnitAttackDatas) {

            //自分のユニットでないなら次
            if (UnitAttackData.Unit.gameObject != UnitObj) continue;
            float CountDownNum = UnitAttackData.CountDownNum;
            if (CountDownNum <= 0) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts 3 seconds of frame time. When the time runs out only the master client broadcasts
    /// StartCombineAttackToAll; other clients just end the coroutine.
    /// </summary>
    IEnumerator StartCountDownCombineJoinTime() {
        float CountDownTime = 3f;

        while (CountDownTime >= 0f) {
            CountDownTime -= Time.deltaTime;

            if (CountDownTime <= 0f) {

                if (p_Mgr.GetisMasterClient) {
                    GetComponent<PhotonView>().RPC("StartCombineAttackToAll", PhotonTargets.All, new object[] { });
                }

                yield break;
            }

            yield return null;
        }
    }

    //Hostからしか呼んじゃダメ
    public void UseHostOnlySyncAllHPDataAndResetUnitAttack(Unit_Base.eAttackMoveCategory _AttackType, bool isEnemy) {

        // Runs only on the host in multiplayer. HP values go out in PlayersList and EnemysList
        // order, so the receivers index them the same way. The seed broadcast that follows resets
        // every client, the host included, to the host's counters.
        if (isMultiPlay && p_Mgr.GetisMasterClient) {

            int[] PlayersHP = new int[PlayersList.Count];

            for (int i = 0; i < PlayersList.Count; i++) {
                PlayersHP[i] = PlayersList[i].GetComponent<Unit>().Param.HP;
            }

            int[] EnemysHP = new int[EnemysList.Count];

            for (int i = 0; i < EnemysList.Count; i++) {
                EnemysHP[i] = EnemysList[i].GetComponent<Unit>().Param.HP;
            }

            GetComponent<PhotonView>().RPC("SyncBattleData", PhotonTargets.All, new object[] { PlayersHP, EnemysHP, (int)_AttackType, _TransformGauge, isEnemy });
            GetComponent<PhotonView>().RPC("InitGestPlayer", PhotonTargets.All, new object[] { RundumDamageSeed, RundumHealSeed, RundumCriticalSeed, RundumEnchantSeed, RundumLotUnitSeed
                , RundumEnemyMotionSeed, RundumEnemyAttackTypeSeed ,RundumEnemyAttackTypeAttributeSeed});
        }
    }

    /// <summary>
    /// The label first shows 10. Each second it shows the current value, then the value drops by
    /// one, so 10 appears twice. The automatic attack fires when 0 is shown, about 11 seconds after
    /// the start.
    /// </summary>
    IEnumerator NoAttackInputCountDown() {
        InputCountDownTime = 10;

        p_Con.InputCountDownLabel.GetComponent<UILabel>().text = InputCountDownTime.ToString();
        p_Con.InputCountDownLabel.SetActive(true);

        while (true) {
            yield return new WaitForSeconds(1f);

            p_Con.InputCountDownLabel.GetComponent<UILabel>().text = InputCountDownTime.ToString();

            if (InputCountDownTime <= 0) {

                int EnemyIndex = 0;

                //都合よく置いてった？！
                if (AttackTargetObjBT == null) {
                    // With no target chosen, the next enemy from GetNextAttackEnemy is used.
                    AttackTargetObjBT = GetNextAttackEnemy();
                }

                EnemyIndex = GetEnemyIndex(AttackTargetObjBT);
                int AttackUnitIndex = GetPlayerIndex(p_Con.GetActiveUnit());

                // The RPC goes to All, so every client runs the host checks with these indexes. An
                // enemy that is not in the list gives index -1, which those checks reject.
                GetComponent<PhotonView>().RPC("SetAttackDataToHost", PhotonTargets.All, new object[] { AttackUnitIndex, EnemyIndex, false });



                //直接スワイプさせる
                p_Con.SetAttackButton(PlayerController.eAttackButtonState.NowPress, true);

                // The attack button is shown pressed and then set to Disable 0.1 seconds later.
                StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () => {
                    p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable, false);
                } ));


                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_012	, LanritecSndGroup.eSubGroup.Non);

                // The counter and label are reset before the loop ends, so the next start begins
                // from a clean display.
                InputCountDownTime = 10;
                p_Con.InputCountDownLabel.SetActive(false);

                break;

            } else {
                InputCountDownTime--;
            }
        }
    }

    //--------------------------------------- サーバーからの同時送信RPC -----------------------------------------

    [PunRPC]
    public void SendChangeStateToHostRPC(int PlayerNumber, State _SendState) {
        // PlayerNumber is a 0-based slot; an out-of-range slot is ignored.
        if (!IsValidIndex(PlayerNumber, MultiPlayersState.Count)) {
            return;
        }
        MultiPlayersState[PlayerNumber] = _SendState;
    }

    public void SendChangeStateToGuest(int PlayerNumber, State _SendState) {
        // Unlike the RPC version, this local write has no range check.
        MultiPlayersState[PlayerNumber] = _SendState;
    }

    //Guest
    [PunRPC]
    public void SendChangeStateToAllRPC(State _SendState) {

        // Applies the agreed state on every client and tears down the whole wait: fade flag, retry
        // flag, overlay and retry coroutine.
        _state = _SendState;
        if (isFadeInNow) {
            //フェードクリアはFadeからされる
            isFadeInNow = false;
        }

        StartMoreRequestCoroutine = false;

        if (SyncLoading.activeSelf) {
            SyncLoading.SetActive(false);
        }

        if (OneMoreRequestSendStateCoroutine != null) {
            StopCoroutine(OneMoreRequestSendStateCoroutine);
        }
    }

    //GuestだけHostから送ってもらう
    [PunRPC]
    public void SendChangeStateToHostRequestRPC() {
        // HostOnly stands for "no pending request" in UseGestOnlyBeforeState, so nothing is
        // resent. Otherwise the last requested state goes back to the host with this client's
        // 0-based slot.
        if (UseGestOnlyBeforeState == State.HostOnly) {

            //NULLの場合はステートを送らなくていいのでいきなり違う事
            return;
        }
        //NULLじゃなければ送る
        GetComponent<PhotonView>().RPC("SendChangeStateToHostRPC", PhotonTargets.MasterClient, new object[] { (int)r_Mgr.MyMultiPosition - 1, UseGestOnlyBeforeState });
    }

    /// <summary>
    /// A master-client call ignores PlayerIndex and writes ObjID into the slot of every non-auto
    /// unit this client owns. A guest call writes only the 1-based PlayerIndex slot.
    /// </summary>
    [PunRPC]
    public void SendChangeTargetToHost(int PlayerIndex, int ObjID, bool isMasterClientCall) {
        if (isMasterClientCall) {//Host
            List<GameObject> MyUnits = GetMyUnit();

            for (int i = 0; i < MyUnits.Count; i++) {
                int _playerIndex = GetPlayerIndex(MyUnits[i]);
                PlayerSelectEnemyTID[_playerIndex] = ObjID;
            }

        } else { //Guest
            if (!IsValidIndex(PlayerIndex - 1, PlayerSelectEnemyTID.Count)) {
                return;
            }
            PlayerSelectEnemyTID[PlayerIndex - 1 ] = ObjID;
        }
    }

    /// <summary>
    /// The RPC entry points below only forward their arguments to the matching data-set methods.
    /// </summary>
    [PunRPC]
    public void SetAttackDataToHost(int PlayerIndex, int TargetIndex, bool isAutoUnitAttack = false) {

        PlayerAttackStartDataSetHost(PlayerIndex, TargetIndex, isAutoUnitAttack);
    }

    [PunRPC]
    public void SendAttackDataToGest(int PlayerIndex, int TargetIndex) {

        PlayerAttackStartDataSetGest(PlayerIndex, TargetIndex);
    }

    [PunRPC]
    public void SetActiveSkillDataToHost(int PlayerIndex, int TargetIndex, int SkillIndex = 0) {

        PlayerActiveSkillStartDataSetHost(PlayerIndex, TargetIndex, SkillIndex);
    }

    //全員に送信
    [PunRPC]
    public void SendEnemyAttackDataToGest(int EnemyIndex) {
        // Adds the enemy to the end of the shared attack queue; an out-of-range index is ignored.
        if (!IsValidIndex(EnemyIndex, EnemysList.Count)) {
            return;
        }
        AttackUnit.Add(EnemysList[EnemyIndex].GetComponent<Unit>());
    }

    [PunRPC]
    public void SendEnemyAttackStartToAll() {
        EnemyAttackStartDataSet();
    }

    [PunRPC]
    public void RemoveAttackDataToAll(int PlayerIndex) {


        //バトルで予約なし
        if (AttackUnit.Count == 0) {
            return;
        }

        if (!IsValidIndex(PlayerIndex, PlayersList.Count)) {
            return;
        }

        Unit playerIndexUnit = PlayersList[PlayerIndex].GetComponent<Unit>();

        // Removes the unit only if it is queued, leaving the other entries in their order.
        if (AttackUnit.Contains(playerIndexUnit)) {
            AttackUnit.Remove(playerIndexUnit);
        }
    }

    [PunRPC]
    public void SendRushDataToAll() {
        // The critical check runs before the dash starts, toward the active unit's current target.
        p_Con.GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();
        p_Con.GetActiveUnit().GetComponent<Unit>().StartComboDashUnitAnimation(p_Con.GetActiveUnit().GetComponent<Unit>().AttackTargetObj);
    }

    //全員に送信
    [PunRPC]
    public void SendRushInputEndToAll(bool isRushSpecial) {
        // Marks the active unit's input as ended. The client that owns the active unit finishes
        // the attack right away; other clients finish it only if RushInputEndOtherUnit is already
        // set.
        p_Con.GetActiveUnit().GetComponent<Unit>().isRushOkFlg = false;
        RushInputEndActiveUnit = true;

        //アクティブユニットだったらダメージ確定情報を送る
        if (isGetActiveUnitisMyUnit()) {
            p_Con.GetActiveUnit().GetComponent<Unit>().AttackEnd();

        //他のユニットが攻撃中なら連絡だけくれたらいい
        } else {

            //他のユニットも終わってたらダメージ確定情報をConnectから呼んであげる
            if (RushInputEndOtherUnit) {
                p_Con.GetActiveUnit().GetComponent<Unit>().AttackEnd();
            }
        }
    }

    //全員に送信
    [PunRPC]
    public void SetSpecialAttackDataToHost(int PlayerIndex) {
        PlayerSPAttackStartDataSetHost(PlayerIndex);
    }

    //Guestだけに送信
    [PunRPC]
    public void SendSpecialAttackDataToGest(int PlayerIndex) {
        PlayerSpecialAttackStartDataSetGest(PlayerIndex);
    }

    [PunRPC]
    public void SendRushSpecialDataToAll() {
        // Works like SendRushDataToAll but also records the unit as the special-attack user and
        // marks the combo as special before the SP dash.
        p_Con.GetActiveUnit().GetComponent<Unit>().ChecknIsCritical();
        p_Con.UseSpUnit = p_Con.GetActiveUnit().GetComponent<Unit>();
        p_Con.GetActiveUnit().GetComponent<Unit>().isComboSpecial = true;
        p_Con.GetActiveUnit().GetComponent<Unit>().StartSPDashUnitAnimation(p_Con.GetActiveUnit().GetComponent<Unit>().AttackTargetObj);
    }

    [PunRPC]
    public void SendSpecialAttackInputEndToAll(bool isRushSpecualEnd) {
        // Follows the same finishing rule as SendRushInputEndToAll, but for the special-attack
        // input flag.
        p_Con.GetActiveUnit().GetComponent<Unit>().isRushSpecialOkFlg = false;
        RushInputEndActiveUnit = true;

        //アクティブユニットならダメージ確定情報を送る
        if (isGetActiveUnitisMyUnit()) {
            p_Con.GetActiveUnit().GetComponent<Unit>().AttackEnd();

        //他のユニットが攻撃中なら連絡だけくれたらいい
        } else {

            //他のユニットも終わってたらダメージ確定情報をConnectから呼んであげる
            if (RushInputEndOtherUnit) {
                p_Con.GetActiveUnit().GetComponent<Unit>().AttackEnd();
            }
        }
    }

    [PunRPC]
    public void SendAnimationDataToAll(int AnimationIndex, bool isLoop, int PlayerIndex) {
        if (!IsValidIndex(PlayerIndex, PlayersList.Count)) {
            return;
        }
        Unit playerUnit = PlayersList[PlayerIndex].GetComponent<Unit>();
        // AnimationIndex is cast straight to SpineManager.eUnitMotion, so the sender must use the
        // same enum values.
        playerUnit._spineManager.SetUnitAnimation((SpineManager.eUnitMotion)AnimationIndex, isLoop);
    }

    [PunRPC]
    public void SendTimingData(int _lastTiming) {

        //アクティブユニット
        p_Con.GetActiveUnit().GetComponent<Unit>().lastTiming = (Unit.eTiming)_lastTiming;

        //他のプレイヤーもタイミングやターゲットを決めてるかもしれないのに
        p_Con.EnableTimingUI(p_Con.GetActiveUnit().GetComponent<Unit>());
    }

    [PunRPC]
    public void AddCombineAttackJoinPlayers(int PlayerIndex = -1) {

        // Invalid indexes and units already in the list are ignored, so a repeated RPC cannot add
        // a unit twice.
        if (!IsValidIndex(PlayerIndex, PlayersList.Count)) {
            return;
        }

        if (CombineAttackJoinPlayers.Contains(PlayersList[PlayerIndex])) {
            return;
        }

        CombineAttackJoinPlayers.Add(PlayersList[PlayerIndex]);
    }

    [PunRPC]
    public void ClearCombineAttackJoinPlayers() {
        CombineAttackJoinPlayers.Clear();
    }

    [PunRPC]
    public void SendCombineReadyToAll(bool isCombineReady, int PlayerIndex = -1) {
        // Becoming ready clears the join list on this client and on the others. A valid
        // PlayerIndex is then added on both sides; -1 skips the add.
        isCombineAttackReady = isCombineReady;

        if (isCombineReady) {

            //消去してから再登録

            CombineAttackJoinPlayers.Clear();
            GetComponent<PhotonView>().RPC("ClearCombineAttackJoinPlayers", PhotonTargets.Others, new object[] { });

        }


        if(PlayerIndex != -1 && IsValidIndex(PlayerIndex, PlayersList.Count)) { 
            CombineAttackJoinPlayers.Add(PlayersList[PlayerIndex]);
            GetComponent<PhotonView>().RPC("AddCombineAttackJoinPlayers", PhotonTargets.Others, new object[] { PlayerIndex });
        }
    }

    //あと一押しきれば連携攻撃に参加できるuntityID
    [PunRPC]
    public void SendCombineJoinToAll(int PlayerIndex) {
        // The ready flag is cleared before any check, so even an invalid or duplicate join ends
        // the ready state.
        isCombineAttackReady = false;

        if (!IsValidIndex(PlayerIndex, PlayersList.Count)) {
            return;
        }

        if (CombineAttackJoinPlayers.Contains(PlayersList[PlayerIndex])) {
            //もうすでに
            return;
        }

        //他の人が追加してたら同じように追加
        CombineAttackJoinPlayers.Add(PlayersList[PlayerIndex]);
        // A new participant is added here and on the others. Then everyone gets the current
        // participant count, for example 2 after a second join, and the countdown is restarted on
        // all clients.
        GetComponent<PhotonView>().RPC("AddCombineAttackJoinPlayers", PhotonTargets.Others, new object[] { PlayerIndex });

        //参加したことを通知する
        GetComponent<PhotonView>().RPC("StartCombineAttackSecoundToAll", PhotonTargets.All, new object[] { CombineAttackJoinPlayers.Count });
        GetComponent<PhotonView>().RPC("StartCountDownCombineTime", PhotonTargets.All, new object[] { });

    }

}
