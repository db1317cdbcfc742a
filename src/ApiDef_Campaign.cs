/*
 * Two request classes for the campaign endpoints 22001 and 22002. Each pairs a static coroutine
 * that attaches a fresh instance of itself to the GameManager object, starts the call with that
 * instance as its callback and waits on CrIsDone. OnAnalyzeJson fills _resJson and reports parse
 * problems through res. OnAnalyzeData then reads the same field to push campaign data, and for
 * 22002 present data, into ApiDef, so it depends on running after OnAnalyzeJson.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_22001_CampaignTop : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string			error_code;
			public ApiDef.campaign[]	campaigns;
		}

		public HttpBody		data_list;
	}

	/// <summary>
	/// Shared state between the two analyze callbacks: written by OnAnalyzeJson, read by
	/// OnAnalyzeData, and null until a reply deserializes.
	/// </summary>
	private Api_22001_CampaignTop.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson( LanritecApi.LanritecApiRes res )
	{
		try
		{
			// Deserialization exceptions are swallowed, so a failed parse shows up only as
			// _resJson still being null at the check below.
			_resJson = JsonUtility.FromJson<ResJson>( res.WwwText );
		}
		catch( System.Exception e )
		{}
		if( _resJson == null )
		{
			res.ErrorCode	= 98003001;
			return;
		}

		// A reply that parsed but has no error_code string is rejected before any numeric parse is
		// tried.
		if( _resJson.data_list.error_code == null )
		{
			res.ErrorCode	= 98004001;
			return;
		}

		// The error_code text becomes res.ApiResponse. For example, "0" yields 0, while "abc"
		// fails, so ApiResponse is forced to -1 and a separate ErrorCode is set.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse ) == false )
		{
			res.ApiResponse	= -1;
			res.ErrorCode	= 98004002;
			return;
		}
	}
	
	void LanritecApi.LanritecApiCallback.OnAnalyzeData( LanritecApi.LanritecApiRes res )
	{
		try
		{
			// Any exception while handing the campaign array to ApiDef becomes ErrorCode 98005001
			// instead of propagating.
			ApiDef.SetValueArray_campaign( _resJson.data_list.campaigns );
		}
		catch( System.Exception e )
		{
			res.ErrorCode	= 98005001;
			return;
		}
	}
	
	void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
	}
	
	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
	}




	private void Awake()
	{}

	/// <summary>
	/// Each call adds a new component and sends endpoint 22001 with a null body, unlike 22002,
	/// which always passes a dictionary.
	/// </summary>
	public static IEnumerator CrApiComm()
	{
		Api_22001_CampaignTop	api	= GameManager.Instance.gameObject.AddComponent<Api_22001_CampaignTop>();
		api.StartApiComm( 22001, "campaign/top", null, api );

		IEnumerator	cr	= api.CrIsDone();
		
		// Running CrIsDone as its own coroutine suspends this one until it finishes.
		yield return GameManager.Instance.StartCoroutine( cr );
		
		// Once CrIsDone has ended, cr.Current holds the last value it yielded, and yielding it
		// hands that result to the caller as this coroutine's final Current.
		yield return cr.Current;

		yield break;
	}
}




public class Api_22002_CampaignGet : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string			error_code;
			public ApiDef.campaign[]	campaigns;
			public ApiDef.t_present[] 	presents;
		}

		public HttpBody		data_list;
	}

	private Api_22002_CampaignGet.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson( LanritecApi.LanritecApiRes res )
	{
		try
		{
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
			// Campaigns are stored before presents, so if the present step throws, campaign data
			// is already updated while ErrorCode still reports 98005001.
			ApiDef.SetValueArray_campaign( _resJson.data_list.campaigns );
			ApiDef.SetValue_t_present_campaign( _resJson.data_list.presents );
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

	/// <summary>
	/// A negative id sends an empty body rather than null. For example, id 5 sends id="5", while id
	/// -1 sends no id key at all.
	/// </summary>
	public static IEnumerator CrApiComm( int id )
	{
		Api_22002_CampaignGet	api	= GameManager.Instance.gameObject.AddComponent<Api_22002_CampaignGet>();

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		if( id >= 0 )
		{
			body[ "id" ]	= id.ToString();
		}
		
		api.StartApiComm( 22002, "campaign/get", body, api );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
}
