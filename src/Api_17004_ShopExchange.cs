/*
 * Endpoint 17004 request that sends a list of item ids with counts and, from the reply, refreshes
 * currency, character, skill and item data in ApiDef. The static coroutine flattens the list into
 * indexed form keys, starts the call with a new component as callback and yields CrIsDone's
 * result. OnAnalyzeJson fills _resJson, which OnAnalyzeData then reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_17004_ShopExchange : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string		error_code;
			public ApiDef.t_currency[]	currencies;
			public ApiDef.t_char[]		chars;
			public ApiDef.t_skill[]		skills;
			public ApiDef.t_item[]		items;
		}

		public HttpBody		data_list;
	}

	private Api_17004_ShopExchange.ResJson			_resJson	= null;


	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		try
		{
			// Parse exceptions are swallowed; a bad reply is caught only by the null check that
			// follows.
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

		// Numeric error_code text goes into ApiResponse; anything else gives -1 and ErrorCode
		// 98004002.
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
			// ‚İ‚Ã‚­‚èN‚Ì‚Ü‚è–â‘è
			ApiDef.SetValue_t_currency	( _resJson.data_list.currencies );
			// The four setters run in sequence with nothing undone on failure, so if a later one
			// throws, earlier ones stay applied and ErrorCode becomes 98005001.
			ApiDef.SetValue_t_char		( _resJson.data_list.chars );
			ApiDef.SetValue_t_skill		( _resJson.data_list.skills );
			ApiDef.SetValue_t_item		( _resJson.data_list.items );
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

	public static IEnumerator CrApiComm( List<ApiDef.tItemNum> items )
	{
		Api_17004_ShopExchange	api	= GameManager.Instance.gameObject.AddComponent<Api_17004_ShopExchange>();

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		// Each entry adds two keys. For example, two items give items[0][item_id], items[0][num],
		// items[1][item_id] and items[1][num]. An empty list sends an empty body.
		for(int i=0; i<items.Count; i++)
		{
			body[ string.Format( "items[{0}][item_id]", i ) ]	= items[i].t_item_id.ToString();
			body[ string.Format( "items[{0}][num]", i ) ]		= items[i].num.ToString();
		}
		
		api.StartApiComm( 17004, "shop/exchange", body, api );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
}
