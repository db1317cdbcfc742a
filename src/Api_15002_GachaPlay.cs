/*
 * Plays a gacha via gacha/play (API 15002), sending the gacha detail id, and applies the reply to
 * stored state: user, currencies, characters, skills, items, two reward lists and step-up status.
 * CrApiComm keeps the caller's gachaData in _gachaData before the request starts so that
 * OnAnalyzeData can write step-up status into it. OnAnalyzeJson parses and validates error_code;
 * OnAnalyzeData copies each section in turn and maps any failure to 98005001.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャプレイAPI群（15002番）
/// </summary>
public class Api_15002_GachaPlay : LanritecApi, LanritecApi.LanritecApiCallback
{
	//======================================================================
	// private変数
	//======================================================================
	/// <summary>Jsonクラス</summary>
	private ResJson _resJson = null;
	/// <summary>アウト変数保持用</summary>
	private ApiDef.m_gachaData _gachaData;

	//======================================================================
	// Jsonクラス
	//======================================================================
	/// <summary>HTTPドキュメントのbodyに入っているJsonに対応</summary>
	[System.Serializable]
	private class ResJson
	{
		/// <summary>ガチャ情報</summary>
		[System.Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.t_user user;
			public ApiDef.t_currency[] currencies;
			public ApiDef.t_char[] chars;
			public ApiDef.t_skill[] skills;
			public ApiDef.t_item[] items;
			public ApiDef.t_reward[] rewards;
			/// <summary>
			/// Kept apart from rewards and stored through its own present_rewards setter.
			/// </summary>
			public ApiDef.t_reward[] present_rewards;
			public ApiDef.t_stepup_status steps;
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
			// Reached when FromJson threw or returned null.
			res.ErrorCode = 98003001;
			return;
		}

		if(_resJson.data_list.error_code == null)
		{
			res.ErrorCode = 98004001;
			return;
		}

		// A failed parse leaves 0 from TryParse, replaced by -1 alongside ErrorCode 98004002.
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
		// Sections are applied one by one with no rollback: if, say, the skills setter throws,
		// user, currencies and chars are already updated when 98005001 is set.
		try
		{

			//ユーザー情報
			ApiDef.SetValue_t_user(_resJson.data_list.user);

			//所持通貨
			ApiDef.SetValue_t_currency(_resJson.data_list.currencies);

			//キャラ
			ApiDef.SetValue_t_char(_resJson.data_list.chars);

			//スキル
			ApiDef.SetValue_t_skill(_resJson.data_list.skills);

			//アイテム
			ApiDef.SetValue_t_item(_resJson.data_list.items);

			//報酬獲得
			ApiDef.SetValue_t_reward_gacha_rewards(_resJson.data_list.rewards);

			//プレゼント獲得
			ApiDef.SetValue_t_reward_gacha_present_rewards(_resJson.data_list.present_rewards);

			//ステップアップ
			ApiDef.SetValue_t_stepup_status(_resJson.data_list.steps, ref _gachaData.user_steps);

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
	public static IEnumerator CrApiComm(int m_gacha_detail_id, ApiDef.m_gachaData gachaData)
	{
		// 通信クラス呼び出し
		Api_15002_GachaPlay api = GameManager.Instance.gameObject.AddComponent<Api_15002_GachaPlay>();

		// アウト変数を通信クラスに渡す
		api._gachaData = gachaData;

		// 送信データ作成
        Dictionary<string, string> body = new Dictionary<string, string>();
		// The id is sent as its decimal string, e.g. 1203 becomes "1203".
		body["id"] = m_gacha_detail_id.ToString();	//ガチャID

		// ゲームサーバーへ通信
		api.StartApiComm(15002, "gacha/play", body, api, true, true);

		// 通信終了判定
		IEnumerator cr = api.CrIsDone();
		// Waits for CrIsDone to finish on GameManager's coroutine runner before handing on its
		// last yielded value.
		yield return GameManager.Instance.StartCoroutine(cr);
		yield return cr.Current;
	}

}
