/*
 * Posts a room id to online/dissolution as API 14006 and only checks the error_code of the reply.
 * CrApiComm attaches a new instance to the GameManager object, sends room_id and waits on
 * CrIsDone. OnAnalyzeJson parses the reply into _resJson and sets res.ApiResponse, or a local
 * error code for unreadable text. OnAnalyzeData has no data to store, because the reply holds only
 * error_code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_14006_OnlineDissolution : LanritecApi, LanritecApi.LanritecApiCallback
{
	//----------------------------------------------------
	// ClassConst
	//----------------------------------------------------

	//----------------------------------------------------
	// ClassDef
	//----------------------------------------------------
	[Serializable]
	private class ResJson
	{
		public HttpBody data_list;

		[Serializable]
		public class HttpBody
		{
			public string error_code;
		}
	}
	

	//----------------------------------------------------
	// Attribute
	//----------------------------------------------------
	//　レスポンスjson
	private ResJson _resJson;


	//----------------------------------------------------
	// PublicMethod
	//----------------------------------------------------
	public Api_14006_OnlineDissolution()
	{
	}

	//　json解釈
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		// A throw leaves _resJson null on this new instance, so the next check reports 98003001.
		try
		{
			_resJson = JsonUtility.FromJson<ResJson>(res.WwwText);
		}
		catch (Exception)
		{
		}
		if (_resJson == null)
		{
			res.ErrorCode = 98003001;
			return;
		}

		// error_code
		if (_resJson.data_list.error_code == null)
		{
			res.ErrorCode = 98004001;
			return;
		}
		// A failed TryParse stores 0, which the branch overwrites with -1 to mark an unreadable
		// code.
		if (int.TryParse(_resJson.data_list.error_code, out res.ApiResponse) == false)
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	//　事後処理
	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
		}
		catch (Exception)
		{
			res.ErrorCode = 98005001;
		}
	}

	void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
	}

	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
	}


	//----------------------------------------------------
	// PrivateMethod
	//----------------------------------------------------
	//　初期化
	private void Awake()
	{
	}

	//　コルーチン実行
	public static IEnumerator CrApiComm(string room_id)
	{
		var api = GameManager.Instance.gameObject.AddComponent<Api_14006_OnlineDissolution>();

		Dictionary<string, string> body = new Dictionary<string, string>();
		// room_id is placed in the body as given.
		body["room_id"] = room_id;

		api.StartApiComm(14006, "online/dissolution", body, api, true, true);

		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);

		// Yields the value CrIsDone produced last, so the caller can read the outcome.
		yield return cr.Current;
	}
}
