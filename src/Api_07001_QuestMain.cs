/*
 * Requests the main quest list with an empty body and stores the returned maps, friend-multi
 * setting, read-story list and flag list into shared data holders. CrApiComm adds a new instance
 * to the GameManager object and starts the exchange with the instance as its callback.
 * OnAnalyzeJson parses the reply into _resJson and checks error_code, and OnAnalyzeData then
 * consumes _resJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 24-0-5 api.cs → メインクエスト一覧のAPI呼び出し例 No.07001 
/// </summary>
public class Api_07001_QuestMain : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>
	/// no.07001 非同期通知用JSONクラス
	/// </summary>
	[Serializable]
	private class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.m_map[] map;
			public string is_friend_multi;
			public ApiDef.read_story[] read_story_list;
			public ApiDef.flag_list[] flags;
		}
		public HttpBody data_list;
	}
	/// <summary>
	/// no.07001 非同期通知用JSON　構築用
	/// </summary>
	private ResJson _resJson;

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
			ApiDef.SetValueArray_m_map_quest_main(_resJson.data_list.map);
			// The converted value is written through out directly into
			// DataUserInfo.Data.IsFriendMulti; a false return is turned into an exception so it
			// shares the 98005001 path with setter failures.
			if(!LanritecUtilSmallThings.Str2int(_resJson.data_list.is_friend_multi, out DataUserInfo.Data.IsFriendMulti, false))
			{
				throw new Exception();
			}
			// ReadStory is passed by ref, which lets the callee assign a new collection to
			// DataQuest.Data.ReadStory rather than only editing the existing one.
			ApiDef.SetValueArray_read_story(_resJson.data_list.read_story_list, ref DataQuest.Data.ReadStory);
			// Because this runs last, a failure here happens after the maps, the friend-multi
			// value and the read stories have already been updated.
			ApiDef.SetValueArray_flag_list(_resJson.data_list.flags);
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
	/// no.07001 メインクエスト一覧　コールルーチン
	/// </summary>
	/// <returns></returns>
	public static IEnumerator CrApiComm()
	{
		// APIコンポーネント作成
		Api_07001_QuestMain api_07001_QuestMain = GameManager.Instance.gameObject.AddComponent<Api_07001_QuestMain>();
		// APIのBodyパラメータ生成
		Dictionary<string, string> body = new Dictionary<string, string>();

		// API送信～レスポンス取得待ち
		api_07001_QuestMain.StartApiComm(7001, "quest/main", body, api_07001_QuestMain, true, true);
		// API応答待ち
		IEnumerator cr = api_07001_QuestMain.CrIsDone();
		// Yielding the started coroutine holds this routine until CrIsDone has completed.
		yield return GameManager.Instance.StartCoroutine(cr);
		// Enumeratorに変化させないためにコール
		yield return cr.Current;
	}
}
