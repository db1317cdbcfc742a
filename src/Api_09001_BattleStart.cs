using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 24-0-5 api.cs → バトル開始のAPI呼び出し例 No.09001 
/// </summary>
public class Api_09001_BattleStart : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>
	/// no.09001 非同期通知用JSON　構築用
	/// </summary>
	private DataBattle.BattleStartJson _resJson;

	/// <summary>
	/// _isRestart is set by CrApiComm before the request and passed to SetValue_BattleStart when
	/// the response is applied.
	/// </summary>
	private bool _isRestart;

	/// <summary>
	/// LanritecApiCallbackインターフェース：JSONの事前処理です。（仕様上の最低限のチェック。通常変更不要）
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		// JSON文字列をクラスに代入
		try
		{
			// The response is parsed into DataBattle.BattleStartJson. A parse exception is
			// swallowed, so _resJson stays null and gets 98003001.
			_resJson = JsonUtility.FromJson<DataBattle.BattleStartJson>(res.WwwText);
		}
		catch (Exception) { }
		if (_resJson == null) { res.ErrorCode = 98003001; return; }

		// 必須要素は存在するか
		if (_resJson.data_list.error_code == null) { res.ErrorCode = 98004001; return; }
		// TryParse stores 0 on failure, and -1 overrides it to mark an unreadable code.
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
			// Any exception while applying the battle data is reported as 98005001.
			DataBattle.SetValue_BattleStart(_resJson.data_list, _isRestart);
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
	/// no.09001 バトル開始　コールルーチン
	/// </summary>
	/// <param name="quest_id"></param> <!--INPUT-PARAM-->
	/// <param name="deck_no"></param> <!--INPUT-PARAM-->
	/// <param name="help_user_id"></param> <!--INPUT-PARAM-->
	/// <param name="room_id"></param> <!--INPUT-PARAM-->
	/// <param name="players"></param> <!--INPUT-PARAM-->
	/// <returns></returns>
	public static IEnumerator CrApiComm(int quest_id, int deck_no, int help_user_id, string room_id, int[] players, bool is_restart)
	{
		// APIコンポーネント作成
		Api_09001_BattleStart api_09001_BattleStart = GameManager.Instance.gameObject.AddComponent<Api_09001_BattleStart>();
		// APIのBodyパラメータ生成
		Dictionary<string, string> body = new Dictionary<string, string>();

		// The three keys are always sent. Only a normal start carries the caller's values.
		if (is_restart == false)
		{
			body["quest_id"] = quest_id.ToString();// {INPUT-PARAM}
			body["deck_no"] = deck_no.ToString();// {INPUT-PARAM}
			body["help_user_id"] = help_user_id.ToString();// {INPUT-PARAM}
		}
		else
		{
			// On restart, quest_id, deck_no and help_user_id are sent as "0" whatever the
			// arguments were.
			body["quest_id"] = 0.ToString();
			body["deck_no"] = 0.ToString();
			body["help_user_id"] = 0.ToString();
		}

		// A null room_id omits the key entirely rather than sending an empty value.
		if (room_id != null) body["room_id"] = room_id;// {INPUT-PARAM}
		if (players != null)
		{
			// Keys use the array index, so {7, 9} gives players[0]=7 and players[1]=9. An empty or
			// null array sends no player keys.
			for (int i = 0; i < players.Length; i++)
			{
				body[string.Format("players[{0}]", i)] = players[i].ToString();// {INPUT-PARAM}
			}
		}

		// This must be set before StartApiComm so OnAnalyzeData sees the right mode.
		api_09001_BattleStart._isRestart = is_restart;
		// The flag is sent as "1" or "0", not as "True" or "False".
		body["is_restart"] = is_restart == true ? "1" : "0";// {INPUT-PARAM}

		// API送信～レスポンス取得待ち
		api_09001_BattleStart.StartApiComm(9001, "battle/start", body, api_09001_BattleStart, true, true);
		// API応答待ち
		IEnumerator cr = api_09001_BattleStart.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);
		// Enumeratorに変化させないためにコール
		yield return cr.Current;
	}
}
