/*
 * Withdraws a friend request that was sent to one user and refreshes the outgoing-request list.
 * CrApiComm attaches a new instance to the GameManager object and posts user_id as request 11004
 * on "friend/cancel". OnAnalyzeJson parses the reply and its error_code, and OnAnalyzeData
 * replaces the outgoing-request list with the one returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_11004_FriendCancel
 * @brief	フレンド申請取消
 * @detail	フレンド申請取消を行います
 *			入力パラメータ
 *			userid : ユーザAPIID
 *			token : トークン
 *			nonce : ナンス
 *			user_id : t_user.id
 */
public class Api_11004_FriendCancel : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	フレンド申請取消
	 * @detail	フレンド申請取消を行います
	 */
	[Serializable]
	class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			/// APIレスポンスコード
			public string error_code;
			/// 申請済みフレンド
			public ApiDef.help_user[] my_requests;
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
		// This covers both a swallowed deserialization exception and a null result.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		// A non-numeric error_code gives ApiResponse -1 instead of TryParse's 0.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse) == false )
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApiCallback.OnAnalyzeData( LanritecApiRes res )
	{
		// The returned list replaces the stored outgoing requests, which is the same store the
		// friend request call writes.
		try
		{
			//----------------------------------------
			// 申請済みフレンド
			//----------------------------------------
			ApiDef.SetValueArray_help_user_my_requests( _resJson.data_list.my_requests );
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
	/// The target id travels as user_id, the same key that the request and agree calls use.
	/// </summary>
	public static IEnumerator CrApiComm( int t_user_id )
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_11004_FriendCancel>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string, string> body = new Dictionary<string, string>();
		body["user_id"] = t_user_id.ToString();

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 11004, "friend/cancel", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This re-yields the last value of the finished wait.
		yield return cr.Current;
	}
}
