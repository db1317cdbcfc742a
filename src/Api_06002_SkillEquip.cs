using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 24-0-5 api.cs → スキル変更のAPI呼び出し例 No.06002 
/// </summary>
public class Api_06002_SkillEquip : LanritecApi, LanritecApi.LanritecApiCallback
{
	/// <summary>
	/// no.06002 非同期通知用JSONクラス
	/// </summary>
	[Serializable]
	private class ResJson
	{
		/// <summary>
		/// JsonUtility needs [Serializable] here and maps fields to JSON keys by exact name.
		/// </summary>
		[Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.t_char[] chars;
			public ApiDef.t_skill[] skills;
		}
		public HttpBody data_list;
	}
	/// <summary>
	/// no.06002 非同期通知用JSON　構築用
	/// </summary>
	private ResJson _resJson;

	/// <summary>
	/// LanritecApiCallbackインターフェース：JSONの事前処理です。（仕様上の最低限のチェック。通常変更不要）
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		// JSON文字列をクラスに代入
		try
		{
			// An exception from FromJson is ignored on purpose. The null check that follows turns
			// it into 98003001.
			_resJson = JsonUtility.FromJson<ResJson>(res.WwwText);
		}
		catch (Exception) { }
		if (_resJson == null) { res.ErrorCode = 98003001; return; }

		// 必須要素は存在するか
		if (_resJson.data_list.error_code == null) { res.ErrorCode = 98004001; return; }
		// TryParse leaves 0 in res.ApiResponse when it fails, so -1 replaces it to distinguish a
		// parse failure from a server "0".
		if (!int.TryParse(_resJson.data_list.error_code, out res.ApiResponse)) { res.ApiResponse = -1; res.ErrorCode = 98004002; return; }
	}

	/// <summary>
	/// LanritecApiCallbackインターフェース：JSONからクラスへの変換
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{
			// chars is applied before skills. If the skills setter throws, the chars update is
			// kept and 98005001 is set.
			ApiDef.SetValue_t_char(_resJson.data_list.chars);
			ApiDef.SetValue_t_skill(_resJson.data_list.skills);
		}
		catch (Exception) { res.ErrorCode = 98005001; return; }
	}

	/// <summary>
	/// LanritecApiCallbackインターフェース：FINISH
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
	}
	/// <summary>
	/// LanritecApiCallbackインターフェース：ERROR
	/// </summary>
	/// <param name="res"></param>
	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
	}

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
	}
	/// <summary>
	/// no.06002 スキル変更　コールルーチン
	/// </summary>
	/// <param name="t_char_id"></param> <!--INPUT-PARAM-->
	/// <param name="slot"></param> <!--INPUT-PARAM-->
	/// <param name="t_skill_id"></param> <!--INPUT-PARAM-->
	/// <returns></returns>
	public static IEnumerator CrApiComm(int t_char_id,int slot,int t_skill_id)
	{
		// APIコンポーネント作成
		Api_06002_SkillEquip api_06002_SkillEquip = GameManager.Instance.gameObject.AddComponent<Api_06002_SkillEquip>();
		// APIのBodyパラメータ生成
		Dictionary<string, string> body = new Dictionary<string, string>();
		// t_char_id is sent under the key char_id and t_skill_id under skill_id, both as decimal
		// strings.
		body["char_id"] = t_char_id.ToString();// {INPUT-PARAM}
		body["slot"] = slot.ToString();// {INPUT-PARAM}
		body["skill_id"] = t_skill_id.ToString();// {INPUT-PARAM}

		// API送信～レスポンス取得待ち
		api_06002_SkillEquip.StartApiComm(6002, "skill/equip", body, api_06002_SkillEquip, true, true);
		// API応答待ち
		IEnumerator cr = api_06002_SkillEquip.CrIsDone();
		// This waits for CrIsDone to finish. The following yield passes its last value on to the
		// caller.
		yield return GameManager.Instance.StartCoroutine(cr);
		// Enumeratorに変化させないためにコール
		yield return cr.Current;
	}
}
