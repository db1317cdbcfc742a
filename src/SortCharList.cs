/*
 * Installs a comparison on an NGUI grid that orders character entries whose GameObject names are
 * character ids. The order is listed priority ids first, then acquisition status, then, for owned
 * characters, the chosen condition and battle point, and finally ascending id. SortChar stores the
 * condition and priority list in static fields that SortGrid reads at compare time, so the last
 * call's settings apply to every grid using this comparison. A child name that is not an integer
 * makes int.Parse throw.
 */
using System.Collections.Generic;

public static class SortCharList
{
    public enum eSortCondition
    {
        BattlePoint,    // 戦闘力の高い順
        Acquisition,    // 入手した順
        Fire,           // 火属性
        Water,          // 水属性
        Tree,           // 木属性
        Light,          // 光属性
        Dark,           // 闇属性
        Rarity,         // レアリティ順
    };

    private static eSortCondition _sortCondition;
    private static List<int> _priorityMChar;

    #region パブリックメソッド

    public static void SortChar(UIGrid grid, eSortCondition condition, List<int> mCharList = null)
    {
        _sortCondition = condition;
        _priorityMChar = mCharList;
        grid.onCustomSort = SortGrid;
    }

    #endregion

    #region プライベートメソッド

    private static int SortGrid(UnityEngine.Transform a, UnityEngine.Transform b)
    {
        int ret;

        // キャラIDの取得
        int mCharId1 = int.Parse(a.name);
        int mCharId2 = int.Parse(b.name);

        // 優先キャラの並び替え
        ret = SortPriorityChar(mCharId1, mCharId2);
        if (ret != 0)
        {
            return ret;
        }

        // 取得状況に応じた数値を取得
        ApiDef.t_charData tChar1 = DataUserInfo.Data.GetTCharaData(mCharId1);
        ApiDef.t_charData tChar2 = DataUserInfo.Data.GetTCharaData(mCharId2);
        int type;
        // type receives the first character's status code; a nonzero ret means the codes differ,
        // so past this point both characters share that code.
        ret = SortAcquisitionStatus(tChar1, tChar2, mCharId1, mCharId2, out type);
        if (ret != 0)
        {
            return ret;
        }

        // 取得済みのキャラの並び替え
        if (type == 10000)
        {
            // Both characters are owned here; BattlePoint and unknown conditions leave ret at 0
            // and fall through to the battle point comparison.
            switch (_sortCondition)
            {
                case eSortCondition.Acquisition:
                    ret = SortAcquisition(tChar1, tChar2);
                    break;
                case eSortCondition.Rarity:
                    ret = SortRarity(mCharId1, mCharId2);
                    break;
                case eSortCondition.Dark:
                    ret = SortAttribute(mCharId1, mCharId2, Define.eUICharaAttribute.Dark);
                    break;
                case eSortCondition.Fire:
                    ret = SortAttribute(mCharId1, mCharId2, Define.eUICharaAttribute.Fire);
                    break;
                case eSortCondition.Light:
                    ret = SortAttribute(mCharId1, mCharId2, Define.eUICharaAttribute.Light);
                    break;
                case eSortCondition.Tree:
                    ret = SortAttribute(mCharId1, mCharId2, Define.eUICharaAttribute.Tree);
                    break;
                case eSortCondition.Water:
                    ret = SortAttribute(mCharId1, mCharId2, Define.eUICharaAttribute.Water);
                    break;
                case eSortCondition.BattlePoint:
                default:
                    break;
            }

            if (ret != 0)
            {
                return ret;
            }
        }

        // 戦闘力で並び替え
        if (type == 10000)
        {
            ret = SortBattlePoint(tChar1, tChar2, mCharId1, mCharId2);
            if (ret != 0)
            {
                return ret;
            }
        }

        // 未取得のキャラは図鑑順でソート
        if (mCharId1 > mCharId2)
        {
            // Final tiebreak by ascending id, which is the only ordering left for two unowned
            // characters with the same status code.
            return 1;
        }
        else if (mCharId1 < mCharId2)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }



    /// <summary>
    /// 優先キャラの並び替え
    /// </summary>
    private static int SortPriorityChar(int id1, int id2)
    {
        if (_priorityMChar == null)
        {
            return 0;
        }
        // listに見つからなければ最低値にしてListの末尾に置く
        int p1 = _priorityMChar.Count;
        // Ids missing from the list get Count, one past the last index, so they sort after every
        // listed id: with [5, 9], id 9 gets 1 and id 3 gets 2, putting 9 first. The loop does not
        // stop at a match, so a duplicated id takes its last index.
        int p2 = _priorityMChar.Count;
        for(int i = 0 ; i < _priorityMChar.Count ; i ++)
        {
            if (_priorityMChar[i] == id1)
            {
                p1 = i;
            }
            if(_priorityMChar[i] == id2)
            {
                p2 = i;
            }
        }
        if(p1 == p2)
        {
            return 0;
        }
        return p1 < p2 ? -1 : 1;
    }

    /// <summary>
    /// 取得状況に応じた並び替え
    /// </summary>
    private static int SortAcquisitionStatus(ApiDef.t_charData tChar1, ApiDef.t_charData tChar2, int id1, int id2, out int code)
    {
        int c1 = GetAcquisitionStatusCode(tChar1, id1);
        int c2 = GetAcquisitionStatusCode(tChar2, id2);
        code = c1;
        if (c1 == c2)
        {
            return 0;
        }
        return c1 > c2 ? -1 : 1;
    }

    /// <summary>
    /// 取得状況に応じた数値を取得する
    /// 上2桁:状態、下2桁:状態内の数値
    /// </summary>
    /// <returns>数値</returns>
    private static int GetAcquisitionStatusCode(ApiDef.t_charData t_char_data, int id)
    {
        // 取得済みキャラ
        if (t_char_data != null)
        {
            // Owned characters score 10000. Unowned ones score their parts count, plus 20000 when
            // that count is at least 100. With the descending order used by the caller, a count of
            // 150 (20150) comes before any owned character, which comes before a count of 40.
            return 10000;
        }
        else
        {
            // キャラの進行度を見る
            int num = UICharaManager.GetCharaPartsNum(id);

            // ヒント表示しているもの
            if (num >= 100)
            {
                return 20000 + num;
            }
            // シルエット表示だけのもの
            return num;
        }
    }

    /// <summary>
    /// 入手した順に並び替え
    /// </summary>
    private static int SortAcquisition(ApiDef.t_charData tChar1, ApiDef.t_charData tChar2)
    {
        // The larger t_char Id sorts first; a null record counts as 0.
        int c1 = tChar1 == null ? 0 : tChar1.Id ;
        int c2 = tChar2 == null ? 0 : tChar2.Id ;
        if (c1 == c2)
        {
            return 0;
        }
        return c1 > c2 ? -1 : 1;
    }

    /// <summary>
    /// レアリティの高い順に並び替え
    /// </summary>
    private static int SortRarity(int id1, int id2)
    {
        // The higher m_rare_id sorts first.
        int r1 = DataMaster.GetCharaInfo(id1).m_rare_id;
        int r2 = DataMaster.GetCharaInfo(id2).m_rare_id;

        if (r1 == r2)
        {
            return 0;
        }
        return r1 > r2 ? -1 : 1;
    }

    /// <summary>
    /// 属性の一致する順に並び替え
    /// 一致するキャラの方が上にくる
    /// </summary>
    private static int SortAttribute(int id1, int id2, Define.eUICharaAttribute attrib)
    {
        // Matching the attribute scores 1 and any other attribute 0, so only the match/no-match
        // split is ordered here; ties continue to battle point.
        int a1 = (DataMaster.GetCharaInfo(id1).m_attribute_id == (int)attrib) ? 1 : 0;
        int a2 = (DataMaster.GetCharaInfo(id2).m_attribute_id == (int)attrib) ? 1 : 0;

        if (a1 == a2)
        {
            return 0;
        }
        return a1 > a2 ? -1 : 1;
    }

    /// <summary>
    /// 戦闘力の大きい順に並び替え
    /// </summary>
    private static int SortBattlePoint(ApiDef.t_charData tChar1, ApiDef.t_charData tChar2, int id1, int id2)
    {
        int v1;
        // Owned characters use the Lerp combat value, unowned ones the master value; the higher
        // value sorts first.
        if (tChar1 != null)
        {
            // 取得済み。レベルゲージ抜きの数値
            v1 = tChar1.Lerp.CombatPoint;
        }
        else
        {
            // 未取得。キャラのマスターの数値
            v1 = DataMaster.GetCharaInfo(id1).CombatPoint;
        }

        int v2;
        if (tChar2 != null)
        {
            v2 = tChar2.Lerp.CombatPoint;
        }
        else
        {
            v2 = DataMaster.GetCharaInfo(id2).CombatPoint;
        }

        if (v1 == v2)
        {
            return 0;
        }
        return v1 > v2 ? -1 : 1;
    }

    #endregion
}
