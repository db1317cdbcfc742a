/*
 * Asks the server to revive after a battle and stores the currency balances it returns. CrApiComm
 * attaches a new instance to the GameManager object and sends request 9003 on "battle/revival"
 * with no body, passing itself as the callback. OnAnalyzeJson parses the reply and its error_code,
 * and OnAnalyzeData passes only the returned currencies to ApiDef.SetValue_t_currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_09003_BattleRevival
 * @brief	戦闘不能時回復
 * @detail	戦闘後、戦闘不能となっていた場合、ソウルを消費し、復活する
 */
public class Api_09003_BattleRevival : LanritecApi, LanritecApi.LanritecApiCallback
{
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	戦闘不能時回復
	 * @detail	復活後の通貨情報を受け取る
	 */
	[Serializable]
	class ResJson
	{
		[Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.t_currency[] currencies;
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
		// A swallowed FromJson exception and a null result both reach this check, because the
		// field of a freshly added component starts null.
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
			// The currencies array is the only data taken from this reply. A throw from the store
			// is reported as 98005001.
			ApiDef.SetValue_t_currency( _resJson.data_list.currencies );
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

	public static IEnumerator CrApiComm()
	{
		var api = GameManager.Instance.gameObject.AddComponent<Api_09003_BattleRevival>();
		// No parameters are sent, so null is passed as the body instead of a dictionary.
		api.StartApiComm( 9003, "battle/revival", null, api, debugLog: true, autoRetry: true );

		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// This hands the finished wait's last value on to the caller's iterator.
		yield return cr.Current;
	}
}
