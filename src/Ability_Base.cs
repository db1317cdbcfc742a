using UnityEngine;

public class Ability_Base : MonoBehaviour {

    public enum eAbilityType
    {
        /// <summary>
        /// 攻撃
        /// </summary>
        Attack = 0,
        /// <summary>
        /// 回復
        /// </summary>
        Recovery = 1,
        /// <summary>
        /// バリア
        /// </summary>
        Barrier = 2,
        /// <summary>
        /// 攻撃力バフ
        /// </summary>
        DamageBuff = 3,
        /// <summary>
        /// 攻撃力デバフ
        /// </summary>
        DamageDebuff = 4,
        /// <summary>
        /// 速さバフ
        /// </summary>
        SpeedBuff = 5,
        /// <summary>
        /// 速さデバフ
        /// </summary>
        SpeedDebuff = 6,
        /// <summary>
        /// 火傷
        /// </summary>
        Burn = 7,
        /// <summary>
        /// 凍結
        /// </summary>
        Freezing = 8,
        /// <summary>
        /// スタン
        /// </summary>
        Stan = 9,
        /// <summary>
        /// 呪い
        /// </summary>
        Curse = 10,
        /// <summary>
        /// 攻撃から一定の回復
        /// </summary>
        Absorption = 11,
        /// <summary>
        /// 防御力バフ
        /// </summary>
        DefenseBuff = 12,
        /// <summary>
        /// 防御力デバフ
        /// </summary>
        DefenseDebuff = 13,
        /// <summary>
        /// SP回復
        /// </summary>
        SPHeal = 14,
        /// <summary>
        /// SP減少
        /// </summary>
        SPDown = 15,
        /// <summary>
        /// 会心率バフ
        /// </summary>
        CriticalBuff = 16,
        /// <summary>
        /// 会心率デバフ
        /// </summary>
        CriticalDebuff = 17,
        /// <summary>
        /// 囮
        /// </summary>
        Decoy = 18,
        /// <summary>
        /// 隠密
        /// </summary>
        Hide = 19,
        /// <summary>
        /// ST回復
        /// </summary>
        STRecovery = 20,
        /// <summary>
        /// 反射
        /// </summary>
        Reflect = 21,
        /// <summary>
        /// 再生
        /// </summary>
        Regeneration = 22,
        /// <summary>
        /// 強化消去
        /// </summary>
        BuffClear = 23,
        /// <summary>
        /// ノックバック
        /// </summary>
        KnockBack = 24,
        /// <summary>
        /// 貫通
        /// </summary>
        Penetrate = 25,
        /// <summary>
        /// 弱体消去
        /// </summary>
        KnockBackBuff = 26,
        /// <summary>
        /// 衝撃
        /// </summary>
        KnockBackDebuff = 27,
        /// <summary>
        /// 復活
        /// </summary>
        Rivival = 28,
        /// <summary>
        /// 状態異常バフ
        /// </summary>
        ResisitDebuffUp = 29,
        /// <summary>
        /// 状態異常デバフ
        /// </summary>
        ResisitDebuffDown = 30,

        // 別名: 同じ値を別の名前で呼ぶ箇所がある
        ATK_A = Attack,
        Damage = Attack,
        HEAL = Recovery,
    }

    public void Recover()
    {

    }

    public class AbilityParam
    {
        [SerializeField]
        private eAbilityType _AbilityCategory;

        private eTargetType _TargetType;

        private eRange _RangeType;

        public string AbilityEffectName;

        public Unit_Base.eAttribute TargetAttr;

        /// <summary>
        /// 割合の値
        /// </summary>
        public float x, y;

        /// <summary>
        /// 固定の値
        /// </summary>
        public float z, w;

        /// <summary>
        /// アビリティテーブルのID
        /// </summary>
        public int ability_id;

        public eAbilityType AbilityCategory
        {
            get
            {
                return this._AbilityCategory;
            }
            set
            {
                this._AbilityCategory = value;
            }
        }

        public eTargetType TargetType
        {
            get
            {
                return this._TargetType;
            }
            set
            {
                this._TargetType = value;
            }
        }

        public eRange RangeType
        {
            get
            {
                return this._RangeType;
            }
            set
            {
                this._RangeType = value;
            }
        }
    }

    public enum eRange
    {
        Mine = 0,
        Select = 1,
        SelectPlus1 = 2,
        SelectPlus2 = 3,
        All = 4,

        // 別名: 自分
        Self = Mine,
    }

    public enum eTargetType
    {
        FRIEND = 0,
        ENEMY = 1,
        ALL = 2,

        // 別名: 味方(自分の側)
        NONE = FRIEND,
        Ally = FRIEND,
    }
}
