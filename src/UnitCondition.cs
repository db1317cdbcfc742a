/*
 * Keeps a unit's list of timed status conditions (stun, freeze, burn, buffs and so on) and runs
 * their life cycle. CreateContidion builds an entry and, for immobilising types, halts the unit's
 * attack countdown; AddCondition stores it and StartConditionAnimation attaches its particle
 * effect. During the battle phase Update counts each Time down, fires burn and regeneration ticks
 * on their own intervals, and retires expired entries. Removal pairs RemoveCondition (drops the
 * entry, restarts the countdown when nothing immobilising remains) with StartRemoveCondition
 * (destroys the effect); in multiplayer the master client sends an RPC instead. Start must run
 * first because everything uses b_Unit and b_Mgr.
 */
using UnityEngine;
using System.Collections.Generic;
using static Condition_Base;

public class UnitCondition : MonoBehaviour
{
	/// <summary>
	/// Reassigned in Start from the Unit component on this GameObject.
	/// </summary>
	public Unit b_Unit = null;			// ユニットの制御スクリプト
	/// <summary>
	/// Found by tag in Start; methods that touch the manager depend on Start having run.
	/// </summary>
	private BattleManager b_Mgr = null;	// バトルマネージャー

	/// <summary>
	/// Order matters: SendMultiPlayRemoveCondition identifies an entry to other clients by its
	/// index in this list.
	/// </summary>
	[SerializeField]
	public List<UnitConditionParam> UnitConditionParams = new List<UnitConditionParam>();	// 一律変化系条件リスト

	// 子要素リスト
	private List<GameObject> EffChildren = new List<GameObject>();

    /// <summary>
    /// Sentinel lifetime: Update does not count down a Time at or above it, and the
    /// Remove*Condition sweeps skip such entries unless RemoveAllCondition is forced, so they last
    /// until removed explicitly.
    /// </summary>
    public const float INFINITY = 9999999;
	
	// Use this for initialization
	void Start ()
	{
		// FindWithTag returns one active object carrying the tag; it must exist when Start runs.
		b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
		b_Unit = GetComponent<Unit>();
	}

	/// <summary>
	/// 条件処理の作成関数
	/// </summary>
	/// <param name="_condition">条件処理の種類</param>
	/// <param name="x">変化開始までの時間</param>
	/// <param name="y">パラメータ1</param>
	/// <param name="z">パラメータ2</param>
	/// <param name="w">パラメータ3</param>
	/// <returns></returns>
	public UnitConditionParam CreateContidion(eConditionType _condition, float x, float y, float z, float w, float d = 0)
	{
		// 初期化
		UnitConditionParam condition = new UnitConditionParam();
		// x is the lifetime in seconds that Update counts down; y, z and w are type-specific
		// powers (burn interval, regeneration interval, HP threshold and so on).
		condition.Time = x;
		condition.Pow1 = y;
		condition.Pow2 = z;
		condition.Pow3 = w;
		// d seeds Time2, the tick timer of IsSlipDamage and IsRegene; with d = 0 the first tick
		// fires on the first battle frame.
		condition.Time2 = d;

		// The type is the key for duplicate checks in AddCondition and for every switch in this
		// class.
		condition.UnitBuffDebuff = _condition;

		// 初期化
		switch(_condition)
		{
			// These side effects happen at creation, before AddCondition decides whether to keep
			// the entry, so a rejected duplicate stun still stops the countdown and clears SP
			// charging.
			case eConditionType.Freezing:
            case eConditionType.Stan:
            case eConditionType.AttrDown:
                b_Mgr.StopAttackCountDown(b_Unit);
				b_Unit.isSPChargeMode = false;
				b_Unit.SpOkFlg = false;
                // If the unit is already queued to attack, it is taken out of the queue and its
                // attack data countdown is set to 0.1.
                if(b_Mgr.AttackUnit.Contains(GetComponent<Unit>()))
                {
                    b_Mgr.AttackUnit.Remove(GetComponent<Unit>());
                    foreach (BattleManager.UnitATKData m_ATKData in b_Mgr.UnitAttackDatas)
                    {
                        if (m_ATKData.Unit == GetComponent<Unit>())
                        {
                            m_ATKData.CountDownNum = 0.1f;
                        }

                    }
                }
				break;
            // Curse only cancels SP charging; the attack countdown keeps running.
            case eConditionType.Curse:
				b_Unit.isSPChargeMode = false;
				b_Unit.SpOkFlg = false;
                break;
			default:
				break;
		}
        condition.isSetAlready = true;
		return condition;
	}

    /// <summary>
    /// 条件の追加関数
    /// </summary>
    /// <param name="condition"></param>
    public void AddCondition(UnitConditionParam _condition)
	{
		// 既に追加されている条件は追加しない
        if (UnitConditionParams.Find(i => i.UnitBuffDebuff == _condition.UnitBuffDebuff) != null)
        {
            // A type already in the list is handled here: Burn, Freezing, Stan, Curse, AttrDown
            // and any unlisted type are dropped, while the listed buffs, debuffs and regeneration
            // types stack as separate entries, e.g. two DamageBuffs give two list entries but a
            // second Stan is ignored.
            switch (_condition.UnitBuffDebuff)
            {
                case eConditionType.Burn:
                case eConditionType.Freezing:
                case eConditionType.Stan:
                case eConditionType.Curse:
                case eConditionType.AttrDown:
                    return;
                case eConditionType.Recovery:
                case eConditionType.Barrier:
                case eConditionType.DamageBuff:
                case eConditionType.DamageDebuff:
                case eConditionType.SpeedBuff:
                case eConditionType.SpeedDebuff:
                case eConditionType.DefenseBuff:
                case eConditionType.DefenseDebuff:
                case eConditionType.CriticalBuff:
                case eConditionType.CriticalDebuff:
                case eConditionType.KnockBackBuff:
                case eConditionType.KnockBackDebuff:
                case eConditionType.Decoy:
                case eConditionType.Hide:
                case eConditionType.Reflect:
                case eConditionType.Regeneration:
                case eConditionType.ResistDebuffUp:
                case eConditionType.ResistDebuffDown:
                case eConditionType.PRegeneration:
                    break;
                default:
                    return;
            }
        }
        // 追加
        UnitConditionParams.Add(_condition);
        // 条件アイコン更新を要求
        b_Unit.isReqUpdateBuffIcon = true;
	}

	/// <summary>
	/// 移動停止系の条件のついているかを返す
	/// </summary>
	/// <returns></returns>
	public bool IsImmobile()
	{
		// 移動停止系＝こおり、スタン、属性初期化
		foreach (UnitConditionParam Param in UnitConditionParams)
		{
            // Checks only the type, not the remaining Time, unlike IsEnableActionNow, which also
            // requires Time > 0.
            if (Param.UnitBuffDebuff == eConditionType.Freezing)
			{
				return true;
			}
			else if (Param.UnitBuffDebuff == eConditionType.Stan)
			{
				return true;
			}
			else if (Param.UnitBuffDebuff == eConditionType.AttrDown)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// サイズを返却する
	/// </summary>
	public float CalcParticleSize(bool width)
	{
		// パーティクルのサイズ調整
		// ユニットのBOXColiderを参照する
		// BoxCollider.sizeは非ローカルなので、ローカルで参照しているtransform.scaleを足す必要がある
		// また、パーティクルは倍率調整で調整するので、定数をかけるて数値の調整とします
		if (width) {
			// Example: collider size.x 2 and localScale.x 1.5 give 2 × 1.5 × 0.2 = 0.6 as the
			// particle scale factor.
			return GetComponent<BoxCollider>().size.x * transform.localScale.x * 0.2f;
		}
		return GetComponent<BoxCollider>().size.y * transform.localScale.y * 0.2f;
	}

	/// <summary>
	/// エフェクトを出す（該当するエフェクトの一回だけ処理される）
	/// </summary>
	/// <param name="_condition">条件構造体</param>
	public void StartConditionAnimation(UnitConditionParam _condition)
	{
		// 一度追加されていたら無視
		if (_condition.isSetAnimationAlready)
		{
			// Each entry gets its effect at most once; the flag is set before any work so later
			// calls from CheckConditionAnimation skip it.
			return;
		}
		_condition.isSetAnimationAlready = true;
		// 行動可能なら点滅はやめる
		if (b_Unit.GetConditionColor(_condition.UnitBuffDebuff) != Color.white)
		{
			// 行動開始起動    
			b_Unit.SetConditionColor();
		}
		// Each effect case instantiates its prefab once, parents it to the unit, centres it and
		// scales it from the collider; types with no case here (Decoy, Hide, stat buffs and
		// others) get no effect.
		switch (_condition.UnitBuffDebuff)
		{
			// 何もしない
			case eConditionType.None:
                break;
			// Stun is sized from the collider height and never mirrored, and it also destroys any
			// aura the unit shows.
			case eConditionType.Stan:
				// パーティクルが未生成の時、出す
				if (_condition.ConditionEffect == null)
				{

					// パーティクル作成
					_condition.ConditionEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH+"Eff_Sutan"),
						transform.position, Quaternion.identity) as GameObject;
					// 子オブジェクトにする
					_condition.ConditionEffect.transform.parent = transform;
					// 中心に置く
					_condition.ConditionEffect.transform.localPosition = new Vector3(0, 0, 0);
					// ローカルスケール調整
					SetParticleScale(_condition.ConditionEffect, CalcParticleSize(false), false);
				}
            	// オーラが生成されていた場合、これを消す
            	if (b_Unit.EffectAura != null)
            	{
            		Destroy(b_Unit.EffectAura);
            	}
				break;
			// Freezing is sized from the width, mirrored for enemies, and likewise removes the
			// aura.
			case eConditionType.Freezing:
				// パーティクルが未生成の時、出す
				if (_condition.ConditionEffect == null)
				{
					// パーティクル作成
					_condition.ConditionEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH+"Eff_Koori"), 
						transform.position, Quaternion.identity) as GameObject;

					// 子オブジェクトにする
					_condition.ConditionEffect.transform.parent = transform;
					// 中心に置く
					_condition.ConditionEffect.transform.localPosition = new Vector3(0, 0, 0);

					// 敵味方の場合分け
					SetParticleScale(_condition.ConditionEffect, CalcParticleSize(true), b_Unit.isEnemy);
				}
				// オーラが生成されていた場合、これを消す
				if (b_Unit.EffectAura != null)
				{
					Destroy(b_Unit.EffectAura);
				}
				break;
			// Burn keeps the aura; only its own effect is added.
			case eConditionType.Burn:
				// パーティクルが未生成の時、出す
				if (_condition.ConditionEffect == null)
				{
					// パーティクル作成
					_condition.ConditionEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH+"Eff_yakedo"), 
						transform.position, Quaternion.identity) as GameObject;
					// 子オブジェクトにする
					_condition.ConditionEffect.transform.parent = transform;
					// 中心に置く
					_condition.ConditionEffect.transform.localPosition = new Vector3(0, 0, 0);
					// 敵味方の場合分け
					SetParticleScale(_condition.ConditionEffect, CalcParticleSize(true), b_Unit.isEnemy);
				}
				break;
			case eConditionType.Recovery:
            case eConditionType.PRegeneration:
				if (_condition.ConditionEffect == null)
				{
				}
				break;
			case eConditionType.Curse:
				// パーティクルが未生成の時、出す
				if (_condition.ConditionEffect == null)
				{
					// パーティクル作成
					_condition.ConditionEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH+"Eff_Noroi"), 
						transform.position, Quaternion.identity) as GameObject;
					// 子オブジェクトにする
					_condition.ConditionEffect.transform.parent = transform;
					// 中心に置く
					_condition.ConditionEffect.transform.localPosition = new Vector3(0, 0, 0);
					// 敵味方の場合分け
					SetParticleScale(_condition.ConditionEffect, CalcParticleSize(false), b_Unit.isEnemy);

				}
				break;
			// The barrier sound plays only together with creating the effect, so it is heard once
			// per entry.
			case eConditionType.Barrier:
                if(_condition.ConditionEffect == null)
                {
					// パーティクル作成
					_condition.ConditionEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH+"Eff_Barrier"), 
						transform.position, Quaternion.identity) as GameObject;
		
					// 子オブジェクトにする
					_condition.ConditionEffect.transform.parent = transform;
					// 中心に置く
					_condition.ConditionEffect.transform.localPosition = new Vector3(0, 0, 0);
					// 敵味方の場合分け
					SetParticleScale(_condition.ConditionEffect, CalcParticleSize(true), b_Unit.isEnemy);
					// 効果音の再生
					LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_031);
                }
				break;
			case eConditionType.SpeedBuff:
			case eConditionType.SpeedDebuff:
                // Net speed direction over all active speed entries; see GetSpeedType.
                int type = GetSpeedType();
                if (type >= 1)          // アップ
                {
                }
                else if (type <= -1)    // ダウン
                {
                }
				break;
		}
	}

	/// <summary>
	/// 条件解除時にエフェクトを消す処理（一回だけ処理される）
	/// </summary>
	/// <param name="_condition">消す条件構造体</param>
	public void RemoveCondition(UnitConditionParam _condition)
	{
		// The icon refresh is requested even when the list is already empty.
		b_Unit.isReqUpdateBuffIcon = true; //アイコン更新が必要

        // With an empty list nothing else happens, including the countdown restart below.
        if (UnitConditionParams.Count == 0)
        {
            return;
        }

		// リストから削除したあと、
		// エフェクトなどが残ったままなので、
		// メソッド呼び出し元の部分で呼び出す
		UnitConditionParams.Remove(_condition);

		// 動けない条件が他に無いなら
		if (IsImmobile() == false)
		{
            this.b_Mgr.StartAttackCountDown(b_Unit);
			
			if (b_Unit.isEnemy)
			{
				// SP回復を外す
				// 1.5秒間隔で行うので、一秒くらいで十分な猶予はあるかと
				if (b_Unit.EnemySpDownCoroutine != null)
				{
					// The previous SP countdown is stopped first so only one runs per enemy.
					StopCoroutine(b_Unit.EnemySpDownCoroutine);
				}

				// A fresh iterator is created because a coroutine that was stopped or finished
				// cannot be restarted.
				b_Unit.EnemySpDownCoroutine = b_Unit.EnemySpCountDown(false);
				StartCoroutine(b_Unit.EnemySpDownCoroutine);		// SP回復開始
			}
			
			// 行動再開モーションの処理をいれる。
			if (b_Unit.Param.HP > 0)
			{
				// The wait motion is set only for living units so a dead unit's animation is left
				// alone.
				b_Unit._spineManager.SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
			}
		}
	}

	/// <summary>
	/// 条件について終了時にやらないといけないことをやる関数。
	/// （エフェクトの削除などそんな感じの処理）
	/// </summary>
	/// <param name="_condition">消す条件構造体</param>
	public void StartRemoveCondition(UnitConditionParam _condition)
	{
		// Handles only visual cleanup and never touches the list; callers pair it with
		// RemoveCondition.
		switch (_condition.UnitBuffDebuff)
		{
			case eConditionType.None:
				break;
			case eConditionType.Stan:
			case eConditionType.Freezing:
            case eConditionType.AttrDown:
				if ((_condition.ConditionEffect != null) && (_condition.ConditionEffect != null))
				{
					Destroy(_condition.ConditionEffect);
				}
                // AttrDown has no particle of its own here but also ends the red flashing icon.
                if(_condition.UnitBuffDebuff == eConditionType.AttrDown)
                {
                    // 属性封印が解除されたので、赤色演出を停止
                    b_Unit.StartRedFlashIcon(false);
                }
				break;
			// Types not listed here have no effect object to clean up.
			case eConditionType.Recovery:
			case eConditionType.Barrier:
			case eConditionType.Burn:
			case eConditionType.Curse:
            case eConditionType.Regeneration:
            case eConditionType.PRegeneration:
				if ((_condition.ConditionEffect != null) && (_condition.ConditionEffect != null))
				{
					Destroy(_condition.ConditionEffect);
				}
				break;
			case eConditionType.SpeedBuff:
				// 速度条件が外れる場合
                int type = GetSpeedType();
                if (type >= 1)          // アップ
                {
                }
				else if (type <= -1)    // ダウン
				{
				}
				break;
		}
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	// Update is called once per frame
	void Update ()
	{
		// 条件回りの処理、エフェクト再生とか。
		for (int i = 0; i < UnitConditionParams.Count; i++)
		{
			// Outside BattlePhase no timers run, so conditions freeze in place.
			if (b_Mgr._state == BattleManager.State.BattlePhase)
			{
				UnitConditionParam Param = UnitConditionParams[i];
                // Entries at INFINITY never expire on their own.
                if (Param.Time < INFINITY)
                {
                    Param.Time -= Time.deltaTime;
                }

				// 継続ダメージ
				if (IsSlipDamage(Param) == true)
				{
					b_Unit.ConditionDamage(Param);
				}
				else if (IsRegene(Param) == true)
				{
					b_Unit.ConditionRegene(Param);
				}

				// 寿命終了
				if (Param.Time <= 0 && !Param.isSetDeleteFlg)
				{
					// 通信かどうか
					if (b_Mgr.isMultiPlay)
					{
						// ホストなら送信
						if(b_Mgr.p_Mgr.GetisMasterClient)
						{
							// パラメータと送信
							SendMultiPlayRemoveCondition(Param);
						}
						else
						{
							// 同期を待つ ただ処理はしない
						}
					}
					else
					{
						// 自分のみ
						// 削除開始
						RemoveCondition(Param);
						// 削除終了
						StartRemoveCondition(Param);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// マルチプレイ用のRemoveCondition
	/// </summary>
	public void SendMultiPlayRemoveCondition(UnitConditionParam Param)
	{
		// リストの番号が知りたい
		int num =0;
		// 番号を検索
		for(int i = 0; i < UnitConditionParams.Count; i ++)
		{
			// Matched by reference; if the entry is not found num stays 0 and index 0 is sent.
			if(UnitConditionParams[i] == Param)
			{
				num = i;
				break;
			}
		}
		
		// ユニットが何番目のユニットか知りたい
		int targetnum = 0;
		
		// 敵かどうか	
		if(!b_Unit.isEnemy)
		{
			// 味方なので味方のユニットの番号
			targetnum = b_Mgr.GetPlayerIndex(gameObject);
		}
		else
		{
			// 敵なので敵ユニットの番号
			targetnum = b_Mgr.GetEnemyIndex(gameObject);
		}
		// ユニットのRPCを飛ばす
		b_Mgr.GetComponent<PhotonView>().RPC("SendUnitConditionRemoveData",PhotonTargets.All,targetnum,b_Unit.isEnemy,num);
	}

	/// <summary>
	/// 解除時の攻撃で追加する条件を消去する関数(こおり時のみ)
	/// (スタン時は条件の仕様が異なるのでそれ用に新規作成)
	/// </summary>
	public void RemoveConditionWithDamage()
	{
		// Walks b_Unit._baseCondition's list from the end so removing entries does not shift ones
		// still to be visited.
		for (int i = b_Unit._baseCondition.UnitConditionParams.Count - 1; i >= 0; i--)
		{
			UnitConditionParam Param = b_Unit._baseCondition.UnitConditionParams[i];

			// _conditionに一致する条件を探し、削除する
			if (Param.UnitBuffDebuff == eConditionType.Freezing && Param.isSetAnimationAlready)
			{
				// Time 0 plus the delete flag keeps Update from starting a second removal of the
				// same entry.
				Param.Time = 0;
				Param.isSetDeleteFlg = true;

				// 通信かどうか
				if (b_Mgr.isMultiPlay)
				{
					// ホストなら送信
					if(b_Mgr.p_Mgr.GetisMasterClient)
					{
						// パラメータと送信
						SendMultiPlayRemoveCondition(Param);
					}
				}
				else
				{
					// 削除開始
					StartRemoveCondition(Param);
					// 削除終了
					RemoveCondition(Param);
				}
			}
		}
	}

	/// <summary>
	/// 悪い条件リストの削除
	/// </summary>
	public void RemoveBadCondition()
	{
		// Same backward walk as RemoveConditionWithDamage.
		for (int i = b_Unit._baseCondition.UnitConditionParams.Count - 1; i >= 0; i--)
		{
			UnitConditionParam Param = b_Unit._baseCondition.UnitConditionParams[i];

            // 時間に無限を用いるタイプは削除できない。
			if (Param.Time < INFINITY)
			{
				// _conditionに一致する条件を探し、削除する
				if ((Param.UnitBuffDebuff == eConditionType.Burn) || 
					(Param.UnitBuffDebuff == eConditionType.Freezing) ||
					(Param.UnitBuffDebuff == eConditionType.Curse) ||
					(Param.UnitBuffDebuff == eConditionType.Stan))
				{
					// 通信かどうか
					if (b_Mgr.isMultiPlay)
					{
						// ホストなら送信
						if(b_Mgr.p_Mgr.GetisMasterClient)
						{
							// パラメータと送信
							SendMultiPlayRemoveCondition(Param);
						}
					}
					else
					{
						// 削除開始
						StartRemoveCondition(Param);
						// 削除終了
						RemoveCondition(Param);
					}
				}
			}
		}
	}

	/// <summary>
	/// バフ類削除
	/// </summary>
	public void RemoveGoodCondition()
	{
		for (int i = b_Unit._baseCondition.UnitConditionParams.Count - 1; i >= 0; i--)
		{
			UnitConditionParam Param = b_Unit._baseCondition.UnitConditionParams[i];

            // 時間に無限を用いるタイプは削除できない。
            if (Param.Time < INFINITY)
			{
				// _conditionに一致する条件を探し、削除する
				if ((Param.UnitBuffDebuff == eConditionType.DamageBuff) || 
					(Param.UnitBuffDebuff == eConditionType.CriticalBuff) ||
					(Param.UnitBuffDebuff == eConditionType.DefenseBuff) ||
					(Param.UnitBuffDebuff == eConditionType.SpeedBuff) ||
                    (Param.UnitBuffDebuff == eConditionType.KnockBackBuff))
				{
					// 通信かどうか
					if (b_Mgr.isMultiPlay)
					{
						// ホストなら送信
						if(b_Mgr.p_Mgr.GetisMasterClient)
						{
							// パラメータと送信
							SendMultiPlayRemoveCondition(Param);
						}
					}
					else
					{
						// 削除開始
						StartRemoveCondition(Param);
						// 削除終了
						RemoveCondition(Param);
					}
				}
			}
		}
	}

	/// <summary>
	/// 全条件削除
	/// </summary>
    public void RemoveAllCondition(bool force = false, bool is_leave_good = false)
	{
		for (int i = b_Unit._baseCondition.UnitConditionParams.Count - 1; i >= 0; i--)
		{
			UnitConditionParam Param = b_Unit._baseCondition.UnitConditionParams[i];

			// 時間に無限を用いるタイプは削除できない。
			if ((Param.Time < INFINITY) || (force))
			{
                // With is_leave_good, types accepted by IsLeaveCondition survive.
                if (is_leave_good && Condition_Base.IsLeaveCondition(Param.UnitBuffDebuff))
                {
                    continue;
                }
				// 通信かどうか
				if (b_Mgr.isMultiPlay)
				{
					// ホストなら送信
					if(b_Mgr.p_Mgr.GetisMasterClient)
					{
						// パラメータと送信
						SendMultiPlayRemoveCondition(Param);
					}
				}
				else
				{
					// 削除開始
					StartRemoveCondition(Param);
					// 削除終了
					RemoveCondition(Param);
				}
			}
		}
	}

	/// <summary>
	/// スリップダメージかどうかを返しちょ
	/// </summary>
	private	bool IsSlipDamage(UnitConditionParam Param)
	{
		// やけど
		if (Param.UnitBuffDebuff == eConditionType.Burn)
		{
			// Only Burn ticks damage; Pow1 is the interval.
			Param.Time2 -= Time.deltaTime;
			if (Param.Time2 <= 0)
			{
				// Adding the interval keeps the overshoot, so ticks do not drift: Time2 0.01 and a
				// 0.016 s frame give -0.006, a tick, then 4.994 with Pow1 5.
				Param.Time2 += Param.Pow1;		// P1は攻撃間隔。
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// リジェネかどうかを返す
	/// </summary>
	private bool IsRegene(UnitConditionParam Param)
	{
		if (Param.UnitBuffDebuff == eConditionType.Recovery || Param.UnitBuffDebuff == eConditionType.PRegeneration)
		{
            // プロポーショナルリジェネの時は、HP残量を確認する
            if (Param.UnitBuffDebuff == eConditionType.PRegeneration)
            {
                // PRegeneration ticks only while the HP percentage is below Pow2, e.g. HP 300 of
                // 1000 is 30, under a Pow2 of 50; at or above it the timer is paused as well.
                if (Param.Pow2 <= (b_Unit.Param.HP * 100 / b_Unit.Param.MAXHP))
                {
                    return false;
                }
            }
			Param.Time2 -= Time.deltaTime;
            if (Param.Time2 <= 0)
			{
				// Recovery and PRegeneration use Pow3 as their interval, with the same overshoot
				// rule as burn.
				Param.Time2 += Param.Pow3;		// P3は回復間隔。
				return true;
			}
		}
        if (Param.UnitBuffDebuff == eConditionType.Regeneration)
        {
            Param.Time2 -= Time.deltaTime;
            if (Param.Time2 <= 0)
            {
                // Regeneration uses Pow2 as its interval instead.
                Param.Time2 += Param.Pow2;		// P2は回復間隔。
                return true;
            }
        }
		return false;
	}

	/// <summary>
	/// 呪わし
	/// </summary>
	/// <returns></returns>
	public bool IsCurse()
	{
		// 待ち時間に呪の存在
		foreach(UnitConditionParam Param in b_Unit._baseCondition.UnitConditionParams)
		{
			// Any Curse entry counts, whatever its remaining Time; IsDecoy and IsHide follow the
			// same rule.
			if (Param.UnitBuffDebuff == eConditionType.Curse)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// 囮
	/// </summary>
	/// <returns></returns>
	public bool IsDecoy()
	{
		// 囮がいるかどうか
		foreach(UnitConditionParam Param in b_Unit._baseCondition.UnitConditionParams)
		{
            if (Param.UnitBuffDebuff == eConditionType.Decoy)
			{
				return true;
			}
		}
		
		return false;
	}
	/// <summary>
	/// 透過
	/// </summary>
	/// <returns></returns>
	public bool IsHide()
	{
		// 透過しているかどうか
		foreach(UnitConditionParam Param in b_Unit._baseCondition.UnitConditionParams)
		{
            if (Param.UnitBuffDebuff == eConditionType.Hide)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// スタン、氷結にかかっているとき吹き飛ばされない
	/// </summary>
	/// <returns></returns>
	public bool IsNotFuttobi()
	{
		// ユニット情報を持っていない場合はここでひっかける
		if (b_Unit == null)
		{
			// Returns false before Start has assigned b_Unit.
			return false;
		}


		foreach(UnitConditionParam Param in b_Unit._baseCondition.UnitConditionParams)
		{
            if (Param.UnitBuffDebuff == eConditionType.Stan || Param.UnitBuffDebuff == eConditionType.Freezing)
			{
				// まだモーションが完成していないと吹き飛ばされないので
				if (Param.isSetAnimationAlready)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// アニメーションの状態確認
	/// </summary>
	public void CheckConditionAnimation()
	{
		// 行動可能を追加
		foreach(UnitConditionParam Param in b_Unit._baseCondition.UnitConditionParams)
		{
			
			// Starts effects for entries that were added without StartConditionAnimation.
			if (!Param.isSetAnimationAlready)
			{
				StartConditionAnimation(Param);
			}
		}
	}
	
	/// <summary>
	/// 行動可能くらいはかくにん
	/// ゲージを動かしたりするために必要
	/// </summary>
	/// <returns></returns>
	public bool IsEnableActionNow()
	{
		// Dead units skip the check and are reported as able to act.
		if (b_Unit.Param.HP > 0)
		{
			// 行動停止系を追加
			foreach(UnitConditionParam Param in b_Unit._baseCondition.UnitConditionParams)
			{
				// ストップ系だったら。
                if (Param.UnitBuffDebuff == eConditionType.Stan || Param.UnitBuffDebuff == eConditionType.Freezing ||
                    Param.UnitBuffDebuff == eConditionType.AttrDown)
				{
					// かつ、時間がまだあるなら止まる。
					if (Param.Time > 0)
					{
						return false;
					}
				}
			}
		}
		// true時は行動可能
		return true;
	}
	
	/// <summary>
	/// スピードバフ、デバフ存在確認
	/// </summary>
	/// <returns>
	/// スピードダウンしているなら-1、
	/// バフ状態なら1、どちらでもなければ0を返す。
	/// </returns>
	private int GetSpeedType()
	{
		float tmp = 0;
		
		// スピード状態か返す
		// 速かったらプラス、遅かったらマイナスを返す
		foreach(UnitConditionParam Param in b_Unit._baseCondition.UnitConditionParams)
		{
            if (Param.UnitBuffDebuff == eConditionType.SpeedBuff)
			{
				if (Param.Time > 0)
				{
					// Powers are summed with signs: buff 100 and debuff 100 give 0, buff 100 alone
					// gives 1, debuff 50 alone gives -1.
					tmp += Param.Pow1;
				}
			}
            else if (Param.UnitBuffDebuff == eConditionType.SpeedDebuff)
			{
				if (Param.Time > 0)
				{
					tmp -= Param.Pow1;
				}
			}
		}
		if (tmp < 0)
		{
			return -1;
		}
		if (tmp > 0)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// パーティクルのサイズ調整
	/// </summary>
	/// <param name='obj'>
	/// 調整するオブジェクト
	/// </param>
	/// <param name='size'>
	/// サイズ
	/// </param>
	public void SetParticleScale(GameObject obj, float size, bool flip)
	{	
		Vector3 tranScale = obj.transform.localScale;

		// 敵なら左右反転
		if (flip == true)
		{
			// Mirroring x turns enemy effects around.
			tranScale.x *= -1;
		}
		
		// The existing scale is multiplied, so calling this twice compounds: (1,1,1), size 0.6 and
		// flip give (-0.6, 0.6, 0.6).
		obj.transform.localScale = new Vector3(tranScale.x * size, tranScale.y * size, tranScale.z * size);
        // GetComponentsInChildren includes inactive objects and obj itself, so a ParticleSystem on
        // the root is scaled by size once more.
        ParticleSystem[] rc = obj.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem o in rc)
        {
			Vector3 tranScaleChild = o.transform.localScale;
            o.transform.localScale = new Vector3(tranScaleChild.x * size, tranScaleChild.y * size, tranScaleChild.z * size);
		}	
	}

	/// <summary>
	/// オブジェクトの子構成要素リストの作成
	/// </summary>
	/// <returns>
	/// 
	/// </returns>
	/// <param name='obj'>
	/// 親オブジェクト
	/// </param>
	private List<GameObject> GetAllChildren(GameObject obj)
	{
        // GetComponentInChildren searches obj and its descendants for an active ParticleSystem.
        ParticleSystem ptrs = obj.GetComponentInChildren<ParticleSystem>();	// パーティクルの取得
		if (ptrs == null)		// この時点で見つからないなら再帰終了
		{
			// Null ends the recursion when no particle system is found or it has no children.
			return null;
		}

        // ここまでくると、少なくとも親のパーティクルが見つかった状態
        if (ptrs.transform.childCount == 0)	// 親の子どもがいないなら再帰終了
		{
			return null;
		}
		
		// 子にパーティクルがあるか調べて再帰
		foreach(Transform child in ptrs.transform)
		{
            // Each child is appended to the shared EffChildren list, and the recursive results are
            // ignored, so the list gathers every level across calls.
            EffChildren.Add(child.gameObject);
			GetAllChildren(child.gameObject);	
		}
		
		return EffChildren;
	}

	/************* 以下テスト用コード　**************/

	// スタン
	[ContextMenu("スタン追加")]
	public void AddTestStun()
	{
		// Editor context-menu helpers follow the normal create, add, start-effect order; here a
		// stun lasting 5 s.
		UnitConditionParam condition = CreateContidion(eConditionType.Stan, 5, 0, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}

	// 継続ダメージ(やけど)
	[ContextMenu("やけど追加")]
	public void AddTestBurn()
	{
		// Burn for 20 s with a 5 s interval; Time2 starts at 0, so the first tick fires on the
		// first battle frame.
		UnitConditionParam condition = CreateContidion(eConditionType.Burn, 20, 5, 5, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}

	// 継続回復（リジェネ）
	[ContextMenu("リジェネ追加")]
	public void AddTestRegene()
	{
		// Recovery for 20 s; Pow3 1 makes it tick every second.
		UnitConditionParam condition = CreateContidion(eConditionType.Recovery, 20, 5, 5, 1);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}

	// 強制移動（氷結）
	[ContextMenu("氷結追加")]
	public void AddTestFreeze()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.Freezing, 20, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}

	// 制圧（呪い（＝落下、移動不可、攻撃不可））
	[ContextMenu("呪追加")]
	public void AddTestCurse()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.Curse, 20, 0, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// バリア
	[ContextMenu("バリア追加")]
	public void AddTestBarrier()
	{
		// Barrier for 30 s with power 600.
		UnitConditionParam condition = CreateContidion(eConditionType.Barrier, 30, 600, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// 攻撃力アップ
	[ContextMenu("ダメバフ追加")]
	public void AddTestDamageBuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.DamageBuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// 攻撃力ダウン
	[ContextMenu("ダメデバフ追加")]
	public void AddTestDamageDebuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.DamageDebuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// 防御力アップ
	[ContextMenu("防御バフ追加")]
	public void AddTestDefenseBuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.DefenseBuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// 防御力ダウン
	[ContextMenu("防御デバフ追加")]
	public void AddTestDefenseDebuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.DefenseDebuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// スピードアップ
	[ContextMenu("スピードバフ追加")]
	public void AddTestSpeedBuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.SpeedBuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// スピードダウン
	[ContextMenu("スピードデバフ追加")]
	public void AddTestSpeedDebuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.SpeedDebuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// 吹き飛ばしアップ
	[ContextMenu("吹き飛ばしバフ追加")]
	public void AddTestKnockBackBuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.KnockBackBuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// 吹き飛ばしダウン
	[ContextMenu("吹き飛ばしデバフ追加")]
	public void AddTestKnockBackDebuff()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.KnockBackDebuff, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// デバフ耐性UP
	[ContextMenu("デバフ耐性UP追加")]
	public void AddTestResistDebuffUp()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.ResistDebuffUp, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
	
	// デバフ耐性DOWN
	[ContextMenu("デバフ耐性DOWN追加")]
	public void AddTestResistDebuffDown()
	{
		UnitConditionParam condition = CreateContidion(eConditionType.ResistDebuffDown, 30, 100, 0, 0);
		AddCondition(condition);
		StartConditionAnimation(condition);
	}
}
