/*
 * Defines the condition types a unit can carry, a serializable record of one applied condition,
 * and IsLeaveCondition, which singles out ten of those types.
 */
using System;
using UnityEngine;

public class Condition_Base : MonoBehaviour {

    /// <summary>
    /// ユニット用のブレイブを作成
    /// </summary>
    [System.Serializable]
    public class UnitConditionParam {
        public eConditionType UnitBuffDebuff;
        public float Time;
        public float Pow1;
        public float Pow2;
        public float Pow3;
        public float Time2;

        public bool isSetAlready = false;
        public bool isSetAnimationAlready = false;

        public GameObject ConditionEffect;

        public int enchanter_id = 0;
        public int type;

        public bool isSetDeleteFlg = false;
    }

    /// <summary>
    /// 種類リスト
    /// </summary>
    public enum eConditionType {
        None,
        Recovery,
        Barrier,
        DamageBuff,
        DamageDebuff,
        SpeedBuff,
        SpeedDebuff,
        Burn,
        Freezing,
        Stan,
        Curse,
        Absorption,
        DefenseBuff,
        DefenseDebuff,
        AttrDown,
        SPHeal,
        SPDown,
        CriticalBuff,
        CriticalDebuff,
        KnockBackBuff,
        KnockBackDebuff,
        Decoy,
        Hide,
        STRecovery,
        Reflect,
        Regeneration,
        BuffClear,
        ResistDebuffUp,
        ResistDebuffDown,
        PRegeneration,
        /// <summary>
        /// MAX follows the last real type, so its value, 30, is the count of entries before it,
        /// None included.
        /// </summary>
        MAX,
    }
    
    /// <summary>
    /// Returns true for the ten listed types and false for any other value, including None and MAX.
    /// </summary>
    public static bool IsLeaveCondition(eConditionType type) {
        switch (type) {
            case eConditionType.DefenseBuff:
            case eConditionType.CriticalBuff:
            case eConditionType.KnockBackBuff:
            case eConditionType.Decoy:
            case eConditionType.Hide:
            case eConditionType.Reflect:
            case eConditionType.Regeneration:
            case eConditionType.Barrier:
            case eConditionType.DamageBuff:
            case eConditionType.SpeedBuff:
                return true;
            default:
                return false;
        }
    }
}
