/*
 * Sends a star reward claim for a map, star count and difficulty, stores the granted rewards,
 * presents and user data, and rewrites the cached star reward count list for that map and
 * difficulty. CrApiComm keeps the map and difficulty ids on the new component before starting the
 * exchange, because OnAnalyzeData uses them to find the entry in DataQuest.Data.MapData.
 * OnAnalyzeJson must have filled _resJson first, and a missing map or difficulty entry is reported
 * as ErrorCode 98005001.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 24-0-5 api.cs → スターによる報酬獲得のAPI呼び出し例 No.07005 
/// </summary>
public class Api_07005_QuestAchievement : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>
	/// no.07005 非同期通知用JSONクラス
	/// </summary>
	[Serializable]
	private class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.t_reward[] get_reward;
			public ApiDef.t_present[] presents;
			public ApiDef.t_user user;
			public ApiDef.last_get_star_reward_count_list[] last_get_star_reward_count;
		}
		public HttpBody data_list;
	}
	/// <summary>
	/// no.07005 非同期通知用JSON　構築用
	/// </summary>
	private ResJson _resJson;

	/// <summary>
	/// Both ids are read only in OnAnalyzeData, so they must be assigned before StartApiComm is
	/// called.
	/// </summary>
	private int _mapId;
	private int _difficultyId;

	/// <summary>
	/// LanritecApiCallbackインターフェース：JSONの事前処理です。（仕様上の最低限のチェック。通常変更不要）
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		// JSON文字列をクラスに代入
		try
		{
			_resJson = JsonUtility.FromJson<ResJson>(res.WwwText);
		}
		catch (Exception) { }
		if (_resJson == null) { res.ErrorCode = 98003001; return; }

		// 必須要素は存在するか
		if (_resJson.data_list.error_code == null) { res.ErrorCode = 98004001; return; }
		if (!int.TryParse(_resJson.data_list.error_code, out res.ApiResponse)) { res.ApiResponse = -1; res.ErrorCode = 98004002; return; }
	}

	/// <summary>
	/// LanritecApiCallbackインターフェース：JSONからクラスへの変換
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
			ApiDef.SetValue_t_reward_star(_resJson.data_list.get_reward);
			ApiDef.SetValue_t_present_list(_resJson.data_list.presents);
			ApiDef.SetValue_t_user(_resJson.data_list.user);

			List<ApiDef.last_get_star_reward_count_listData> lastGetStarRewardCountList = new List<ApiDef.last_get_star_reward_count_listData>();
			// The reply array is converted into a new local list, which is attached to the cached
			// map data below rather than merged into it.
			ApiDef.SetValueArray_last_get_star_reward_count_list(_resJson.data_list.last_get_star_reward_count, ref lastGetStarRewardCountList);
			
			// DataQuestにAPI通信結果を反映する
			ApiDef.m_mapData mapData = DataQuest.Data.MapData.Find(obj => (obj.map_id == _mapId));
			// For example, with map_id 3 and difficulty_id 2, the map with id 3 is found first,
			// then its star reward entry with difficulty_id 2. If either lookup returns null, the
			// exception below sets ErrorCode 98005001 after the rewards, presents and user have
			// already been stored.
			if(mapData == null)
			{
				throw new Exception();
			}

			ApiDef.map_star_reward_listData scoreRewardData = mapData.map_star_reward.Find(obj => (obj.difficulty_id == _difficultyId));
			if(scoreRewardData == null)
			{
				throw new Exception();
			}

			// This replaces the whole list on the cached entry, so its previous contents are
			// dropped.
			scoreRewardData.last_get_star_reward_count = lastGetStarRewardCountList;
		}
		catch (Exception) { res.ErrorCode = 98005001; return; }
	}

	/// <summary>
	/// LanritecApiCallbackインターフェース：FINISH
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
	}
	/// <summary>
	/// LanritecApiCallbackインターフェース：ERROR
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
	}

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
	}
	/// <summary>
	/// no.07005 スターによる報酬獲得　コールルーチン
	/// </summary>
	/// <param name="map_id"></param> <!--INPUT-PARAM-->
	/// <param name="star_count"></param> <!--INPUT-PARAM-->
	/// <param name="difficulty_id"></param> <!--INPUT-PARAM-->
	/// <returns></returns>
	public static IEnumerator CrApiComm(int map_id, int star_count, int difficulty_id)
	{
		// APIコンポーネント作成
		Api_07005_QuestAchievement api_07005_QuestAchievement = GameManager.Instance.gameObject.AddComponent<Api_07005_QuestAchievement>();

		api_07005_QuestAchievement._mapId = map_id;
		api_07005_QuestAchievement._difficultyId = difficulty_id;

		// APIのBodyパラメータ生成
		Dictionary<string, string> body = new Dictionary<string, string>();
		body["map_id"] = map_id.ToString();// {INPUT-PARAM}
		// star_count is sent to the server but not stored on the component, since the response
		// handling needs only the map and difficulty ids.
		body["star_count"] = star_count.ToString();// {INPUT-PARAM}
		body["difficulty_id"] = difficulty_id.ToString();// {INPUT-PARAM}

		// API送信～レスポンス取得待ち
		api_07005_QuestAchievement.StartApiComm(7005, "quest/achievement", body, api_07005_QuestAchievement, true, true);
		// API応答待ち
		IEnumerator cr = api_07005_QuestAchievement.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);
		// Enumeratorに変化させないためにコール
		yield return cr.Current;
	}
}
