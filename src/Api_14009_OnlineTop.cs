/*
 * Fetches online/top (API 14009), which takes no parameters, and spreads the reply across shared
 * stores: friend and block lists through ApiDef, the friend-multi flag into DataUserInfo.Data, and
 * three character ids into DataOnline.Data.MultiDeck slots 0 to 2. OnAnalyzeJson parses the reply
 * and checks error_code into res; OnAnalyzeData then reads _resJson and turns any failure into
 * ErrorCode 98005001. CrApiComm creates the component, starts the request with it as callback and
 * waits for CrIsDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マルチプレイトップAPI群（14009番）
/// </summary>
public class Api_14009_OnlineTop : LanritecApi, LanritecApi.LanritecApiCallback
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
		/// <summary>マルチプレイトップ情報</summary>
		[System.Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.help_user[] friends;
			public ApiDef.help_user[] blocks;
			/// <summary>
			/// A numeric value carried as a string; Str2int converts it in OnAnalyzeData.
			/// </summary>
			public string is_friend_multi;
			/// <summary>
			/// char_id_1 to char_id_3 map in order to MultiDeck[0] to MultiDeck[2].
			/// </summary>
			public string char_id_1;
			public string char_id_2;
			public string char_id_3;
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

		// Reached only when parsing produced an object; a missing error_code is reported as
		// 98004001 rather than as a parse failure.
		if(_resJson.data_list.error_code == null)
		{
			res.ErrorCode = 98004001;
			return;
		}

		// On failure TryParse leaves ApiResponse at 0, so it is reset to -1; e.g. "12" gives 12
		// with no ErrorCode, "x" gives -1 and 98004002.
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
		// The setters run in order with no rollback, so if a later conversion fails, the friend,
		// block and earlier values are already stored when 98005001 is set; a null _resJson also
		// ends up here as 98005001.
		try
		{

			//フレンド
			ApiDef.SetValueArray_help_user_friends(_resJson.data_list.friends);

            //ブロック
            ApiDef.SetValueArray_help_user_blocks(_resJson.data_list.blocks);

            //フレンドマルチ
            if (!LanritecUtilSmallThings.Str2int(_resJson.data_list.is_friend_multi, out DataUserInfo.Data.IsFriendMulti))
            {
                // Turning a failed conversion into an exception routes it to the same 98005001
                // path as any other copy error.
                throw new System.Exception();
            }

            //マルチデッキ1
            if (!LanritecUtilSmallThings.Str2int(_resJson.data_list.char_id_1, out DataOnline.Data.MultiDeck[0]))
            {
                throw new System.Exception();
            }

            //マルチデッキ2
            if (!LanritecUtilSmallThings.Str2int(_resJson.data_list.char_id_2, out DataOnline.Data.MultiDeck[1]))
            {
                throw new System.Exception();
            }

            //マルチデッキ3
            if (!LanritecUtilSmallThings.Str2int(_resJson.data_list.char_id_3, out DataOnline.Data.MultiDeck[2]))
            {
                throw new System.Exception();
            }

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
		Api_14009_OnlineTop api = GameManager.Instance.gameObject.AddComponent<Api_14009_OnlineTop>();

		// 送信データ作成
        Dictionary<string, string> body = new Dictionary<string, string>();

		// ゲームサーバーへ通信
		api.StartApiComm(14009, "online/top", body, api, true, true);

		// 通信終了判定
		IEnumerator cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine(cr);
		// Passes on the last value CrIsDone yielded as this coroutine's last value.
		yield return cr.Current;
	}
}
