/*
 * Requests the helper list with an empty body, stores the returned helpers, and converts the
 * friend point count into DataQuest.Data.FriendPointNum. CrApiComm adds a new instance to the
 * GameManager object and starts the exchange with the instance as its callback. OnAnalyzeJson
 * validates the reply into _resJson for OnAnalyzeData to consume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 24-0-5 api.cs → 助っ人一覧取得のAPI呼び出し例 No.07003 
/// </summary>
public class Api_07003_QuestHelpers : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>
	/// no.07003 非同期通知用JSONクラス
	/// </summary>
	[Serializable]
	private class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.help_user[] helpers;
			public string friend_point_num;
		}
		public HttpBody data_list;
	}
	/// <summary>
	/// no.07003 非同期通知用JSON　構築用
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
		// A null value here covers both a caught parse exception and a null result from FromJson.
		if (_resJson == null) { res.ErrorCode = 98003001; return; }

		// 必須要素は存在するか
		if (_resJson.data_list.error_code == null) { res.ErrorCode = 98004001; return; }
		// The reply's error_code must parse as an integer, which becomes res.ApiResponse;
		// otherwise ApiResponse is -1 and ErrorCode is 98004002.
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
			ApiDef.SetValueArray_help_user_helpers(_resJson.data_list.helpers);
			// The count is written through out straight into DataQuest.Data.FriendPointNum. A
			// false return is raised as an exception so it lands in the 98005001 branch, after the
			// helpers have already been stored.
			if (!LanritecUtilSmallThings.Str2int(_resJson.data_list.friend_point_num, out DataQuest.Data.FriendPointNum, false))
			{
				throw new Exception();
			}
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
	/// no.07003 助っ人一覧取得　コールルーチン
	/// </summary>
	/// <returns></returns>
	public static IEnumerator CrApiComm()
	{
		// APIコンポーネント作成
		Api_07003_QuestHelpers api_07003_QuestHelpers = GameManager.Instance.gameObject.AddComponent<Api_07003_QuestHelpers>();
		// APIのBodyパラメータ生成
		Dictionary<string, string> body = new Dictionary<string, string>();

		// API送信～レスポンス取得待ち
		api_07003_QuestHelpers.StartApiComm(7003, "quest/helpers", body, api_07003_QuestHelpers, true, true);
		// API応答待ち
		IEnumerator cr = api_07003_QuestHelpers.CrIsDone();
		// Waits for CrIsDone to finish before passing on its final value.
		yield return GameManager.Instance.StartCoroutine(cr);
		// Enumeratorに変化させないためにコール
		yield return cr.Current;
	}
}
