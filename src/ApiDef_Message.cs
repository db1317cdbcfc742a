/*
 * Request classes for endpoints 18001, 18002, 19001 and 19002, which fetch or post entries and
 * pass the returned logs to Api_LogManager. Each static coroutine attaches a new instance to the
 * GameManager object, builds a string-keyed form body, starts the call with the instance as
 * callback and yields the result of CrIsDone. OnAnalyzeJson deserializes the reply into _resJson
 * and maps parse problems to ErrorCode values. OnAnalyzeData then reads _resJson, converts numeric
 * string fields with Str2int and turns the bbs_comment array into a bbs_commentData list. For
 * 18001, the _dataMode field, set by the static entry point before the call starts, picks which
 * log setter receives that list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_18001_SoliloquyGet : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string						error_code;
			public ApiDef.bbs_comment[]			soliloquy_log;
			public string						soliloquy_interval;
			public string						new_message_id;
		}

		public HttpBody		data_list;
	}

	/// <summary>
	/// Chosen per request by the two static entry points and read in OnAnalyzeData to select the
	/// log setter.
	/// </summary>
	private enum eDataMode
	{
		TextOnly	= 0,
		FullData	= 1,
	}

	/// <summary>
	/// Written by OnAnalyzeJson and read by OnAnalyzeData; it stays null when the reply fails to
	/// deserialize.
	/// </summary>
	private Api_18001_SoliloquyGet.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		try
		{
			// Exceptions here are swallowed, so a bad reply is detected only through the null
			// check that follows.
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

		// A parsed error_code is stored in ApiResponse. On a non-numeric value, ApiResponse is
		// reset to -1 and ErrorCode records the parse failure.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse ) == false )
		{
			res.ApiResponse	= -1;
			res.ErrorCode	= 98004002;	// error_code ‚ª¸”s
			return;
		}
	}

	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
			int		n;
			// A failed Str2int is turned into an exception so the catch below reports it as
			// 98005001, like any other conversion failure in this block.
			if( !LanritecUtilSmallThings.Str2int( _resJson.data_list.soliloquy_interval, out n ) )
			{
				throw new System.Exception();
			}
			Api_LogManager.SetCommInterval( n );

			// The interval has already been applied by this point, so a bad new_message_id leaves
			// the new interval in place while the call still reports an error.
			if( !LanritecUtilSmallThings.Str2int( _resJson.data_list.new_message_id, out n ) )
			{
				throw new System.Exception();
			}
			Api_LogManager.SetLastMessageID( n );

			// The list starts empty for each reply and is filled through ref by
			// SetValue_bbs_comment before being passed on.
			List<ApiDef.bbs_commentData>	list	= new List<ApiDef.bbs_commentData>();
			ApiDef.SetValue_bbs_comment( _resJson.data_list.soliloquy_log, ref list );

			// TextOnly sends the list to SetLog with true, and FullData to SetLogFullData with
			// false. The mode was fixed before StartApiComm was called.
			if( _dataMode == eDataMode.TextOnly )
			{
				Api_LogManager.SetLog( list, true );
			}
			else
			{
				Api_LogManager.SetLogFullData( list, false );
			}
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
	/// Defaults to TextOnly. Each entry point overwrites it on its new instance before starting the
	/// request, because OnAnalyzeData reads it when the reply arrives.
	/// </summary>
	private eDataMode	_dataMode	= eDataMode.TextOnly;
	

	//[api§‚”ÂB
	public static IEnumerator CrApiCommTextOnly()
	{
		// Sends mode "1" with page "1", and is the only request in this file that passes the extra
		// false, true arguments to StartApiComm.
		Api_18001_SoliloquyGet	api	= GameManager.Instance.gameObject.AddComponent<Api_18001_SoliloquyGet>();
			
		api._dataMode	= eDataMode.TextOnly;

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		body["mode"]	= "1";
		body["page"]	= "1";
		
		api.StartApiComm( 18001, "soliloquy/get", body, api, false, true );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		// Yields the value CrIsDone left in Current, so the caller receives the request's outcome.
		yield return cr.Current;

		yield break;
	}


	//[api§‚”ÂB
	public static IEnumerator CrApiCommFullData()
	{
		// Same flow as the text-only request, but with mode "2", the default StartApiComm
		// arguments and _dataMode FullData, so the reply goes to SetLogFullData.
		Api_18001_SoliloquyGet	api	= GameManager.Instance.gameObject.AddComponent<Api_18001_SoliloquyGet>();
			
		api._dataMode	= eDataMode.FullData;

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		body["mode"]	= "2";
		body["page"]	= "1";
		
		api.StartApiComm( 18001, "soliloquy/get", body, api );

		IEnumerator	cr	= api.CrIsDone();
			
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
}




public class Api_18002_SoliloquyWrite : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string						error_code;
			public ApiDef.bbs_comment[]			soliloquy_log;
			public string						soliloquy_interval;
		}

		public HttpBody		data_list;
	}

	private Api_18002_SoliloquyWrite.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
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

	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
			int		n;
			// The write reply has no new_message_id field, so only the interval is updated before
			// the log is stored.
			if( !LanritecUtilSmallThings.Str2int( _resJson.data_list.soliloquy_interval, out n ) )
			{
				throw new System.Exception();
			}
			Api_LogManager.SetCommInterval( n );

			List<ApiDef.bbs_commentData>	list	= new List<ApiDef.bbs_commentData>();
			ApiDef.SetValue_bbs_comment( _resJson.data_list.soliloquy_log, ref list );

			// The log returned by a write always goes to SetLogFullData with false, the same call
			// the 18001 full-data mode makes.
			Api_LogManager.SetLogFullData( list, false );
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
	public static IEnumerator CrApiComm( string comment )
	{
		// After a successful post, Api_LogManager receives the log returned in this same reply,
		// with no separate fetch.
		Api_18002_SoliloquyWrite	api	= GameManager.Instance.gameObject.AddComponent<Api_18002_SoliloquyWrite>();

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		body["comment"]				= comment;
		
		api.StartApiComm( 18002, "soliloquy/write", body, api );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
}








public class Api_19001_MessageGet : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string						error_code;
			public ApiDef.bbs_comment[]			message_log;
			public string						new_message_id;
		}

		public HttpBody		data_list;
	}

	private Api_19001_MessageGet.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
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

	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
			int		n;
			// Message replies update the last message id, but unlike the soliloquy replies they
			// carry no interval to apply.
			if( !LanritecUtilSmallThings.Str2int( _resJson.data_list.new_message_id, out n ) )
			{
				throw new System.Exception();
			}
			Api_LogManager.SetLastMessageID( n );

			List<ApiDef.bbs_commentData>	list	= new List<ApiDef.bbs_commentData>();
			ApiDef.SetValue_bbs_comment( _resJson.data_list.message_log, ref list );

			// Message logs are passed to SetLogFullData with true, where both soliloquy paths pass
			// false.
			Api_LogManager.SetLogFullData( list, true );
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
	public static IEnumerator CrApiComm()
	{
		Api_19001_MessageGet	api	= GameManager.Instance.gameObject.AddComponent<Api_19001_MessageGet>();

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		// Only page "1" is ever requested; no other page value is sent here.
		body["page"]				= "1";
		
		api.StartApiComm( 19001, "message/get", body, api );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
}




public class Api_19002_MessageWrite : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string						error_code;
			public ApiDef.bbs_comment[]			message_log;
			public string						new_message_id;
		}

		public HttpBody		data_list;
	}

	private Api_19002_MessageWrite.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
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

	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
			int		n;
			// Handled exactly like the 19001 reply: new_message_id first, then the message log
			// through SetLogFullData with true.
			if( !LanritecUtilSmallThings.Str2int( _resJson.data_list.new_message_id, out n ) )
			{
				throw new System.Exception();
			}
			Api_LogManager.SetLastMessageID( n );

			List<ApiDef.bbs_commentData>	list	= new List<ApiDef.bbs_commentData>();
			ApiDef.SetValue_bbs_comment( _resJson.data_list.message_log, ref list );

			Api_LogManager.SetLogFullData( list, true );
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
	public static IEnumerator CrApiComm( int t_user_id, string comment )
	{
		Api_19002_MessageWrite	api	= GameManager.Instance.gameObject.AddComponent<Api_19002_MessageWrite>();

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		// The target user id is sent as its decimal string; for example, 1234 becomes "1234".
		body["user_id"]			= t_user_id.ToString();
		body["comment"]			= comment;
		
		api.StartApiComm( 19002, "message/write", body, api );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
}
