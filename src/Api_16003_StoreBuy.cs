/*
 * Reports a completed in-app purchase to store/buy (API 16003) and applies the updated user,
 * currencies, characters, skills and items from the reply. CrApiComm reads the receipt's outer
 * JSON into StoreJsonCommon, picks a body builder by its Store field and only contacts the server
 * when a builder produced a body. Both builders fill the same six keys, so the server sees one
 * shape whatever the store: GooglePlay sends the inner signed data and signature, AppleAppStore
 * sends the outer Payload as rcpt. OnAnalyzeJson validates error_code and OnAnalyzeData copies
 * each section in order, mapping any failure to 98005001.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ストア購入API群（16003番）
/// </summary>
public class Api_16003_StoreBuy : LanritecApi, LanritecApi.LanritecApiCallback
{
	//======================================================================
	// private定数
	//======================================================================
	/// <summary>ログ用タグ</summary>
	private const string _tagLog = "Api_16003_StoreBuy";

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
		/// <summary>ストア購入情報</summary>
		[System.Serializable]
		public class HttpBody
		{
			public string error_code;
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

		// "-5" parses to -5 with no ErrorCode; a non-integer string gives -1 and 98004002.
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
		// Sections are applied in order with no rollback, so a failure partway leaves the earlier
		// ones already updated.
		try
		{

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
	public static IEnumerator CrApiComm(IAPManager.PurchasingReceipt receipt)
	{
		// 通信クラス呼び出し
		Api_16003_StoreBuy api = GameManager.Instance.gameObject.AddComponent<Api_16003_StoreBuy>();

		// 角2Json情報調査
		StoreJsonCommon commonJson = JsonUtility.FromJson<StoreJsonCommon>(receipt.Receipt);

		// BODY作成
		Dictionary<string, string> body;
		// Store is matched exactly, case-sensitively, against the two names below.
		switch (commonJson.Store)
		{
			case "GooglePlay":
				body = MakeBodyGooglePlay(receipt, commonJson);
				break;

			case "AppleAppStore":
				body = MakeBodyAppleAppStore(receipt, commonJson);
				break;

			// Any other store name, or a receipt whose Store is null, lands here; body stays null,
			// nothing is sent and the coroutine ends without yielding a result.
			default:
				LanritecDebug.LogError("未対応のストア", _tagLog);
				body = null;
				break;
		}

		// Guards the request so an unsupported store never reaches store/buy.
		if (body != null)
		{
			// ゲームサーバーへ通信
			api.StartApiComm(16003, "store/buy", body, api, true, true);

			// 通信終了判定
			IEnumerator cr = api.CrIsDone();
			yield return GameManager.Instance.StartCoroutine(cr);
			// Last value from CrIsDone, handed on to the caller only on the supported-store path.
			yield return cr.Current;
		}

	}

	/// <summary>
	/// GooglePlayのbody作成
	/// </summary>
	private static Dictionary<string, string> MakeBodyGooglePlay(IAPManager.PurchasingReceipt receipt, StoreJsonCommon commonReceipt)
	{ 
		// 内部Json情報(GooglePlay)を解析
		StoreJsonGooglePlay osJson = JsonUtility.FromJson<StoreJsonGooglePlay>(commonReceipt.Payload);
		
		Dictionary<string, string> body = new Dictionary<string, string>();
        // payload, cu and lc come from the receipt object itself, the same for both stores.
        body["payload"] = receipt.Payload;
        // rcpt stays empty on this path; the inner json and signature fields carry the purchase
        // data instead.
        body["rcpt"] = string.Empty;
        body["signed_data"] = osJson.json;
        body["signature"] = osJson.signature;
        body["cu"] = receipt.Currency;
        body["lc"] = receipt.Price;

		return body;
	}

	/// <summary>
	/// AppStoreのbody作成
	/// </summary>
	private static Dictionary<string, string> MakeBodyAppleAppStore(IAPManager.PurchasingReceipt receipt, StoreJsonCommon commonReceipt)
	{

		Dictionary<string, string> body = new Dictionary<string, string> { };
		body["payload"] = receipt.Payload;
		// For AppleAppStore the outer Payload is sent unparsed as rcpt, and the GooglePlay-only
		// keys are sent empty so the key set matches.
		body["rcpt"] = commonReceipt.Payload;
		body["signed_data"] = string.Empty;
		body["signature"] = string.Empty;
		body["cu"] = receipt.Currency;
		body["lc"] = receipt.Price;

		return body;
	}

	/// <summary>
	/// Json角2用概要クラス
	/// </summary>
	[System.Serializable]
	class StoreJsonCommon
	{
		/// <summary>
		/// Compared against "GooglePlay" and "AppleAppStore" in CrApiComm.
		/// </summary>
		public string Store;
		public string TransactionID;
		/// <summary>
		/// Store-specific data: parsed again as StoreJsonGooglePlay on GooglePlay, forwarded as-is
		/// on AppleAppStore.
		/// </summary>
		public string Payload;
	}

	/// <summary>
	/// Json内部2(GooglePlay)用
	/// </summary>
	[System.Serializable]
	class StoreJsonGooglePlay
	{
		/// <summary>
		/// Lowercase names must match the keys in the inner GooglePlay JSON for JsonUtility to fill
		/// them.
		/// </summary>
		public string json;
		public string signature;
	}
}
