/*
 * Fetches the present list, either unclaimed presents or the claimed history, and stores it.
 * CrApiComm adds history=1 to the body only when isHistory is true, attaches a new instance to the
 * GameManager object and starts request 10001 on "present/top". OnAnalyzeJson parses the reply and
 * its error_code. OnAnalyzeData then chooses the list store or the history store depending on
 * whether the reply carries a history value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_10001_PresentTop
 * @brief	プレゼント一覧取得
 * @detail	プレゼントの一覧取得を行います
 *			入力
 *			user_id : ユーザーID
 *			token : トークン
 *			nonce : ナンス
 *			history : ヒストリーフラグ ( 0：未受領のみを取得 1：受領済みのみを取得 省略可)
 */
public class Api_10001_PresentTop : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	プレゼント一覧取得レスポンス
	 * @detail	プレゼントの一覧取得を行います
	 */
	[Serializable]
	class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			/// プレゼント一覧
			public ApiDef.t_present[] presents;
			/// ヒストリーフラグ
			public string history;
			/// APIレスポンスコード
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
		// Both a swallowed FromJson exception and a null result are reported as 98003001.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		// An error_code that is not an integer becomes ApiResponse -1 with 98004002.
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
			// The branch follows the reply's history field, not the flag that was sent. Any
			// non-null value, even "0", selects the history store. A reply with no history key
			// leaves the field null and goes to the list store.
			if( _resJson.data_list.history == null )
			{
				ApiDef.SetValue_t_present_list( _resJson.data_list.presents );
			}
			else
			{
				ApiDef.SetValue_t_present_history( _resJson.data_list.presents );
			}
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
	/// With the default false, the body stays an empty dictionary and the request omits history
	/// instead of sending 0.
	/// </summary>
	public static IEnumerator CrApiComm( bool isHistory=false )
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_10001_PresentTop>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string,string> body = new Dictionary<string, string>();

		if( isHistory )
		{
			// 1だと、ヒストリ
			body["history"] = "1";
		}

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 10001, "present/top", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This passes the wait coroutine's last value on to the caller's iterator.
		yield return cr.Current;
	}
}
