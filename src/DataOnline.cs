/*
 * Keeps online play state: the grouped quest list, the player's three-slot multiplayer deck, the
 * room id, and a player list sized by Define.MULTI_MAXPLAYER_NUM. Construction registers the
 * instance as Data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Onlineをするにあたってのみ使用するData
/// </summary>
public class DataOnline
{
	public static DataOnline Data;
	public List<ApiDef.quest_infoData> QuestList;    // 全てのクエストデータ
	
	// MultiQuestのデッキ
	// 自プレイヤーのデッキ保存に使用する
	public int[] MultiDeck = new int[3];
	public string RoomID = string.Empty;
	public int[] PlayerList = new int[Define.MULTI_MAXPLAYER_NUM];
	public DataOnline()
	{
		Data = this;
	}

	/// <summary>
	/// クエストIDから、クエスト情報の取得.
	/// </summary>
	/// <param name="questID">検索するクエストID</param>
	/// <returns>Aryaryの内容。見つからなければ、null</returns>
	public ApiDef.t_questData GetTQuestData(int questID)
	{
		// Searches the static Data instance's QuestList, not this object's, group by group, and
		// returns the first quest with the id. QuestList starts null and must be assigned before
		// this is called.
		foreach (var questData in Data.QuestList)
		{
			foreach (var item in questData.quest_list)
			{
				if (questID == item.quest_id)
				{
					return item;
				}
			}
		}
		return null;
	}
}
