/*
 * Accepts an incoming friend request from one user and refreshes both affected lists. CrApiComm
 * attaches a new instance to the GameManager object and posts user_id as request 11005 on
 * "friend/agree". OnAnalyzeJson parses the reply and its error_code. OnAnalyzeData then replaces
 * the friends list and then the incoming-request list, since accepting moves a user from one to
 * the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_11005_FriendAgree
 * @brief	フレンド申請受け入れ
 * @detail	フレンドの申請を受け入れます
 *			入力パラメータ
 *			userid : ユーザAPIID
 *			token : トークン
 *			nonce : ナンス
 *			user_id : t_user.id
 */
public class Api_11005_FriendAgree : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	フレンド申請受け入れ
	 * @detail	フレンドの申請を受け入れます
	 */
	[Serializable]
	class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			/// APIレスポンスコード
			public string error_code;
			/// フレンド
			public ApiDef.help_user[] friends;
			/// 申請受け中フレンド
			public ApiDef.help_user[] others_requests;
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
		// Both a swallowed parse exception and a null result are reported as 98003001.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		// When error_code will not parse, ApiResponse is -1 and ErrorCode is 98004002.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse) == false )
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApiCallback.OnAnalyzeData( LanritecApiRes res )
	{
		// Friends are stored before incoming requests. If the second store throws, the friends
		// list is already updated while the incoming list is not, and 98005001 is reported.
		try
		{
			//----------------------------------------
			// フレンド
			//----------------------------------------
			ApiDef.SetValueArray_help_user_friends( _resJson.data_list.friends );

			//----------------------------------------
			// 申請受け中フレンド
			//----------------------------------------
			ApiDef.SetValueArray_help_user_others_requests( _resJson.data_list.others_requests );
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

	public static IEnumerator CrApiComm( int t_user_id )
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_11005_FriendAgree>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string, string> body = new Dictionary<string, string>();
		// The id of the requesting user is sent in decimal form as user_id.
		body["user_id"] = t_user_id.ToString();

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 11005, "friend/agree", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This passes the wait coroutine's final value to the caller.
		yield return cr.Current;
	}
}
