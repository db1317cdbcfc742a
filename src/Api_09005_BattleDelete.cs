/*
 * Asks the server to delete battle data and checks only the response code. CrApiComm attaches a
 * new instance to the GameManager object and sends request 9005 on "battle/delete" with no body.
 * OnAnalyzeJson parses error_code into res.ApiResponse, and that parsed code is the whole result,
 * since OnAnalyzeData stores nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_09005_BattleDelete
 * @brief	戦闘データ削除
 * @detail	入力パラメータ
 *			userid : ユーザID
 *			token : トークン
 *			nonce : ナンス
 */
public class Api_09005_BattleDelete : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	戦闘データ削除
	 * @detail	レスポンスコードのみを受け取る
	 */
	[Serializable]
	class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			public string error_code;
		}

		public HttpBody data_list;
	}

	void LanritecApiCallback.OnAnalyzeJson( LanritecApiRes res )
	{
		try
		{
			_resJson = JsonUtility.FromJson<ResJson>( res.WwwText );
		}
		catch( Exception ) { }
		// Malformed text and an empty result are reported the same way, because the FromJson
		// exception is swallowed and the field is still null.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		// A reply without error_code counts as failed with 98004001, even though nothing else is
		// read from it.
		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse) == false )
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApiCallback.OnAnalyzeData( LanritecApiRes res )
	{
		// The try is empty, so this callback never sets an error code. Success or failure rests
		// entirely on what OnAnalyzeJson parsed.
		try
		{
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
	/// null is passed as the body because the request needs no parameters. After the request
	/// starts, the method waits on CrIsDone and re-yields its last value.
	/// </summary>
	public static IEnumerator CrApiComm()
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_09005_BattleDelete>();

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 9005, "battle/delete", null, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		yield return cr.Current;
	}
}
