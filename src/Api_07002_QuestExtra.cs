/*
 * Requests the extra quest list with an empty body and stores the returned extra entries and
 * read-story list into shared data. CrApiComm adds a new instance to the GameManager object and
 * starts the exchange with the instance as its own callback. OnAnalyzeJson fills _resJson and
 * checks error_code. OnAnalyzeData reads _resJson, so it depends on that step having succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 24-0-5 api.cs → エクストラクエスト一覧のAPI呼び出し例 No.07002 
/// </summary>
public class Api_07002_QuestExtra : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>
	/// no.07002 非同期通知用JSONクラス
	/// </summary>
	[Serializable]
	private class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.extra_list[] extra;
			public ApiDef.read_story[] read_story_list;
		}
		public HttpBody data_list;
	}
	/// <summary>
	/// no.07002 非同期通知用JSON　構築用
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
			// A thrown parse error is caught and ignored, so _resJson stays null and the following
			// check sets ErrorCode 98003001.
			_resJson = JsonUtility.FromJson<ResJson>(res.WwwText);
		}
		catch (Exception) { }
		if (_resJson == null) { res.ErrorCode = 98003001; return; }

		// 必須要素は存在するか
		if (_resJson.data_list.error_code == null) { res.ErrorCode = 98004001; return; }
		// For example, error_code "0" sets ApiResponse to 0, while a non-numeric string sets it to
		// -1 and ErrorCode to 98004002.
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
			ApiDef.SetValueArray_t_extra_list(_resJson.data_list.extra);
			// ReadStory is passed by ref so the callee can replace DataQuest.Data.ReadStory; if
			// this call throws, the extra list set above stays applied.
			ApiDef.SetValueArray_read_story(_resJson.data_list.read_story_list, ref DataQuest.Data.ReadStory);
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
	/// no.07002 エクストラクエスト一覧　コールルーチン
	/// </summary>
	/// <returns></returns>
	public static IEnumerator CrApiComm()
	{
		// APIコンポーネント作成
		Api_07002_QuestExtra api_07002_QuestExtra = GameManager.Instance.gameObject.AddComponent<Api_07002_QuestExtra>();
		// APIのBodyパラメータ生成
		Dictionary<string, string> body = new Dictionary<string, string>();

		// API送信～レスポンス取得待ち
		api_07002_QuestExtra.StartApiComm(7002, "quest/extra", body, api_07002_QuestExtra, true, true);
		// API応答待ち
		IEnumerator cr = api_07002_QuestExtra.CrIsDone();
		// The routine resumes only after CrIsDone has finished running under GameManager.
		yield return GameManager.Instance.StartCoroutine(cr);
		// Enumeratorに変化させないためにコール
		yield return cr.Current;
	}
}
