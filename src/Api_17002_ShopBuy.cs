/*
 * Buys a shop item through shop/buy (API 17002), sending shop_item_id, and applies the reply: the
 * single updated shop goes through SetValueArray_shop_info_update, then user, currencies,
 * characters, skills and items through their ApiDef setters. OnAnalyzeJson parses the reply and
 * validates error_code; OnAnalyzeData copies the sections in that order and maps any exception to
 * 98005001. CrApiComm creates the component and waits for completion as a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ショップ購入API群（17002番）
/// </summary>
public class Api_17002_ShopBuy : LanritecApi, LanritecApi.LanritecApiCallback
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
		/// <summary>ショップ購入情報</summary>
		[System.Serializable]
		public class HttpBody
		{
			public string error_code;
			/// <summary>
			/// A single shop object, not an array like the shops list returned by shop/top.
			/// </summary>
			public ApiDef.shop shop;
			public ApiDef.t_user user;
			public ApiDef.t_currency[] currencies;
			public ApiDef.t_char[] chars;
			public ApiDef.t_skill[] skills;
			public ApiDef.t_item[] items;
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
			// A parse exception is swallowed, so _resJson stays null for the check below
			// (98003001).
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

		// An overflowing or non-numeric error_code fails TryParse: ApiResponse becomes -1 and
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
		// No rollback between steps: if the chars setter throws, the shop, user and currencies are
		// already updated when 98005001 is set.
		try
		{

			// ショップアイテム
			ApiDef.SetValueArray_shop_info_update(_resJson.data_list.shop);

			// ユーザー情報
			ApiDef.SetValue_t_user(_resJson.data_list.user);

			// 所持通貨
			ApiDef.SetValue_t_currency(_resJson.data_list.currencies);
			
			// キャラ
			ApiDef.SetValue_t_char(_resJson.data_list.chars);
			
			// スキル
			ApiDef.SetValue_t_skill(_resJson.data_list.skills);

			// アイテム
			ApiDef.SetValue_t_item(_resJson.data_list.items);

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
	public static IEnumerator CrApiComm(int shop_item_id)
	{
		// 通信クラス呼び出し
		Api_17002_ShopBuy api = GameManager.Instance.gameObject.AddComponent<Api_17002_ShopBuy>();

		// 送信データ作成
        Dictionary<string, string> body = new Dictionary<string, string>();
		// e.g. shop_item_id 42 is sent as "42".
		body["shop_item_id"] = shop_item_id.ToString();	//ショップID

		// ゲームサーバーへ通信
		api.StartApiComm(17002, "shop/buy", body, api, true, true);

		// 通信終了判定
		IEnumerator cr = api.CrIsDone();
		// Suspends until CrIsDone ends on GameManager's runner; the next line passes its last
		// yielded value on as this coroutine's result.
		yield return GameManager.Instance.StartCoroutine(cr);
		yield return cr.Current;
	}

}
