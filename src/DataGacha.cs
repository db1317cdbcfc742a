/*
 * Holds the gacha list and reward lists in one shared instance, created eagerly and replaced
 * whenever another instance is constructed.
 */
using static ApiDef;
using System.Collections.Generic;


/// <summary>
/// ガチャ演出情報
/// </summary>
public class DataGacha
{
    /// <summary>
    /// インスタンス
    /// </summary>
    public static DataGacha Data = new DataGacha();
    public List<m_gachaData> GachaList = new List<m_gachaData>();
    public List<t_rewardData> Rewards = new List<t_rewardData>();
    public List<t_rewardData> PresentRewards = new List<t_rewardData>();

    // イベント用
    public List<int> EventCharaList = new List<int>();

    public DataGacha()
    {
        Data = this;
    }
}
