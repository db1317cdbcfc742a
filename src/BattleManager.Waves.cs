/*
 * Runs the battle's wave flow. IsBattleEnd moves NowWave to the next wave and decides whether the
 * battle stops. AddDestrouCnt clears a defeated unit's hate and attack countdown, and for the last
 * enemy of the last wave it plays a slowed KO sequence. SetChangeNextState starts each wave, first
 * wave, resume or later wave, and switches state through delayed callbacks once transformation or
 * boss-entrance timing has elapsed. Tutorial story steps run as coroutines that set the next state
 * when the story ends, and the counting helpers tally PlayersList and EnemysList, which the
 * revival methods also reset.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

//++++++//バトルのマネージャー++++++++//
public partial class BattleManager : MonoBehaviour
{
    /// <summary>
    /// The story coroutine is started first and tuto_state is assigned right after it.
    /// TutorialBattleStory reads tuto_state only after the story has loaded and played.
    /// </summary>
    public void TutoCombineToDownEnd()
    {
        SetTutorialBattleStory(9105, State.PhaseEnd);
        tuto_state = eTutoState.Tutorial55;
    }
    /// <summary>
    /// Same pattern as TutoCombineToDownEnd, with its own story index and tutorial step.
    /// </summary>
    public void TutoSkillToDownEnd()
    {
        SetTutorialBattleStory(9110, State.PhaseEnd);
        tuto_state = eTutoState.Tutorial53;
    }

    /// <summary>
    /// Each call that gets past the multiplay wipe check advances NowWave by one. Callers must
    /// invoke it once per wave end, because a second call skips a wave. Example with MaxWave 3:
    /// NowWave 1 becomes 2 and the end-type checks follow; NowWave 2 becomes 3, which is at least
    /// MaxWave, so it returns true.
    /// </summary>
    public bool IsBattleEnd()
    {
        // 全滅
        if (isMultiPlay && GetArriveUnitNum() <= 0)
        {
            //全滅したときに、状態が変わらない時の保険
            return true;
        }

        // The increment happens before the comparison, so NowWave now indexes the wave that would
        // come next. SetChangeNextState later uses it to read that wave's data.
        NowWave++;

        if (NowWave >= MaxWave)
        {
            // ウェーブがすべて終わった
            return true;
        }

        // Only the three counter-based end types can end the battle early. Any other EndType falls
        // through to false.
        switch (EndType)
        {
            case BattleEndType.EnemmyAttackCnt_Type:
                {
                	// Both attack-count types share BattleEndTypeAttackCntNum. A counter at zero
                	// or below, or no living player, ends the battle.
                	if( BattleEndTypeAttackCntNum <= 0 || GetArriveUnitNum() == 0)
                		return true;
                    break;
                }
			case BattleEndType.PlayerAttackCnt_Type:
				{
					if( BattleEndTypeAttackCntNum <= 0 || GetArriveUnitNum() == 0)
						return true;
					break;
				}
			// The time-based type uses its own counter, BattleEndTypeTimeCntNum, with the same
			// zero-or-below and no-survivor rule.
			case BattleEndType.TimeCnt_Type:
				{
					if( BattleEndTypeTimeCntNum <= 0 || GetArriveUnitNum() == 0)
						return true;
					break;
				}	

        }

        // False means another wave follows, with NowWave already pointing at it.
        return false;
    }

    // 破壊カウント足す
    public void AddDestrouCnt(GameObject DestroyObj)
    {
        // プレイヤー
        if (DestroyObj.CompareTag("PlayerUnit"))
        {
            // Anything not tagged PlayerUnit takes the enemy branch. Players stay in PlayersList,
            // so the dead-unit counters below can still find them.
            foreach (GameObject PlayersObj in PlayersList)
            {

                if (PlayersObj == DestroyObj)
                {
                    h_Con.ResetHate(PlayersObj);

                    foreach (UnitATKData unitAtkData in UnitAttackDatas)
                    {
                        if (unitAtkData.UnitObj == PlayersObj)
                        {
                            // The break stops after the first attack-data entry that matches, so
                            // only that unit's countdown is stopped.
                            StopAttackCountDown( unitAtkData.Unit );
                            break;
                        }
                    }
                }
            }


        }
        // エネミー
        else
        {
            // 死んでから
            foreach (GameObject EnemysObj in EnemysList)
            {
                // The enemy is removed from EnemysList during this foreach. The break at the end
                // of the branch is what keeps enumeration from resuming on the modified list,
                // which would throw InvalidOperationException.
                if (EnemysObj == DestroyObj)
                {
                    // This drops the stored attack target so that it no longer refers to the
                    // removed enemy.
                    if( EnemysObj == AttackTargetObjBT)
                    {
                        AttackTargetObjBT = null;
                    }

                    // The check runs before Remove, so Count == 1 means this enemy was the only
                    // one left. NowWave == MaxWave - 1 means the final wave; for example, with
                    // MaxWave 3 the final wave index is 2.
                    if (EnemysList.Count == 1 && (NowWave == MaxWave - 1))
                    {
                        isLastEnemy = true;
                    }
                    EnemysList.Remove(EnemysObj);

                    h_Con.ResetHate(EnemysObj);
                    foreach (UnitATKData unitAtkData in UnitAttackDatas)
                    {
                        if (unitAtkData.UnitObj == EnemysObj)
                        {
                            StopAttackCountDown( unitAtkData.Unit );
                            break;
                        }
                    }


                    break;
                }
            }

            // isLastEnemy is a field set above and not cleared in this method. The KO sequence
            // uses DestroyObj, so that object needs a SpineManager.
            if (isLastEnemy)
            {
                // Game time slows to a quarter. The restore to 1 is scheduled through DelayAction
                // 0.5 later.
                Time.timeScale = 0.25f;
                GameObject LastEnemyKoObject = null;
                StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f,
                    ()=>{
                        Time.timeScale = 1f;
                    }));

                float stt = 1f;
                // The default of 1 is always overwritten by the destroyed enemy's
                // DownAnimationTime. All three later timers are offset from it.
                stt = DestroyObj.GetComponent< SpineManager > ().DownAnimationTime;
                // The KO effect is parented under BattleUnitUICamera at local (0, 0, 1) with no
                // rotation, so it sits directly in front of that camera.
                StartCoroutine(LanritecUtil.Instance.DelayAction(stt,
                    ()=>
                    {
                        LastEnemyKoObject = Instantiate(Resources.Load(Define.BATTLE_PREFAB_UI_PATH + "Eff_ko"), Vector3.zero, Quaternion.identity) as GameObject;
                        LastEnemyKoObject.transform.parent = Camera.main.GetComponent< CameraController >().BattleUnitUICamera.transform;
                        LastEnemyKoObject.transform.localPosition = new Vector3(0f, 0f, 1f);
                        LastEnemyKoObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

                        LanritecSndChannel.Instance.PlaySE("se_ui_bt_029",LanritecSndGroup.eSubGroup.Non);
                    }));

                StartCoroutine(LanritecUtil.Instance.DelayAction(stt + 0.5f,
                    ()=>
                    {
                        LanritecSndChannel.Instance.PlaySE("se_ui_bt_030",LanritecSndGroup.eSubGroup.Non);
                    }));

                // Example: DownAnimationTime 2 gives the KO effect at 2, the second sound at 2.5
                // and removal at 3.75. The closure reads LastEnemyKoObject as assigned by the
                // earlier callback, and the null check covers it not having been created.
                StartCoroutine(LanritecUtil.Instance.DelayAction(stt + 1.75f,
                    ()=>
                    {
                        if (LastEnemyKoObject != null)
                        {
                            Destroy(LastEnemyKoObject);
                        }
                    }));
            }
        }
    }


    // バトルの設定
    public void SetChangeNextState()
    {        
        // Only the first-wave branch sets this flag. Once it is true, every call returns here
        // until something outside this method clears it.
        if (isEndSetChangeNextState)
        {
            return;
        }

        // Buff UI stays hidden during the transition. The wave-start callbacks of the later-wave
        // branch turn it back on.
        EnableAllUnitBaffUI(false);

            // There are three exclusive paths: wave 0 runs the opening transformation, isResume
            // continues after a cutscene, and any other call starts a later wave.
            if (NowWave == 0)
            {
                isEndSetChangeNextState = true;
                // TransformStartPhase is set at once. ProductionWaitBossPhaseSerch follows after
                // tutorialStartTime via the delayed callback at the end of this branch.
                ChangeStatePhase(State.TransformStartPhase);

                //ウェーブ開始、０番目
                if (isMultiPlay)
                {
                    // In multiplay, only the master client runs the post-init host setup.
                    if (p_Mgr.GetisMasterClient)
                    {
						BattleInitEndAndHostInit();
                    }
                }

                // バトルシーン初回変身

                bool isTransFormAnim = false;

                //エネミーの変身
                foreach (GameObject EnemysObj in EnemysList)
                {
                    // Enemies whose UnitMID allows a transform change play the transform body
                    // motion plus the effect0 effect at effect layer order 0. isTransFormAnim
                    // records that at least one unit transformed, which decides the sound effect
                    // later.
                    if (ABLoaderSpineChar.isTransformChangePossible(EnemysObj.GetComponent<Unit>().Param.UnitMID))
                    {
                        EnemysObj.GetComponent< SpineManager >().SetUnitAnimation(SpineManager.eUnitMotion.transform, false);
                        ABLoaderSpineChar.ChangeSpineEffectData(EnemysObj.gameObject, EnemysObj.GetComponent<Unit>().Param.UnitMID, ABLoaderSpineChar.eEffectState.effect0);
                        EnemysObj.GetComponent<Unit>()._spineManager.SetEffectAnimation(SpineManager.eEffectMotion.transform, false);
                        EnemysObj.GetComponent< Unit >()._spineManager.SetOrderInLayerEffect(0);
                        isTransFormAnim = true;
                    }
                }

                // Sippai_Unit collects players that cannot take the regular transform change but
                // do have the entrance animation. Those units get TransformEndAndChangeWaitMotion
                // started in the loop below.
                List<GameObject> Sippai_Unit = new List<GameObject>();
                //プレイヤーの変身

                foreach (GameObject PlayersObj in PlayersList)
                {
                    // MoveEnd runs for every player, including the tutorial unit, which is
                    // otherwise skipped here.
                    PlayersObj.GetComponent< Unit >().MoveEnd();
                    // The unit with Define.TUTORIAL_MINANO is left out of skeleton enabling and of
                    // all transform handling.
                    if (PlayersObj.GetComponent< Unit >().Param.UnitMID != Define.TUTORIAL_MINANO)
                    {
                        PlayersObj.GetComponent< SpineManager >().EnableUnitSkeleton();

                        if (ABLoaderSpineChar.isTransformChangePossible(PlayersObj.GetComponent<Unit>().Param.UnitMID))
                        {
                            PlayersObj.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.transform, false);
                            ABLoaderSpineChar.ChangeSpineEffectData(PlayersObj.gameObject, PlayersObj.GetComponent<Unit>().Param.UnitMID, ABLoaderSpineChar.eEffectState.effect0);
                            PlayersObj.GetComponent<Unit>()._spineManager.SetEffectAnimation(SpineManager.eEffectMotion.transform, false);
                            PlayersObj.GetComponent<Unit>()._spineManager.SetOrderInLayerEffect(0);
                            isTransFormAnim = true;
                        }
                        else
                        {
                            //ナイトメア用登場アニメーション絶対名前変えるな
                            SpineManager _sp = PlayersObj.GetComponent<SpineManager>();
                            // Because unitNum is fixed at 0 and the enum is converted to its name,
                            // the animation name checked is "00_" followed by the transform motion
                            // name.
                            int unitNum = 0;

                            if (_sp.CheckAnimationName(unitNum + "0_" + SpineManager.eUnitMotion.transform, false))
                            {
                                PlayersObj.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.transform, false);
                                // Only units flagged for special appearance also get the effect2
                                // transform effect on top of the body motion.
                                if (ABLoaderSpineChar.isSpecialAppearance(PlayersObj.GetComponent<Unit>().Param.UnitMID))
                                {
                                    ABLoaderSpineChar.ChangeSpineEffectData(PlayersObj.gameObject, PlayersObj.GetComponent<Unit>().Param.UnitMID, ABLoaderSpineChar.eEffectState.effect2);
                                    PlayersObj.GetComponent<Unit>()._spineManager.SetEffectAnimation(SpineManager.eEffectMotion.transform, false);
                                }

                                Sippai_Unit.Add(PlayersObj);
                            }
                        }
                    }
                }

                // Each collected unit gets its own coroutine on this manager. They run in parallel
                // with the 3-second wave-start delay below.
                for (int i =0; i < Sippai_Unit.Count; i++)
                {
                    //USE 失敗した時の変身処理
                    StartCoroutine(Sippai_Unit[i].GetComponent<Unit>().TransformEndAndChangeWaitMotion());
                }


                // UnityEngine.Random.Range with ints excludes the upper bound. With 4 players,
                // rand is 0 to 3. The same randomly chosen unit provides the voice and both bubble
                // textures.
                if (BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1)
                {
                    int rand = UnityEngine.Random.Range(0, PlayersList.Count);
                    VoiceController.Instance.PlayVoice(PlayersList[rand].GetComponent< Unit >().Param.UnitMID, VoiceController.eVoiceCategory.Henshin);
                    GameObject ToukouSpritePrefab = Instantiate(Resources.Load(Define.BATTLE_PREFAB_UI_PATH + "HenshinHukidashi"), Vector3.zero, Quaternion.identity) as GameObject;
                    ToukouSpritePrefab.GetComponent<UIHenshinFScript>().T_HenshinHukidashi = PlayersList[rand].GetComponent<Unit>().HenshinFukidashiTexture;
                    ToukouSpritePrefab.GetComponent<UIHenshinFScript>().T_HenshinHukidashiSiro = PlayersList[rand].GetComponent<Unit>().HenshinFukidashiSiroTexture;
                    // The bubble is parented to the speaking unit at local offset (1, 2, 0) and
                    // scale 2, so it follows that unit.
                    ToukouSpritePrefab.transform.parent = PlayersList[rand].transform;
                    ToukouSpritePrefab.transform.localPosition = new Vector3(1f, 2f, 0f);
                    ToukouSpritePrefab.transform.localScale = new Vector3(2f, 2f, 2f);
                }
                else
                {
                    // Tutorial1 always uses the tutorial unit's voice id and hangs the bubble on
                    // PlayersList[0].
                    VoiceController.Instance.PlayVoice(Define.TUTORIAL_MINANO, VoiceController.eVoiceCategory.Henshin);
                    GameObject ToukouSpritePrefab = Instantiate(Resources.Load(Define.BATTLE_PREFAB_UI_PATH + "HenshinHukidashi"), Vector3.zero, Quaternion.identity) as GameObject;
                    ToukouSpritePrefab.GetComponent<UIHenshinFScript>().T_HenshinHukidashi = PlayersList[0].GetComponent<Unit>().HenshinFukidashiTexture;
                    ToukouSpritePrefab.GetComponent<UIHenshinFScript>().T_HenshinHukidashiSiro = PlayersList[0].GetComponent<Unit>().HenshinFukidashiSiroTexture;
                    ToukouSpritePrefab.transform.parent = PlayersList[0].transform;
                    ToukouSpritePrefab.transform.localPosition = new Vector3(1f, 2f, 0f);
                    ToukouSpritePrefab.transform.localScale = new Vector3(2f, 2f, 2f);
                }

                //SpineManagerの情報を渡す。
                SetUnitsParam();
                                
                // Both paths keep the delay at 3 seconds, so the wave-start callback always runs 3
                // seconds after this point.
                float tutorialStartTime = 3f;
                if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
                {
                    // Index 0 sets up tutorial unit data for the opening wave. The later-wave
                    // branch passes 1.
                    InitTutorialUnitData(0);
                    tutorialStartTime = 3f;
                }
                else if (isTransFormAnim)
                {
                    // The transform sound plays only outside Tutorial1 and only when some unit
                    // actually played a transform motion.
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_019_s, LanritecSndGroup.eSubGroup.Non);
                }
                // ウェーブ開始手続き
                StartCoroutine(LanritecUtil.Instance.DelayAction(tutorialStartTime,
                   () =>
                   {
                       //変身モーション3秒
                       ChangeStatePhase(State.ProductionWaitBossPhaseSerch);
                   }));

            }

            // 再開
            else if (isResume)
            {
                // isResume is cleared first so this branch runs once per resume. Transformations
                // are finished instantly with 0, and no state change happens here.
                isResume = false;
                p_Con.OnFinishedCineSco();

                foreach (GameObject PlayersObj in PlayersList)
                {
                    PlayersObj.GetComponent<Unit>().TransformEnd(0f);
                }

                GameObject CineScoCtrlObject = GameObject.FindGameObjectWithTag("CineSco");
                if (CineScoCtrlObject != null)
                {
                    // The CineSco tween is played only when an object with that tag exists in the
                    // scene.
                    CineScoCtrlObject.GetComponent<UIPlayTween>().Play(true);
                }

                SetUnitsParam();
            }
            else
            {
                // isEndSetChangeNextPhaseState makes repeated calls during one later-wave
                // transition return here. It must be cleared elsewhere before the next wave can
                // start.
                if (isEndSetChangeNextPhaseState)
                {
                    return;
                }
                ChangeStatePhase(State.TransformStartPhase);
                isEndSetChangeNextPhaseState = true;

                //SpineManagerの情報を渡す。
				SetUnitsParam();

                if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
                {
                    InitTutorialUnitData(1);
                }


                //ボスが出るのか            
                if (APIBattleData.AllBattleData[NowWave].isBossStage)
                {
                    // Boss stages read AllBattleData at the NowWave index that IsBattleEnd already
                    // advanced. They enter ProductionWaitBossPhaseStart with player UI hidden
                    // until the final callback.
                    ChangeStatePhase(State.ProductionWaitBossPhaseStart);

                    p_Con.SetUIEnable( false );

                    // These two values set the whole schedule. The cut-in starts at
                    // SpecialAppearanceTime, and cleanup follows at SpecialAppearanceTime +
                    // BossCutInTime. With several bosses, the last one iterated sets the times.
                    // Example: 2.5 and 4 give the sound at 3.0, the cut-in at 2.5, the music
                    // change at 4.5 and cleanup at 6.5.
                    float SpecialAppearanceTime = 0f;
                    float BossCutInTime = 0f;
                  
                    GameObject BossCutInSpineObj = null;
                    List<GameObject> BossCutInSpineObjs = new List<GameObject>();
                    bool BossCutInFlg = false;

                    //USE ボス変身ここです プレファブチェックとか
                    foreach(GameObject EnemysObj in EnemysList)
                    {
                        //ナイトメア用登場アニメーション絶対名前変えるな
                        if (EnemysObj.GetComponent<SpineManager>().CheckAnimationName("0" + "0_" + SpineManager.eUnitMotion.transform, false))
                        {
                            // Every enemy with the "00_" entrance animation gets its skeleton
                            // enabled. Only bosses are then hidden with DisableEnemyUnit and play
                            // it, taking the duration from SpecialAppearanceTime.
                            EnemysObj.GetComponent<SpineManager>().EnableUnitSkeleton();
                            if (EnemysObj.GetComponent<Unit>().isBoss){
                                DisableEnemyUnit(EnemysObj);
                                EnemysObj.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.transform, false);
                                SpecialAppearanceTime = EnemysObj.GetComponent< Unit >()._spineManager.SpecialAppearanceTime;

                                //ボスのみのエフェクト
                                if (ABLoaderSpineChar.isSpecialAppearance(EnemysObj.GetComponent<Unit>().Param.UnitMID))
                                {
                                    ABLoaderSpineChar.ChangeSpineEffectData(EnemysObj.gameObject, EnemysObj.GetComponent<Unit>().Param.UnitMID, ABLoaderSpineChar.eEffectState.effect2);
                                    EnemysObj.GetComponent<Unit>()._spineManager.SetEffectAnimation(SpineManager.eEffectMotion.transform, false);
                                }



                                // BossCutInFlg is shared, so one boss with the cut-in effect turns
                                // on the cut-in for every boss in the later callback.
                                if (ABLoaderSpineChar.isBossCutInEffect(EnemysObj.GetComponent<Unit>().Param.UnitMID))
                                {
                                    BossCutInFlg = true;
                                    BossCutInTime = 4f;
                                }
                            }
                        }
                        else if (EnemysObj.GetComponent<Unit>().isBoss){
                            // Bosses without the entrance animation are hidden too, but play the
                            // win motion timed by WinAnimationTIme.
                            DisableEnemyUnit(EnemysObj);
                            EnemysObj.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.win, false);
                            SpecialAppearanceTime = EnemysObj.GetComponent<Unit>()._spineManager.WinAnimationTIme;
                            if (ABLoaderSpineChar.isBossCutInEffect(EnemysObj.GetComponent<Unit>().Param.UnitMID))
                            {
                                BossCutInFlg = true;
                                BossCutInTime = 4f;
                            }
                        }
                    }

                    // One frame after DisableEnemyUnit ran, bosses with the entrance animation get
                    // their skeleton enabled again.
                    StartCoroutine(LanritecUtil.Instance.DelayFrame(1,
                        ()=>
                        {
                            foreach (GameObject EnemysObj in EnemysList)
                            {
                                if (EnemysObj.GetComponent<SpineManager>().CheckAnimationName(
                                        "0" + "0_" + SpineManager.eUnitMotion.transform.ToString(), false) && EnemysObj.GetComponent<Unit>().isBoss){
                                    EnemysObj.GetComponent<SpineManager>().EnableUnitSkeleton();
                                }
                            }
                            
                        }));

                    if(BossCutInFlg){
                        // When there is a cut-in, the BGM main group volume is set toward 0 so the
                        // cut-in audio stands alone.
                        LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM,0,-0.25f);
                        StartCoroutine(LanritecUtil.Instance.DelayAction(SpecialAppearanceTime + 2f,
                            ()=>
                            {
                                // StageBGM2 is parsed case-insensitively as a
                                // LanritecSndEnum.eName member name, so it must match one or
                                // Enum.Parse throws. Without it, the volume goes back to the
                                // StageBGM's configured level from SnkpSndData.
                                if(APIBattleData.AllBattleData[NowWave].StageBGM2 != null && APIBattleData.AllBattleData[NowWave].StageBGM2 != string.Empty){
                                    LanritecSndChannel.Instance.PlayBGM((LanritecSndEnum.eName)((int)System.Enum.Parse(typeof(LanritecSndEnum.eName ),APIBattleData.AllBattleData[NowWave].StageBGM2,true)),LanritecSndChannel.eSwicthBgm.Fade);
                                }else{
                                    LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM,SnkpSndData.Instance.SoundInfoData.param[SnkpSndData.Instance.GetSndInfoIndex(APIBattleData.AllBattleData[NowWave].StageBGM)].Volume,0.5f);
                                }
                            }));

                        StartCoroutine(LanritecUtil.Instance.DelayAction(SpecialAppearanceTime + 0.5f,
                            ()=>
                            {
                                LanritecSndChannel.Instance.PlaySE("se_ui_bt_027", LanritecSndGroup.eSubGroup.Non);
                            }));
                    }

                    // The captured BossCutInFlg is read when the callback runs. By then the enemy
                    // loop above has finished setting it.
                    StartCoroutine(LanritecUtil.Instance.DelayAction(SpecialAppearanceTime,
                        ()=>
                        {
                            foreach (GameObject EnemysObj in EnemysList)

                            {
                            
                                if (EnemysObj.GetComponent<Unit>().isBoss && BossCutInFlg){

                                    LanritecSndChannel.Instance.PlaySE("bgm_035", LanritecSndGroup.eSubGroup.Non);
                                    EnemysObj.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.rush, false);
                                    // The cut-in spine is loaded and given the boss's effect3 data
                                    // with the boss as source. It sits under the UI camera at z 20
                                    // and scale 3. The camera depth is raised to 12 here and set
                                    // back to 10 at cleanup.
                                    BossCutInSpineObj = Instantiate<GameObject>(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UNIT_PATH + "BossCutInSpine"));
                                    // BossCutInSpineObj keeps only the latest instance, so the
                                    // list is what lets cleanup destroy every cut-in.
                                    BossCutInSpineObjs.Add(BossCutInSpineObj);
                                    ABLoaderSpineChar.ChangeSpineEffectData(BossCutInSpineObj, EnemysObj.GetComponent<Unit>().Param.UnitMID, ABLoaderSpineChar.eEffectState.effect3, EnemysObj);
                                    Camera.main.GetComponent<CameraController>().BattleUnitUICamera.depth = 12;
                                    BossCutInSpineObj.transform.parent = Camera.main.GetComponent<CameraController>().BattleUnitUICamera.transform;
                                    BossCutInSpineObj.transform.localPosition = new Vector3( 0f, 0f, 20f );
                                    BossCutInSpineObj.transform.localScale = new Vector3( 3f, 3f, 3f );

                                  
                                }
                            }
                        }));

                    // With no cut-in, BossCutInTime stays 0, and cleanup is scheduled for the same
                    // delay as the appearance callback.
                    StartCoroutine(LanritecUtil.Instance.DelayAction(SpecialAppearanceTime + BossCutInTime,
                        ()=>
                        {
                            foreach (GameObject cutInObj in BossCutInSpineObjs)
                            {
                                if (cutInObj != null)
                                {
                                    Destroy(cutInObj);
                                }
                            }
                            Camera.main.GetComponent<CameraController>().BattleUnitUICamera.depth = 10;
                            // All enemies are enabled again, and each boss in BossList returns to
                            // a looping wait motion.
                            EnableEnemyAllUnit();

                            GameObject CineScoCtrlObject = GameObject.FindGameObjectWithTag("CineSco");
                            if (CineScoCtrlObject != null)
                            {
                                CineScoCtrlObject.GetComponent<UIPlayTween>().Play(true);
                            }


                            for (int i = 0; i < BossList.Count; i++)
                            {
                                //戻して
                                BossList[i].GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
                            }

                            // In Tutorial2, wave index 3 enters the Tutorial state instead of the
                            // battle phase.
                            if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 && NowWave == 3)
                            {
                                ChangeStatePhase(State.Tutorial);
                            }
                            else
                            {
                               ChangeStatePhase(State.BattlePhase);
                            }

						    // This is the same UI tail as the normal-wave path: player UI on,
						    // player unit canvases off, buff UI back on.
						    p_Con.SetUIEnable( true );
						    p_Con.SetEnableUIAllUnit( true);

						 	EnablePlayerUnitCanvasUI(false);

                            EnableAllUnitBaffUI(true);
                        }));
                }
                else
                {
                    // On a non-boss wave, each enemy gets its skeleton enabled and a Txt_Bikkuri
                    // marker. The marker is created at the manager's position, then reparented to
                    // local (1.25, 2.5, -1). The battle starts 1.5 seconds later.
                    foreach (GameObject EnemysObj in EnemysList)
                    {
                        EnemysObj.GetComponent<SpineManager>().EnableUnitSkeleton();
                        // ! マーク
                        GameObject Bikkuri = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Txt_Bikkuri"), transform.position, Quaternion.identity) as GameObject;
                        Bikkuri.transform.parent = EnemysObj.transform;
                        Bikkuri.transform.localPosition = new Vector3(1.25f, 2.5f , -1f);
                        Bikkuri.transform.localScale = new Vector3(1f, 1f, 1f);

                        
                    }
                    // 通常のウェーブ終了　ウェーブ開始手続き
                    StartCoroutine(LanritecUtil.Instance.DelayAction(1.5f,
                        ()=>
                        {
                            if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 && NowWave == 3)
                            {
                                ChangeStatePhase(State.Tutorial);
                            }
                            else
                            {
                                ChangeStatePhase(State.BattlePhase);
                            }
                            

							p_Con.SetUIEnable( true );
							p_Con.SetEnableUIAllUnit( true);

							EnablePlayerUnitCanvasUI(false);
                            EnableAllUnitBaffUI(true);
							
                        }));

                }
            }
           
    }

    /// <summary>
    /// MessageWait is entered at once, so the battle holds in that state while the story coroutine
    /// runs. next is applied only when the story ends.
    /// </summary>
    private  void SetTutorialBattleStory( int idx, State  next, List< GameObject > enableList = null, GameObject targetAttention = null, GameObject preAttention = null )
	{
		ChangeStatePhase( State.MessageWait );
		StartCoroutine( TutorialBattleStory( idx, next, enableList, targetAttention, preAttention  ) );
	}

	/// <summary>
	/// The load and the playback are both awaited in order before the branch on tuto_state and
	/// next.
	/// </summary>
	IEnumerator TutorialBattleStory( int idx, State next, List< GameObject > enableList = null, GameObject targetAttention = null, GameObject preAttention = null  )
	{
        Debug.Log("Story:" +idx);
		yield return StartCoroutine( StoryBase.CrLoadStoryData( idx ) );
        yield return StartCoroutine(StoryBase.CrStartStory(idx, enableList, targetAttention, preAttention, null));

        //ポーズ用
        if (tuto_state == eTutoState.Tutorial13_6)
        {
            LanritecTimeScale.Instance.Resume();
            ChangeStatePhase(next);
        }
        else if ( next == State.CombineAttackEndCheckPhase ){
            ResetUnitAttackPhase(Unit_Base.eAttackMoveCategory.CombineAttackMove, true);
        }
        else if ( next != State.Init)       
        {
			ChangeStatePhase( next );
		}
	}

    //　全滅判定
    bool CheckPlayerAllDead()
    {
        // The method returns false at the first living player. It returns true only when the dead
        // count reaches PlayersList.Count, so an empty list gives false. Example: three dead
        // players make cnt reach 3 on the last one.
        int cnt = 0;

        foreach (GameObject PlayersObj in PlayersList)
        {
            if (!PlayersObj.GetComponent<Unit>().isDead)
            {
                return false;
            }

            cnt++;

            if (cnt >= PlayersList.Count)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An empty EnemysList counts as all dead, since AddDestrouCnt removes defeated enemies. In
    /// either all-dead case, the DeadUnit entry with the longest DownAnimationTime is flagged. If
    /// DeadUnit is empty, true is returned with no flag set.
    /// </summary>
    bool CheckEnemyAllDead( List < Unit > DeadUnit )
    {
        if( EnemysList.Count == 0)
        {
			List<GameObject> dead_objs = new List<GameObject>();

			for( int i = 0; i < DeadUnit.Count; i++)
			{
				dead_objs.Add(DeadUnit[i].gameObject);			
			}

			if( dead_objs.Count <= 0)
			{
				return true;
			}

			// OrderByDescending is stable, so ties keep DeadUnit order. Example: down times 1.2,
			// 2.0 and 0.8 put the 2.0 unit first.
			dead_objs = dead_objs.Select( a => a.gameObject ).OrderByDescending( t => t.GetComponent<SpineManager>().DownAnimationTime).ToList();

            //ダウン時間が一番長いこのユニットだけ、やられアニメーションが無限ループする
			dead_objs[0].GetComponent<Unit>().isLongDownTimeAnimationUnit = true;
			return true;
        }

        // With enemies still listed, each one must be flagged isDead. The first living enemy
        // returns false.
        int cnt = 0;

        foreach (GameObject EnemysObj in EnemysList)
        {
            if (!EnemysObj.GetComponent<Unit>().isDead)
            {
                return false;
            }
            cnt++;
            if (cnt >= EnemysList.Count)
            {
                //全滅

				List<GameObject> dead_objs = new List<GameObject>();

				for( int i = 0; i < DeadUnit.Count; i++)
				{
					dead_objs.Add(DeadUnit[i].gameObject);			
				}

				if( dead_objs.Count <= 0)
				{
					return true;
				}

				dead_objs = dead_objs.Select( a => a.gameObject ).OrderByDescending( t => t.GetComponent<SpineManager>().DownAnimationTime).ToList();

				//ダウン時間が一番長いこのユニットだけ、やられアニメーションが無限ループする
				dead_objs[0].GetComponent<Unit>().isLongDownTimeAnimationUnit = true;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// This counts players not flagged dead. IsBattleEnd uses zero as the wipe condition.
    /// </summary>
    public int GetArriveUnitNum()
    {
        int cnt = 0;

        foreach (GameObject PlayersObj in PlayersList)
        {
            if (!PlayersObj.GetComponent<Unit>().isDead)
            {
                cnt++;
            }
        }

        return cnt;
    }

    /// <summary>
    /// Complements GetArriveUnitNum; the two counts add up to PlayersList.Count.
    /// </summary>
    public int GetDeadUnitNum()
    {
        int cnt = 0;

        foreach (GameObject PlayersObj in PlayersList)
        {
            if (PlayersObj.GetComponent<Unit>().isDead)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Random mode seeds UnityEngine's shared generator with RundumHealSeed and then advances the
    /// seed, so the pick depends only on the seed value. This also changes later UnityEngine.Random
    /// results. Random mode needs at least one dead player, because an empty list makes the index 0
    /// lookup throw.
    /// </summary>
    public GameObject GetDeadUnitObj(bool isRandum = false)
    {
        if (isRandum)
        {
            List< GameObject > list = new List<GameObject>();

            foreach (GameObject PlayersObj in PlayersList)
            {
                if (PlayersObj.GetComponent<Unit>().isDead)
                {
                    list.Add(PlayersObj);
                }
            }
            
            UnityEngine.Random.InitState( RundumHealSeed );

            AddRundumHealSeed();
            int random = Random.Range(0, list.Count);
            return list[random];
        }


        // Non-random mode returns the first dead player in list order, or null when none is dead.
        foreach (GameObject PlayersObj in PlayersList)
        {
            if (PlayersObj.GetComponent<Unit>().isDead)
            {
                return PlayersObj;
            }
        }
        return null;
    }

    /// <summary>
    /// Only enemies still in EnemysList are counted, and of those only the ones not flagged dead.
    /// </summary>
    public int GetArriveEnemyUnitNum()
    {
        int cnt = 0;

        foreach (GameObject EnemysObj in EnemysList)
        {
            if (!EnemysObj.GetComponent<Unit>().isDead)
            {
                cnt++;
            }
        }

        return cnt;
    }

    /// <summary>
    /// This counts players whose UnitCondition reports IsImmobile.
    /// </summary>
    public int GetStanAndHyouketuUnitNum()
    {
        int cnt = 0;

        foreach (GameObject PlayersObj in PlayersList)
        {
            if (PlayersObj.GetComponent<UnitCondition>().IsImmobile())
            {
                cnt++;
            }
        }

        return cnt;
    }

    /// <summary>
    /// All three first-damage flags are set back to true on every player and enemy.
    /// </summary>
    public void ResetFirstDamageFlg()
    {
        foreach (GameObject Unit in PlayersList)
        {
            Unit.GetComponent<Unit>().isFirstStDamage = true;
            Unit.GetComponent<Unit>().isFirstRhDamage = true;
            Unit.GetComponent<Unit>().isFirstSpDamage = true;
        }
        foreach (GameObject Unit in EnemysList)
        {
            Unit.GetComponent<Unit>().isFirstStDamage = true;
            Unit.GetComponent<Unit>().isFirstRhDamage = true;
            Unit.GetComponent<Unit>().isFirstSpDamage = true;
        }
    }

    // ポーズ
    public void PauseGame()
    {
        // Pausing works only in Normal mode and only during BattlePhase or
        // PlayerAttackSelectPhase. A second call while already paused does nothing.
        if( BattlePrePost.ModeDetail != BattlePrePost.eMode.Normal )
        {
	        return;
        }


		if (_state == State.BattlePhase || _state == State.PlayerAttackSelectPhase)
        {
            bool isPause = LanritecTimeScale.Instance.IsPause();
           

            if (!isPause)
            {
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
                
                LanritecTimeScale.Instance.Pause();

                // The current state is saved before _state is overwritten with Pause.
                _resumeState = state;
                _state = State.Pause;

                GameObject[] DropObjs = GameObject.FindGameObjectsWithTag("DropObject");
                for (int i = 0; i < (DropObjs.Length); i++)
                {
                    // FindChild needs every DropObject to have an Eff_energyball child; it hides
                    // that child for the pause.
                    DropObjs[i].transform.FindChild("Eff_energyball").gameObject.SetActive(false);
                }

                // The pause window is added as a child of the object tagged UIRoot, and its
                // component is kept in _pWindowIns.
                _pWindowIns = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), _uiPauseWindowPref).GetComponent<UIBattlePauseWindow>();
            }
        }
    }

    /// <summary>
    /// Every player is reactivated and revived with 100 and true. Buff icons are flagged for
    /// refresh, skill counts recovered and all conditions cleared.
    /// </summary>
    public void RivaivalPlayersUnit()
    {
        //リバイバル
        foreach (GameObject PlayersObj in PlayersList)
        {
            PlayersObj.SetActive(true);
            PlayersObj.GetComponent<Unit>().RivaivalPlayerUnit(100, true);
            PlayersObj.GetComponent<Unit>().isReqUpdateBuffIcon = true;
            PlayersObj.GetComponent<UnitSkill>().AllSkillCountRecovery();
            PlayersObj.GetComponent<UnitCondition>().RemoveAllCondition(false, false);
            PlayersObj.GetComponent<Unit>().rsvCondition.Clear();
        }

        //ボイス
        int rand = UnityEngine.Random.Range(0, PlayersList.Count);
        VoiceController.Instance.PlayVoice(PlayersList[rand].GetComponent<Unit>().Param.UnitMID, VoiceController.eVoiceCategory.Rivaival);

        //全員リバイバルしたから、攻撃が殺しても意味がないからクリア
        AttackUnit.Clear();
        ClearAttackCountDownAllEnemy();
        StopAttackCountDownAll();
        StartAttackCountDownAll( false, true);

        // !マーク
        foreach (GameObject EnemysObj in EnemysList)
        {
            // Each enemy gets the same Txt_Bikkuri marker as a normal wave start and goes back to
            // a looping wait motion.
            GameObject Bikkuri = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Txt_Bikkuri"), transform.position, Quaternion.identity) as GameObject;
            Bikkuri.transform.parent = EnemysObj.transform;
            Bikkuri.transform.localPosition = new Vector3(1.25f, 2.5f, -1f);
            Bikkuri.transform.localScale = new Vector3(1f, 1f, 1f);

            EnemysObj.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
        }
        for ( int i = 0; i < PlayersList.Count; i++ )
        {
            // Null entries are skipped in this loop. The others move back to UnitDefaultPos over
            // 0.25.
            if ( PlayersList[i] == null ) continue;
            PlayersList[i].GetComponent<Unit>().MoveEnd();
            PlayersList[i].GetComponent<Unit>().DamageEndMoveUnitAnimation( PlayersList[i].GetComponent<Unit>().UnitDefaultPos, 0.25f);            
        }


		EnablePlayerUnitCanvasUI( false );
		// IsContinued records that a full-party revival took place.
		IsContinued = true;
    }

    /// <summary>
    /// Revives one unit with HP from AbilityParam.x truncated to int; for example, 50.7 restores
    /// 50. Only this unit's attack countdown is restarted.
    /// </summary>
    public void RivaivalTargetPlayerUnit(GameObject _rivaivalUnit,Ability_Base.AbilityParam AbilityParam, bool isSpecialCharge)
    {
        int _restoreHp = (int)AbilityParam.x;

        //显示角色
        _rivaivalUnit.SetActive(true);
        _rivaivalUnit.GetComponent<Unit>().RivaivalPlayerUnit(_restoreHp, isSpecialCharge);
        _rivaivalUnit.GetComponent<Unit>().isReqUpdateBuffIcon = true;
        _rivaivalUnit.GetComponent<UnitCondition>().RemoveAllCondition(false, false);
        _rivaivalUnit.GetComponent<Unit>().rsvCondition.Clear();

        //播放声音
        VoiceController.Instance.PlayVoice
            (_rivaivalUnit.GetComponent<Unit>().Param.UnitMID, VoiceController.eVoiceCategory.Rivaival);

        // The countdown starts before MoveEnd and the win-motion pose are applied.
        StartAttackCountDown(_rivaivalUnit.GetComponent<Unit>());        
        //攻击停止
        _rivaivalUnit.GetComponent<Unit>().MoveEnd();
        //复活姿势
        _rivaivalUnit.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.win, false);
        //隐藏画布
        EnableUnitCanvasUI(_rivaivalUnit, false);
        //復活のエフェクトをセット
        GameObject _effect = Instantiate<GameObject>(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_fukkatsu"));
        // The revival effect is placed at the unit's position but not parented, so it stays where
        // it spawned.
        _effect.transform.position = _rivaivalUnit.transform.position;

    }
}
