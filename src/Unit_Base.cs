/*
 * Holds the shared battle record types, enums and static helpers used by units: StageEnemyData and
 * UnitParam are serializable records, and the enums cover unit state, attack move category, unit
 * type, attribute and hit type. ReturnAttributeRate and ReturnAttributeCompatibility share one
 * attribute wheel: Fire beats Wood, Wood beats Water, Water beats Fire, and Light and Darkness
 * each beat the other. UnitAttackHitSE and UnitSpHitSE pick sound effects, while UnitHitEffect and
 * UnitSpHitEffect load attribute-specific particle prefabs, the normal-hit one also playing a
 * sound. No static method reads instance fields, so each can be called through the class name
 * without an object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Unit_Base : MonoBehaviour {


    public Unit_Base()
    {
    }

    #region Format

    /// <summary>
    /// Marked Serializable so Unity can store it as part of another object's serialized fields.
    /// </summary>
    [Serializable]
    public class StageEnemyData
    {
        public int UnitMID;

        public int Lv;

        public int SkillLevel1;
        public int SkillLevel2;

        public bool isBoss;

        public ApiDef.LerpCharData Lerp;
        
        public List<ApiDef.LerpSkillData> LerpSkill;
    }

	/// <summary>
	/// Numbering starts at 1, so the default value 0 of an eUnitState field matches no named state;
	/// None is 12, not 0.
	/// </summary>
	public enum eUnitState
	{
		/// <summary>
		/// 待機
		/// </summary>
		Wait = 1,
		/// <summary>
		/// 移動中
		/// </summary>
		Move = 2,
		/// <summary>
		/// 攻撃中
		/// </summary>
		Attack = 3,
		/// <summary>
		/// コンボアタック
		/// </summary>
		ComboAttack = 4,
		/// <summary>
		/// コンバインアタック
		/// </summary>
		CombineAttack = 5,
		/// <summary>
		/// ＳＰアタック
		/// </summary>
		SpAttack = 6,
		/// <summary>
		/// トランスフォームアタック
		/// </summary>
		TransformAttack = 7,
		/// <summary>
		/// ダメージ
		/// </summary>
		Damage = 8,
		/// <summary>
		/// ＳＰダメージ
		/// </summary>
		SpDamage = 9,
		/// <summary>
		/// ＳＰ回復
		/// </summary>
		SpCharge = 10,
		/// <summary>
		/// 死亡
		/// </summary>
		Death = 11,
		/// <summary>
		/// なし
		/// </summary>
		None = 12,
		/// <summary>
		/// ノックバック反応
		/// </summary>
		KnockBack = 13,
        /// <summary>
        /// These four values continue the sequence without a gap, up to 17.
        /// </summary>
        Blow = 14,
        Gard = 15,
        Step = 16,
        Skill = 17,


	};

	/// <summary>
	/// This also starts at 1, so 0 names no category.
	/// </summary>
	public enum eAttackMoveCategory
	{
		NormalAttackMove = 1,
		SPAttackMove = 2,
		CombineAttackMove = 3,
		ConditionAttackMove = 4, 
	}

	public enum eUnitType
	{
		Attacker = 1,
		Shooter = 2,
    }

	/// <summary>
	/// None is 0, the default for any unset attribute field, and both attribute tables below treat
	/// None on either side as neutral.
	/// </summary>
	public enum eAttribute
	{
		None = 0,		//なし
		Fire = 1,		//火
		Water = 2,		//水
		Wood = 3,		//木
		Light = 4,		//光
		Darkness = 5,	//闇
	}

	/// <summary>
	/// Returns a damage multiplier from the attacker's own attribute against _Attribute, which
	/// stands for the defender's side and also selects the defender's resist buff; DefenseUnit's
	/// own attribute is never read. The result is one of three Define rates plus a bias of the
	/// attacker's damage-up buff minus the defender's resist buff, and only an advantaged matchup
	/// also adds the weak-point boost. For example, a Fire attacker against Wood with buffs of 0.2
	/// and 0.05 yields ATTRIBUTE_UP_RATE plus the weak boost plus 0.15.
	/// </summary>
	public static float ReturnAttributeRate(Unit_Base.eAttribute _Attribute, Unit AttackUnit, Unit DefenseUnit)
	{
        // GetComponent<Unit>() on AttackUnit's object supplies the attribute that selects the
        // outer case, while the bias line uses AttackUnit.Param directly.
        Unit_Base.eAttribute attackAttribute = AttackUnit.GetComponent<Unit>().Param.UnitAttribute;

        // 弱点加護の追加
        var upconst = (float)AttackUnit.GetWeekBoostBuff();

        // 属性加護の効果
        float biasvalue = AttackUnit.GetDmgUpAttrBuff(AttackUnit.Param.UnitAttribute) - DefenseUnit.GetRegistUpBuff(_Attribute);

		// 相性
		switch (attackAttribute)
		{
			// 火属性の攻撃
			case Unit_Base.eAttribute.Fire:
				// Fire gains the up rate against Wood, takes the down rate against Water, and is
				// neutral to Fire, Light and Darkness.
				switch (_Attribute)
				{
					case Unit_Base.eAttribute.Fire: 
                    case Unit_Base.eAttribute.Light:
                    case Unit_Base.eAttribute.Darkness:
						return Define.ATTRIBUTE_DEFAULT_RATE + biasvalue;
					case Unit_Base.eAttribute.Water: 
						return Define.ATTRIBUTE_DOWN_RATE + biasvalue;
					case Unit_Base.eAttribute.Wood: 
						return Define.ATTRIBUTE_UP_RATE + upconst + biasvalue;
				}
				break;

			// 水属性の攻撃
			case Unit_Base.eAttribute.Water: 
				// Water beats Fire and loses to Wood; its other matchups are neutral.
				switch (_Attribute)
				{
					case Unit_Base.eAttribute.Fire: 
						return Define.ATTRIBUTE_UP_RATE + upconst + biasvalue;
					case Unit_Base.eAttribute.Water: 
                    case Unit_Base.eAttribute.Light:
                    case Unit_Base.eAttribute.Darkness:
						return Define.ATTRIBUTE_DEFAULT_RATE + biasvalue;
					case Unit_Base.eAttribute.Wood: 
						return Define.ATTRIBUTE_DOWN_RATE + biasvalue;
				}
				break;

			// 木属性の攻撃
			case Unit_Base.eAttribute.Wood: 
				// Wood beats Water and loses to Fire; its other matchups are neutral.
				switch (_Attribute)
				{
					case Unit_Base.eAttribute.Fire: 
						return Define.ATTRIBUTE_DOWN_RATE + biasvalue;
					case Unit_Base.eAttribute.Water: 
						return Define.ATTRIBUTE_UP_RATE + upconst + biasvalue;
					case Unit_Base.eAttribute.Wood: 
                    case Unit_Base.eAttribute.Light:
                    case Unit_Base.eAttribute.Darkness:
						return Define.ATTRIBUTE_DEFAULT_RATE + biasvalue;
				}
				break;

			// 光属性の攻撃
			case Unit_Base.eAttribute.Light: 
				// Light is neutral to the three elements and to itself, and gains the up rate only
				// against Darkness; Darkness below mirrors this against Light, and neither ever
				// takes the down rate.
				switch (_Attribute)
				{
					case Unit_Base.eAttribute.Fire: 
					case Unit_Base.eAttribute.Water: 
					case Unit_Base.eAttribute.Wood: 
					case Unit_Base.eAttribute.Light: 
						return Define.ATTRIBUTE_DEFAULT_RATE + biasvalue;
					case Unit_Base.eAttribute.Darkness: 
						return Define.ATTRIBUTE_UP_RATE + upconst + biasvalue;
				}
				break;

			// 闇属性の攻撃
			case Unit_Base.eAttribute.Darkness: 
				switch (_Attribute)
				{
					case Unit_Base.eAttribute.Fire: 
					case Unit_Base.eAttribute.Water: 
					case Unit_Base.eAttribute.Wood: 
					case Unit_Base.eAttribute.Darkness: 
						return Define.ATTRIBUTE_DEFAULT_RATE + biasvalue;
					case Unit_Base.eAttribute.Light: 
						return Define.ATTRIBUTE_UP_RATE + upconst + biasvalue;
				}
				break;
		}
		// Reached when either side is None or any value outside the cases, giving the default rate
		// plus the bias but never the weak-point boost.
		return Define.ATTRIBUTE_DEFAULT_RATE + biasvalue;
	}

	/// <summary>
	/// Uses the same wheel as ReturnAttributeRate in sign form: 1 for advantage, -1 for
	/// disadvantage and 0 otherwise, so Water against Fire gives 1 and Fire against Water gives -1.
	/// Light and Darkness return 1 against each other and never -1, and any None attribute gives 0.
	/// </summary>
	public static int ReturnAttributeCompatibility(Unit_Base.eAttribute _AttackUnitAttribute, Unit_Base.eAttribute _DeffenceUnitAttribute)
	{
		// 相性
		switch (_AttackUnitAttribute)
		{
		// 火属性の攻撃
		case Unit_Base.eAttribute.Fire: 
			switch (_DeffenceUnitAttribute)
			{
			case Unit_Base.eAttribute.Fire: return 0;
			case Unit_Base.eAttribute.Water: return -1;
			case Unit_Base.eAttribute.Wood: return 1;
			case Unit_Base.eAttribute.Light: return 0;
			case Unit_Base.eAttribute.Darkness: return 0;
			}
			break;
		// 水属性の攻撃
		case Unit_Base.eAttribute.Water: 
			switch (_DeffenceUnitAttribute)
			{
			case Unit_Base.eAttribute.Fire: return 1;
			case Unit_Base.eAttribute.Water: return 0;
			case Unit_Base.eAttribute.Wood: return -1;
			case Unit_Base.eAttribute.Light: return 0;
			case Unit_Base.eAttribute.Darkness: return 0;
			}
			break;
		// 木属性の攻撃
		case Unit_Base.eAttribute.Wood: 
			switch (_DeffenceUnitAttribute)
			{
			case Unit_Base.eAttribute.Fire: return -1;
			case Unit_Base.eAttribute.Water: return 1;
			case Unit_Base.eAttribute.Wood: return 0;
			case Unit_Base.eAttribute.Light: return 0;
			case Unit_Base.eAttribute.Darkness: return 0;
			}
			break;
		// 光属性の攻撃
		case Unit_Base.eAttribute.Light: 
			switch (_DeffenceUnitAttribute)
			{
			case Unit_Base.eAttribute.Fire: return 0;
			case Unit_Base.eAttribute.Water: return 0;
			case Unit_Base.eAttribute.Wood: return 0;
			case Unit_Base.eAttribute.Light: return 0;
			case Unit_Base.eAttribute.Darkness: return 1;
			}
			break;
		// 闇属性の攻撃
		case Unit_Base.eAttribute.Darkness: 
			switch (_DeffenceUnitAttribute)
			{
			case Unit_Base.eAttribute.Fire: return 0;
			case Unit_Base.eAttribute.Water: return 0;
			case Unit_Base.eAttribute.Wood: return 0;
			case Unit_Base.eAttribute.Light: return 1;
			case Unit_Base.eAttribute.Darkness: return 0;
			}
			break;
		}
		return 0;
	}

	/// <summary>
	/// Serializable so these per-unit parameters can live in Unity-serialized fields; Clone below
	/// makes a copy of one.
	/// </summary>
	[System.Serializable]

	public class UnitParam
	{
		/// <summary>
		/// 攻撃タイプ
		/// </summary>
		public Unit_Base.eUnitType UnitType;
		public int UnitID;
        public int UnitMID;
		public string UnitName;

		/// <summary>
		/// 最大HP
		/// </summary>
		public int MAXHP;
		/// <summary>
		/// オーバーヒール値
		/// </summary>
		public int OverHeal;
		/// <summary>
		/// 現在HP
		/// </summary>
		public int HP;
		/// <summary>
		/// 防御力
		/// </summary>
		public int Defense;
        /// <summary>
        /// クリティカル攻撃に対する防御力
        /// </summary>
        public int CDefense;
		/// <summary>
		/// 速さ
		/// </summary>
		public float Speed;
		/// <summary>
		/// 攻撃速度
		/// </summary>
		public float Fast;

		public float AntiFast;

		public float AntiNockBack;

        public float AntiNockBackAdd;

        /// <summary>
        /// 会心率
        /// </summary>
        public float Critical;

		public Vector3 AttackRange;
		/// <summary>
		/// 攻撃属性
		/// </summary>
		public Unit_Base.eAttribute UnitAttribute;
		/// <summary>
		/// 進化ID
		/// </summary>
		public int EvolutionId;
		/// <summary>
		/// 覚醒ID
		/// </summary>
		public int AwakeId;
		/// <summary>
		/// 連撃数
		/// </summary>
		public int AttackCount;
		/// <summary>
		/// 攻撃力
		/// </summary>
		public int AtkID;
		public int AtkPower;
        public float AtkSmashPower;
		/// <summary>
		/// 攻撃演出
		/// </summary>
		public string TimingEffectType;
		/// <summary>
		/// ラッシュ攻撃力
		/// </summary>
		public int RAtkID;
		public int RAtkPower;
		/// <summary>
		/// コンバイン攻撃に設定する攻撃力
		/// </summary>
		public int CAtkpower;
		/// <summary>
		/// SP技ID
		/// </summary>
		public int SpID;
		/// <summary>
        /// SP技攻撃力
        /// </summary>
        public float SpSmashPower;
		/// <summary>
        /// SP技名
        /// </summary>
        public string SpName;
		/// <summary>
        /// SPポイントゲージ減少量
        /// </summary>
        public int SpGetPoint;
		/// <summary>
		/// 弾のプレハブのパス
		/// </summary>
        public string SpBulletPref;

        /// <summary>
        /// CutInの位置調整パラメータ
        /// </summary>
        public Vector2 CutInPivot;



		
		/// <summary>
		/// スキルIDリスト
		/// </summary>
		public int[] SkillID;

		/// <summary>
		/// 耐性項目
		/// </summary>
		public int RegistBurn;
		public int RegistFreeze;
		public int RegistStun;
		public int RegistCurse;
		public int RegistSPDown;
		public int RegistDamageDebuff;
		public int RegistSpeedDebuff;
		public int RegistDefenseDebuff;
		public int RegistCriticalDebuff;
		public int ResistDebuff;

        /// <summary>
        /// 通常攻撃のヒットタイプと効果音の分岐用(各攻撃が該当するとき、返値を入れ替えます)
        /// </summary>
        public Unit_Base.eHitType NormalHitType;
        /// <summary>
        /// ラッシュ攻撃のヒットタイプと効果音の分岐用(各攻撃が該当するとき、返値を入れ替えます)
        /// </summary>
        public Unit_Base.eHitType RushHitType;
        /// <summary>
        /// SP攻撃攻撃のヒットタイプと効果音の分岐用(各攻撃が該当するとき、返値を入れ替えます)
        /// </summary>
        public Unit_Base.eHitType SPHitType;

		/// <summary>
        /// 玉の数
        /// </summary>
        public int EnergyBall;

		/// <summary>
		/// 攻撃名
		/// </summary>
		public string AtkName;

		/// <summary>
		/// 必要クールタイム
		/// </summary>
		public int SpCoolTime;
        
        /// <summary>
        /// SPゲージいくつで出せるか
        /// </summary>
        public float SPGauge;

        /// <summary>
        /// ラッシュゲージいくつで出せるか
        /// </summary>
        public float TRGauge;

        // クローン
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy: numbers, enums, strings and the Vector structs
            // are copied, but the SkillID array is shared, so changing an element through the copy
            // also changes the original. The result is typed object and must be cast back to
            // UnitParam.
            return this.MemberwiseClone();
        }
	}



    /// <summary>
    /// UnitParam holds one of these per attack kind (NormalHitType, RushHitType, SPHitType), and
    /// UnitAttackHitSE uses it to choose between its two sound tables.
    /// </summary>
    public enum eHitType
    {
        /// <summary>
        /// 打撃
        /// </summary>
        Blow = 0,
        /// <summary>
        /// 斬撃
        /// </summary>
        Slash = 1,
    }

    /// <summary>
    /// 通常攻撃の動作
    /// </summary>
    public static void UnitAttackHitSE(Unit_Base.eHitType type, SpineManager.TagName _HitCategory, bool isBoss, Ability_Base.eAbilityType _SpType = Ability_Base.eAbilityType.Attack)
    {
        // Plays at most one sound, chosen from the hit type and the animation tag, and tags not
        // listed in a branch play nothing. The sphit, sphit_last and skhit tags sound only when
        // _SpType is Attack, which is its default. Random.Range(0, 2) with int bounds returns 0 or
        // 1, so the paired sounds are picked with even odds.
        switch (type)
        {
            // For Blow hits, isBoss changes the sound only for the sthit tag.
            case Unit_Base.eHitType.Blow:
                // 接近通常
                if (_HitCategory == SpineManager.TagName.sthit)
                {
                    // ボスなら、エネミーの通常とは異なるSEを出す
                    if (isBoss)
                    {
                        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_054);
                    }
                    // ボスでないなら、通常のエネミーSEを出す
                    else
                    {
                        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_050);
                    }
                }
                // 遠距離通常
                else if (_HitCategory == SpineManager.TagName.rhit)
                {
                    // 確率でSE変化
                    if (UnityEngine.Random.Range(0, 2) == 0) LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_051);
                    else LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_052);
                }
                // SP技
                else if (_HitCategory == SpineManager.TagName.sphit)
                {
                    // Gameクラスを掲げているときはブレイブオーダーしか鳴らさないので再生しない
                    if (_SpType == Ability_Base.eAbilityType.Attack)
                    {
                        // 確率でSE変化
                        if (UnityEngine.Random.Range(0, 2) == 0) LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_051);
                        else LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_052);
                    }
                }
                // 最終通常
                else if (_HitCategory == SpineManager.TagName.rhit_last ||
                    _HitCategory == SpineManager.TagName.sthitlast)
                {
                    // Both last-hit tags, ranged and close, share one sound.
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_053_s);
                }
                // 最終SP技
                else if (_HitCategory == SpineManager.TagName.sphit_last)
                {
                    // Gameクラスを掲げているときはブレイブオーダーしか鳴らさないので再生しない
                    if (_SpType == Ability_Base.eAbilityType.Attack)
                    {
                        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_053_s);
                    }
                }
                else if (_HitCategory == SpineManager.TagName.skhit)
                {
                    // Gameクラスを掲げているときはブレイブオーダーしか鳴らさないので再生しない
                    if (_SpType == Ability_Base.eAbilityType.Attack)
                    {
                        // 確率でSE変化
                        if (UnityEngine.Random.Range(0, 2) == 0) LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_051);
                        else LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_052);
                    }
                }
                break;
            // Slash ignores isBoss and never randomizes: ordinary, SP and skill hits share one
            // sound and last hits another.
            case Unit_Base.eHitType.Slash:
                // 通常と最終通常は外す
                if (_HitCategory == SpineManager.TagName.rhit ||
                    _HitCategory == SpineManager.TagName.sthit)
                {
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_016);

                }
                else if (_HitCategory == SpineManager.TagName.rhit_last ||
                    _HitCategory == SpineManager.TagName.sthitlast)
                {
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_017);
                }
                else if (_HitCategory == SpineManager.TagName.sphit)
                {
                    // Gameクラスを掲げているときはブレイブオーダーしか鳴らさないので再生しない
                    if (_SpType == Ability_Base.eAbilityType.Attack)
                    {
                        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_016);
                    }
                }
                else if (_HitCategory == SpineManager.TagName.sphit_last)
                {
                    // Gameクラスを掲げているときはブレイブオーダーしか鳴らさないので再生しない
                    if (_SpType == Ability_Base.eAbilityType.Attack)
                    {
                        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_017);
                    }
                }
                else if(_HitCategory == SpineManager.TagName.skhit)
                {
                    // Gameクラスを掲げているときはブレイブオーダーしか鳴らさないので再生しない
                    if (_SpType == Ability_Base.eAbilityType.Attack)
                    {
                        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_016);
                    }
                }
                break;
            // Any eHitType value other than Blow and Slash plays nothing.
            default:
                break;
        }
    }

    /// <summary>
    /// SP技の動作
    /// </summary>
    public static void UnitSpHitSE(Unit_Base.eAttribute _Attribute)
    {
        // Only Fire, Light and Darkness play a sound, the same ones UnitHitEffect uses for those
        // attributes; None, Water and Wood stay silent.
        switch (_Attribute)
        {
            case Unit_Base.eAttribute.None: 
                break;
            case Unit_Base.eAttribute.Fire: 
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_031);
                break;
            case Unit_Base.eAttribute.Water:
                
                break;
            case Unit_Base.eAttribute.Wood: 
                break;
            case Unit_Base.eAttribute.Light: 
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_034);
                break;
            case Unit_Base.eAttribute.Darkness:
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_035);
                break;
            default:
                break;
        }
    }

    // 通常攻撃ヒット時演出
    public static GameObject UnitHitEffect(Unit_Base.eAttribute _Attribute)
    {
        // Returns whatever LoadParticle gives back, without calling Instantiate itself, unlike
        // UnitSpHitEffect. The sound plays as soon as the effect is loaded, and None loads an
        // effect but plays no sound. A value outside the cases returns null.
        GameObject tEffect = null;
        switch (_Attribute)
        {
            case Unit_Base.eAttribute.None:
                tEffect = ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Zangeki_hit");
                break;
            case Unit_Base.eAttribute.Fire:
                tEffect = ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Hit_Fire");
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_031);

                break;
            case Unit_Base.eAttribute.Water:
                tEffect = ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Mizu_hit");
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_032);
                break;
            case Unit_Base.eAttribute.Wood:
                tEffect = ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_ki_hit");
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_033);
                break;
            case Unit_Base.eAttribute.Light:
                tEffect = ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "eff_hikari");
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_034);
                break;
            case Unit_Base.eAttribute.Darkness:
                tEffect = ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Yami_hit");
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_035);
                break;
        }
        return tEffect;
    }

    // sp用ヒット時演出
    public static GameObject UnitSpHitEffect(Unit_Base.eAttribute _Attribute)
    {
        // Each loaded prefab goes to Instantiate at the world origin with no rotation, so the
        // caller must place the copy. Water and Wood leave tEffect null, so callers need a null
        // check.
        GameObject tEffect = null;
        switch (_Attribute)
        {
            case Unit_Base.eAttribute.None:
                tEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "eff_hit"), Vector3.zero, Quaternion.identity) as GameObject;
                break;
            case Unit_Base.eAttribute.Fire:
                tEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "ef_fire_test"), Vector3.zero, Quaternion.identity) as GameObject;
                break;
            case Unit_Base.eAttribute.Water:
                break;
            case Unit_Base.eAttribute.Wood:
                break;
            case Unit_Base.eAttribute.Light:
                tEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "eff_hikari"), Vector3.zero, Quaternion.identity) as GameObject;
                break;
            case Unit_Base.eAttribute.Darkness:
                tEffect = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Hit_Darkness"), Vector3.zero, Quaternion.identity) as GameObject;
                break;
        }
        return tEffect;

    }
    #endregion


}
