/*
 * Sends profile changes to profile/set as API 13002 and stores the user record and currency list
 * the server returns. Two CrApiComm overloads build the body, the second adding an icon item id,
 * then both attach a new instance to the GameManager object and wait on CrIsDone. OnAnalyzeJson
 * fills _resJson and res.ApiResponse or a local error code. OnAnalyzeData then hands user and
 * currencies from the same _resJson to ApiDef.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_13002_ProfileSet : LanritecApi, LanritecApi.LanritecApiCallback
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
			public ApiDef.t_user user;
			public ApiDef.t_currency[] currencies;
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
	public Api_13002_ProfileSet()
	{
	}

	//　json解釈
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		// On a throw _resJson stays null on this new instance, so bad text reaches the 98003001
		// branch.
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
		// Unreadable text makes TryParse store 0, which the branch replaces with -1.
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
		// Stores user first, then currencies; an exception in either setter jumps to 98005001, so
		// if user throws, currencies is not stored.
		try
		{
			// user
			ApiDef.SetValue_t_user(_resJson.data_list.user);
			// currencies
			ApiDef.SetValue_t_currency(_resJson.data_list.currencies);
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
	public static IEnumerator CrApiComm(string name, int profile_t_char_id, int bbs_t_char_id, string comment)
	{
		var api = GameManager.Instance.gameObject.AddComponent<Api_13002_ProfileSet>();

		// Each field is optional: a null string or a negative id leaves its key out. For example
		// ("Ann", 5, -1, null) sends only name and profile_t_char_id, while an id of 0 is still
		// sent.
		Dictionary<string, string> body = new Dictionary<string, string>();
		if (name != null)
		{
			body["name"] = name;
		}
		if (profile_t_char_id >= 0)
		{
			body["profile_t_char_id"] = profile_t_char_id.ToString();
		}
		if (bbs_t_char_id >= 0)
		{
			body["bbs_t_char_id"] = bbs_t_char_id.ToString();
		}
		if (comment != null)
		{
			body["comment"] = comment;
		}

		// Both overloads use the same API number and path and differ only in which keys can
		// appear.
		api.StartApiComm(13002, "profile/set", body, api, true, true);

		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);

		// Passes on the value CrIsDone last yielded.
		yield return cr.Current;
	}

	//　コルーチン実行
	public static IEnumerator CrApiComm(string name, int profile_t_char_id, int bbs_t_char_id, int bbs_m_icon_item_id, string comment)
	{
		var api = GameManager.Instance.gameObject.AddComponent<Api_13002_ProfileSet>();

		Dictionary<string, string> body = new Dictionary<string, string>();
		if (name != null)
		{
			body["name"] = name;
		}
		if (profile_t_char_id >= 0)
		{
			body["profile_t_char_id"] = profile_t_char_id.ToString();
		}
		if (bbs_t_char_id >= 0)
		{
			body["bbs_t_char_id"] = bbs_t_char_id.ToString();
		}
		// Same rule as the ids above: -1 omits bbs_m_icon_item_id, and 0 or more sends it.
		if (bbs_m_icon_item_id >= 0)
		{
			body["bbs_m_icon_item_id"] = bbs_m_icon_item_id.ToString();
		}
		if (comment != null)
		{
			body["comment"] = comment;
		}

		api.StartApiComm(13002, "profile/set", body, api, true, true);

		var cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);

		// Hands the caller the value CrIsDone yielded last.
		yield return cr.Current;
	}
}
