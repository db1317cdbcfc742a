/*
 * Loads the friend screen data: friends, outgoing requests, incoming requests, blocked users and
 * the friend-multi flag. CrApiComm attaches a new instance to the GameManager object and starts
 * request 11001 on "friend/top" with an empty body. OnAnalyzeJson parses the reply into _resJson
 * and error_code into res.ApiResponse. OnAnalyzeData then writes each of the four user arrays to
 * its own ApiDef store and the flag to DataUserInfo.Data.IsFriendMulti.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_11001_FriendTop
 * @brief	フレンドトップ
 * @detail	フレンド一覧取得を行います
 *			入力パラメータ
 *			userid : ユーザAPIID
 *			token : トークン
 *			nonce : ナンス
 */
public class Api_11001_FriendTop : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	フレンドトップ
	 * @detail	フレンド一覧取得を行います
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
			/// 申請中フレンド
			public ApiDef.help_user[] my_requests;
			/// 申請受け中フレンド
			public ApiDef.help_user[] others_requests;
			/// ブロックするフレンド
			public ApiDef.help_user[] blocks;
			/// <summary>
			/// This arrives as a string and is parsed to int into DataUserInfo.Data.IsFriendMulti.
			/// A value that will not parse fails the whole update.
			/// </summary>
			public string is_friend_multi;
		}

		/// <summary>
		/// If the reply has no data_list object, the accesses in both callbacks depend on how the
		/// serializer fills class fields. The callbacks assume that data_list is present.
		/// </summary>
		public HttpBody data_list;
	}

	void LanritecApiCallback.OnAnalyzeJson( LanritecApiRes res )
	{
		try
		{
			_resJson = JsonUtility.FromJson<ResJson>( res.WwwText );
		}
		catch( Exception ) { }
		// A swallowed FromJson exception and a null result share the code 98003001.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		// When error_code is not numeric, ApiResponse is set to -1 instead of TryParse's 0.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse) == false )
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApiCallback.OnAnalyzeData( LanritecApiRes res )
	{
		// The four lists are stored in order before the flag. If the flag fails to parse, the
		// lists are already replaced but the result is still reported as 98005001.
		try
		{
			//----------------------------------------
			// フレンド
			//----------------------------------------
			ApiDef.SetValueArray_help_user_friends( _resJson.data_list.friends );

			//----------------------------------------
			// 申請中フレンド
			//----------------------------------------
			ApiDef.SetValueArray_help_user_my_requests( _resJson.data_list.my_requests );

			//----------------------------------------
			// 申請受け中フレンド
			//----------------------------------------
			ApiDef.SetValueArray_help_user_others_requests( _resJson.data_list.others_requests );

			//----------------------------------------
			// ブロックするフレンド
			//----------------------------------------
			ApiDef.SetValueArray_help_user_blocks( _resJson.data_list.blocks );

			//----------------------------------------
			// フレンドマルチ許可フラグ
			//----------------------------------------
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.is_friend_multi, out DataUserInfo.Data.IsFriendMulti, false ) == false )
				throw new System.Exception();
		}
		catch( Exception )
		{
			// The first failure lands here, and stores written before it are kept.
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
	/// An empty dictionary is sent because the request takes no parameters beyond those the base
	/// request adds.
	/// </summary>
	public static IEnumerator CrApiComm()
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_11001_FriendTop>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string,string> body = new Dictionary<string, string>();

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 11001, "friend/top", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This passes the wait coroutine's last value to the caller.
		yield return cr.Current;
	}
}
