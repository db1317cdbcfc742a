/*
 * Asks debug/item_add (API 99006) for items, sending num as the only parameter. It stores the
 * items array from the reply through ApiDef.SetValue_t_item. CrApiComm adds a fresh instance of
 * this component to the GameManager object, starts the request with that instance as callback, and
 * waits on CrIsDone. OnAnalyzeJson parses the reply into _resJson and sets res.ApiResponse from
 * error_code. OnAnalyzeData applies the stored items, so it relies on OnAnalyzeJson running first.
 */
using System; // Action
using System.Collections;
using System.Collections.Generic; // EX) List<>

/// <summary>
/// デバッグメニュー用 アイテム付与 (指示書 99006)
/// </summary>
public class Api_99006_DebugItem_add : LanritecApi, LanritecApi.LanritecApiCallback
{
    /// <summary>
    /// HTTPによるレスポンス Jsonをマッピング
    /// </summary>
    [Serializable]
    private class ResJson
    {
        public HttpBody data_list; // 「data_list」に対応する
        [Serializable]
        public class HttpBody
        {
            public string error_code;
            /// <summary>
            /// Mapped from the reply's items array and passed whole to ApiDef.SetValue_t_item.
            /// </summary>
            public ApiDef.t_item[] items;
        }
    }

    /// <summary>
    /// Jsonをマッピングしたものを保持しておく場所
    /// ApiResponse設定時に使用
    /// </summary>
    private ResJson _resJson = null;

    /// <summary>
    /// http通信レスポンスを受けて、必要に応じ、res.ApiResponse、res.ErrorCode に値を設定する。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
    {
        // レスポンス(Json)を本APIで使用するクラスに格納/////////////

        try
        {
            // An exception from the parser is dropped, leaving _resJson null.
            _resJson = UnityEngine.JsonUtility.FromJson<ResJson>(res.WwwText);
        }
        catch (Exception)
        {
            //　システムエラー
        }

        // A null result sets ApiErr._98003001 and skips the error_code checks.
        if (_resJson == null)
        {
            res.ErrorCode = ApiErr._98003001;
            return;
        }

        // res.ApiResponse 設定//////////////

        if (_resJson.data_list.error_code == null)
        {
            // Elem_Individual::GetJson_DataList() は必ず error_code を返してくるはず
            res.ErrorCode = ApiErr._98004001;
            return;
        }

        // For example, "0" gives ApiResponse 0. "abc" fails, and the next line replaces the 0 that
        // TryParse leaves with -1 and sets ApiErr._98004002.
        if (!Int32.TryParse(_resJson.data_list.error_code, out res.ApiResponse))
        {
            res.ApiResponse = -1;
            res.ErrorCode = ApiErr._98004002;
            return;
        }
    }

    /// <summary>
    /// http通信レスポンスを受けて、必要に応じ、レスポンス(Jsonなど)を元にゲーム内で使用するメンバを更新。API通信内ではエラー判定を行わないこと。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
    {
        // res.ErrorCode 設定///////////

        try
        {
            // A null _resJson or a failure inside SetValue_t_item is caught below and reported as
            // ApiErr._98005001.
            ApiDef.SetValue_t_item(_resJson.data_list.items);
        }
        catch (Exception)
        {
            // システムエラー
            res.ErrorCode = ApiErr._98005001;
        }
        // As the last statement, this returns either way, so code added after it would run only
        // when ErrorCode is 0.
        if (res.ErrorCode != 0)
        {
            return; // 更新エラー時、抜ける
        }
    }

    /// <summary>
    /// finishイベント時に呼ばれる。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
    {
    }

    /// <summary>
    /// errorイベント時に呼ばれる。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
    {
    }

    /// <summary>
    /// 本スクリプト(ゲームオブジェクト)生成時
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// 通信準備～通信終了まで
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static IEnumerator CrApiComm(int num)
    {
        // Each call adds another component to the GameManager object to serve as this request's
        // callback.
        var api = GameManager.Instance.gameObject.AddComponent<Api_99006_DebugItem_add>();
        var body = new Dictionary<string, string>();
        // num is sent as decimal text, so 10 becomes "10"; no range check is made here.
        body["num"] = num.ToString();

        api.StartApiComm(
            99006,
            "debug/item_add",
            body,
            api
        );

        var cr = api.CrIsDone();
        yield return GameManager.Instance.StartCoroutine(cr);
        // Re-yields CrIsDone's final value for the caller.
        yield return cr.Current;
    }


}
