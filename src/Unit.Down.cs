/*
 * Handles a battle unit's death, revival and end-of-action transitions, and applies each hit's
 * ability effects to its targets. DownStart either revives the unit through a skill or marks it
 * dead. On death it removes the unit from the battle manager's attack queue, spawns enemy drops
 * (energy balls, coins, treasure boxes) and gives SP gauge to every player. The attack-end methods
 * send the unit home, restart an enemy's SP countdown coroutine, switch the manager to the next
 * phase and queue attribute-down conditions on weak targets. Combined rush ends are counted on the
 * shared manager; once all participants finish, each one tweens home and only the main unit starts
 * the finish animation. HitAbility pairs each ability parameter index i with the target group
 * _attackTargetObjs[i].
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Unit : MonoBehaviour
{
	/// <summary>
	/// ユニット初期処理.
	/// </summary>
	public void DownStart()
	{
		// A positive single-target revive value takes the revive path and returns at once, so
		// isDead, the attack list, drops and SP redistribution are all skipped.
		if (_baseSkill.GetRevive(Skill_Base.eTargetType.Fr_Single) > 0)
		{
			//蘇生スキル
			RivaivalUnitStart();
			// Sends the revived unit back to UnitDefaultPos over 0.25 seconds.
			DamageEndMoveUnitAnimation(UnitDefaultPos, 0.25f);
			return;
		}
		else if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 &&
			!isEnemy)
		{
			// In Tutorial1 a player unit's down switches the manager to the Tutorial state and
			// returns early, leaving isDead false and skipping voices, list removal and SP
			// changes.
			b_Mgr.state = BattleManager.State.Tutorial;
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.down, false);
			_unitState = Unit_Base.eUnitState.Death;
			return;
		}
		else
		{
			// Down1 plays when the manager's arrived count for that side is exactly 1, otherwise
			// Down2; the same rule holds for player and enemy units.
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.down, false);
			_unitState = Unit_Base.eUnitState.Death;

			// ダウンボイス
			if (!isEnemy)
			{
				// 自プレイヤー
				if (b_Mgr.GetArriveUnitNum() == 1)
				{
					// プレイヤー（到達）全滅
					VoiceController.Instance.PlayVoice(
							Param.UnitMID,
							VoiceController.eVoiceCategory.Down1
					);
				}
				else
				{
					// プレイヤー（到達）キャラ死亡
					VoiceController.Instance.PlayVoice(
							Param.UnitMID,
							VoiceController.eVoiceCategory.Down2
					);
				}
			}
			else
			{
				// 敵プレイヤー
				if (b_Mgr.GetArriveEnemyUnitNum() == 1)
				{
					// 敵（到達）全滅
					VoiceController.Instance.PlayVoice(
							Param.UnitMID,
							VoiceController.eVoiceCategory.Down1
					);
				}
				else
				{
					// 敵（到達）キャラ死亡
					VoiceController.Instance.PlayVoice(
							Param.UnitMID,
							VoiceController.eVoiceCategory.Down2
					);
				}
				// Unit master id 518 plays an extra Damage4 voice after its down voice.
				if (Param.UnitMID == 518)
				{
					VoiceController.Instance.PlayVoice(
							Param.UnitMID,
							VoiceController.eVoiceCategory.Damage4
					);
				}
			}
		}
		// These flags are set only on the normal death path; both early-return branches above
		// leave them unchanged.
		isDead = true;
		SpOkFlg = false;

		//リストから外す
		if (b_Mgr.isMultiPlay && b_Mgr.p_Mgr.GetisMasterClient && !isEnemy)
		{
			//Hostのみが行う
			int myIndex = b_Mgr.GetPlayerIndex(gameObject);
			// When the master client loses a player unit in multiplayer, it tells all clients by
			// RPC, keyed by player index; every other case removes this unit from the local
			// AttackUnit list.
			b_Mgr.GetComponent<PhotonView>().RPC("RemoveAttackDataToAll", PhotonTargets.All, myIndex);
		}
		else
		{
			if (b_Mgr.AttackUnit.Contains(this))
			{
				b_Mgr.AttackUnit.Remove(this);
			}
		}

		if (isEnemy)
		{
			// The target marker is destroyed only when this enemy is the currently selected attack
			// target.
			if (p_Con.TargetMarker != null && b_Mgr.AttackTargetObjBT == gameObject)
			{
				MonoBehaviour.Destroy(p_Con.TargetMarker);
			}
			// 死亡エフェクト
			GameObject clone_fonto = GameObject.Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "font_ko"), transform.position, Quaternion.identity) as GameObject;
			// 死亡エフェクトを子オブジェクト化
			clone_fonto.transform.parent = this.transform;
			clone_fonto.transform.localPosition = new Vector3(1f, transform.position.y + 2, 0);
			clone_fonto.transform.Rotate(0, 180, 0);

			b_Mgr.EnemyDefeatNum++;	//敵を倒した数UP

			// ステージギミック無しならここでエナジーボールなどを落とします
			if (b_Mgr.GetExStageId() != 2)
			{
				//エナジーボール
				for (int index = 0; index < Param.EnergyBall; index++)
				{
					// Drops run only when the ex-stage id is not 2; each of the Param.EnergyBall
					// iterations spawns one energy ball.
					GameObject clone_energy = GameObject.Instantiate(
						ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_energyball"),
						transform.position, Quaternion.identity) as GameObject;
					if (clone_energy != null)
					{
						Vector3 posit = transform.position;
						// Spawn point is raised by half the BoxCollider height and moved 0.3 in
						// negative z; coins and boxes use the same offset.
						posit.y += GetComponent<BoxCollider>().size.y / 2;
						posit.z -= 0.3f;
						clone_energy.transform.position = posit;
						clone_energy.GetComponent<EnergyBallScript>().SetUp(
							EnergyBallScript.Type.TRANSFORM,
							gameObject,
							p_Con.TransformGaugeObj,
							5,
							null,
							0);
					}

					// The gauge is added once per iteration even when the prefab fails to load;
					// the amount is then stored on the ball if it exists.
					float getValue = b_Mgr.AddTransformGauge(Define.ADD_TRANSFORM_GAUGE);
					if (clone_energy != null)
					{
						clone_energy.GetComponent<EnergyBallScript>().AddTransformValue = getValue;
					}
				}
				
				//コイン
				int coinNum = 0;
				// Guards the integer divisions below against a stage with zero enemies.
				if (b_Mgr.GetAllWaveEnemyCount() > 0)
				{
					b_Mgr.ReqGetCoin += b_Mgr.GetStageDropCoin() / b_Mgr.GetAllWaveEnemyCount();
					b_Mgr.TotalDropCoin += b_Mgr.GetStageDropCoin() / b_Mgr.GetAllWaveEnemyCount();
					// Example: stage drop 10000 over 4 enemies adds 2500 to ReqGetCoin and
					// TotalDropCoin and spawns 2500/1000 = 2 coins; 800 over 4 gives 200/1000 = 0,
					// raised to 1 because the stage drop is nonzero.
					coinNum = (b_Mgr.GetStageDropCoin() / b_Mgr.GetAllWaveEnemyCount()) / 1000;
					if (b_Mgr.GetStageDropCoin() != 0)
					{
						//GP0は吸われないので
						coinNum = Mathf.Max(1, coinNum);
					}
				}
				for (int index = 0; index < coinNum; index++)
				{
					GameObject clone_coin = GameObject.Instantiate(
						ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_coin"), transform.position, Quaternion.identity) as GameObject;
					if (clone_coin != null)
					{
						Vector3 posit = transform.position;
						posit.y += GetComponent<BoxCollider>().size.y / 2;
						posit.z -= 0.3f;
						clone_coin.transform.position = posit;
						clone_coin.GetComponent<EnergyBallScript>().SetUp(
							EnergyBallScript.Type.COIN,
							gameObject,
							GameObject.FindWithTag("PauseBtn"),
							0,
							null, 0);

						// The first three coins (index 0 to 2) get no drop height and half the
						// drop width, so they land close to the body.
						if (index <= 2)
						{
							clone_coin.GetComponent<EnergyBallScript>().drop_rangeH = 0f;
							clone_coin.GetComponent<EnergyBallScript>().drop_rangeW /= 2f;
						}
					}
				}

				// In ex-stage 1 no box is drawn; instead the first enemy in EnemysList gets
				// AttackedDropMaterial for i from BattleEndTypeAttackCntNum down to 0, e.g. count
				// 2 and RewardEndure.Count 5 give arguments 4, 5, 6.
				if (b_Mgr.GetExStageId() == 1)
				{
					for (int i = b_Mgr.BattleEndTypeAttackCntNum; i >= 0; i--)
					{
						// これは敵１のドロップを優先するシステム
						b_Mgr.EnemysList[0].GetComponent<Unit>().AttackedDropMaterial(b_Mgr.APIBattleData.RewardEndure.Count - i + 1);
					}		
				}
				else if (!isBoss)
				{
					// 宝箱を落とす
					int randomColor = LotDropTresure();

					// -1 means no box on this kill; 0 to 2 index both tresure_icon_name and the
					// per-colour box counters.
					if (randomColor >= 0)
					{
						GameObject clone_tresure = GameObject.Instantiate(
							ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + tresure_icon_name[randomColor]),
							transform.position, Quaternion.identity) as GameObject;

						if (clone_tresure != null)
						{
							Vector3 posit = transform.position;
							posit.y += GetComponent<BoxCollider>().size.y / 2;
							posit.z -= 0.3f;
							clone_tresure.transform.position = posit;
							clone_tresure.GetComponent<EnergyBallScript>().SetUp(
								EnergyBallScript.Type.TRESURE, 
								gameObject, 
								GameObject.FindWithTag("PauseBtn"), 
								randomColor, 
								null, 0);

							clone_tresure.GetComponent<EnergyBallScript>().drop_rangeH = 0f;
							clone_tresure.GetComponent<EnergyBallScript>().drop_rangeW /= 2f;

							// Recording the box as requested removes it from the remaining quota
							// that later draws and boss drops subtract.
							b_Mgr.AddReqTresure(1, randomColor);
						}
					}
				}
				else
				{
					// ボスの場合は箱が出尽くすまで落とす

					for (int i = 0; i < 3; i++)
					{
						// A boss drops every remaining box of colours 0 to 2: the colour's total
						// minus obtained minus requested. With 3 boxes, 1 obtained and 1
						// requested, 1 drops; a zero or negative remainder drops none.
						int randomTresureNum = 0;

						if (i == 0)
						{
							randomTresureNum = b_Mgr.GetBoxNumW() - b_Mgr.GetTresure(i) - b_Mgr.GetReqTresure(i);
						}
						else if (i == 1)
						{
							randomTresureNum = b_Mgr.GetBoxNumB() - b_Mgr.GetTresure(i) - b_Mgr.GetReqTresure(i);
						}
						else if (i == 2)
						{
							randomTresureNum = b_Mgr.GetBoxNumG() - b_Mgr.GetTresure(i) - b_Mgr.GetReqTresure(i);
						}

						for (int j = 0; j < randomTresureNum; j++)
						{
							GameObject clone_tresure = GameObject.Instantiate(
								ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + tresure_icon_name[i]),
								transform.position, 
								Quaternion.identity) as GameObject;

							if (clone_tresure != null)
							{
								Vector3 posit = transform.position;
								posit.y += GetComponent<BoxCollider>().size.y / 2;
								posit.z -= 0.3f;
								clone_tresure.transform.position = posit;
								clone_tresure.GetComponent<EnergyBallScript>().SetUp(
									EnergyBallScript.Type.TRESURE, 
									gameObject, 
									GameObject.FindWithTag("PauseBtn"), 
									i, 
									null, 0);

								// Only the first three boxes of each colour get zero drop height.
								if (j <= 2)
								{
									clone_tresure.GetComponent<EnergyBallScript>().drop_rangeH = 0f;
								}

								b_Mgr.AddReqTresure(1, i);
							}
						}
					}

				}
			}
		}

		SetIconEnable(false);

		//マルチで敵全滅してたらコマンドを無効にする
		if (b_Mgr.isMultiPlay)
		{
			// The loop exits at the first living unit; the attack button is disabled only if the
			// last index is reached with every unit dead. An empty list does nothing.
			List<GameObject> plunits = b_Mgr.GetMyUnit();
			for (int i = 0; i < plunits.Count; i++)
			{
				//誰か生きていたら抜ける
				if (!(plunits[i].GetComponent<Unit>().isDead))
				{
					break;
				}
				if (i == plunits.Count-1)
				{
					//全滅してたらコマンド無効へ
					p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable, true);
					break;
				}
			}
		}

		// 予備ダウンプロセス最前面に追加
		b_Mgr.AddDestrouCnt(gameObject);

		if (isEnemy)
		{
			// Stops any pending SP countdown so it cannot run after the enemy dies.
			if (EnemySpDownCoroutine != null)
			{
				StopCoroutine(EnemySpDownCoroutine);
			}
			// An enemy death gives every entry in PlayersList the defeat SP amount.
			foreach (GameObject player in b_Mgr.PlayersList)
			{
				player.GetComponent<Unit>().AddPlayerSPGauge(GetPlayerDefeatSP());
			}
		}
		else
		{
			// A player death gives every entry in PlayersList the death SP amount, including this
			// unit if it is still listed.
			foreach (GameObject player in b_Mgr.PlayersList)
			{
				player.GetComponent<Unit>().AddPlayerSPGauge(GetPlayerDeathSP());
			}
		}
	}

	/// <summary>
	/// Random.Range(0, 100) on ints yields 0 to 99, so values 0 to 9 give a 10% chance of a box.
	/// The second roll spans all boxes, and each colour claims only its remaining quota. Example:
	/// totals W5 B3 G2 with obtained plus requested G2 B1 W0 leave G0 B2 W5; a roll of 0 to 1
	/// returns 1, 2 to 6 returns 0, and 7 to 9 returns -1.
	/// </summary>
	private int LotDropTresure()
	{
		int randomIndex = Random.Range(0, 100);
		if (randomIndex <= 9)
		{
			// 降る確率
			int tresureNum = b_Mgr.GetBoxNumW() + b_Mgr.GetBoxNumB() + b_Mgr.GetBoxNumG();

			// 必要数が達成されているものは降らないように抽選
			// まず全宝箱数内で乱数生成
			randomIndex = Random.Range(0, tresureNum);
			
			// 金宝箱取得分減らす
			randomIndex -= (b_Mgr.GetBoxNumG() - (b_Mgr.GetTresure(2) + b_Mgr.GetReqTresure(2)));
			if (randomIndex < 0)
			{
				// この時点で０未満なら金箱が降るように決定
				return 2;
			}

			// 銀宝箱取得分減らす
			randomIndex -= (b_Mgr.GetBoxNumB() - (b_Mgr.GetTresure(1) + b_Mgr.GetReqTresure(1)));
			if (randomIndex < 0)
			{
				// この時点で０未満なら銀箱が降るように決定
				return 1;
			}

			// 銅宝箱取得分減らす
			randomIndex -= (b_Mgr.GetBoxNumW() - (b_Mgr.GetTresure(0) + b_Mgr.GetReqTresure(0)));
			if (randomIndex < 0)
			{
				// この時点で０未満なら銅箱が降るように決定
				return 0;
			}
		}

		// Reached on the 90% miss, or when the roll lands past every remaining quota.
		return -1;
	}

	public void RivaivalUnitStart()
	{
		// The revive value is a percentage of MAXHP; multiplying before dividing keeps integer
		// precision, e.g. MAXHP 1234 at 30 gives 370.
		int _reviveRate = _baseSkill.GetRevive(Skill_Base.eTargetType.Fr_Single);
		_baseSkill.SetReviveEnd(Skill_Base.eTargetType.Fr_Single);
		
		int _reviveValue = Param.MAXHP * _reviveRate / 100;
		Param.HP = _reviveValue;

		GameObject efObj = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_fukkatsu"));
		efObj.transform.position = transform.position;

		GameObject clone_damage_ui = Instantiate(
				ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH +
		                               "Damage/Heal")
		                                        );
		// The heal number shown is the HP set by the revive.
		clone_damage_ui.GetComponent<UnityEngine.UI.Text>().text = _reviveValue.ToString(string.Empty);
		// 自身の子オブジェクト化
		clone_damage_ui.transform.SetParent(_CnvsDamageObj.transform, false);
		// A random offset inside the damage canvas keeps repeated numbers from overlapping
		// exactly.
		clone_damage_ui.transform.localPosition = new Vector3(
				Random.Range(-20f, 20f),
				Random.Range(-30f, 10f),
				0
		);

		// Flags the buff icons for refresh, because the revive skill has just been consumed.
		isReqUpdateBuffIcon = true;
	}

	/// <summary>
	/// 自分だけ死亡.
	/// </summary>
	public void InstantKill()
	{
		// Sets the death flags directly, with no animation, voice, drops, list removal or SP
		// changes, then finishes through DownEnd(true).
		_unitState = Unit_Base.eUnitState.Death;
		isDead = true;
		SpOkFlg = false;

		SetIconEnable(false);

		if (EnemySpDownCoroutine != null)
		{
			StopCoroutine(EnemySpDownCoroutine);
		}

		// 予備ダウンプロセス最前面に追加
		b_Mgr.AddDestrouCnt(gameObject);

		DownEnd(true);

		return;
	}

	public void RivaivalPlayerUnit(int _ricoverHPRate, bool isSpecialCharge)
	{
		// Float math converts the rate: 50 becomes 0.5, so MAXHP 1000 heals 500, truncated to an
		// int.
		float _ricoverRate = (float) _ricoverHPRate / 100;
		int ricoverValue = (int) (Param.MAXHP * _ricoverRate);
		HealHP(ricoverValue);

		// The HP is set exactly to MAXHP only when the recovery amount reaches or exceeds MAXHP.
		if (ricoverValue >= Param.MAXHP)
		{
			Param.HP = Param.MAXHP;
		}

		// Clearing the state and isDead is what puts the unit back into play after the heal.
		_unitState = Unit_Base.eUnitState.None;
		MoveEnd();
		isDead = false;

		if (isSpecialCharge)
		{
			// A special-charge revive sets the SP counter to 1000 and marks the special ready;
			// otherwise SP starts at 0 and is not ready.
			_spCont = 1000f;
			SpOkFlg = true;
			p_Con.SetCharaSpReady(gameObject, true);
		}
		else
		{
			_spCont = 0;
			SpOkFlg = false;
			p_Con.SetCharaSpReady(gameObject, false);
		}

		SetIconEnable(true);
		// Re-enables the unit's canvas together with its icons.
		_CnvsObj.SetActive(true);
	}

	/// <summary>
	/// リッシュ攻撃終了
	/// </summary>
	public virtual void RushAttackEnd()
	{
		// Calls outside a combined attack are ignored, so RushEndCount only counts combined-rush
		// participants.
		if (!b_Mgr.isNowCombineAttack)
		{
			return;
		}

		b_Mgr.RushEndCount++;

		// Once every participant has reported, the manager moves to the finish-start phase and
		// every participant starts its return.
		if (b_Mgr.RushEndCount >= b_Mgr.CombineAttackPlayersUnits.Count)
		{
			b_Mgr.ChangeStatePhase(BattleManager.State.CombineAttackFinishStartPhase, false);

			foreach (KeyValuePair<Unit, BattleManager.CombineTargetClass> kvp in b_Mgr.CombineAttackPlayersUnits)
			{
				kvp.Key.RushAttackEndStart();
			}
		}
	}

	public void RushAttackEndStart()
	{
		// 合体リッシュはいつも急襲アニメなのでループフラグを立てる
		// ただし、１４番だけ基本アニメが違うので分岐
		Vector3[] path = new Vector3[3];

		path[0] = transform.position;

		// The path has three points: the current position, a midpoint raised 0.5 in y, and home.
		// For example, (4,0,0) to home (0,0,0) passes (2,0.5,0).
		Vector3 mid = new Vector3((transform.position.x + UnitDefaultPos.x) / 2, (transform.position.y + UnitDefaultPos.y) / 2, (transform.position.z + UnitDefaultPos.z) / 2);
		path[1] = new Vector3(mid.x, mid.y + 0.5f, mid.z);
		path[2] = UnitDefaultPos;
		
		// dash2 is used when the animation "14_dash2" exists, otherwise dash; both loop during the
		// tween.
		if (_spineManager.CheckAnimationName("14_dash2", false))
		{
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash2, true);
		}
		else
		{
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
		}

		string func = "CombineRushAttackAnimationEnd";

		Hashtable args = new Hashtable();
		args.Add("oncomplete", func);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("path", path);
		args.Add("time", 0.25f);

		// iTween moves along the path linearly in 0.25 seconds, then calls
		// CombineRushAttackAnimationEnd.
		iTween.MoveTo(gameObject, args);
	}

	public void CombineRushAttackAnimationEnd()
	{
		MoveEnd();

		//統合メインユニットだけ呼ばれるのでこちらもリーダーだけ
		if (b_Mgr.CombineAttackMainUnit == gameObject)
		{
			// Every participant reaches this method, but only the main unit starts the finish
			// animation, so it runs once.
			b_Mgr.StartCombinFinishAnimation();
		}
	}

	/// <summary>
	/// 攻撃終了.
	/// </summary>
	public virtual void AttackEnd()
	{
		// While waiting for the boss phase, the unit only returns to a looping wait and skips
		// every phase change and reset below.
		if (b_Mgr.state == BattleManager.State.ProductionWaitBossPhaseStart)
		{
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
			return;
		}

		MoveEnd();

		StAttackHitFlg = false;
		EndMoveUnitAttackAnimation(Unit_Base.eAttackMoveCategory.NormalAttackMove);

		if (isEnemy)
		{
			if (EnemySpDownCoroutine != null)
			{
				StopCoroutine(EnemySpDownCoroutine);
			}
			// The old coroutine is stopped before a new one starts, so at most one countdown runs
			// per enemy.
			EnemySpDownCoroutine = EnemySpCountDown(true);
			StartCoroutine(EnemySpDownCoroutine);
		}

		if (isEnemy)
		{
			b_Mgr.ChangeStatePhase(BattleManager.State.EnemyAttackEndPhase, false);
		}
		else
		{
			// A player's attack end disables the attack button before the manager moves to
			// PlayerAttackEndPhase.
			p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable, true);

			// 現在プレイヤーフェイズである
			b_Mgr.ChangeStatePhase(BattleManager.State.PlayerAttackEndPhase, false);

			// 属性優位性チェック
			if (AttackTargetObj != null &&
				Unit_Base.ReturnAttributeCompatibility(Param.UnitAttribute, AttackTargetObj.GetComponent<Unit>().Param.UnitAttribute) == 1)
			{
				// ダメージ完了後、相手に属性ダウン付与
				Condition_Base.UnitConditionParam condParam = new Condition_Base.UnitConditionParam();

				// A compatibility result of 1 queues AttrDown on the target through rsvCondition
				// for ATTRIBUTE_DOWN_TIME, rather than applying it immediately.
				condParam.UnitBuffDebuff = Condition_Base.eConditionType.AttrDown;
				condParam.Time = Define.ATTRIBUTE_DOWN_TIME;

				AttackTargetObj.GetComponent<Unit>().rsvCondition.Add(condParam);
			}
		}

		// マルチで無い時のみ
		if (!b_Mgr.isMultiPlay)
		{
			// 攻撃の初期化処理を呼ぶ
			b_Mgr.ResetUnitAttackPhase(Unit_Base.eAttackMoveCategory.NormalAttackMove, !isEnemy);
		}
	}

	/// <summary>
	/// 特殊攻撃終了.
	/// </summary>
	public virtual void SpAttackEnd()
	{
		// Unlike AttackEnd there is no boss-wait guard; spawned effects are cleared, every target
		// group is checked, and SP is always reset.
		_unitState = Unit_Base.eUnitState.None;

		MoveEnd();

		if (isEnemy)
		{
			if (EnemySpDownCoroutine != null)
			{
				StopCoroutine(EnemySpDownCoroutine);
			}
			EnemySpDownCoroutine = EnemySpCountDown(true);
			StartCoroutine(EnemySpDownCoroutine);
		}

		// 攻撃しに行くエフェクトを削除
		for (int i = 0; i < GetComponent<UnitSp>().SpineEffectCloneObjects.Count; i++)
		{
			// Destroys every spawned effect, then clears the list so no destroyed references
			// remain.
			MonoBehaviour.Destroy(GetComponent<UnitSp>().SpineEffectCloneObjects[i].gameObject);
		}
		GetComponent<UnitSp>().SpineEffectCloneObjects.Clear();

		EndMoveUnitAttackAnimation(Unit_Base.eAttackMoveCategory.SPAttackMove);
		if (isEnemy)
		{
			b_Mgr.ChangeStatePhase(BattleManager.State.EnemyAttackEndPhase, false);
		}
		else
		{
			b_Mgr.ChangeStatePhase(BattleManager.State.PlayerAttackEndPhase, false);

			p_Con.SetCharaSpReady(gameObject, false);

			// 属性優位性チェック
			// 全ターゲットチェック
			for (int i = 0; i < _attackTargetObjs.Count; i++)
			{
				// Non-enemy targets in the groups are skipped, so AttrDown is queued only on
				// enemies.
				for (int j = 0; j < _attackTargetObjs[i].Count; j++)
				{
					// 敵でなければスルー
					if (!_attackTargetObjs[i][j].GetComponent<Unit>().isEnemy)
					{
						continue;
					}
					if (Unit_Base.ReturnAttributeCompatibility(Param.UnitAttribute, _attackTargetObjs[i][j].GetComponent<Unit>().Param.UnitAttribute) == 1)
					{
						// ダメージ完了後、相手に属性ダウン付与
						Condition_Base.UnitConditionParam condParam = new Condition_Base.UnitConditionParam();

						condParam.UnitBuffDebuff = Condition_Base.eConditionType.AttrDown;
						condParam.Time = Define.ATTRIBUTE_DOWN_TIME;

						_attackTargetObjs[i][j].GetComponent<Unit>().rsvCondition.Add(condParam);
					}
				}
			}
		}

		SpOkFlg = false;
		_spCont = 0;

		// マルチで無い時のみ
		if (!b_Mgr.isMultiPlay)
		{
			// 攻撃の初期化処理を呼ぶ
			b_Mgr.ResetUnitAttackPhase(Unit_Base.eAttackMoveCategory.SPAttackMove, !isEnemy);
		}
	}

	/// <summary>
	/// Normal and combine hit tags map to AtkAbility, special hits to SpAbility, rush hits to
	/// SAtkAbility and skill hits to the active skill's ability; any other tag returns null.
	/// </summary>
	UnitAbility GetHitAbility(SpineManager.TagName _HitCategory)
	{
		// Hitエフェクト生成のアトリビュート用に探します
		if (_HitCategory == SpineManager.TagName.sthit ||
			_HitCategory == SpineManager.TagName.sthitlast||
			_HitCategory == SpineManager.TagName.cmhit||
			_HitCategory == SpineManager.TagName.cmhit_last)
		{
			return AtkAbility;
		}
		if (_HitCategory == SpineManager.TagName.sphit_last ||
			_HitCategory == SpineManager.TagName.sphit)
		{
			return SpAbility;
		}
		if (_HitCategory == SpineManager.TagName.rhit ||
			_HitCategory == SpineManager.TagName.rhit_last)
		{
			return SAtkAbility;
		}
		if (_HitCategory == SpineManager.TagName.skhit)
		{
			return UseActiveSkill.UseAbility;
		}
		return null;
	}

	void HitAbility(SpineManager.TagName _HitCategory)
	{
		UnitAbility HitAbility = GetHitAbility(_HitCategory);
		// oneHitFlag is false if any parameter is Penetrate; it is passed to every Damage call
		// below except skill damage, which always passes true.
		bool oneHitFlag = true;
		for (int i = 0; i < HitAbility.UnitAbilityParams.Count; i++)
		{
			if (HitAbility.UnitAbilityParams[i].AbilityCategory == Ability_Base.eAbilityType.Penetrate)
			{
				oneHitFlag = false;
			}
		}

		// アビリティの全部を総なめ
		for (int i = 0; i < HitAbility.UnitAbilityParams.Count; i++)
		{
			// Parameter i always uses target group _attackTargetObjs[i], so the groups must line
			// up index for index with UnitAbilityParams.
			switch (HitAbility.UnitAbilityParams[i].AbilityCategory)
			{
				// タイプが通常攻撃なら
				case Ability_Base.eAbilityType.Attack:
					// In a combined attack, damage goes to the single AttackTargetObj; cmhit and
					// cmhit_last keep their tag, and any other tag is reported as rhit.
					if (b_Mgr.isNowCombineAttack)
					{
						//合体技は最初から最後まで攻撃したクラスはメインユニットのアビリティを使用するのでリーダーのアビを使います
						if (_HitCategory == SpineManager.TagName.cmhit)
						{
							AttackTargetObj.GetComponent<Unit>().Damage(gameObject, HitAbility.UnitAbilityParams[i], SpineManager.TagName.cmhit, oneHitFlag);
						}
						else if (_HitCategory == SpineManager.TagName.cmhit_last)
						{
							AttackTargetObj.GetComponent<Unit>().Damage(gameObject, HitAbility.UnitAbilityParams[i], SpineManager.TagName.cmhit_last, oneHitFlag);
						}
						else
						{
							AttackTargetObj.GetComponent<Unit>().Damage(gameObject, HitAbility.UnitAbilityParams[i], SpineManager.TagName.rhit, oneHitFlag);
						}
					}
					else
					{
						//ターゲット分だけダメージを与える
						for (int c = 0; c < _attackTargetObjs[i].Count; c++)
						{
							// 対象属性が敵属性じゃないなら次の相手に行く
							if (HitAbility.UnitAbilityParams[i].TargetAttr != 0 &&
								HitAbility.UnitAbilityParams[i].TargetAttr != _attackTargetObjs[i][c].GetComponent<Unit>().Param.UnitAttribute)
							{
								// A TargetAttr of 0 hits every target; otherwise only targets with
								// that exact attribute are damaged.
								continue;
							}
							_attackTargetObjs[i][c].GetComponent<Unit>().Damage(gameObject, HitAbility.UnitAbilityParams[i], _HitCategory, oneHitFlag);

							//ヘイト操作
							switch (_HitCategory)
							{
								// Hate changes only on last-hit tags: player hits call AddHate
								// with the target first, and enemy hits call ReduceHate with this
								// unit first.
								case SpineManager.TagName.sthitlast:          //通常攻撃の場合					
									if (!isEnemy)
									{
										h_Con.AddHate(_attackTargetObjs[i][c].gameObject,
											HateController.BehaviorType.NormalAttack, gameObject);
									}
									else
									{
										h_Con.ReduceHate(gameObject,
											HateController.BehaviorType.NormalAttack, _attackTargetObjs[i][c].gameObject);
									}
									break;


								case SpineManager.TagName.rhit_last:          //急襲の場合					
									if (!isEnemy)
									{
										h_Con.AddHate(_attackTargetObjs[i][c].gameObject,
											HateController.BehaviorType.RushAttack, gameObject);
									}
									else
									{
										h_Con.ReduceHate(gameObject,
										HateController.BehaviorType.RushAttack, _attackTargetObjs[i][c].gameObject);
									}
									break;


								case SpineManager.TagName.sphit_last:          //特殊攻撃の場合
									if (!isEnemy)
									{
										h_Con.AddHate(_attackTargetObjs[i][c].gameObject,
											HateController.BehaviorType.SpecialAttack, gameObject);
									}
									else
									{
										h_Con.ReduceHate(gameObject,
											HateController.BehaviorType.SpecialAttack, _attackTargetObjs[i][c].gameObject);
									}
									break;

								case SpineManager.TagName.skhit:          //スキル攻撃の場合

									// Skill hits spawn an attribute hit effect at half the target
									// collider's height instead of changing hate.
									Vector3 posit = _attackTargetObjs[i][c].gameObject.transform.position;
									posit.y += _attackTargetObjs[i][c].GetComponent<BoxCollider>().size.y / 2;
									Instantiate(Unit_Base.UnitHitEffect(Param.UnitAttribute), posit, Quaternion.identity);

									break;

							}
						}
					}
					break;
				// タイプが回復なら
				case Ability_Base.eAbilityType.Recovery:
					// Healing uses the same TargetAttr filter as damage.
					for (int c = 0; c < _attackTargetObjs[i].Count; c++)
					{
						// 対象属性が自分と違うなら次の相手に行く
						if (HitAbility.UnitAbilityParams[i].TargetAttr != 0 &&
								HitAbility.UnitAbilityParams[i].TargetAttr != _attackTargetObjs[i][c].GetComponent<Unit>().Param.UnitAttribute)
						{
							continue;
						}
						_attackTargetObjs[i][c].GetComponent<Unit>().Heal(gameObject, HitAbility.UnitAbilityParams[i], _HitCategory);
					}

					// An enemy healer adds Recover hate on itself once per parameter, however many
					// targets were healed.
					if (isEnemy)
					{
						h_Con.AddHate(gameObject,
							HateController.BehaviorType.Recover, null);
					}

					break;
				// タイプが蘇生なら
				case Ability_Base.eAbilityType.Rivival:
					// While any unit is dead, every target goes through the manager's revive;
					// otherwise the revive ability heals its targets instead.
					if (b_Mgr.GetDeadUnitNum() != 0)
					{
						for (int c = 0; c < _attackTargetObjs[i].Count; c++)
						{
							b_Mgr.RivaivalTargetPlayerUnit(_attackTargetObjs[i][c], HitAbility.UnitAbilityParams[i], false);
						}
					}
					else
					{
						for (int c = 0; c < _attackTargetObjs[i].Count; c++)
						{
							_attackTargetObjs[i][c].GetComponent<Unit>().Heal(gameObject, HitAbility.UnitAbilityParams[i], _HitCategory);
						}
					}

					break;

				default:
					// For every other ability type, OTHER hits add Debuff or StatusDebuff hate
					// when the caster is an enemy.
					for (int c = 0; c < _attackTargetObjs[i].Count; c++)
					{
						// スキルはその他で処理を行います
						if (HitAbility.HitType == UnitAbility.eHit.OTHER)
						{
							switch (HitAbility.UnitAbilityParams[i].AbilityCategory)
							{
								case Ability_Base.eAbilityType.DamageDebuff:
									for (int j = 0; j < _attackTargetObjs[i].Count; j++ )
									{
										if (isEnemy)
										{
											h_Con.AddHate(gameObject,
												HateController.BehaviorType.Debuff, _attackTargetObjs[i][j].gameObject);
										}
									}				
									break;

								case Ability_Base.eAbilityType.SpeedDebuff:
								case Ability_Base.eAbilityType.DefenseDebuff:
									for (int j = 0; j < _attackTargetObjs[i].Count; j++ )
									{
										if (isEnemy)
										{
											h_Con.AddHate(gameObject,
												HateController.BehaviorType.StatusDebuff, _attackTargetObjs[i][j].gameObject);
										}
									}
									break;
							}
						}
						
						// Skill hits whose action type is Attack also damage each target, always
						// as a single hit.
						if (_HitCategory == SpineManager.TagName.skhit && UseActiveSkill.ActionType == Skill_Base.eSkillActionType.Attack)
						{
							// バフ・デバフ系、かつスキルの時はダメージを与える
							_attackTargetObjs[i][c].GetComponent<Unit>().Damage(gameObject, HitAbility.UnitAbilityParams[i], _HitCategory, true);
						}
					}
					break;
			}
		}

		return;
	}
}
