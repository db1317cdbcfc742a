using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ユニットマスタ（エクセルから取り込んだデータ）
/// 通信しない（NotCommApi）バトルの敵・味方パラメータはここから引く
/// </summary>
public class UnitData : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[Serializable]
	public class Param
	{
		public int							mUnitID;			// ユニットマスタID
		public string						UnitName;			// 名前
		public Unit_Base.eUnitType			_UnitType;			// 近接/遠距離
		public Unit_Base.eAttribute			_Attribute;			// 属性

		public int							HP;
		public int							ATK;				// 通常攻撃力
		public int							RATK;				// 突進攻撃力
		public int							CATK;				// 合体攻撃力
		public float						Critical;
		public int							DEF;
		public int							CDEF;				// 合体攻撃防御
		public float						SPD;
		public float						FAST;
		public float						ANTI_FAST;
		public float						AtkSmashPower;
		public float						AntiNockBack;
		public float						AntiNockBackAdd;

		public int							SpID;				// スペシャルID
		public int							SpGetPoint;
		public string						TimingEffectType;
		public Unit_Base.eHitType			NormalHitType;
		public Unit_Base.eHitType			RushHitType;
		public Unit_Base.eHitType			SPHitType;

		public float						AttackRangeX;		// コライダーサイズ
		public float						AttackRangeY;
		public float						Scale;				// 表示倍率
		public float						CutInPivotX;
		public float						CutInPivotY;
		public int							EnergyBall;			// 倒された時に落とすエナジーボール数

		public int							NormalAbilityID;	// AbilityData.Param.ID
		public int							RushAbilityID;
		public int							SPAbilityID1;
		public int							SPAbilityID2;
		public int							SPAbilityID3;
		public int[]						ActiveSkill;		// ActiveSkillData.Param.SkillID
		public int[]						PassiveSkill;		// PassiveSkillData.Param.SkillID
		public int[]						PassiveSkillPow;

		public string						SpineAssetBundle;	// Spineのアセットバンドル名
		public string						core_voice_name;	// バトルボイスのアセットバンドル名
	}
}
