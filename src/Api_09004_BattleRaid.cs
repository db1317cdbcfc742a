/*
 * Sends a raid request with a quest id and play count and stores the result through DataBattle.
 * CrApiComm attaches a new instance to the GameManager object and starts request 9004 on
 * "battle/raid". OnAnalyzeJson deserializes the reply and its error_code, and OnAnalyzeData then
 * hands the whole data_list to DataBattle.SetValue_BattleRaid. Unlike the neighbouring requests,
 * the reply shape is DataBattle.BattleRaidJson rather than a nested class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_09004_BattleRaid
 * @brief	バトルレイド
 * @detail	入力パラメータ
 *			userid : ユーザID
 *			token : トークン
 *			nonce : ナンス
 *			quest_id : クエストID
 *			count : レイドプレイ回数
 */
public class Api_09004_BattleRaid : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>
	/// The reply type lives in DataBattle, so a change to the reply's fields has to be made there,
	/// not in this class.
	/// </summary>
	DataBattle.BattleRaidJson _resJson;

	void LanritecApiCallback.OnAnalyzeJson( LanritecApiRes res )
	{
		try
		{
			_resJson = JsonUtility.FromJson<DataBattle.BattleRaidJson>( res.WwwText );
		}
		catch( Exception ) { }
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		// When error_code is not an integer, ApiResponse becomes -1 instead of the 0 that TryParse
		// would leave behind.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse) == false )
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApiCallback.OnAnalyzeData( LanritecApiRes res )
	{
		try
		{
			// data_list goes to DataBattle as one object, and all field handling happens there. If
			// it throws, the result is 98005001.
			DataBattle.SetValue_BattleRaid( _resJson.data_list );
		}
		catch( Exception )
		{
			res.ErrorCode = 98005001;
			return;
		}
	}

	void LanritecApiCallback.OnFinish( LanritecApiRes res )
	{
	}

	void LanritecApiCallback.OnError( LanritecApiRes res )
	{
	}

	//=============================================================
	// 共通関数など
	//=============================================================

	void Awake()
	{
	}

	/// <summary>
	/// quest_id and count are sent as decimal strings with no range check, so zero or negative
	/// values reach the server unchanged.
	/// </summary>
	public static IEnumerator CrApiComm( int quest_id, int count)
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_09004_BattleRaid>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string,string> body = new Dictionary<string, string>();

		body["quest_id"]  = quest_id.ToString();
		body["count"]     = count.ToString();

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 9004, "battle/raid", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This re-yields the wait coroutine's final value for the caller.
		yield return cr.Current;
	}
}
