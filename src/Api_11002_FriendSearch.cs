/*
 * Searches for users by open id or by user name, optionally limited to favourites, and stores the
 * matches. CrApiComm puts the search string under open_id or user_name according to eSearchType,
 * always adds is_favorite, attaches a new instance to the GameManager object and starts request
 * 11002 on "friend/search". OnAnalyzeJson parses the reply and its error_code, and OnAnalyzeData
 * stores profile_data through ApiDef.SetValueArray_help_search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_11002_FriendSearch
 * @brief	フレンド検索
 * @detail	入力パラメータ
 *			userid : ユーザAPIID
 *			token : トークン
 *			nonce : ナンス
 *			open_id : オープンID(open_idを指定した場合は無条件にオープンIDで検索する。)
 *			user_name : ユーザ名(open_idの指定がない場合に使用する)
 *			is_favorite : お気に入りフラグ：0=検索、1=お気に入り
 */
public class Api_11002_FriendSearch : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	フレンド検索
	 * @detail	フレンド検索を行います
	 */
	[Serializable]
	class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			/// APIレスポンスコード
			public string error_code;
			/// フレンド情報
			public ApiDef.help_user[] profile_data;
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
		// Both a swallowed parse exception and a null result give 98003001.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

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
		// Only profile_data is taken from the reply. An exception from the store is reported as
		// 98005001.
		try
		{
			//----------------------------------------
			// フレンド情報
			//----------------------------------------
			ApiDef.SetValueArray_help_search( _resJson.data_list.profile_data );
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
	/// This selects which body key carries the search string: OpenId uses open_id and UserName uses
	/// user_name.
	/// </summary>
	public enum eSearchType
	{
		OpenId,
		UserName,
	};

	public static IEnumerator CrApiComm( eSearchType type, string searchString, bool favorite )
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_11002_FriendSearch>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string,string> body = new Dictionary<string, string>();

		// A type outside the two members adds no search key, but is_favorite is still sent below.
		switch( type )
		{
		case eSearchType.OpenId:
			body["open_id"] = searchString;
			favorite = false; // OpenId指定の場合は、お気に入りフラグを強制的にfalse
			break;

		case eSearchType.UserName:
			body["user_name"] = searchString;
			break;
		}
		// is_favorite is always sent as "1" or "0". For example, UserName with favorite true sends
		// user_name plus is_favorite=1, while OpenId always ends with is_favorite=0.
		body["is_favorite"] = favorite ? "1" : "0";

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 11002, "friend/search", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This re-yields the wait's last value to the caller.
		yield return cr.Current;
	}
}
