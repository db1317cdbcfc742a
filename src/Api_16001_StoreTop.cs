/*
 * Loads store/top (API 16001), sending no parameters, and stores the age-verification flag in
 * DataStore.Data and the store item list through ApiDef. OnAnalyzeJson parses the response and
 * turns error_code into res.ApiResponse, flagging parse and format problems in res.ErrorCode.
 * OnAnalyzeData converts the flag first and the item list second, mapping any failure to 98005001.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ストアトップAPI群（16001番）
/// </summary>
public class Api_16001_StoreTop : LanritecApi, LanritecApi.LanritecApiCallback
{
	//======================================================================
	// private変数
	//======================================================================
	/// <summary>Jsonクラス</summary>
	private ResJson _resJson = null;

	//======================================================================
	// Jsonクラス
	//======================================================================
	/// <summary>HTTPドキュメントのbodyに入っているJsonに対応</summary>
	[System.Serializable]
	private class ResJson
	{
		/// <summary>ストアトップ情報</summary>
		[System.Serializable]
		public class HttpBody
		{
			public string error_code;
			/// <summary>
			/// Carried as a string and converted by Str2bool in OnAnalyzeData.
			/// </summary>
			public string age_verification;	//年齢確認フラグ
			public ApiDef.m_store_items[] store_items;
		}
		public HttpBody data_list;
	}

	//======================================================================
	// パブリック関数(LanritecApi.LanritecApiCallback)
	//======================================================================
	/// <summary>
	/// サーバから呼ばれる関数：jsonを内部のパラメータに設定する
	/// </summary>
	/// <param name="res">呼出元に返すエラーコード</param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{
		try
		{
			// A parse exception is ignored here; _resJson staying null is what signals it to the
			// check below.
			_resJson = JsonUtility.FromJson<ResJson>(res.WwwText);
		}
		catch (System.Exception){}

		// パラメータの検査
		if(_resJson == null)
		{
			res.ErrorCode = 98003001;
			return;
		}

		if(_resJson.data_list.error_code == null)
		{
			res.ErrorCode = 98004001;
			return;
		}

		// "7" gives ApiResponse 7 with no ErrorCode; "7.0" fails, so ApiResponse becomes -1 and
		// ErrorCode 98004002.
		if(!int.TryParse(_resJson.data_list.error_code, out res.ApiResponse))
		{
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	/// <summary>
	/// サーバから呼ばれる関数：内部のパラメータを各DataClassにコピーする
	/// </summary>
	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
		try
		{

			// If the flag cannot be converted, the exception skips the item list entirely and
			// 98005001 is reported.
			if (!LanritecUtilSmallThings.Str2bool(_resJson.data_list.age_verification, out DataStore.Data.age_verification))
			{
				throw new System.Exception();
			}

			// ストアアイテム
			ApiDef.SetValueArray_m_store_items_store(_resJson.data_list.store_items);

		}
		catch (System.Exception)
		{
			res.ErrorCode = 98005001;
			return;
		}
	}

    /// <summary>
    /// サーバから呼ばれる関数：すべてのコピーが終わったことを伝える
    /// </summary>
    void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
	}

	/// <summary>
	/// サーバから呼ばれる関数：エラーのときの処理
	/// </summary>
	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
	}

	//======================================================================
	// プライベート関数
	//======================================================================
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
	}

	/// <summary>
	/// コルーチンAPI通信(LanritecApi.LanritecApiCallback)
	/// </summary>
	/// <returns></returns>
	public static IEnumerator CrApiComm()
	{
		// 通信クラス呼び出し
		Api_16001_StoreTop api = GameManager.Instance.gameObject.AddComponent<Api_16001_StoreTop>();

		// ゲームサーバーへ通信
		api.StartApiComm(16001, "store/top", null, api, true, true);

		// 通信終了判定
		IEnumerator cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);
		// Hands on CrIsDone's last yielded value as this coroutine's last value.
		yield return cr.Current;
	}

}
