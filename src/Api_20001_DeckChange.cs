/*
 * Endpoint 20001 request that uploads the user's decks and active deck number from DataUserInfo,
 * then stores the deck array from the reply through ApiDef.SetValue_t_deck. The static coroutine
 * builds the form body, starts the call with a new component as callback and yields CrIsDone's
 * result. OnAnalyzeJson fills _resJson for OnAnalyzeData to read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_20001_DeckChange : LanritecApi, LanritecApi.LanritecApiCallback
{
	[System.Serializable]
	private class ResJson
	{
		[System.Serializable]
		public class HttpBody
		{
			public string		error_code;
			public ApiDef.t_deck[]	deck;
		}

		public HttpBody		data_list;
	}

	private Api_20001_DeckChange.ResJson			_resJson	= null;

	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		try
		{
			_resJson = JsonUtility.FromJson<ResJson>( res.WwwText );
		}
		catch( System.Exception e )
		{}
		// A null _resJson means the reply did not deserialize, since the exception above was
		// swallowed.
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
			// ‚İ‚Ã‚­‚èN‚Ì‚Ü‚è–â‘è
			ApiDef.SetValue_t_deck( _resJson.data_list.deck ); 
		}
		catch( System.Exception e )
		{
			// Any exception while storing the deck array becomes ErrorCode 98005001 instead of
			// propagating.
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

	public static IEnumerator CrApiComm()
	{
		Api_20001_DeckChange	api	= GameManager.Instance.gameObject.AddComponent<Api_20001_DeckChange>();

		Dictionary<string,string>	body	= new Dictionary<string, string>();
		// Decks are read at indices 1 to 3, so index 0 is never sent. A null deck is skipped and
		// none of its keys appear in the body.
		for(int deck=1; deck<=3; deck++)
		{
			if( DataUserInfo.Data.DeckList[deck] == null )
			{
				continue;
			}
			for(int idx=0; idx<4; idx++)
			{
				// Slot keys are 1-based while UserCharId is 0-based. For example, deck 2 with idx
				// 0 gives key change_deck_data[2][1] holding UserCharId[0].
				body[ string.Format( "change_deck_data[{0}][{1}]", deck, idx+1 ) ]	= DataUserInfo.Data.DeckList[deck].UserCharId[idx].ToString();
			}
		}
		// Sent even when every deck was skipped, so the body always carries at least this key.
		body["main_deck_no"]		= DataUserInfo.Data.ActiveDeckNo.ToString();
		
		api.StartApiComm( 20001, "deck/change", body, api );

		IEnumerator	cr	= api.CrIsDone();
		
		yield return GameManager.Instance.StartCoroutine( cr );
		
		yield return cr.Current;

		yield break;
	}
}
