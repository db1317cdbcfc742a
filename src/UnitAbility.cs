/*
 * Sorts a unit's ability list into three coarse behaviours in Start: how it moves, whether it
 * attacks or heals, and single or all-target reach. Each classifier scans UnitAbilityParams and
 * gives Attack entries precedence over Recovery ones. SetAttackMove also folds the list pairwise
 * through ChangeMoveType to pick one deciding entry. The results are computed only in Start, so
 * later edits to UnitAbilityParams do not reach PosType, HitType or RangeType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットが持つ能力
/// </summary>
public class UnitAbility : MonoBehaviour {

    /// <summary>
    /// 用途タイプ
    /// </summary>
    public enum eHit {
        ATTACK,
        HEAL,
        OTHER
    }

    /// <summary>
    /// 発動タイプ
    /// </summary>
    public enum eRange {
        SINGLE,
        ALL,
    }

    /// <summary>
    /// 移動タイプ
    /// </summary>
    public enum ePos {
        STEP_MOVE,
        SHORT_ATTACK,
        ALL
    }

    /// <summary>
    /// ユニット
    /// </summary>
    public Unit b_Unit;

    /// <summary>
    /// 移動タイプ
    /// </summary>
    public ePos PosType;

    /// <summary>
    /// 用途タイプ
    /// </summary>
    public eHit HitType;

    /// <summary>
    /// 発動タイプ
    /// </summary>
    public eRange RangeType;

    public int TotalDamage = 0;

    /// <summary>
    /// 使用した時にTrue
    /// 使うと回数消費が発生する
    /// </summary>
    public bool IsUse = false;

    /// <summary>
    /// 残回数
    /// </summary>
    public int RemNum;

    /// <summary>
    /// 最初の残回数
    /// </summary>
    public int DefaultRemNum = 0;

    /// <summary>
    /// ユニットの能力リスト
    /// </summary>
    [SerializeField]
    public List<Ability_Base.AbilityParam> UnitAbilityParams = new List<Ability_Base.AbilityParam>();

    /// <summary>
    /// The Unit comes from the same GameObject; the three calls only read the list, so their order
    /// doesn't matter.
    /// </summary>
    private void Start() {
        b_Unit = GetComponent<Unit>();

        // 移動タイプを計算する
        this.PosType = this.SetAttackMove(this);

        this.HitType = this.SetAttackType(this);

        this.RangeType = this.SetAttackRange(this);
    }

    private eRange SetAttackRange(UnitAbility ability) {
        // 回復・攻撃があるなら単体
        foreach(var ap in ability.UnitAbilityParams) {
            // The first Attack entry decides on its own and ends the scan; for example, [Recovery
            // Select, Attack All] gives ALL.
            if (ap.AbilityCategory == Ability_Base.eAbilityType.Attack) {
                if (ap.RangeType == Ability_Base.eRange.Select || ap.RangeType == Ability_Base.eRange.Mine) {
                    return eRange.SINGLE;
                }
                else {
                    return eRange.ALL;
                }
            }
        }
        foreach (var ap in ability.UnitAbilityParams) {
            if (ap.AbilityCategory == Ability_Base.eAbilityType.Recovery) {
                if (ap.RangeType == Ability_Base.eRange.Select || ap.RangeType == Ability_Base.eRange.Mine) {
                    return eRange.SINGLE;
                }
                else {
                    return eRange.ALL;
                }
            }
        }
        // そうでなければ
        // ひとつでも単体以外なら全体
        foreach (var ap in ability.UnitAbilityParams) {
            // With no Attack or Recovery entry, any range beyond Select or Mine gives ALL; an
            // empty list gives SINGLE.
            if (ap.RangeType != Ability_Base.eRange.Select && ap.RangeType != Ability_Base.eRange.Mine) {
                return eRange.ALL;
            }
        }
        return eRange.SINGLE;
    }

    /// <summary>
    /// アビリティタイプから攻撃か回復か判断する
    /// </summary>
    private eHit SetAttackType(UnitAbility ability) {
        // Any Attack entry wins even if Recovery entries come first; an empty list gives OTHER.
        foreach (var ap in ability.UnitAbilityParams) {
            if (ap.AbilityCategory == Ability_Base.eAbilityType.Attack) {
                return eHit.ATTACK;
            }
        }
        foreach (var ap in ability.UnitAbilityParams) {
            if (ap.AbilityCategory == Ability_Base.eAbilityType.Recovery) {
                return eHit.HEAL;
            }
        }
        return eHit.OTHER;
    }

    /// <summary>
    /// パラメータから移動方法を決める
    /// 適用優先度
    /// 1: 攻撃 → 回復
    /// 2: 単体 → 全体
    /// 3: 全体 → 自分
    /// </summary>
    private Ability_Base.AbilityParam ChangeMoveType(Ability_Base.AbilityParam p1, Ability_Base.AbilityParam p2) {
        // 攻撃があるなら攻撃優先
        if (p1.AbilityCategory != p2.AbilityCategory) {
            // For example, p1 Recovery Select against p2 Attack All returns p2.
            if (p1.AbilityCategory == Ability_Base.eAbilityType.Attack) {
                return p1;
            }
            if (p2.AbilityCategory == Ability_Base.eAbilityType.Attack) {
                return p2;
            }
        }

        // 対象が同じなら一つ目
        if (p1.RangeType == p2.RangeType) {
            // Equal ranges keep p1, so earlier entries win ties.
            return p1;
        }
        // p1: 単体
        if (p1.RangeType == Ability_Base.eRange.Select) {
            return p1;
        }
        // p2: 単体
        else if (p2.RangeType == Ability_Base.eRange.Select) {
            return p2;
        }
        // p1: 自分
        else if (p1.RangeType == Ability_Base.eRange.Mine) {
            // A differing non-Select range beats Mine.
            return p2;
        }
        // p2が自分になるしか組み合わせがないのでp1を返してる
        else {
            return p1;
        }
    }

    /// <summary>
    /// アビリティのパラメータから攻撃方法を決める
    /// </summary>
    private ePos SetAttackMove(UnitAbility ability) {
        // パラメータが0だった
        if (ability.UnitAbilityParams.Count <= 0) {
            // With no parameters, the default step movement is used.
            return ePos.STEP_MOVE;
        }

        // 行動パターン(初期値)
        ePos AttackMoveType = ePos.STEP_MOVE;
        // The seed is entry 0 even if it is neither Attack nor Recovery, so such an entry still
        // takes part. An Attack or Recovery first entry is first compared with itself and comes
        // back unchanged.
        var firstAbility = ability.UnitAbilityParams[0];

        // 回復と攻撃のパラメータを加工していく
        foreach (var ap in ability.UnitAbilityParams) {
            // 攻撃と回復以外は無視
            if (ap.AbilityCategory != Ability_Base.eAbilityType.Attack &&
                ap.AbilityCategory != Ability_Base.eAbilityType.Recovery) {
                continue;
            }
            // For [Recovery Mine, Attack All], the first step keeps Recovery Mine and the second
            // switches to Attack All, giving ePos.ALL.
            firstAbility = this.ChangeMoveType(firstAbility, ap);
        }

        // 加工した組み合わせを見て行動パターンを決める
        switch (firstAbility.RangeType) {
            // Mine keeps STEP_MOVE.
            case Ability_Base.eRange.Mine:
            break;
            case Ability_Base.eRange.Select:
                // 単体
                if (firstAbility.TargetType != Ability_Base.eTargetType.ENEMY) {
                    // 相手でなければ
                    AttackMoveType = ePos.SHORT_ATTACK;
                }
            // A Select entry that targets ENEMY keeps STEP_MOVE; any other target type gives
            // SHORT_ATTACK.
            break;
            case Ability_Base.eRange.SelectPlus1:
            case Ability_Base.eRange.SelectPlus2:
            case Ability_Base.eRange.All:
                AttackMoveType = ePos.ALL;
            break;
            default:
                // Any range not named above also gives ALL.
                AttackMoveType = ePos.ALL;
            break;
        }

        return AttackMoveType;
    }
}
