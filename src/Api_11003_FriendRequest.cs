/*
 * Sends a friend request to one user and refreshes the list of requests this user has sent.
 * CrApiComm attaches a new instance to the GameManager object and posts user_id as request 11003
 * on "friend/request". OnAnalyzeJson parses the reply and turns its error_code into
 * res.ApiResponse. OnAnalyzeData then replaces the outgoing-request list through
 * ApiDef.SetValueArray_help_user_my_requests. eHandling lists named integer codes for this
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_11003_FriendRequest
 * @brief	フレンド申請
 * @detail	フレンド申請を行います
 */
public class Api_11003_FriendRequest : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>ハンドリングコード (UIFriendManager.ApiSendRequest と同じコードとメッセージ)</summary>
	public enum eHandling
	{
		/// <summary>
		/// Every member has an explicit value: Success is 0 and the rest run from 11003001 to
		/// 11003011. Reordering or inserting members does not change any existing code.
		/// </summary>
		Success							= 0,
		InvalidParam					= 11003001,	// 自分のID
		UnreachedRequireResource		= 11003002,	// 申請相手のライフが0
		UnenoughRankPoint				= 11003003,	// 自分のライフが0
		UnenoughRankPointInConnection	= 11003004,	// フレンド数が上限
		UnexpectedRankUpCoefficient		= 11003005,	// 申請相手のフレンド数が上限
		AddableFriendsNum				= 11003006,
		OverAddableFriendsNum			= 11003007,	// 既に申請しています
		AnotherProcessing				= 11003008,	// ブロックしあっている
		SuccessApplied					= 11003009,
		UnenoughFriendPoint				= 11003010,
		PairCreatedButUnconnected		= 11003011,
	}

	/// <summary>
	/// OnAnalyzeJson assigns this field and OnAnalyzeData reads it, so the parse must have
	/// succeeded first.
	/// </summary>
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	フレンド申請
	 * @detail	フレンド申請を行います
	 *			入力パラメータ
	 *			userid : ユーザAPIID
	 *			token : トークン
	 *			nonce : ナンス
	 *			user_id : t_user.id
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
		// A swallowed exception from FromJson and a null result are both reported as 98003001.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		// The parsed error_code is the number stored in ApiResponse. A non-numeric code is stored
		// as -1 with 98004002.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse) == false )
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApiCallback.OnAnalyzeData( LanritecApiRes res )
	{
		// Only the outgoing-request list is replaced here. The friends list and incoming requests
		// are not touched by this reply.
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
	/// The id is sent as user_id in decimal form, with no check for zero or negative values.
	/// </summary>
	public static IEnumerator CrApiComm( int t_user_id )
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_11003_FriendRequest>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string, string> body = new Dictionary<string, string>();
		body["user_id"] = t_user_id.ToString();

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 11003, "friend/request", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This passes the wait coroutine's final value on to the caller.
		yield return cr.Current;
	}
}
