/*
 * Claims one present, or all of them, and applies everything the reply changes. CrApiComm sends id
 * only for a nonzero presentId, attaches a new instance to the GameManager object and starts
 * request 10002 on "present/get". OnAnalyzeJson parses the reply and its error_code. OnAnalyzeData
 * then refreshes user, present list, currencies, characters, skills and items, parses
 * no_added_items into DataUserInfo.Data, and records any level-up data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_10002_PresentGet
 * @brief	プレゼント受け取り
 * @detail	プレゼントを受け取ります。
 *			入力パラメータ
 *			user_id : ユーザAPIID
 *			token : トークン
 *			nonce : ナンス
 *			id : プレゼントID(省略された場合は、現在保持しているプレゼント全てを受領)
 */
public class Api_10002_PresentGet : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	プレゼント受け取り
	 * @detail	プレゼントを受け取ります。
	 */
	[Serializable]
	class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			/// APIレスポンスコード
			public string error_code;
			public ApiDef.t_user user;
			public ApiDef.t_present[] presents;
			public ApiDef.t_currency[] currencies;
			public ApiDef.t_char[] chars;
			public ApiDef.t_skill[] skills;
			public ApiDef.t_item[] items;
			/// <summary>
			/// This arrives as a string and becomes an int in DataUserInfo.Data.no_added_items
			/// through Str2int.
			/// </summary>
			public string no_added_items;
			public ApiDef.user_levelup_data user_levelup;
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
		// This handles both a swallowed deserialization exception and a null result.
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
		try
		{
			// The stores run in order inside one try. If no_added_items fails to parse, the stores
			// before it are already applied and the level-up data after it is not.
			ApiDef.SetValue_t_user( _resJson.data_list.user );
			ApiDef.SetValue_t_present_list( _resJson.data_list.presents );
			ApiDef.SetValue_t_currency( _resJson.data_list.currencies );
			ApiDef.SetValue_t_char( _resJson.data_list.chars );
			ApiDef.SetValue_t_skill( _resJson.data_list.skills );
			ApiDef.SetValue_t_item( _resJson.data_list.items );
			// A false return from Str2int is converted into an exception so that the catch reports
			// 98005001.
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.no_added_items, out DataUserInfo.Data.no_added_items, true ) == false )
				throw new System.Exception();
			// The level-up data is passed to the present-specific variant of the level-up store.
			ApiDef.SetValueArray_user_levelup_data_present( _resJson.data_list.user_levelup );
		}
		catch( Exception )
		{
			// The first failing step anywhere in the try ends up here, and nothing is rolled back.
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

	// プレゼントIDを0指定した場合は、一括受け取り
	public static IEnumerator CrApiComm( int presentId=0 )
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_10002_PresentGet>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string,string> body = new Dictionary<string, string>();

		// Any nonzero value, including a negative one, is sent as id. Only exactly 0 leaves the
		// key out.
		if( presentId != 0 )
			body["id"] = presentId.ToString();

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 10002, "present/get", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This re-yields the wait's final value to the caller.
		yield return cr.Current;
	}
}
