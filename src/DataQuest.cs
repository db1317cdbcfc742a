/*
 * Keeps quest state: map data, the latest quest per difficulty, extra quests, helpers, rewards and
 * story progress, plus the difficulty and map the player is staying on. The stay state is loaded
 * lazily from PlayerPrefsMgr on first access to StayDifficulty or StayMap. Changes are kept in
 * memory with a dirty flag and are written back only by SaveStayDifficulty. Construction registers
 * the instance as the static Data.
 */
using UnityEngine;
using System.Collections.Generic;
using static ApiDef;

/// <summary>
/// Quest周りのData
/// </summary>
public class DataQuest
{
	public static DataQuest	Data;	// 静的なパラメータ

	public List<ApiDef.m_mapData> MapData = new List<ApiDef.m_mapData>();

	public int FriendPointNum = 0;

	/// <summary>
	/// 最後にプレイした難易度ID
	/// ただ、ここから参照するのは、初期化のときだけで、
	/// 基本「ViewQuestMenuTop」が所有しているので注意
	/// </summary>
	public int LatestDifficultyId = 1;

	private LatestQuest[]	_latestQuestArray = new LatestQuest[3];
	public List<extra_listData> ExtraQuest = new List<extra_listData>();
	public List<help_userData> HelperData = new List<help_userData>();
	public List<m_sceneData> GetItemScene = new List<m_sceneData>();
	public List<t_rewardData> StarReward = new List<t_rewardData>();
	public List<read_storyData> ReadStory = new List<read_storyData>();
	
	// -----------------------------------

	public DataQuest()
	{
		Data = this;

		// Fills all three slots, so GetLatestQuest never returns null for difficulties 1 to 3.
		for (int i = 0; i < _latestQuestArray.Length; ++i)
		{
			_latestQuestArray[i] = new LatestQuest();
		}
	}

	/// <summary>
	/// 対象が存在しても存在していなくてもよい場合使用。あった場合のみここから取り出す
	/// </summary>
	/// <returns>The map data.</returns>
	/// <param name="mapID">Map ID.</param>
	public m_mapData GetMapData(int mapID)
	{
		m_mapData result = MapData.Find((m_mapData x) =>
		{
			return x.map_id == mapID;
		});
		
		if (result == null)
		{
			LanritecDebug.LogError("Map情報取得失敗 mapid:" + mapID, _tagLog);
		}
		return result;
	}

	public LatestQuest GetLatestQuest(int difficultyId)
	{
		// difficultyId is 1-based: 1 to 3 map to slots 0 to 2, and any other value throws
		// IndexOutOfRangeException.
		return _latestQuestArray[difficultyId - 1];
	}

	public class LatestQuest
	{
		public int	MapId;
		public int	StageId;
	}

	// -------------------------------------------------------------------------

	private class StayStage
	{
		public int			Difficulty;
		public List<int>	MapId;
	}

	private StayStage	_stayStage;
	private bool		_changeStayStage;

	private readonly string _tagLog = "DataQuest";

	private void ReadyStayDifficulty()
	{
		if (_stayStage != null)
		{
			return;
		}

		// Runs once per instance. A saved StayStage is reused as is. With nothing saved, a default
		// is built from the static Data's LatestDifficultyId and marked changed, so the next save
		// writes it.
		_stayStage = PlayerPrefsMgr.GetClass<StayStage>(
			PlayerPrefsMgr.eKey.StayQuestStage);
		if (_stayStage == null)
		{
			_stayStage = new StayStage();
			_stayStage.Difficulty	= Data.LatestDifficultyId;
			_stayStage.MapId		= new List<int>();
			_changeStayStage		= true;
		}
	}

	public void SaveStayDifficulty()
	{
		// Skips the write when nothing changed; PlayerPrefs.Save then flushes the stored prefs to
		// disk.
		if (!_changeStayStage)
		{
			return;
		}

		PlayerPrefsMgr.SetClass<StayStage>(PlayerPrefsMgr.eKey.StayQuestStage, _stayStage);
		PlayerPrefs.Save();
		_changeStayStage = false;
	}

	/// <summary>
	/// 現在滞在している難易度のプロパティ
	/// </summary>
	/// <value>現在滞在している難易度</value>
	public int StayDifficulty
	{
		get
		{
			ReadyStayDifficulty();
			return _stayStage.Difficulty;
		}
		
		set
		{
			ReadyStayDifficulty();

			if (_stayStage.Difficulty != value)
			{
				_stayStage.Difficulty	=value;
				_changeStayStage		=true;
			}
		}
	}

	/// <summary>
	/// いるMapアクセスプロパティ
	/// </summary>
	public int StayMap
	{
		get
		{
			ReadyStayDifficulty();
			CheckMapId(_stayStage.Difficulty);
			// MapId holds one map per difficulty at index Difficulty - 1, so Difficulty must be at
			// least 1.
			return _stayStage.MapId[_stayStage.Difficulty - 1];
		}
		
		set
		{
			ReadyStayDifficulty();
			CheckMapId(_stayStage.Difficulty);
			
			// Only a different value marks the state changed, so setting the same map leads to no
			// save.
			if (_stayStage.MapId[_stayStage.Difficulty - 1] != value)
			{
				_stayStage.MapId[_stayStage.Difficulty - 1] = value;
				_changeStayStage = true;
			}
		}
	}

	private void CheckMapId(int diff)
	{
		if (_stayStage.MapId.Count >= diff)
		{
			return;
		}

		// Pads missing difficulties with map 1. Example: Difficulty 3 with MapId [5] becomes [5,
		// 1, 1], and StayMap then reads 1.
		for (int i = _stayStage.MapId.Count; i < diff; ++i)
		{
			_stayStage.MapId.Add(1);
		}

		_changeStayStage = true;
	}
}
