/*
 * Endpoint 23001 request that reports tutorial progress and stores the returned tutorial_info
 * through ApiDef.SetValue_tutorial_info. Callers use CrApiComm_GeneralPurpose, which wraps the
 * private CrApiComm between Loading.StartConnecting(false) and Loading.FinishConnecting. CrApiComm
 * attaches a new component, starts the call and yields CrIsDone's result, and the analyze
 * callbacks share the parsed reply through _resJson.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_23001_TutorialProgress : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string		error_code;
			public ApiDef.tutorial 	tutorial_info;
		}

		public HttpBody		data_list;
	}

	private Api_23001_TutorialProgress.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson( LanritecApi.LanritecApiRes res )
	{
		try
		{
			// Parse exceptions are ignored; a failed parse is detected only through the null check
			// below.
			_resJson = JsonUtility.FromJson<ResJson>( res.WwwText );
		}
		catch( System.Exception e )
		{}
		if( _resJson == null )
		{
			res.ErrorCode	= 98003001;	// _resJson ‚ª nullŚğ‚·‚éˆ—‚ÅƒGƒ‰[‚ª‚¨‚«‚½
			return;
		}

		if( _resJson.data_list.error_code == null )
		{
			res.ErrorCode	= 98004001;	// error_code ‚¾‚¯‚ÍæŒ©‚µH
			return;
		}

		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse ) == false )
		{
			res.ApiResponse	= -1;
			res.ErrorCode	= 98004002;	// error_code ‚ª¸”s
			return;
		}
	}
	
	void LanritecApi.LanritecApiCallback.OnAnalyzeData( LanritecApi.LanritecApiRes res )
	{
		try
		{
			// An exception while storing tutorial_info is reported as ErrorCode 98005001.
			ApiDef.SetValue_tutorial_info( _resJson.data_list.tutorial_info );
		}
		catch( System.Exception e )
		{
			res.ErrorCode	= 98005001;
			return;
		}
	}
	
	void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
		// “Æ©ÀW‚È‚µ
	}
	
	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
		// “Æ©ÀW‚È‚µ
	}




	private void Awake()
	{}

	//[api§‚”ÂB
	private static IEnumerator CrApiComm( int progress )
	{
		Api_23001_TutorialProgress	api	= GameManager.Instance.gameObject.AddComponent<Api_23001_TutorialProgress>();
		
		Dictionary<string,string>	body	= new Dictionary<string, string>();
		// A negative progress omits the key and sends an empty body.
		if( progress >= 0 )
		{
			body[ "progress" ]	= progress.ToString();
		}
		
		api.StartApiComm( 23001, "tutorial/progress", body, api );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
	
	public static IEnumerator CrApiComm_GeneralPurpose( Define.eTutorial progress )
	{
		Loading.StartConnecting( false );
		// The enum is cast to int, so an enum member with a negative value would send no progress
		// key.
		IEnumerator	cr	= CrApiComm( (int)progress );
		// Waits for the request to complete but never yields cr.Current, so callers of this
		// wrapper do not receive the request's result value.
		yield return GameManager.Instance.StartCoroutine( cr );
		// Runs only after the inner coroutine has finished, closing the connecting state opened
		// before the request.
		Loading.FinishConnecting();

		yield break;
	}
}
