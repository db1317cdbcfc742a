using UnityEngine;

/// <summary>
/// Each member pins its integer explicitly, so renumbering an existing category changes the value
/// it converts to and from.
/// </summary>
public class Skill_Base : MonoBehaviour
{
	/// <summary> スキル分類 </summary>
	public enum eSkillCategory
	{
		ATK_UP		  = 0,//!< ATK上昇
		DEF_UP		  = 1,//!< DEF上昇
		HP_UP		  = 2,//!< HP上昇
		SPD_UP		  = 3,//!< SPD上昇
		W_UP		  = 4,//!< W上昇
		T_UP		  = 5,//!< T上昇
		DMG_CUT_RATE  = 6,//!< ダメージ軽減%

		DMG_UP_ATTR_FIRE  = 7,//!< 火属性攻撃ダメージUP
		DMG_UP_ATTR_WATER = 8,//!< 水属性攻撃ダメージUP
		DMG_UP_ATTR_WOOD  = 9,//!< 木属性攻撃ダメージUP
		DMG_UP_ATTR_LIGHT = 10,//!< 光属性攻撃ダメージUP
		DMG_UP_ATTR_DARK  = 11,//!< 闇属性攻撃ダメージUP

		DMG_CUT_ATTR_FIRE  = 12,//!< 火属性攻撃に対するダメージ軽減
		DMG_CUT_ATTR_WATER = 13,//!< 水属性攻撃に対するダメージ軽減
		DMG_CUT_ATTR_WOOD  = 14,//!< 木属性攻撃に対するダメージ軽減
		DMG_CUT_ATTR_LIGHT = 15,//!< 光属性攻撃に対するダメージ軽減
		DMG_CUT_ATTR_DARK  = 16,//!< 闇属性攻撃に対するダメージ軽減

		PINCH_DMG_UP = 17,//!< 瀕死時のダメージ上昇
		PINCH_DEF_UP = 18,//!< 瀕死時の防禦力上昇
		PINCH_W_UP   = 19,//!< 瀕死時のW上昇

		REFRECT 	   = 20,	//!< 物理反射
		REFRECT_JAMMER = 21,	//!< 妨害反射
		REGENERATION   = 22,	//!< 継続回復効果
		RESURRECTION   = 23,	//!< 復活効果発動

		SP_CHARGE_UP   = 24,	//!< SPチャージ上昇
		RESIST_BURN    = 25,	//!< バーン状態耐性
		RESIST_FREEZ   = 26,	//!< 凍結状態耐性
		RESIST_STUN    = 27,	//!< スタン状態耐性
		RESIST_CURSE   = 28,	//!< 呪い状態耐性
		OVER_HEALING   = 29,	//!< オーバーヒール発動
		WEAK_BOOST     = 30,	//!< ウィークブースト発動

		PINCH_SPD_UP   = 31,	//!< 瀕死時のスピード上昇
		PINCH_T_UP     = 32,	//!< 瀕死時のT上昇
		PINCH_REGENERATION = 33,//!< 瀕死時のリジェネ上昇

		FIRST_DECOY = 34,//!< 影分身（1回のみ）
		FIRST_HIDE = 35,//!< かくれみの（1回のみ）

		RESIST_DEBUF = 36,//!< 全てのデバフ状態に対する耐性
	};

	/// <summary> スキルアクションタイプ </summary>
	public enum eSkillActionType
	{
		None = 0,
		Attack,
		Motion
	};

	/// <summary> スキル対象タイプ </summary>
	public enum eTargetType
	{
		Fr_Single = 0,		// 仲間単体選択
		Fr_Group,			// 仲間全員選択
		En_Single,			// 敵単体選択
		En_All,				// 敵全員選択
	};

	/// <summary> スキル実行種類 </summary>
	public enum eInvocationType
	{
		Dungeon = 0,		// ダンジョン画面
		Battle,				// バトル画面
	};

	/// <summary> スキルカメラタイプ </summary>
	public enum eSkillCameraType
	{
		None = 0,
		AimingActivePlayer,
		AimingBetweenActiveUnitAndTarget,
		AimingAllPlayer,
		AimingTargetEnemy,
		AimingAllEnemy,
		AimingAll,
	}
}
