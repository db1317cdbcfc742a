/*
 * Keeps, for each enemy unit, a threat score per player unit and uses it to choose which player
 * that enemy attacks. AddUnit seeds the scores from player stat rankings read from the
 * BattleManager found in Start, so Start must run first. AddHate, ReduceHate and ResetHate then
 * adjust scores as actions happen, and RemoveUnit drops departed units. GetTargetPlayerUnit picks
 * a taunting player if any exists, or else draws seeded weights to target by top score, attribute
 * matchup or turn order.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
public class HateController : MonoBehaviour
{
    private BattleManager b_Mgr;
    /// <summary>
    /// Keyed by enemy unit; each list holds one entry per player it can target. Player units never
    /// become keys.
    /// </summary>
    private Dictionary<GameObject, List<HateClass>> EnemyUnitHate = new Dictionary<GameObject, List<HateClass>>();
    public class HateClass
    {
        public GameObject target;
        /// <summary>
        /// Entries start at 0 or more from AddUnit, can be set to -1 by ResetHate, and are clamped
        /// at 0 by ReduceHate.
        /// </summary>
        public int Hate;
    }
    public enum BehaviorType
    {
        NormalAttack, RushAttack, SpecialAttack, Recover, Buff, Debuff, StatusDebuff
    }
    void Start()
    {
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
    }
    //ヘイトデータを返す
    public List<HateClass> GetHateList(GameObject obj)
    {
        // Returns the stored list itself, so callers that change it change the stored scores; null
        // means the unit has no entry.
        foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
        {
            if (pair.Key == obj)
            {
                return pair.Value;
            }
        }
        return null;
    }
    public void ClearHateData()
    {
        EnemyUnitHate.Clear();
    }
    //データを追加する(Addobj：ヘイトデータを追加するオブジェクト　AddHateList:ヘイトに追加するオブジェクト)	
    public void AddUnit(GameObject Addobj, List<GameObject> AddHateList)
    {
        List<HateClass> Addlist = new List<HateClass>();
        // With no targets nothing is stored, so the unit stays absent and later lookups return
        // null.
        if (AddHateList.Count == 0)
        {
            return;
        }
        //ユニットのステータスによってヘイト初期値決定
        for (int i = 0; i < AddHateList.Count; i++)
        {
            HateClass AddHate = new HateClass();
            AddHate.target = AddHateList[i].gameObject;
            AddHate.Hate = 0;
            //相性が良い相手を最優先に狙うように
            if (Unit_Base.ReturnAttributeCompatibility(Addobj.GetComponent<Unit>().Param.UnitAttribute, AddHateList[i].gameObject.GetComponent<Unit>().Param.UnitAttribute) == 1)
            {
                AddHate.Hate += 10;
            }
            //素早さ
            switch (ReturnSpeedRunkng(AddHateList[i].gameObject))
            {
                case 1:
                    AddHate.Hate += 10;
                    break;
                case 2:
                    AddHate.Hate += 5;
                    break;
            }
            //防御ランキング
            switch (ReturnDeffenceRunkng(AddHateList[i].gameObject))
            {
                case 1:
                case 2:
                case 3: break;
                case 4:
                    AddHate.Hate += 5;
                    break;
                default:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 0: break;
            }
            //最大HPランキング
            switch (ReturnMaxHPRunkng(AddHateList[i].gameObject))
            {
                case 1:
                case 2:
                case 3: break;
                case 4:
                    AddHate.Hate += 5;
                    break;
                default:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 0: break;
            }

            //先制攻撃の割合の分だけヘイトを上げる
            AddHate.Hate = AddHate.Hate * AddHateList[i].gameObject.GetComponent<Unit>().GetFirstHate(Skill_Base.eTargetType.Fr_Single) / 100;
            Addlist.Add(AddHate);
        }
        // Lists built for player units are discarded. Dictionary.Add throws if the same enemy is
        // added twice without ClearHateData or RemoveUnit.
        if (!Addobj.CompareTag("PlayerUnit"))
        {
            EnemyUnitHate.Add(Addobj, Addlist);
        }
    }
    //スピードランキングを返す(1〜5)
    private int ReturnSpeedRunkng(GameObject Unit)
    {
        //一時的なリストにコピー(敵の場合プレイヤーの値を参照)
        List<GameObject> UnitList = new List<GameObject>(b_Mgr.PlayersList);

        // OrderByDescending is stable, so tied units keep their PlayersList order. IndexOf gives
        // -1 for a unit not in the list, so the rank becomes 0.
        UnitList = UnitList.Select(a => a.gameObject).OrderByDescending(t => t.GetComponent<Unit>().Param.Speed).ToList();

        //ランクを返す
        return UnitList.IndexOf(Unit) + 1;
    }
    //防御ランキングを返す(1〜5)
    private int ReturnDeffenceRunkng(GameObject Unit)
    {
        //一時的なリストにコピー(敵の場合プレイヤーの値を参照)
        List<GameObject> UnitList = new List<GameObject>(b_Mgr.PlayersList);

        UnitList = UnitList.Select(a => a.gameObject).OrderByDescending(t => t.GetComponent<Unit>().Param.Defense).ToList();

        //ランクを返す
        return UnitList.IndexOf(Unit) + 1;
    }
    //最大HPランキングを返す(1〜5)
    private int ReturnMaxHPRunkng(GameObject Unit)
    {
        //一時的なリストにコピー(敵の場合プレイヤーの値を参照)
        List<GameObject> UnitList = new List<GameObject>(b_Mgr.PlayersList);

        UnitList = UnitList.Select(a => a.gameObject).OrderByDescending(t => t.GetComponent<Unit>().Param.HP).ToList();

        //ランクを返す
        return UnitList.IndexOf(Unit) + 1;
    }
    //ヘイトデータを削除する
    public void RemoveUnit(GameObject Removeobj)
    {
        //プレイヤーの場合敵のヘイトデータのみ削除
        if (Removeobj.CompareTag("PlayerUnit"))
        {
            // Removes the player from every enemy's list, but at most one entry per list because
            // of the break.
            foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (pair.Value[i].target == Removeobj)
                    {
                        pair.Value.Remove(pair.Value[i]);
                        break;
                    }
                }
            }
        }
        else//敵情報削除
        {
            // The break right after Remove ends the foreach before the enumerator advances over
            // the modified dictionary, which would otherwise throw.
            foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
            {
                if (pair.Key == Removeobj)
                {
                    EnemyUnitHate.Remove(pair.Key);
                    break;
                }

            }
        }
    }
    //ヘイトを上昇(AddObj：値を変更するゲームオブジェクト　_bType：行動の種類　AddTargetObj：追加するプレイヤーオブジェクト)
    public void AddHate(GameObject AddObj, BehaviorType _bType, GameObject AddTargetObj = null)
    {
        int AddHate = 0;
        switch (_bType)
        {
            // The amounts are 5 and 10 before scaling by the actor's GetFirstHate, so with a
            // return of 100 a special attack adds 10.
            case BehaviorType.NormalAttack: //通常攻撃 ステータスによって決定下がるように
            case BehaviorType.RushAttack:   //突貫攻撃 ステータスによって決定下がるように
            case BehaviorType.Buff:         //バフか強化
            case BehaviorType.Debuff:       //デバフか弱体化
                AddHate = 5;
                break;
            case BehaviorType.SpecialAttack://必殺攻撃
            case BehaviorType.Recover:      //回復
            case BehaviorType.StatusDebuff: //状態異常
                AddHate = 10;
                break;
        }
        AddHate = AddHate * AddObj.GetComponent<Unit>().GetFirstHate(Skill_Base.eTargetType.Fr_Single) / 100;
        //追加するオブジェクトがNULLの時は追加した本人にヘイトを加算
        if (AddTargetObj == null)
        {
            //ヘイトを持っているすべてのオブジェクトに引数分加算
            foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (pair.Value[i].target == AddObj)
                    {
                        pair.Value[i].Hate += AddHate;
                    }
                }
            }
        }
        //引数が入っていた時
        else
        {
            //自分の行動をするデータを取得してプレイヤーが一致していた時ヘイトを加算
            foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
            {
                //ヘイトを持ってたら
                if (pair.Key == AddObj)
                {
                    //ヘイトを持つユニットを検索し一致した時ヘイトを上げる
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        if (pair.Value[i].target == AddTargetObj)
                        {
                            pair.Value[i].Hate += AddHate;
                            break;
                        }
                    }
                }

            }
        }

    }
    //ヘイトを減少
    public void ReduceHate(GameObject ReduceObj, BehaviorType _bType, GameObject ReduceTargetObj = null)
    {
        int ReduceValue = 0;
        // Only attack types reduce anything. Other types leave ReduceValue at 0, yet the clamp
        // below still turns a -1 from ResetHate into 0.
        switch (_bType)
        {
            case BehaviorType.NormalAttack: //通常攻撃
            case BehaviorType.RushAttack:   //突貫攻撃
                ReduceValue = 10;
                break;
            case BehaviorType.SpecialAttack://必殺攻撃
                ReduceValue = 20;
                break;
        }
        foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
        {
            if (pair.Key == ReduceObj)
            {
                if (ReduceTargetObj != null)
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        if (pair.Value[i].target == ReduceTargetObj)
                        {
                            // Example: 15 minus 20 for a special attack gives -5, which is clamped
                            // to 0.
                            pair.Value[i].Hate -= ReduceValue;
                            //0以下になったら0に
                            if (pair.Value[i].Hate <= 0)
                            {
                                pair.Value[i].Hate = 0;
                            }
                            break;
                        }
                    }
                }
                else//ターゲットが指定していない時はすべてのターゲットに減算
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        pair.Value[i].Hate -= ReduceValue;
                        //0以下になったら0に
                        if (pair.Value[i].Hate <= 0)
                        {
                            pair.Value[i].Hate = 0;
                        }
                    }
                }
            }
        }
    }
    //ヘイトを再設定
    public void ResetHate(GameObject ResetObj)
    {
        foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                if (pair.Value[i].target == ResetObj)
                {
                    // Sets -1 in every enemy's list for this player, below the 0 that AddUnit and
                    // the clamp produce.
                    pair.Value[i].Hate = -1;
                }
            }
        }
    }
    //ヘイトが一番高いデータを返す（ターゲットの命令をしているオブジェクト　ターゲットのオブジェクト）
    public GameObject GetMostHateData(GameObject TargetObj,bool is_hide_check)
    {
        GameObject HateTarget = null;
        int TempMostHateNum = 0;
        //指令を出しているオブジェクトを含む探す
        foreach (KeyValuePair<GameObject, List<HateClass>> pair in EnemyUnitHate)
        {
            if (pair.Key == TargetObj)
            {
                // Dead targets are always skipped. Hidden targets are skipped only when
                // is_hide_check is true.
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    //死んでいないかチェック
                    if (pair.Value[i].target.GetComponent<Unit>().isDead)
                        continue;
                    //隠れているかチェック
                    if (is_hide_check && pair.Value[i].target.GetComponent<UnitCondition>().IsHide())
                        continue;
                    //一番最初の判定(値をセットする)
                    if (i == 0)
                    {
                        TempMostHateNum = pair.Value[i].Hate;
                        HateTarget = pair.Value[i].target;
                    }
                    //以下同じ値の時はどちらとは言えない
                    else if (TempMostHateNum <= pair.Value[i].Hate)
                    {
                        HateTarget = pair.Value[i].target;
                        TempMostHateNum = pair.Value[i].Hate;
                    }
                }
            }
        }
        // A winning score of exactly 0 counts as having no preference, and null is returned.
        if (TempMostHateNum == 0)
        {
            return null;
        }

        return HateTarget;
    }
    public GameObject GetTargetPlayerUnit(GameObject TargetObj)
    {
        GameObject Target = null;
        // A living taunting player overrides all other rules and is picked uniformly from the
        // taunters.
        var list_taunt = GetDecoyUnitList(true);
        if (0 < list_taunt.Count)
        {
            // Seeding from the BattleManager value and then advancing it makes each draw
            // repeatable yet different from the previous one.
            UnityEngine.Random.InitState(b_Mgr.RundumEnemyAttackTypeSeed);
            b_Mgr.AddEnemyAttackTypeRundumSeed();
            return list_taunt[UnityEngine.Random.Range(0, list_taunt.Count)];
        }

        bool hide_ok = false;
        var list_hide = GetHideUnitList(true);
        // Hidden players may be targeted only when the hidden count differs from GetArriveUnitNum,
        // for example when not every counted unit is hiding.
        if (0 < list_hide.Count && b_Mgr.GetArriveUnitNum() != list_hide.Count )
        {
            hide_ok = true;
        }

        // 確率
        var dic_tmp = new Dictionary<string, int>
        {
            { "Hate", 50 },
            { "Attribute", 30 },
            { "TimeLine", 20 },
        };

        switch (Choose(dic_tmp))
        {
            // The top-score rule can return null, so a Hate draw may leave Target null.
            case "Hate"     : Target = GetMostHateData(TargetObj, hide_ok); break;
            case "Attribute": Target = b_Mgr.ReturnGoodAttributeCompatibility(TargetObj, true, hide_ok); break;
            case "TimeLine" : Target = b_Mgr.GetNextAttackPlayer(hide_ok); break;
        }
        return Target;
    }
    private string Choose(Dictionary<string, int> ProbDic)
    {
        UnityEngine.Random.InitState(b_Mgr.RundumEnemyAttackTypeSeed);
        b_Mgr.AddEnemyAttackTypeRundumSeed();

        int total = 0;
        foreach(var pair in ProbDic)
        {
            total += pair.Value;
        }

        // Range with ints excludes the maximum, so value lies in 0..total-1. Example: value 65
        // passes the Hate band (cumsum 50) and lands in Attribute (cumsum 80).
        var value = UnityEngine.Random.Range(0, total);
        var cumsum = 0;
        foreach(var pair in ProbDic)
        {
            cumsum += pair.Value;
            if( value < cumsum)
            {
                return pair.Key;
            }
        }
        // もしデータが全て0なら0以上の値から選ぶ
        return ProbDic.Where(pair => pair.Value > 0).Select(pair => pair.Key).FirstOrDefault();
    }
    private List<GameObject> GetDecoyUnitList( bool is_enemy )
    {
        List<GameObject> ret = new List<GameObject>();
        // True means the caller is an enemy, so the candidates are living player units; false
        // scans living enemy units.
        if( is_enemy)
        {
            foreach (var obj in b_Mgr.PlayersList )
            {
                if (obj.GetComponent<Unit>().isDead)
                    continue;
                //✨挑発してたら加算
                if (obj.GetComponent<UnitCondition>().IsDecoy())
                {
                    ret.Add(obj);
                }
            }

        }
        else
        {
            foreach (var obj in b_Mgr.EnemysList)
            {
                if (obj.GetComponent<Unit>().isDead)
                    continue;
                //✨挑発してたら加算
                if (obj.GetComponent<UnitCondition>().IsDecoy())
                {
                    ret.Add(obj);
                }
            }
        }
        return ret;
    }

    private List<GameObject> GetHideUnitList(bool is_enemy)
    {
        List<GameObject> ret = new List<GameObject>();
        // Same split as GetDecoyUnitList, but collects living hidden units.
        if (is_enemy)
        {
            foreach (var obj in b_Mgr.PlayersList)
            {
                if (obj.GetComponent<Unit>().isDead)
                    continue;
                //✨隠れていたら加算
                if (obj.GetComponent<UnitCondition>().IsHide())
                {
                    ret.Add(obj);
                }
            }
        }
        else
        {
            foreach (var obj in b_Mgr.EnemysList)
            {
                if (obj.GetComponent<Unit>().isDead)
                    continue;
                //✨隠れていたら加算
                if (obj.GetComponent<UnitCondition>().IsHide())
                {
                    ret.Add(obj);
                }
            }
        }
        return ret;
    }
}
