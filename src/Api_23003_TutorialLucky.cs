/*
 * Reports tutorial checkpoints, given as eKPI values, to tutorial/lucky (API 23003) and ignores
 * what comes back. ApiComm drops the call outside the tutorial unless forceSend is true, and it
 * also drops values of zero or less. Otherwise it starts CrApiComm on GameManager and returns
 * without waiting for it. CrApiComm sends the inherited Guid as lid together with the checkpoint
 * number. OnAnalyzeJson sets res.ApiResponse to 0 without reading the reply, and the other
 * callbacks do nothing.
 */
using System; // Action
using System.Collections;
using System.Collections.Generic; // EX) List<>

/// <summary>
/// 激運測定(指示書 23003)
/// </summary>
public class Api_23003_TutorialLucky : LanritecApi, LanritecApi.LanritecApiCallback
{
    /// <summary>
    /// http通信レスポンスを受けて、必要に応じ、res.ApiResponse、res.ErrorCode に値を設定する。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
    {
        // res.ApiResponse 設定//////////////

        // 非同期通信なのでチェックしない
        res.ApiResponse = 0;
    }

    /// <summary>
    /// http通信レスポンスを受けて、必要に応じ、レスポンス(Jsonなど)を元にゲーム内で使用するメンバを更新。API通信内ではエラー判定を行わないこと。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
    {
        // res.ErrorCode 設定///////////

        // 非同期通信なのでチェックしない
    }

    /// <summary>
    /// finishイベント時に呼ばれる。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
    {
        // 処理なし
    }

    /// <summary>
    /// errorイベント時に呼ばれる。(必要なければ実装しなくていい)
    /// </summary>
    /// <param name="res"></param>
    void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
    {
        // 処理なし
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
    /// <returns></returns>
    private static IEnumerator CrApiComm(int lucky)
    {
        // Each report gets its own component instance, which also acts as the callback for that
        // one request.
        var api = GameManager.Instance.gameObject.AddComponent<Api_23003_TutorialLucky>();
        var body = new Dictionary<string, string>();
        body["lid"] = Guid; // LanritecApi クラスの機能で取得
        // The enum's number goes out as decimal text, so eKPI.Battle1st sends "50".
        body["lucky"] = lucky.ToString();

        api.StartApiComm(
            23003,
            "tutorial/lucky",
            body,
            api,
            false // 非同期通信依頼
        );

        // CrIsDone is taken from the same instance that started the request.
        var cr = api.CrIsDone();
        yield return GameManager.Instance.StartCoroutine(cr);
        // Re-yields CrIsDone's last value, although ApiComm starts this coroutine without reading
        // it.
        yield return cr.Current;
    }

    /// <summary>
    /// Values rise in steps of 10 from Title = 10 to FinishTutorial = 400. An unused value such as
    /// 55 can therefore place a new checkpoint between Battle1st and PostOpening without
    /// renumbering the others.
    /// </summary>
    public enum eKPI
    {
        Title = 10,         // チュートリアル開始地点（タイトル）
        UserTerms = 20,     // ユーザー利用規約
        NameEntry = 30,     // NameEntry
        PreOpening = 40,
        Battle1st = 50,
        PostOpening = 60,
        OpMovie = 70,
        OpStory = 80,
        Gacha_Home = 90,
        Gacha_Start = 100,
        Gacha_Quest = 110,
        Quest1_Stage = 120,
        Quest1_Quest = 130,
        Quest1_Ready = 140,
        Quest1_Helper = 150,
        Quest1_Party = 160,
        Quest1_Char = 170,
        Quest1_Start = 180,
        Quest1_Story = 190,
        Battle2nd_Start = 200, // 2戦目開始
        Battle2nd_End = 210, // 2戦目終了
        Level_Hero = 220,
        Level_Powup = 230,
        Level_Item = 240,
        Level_Quest = 250,
        Quest2_Stage = 260,
        Quest2_Quest = 270,
        Quest2_Ready = 280,
        Quest2_Helper = 290,
        Quest2_Start = 300,
        Quest2_Story = 310,
        Battle3rd_Start = 320, // 3戦目開始
        Battle3rd_End = 330, // 3戦目終了
        Powup_Hero = 340,
        Powup_Powup = 350,
        Powup_Tab = 360,
        Powup_Enter = 370,
        Powup_Quest = 380,
        EndMessage = 390,
        FinishTutorial = 400,
    }

    /// <summary>
    /// チュートリアル中でなければ抜ける
    /// </summary>
    /// <param name="lucky"></param>
    public static void ApiComm(eKPI lucky, bool forceSend = false)
    {
        // チュートリアルでなければ、抜ける
        if (!(forceSend || DataUserInfo.Data.IsTutorial))
        {
            // The method continues only if forceSend is true or IsTutorial is set, so a call with
            // forceSend false outside the tutorial stops here.
            return;
        }
        // Every named member is 10 or more, so this check only rejects casts such as (eKPI)0 or
        // negative numbers.
        if ((int)lucky <= 0)
        {
            return;
        }

        // API通信

        GameManager.Instance.StartCoroutine(CrApiComm((int)lucky));
    }
}
