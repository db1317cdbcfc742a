/**
 * @file
 *   バトルシーンのゲーム全体の流れを管理・統括するクラス
 *   主なゲームの流れは下記の通り
 *   　①敵の配置　②フェーズ開始　③ターン開始　④攻撃開始　⑤ターン終了　⑥フェーズ終了　①　→　（無限ループ）
 *   　上記①〜⑥を状態更新メソッドの引数に取って処理を行う
 */

using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// バトルマネージャークラス.
/// </summary>
public partial class BattleManager : MonoBehaviour
{
	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
		// This runs before the state switch on every frame. A back-key press opens the pause in
		// any state, and the switch below still runs for this frame.
		if( SyvoraUIEvtMgr != null )
		{
			if( SyvoraUIEvtMgr.CheckPressBackkey() )
			{
				PauseGame();
			}
		}

		// チュートリアル用アイコンボタン
		if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
		{
			// In Tutorial1 the attack button's collider is switched on or off every frame, so the
			// button takes taps only while IsTutoAttack() is true. Other modes leave the collider
			// alone.
			if (IsTutoAttack())
			{
				p_Con.AttackButton.GetComponent<BoxCollider>().enabled = true;
			}
			else
			{
				p_Con.AttackButton.GetComponent<BoxCollider>().enabled = false;
			}
		}

		// 通信エラー
		if (isMultiPlay && PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
		{
			// In a multiplayer battle, a Photon client state of PeerCreated is treated as a lost
			// connection. isMultiPlay is cleared so the error is raised only once. The state moves
			// to Error, whose case does nothing, and the return skips the switch.
			BattleError();
			isMultiPlay = false;
			_state = State.Error;
			Loading.FinishConnecting();
			return;
		}

		// This switch runs one frame of the battle state machine. Many states only wait: their
		// cases are empty, and _state is changed by delayed actions, RPC handlers or other
		// methods. Most working cases change the state early so that their body runs once.
		switch (_state)
		{
			case State.InitGame:
				// ゲームの初期化
				Init();
				break;

			case State.InitFromAssetBundle:
				// マップモデルのアセットバンドル読み込みタスクを待つ

				break;

			// This sets up the next wave. It stops all attack countdowns and empties the attack
			// queue, so no unit from the previous wave still holds a turn.
			case State.NextPhaseInit:
				// 経験値・ヘイト・カメラズーム
				InitEnemyData();
				InitHateData();
				Camera.main.GetComponent<CameraController>().ChangeCameraZoomLateUpdate();
				StopAttackCountDownAll();
				AttackUnit.Clear();	// 攻撃キューを空に

				// ステージモデル取得
				SetStageData(APIBattleData.AllBattleData[NowWave].StageBGname);

				// ステージ引数からBGM再生
				LanritecSndChannel.Instance.PlayBGM
				(
					(LanritecSndEnum.eName)Enum.Parse(typeof(LanritecSndEnum.eName), APIBattleData.AllBattleData[NowWave].StageBGM, true),
					LanritecSndChannel.eSwicthBgm.Fade,
					LanritecSndGroup.eSubGroup.Non,
					0f
				);

				// トランスフォームモードボタンを変身可能状態へ
				p_Con.CheckTransformButtonMode(isStartPlayerTurn:false);

				// 初回更新にしておく
				isBattlePhaseinit = false;
				// isBattlePhaseinit is cleared on the line above, so BattlePhase restarts the
				// countdowns once for this wave. These two flags are also reset once per wave.
				isEndSetChangeNextState = false;
				isEndSetChangeNextPhaseState = false;
				//バトル開始時にプレイヤーを画面外に移動
				if(p_Con != null)
				{
					// Each living player runs MoveEnd. Null entries and dead units are skipped.
					for(int i = 0;i < PlayersList.Count;i ++)
					{
						if(PlayersList[i] == null){continue;}
						if(PlayersList[i].GetComponent<Unit>().isDead) {continue;}
						PlayersList[i].GetComponent<Unit>().MoveEnd();
					}
				}
				// ウェーブ更新
				p_Con.UpdateWave(this,(NowWave + 1), MaxWave);

				// 次のウェーブに進んだら、近距離雑魚敵モデルを出現キャンセルする。
				CheckDustEnemy();

				// Switching to ProductionWaitPhaseStart at once stops this case from running again
				// on later frames. The flow moves on only when the 1-second delayed action below
				// sets PhaseStart.
				ChangeStatePhase(State.ProductionWaitPhaseStart);
				// 1秒後に敵へ移動演出.
				StartCoroutine(LanritecUtil.Instance.DelayAction(1.0f, delegate()
				{
					// ユニットのステータス表示を消しておく
					p_Con.SetEnableUIAllUnit(false);
					// シーン演出前に変身解除する
					foreach (GameObject enemy in EnemysList)
					{
						// Enemies whose unit MID allows transformation are returned to normal form
						// before the phase-start staging.
						if (ABLoaderSpineChar.isTransformChangePossible(enemy.GetComponent<Unit>().Param.UnitMID))
						{
							enemy.GetComponent<Unit>().TransformEnd();
						}
					}
					// After the 1-second delay, control passes to PhaseStart and the transition
					// screen fades out over 1 second.
					ChangeStatePhase(State.PhaseStart);
					TransitionFade.FadeOut(1.0f);
					LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_bt_024 );
				}));
				break;

			case State.OtherPlayerLoadEndWait:
				// ヘルパープレイヤー側の終了待ち
				CheckMultiPlayersStateGest();
				break;

			case State.HostPlayerStateEndWait:
				// マスタープレイヤー側の終了待ち
				CheckMultiPlayersStateHost();
				break;

			case State.PhaseStart:
				// The state changes first, so this setup runs once per phase.
				ChangeStatePhase(State.ProductionWaitPhaseStart);

				// ＢＧＭ再生
				if ( NowWave == 0 )
				{
					// 最初のウェーブのみ、先頭を流した後は連続再生
					InitBattleTimeLine(true);
				}
				else
				{
					// InitBattleTimeLine gets true only for the first wave (NowWave == 0); every
					// later wave passes false.
					InitBattleTimeLine(false);
				}
				InitHateData();
				p_Con.InitTransformButton();	// トランスフォームボタンの変身可能と変身中判定初期化
				Camera.main.GetComponent<CameraController>().ChangeCameraZoomLateUpdate();

				if(p_Con != null)
				{
					for(int i = 0;i < PlayersList.Count;i ++)
					{
						if(PlayersList[i] == null) {continue;}
						if (PlayersList[i].GetComponent<Unit>().isDead) {continue;}
						// Each living player is placed 10 units to the left of its start position
						// on the ground (y = 0), then animated back over 1 second. For example, a
						// start x of 2 enters from x = -8. PlayerFirstPosition needs an entry for
						// every index of PlayersList.
						PlayersList[i].transform.position = new Vector3(
							PlayerFirstPosition[i].x - 10f, 0f, PlayerFirstPosition[i].z
						);	// 移動演出の前に位置設定
						PlayersList[i].GetComponent<Unit>().AppearanceMoveUnitAnimation(new Vector3(PlayerFirstPosition[i].x, 0f, PlayerFirstPosition[i].z), 1.0f);
					}
				}

				// The camera is reset only after the players have been placed.
				Camera.main.GetComponent<CameraController>().ResetActiveUnitCameraPos();		// 選択されているユニットに切り替え

				//行動力の増加・攻撃準備完了の通知
				foreach (UnitATKData atkdata in UnitAttackDatas)
				{
					// Each attack data entry's unit receives its unit code through SetName.
					atkdata.Unit.SetName(atkdata.UnitCode);
				}
				break;

			case State.ProductionWaitBossPhaseSerch:
				// This is called on every frame while the state stays
				// ProductionWaitBossPhaseSerch.
				BossStageCutIn();	// 変身後: ボス演出か、バトル開始
				break;

			case State.BattlePhase:
				// 1本ゲージをタッチで演出スキップ.
				if(Input.GetMouseButtonUp(0))
				{
					// A mouse or touch release destroys the battle-start cut-in if it still
					// exists, which skips that staging.
					if (BattleStartCutIn != null)
					{
						Destroy(BattleStartCutIn);
					}
				}

				// 戦闘開始時の更新処理
				if (isBattlePhaseinit == false)
				{
					// On the first BattlePhase frame of a wave, all countdowns start with both
					// flags false. The flag stops later frames from restarting them until
					// NextPhaseInit clears it again.
					StartAttackCountDownAll(false, false);
					isBattlePhaseinit = true;
				}
				break;

			case State.PlayerAttackWaitPhase:
				// The active unit is handled here if the local player controls it, or if it is an
				// auto unit and no combine attack is running. Once StAttackHitFlg is set, its
				// lastTiming goes as an int to the other clients, and rush data goes to all
				// clients, this one included.
				if (isGetActiveUnitisMyUnit())
				{
					//自分でコントロールする場合
					if (p_Con.GetActiveUnit().GetComponent<Unit>().StAttackHitFlg)
					{
						GetComponent<PhotonView>().RPC("SendTimingData", PhotonTargets.Others, ((int)p_Con.GetActiveUnit().GetComponent<Unit>().lastTiming));
						GetComponent<PhotonView>().RPC("SendRushDataToAll", PhotonTargets.All);
					}
				}
				else
				{
					if (p_Con.GetActiveUnit ().GetComponent<Unit>().isAutoUnit)
					{
						// During a combine attack, return ends the frame without sending anything.
						if (isNowCombineAttack)
						{
							// 合体必殺技は連続攻撃をしない. 直接ボタン
							return;
						}
						if (p_Con.GetActiveUnit().GetComponent<Unit>().StAttackHitFlg)
						{
							GetComponent<PhotonView>().RPC("SendTimingData", PhotonTargets.Others, ((int)p_Con.GetActiveUnit().GetComponent<Unit>().lastTiming));
							GetComponent<PhotonView>().RPC("SendRushDataToAll", PhotonTargets.All);
						}
					}
				}
				break;

			case State.PlayerRushAttackWaitPhase:

				// This is the rush version of the wait above. It is keyed on RushLastAttackHitFlg
				// and sends the rush special data instead.
				if (isGetActiveUnitisMyUnit())
				{
					//自分でコントロールする場合
					if (p_Con.GetActiveUnit().GetComponent<Unit>().RushLastAttackHitFlg)
					{
						GetComponent<PhotonView>().RPC("SendTimingData", PhotonTargets.Others, ((int)p_Con.GetActiveUnit().GetComponent<Unit>().lastTiming));
						GetComponent<PhotonView>().RPC("SendRushSpecialDataToAll", PhotonTargets.All);
					}
				}
				else
				{
					//オートの場合、どちらかisCpuならCPU動作
					if (p_Con.GetActiveUnit().GetComponent<Unit>().isAutoUnit)
					{
						if (isNowCombineAttack)
						{
							// 合体必殺技は連続攻撃をしない. 直接ボタン
							return;
						}

						if (p_Con.GetActiveUnit().GetComponent<Unit>().RushLastAttackHitFlg)
						{
							// For an auto unit, the rush special follows only when both
							// IsRushSpecialOK and IsSpOK are true. Otherwise the end of
							// special-attack input is broadcast with false.
							if (p_Con.GetActiveUnit().GetComponent<Unit>().IsRushSpecialOK() && p_Con.GetActiveUnit().GetComponent<Unit>().IsSpOK())
							{
								//超必殺OKならば、必殺技の攻撃に移行する。
								GetComponent<PhotonView>().RPC("SendTimingData", PhotonTargets.Others, ((int)p_Con.GetActiveUnit().GetComponent<Unit>().lastTiming));
								GetComponent<PhotonView>().RPC("SendRushSpecialDataToAll", PhotonTargets.All);
							}
							else
							{
								//超必殺OKはでなければ、連続攻撃入力を終了させる。
								GetComponent<PhotonView>().RPC("SendSpecialAttackInputEndToAll", PhotonTargets.All, false);
							}
						}
					}
				}

				break;

			// The states from here to EnemyAttackPhase only wait; other code moves them on.
			case State.PlayerAttackPhase:
				break;

			case State.PlayerRushAttackInputPhase:
				break;
			case State.PlayerRushAttackPhase:
				break;
			case State.PlayerRushSpecialAttackInputPhase:
				break;
			case State.EnemyAttackPhase:
				break;

			// Only units that are alive and whose CountDownNum has reached 0 or below join this
			// turn's queue.
			case State.AttackInitPhase:

				// ユーザーのSPで更新
				p_Con.RemoveTotalDamage();

				if (isMultiPlay)
				{
					// In multiplayer only the master computes the order. Other clients do nothing
					// here and take the result from the RPCs below.
					if (p_Mgr.GetisMasterClient)
					{
						// 「行動値(HP)」の大小チェック開始・ランダムジェネレーター作成開始
						float[] userInfoBaseMp = new float[UnitAttackDatas.Count];
						// This is a snapshot of every CountDownNum in UnitAttackDatas order, dead
						// and still-counting units included. It is later sent with
						// SetAttackUnitDataToAll.
						for (int i = 0; i < UnitAttackDatas.Count; i ++)
						{
							userInfoBaseMp [i] = UnitAttackDatas[i].CountDownNum;
						}

						// 行動値を比較し攻撃キューに登録
						List<GameObject> tempObjs = new List<GameObject>();
						// The order keeps the lowest count seen so far at the front, and every
						// other unit goes to the back. Example: counts A = -2, B = -5, C = -1, in
						// that order. A is inserted first, giving [A] with lowest -2. B is
						// inserted first, giving [B, A] with lowest -5. C is greater than -5, so
						// it is added at the end, giving [B, A, C].
						float LowestMpNum = 0f;//最小値初期化
						foreach (UnitATKData atkData in UnitAttackDatas)
						{
							// 死亡状態・行動値（現HP）
							if (atkData.Unit.isDead)
							{
								continue;
							}
							if (atkData.CountDownNum > 0f)
							{
								continue;
							}

							// Because the test is >=, a unit that ties the current lowest count
							// takes the front, ahead of the earlier unit.
							if (LowestMpNum >= atkData.CountDownNum)
							{
								// Insert・先頭優先のリストに追加
								tempObjs.Insert(0, atkData.UnitObj);
								LowestMpNum = atkData.CountDownNum;
							}
							else
							{
								// Add・現状のリストにあるユニットより優先度が低いのでリストの一番後ろに追加
								tempObjs.Add(atkData.UnitObj);
							}
						}

						// Each queued unit is broadcast in order as an index into the player or
						// enemy list plus its isEnemy flag, so every client builds the same queue.
						for (int i = 0; i < tempObjs.Count; i ++)
						{
							// どっちが攻撃しているか、攻撃インデックスの神化分からどっち側へ攻撃(アイコン)を出すかに使用
							if ( tempObjs[i].GetComponent<Unit>().isEnemy == false )
							{
								GetComponent<PhotonView>().RPC ("InsertAttackUnitToAll", PhotonTargets.All, GetPlayerIndex(tempObjs[i]), tempObjs[i].GetComponent<Unit>().isEnemy);
							}
							else
							{
								GetComponent<PhotonView>().RPC ("InsertAttackUnitToAll", PhotonTargets.All, GetEnemyIndex(tempObjs[i]), tempObjs[i].GetComponent<Unit>().isEnemy);
							}
						}

						// With no unit ready, play returns to BattlePhase. The break skips the
						// remaining RPCs.
						if (tempObjs.Count == 0)
						{
							// 攻撃するキャラがいないとき
							ChangeStatePhase(State.BattlePhase);
							break;
						}

						// 最優先が味方or敵で呼び出すRPC変更
						if ( tempObjs[0].GetComponent<Unit>().isEnemy == false )
						{
							// The front unit is broadcast as the attacker, together with the count
							// snapshot, through a player or enemy index.
							GetComponent<PhotonView>().RPC("SetAttackUnitDataToAll", PhotonTargets.All, GetPlayerIndex(tempObjs[0]), tempObjs[0].GetComponent<Unit>().isEnemy, userInfoBaseMp); // 攻撃側のMP情報を渡している
						}
						else
						{
							GetComponent<PhotonView>().RPC("SetAttackUnitDataToAll", PhotonTargets.All, GetEnemyIndex(tempObjs[0]), tempObjs[0].GetComponent<Unit>().isEnemy, userInfoBaseMp); // 攻撃側のMP情報を渡している
						}

						// The master's eight random seeds are sent to all clients through
						// InitGestPlayer.
						GetComponent<PhotonView>().RPC("InitGestPlayer", PhotonTargets.All, RundumDamageSeed, RundumHealSeed, RundumCriticalSeed, RundumEnchantSeed, 
						                               RundumLotUnitSeed, RundumEnemyMotionSeed, RundumEnemyAttackTypeSeed, RundumEnemyAttackTypeAttributeSeed);
					}
				}
				else
				{
					// 「行動値(HP)」の大小チェック開始・ランダムジェネレーター作成開始
					float LowestMpNum = 0f;//最小値初期化

					// In single play the same ordering rule writes straight into AttackUnit, with
					// no RPCs.
					foreach (UnitATKData atkData in UnitAttackDatas)
					{
						// 死亡状態・行動値（現HP）
						if (atkData.Unit.isDead)
						{
							continue;
						}
						if (atkData.CountDownNum > 0f)
						{
							continue;
						}

						if (LowestMpNum >= atkData.CountDownNum)
						{
							// Insert・先頭優先のリストに追加
							AttackUnit.Insert(0, atkData.Unit);
							LowestMpNum = atkData.CountDownNum;
						}
						else
						{
							// Add・現状のリストにあるユニットより優先度が低いのでリストの一番後ろに追加
							AttackUnit.Add(atkData.Unit);
						}
					}
					//攻撃する順番が決まった
					if (AttackUnit.Count != 0)
					{
						// When the front unit is a player unit, the player turn is set up. An
						// enemy front unit goes to EnemyAttackSelectPhase instead.
						if (AttackUnit[0].isEnemy == false)
						{
							// If a combine attack is reserved and CheckCombineAttack passes, the
							// front unit becomes active, the combine attack starts, and return
							// skips the normal turn setup. Otherwise the reservation is cancelled
							// and its UI object is hidden.
							if (isCombineAttackReserve)
							{
								if (CheckCombineAttack())
								{
									p_Con.SetActiveUnit(AttackUnit[0].gameObject);			// アクティブユニット設定
									p_Con.OnStartCombineAttack();
									return;
								}
								else
								{
									isCombineAttackReserve = false;
									p_Con._transformReserveObject.SetActive(false);

									// 変身側の侵入不可だったバーカントの色を戻す
									p_Con.InitTransformButton();
								}
							}
							// The player's turn begins. The attack button is enabled and the
							// transform button mode is checked for the start of the player's turn.
							ChangeStatePhase(State.PlayerAttackSelectPhase);
							//攻撃ボタンを有効化
							p_Con.SetAttackButton(PlayerController.eAttackButtonState.Enable);

							// トランスフォームモードボタンを変身可能状態へ
							p_Con.CheckTransformButtonMode(isStartPlayerTurn:true);

							// 自身にターンボタンのオーラを起動
							if (AttackUnit[0]._spCont >= 1000f)
							{
								// An _spCont of 1000 or more marks the unit ready for its SP
								// attack and shows that on its character.
								AttackUnit[0].SpOkFlg = true;
								p_Con.SetCharaSpReady(AttackUnit[0].gameObject, true);
							}

							AttackUnit[0].TurnCirecle.SetActive(true);

							// The turn voice plays only when no combine attack is still reserved.
							if (!isCombineAttackReserve)
							{
								// チェイン中に攻撃が回ってくるとセリフが重なるので演出が終わるまで再生しない
								VoiceController.Instance.PlayVoice(AttackUnit[0].Param.UnitMID, VoiceController.eVoiceCategory.Turn);
							}

							// 攻撃術の魔法陣のエフェクト.
							if (!p_Con.isAutoModeRPG)
							{
								// Outside auto mode, the turn effect is created at the manager's
								// position and linked to the unit's attack position icon.
								GameObject backrp = (GameObject)Instantiate(
									ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_trunPrefab"), this.transform.position, Quaternion.identity
								);
								backrp.GetComponent<TurnEffectScript>().SetUp(AttackUnit[0]._atkPosIconInstance, AttackUnit[0].gameObject);
								p_Con.SetAttackButton(PlayerController.eAttackButtonState.Enable);
							}
							//自分が行動値の中に攻撃権が来たら、自分の周りの行動回数アイコンを表示する。
							AttackUnit[0].SetPosIconObj(0, true);
						}
						else
						{
							ChangeStatePhase(State.EnemyAttackSelectPhase);
						}

						// Both sides finish by setting the front unit as the active unit.
						p_Con.SetActiveUnit(AttackUnit[0].gameObject);			// アクティブユニット設定
					}
					else
					{
						// 攻撃するキャラがいないとき
						ChangeStatePhase(State.BattlePhase);
					}

					// In Tutorial1 and Tutorial2 the tutorial moves on according to whether the
					// front unit is an enemy. This runs only when the queue is not empty.
					if ((BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 ||
					     BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2) && AttackUnit.Count != 0)
					{
						// ユーザー最配置だと一度ターンがスルーされてしまうときがあるため
						// もしターンキャラがユーザーの場合はチュートリアル進行
						TutorialAttackStep(is_enemy: AttackUnit[0].isEnemy);
					}
				}
				break;

			case State.PlayerAttackSelectPhase:

				// In multiplayer this state does nothing here; the start comes through
				// PlayerAttackStartWaitPhase instead.
				if (isMultiPlay)
				{
					return;
				}

				// A normal attack starts on the select input or in auto mode. Otherwise a positive
				// InputPlayerActiveSkillSelect starts an active skill. If neither holds, the frame
				// waits.
				if (isInputPlayerAttackSelect || p_Con.isAutoModeRPG)
				{
					//プレイヤーが攻撃する時
					PlayerAttackStartDataSetSingle();
				}
				else if(InputPlayerActiveSkillSelect > 0)
				{
					//アクティブスキルが選択された時
					PlayerActiveSkillStartDataSetSingle();
				}
				break;

			case State.PlayerAttackStartWaitPhase:

				//他プレイヤーの同期、終了状態確認
				if (isMultiPlay)
				{
					// Each frame the attack start is checked against the other players until they
					// are in sync.
					PlayerAttackStartDataSetMulti();
				}
				break;

			case State.PlayerActiveSkillStartWaitPhase:

				//他プレイヤーの同期、終了状態確認
				if (isMultiPlay)
				{
					// This is the same sync wait, for an active-skill start.
					PlayerActiveSkillStartDataSetMulti();
				}
				break;

			case State.EnemyAttackSelectPhase:
				// This is called on every frame while the state stays EnemyAttackSelectPhase.
				EnemyAttackStartDataSet();
				break;

			case State.EnemySPChagePhase:
				break;

			case State.PlayerAttackEndPhase:
				//プレイヤーの攻撃判定処理終了待ち
				UseHostOnlySyncAllHPDataAndResetUnitAttack(Unit_Base.eAttackMoveCategory.NormalAttackMove, true);
				break;

			case State.EnemyAttackEndPhase:
				//敵の攻撃判定処理終了待ち
				UseHostOnlySyncAllHPDataAndResetUnitAttack(Unit_Base.eAttackMoveCategory.NormalAttackMove, false);
				break;

			case State.PlayerSPAttackEndPhase:
				//プレイヤーの超攻撃判定処理終了待ち
				UseHostOnlySyncAllHPDataAndResetUnitAttack(Unit_Base.eAttackMoveCategory.SPAttackMove, true);
				break;

			case State.EnemySPAttackEndPhase:
				//敵の超攻撃判定処理終了待ち
				UseHostOnlySyncAllHPDataAndResetUnitAttack(Unit_Base.eAttackMoveCategory.SPAttackMove, false);
				break;

			case State.CombineAttackEndPhase:
				//味方の合体攻撃判定処理終了待ち
				UseHostOnlySyncAllHPDataAndResetUnitAttack(Unit_Base.eAttackMoveCategory.CombineAttackMove, true);
				break;

			// The normal, SP and combine end checks all share one turn-end handling.
			case State.AttackEndCheckPhase:
			case State.SPAttackEndCheckPhase:
			case State.CombineAttackEndCheckPhase:
				{
					//チュートリアル用
					if (TutorialTfAttackedStep())
					{
						return;
					}

					//ターン終了時の更新処理
					if (isMultiPlay)
					{
						if (p_Mgr.GetisMasterClient)
						{
							// In multiplayer only the master broadcasts the turn end. Other
							// clients do nothing in this state.
							GetComponent<PhotonView>().RPC("SetAttackEndUnitDataToAll", PhotonTargets.All);
						}
					}
					else
					{
						//途中に死んでしまった場合に、gamelogic側で全体更新が出来ないため、
						//locigをまわるループの最初で更新をもう一度行う。
						foreach (UnitATKData atkData in UnitAttackDatas)
						{
							if (atkData.Unit == null)
							{
								continue;
							}
							atkData.Unit.DamageAllEnd();
						}

						// The side of the unit that just acted is recorded before the queue can
						// lose its front entry. The tutorial step at the end uses it.
						bool isEnemyTurn = false;
						if (AttackUnit.Count != 0)
						{
							//登録した連続攻撃回数を減らして、0になったかチェック
							isEnemyTurn = AttackUnit[0].GetComponent<Unit>().isEnemy;
							// AttackCount counts the hits a unit has left this turn. With 1 left,
							// its countdown restarts, the count goes back to the default, and the
							// unit leaves the queue. Example: a count of 3 goes to 2, then 1, and
							// is removed at the next check, so the unit acts three times.
							if (AttackUnit[0].GetComponent<Unit>().Param.AttackCount == 1)
							{
								//余計な、AttackCounterの既存コードを踏み潰す。
								StartAttackCountDown(AttackUnit[0], true);

								AttackUnit[0].GetComponent<Unit>().Param.AttackCount =
									AttackUnit[0].GetComponent<Unit>().DefaultParam.AttackCount;
								//連続回数を減らしたことを通知
								AttackUnit[0].AttackAllEnd();
								//終わったので消す
								AttackUnit.RemoveAt(0);
							}
							else
							{
								// Otherwise the count drops by one and is kept at 1 or more. The
								// unit stays at the front and acts again.
								AttackUnit[0].GetComponent<Unit>().Param.AttackCount
									= AttackUnit[0].GetComponent<Unit>().Param.AttackCount - 1;

								if (AttackUnit[0].GetComponent<Unit>().Param.AttackCount <= 1)
								{
									AttackUnit[0].GetComponent<Unit>().Param.AttackCount = 1;
								}
							}
						}


						//残りのターン内での行動回数はない＝敵味方どちらかが０体になった、場合
						if (AttackUnit.Count == 0)
						{
							// With the queue empty, the turn ends and there is no active unit.
							ChangeStatePhase(State.BattlePhase);
							p_Con.SetActiveUnit(null);			// アクティブユニット設定

							//ダンジョンの全滅までのバトル中断
							if (GetExStageId() == 1)
							{
								// For extra stage ID 1 the time is updated. Once
								// BattleEndTypeAttackCntNum reaches 0 or below, the phase ends.
								p_Con.UpdateTime();
								if (BattleEndTypeAttackCntNum <= 0)
								{
									ChangeStatePhase(State.PhaseEnd);
									p_Con.SetActiveUnit(null);			// アクティブユニット設定
								}
							}
						}
						else
						{
							//ターンの変わり目でSPの初期化
							p_Con.RemoveTotalDamage();

							// The next front unit gets the same turn setup as in AttackInitPhase,
							// combine-attack check included.
							if (AttackUnit[0].isEnemy == false)
							{
								if (isCombineAttackReserve)
								{
									if (CheckCombineAttack())
									{
										p_Con.SetActiveUnit(AttackUnit[0].gameObject);			// アクティブユニット設定
										p_Con.OnStartCombineAttack();
										return;
									}
									else
									{
										isCombineAttackReserve = false;
										p_Con._transformReserveObject.SetActive(false);

										// 変身側の侵入不可だったバーカントの色を戻す
										p_Con.InitTransformButton();
									}
								}

								ChangeStatePhase(State.PlayerAttackSelectPhase);
								//攻撃ボタンを有効化
								p_Con.SetAttackButton(PlayerController.eAttackButtonState.Enable);

								// トランスフォームモードボタンを変身可能状態へ
								p_Con.CheckTransformButtonMode(isStartPlayerTurn:true);

								// As at turn start, an _spCont of 1000 or more shows the SP-ready
								// state.
								if (AttackUnit[0]._spCont >= 1000f)
								{
									AttackUnit[0].SpOkFlg = true;
									p_Con.SetCharaSpReady(AttackUnit[0].gameObject, true);
								}

								AttackUnit[0].TurnCirecle.SetActive(true);

								if (!isCombineAttackReserve)
								{
									// チェイン中に攻撃が回ってくるとセリフが重なるので演出が終わるまで再生しない
									VoiceController.Instance.PlayVoice(AttackUnit[0].Param.UnitMID, VoiceController.eVoiceCategory.Turn);
								}

								// 攻撃術の魔法陣のエフェクト.
								if (!p_Con.isAutoModeRPG)
								{
									// Outside auto mode, the turn effect is created again for the
									// new front unit.
									GameObject backrp = (GameObject)Instantiate(
										ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_trunPrefab"), this.transform.position, Quaternion.identity
									);
									backrp.GetComponent<TurnEffectScript>().SetUp(AttackUnit[0]._atkPosIconInstance, AttackUnit[0].gameObject);
									p_Con.SetAttackButton(PlayerController.eAttackButtonState.Enable);
								}
								//自分が行動値の中に攻撃権が来たら、自分の周りの行動回数アイコンを表示する。
								AttackUnit[0].SetPosIconObj(0, true);
							}
							else
							{
								ChangeStatePhase(State.EnemyAttackSelectPhase);
							}

							// A null front entry compares equal to null, and so does a destroyed
							// Unity object. In either case the break skips activating it and the
							// tutorial step.
							if (AttackUnit[0] == null)
							{
								break;
							}
							p_Con.SetActiveUnit(AttackUnit[0].gameObject);			// アクティブユニット設定

							if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 ||
								BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
							{
								// ユーザー最配置だと一度ターンがスルーされてしまうときがあるため
								// もしターンキャラがユーザーの場合はチュートリアル進行
								TutorialAttackStep(is_enemy: AttackUnit[0].isEnemy);
							}
						}


						if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 ||
							BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2)
						{
							// In the tutorial modes every single-play end check reports the side
							// of the unit that just acted.
							TutorialAttackedStep( is_enemy: isEnemyTurn );
						}
					}
				}
				break;

			case State.SPAttackPhase:
				break;

			//合体必殺技_カットイン演出.
			case State.CombineCutInPhase:
				break;
			//合体必殺技・適正チェック.
			case State.CombineAttackWaitPhase:
				break;
			//合体必殺技・演出.
			case State.CombineAttackPhase:
				break;
			//合体必殺技・完了.
			case State.CombineAttackFinishStartPhase:
				break;

			//合体必殺技・演出終了.
			case State.CombineAttackFinishPhase:
				break;
			//合体必殺技・終了処理.
			case State.CombineFinishPhase:
				break;

			case State.PhaseEnd:
				// isDeadAllEnemy is reset whether the battle ends or the next wave follows.
				isDeadAllEnemy = false;

				if (IsBattleEnd())
				{
					// isNowResult makes sure the battle-end staging is scheduled only once.
					if (isNowResult)
					{
						return;
					}
					_state = State.ProductionWaitPhaseEnd;
					isNowResult = true;

					//全てのプレイヤーキャラから任意状態異常を削除.
					for(int i = 0;i < PlayersList.Count;i ++)
					{
						if(PlayersList[i] == null){continue;}
						// Conditions are removed from every player with the no-argument call. The
						// next-wave branch uses (true, true) instead.
						PlayersList[i].GetComponent<UnitCondition>().RemoveAllCondition();
					}

					// After 1.5 seconds the state moves to ResultApi. After 2.5 seconds the
					// success or failure staging plays.
					StartCoroutine(LanritecUtil.Instance.DelayAction(1.5f, delegate()
					{
						_state = State.ResultApi;
						// The user's stamina is saved at this point.
						clear_stamina = DataUserInfo.Data.User.Stamina;		// 撤退時に変化するため維持
						//途中終了バグが原因のアクティブスキルのSE止める
						iTween.tweens.Clear();
						isLastEnemy = false;
						SetBattleEnd(false);
					}));
					// バトルのにゲージ満たしの演出.
					StartCoroutine(LanritecUtil.Instance.DelayAction(2.5f, delegate()
					{
						// 一本目ゲージ成功の場合.
						if (IsAchieveStar(0))
						{
							// リザルト曲に切り替え.
							if (APIBattleData.AllBattleData[NowWave-1].StageBGM == "bgm_004"
								|| APIBattleData.AllBattleData[NowWave-1].StageBGM2 == "bgm_004")
							{
								// The BGM names of wave NowWave-1 pick the result track: bgm_004
								// leads to bgm_005, bgm_007 leads to bgm_006, and any other name
								// plays bgm_005. Enum.Parse ignores case and throws for a name
								// with no enum member.
								LanritecSndChannel.Instance.PlayBGM
								(
									(LanritecSndEnum.eName)Enum.Parse ( typeof(LanritecSndEnum.eName), "bgm_005", true ),
									LanritecSndChannel.eSwicthBgm.Stop,
									LanritecSndGroup.eSubGroup.Non,
									0f
								);
							}
							else if (APIBattleData.AllBattleData[NowWave-1].StageBGM == "bgm_007"
								|| APIBattleData.AllBattleData[NowWave-1].StageBGM2 == "bgm_007")
							{
								LanritecSndChannel.Instance.PlayBGM
								(
									(LanritecSndEnum.eName)Enum.Parse ( typeof(LanritecSndEnum.eName), "bgm_006", true ),
									LanritecSndChannel.eSwicthBgm.Stop,
									LanritecSndGroup.eSubGroup.Non,
									0f
								);
							}
							else
							{
								LanritecSndChannel.Instance.PlayBGM
								(
									(LanritecSndEnum.eName)Enum.Parse ( typeof(LanritecSndEnum.eName), "bgm_005", true ),
									LanritecSndChannel.eSwicthBgm.Stop,
									LanritecSndGroup.eSubGroup.Non,
									0f
								);
							}
							// ゲージが成功したアニメ.
							for(int i = 0;i < PlayersList.Count;i ++)
							{
								if(PlayersList[i] == null){continue;}
								// Every player that is not null plays the win animation, looped.
								PlayersList[i].GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.win, true);
							}

							// ゲージが成功で勝利セリフ.
							if (p_Con.GetActiveUnit() != null)
							{
								VoiceController.Instance.PlayVoice
								(
									p_Con.GetActiveUnit().GetComponent<Unit>().Param.UnitMID,
									VoiceController.eVoiceCategory.Win
								);
							}
							// The finish cut-in is parented to the unit UI camera at local z 5
							// with scale 1, and the unit canvas UI is hidden.
							BattleFinishCutIn = (GameObject)Instantiate(Resources.Load (Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlefinish"), Vector3.zero, Quaternion.identity);
							BattleFinishCutIn.transform.parent = Camera.main.GetComponent<CameraController>().BattleUnitUICamera.transform;
							BattleFinishCutIn.transform.localPosition = new Vector3(0, 0, 5.0f);
							BattleFinishCutIn.transform.localScale = new Vector3(1, 1, 1);
							EnableAllUnitCanvasUI(false);
						}
						else
						{
							/// 一本目ゲージが失敗の場合.
							LanritecSndChannel.Instance.ChangeMainGroupVolume
							(
								LanritecSndGroup.eMainGroup.BGM,
								0.0f,
								-0.5f
							);
							// The failure cut-in uses the same placement after the BGM group
							// volume call, then bgm_038_1 plays.
							BattleFailedCutIn = (GameObject)Instantiate(Resources.Load (Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlefailed"), Vector3.zero, Quaternion.identity);
							BattleFailedCutIn.transform.parent = Camera.main.GetComponent<CameraController>().BattleUnitUICamera.transform;
							BattleFailedCutIn.transform.localPosition = new Vector3(0, 0, 5.0f);
							BattleFailedCutIn.transform.localScale = new Vector3(1, 1, 1);
							EnableAllUnitCanvasUI(false);

							//Failed専用曲.
							LanritecSndChannel.Instance.PlayBGM
							(
								(LanritecSndEnum.eName)Enum.Parse ( typeof(LanritecSndEnum.eName), "bgm_038_1", true ),
								LanritecSndChannel.eSwicthBgm.Stop,
								LanritecSndGroup.eSubGroup.Non,
								0f
							);
						}
					}));
				}
				else
				{
					// The battle continues, so the wave ends. Damage is finished for every unit
					// that is not null.
					foreach (UnitATKData atkData in UnitAttackDatas)
					{
						if (atkData.Unit == null)
						{
							continue;
						}
						atkData.Unit.DamageAllEnd();
					}

					//最後に行動したものは、まだ行動値が減っていないのでここでアクションさせる
					if (AttackUnit.Count != 0)
					{
						// The last unit to act leaves the queue here with AttackAllEnd.
						AttackUnit[0].AttackAllEnd();
						//行動力は減らしたので、リストから削除
						AttackUnit.RemoveAt(0);
					}

					for(int i = 0;i < PlayersList.Count;i ++)
					{
						if(PlayersList[i] == null){continue;}
						PlayersList[i].GetComponent<UnitCondition>().RemoveAllCondition(true,true);
					}

					// The state ends in ProductionWaitPhaseStart, which has no case in this
					// switch, so this branch runs once. The fade callback below moves on to
					// NextPhaseInit.
					ChangeStatePhase(State.ProductionWaitPhaseEnd);
					ChangeStatePhase(State.ProductionWaitPhaseStart);
					//NextPhaseのための演出
					if(p_Con != null)
					{
						for(int i = 0;i < PlayersList.Count;i ++)
						{
							//画面外まで移動していくだけ
							if(PlayersList[i] == null){continue;}
							// Each player walks 15 units to the right over 1.5 seconds.
							PlayersList[i].GetComponent<Unit>().AppearanceMoveUnitAnimation(new Vector3(PlayersList[i].transform.position.x + 15f,0f, PlayersList[i].transform.position.z), 1.5f,false);
						}
					}
					// ウェーブ進行の暗転演出
					TransitionFade.gameObject.SetActive(true);
					LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_bt_023 );
					// When the 1.5-second fade-in finishes, the next wave is set up.
					TransitionFade.FadeIn(1.5f, delegate()
					{
						ChangeStatePhase(State.NextPhaseInit);
					});
				}
				break;

			case State.Pause:
				if(_pWindowIns != null)
				{
					// The pause window's selection is checked every frame. None keeps waiting, and
					// clearing _pWindowIns stops a choice from being handled twice.
					switch(_pWindowIns.Sel)
					{
					case UIBattlePauseWindow.eSelect.Continue:
						// Continue returns to _resumeState.
						ChangeStatePhase(_resumeState);
						_pWindowIns = null;
						break;
					case UIBattlePauseWindow.eSelect.ToDangeon:
						StartCoroutine(LanritecUtil.Instance.DelayAction( 0.75f, delegate()
						{
							// ホームに戻る
							GameManager.FinishGameState( GameManager.eDicideNextGameState.ToHome );
						} ));
						// ResultApi is set at once, so the battle-end API starts on the next
						// frame, while the delayed action returns to home after 0.75 seconds.
						_state = State.ResultApi;
						_pWindowIns = null;
						break;
					case UIBattlePauseWindow.eSelect.Withdraw:
						// Withdraw ends the battle with true, saves stamina, goes to ResultApi,
						// and shows the failure cut-in with bgm_038.
						SetBattleEnd(true);
						clear_stamina = DataUserInfo.Data.User.Stamina;		// 撤退時に変化するため維持

						_state = State.ResultApi;
						_pWindowIns = null;

						BattleFailedCutIn = (GameObject)Instantiate(Resources.Load (Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlefailed"), Vector3.zero, Quaternion.identity);
						BattleFailedCutIn.transform.parent = Camera.main.GetComponent<CameraController>().BattleUnitUICamera.transform;
						BattleFailedCutIn.transform.localPosition = new Vector3(0, 0, 5.0f);
						BattleFailedCutIn.transform.localScale = new Vector3(1, 1, 1);
						EnableAllUnitCanvasUI(false);
						//撤退専用曲.
						LanritecSndChannel.Instance.PlayBGM
						(
							(LanritecSndEnum.eName)Enum.Parse ( typeof(LanritecSndEnum.eName), "bgm_038", true ),
							LanritecSndChannel.eSwicthBgm.Stop,
							LanritecSndGroup.eSubGroup.Non,
							0f
						);
						break;

					case UIBattlePauseWindow.eSelect.None:
					default:
						break;
					}
				}
				break;

			case State.ContinueMode:
				// コンティニューウィンドウの処理.
				if(_cWindowIns != null)
				{
					// The continue window is checked the same way.
					switch(_cWindowIns.Sel)
					{
					case UIContinueWindow.eSelect.Continue:
						// 全キャラR回復.
						RivaivalPlayersUnit();
						// Continue revives the players and resumes from BattlePhase.
						ChangeStatePhase(State.BattlePhase);
						// 味方のターンからの再開になる場合か、ただトランスフォームボタンの操作が戻ってこないので、
						//  この処理は一応残しておきます.
						p_Con.InitTransformButton();
						_cWindowIns = null;
						break;
					case UIContinueWindow.eSelect.Withdraw:
						//戻りボタンを表示しない
						SetBattleEnd(true);
						clear_stamina = DataUserInfo.Data.User.Stamina;		// 撤退時に変化するため維持

						_state = State.ResultApi;
						_cWindowIns = null;

						BattleFailedCutIn = (GameObject)Instantiate(Resources.Load (Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlefailed"), Vector3.zero, Quaternion.identity);
						BattleFailedCutIn.transform.parent = Camera.main.GetComponent<CameraController>().BattleUnitUICamera.transform;
						BattleFailedCutIn.transform.localPosition = new Vector3(0, 0, 5.0f);
						BattleFailedCutIn.transform.localScale = new Vector3(1, 1, 1);
						EnableAllUnitCanvasUI(false);
						//撤退専用曲.
						LanritecSndChannel.Instance.PlayBGM
						(
							(LanritecSndEnum.eName)Enum.Parse ( typeof(LanritecSndEnum.eName), "bgm_038", true ),
							LanritecSndChannel.eSwicthBgm.Stop,
							LanritecSndGroup.eSubGroup.Non,
							0f
						);
						break;

					case UIContinueWindow.eSelect.None:
					default:
						break;
					}
				}

				break;

				// バトル終了API.
			case State.ResultApi:

				// The state changes before the coroutine starts, so BattleEndApiWait starts only
				// once.
				_state = State.ResultApiWait;
				StartCoroutine (BattleEndApiWait ());

				break;

			case State.ResultApiWait:

				// This state does nothing here; it leaves only when _state is changed elsewhere.
				break;

			case State.ToResult:
				// Extra quests, a Win result, or multiplayer go to the Result scene. Setting
				// Result at once stops this case from running again.
				if(GetBattleData().ExtraQuestTypeId != 0 || DataCommon.Data.ToBattleEnd.battle_result == Api_09002_BattleEnd.eResult.Win || isMultiPlay)
				{
					_state = State.Result;

					// After 5 seconds the UI is disabled, the Result sub scene loads, and the
					// state becomes GameEnd.
					StartCoroutine(LanritecUtil.Instance.DelayAction(5.0f, delegate()
					                                      {
						p_Con.SetUIDisable();
						LanritecSceneManager.Instance.LoadSubScene("Result", true);
						_state = State.GameEnd;
					}));

					// チュートリアル: バトル終了後、リザルトに飛ぶところ(遷移後です).
					switch( BattlePrePost.ModeDetail )
					{
						case BattlePrePost.eMode.Tutorial2:
							// Tutorial2 and Tutorial3 report their battle-end KPI. Other modes
							// skip this.
							Api_23003_TutorialLucky.ApiComm(
								Api_23003_TutorialLucky.eKPI.Battle2nd_End, false
							);
							break;
						case BattlePrePost.eMode.Tutorial3:
							Api_23003_TutorialLucky.ApiComm(
								Api_23003_TutorialLucky.eKPI.Battle3rd_End, false
							);
							break;
					}
				}
				else
				{
					// 任意のエクストラクエスト以外でバトル終了したら、前の画面に戻る.
					_state = State.Result;
					// All other cases go back to the previous screen with StackPop after 2
					// seconds.
					StartCoroutine(LanritecUtil.Instance.DelayAction(2.0f, delegate()
					{
						GameManager.FinishGameState ( GameManager.eDicideNextGameState.StackPop );
						_state = State.GameEnd;
					}));
				}
				break;

				/// チュートリアル: チュートリアルフェーズまで
			case State.Tutorial:
				// This runs on every frame while the state stays Tutorial.
				TutorialStep();
				break;

			case State.MessageWait:
				if (tuto_state == eTutoState.Tutorial13_3)
				{
					// At tutorial step 13_3 a tap while the story waits resumes time and enters
					// rush input with a forced Perfect timing.
					if (StoryBase.IsWaitTrigger && Input.GetMouseButtonUp(0))
					{
						LanritecTimeScale.Instance.Resume();

						ChangeStatePhase(State.PlayerRushAttackInputPhase);
						PlayersList[0].GetComponent<Unit>().lastTiming = Unit.eTiming.Perfect;
						//ボタンメッセージを送り次へ.
						StoryBase.SetTrigger();

						//NGUIのタッチイベント用変数をtrueにすれば、1フレームの通過させられる
						PlayersList[0].GetComponent<Unit>().isRushInputNowFlg = true;
						// The attack button shows as pressed for 0.1 seconds, then becomes
						// disabled.
						p_Con.SetAttackButton(PlayerController.eAttackButtonState.NowPress);
						StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, delegate()
						{
							p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable);
						}));
						LanritecSndChannel.Instance.PlaySE ( LanritecSndEnum.eName.se_ui_bt_012 );
					}
				}
				break;

			// Error and ErrorEnd have no handling in this switch.
			case State.Error:
				break;

			case State.ErrorEnd:
				break;
		}
	}
}
