/*
 * Fetches the profile of a given user through profile/get as API 13001 and writes the reply into a
 * profile_detailData object supplied by the caller. CrApiComm attaches a new instance to the
 * GameManager object, stores that object in _profileData, sends user_id and waits on CrIsDone.
 * OnAnalyzeJson fills _resJson and res.ApiResponse or a local error code. OnAnalyzeData then
 * passes profile_detail_data together with _profileData to ApiDef, so the target must be set
 * before the request starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_13001_ProfileGet : LanritecApi, LanritecApi.LanritecApiCallback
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
			public ApiDef.profile_detail profile_detail_data;
		}
	}
	

	//----------------------------------------------------
	// Attribute
	//----------------------------------------------------
	//　レスポンスjson
	private ResJson _resJson;
	// 連携データ
	private ApiDef.profile_detailData _profileData;


	//----------------------------------------------------
	// PublicMethod
	//----------------------------------------------------
	public Api_13001_ProfileGet()
	{
	}

	//　json解釈
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		// If JsonUtility throws, _resJson is still null on this new instance and the next check
		// records 98003001.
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
		// A failed TryParse would leave 0 in res.ApiResponse, so the branch sets -1 to keep it
		// from matching a parsed "0".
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
		// Passes _profileData by ref, so the setter can fill or replace the object held here; any
		// exception becomes 98005001.
		try
		{
			// profile_detail_data
			ApiDef.SetValue_profile_detail(_resJson.data_list.profile_detail_data, ref _profileData);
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
	public static IEnumerator CrApiComm(int t_user_id, ApiDef.profile_detailData profData)
	{
		var api = GameManager.Instance.gameObject.AddComponent<Api_13001_ProfileGet>();

		// 連携データセット
		api._profileData = profData;

		Dictionary<string, string> body = new Dictionary<string, string>();
		body["user_id"] = t_user_id.ToString();

		api.StartApiComm(13001, "profile/get", body, api, true, true);

		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);

		// Returns the value CrIsDone last yielded as this coroutine's final yield.
		yield return cr.Current;
	}
}
